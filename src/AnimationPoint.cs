using UnityEngine;

public class AnimationPoint : MonoBehaviour {

	public bool isLoadingPoint;

    // Update is called once per frame
    void Update () {
	
	}

}
