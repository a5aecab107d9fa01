using System;
using UnityEngine;

// A bale on the field. Once the baler drops it (isActive), it records its pose and joins Fields.bales, so it is saved
// with the slot until a bale loader picks it up.
public class Bale : MonoBehaviour
{
	[Serializable]
	public class BaleData
	{
		public float position_x;
		public float position_y;
		public float position_z;
		public float rotation_x;
		public float rotation_y;
		public float rotation_z;
		public float rotation_w;
		public int baleType;

		public Vector3 getPosition() {
			return new Vector3(position_x, position_y, position_z);
		}

		public Quaternion getRotation() {
			return new Quaternion(rotation_x, rotation_y, rotation_z, rotation_w);
		}
	}

	public bool isActive;
	public BaleData data;
	public FarmProduct farmProduct;
	// 0: straw or hay bale (Plants.baleObject), 1: grass bale (Plants.grassBaleObject).
	public int baleType;

	void Update()
	{
		if (!isActive) return;
		isActive = false;
		data = new BaleData();
		data.position_x = transform.position.x;
		data.position_y = transform.position.y;
		data.position_z = transform.position.z;
		data.rotation_x = transform.rotation.x;
		data.rotation_y = transform.rotation.y;
		data.rotation_z = transform.rotation.z;
		data.rotation_w = transform.rotation.w;
		data.baleType = baleType;
		if (Fields.GetInstance() != null) {
			Fields.GetInstance().bales.Add(data);
		}
	}
}
