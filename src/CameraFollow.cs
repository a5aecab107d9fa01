using UnityEngine;

// Third-person camera on the main camera: eases to a point behind and above its target and looks at it.
public class CameraFollow : MonoBehaviour
{
	public Transform target;
	public float distance = 10f;
	public float wantedDistance = 10f;
	public float origWantedDistance = 10f;
	public float height = 5f;
	public float damping = 5f;
	// A static camera point is orbited by UICameraOrbit, not followed.
	public bool isStatic;
	// While blocked the camera keeps its current distance.
	public bool cameraBlocked;
	// False while the orbit pad is touched.
	public bool isActive = true;
	public float startFollowTimer;
	// Yaw offset from the target's heading, set by the orbit pad.
	public float m_smoothTargetAngle;

	float currentDistance;

	public void ResetSmoothFollow ()
	{
		wantedDistance = distance;
		currentDistance = distance;
		startFollowTimer = 0f;
		m_smoothTargetAngle = 0f;
		if (target != null && !isStatic) {
			Follow (1f);
		}
	}

	void LateUpdate ()
	{
		if (target == null || isStatic) {
			return;
		}
		startFollowTimer = isActive ? startFollowTimer + Time.deltaTime : 0f;
		float t = Time.deltaTime * damping;
		// Two seconds after the last drag the camera swings back behind the target.
		if (isActive && startFollowTimer >= 2f) {
			m_smoothTargetAngle = Mathf.LerpAngle (m_smoothTargetAngle, 0f, t);
		}
		if (!cameraBlocked) {
			currentDistance = Mathf.Lerp (currentDistance, wantedDistance, t);
		}
		Follow (t);
	}

	void Follow (float t)
	{
		Quaternion yaw = Quaternion.Euler (0f, target.eulerAngles.y + m_smoothTargetAngle, 0f);
		Vector3 wanted = target.position - yaw * Vector3.forward * currentDistance + Vector3.up * height;
		transform.position = Vector3.Lerp (transform.position, wanted, t);
		transform.LookAt (target);
	}
}
