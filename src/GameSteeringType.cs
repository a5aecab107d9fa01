// The steering control sets a player can choose (GameSettings.GetSteeringType()).
public class GameSteeringType
{
	public enum SteeringType
	{
		SLIDERS = 0,
		ARROWS = 1
	}
}
