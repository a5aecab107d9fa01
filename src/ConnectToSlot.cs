/*
 * Connects the game as a network client to the address typed into a UI field, showing a loading
 * icon in place of the normal icon meanwhile. ConnectEvent starts WaitForLoad, which clears the
 * slot selection, marks the game as multiplayer and drops any old client. It then waits for the
 * game scene to be loaded, starts a client and waits for it to connect. CheckConnection then
 * watches the link, and OnDisable puts the idle state back.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ConnectToSlot : MonoBehaviour
{
    public Text txt;
    public Text adress;

    public Image icon;
    public Image loadingIcon;

    public float timestamp;

    private bool loading;
    private NetworkClient client;

    public void ConnectEvent()
    {
        // The loading flag blocks a second attempt until OnDisable clears it.
        if (!loading)
        {
            // Started by name because the string form of StopCoroutine used in OnDisable only
            // stops coroutines that were started by name.
            StartCoroutine("WaitForLoad");
        }
    }

    private void OnDisable()
    {
        StopCoroutine("WaitForLoad");
        StopCoroutine("CheckConnection");
        loading = false;
        icon.enabled = true;
        loadingIcon.enabled = false;
    }
    
    private IEnumerator WaitForLoad()
    {
        icon.enabled = false;
        loadingIcon.enabled = true;
        loading = true;
        string sceneName = "Game_OST";
        sceneName = "Game_OST_Android";

        Scene gameScene = SceneManager.GetSceneByName(sceneName);
        GameController.getInstance().currentSlot = -1;
        GameController.getInstance().currentSlotObject = null;
        GameController.getInstance().muliplayerGame = true;
        MGPaymentSystem.getInstance().slotNum = -1;

        try
        {
            if (NetworkManager.singleton.client != null)
            {
                NetworkManager.singleton.client.Disconnect();
            }
        }
        catch (System.Exception e)
        {
            txt.text = e.Message + "---\n---" + e.StackTrace;
        }

        NetworkManager.singleton.networkAddress = adress.text;

        while (!gameScene.isLoaded)
        {
            yield return new WaitForEndOfFrame();
        }

        try
        {
            client = NetworkManager.singleton.StartClient();
        }
        catch (System.Exception e)
        {
            txt.text = e.Message + "---\n---" + e.StackTrace;
        }

        while (!client.isConnected)
        {
            yield return new WaitForEndOfFrame();
        }
        
        StartCoroutine("CheckConnection");
    }

    private IEnumerator CheckConnection()
    {
        while (client.isConnected)
        {
            yield return new WaitForEndOfFrame();
        }
        // When the link drops, this resets the icons and the loading flag so that ConnectEvent can
        // start a fresh attempt.
        OnDisable();
    }
}
