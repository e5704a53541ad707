/*
 * Share panel that plays its show and hide clips, each waiting for any running play and calling
 * the callback after. Close and back both become a close message to the receiver.
 */
using System.Collections;
using UnityEngine;

public class SharePanelUIController : ParentUIController 
{
    private static string ON_CLOSE_BUTTON_PRESSED_EVENT = "CloseSharePanelRequest";

    public System.Action closeCallback { get; set; }

    [Header("Animations")]
	public string defaultShowAnimName;
    public string defaultHideAnimName;

    public SocialPostingPanelUIController postingController;

	public override void OnDefaultShow(System.Action callback) 
    {
        StartCoroutine(OnDefaultShowing(callback));
    }

	public override void OnDefaultHide(System.Action callback) 
    {
        StartCoroutine(OnDefaultHiding(callback));
    }

	private IEnumerator OnDefaultShowing(System.Action callback) 
	{
        while (cachedAnimation.IsPlaying(defaultShowAnimName)) 
        {
			yield return 0;
		}

        cachedAnimation.Play(defaultShowAnimName);

		while (cachedAnimation.IsPlaying(defaultShowAnimName)) 
		{
            yield return 0;
		}

        if(callback != null)
            callback();
	}

	private IEnumerator OnDefaultHiding(System.Action callback) 
	{
        while (cachedAnimation.IsPlaying(defaultHideAnimName)) 
		{
            yield return 0;
		}

        cachedAnimation.Play(defaultHideAnimName);

        while(cachedAnimation.IsPlaying(defaultHideAnimName)) 
		{
            yield return 0;
		}

        if(callback != null)
            callback();
	}

    public void PrepareView()
    { 
    }

	private void OnCloseRequest()
	{
        // While GUIManager is blocked, close and back are ignored and the panel stays open.
        if (GUIManager.instance.isBlocked)
        {
            return;
        }

        if (reciever != null)
        {
            // Sent without options, so Unity logs an error if the receiver lacks this method.
            reciever.SendMessage(ON_CLOSE_BUTTON_PRESSED_EVENT);
        }
	}

    public override void OnBackPressed()
    {
        OnCloseRequest();
    }
}
