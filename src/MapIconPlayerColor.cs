/*
 * In a multiplayer game, tints the icon's material on Awake with the FarmerColor entry chosen by
 * the stored PlayerColorNumber preference.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapIconPlayerColor : MonoBehaviour
{
    public Renderer iconRenderer;

    void Awake()
    {
        if(iconRenderer != null && GameController.getInstance().muliplayerGame)
        {
            SetIconColor(PlayerPrefs.GetInt("PlayerColorNumber"));
        }
    }

    public void SetIconColor(int color)
    {
        // The color number indexes FarmerColor.colors directly, so it must lie within that array.
        // Renderer.material gives this renderer its own material instance.
        iconRenderer.material.SetColor("_TintColor", FarmerColor.colors[color]);
    }
}
