using UnityEngine;

public class CameraPoint : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public bool isMovable;
    public bool isStatic;
    public bool modelIsVisible;
    /// <summary>
    /// Default view distance and height kept by this anchor, both 3.
    /// </summary>
    public float distance = 3;
    public float height = 3;
}
