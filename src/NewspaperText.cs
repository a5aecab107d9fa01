// The newspaper page of a farm event (FarmEvent.newspaperText); nothing reads it.
[System.Serializable]
public class NewspaperText
{
}
