using UnityEngine;
using UnityEngine.Networking;

public class Painting : MonoBehaviour
{
    public GameObject field;

    // Texture to paint on
    public Texture2D fieldTexture;

    public Texture2D brush;

    public Material brushMaterial;

    Color32 activeColor = Color.white; // Active color of the brush

    private Vector2 size;

    Color32 lastColor = Color.white; // PLaceholder for color

    Vector2 lastPosition = Vector2.zero;

    private bool isDone = false;

    private static Painting _instance = null;

    public static Painting getInstance()
	{
        if (_instance == null)
        {
            _instance = GameObject.Find("Painting").GetComponent<Painting>();
        }
		return _instance;
	}

	// Change the brush color
	public void setColor(Color32 color)
    {
        activeColor = color;
    }

	void OnEnable()
	{

	}

    // Use this for initialization
    void Start()
    {

    }

    public void Finished()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

	public void clear()
    {
    }
}
