/*
 * Reports whether anything overlaps this trigger: trigger contacts clear isActive, and FixedUpdate
 * sets it true again on each physics step.
 */
using UnityEngine;

public class SpawnPoint : MonoBehaviour {

	public bool isActive = true;

	private void OnDrawGizmos (){
		Gizmos.color = Color.black;
		Gizmos.DrawCube(transform.position +Vector3.up*1f, Vector3.one * 2);
	}

	void OnTriggerEnter (Collider col){
		isActive = false;
	}

	void OnTriggerStay (Collider col){
		isActive = false;
	}


	void OnTriggerExit (Collider col){
		isActive = true;
	}

	void FixedUpdate (){
		isActive = true;
	}
}
