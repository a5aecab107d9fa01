/*
 * Trigger object marking a field. It hides itself once the field is unlocked and shows otherwise,
 * refreshing at game start and on field-change events. When the player enters on foot, it zeroes
 * the virtual movement and look axes and opens the field popup. Leaving hides the popup.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

public class FieldActivator : MonoBehaviour {

	public FarmField field;

    void Awake()
    {
        // OnGameStarted stays subscribed from Awake to OnDestroy. OnFieldChangeAction is dropped
        // in OnDisable, so once Refresh hides this object it stops hearing field changes.
        EventsManager.OnGameStarted += Init;
    }

    public void OnEnable()
    {
        EventsManager.OnFieldChangeAction += Refresh;
    }
    public void OnDisable()
    {
        EventsManager.OnFieldChangeAction -= Refresh;
    }
    public void OnDestroy()
    {
        if (EventsManager.GetInstance() != null)
        {
            EventsManager.OnGameStarted -= Init;
        }
    }

    public void Refresh ( FarmField f  ) {
		
		// Events for other fields are ignored.
		if( f == field ){
			if( field.IsUnlocked ){
				gameObject.SetActive(false);
			}else{
				gameObject.SetActive(true);
			}
		}
	}

    public void Init()
    {
        Refresh(field);
    }
	
	void OnTriggerEnter( Collider col)
    {
        if (col.gameObject.CompareTag("Player") )
        {
			// Only a player on foot gets the popup.
			if( Player.GetInstance().activeVehicle == null ){

				// Each axis is zeroed only if it is registered with the input manager.
				if( CrossPlatformInputManager.VirtualAxisReference( "Vertical" ) != null )
				{
					CrossPlatformInputManager.VirtualAxisReference( "Vertical" ).Update( 0.0f );
				}
				if( CrossPlatformInputManager.VirtualAxisReference( "Horizontal" ) != null )
				{
					CrossPlatformInputManager.VirtualAxisReference( "Horizontal" ).Update( 0.0f );
				}
				if( CrossPlatformInputManager.VirtualAxisReference( "Mouse X" ) != null )
				{
					CrossPlatformInputManager.VirtualAxisReference( "Mouse X" ).Update( 0.0f );
				}
				if( CrossPlatformInputManager.VirtualAxisReference( "Mouse Y" ) != null )
				{
					CrossPlatformInputManager.VirtualAxisReference( "Mouse Y" ).Update( 0.0f );				
				}

                EventsManager.GetInstance().ShowFieldPopup(field,Player.GetInstance().networkPlayer);
			}
        }
    }
	
	void OnTriggerExit(Collider col)
	{
        if (col.gameObject.CompareTag("Player") )
		{
            EventsManager.GetInstance().HideFieldPopup(Player.GetInstance().networkPlayer);
		}
	}
}
