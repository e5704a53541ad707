/*
 * Fills the panel shown before a level: island and level number, stars earned, mission text, a
 * background chosen by island number and the level's friends list. Accept and decline send the
 * level id to the receiver as named messages, and back acts as decline. While the social adapter
 * is still initialising, or is logged in with friends not yet loaded, Update polls and redraws
 * once that settles.
 */
using System.Collections;
using System.Collections.Generic;
using SocialNetwork;
using UnityEngine;

public class PregamePanelUIController : ParentUIController 
{
	public StarView[] stars;
	public TextMesh leveNumberMesh;
	public TextMesh missionTextMesh;
	
	public FriendsListUIController friendsController;
    [SerializeField] private UITexture m_BackgroundUITexture;

    public static string BRING_TO_BOTTOM_TASK = "bring_to_bottom_task";
	public static string DESTROY_JELLY_TASK = "destroy_jelly_task";
	public static string SCORE_GEMS_COLOR_TASK = "score_gems_color_task";

	public static string SCORE_POINT = "score_point";
	public static string TIME_TASK = "_time_task";
	public static string MOVE_TASK = "_move_task";
    
    /// <summary>
    /// Set by UpdateView when an adapter exists, is uninitialised or logged in, and has not loaded
    /// friends; Update polls only while it is set.
    /// </summary>
    private bool mWaitFriends;

	[Header("Animations")]
	public string SwitchShowName;
	public string SwitchHideName;

	public Island Island { get; set; }
    public Level Level { get; set; }

	public override void OnSwitchShow(System.Action callback) 
	{
		StartCoroutine(OnSwitchShowing(callback));
	}
	
	public override void OnSwitchHide(System.Action callback) 
	{
		StartCoroutine(OnSwitchHiding(callback));
	}

	/// <summary>
	/// Lets any running play of the clip finish before playing it, then calls the callback once it
	/// ends.
	/// </summary>
	private IEnumerator OnSwitchShowing(System.Action callback) 
	{
		while (cachedAnimation.IsPlaying(SwitchShowName))
		{
			yield return 0;
		}
		
		cachedAnimation.Play(SwitchShowName);
		
		while (cachedAnimation.IsPlaying(SwitchShowName))
		{
			yield return 0;
		}
		
        if(callback != null)
		    callback();
	}
	
	private IEnumerator OnSwitchHiding(System.Action callback) 
	{
		while (cachedAnimation.IsPlaying(SwitchHideName))
		{
			yield return 0;
		}
		
		cachedAnimation.Play(SwitchHideName);
		
		while (cachedAnimation.IsPlaying(SwitchHideName))
		{
			yield return 0;
		}
	    if (callback != null)
	        callback();
	}
	
	public override void UpdateView()
	{
        if (Level == null)
            return;
        
        // With no island, background key 0 is used.
        m_BackgroundUITexture.mainTexture = PersonageBackgroundSelector.Instance.GetBackgroundByKey(Island == null ? 0 : Island.number);
        
		leveNumberMesh.text = string.Format("{0}/{1}", Level.islandNumber, Level.levelNumber);
		
		int starsCollected = Level.starsCollected;
		// The first starsCollected views are Taken: 2 collected of 3 gives Taken, Taken, notTaken.
		for(int i = 0; i < stars.Length; i++)
		{
			if(starsCollected-- > 0)
			{
				stars[i].state = StarView.StarState.Taken;
			}
			else
			{
				stars[i].state = StarView.StarState.notTaken;
			}
		}
		
		var conditions = Level.necessaryConditions;

		missionTextMesh.text = MissionHelper.GenerateMissionText(conditions);

        friendsController.Model = Level;
        friendsController.UpdateView();

        var cur = SocialManager.instance.GetAdapterByType(PlayerManager.instance.state.NetworkLoginedType);

        // The connect button is enabled when there is no adapter or it is not logged in.
        friendsController.SetSocialButtonEnabled(cur == null || !cur.isLoggedIn);

        mWaitFriends = cur != null && (!cur.isInitialised || cur.isLoggedIn) && !cur.friendsLoaded;
	}

    void Update()
    {
        if (!mWaitFriends)
            return;

        var cur = SocialManager.instance.GetAdapterByType(PlayerManager.instance.state.NetworkLoginedType);

        if (cur == null)
            return;

        // An initialised, logged-out adapter or loaded friends trigger a redraw, and the redraw
        // recomputes mWaitFriends, which ends polling.
        if (cur.isInitialised && !cur.isLoggedIn)
        {
            UpdateView();
        }
        else
        {
            if (!cur.friendsLoaded)
                return;

            UpdateView();
        }
    }

	private void OnAcceptButtonPressed()
	{
        if (reciever != null)
		{
			reciever.SendMessage("OnStartLevelAcceptPressed", Level.Id, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	private void OnDeclineButtonPressed()
	{
        if (reciever != null)
		{
			reciever.SendMessage("OnPregamePanelClose", Level.Id, SendMessageOptions.DontRequireReceiver);
		}
	}

    void OnSocialNetworkConnectRequest()
    {
        if (reciever != null)
        {
            // Sent without options, so Unity logs an error when the receiver lacks this method.
            reciever.SendMessage("OnSocialNetworkConnectRequest");
        }
    }
    
    public override void OnBackPressed()
    {
        OnDeclineButtonPressed();
    }
}
