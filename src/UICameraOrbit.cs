/*
 * Lets a touch pad orbit the main camera. Dragging while pressed and over the pad accumulates yaw
 * and pitch offsets. LateUpdate applies them each frame. With a static CameraFollow, the camera is
 * placed on the target and eased toward the clamped angles. Otherwise the yaw is exchanged with
 * the follow script's smoothed angle. Pressing turns off the follow script's isActive until
 * release, and cf is looked up lazily from uiControl.mainCamera.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UICameraOrbit : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler, IEventSystemHandler, IPointerExitHandler, IPointerEnterHandler
{
    public UIControl uiControl;
    public RectTransform touchPad;
    public Transform camera;
    private CameraFollow cf;
    private float m_orbitX;
    private float m_orbitY;
    private bool isOverBox;
    private bool isPointerDown;
    [Space(2f)]
    public float cameraDamping = 10f;
    [Space(2f)]
    [Range(0.1f, 1f)]
    public float orbitSpeed = 0.1f;

    public UICameraOrbit()
    {
    }

    public void OnEnable()
    {
        if (this.uiControl.mainCamera == null)
            return;
        this.camera = this.uiControl.mainCamera.transform;
        this.cf = this.uiControl.mainCamera.transform.GetComponent<CameraFollow>();
    }

    public void CameraUpdate()
    {
        // Resets the orbit to yaw 0 and pitch 20.
        this.m_orbitX = 0.0f;
        this.m_orbitY = 20f;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (this.cf != null)
            this.cf.isActive = false;
        this.isPointerDown = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (this.cf != null)
            this.cf.isActive = true;
        this.isPointerDown = false;
    }

    public void OnDrag(PointerEventData eventData)
    {
        // The drag counts only while the pointer is both pressed and over the pad.
        if (!this.isPointerDown || !this.isOverBox)
            return;
        // With an orbitSpeed of 0.1, a 30-pixel drag turns the camera 3 degrees. Dragging up
        // lowers the pitch value.
        this.m_orbitX += eventData.delta.x * this.orbitSpeed;
        this.m_orbitY -= eventData.delta.y * this.orbitSpeed;
    }

    private void LateUpdate()
    {
        // Retries the camera lookup each frame until a CameraFollow is found; orbiting starts on
        // the frame after that.
        if (this.cf == null)
        {
            if (this.uiControl.mainCamera == null)
                return;
            this.camera = this.uiControl.mainCamera.transform;
            this.cf = this.uiControl.mainCamera.transform.GetComponent<CameraFollow>();
        }
        else if (this.cf.isStatic)
            this.DoOribit();
        else
            this.DoOrbitTPS();
    }

    private void DoOribit()
    {
        if (this.camera == null || this.cf.target == null || !this.cf.enabled)
            return;
        this.camera.position = this.cf.target.position;
        // Pitch is limited to ±40 degrees, and yaw to ±60 degrees around the target's heading.
        this.m_orbitY = UICameraOrbit.ClampAngle(this.m_orbitY, -40f, 40f);
        this.m_orbitX = UICameraOrbit.ClampAngle(this.m_orbitX, -60f, 60f);
        // The easing factor is deltaTime × damping. At 60 fps with a damping of 10, each frame
        // covers about 17 percent of the remaining rotation.
        this.camera.rotation = Quaternion.Slerp(this.camera.rotation, Quaternion.Euler(this.m_orbitY, this.cf.target.eulerAngles.y + this.m_orbitX, 0.0f), Time.deltaTime * this.cameraDamping);
    }

    private void DoOrbitTPS()
    {
        if (this.camera == null || this.cf.target == null || !this.cf.enabled)
            return;
        // Once the follow timer reaches 2 and following is active, the orbit adopts the follow
        // angle. Otherwise it pushes its own yaw into the follow script.
        if (this.cf.startFollowTimer >= 2.0 && this.cf.isActive)
            this.m_orbitX = this.cf.m_smoothTargetAngle;
        else
            this.cf.m_smoothTargetAngle = this.m_orbitX;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        this.isOverBox = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        this.isOverBox = false;
    }

    private static float ClampAngle(float yawAngle, float min, float max)
    {
        // Wraps only once. For example, 370 becomes 10 before the clamp.
        if (yawAngle < -360.0)
            yawAngle += 360f;
        else if (yawAngle > 360.0)
            yawAngle -= 360f;
        return Mathf.Clamp(yawAngle, min, max);
    }
}
