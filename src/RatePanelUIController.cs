/*
 * Drives the rate prompt. Its show and hide clips each wait for any running play to end, play, and
 * call the callback afterwards. UpdateView resets the rate view, and the view's requests go to the
 * receiver as named messages.
 */
using System.Collections;
using UnityEngine;

public class RatePanelUIController : ParentUIController
{
    /// <summary>
    /// Method names looked up on the receiver; they are sent without options, so Unity logs an
    /// error if the receiver lacks the method.
    /// </summary>
    public static string RATE_LATER_EVENT = "OnRateLaterPressed";
    public static string SEND_MESSAGE_EVENT = "OnSendMessagePressed";
    public static string RATE_EVENT = "OnRatePressed";
    public static string OPEN_STORE_EVENT = "OnOpenRate";
    
	public RateViewController rateController;

	public string defaultShowName;
	public string defaultHideName;
	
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
		while (cachedAnimation.IsPlaying(defaultShowName)) 
		{
			yield return 0;
		}
		
		cachedAnimation.Play(defaultShowName);
		
		while (cachedAnimation.IsPlaying(defaultShowName)) 
		{
			yield return 0;
		}
	    if (callback != null)
	        callback();
	}
	
	private IEnumerator OnDefaultHiding(System.Action callback) 
	{
		while (cachedAnimation.IsPlaying(defaultHideName)) 
		{
			yield return 0;
		}
		
		cachedAnimation.Play(defaultHideName);
		
		while (cachedAnimation.IsPlaying(defaultHideName)) 
		{
			yield return 0;
		}

	    if (callback != null)
	        callback();
	}

    public override void UpdateView()
    {
        rateController.Reset();
    }

    void OnRateLaterRequest()
    {
        if (reciever != null)
        {
            reciever.SendMessage(RATE_LATER_EVENT);
        }
    }

    void OnSendMessageRequest()
    {
        if (reciever != null)
        {
            reciever.SendMessage(SEND_MESSAGE_EVENT);
        }
    }

    void OnRateRequest()
    {
        if (reciever != null)
        {
            reciever.SendMessage(RATE_EVENT);
        }
    }

    void OnOpenStoreRequest()
    {
        if (reciever != null)
        {
            reciever.SendMessage(OPEN_STORE_EVENT);
        }
    }

    public override void OnBackPressed()
    {
        // Back is treated as choosing to rate later rather than as a separate close.
        OnRateLaterRequest();
    }
}
