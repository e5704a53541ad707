/*
 * Shows a social network button as either its icon or a loader. Update compares the public
 * buttonState with the last applied state and calls ChangeState on a change, which swaps the icons
 * and toggles the collider. Clicks send OnSocialPostPressed with networkType to reciever.
 */
using UnityEngine;

public class SocialButtonUIController : MonoBehaviour {
    public enum SocialButtonState : byte
    {
        normalState,
        waitingState,
    }

	public SocialNetworkType networkType;
    SocialButtonState mButtonState;
    public SocialButtonState buttonState;
    public GameObject networkIcon;
    public GameObject loaderIcon;
    public Vector3 dropPos;
	public Drop drop;
	public Mover mover;
    public GameObject reciever;

    void Update() {
        if (buttonState != mButtonState) {
            ChangeState();
        }
    }

    void ChangeState() {
        mButtonState = buttonState;
        switch (mButtonState) {
            case SocialButtonState.normalState:
                networkIcon.SetActive(true);
                loaderIcon.SetActive(false);
                GetComponent<Collider>().enabled = true;
                break;
            case SocialButtonState.waitingState:
                networkIcon.SetActive(false);
                loaderIcon.SetActive(true);
                GetComponent<Collider>().enabled = false;
                break;
        }
    }

    void OnClick() {
        if (reciever != null) {
            reciever.SendMessage("OnSocialPostPressed", networkType);
        }
    }

    /// <summary>
    /// Mover is turned off before the drop starts. ChangeState re-enables the collider in the
    /// normal state, so disabling it has to come after that call.
    /// </summary>
    public void RemoveButton() {
		mover.enabled = false;
		buttonState = SocialButtonState.normalState;
        ChangeState();
        GetComponent<Collider>().enabled = false;
		drop.DropTo(dropPos);
    }
}
