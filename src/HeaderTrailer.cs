/*
 * Mounts a header object onto this trailer and later removes it. LoadHeader swings the trailer to
 * the header's yaw and places it beside the header on the side chosen by orientation. It drops the
 * trailer onto the Ground layer, then parents the header at headerPosition and adjusts its
 * connector and physics. UnloadHeader reuses the height, rotation and connector size that
 * LoadHeader stored.
 */
using UnityEngine;

using UnityEngine.Networking;

public class HeaderTrailer : NetworkBehaviour
{

	public enum HeaderTrailerOrientation
	{
		LEFT,
		RIGHT
	}
	public HeaderTrailerOrientation orientation;

	public Transform headerPosition;
	private GameObject mCurrentHeaderObject;

	private float mConnectorInitialVertSize;
	private float mHeightDif;
	private Quaternion mInitialRot;

	public void LoadHeader(GameObject headerObject, bool offset = true)
	{
		// A header already carried is a child of headerPosition, so it is detached first;
		// otherwise rotating and moving this trailer below would drag it along.
		if (headerObject == mCurrentHeaderObject) {
			headerObject.transform.SetParent (null);
		}

		// Keeping only the y and w parts gives the header's yaw without pitch or roll; for a pure
		// turn about Y those are the only non-zero parts anyway.
		Quaternion q = Quaternion.identity;
		q.y = headerObject.transform.rotation.y;
		q.w = headerObject.transform.rotation.w;
		transform.rotation = q;

		// Read after the rotation is set, since headerPosition moves with this transform.
		Vector3 startPos = headerPosition.position;

		Vector3 offSetV = this.transform.position - startPos;
		// Project offSetV onto XZ plane
		offSetV = VectorUtils.to3D(VectorUtils.xz(offSetV));
		this.transform.position = headerObject.transform.position + offSetV;


		if (orientation == HeaderTrailerOrientation.LEFT) {
			this.transform.RotateAround(headerPosition.position, Vector3.up, -90.0f);
		} else {
			this.transform.RotateAround(headerPosition.position, Vector3.up, 90.0f);
		}

		if (offset) {
			this.transform.Translate((2.5f * VectorUtils.to3D(VectorUtils.xz(headerPosition.forward))), Space.World);
		}

		// Perform raycast to finetune position of attach point
		RaycastHit hit;
		// Drops the trailer onto the first Ground hit below it; with no hit, the trailer keeps the
		// header's height set above.
		if (Physics.Raycast (transform.position, Vector3.down, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("Ground"))) {
			Vector3 yTrans = hit.point - transform.position;
			this.transform.Translate (yTrans);
		}


		mHeightDif = (headerObject.transform.position - headerPosition.position).y;
		mInitialRot = headerObject.transform.rotation;

		// Extend connector size for harvesters
		BoxCollider headerConn = headerObject.GetComponent<FieldTool>().connector as BoxCollider;
		// Saved so UnloadHeader can restore the connector's original height.
		mConnectorInitialVertSize = headerConn.size.y;
		Vector3 headerConnExtSize = headerConn.size;
		headerConnExtSize.y = 2.0f;
		headerConn.size = headerConnExtSize;

		// Attach Header
		headerObject.transform.SetParent (headerPosition);
		headerObject.transform.localPosition = Vector3.zero;
		headerObject.transform.localRotation = Quaternion.identity;
		mCurrentHeaderObject = headerObject;

		headerObject.GetComponent<Rigidbody> ().interpolation = RigidbodyInterpolation.None;

		this.gameObject.SetActive (true);
		mCurrentHeaderObject.GetComponent<FieldTool>().toolColliders.SetActive(false);
	}

	public void UnloadHeader()
	{
		if (mCurrentHeaderObject) {
			mCurrentHeaderObject.transform.SetParent (null);
			this.gameObject.SetActive (false);

			// Reset Header Vectors and Rotations
			mCurrentHeaderObject.transform.Translate(-Vector3.up * mHeightDif); 

			mCurrentHeaderObject.transform.rotation = mInitialRot; 

			BoxCollider headerConn = mCurrentHeaderObject.GetComponent<FieldTool>().connector as BoxCollider;
			Vector3 headerConnIniSize = headerConn.size;
			headerConnIniSize.y = mConnectorInitialVertSize;
			headerConn.size = headerConnIniSize;

			mCurrentHeaderObject.GetComponent<Rigidbody> ().interpolation = RigidbodyInterpolation.Interpolate;

			mCurrentHeaderObject.GetComponent<FieldTool>().toolColliders.SetActive(true);
		}
	}
}
