/*
 * Shows one of two child objects according to a three-state value and forwards clicks to reciever
 * as the configured message with networkType. Setting currentState refreshes the children
 * immediately; disabled hides both.
 */
using UnityEngine;

public class SocialPostButtonController : MonoBehaviour 
{
	public enum ButtonState : byte
	{
		enabled,
		waitAnswer,
		disabled,
	}
	
	public GameObject reciever;
	public string message;	
	public SocialNetworkType networkType; 
	
	public GameObject enabledObject;
	public GameObject waitingObject;

    ButtonState _currentState;

    public ButtonState currentState {
        get {
            return _currentState;
        }
        set {
            _currentState = value;
            UpdateView();
        }
    }
	
	/// <summary>
	/// Unassigned children are skipped, so either object may be left empty.
	/// </summary>
	void UpdateView()
	{
		switch (currentState)
		{
		case ButtonState.enabled:
			if (enabledObject != null)
				enabledObject.SetActive(true);
			if (waitingObject != null)
				waitingObject.SetActive(false);
			break;
		case ButtonState.waitAnswer:
			if (enabledObject != null)
				enabledObject.SetActive(false);
			if (waitingObject != null)
				waitingObject.SetActive(true);
			break;
		case ButtonState.disabled:
			if (enabledObject != null)
				enabledObject.SetActive(false);
			if (waitingObject != null)
				waitingObject.SetActive(false);
			break;
		default:
			break;
		}
	}
	
	void Update() 
	{
		
	}
	
	/// <summary>
	/// Clicks in waitAnswer or disabled are ignored.
	/// </summary>
	void OnClick()
	{
		if (currentState != ButtonState.enabled)
			return;
		if (reciever != null)
		{
			reciever.SendMessage(message, networkType);
		}
	}
}
