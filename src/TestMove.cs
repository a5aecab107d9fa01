using UnityEngine;

public class TestMove : MonoBehaviour {

	public bool isActive = true;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (isActive) {
			transform.position -= transform.forward * Time.deltaTime / 2f;
		}
	}

	void OnCollisionEnter(Collision col) {
	}

	void OnTriggerEnter(Collider col) {
		if (col.name == "LoaderInput") {
			isActive = false;
		}
	}
}
