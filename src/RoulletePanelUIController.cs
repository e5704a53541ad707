/*
 * Roulette panel that listens for player-state events. Only the timer event acts, writing the
 * remaining time into the roulette view's timer text. Switch show and hide reuse the default
 * clips. After the show clip ends, the panel either records a forced show or tries to show an ad,
 * and only then calls the callback. Back goes through the roulette view controller.
 */
using System;
using System.Collections;
using UnityEngine;

public class RoulletePanelUIController : ParentUIController, IPlayerStateListener
{
	[Header("Anim names")]
	public string DefaultShowName;
	public string DefaultHideName;

    public RouletteViewController roulleteViewController;

    #region IPlayerStateListener

    void IPlayerStateListener.OnIslandOpened(Island island, bool justOpened)
    {
    }

    void IPlayerStateListener.OnLevelOpened()
    {
    }

    void IPlayerStateListener.OnLevelCompleted(int levelID, int completeTryCount)
    {
    }

    void IPlayerStateListener.OnUpdateLiveTime()
    {
    }

    void IPlayerStateListener.OnLivesUpdated()
    {
    }

    void IPlayerStateListener.OnMoneyUpdated()
    {
    }

    void IPlayerStateListener.OnUpdateRoulleteTimerEvent(DateTime roulleteCreateTime)
    {
        var curDate = DateTime.UtcNow;

        // Positive while the create time lies ahead of now. Only hours, minutes and seconds print,
        // so 1 h 5 min 9 s shows "01:05:09" and 1 day 2 hours shows "02:00:00".
        TimeSpan span = roulleteCreateTime - curDate;

        string timerString = string.Format("{0:D2}:{1:D2}:{2:D2}", span.Hours, span.Minutes, span.Seconds);
        
        roulleteViewController.Timer.text = timerString;
    }

    void IPlayerStateListener.OnRoulleteOpenEvent()
    {
    }

    void IPlayerStateListener.OnSpellUpdatedEvent(int spellId)
    {
    }

    #endregion
    
	public override void OnDefaultShow(System.Action callback)
	{
		StartCoroutine(OnDefaultShowing(callback));
	}

	public override void OnDefaultHide(System.Action callback)
	{
		StartCoroutine(OnDefaultHiding(callback));
	}

    public override void OnSwitchShow(Action callback)
    {
        OnDefaultShow(callback);
    }

    public override void OnSwitchHide(Action callback)
    {
        OnDefaultHide(callback);
    }

	private IEnumerator OnDefaultShowing(System.Action callback) 
	{
		while (cachedAnimation.IsPlaying(DefaultShowName)) 
		{
			yield return 0;
		}
		
		cachedAnimation.Play(DefaultShowName);
		
		while (cachedAnimation.IsPlaying(DefaultShowName)) 
		{
			yield return 0;
		}

        // Runs before the callback, so the forced show or ad is handled first.
        OnDefaultShowed();

	    if (callback != null)
	        callback();
	}
	
	private IEnumerator OnDefaultHiding(System.Action callback) 
	{
		while (cachedAnimation.IsPlaying(DefaultHideName)) 
		{
			yield return 0;
		}
		
		cachedAnimation.Play(DefaultHideName);
		
		while (cachedAnimation.IsPlaying(DefaultHideName)) 
		{
			yield return 0;
		}

	    if (callback != null)
	        callback();
	}
	
	public override void UpdateView()
	{
		base.UpdateView();
	}
	
    void OnDefaultShowed()
    {
        // A pending forced show is recorded and replaces the ad for this showing.
        if (PlayerManager.instance.state.CanForceShowRoullete)
        {
            PlayerManager.instance.RoulleteForceShowed();
            
            return;
        }

        ShowAds();
    }

    private void ShowAds()
    {
        // The flag is set only when ShowAdvertisement reports success, so a failed try is repeated
        // next time.
        if (!PlayerManager.instance.state.RoulleteAdsShowed)
        {
            bool adsIsShowed = Manager.instance.ShowAdvertisement();

            if (adsIsShowed)
            {
                PlayerManager.instance.RoulleteAdsWasShowed();
            }
        }
    }

    public override void OnBackPressed()
    {
        roulleteViewController.OnClosePanelRequest();
    }

    /// <summary>
    /// Tries the ad first, then redraws the roulette view.
    /// </summary>
    void OnStartForceSpin()
    {
        ShowAds();
        roulleteViewController.UpdateView();
    }
}
