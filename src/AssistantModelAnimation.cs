using UnityEngine;

public class AssistantModelAnimation : MonoBehaviour
{

    public Animator assistantAnimator;  //Simple Referece to the Apc Animator
    public CarUserControl carUserControl; //Simple Referece to the carUserControl Script.

    // Update is called once per frame
    void Update()
    {
        // Blend follows steering only while the car is AI-controlled; otherwise the Animator keeps
        // its last Blend value.
        if (assistantAnimator != null & carUserControl != null && carUserControl.GetIsAiControlled())
            assistantAnimator.SetFloat("Blend", carUserControl.GetSteeringValue()); //Set the Blend value in the Animator according to the steering value.
    }


}
