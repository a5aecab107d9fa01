/*
 * Base event asset; subclasses override GetText to build the event's display text.
 */
using UnityEngine;

public class FarmEvent : ScriptableObject
{
    public NewspaperText newspaperText;

    public string name = string.Empty;

    public virtual string GetText() 
    {
        return this.ToString() + " name";
    }
}
