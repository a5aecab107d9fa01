using UnityEngine;

/// <summary>
/// Class that loads UI scene additively.
/// </summary>
public class UILoader : MonoBehaviour {

    void Start()
    {
        Application.LoadLevelAdditive("UI"); 
    }
}
