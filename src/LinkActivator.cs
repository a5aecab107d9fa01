/*
 * In Awake, requests a remote flag and shows or hides this object and the optional banner based on
 * the reply. A reply of "0" or an error hides both; any other text shows them. A timer stops the
 * wait after 10 seconds and leaves visibility as it was. When the player enters on foot, it zeroes
 * the input axes and opens the link popup, and leaving closes it.
 */
using UnityEngine;
using System.Collections;
using UnityStandardAssets.CrossPlatformInput;

public class LinkActivator : MonoBehaviour
{
    public GameObject banner;
    public Material movieMat;

    void Awake()
    {
        string url = "http://farmlink.example/farmingpro-link.php";

        WWW www = new WWW(url);

        // Both coroutines are started by name so each can stop the other by string.
        StartCoroutine( "WaitForInitRequest", www );

        StartCoroutine("WWWTimer");
    }
    IEnumerator WaitForInitRequest2(WWW www)
    {
        yield return www;

        // check for errors
        if (www.error == null)
        {
            Debug.Log("OK");
        }
        else
        {
            Debug.Log(www.error);
        }
    }

    IEnumerator WWWTimer()
    {
        yield return new WaitForSeconds( 10 ); 

        // If the timer fires first, the reply is never handled and the object keeps its current
        // visibility.
        StopCoroutine( "WaitForInitRequest" );
    }
    IEnumerator WaitForInitRequest(WWW www)
    {
        yield return www;

        // The reply arrived in time, so the timeout is cancelled.
        StopCoroutine("WWWTimer");
        // check for errors
        if (www.error == null)
        {
            if( www.text == "0"){
                if( banner )
                {
                    banner.SetActive(false);
                }
                // Hiding this object also takes its trigger, and so the popup, out of play.
                gameObject.SetActive(false);
            }else{
                if (banner)
                {
                    banner.SetActive(true);
                }
                gameObject.SetActive(true);
            }
        }
        else
        {
            if (banner)
            {
                banner.SetActive(false);
            }
            gameObject.SetActive(false);
        }
    }

    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "Player")
        {

            // Only a player on foot opens the popup.
            if ( Player.GetInstance().activeVehicle == null)
            {

                if (CrossPlatformInputManager.VirtualAxisReference("Vertical") != null)
                {
                    CrossPlatformInputManager.VirtualAxisReference("Vertical").Update(0.0f);
                }
                if (CrossPlatformInputManager.VirtualAxisReference("Horizontal") != null)
                {
                    CrossPlatformInputManager.VirtualAxisReference("Horizontal").Update(0.0f);
                }
                if (CrossPlatformInputManager.VirtualAxisReference("Mouse X") != null)
                {
                    CrossPlatformInputManager.VirtualAxisReference("Mouse X").Update(0.0f);
                }
                if (CrossPlatformInputManager.VirtualAxisReference("Mouse Y") != null)
                {
                    CrossPlatformInputManager.VirtualAxisReference("Mouse Y").Update(0.0f);
                }

                LinkPopup.getInstance().OpenPopup();
            }
        }

    }



    void OnTriggerExit(Collider col)
    {
        if (col.gameObject.tag == "Player")
        {
            // Closes on exit whether or not a vehicle is active.
            LinkPopup.getInstance().ClosePopup();
        }
    }
}
