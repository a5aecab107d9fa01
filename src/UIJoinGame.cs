/*
 * On click, slides the main menu out. It then shows the network menu if a player name is already
 * saved, or the profile menu if not.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIJoinGame : MonoBehaviour,IPointerClickHandler {

    public Animator mainMenu;
    public Animator profileMenu;
    public Animator netMenu;

	public void SetAnimIntVal()
    {      
        
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        mainMenu.Play("HideToRight");
        if (PlayerPrefs.HasKey("PlayerName"))
        {
            netMenu.Play("ShowFromLeft");
        }
        else
        {
            profileMenu.Play("ShowFromLeft");
        }
    }
}
