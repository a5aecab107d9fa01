/*
 * Fades this object's LensFlare with its distance from the player's camera: brightness 0.5 when
 * the camera is at the flare, falling to 0 at 20 units.
 */
using UnityEngine;

public class VehicleFlare : MonoBehaviour {
    public bool isActive = true;
    private Camera _camera;
    private LensFlare _flare;
    void OnEnable()
    {
        _flare = gameObject.GetComponent<LensFlare>();
    }
    void Update()
    {
        if(isActive && Player.GetInstance() != null)
        {
            float dist = Vector3.Distance(Player.GetInstance().playerCamera.transform.position, transform.position);
            // Distance is clamped to 0–20, so at 10 units the brightness is Lerp(0.5, 0, 0.5) =
            // 0.25, and beyond 20 it stays 0.
            dist = Mathf.Clamp(dist, 0, 20);
            _flare.brightness = Mathf.Lerp(0.5f, 0, dist / 20);
        }        
    }
}
