/*
 * Shows the keys an island's paywall asks for against the keys the player holds, plus the buy
 * price, and forwards the panel's button presses to the receiver as named messages carrying the
 * island id. Default and switch show/hide both run the same coroutine pair. Each coroutine lets
 * any running play of the clip finish, plays it, waits for it to end and then calls the callback.
 * UpdateView(Island) stores the model, so the parameterless override redraws the last island.
 * While _waitForUpdate is set, Update polls each frame until the player state and social adapter
 * are ready, then redraws once.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using SocialNetwork;
using UnityEngine.Serialization;

public class PaywallPanelUIController : ParentUIController 
{
    /// <summary>
    /// Message names passed to SendMessage on the receiver; each reaches a receiver method of the
    /// same name.
    /// </summary>
    private const string TRY_OPEN_PAYWALL_EVENT = "OnPaywallTryOpen";
    private const string TRY_BUY_PAYWALL_EVENT = "OnBuyPaywall";
    private const string UPDATE_FRIENDS_EVENT = "UpdateFriendsInPaywall";
    private const string TRY_OPEN_PAYWALL_BY_FRIENDS_EVENT = "OnOpenPaywallByFriends";
    private const string CLOSE_PAYWALL_PANEL_EVENT = "OnClosePaywallPanel";

    private const string SHARE_OPEN_TEXT = "open";
    private const string SHARE_CALL_TEXT = "call";

    /// <summary>
    /// FormerlySerializedAs lets Unity load values saved under the older field name, so inspector
    /// data survives the rename.
    /// </summary>
    [FormerlySerializedAs("keysContainer")]
    [SerializeField] 
    private Transform m_KeysContainer;
    [FormerlySerializedAs("keys")]
    [SerializeField]
    private StarView[] m_Keys;
    [FormerlySerializedAs("buyPaywallPriceMesh")]
    [SerializeField]
    private TextMesh m_BuyPaywallPriceMesh;
    [FormerlySerializedAs("activeKeysPosition")]
    [SerializeField]
    private Vector2[] m_ActiveKeysPosition;
    [FormerlySerializedAs("shareCount")]
    [SerializeField] 
    private TextMesh m_ShareCount;
    [FormerlySerializedAs("shareMessage")]
    [SerializeField] 
	private TextMesh m_ShareMessage; 
    [FormerlySerializedAs("waitAnimation")]
    [SerializeField]
    private Animation m_WaitAnimation;

    /// <summary>
    /// Last island given to UpdateView; while it is null, UpdateView draws nothing.
    /// </summary>
    private Island _model;
    private bool _waitForUpdate;
    /// <summary>
    /// Gates OnWaitAnimationIsEnd replaying the wait animation; UpdateView clears it.
    /// </summary>
    private bool _waitFriends;

	[Header("Animations")]
	[FormerlySerializedAs("SwitchShowName")]
    [SerializeField] 
    private string m_SwitchShowName;
    [FormerlySerializedAs("SwitchHideName")]
    [SerializeField]
    private string m_SwitchHideName;

	public override void OnDefaultShow(System.Action callback) 
	{
		StartCoroutine(OnSwitchShowing(callback));
	}
    
	public override void OnDefaultHide(System.Action callback) 
	{
		StartCoroutine(OnSwitchHiding(callback));
	}

    public override void OnSwitchShow(System.Action callback) 
	{
		StartCoroutine(OnSwitchShowing(callback));
	}
	
	public override void OnSwitchHide(System.Action callback) 
	{
		StartCoroutine(OnSwitchHiding(callback));
	}
	
	/// <summary>
	/// The first loop keeps Play from restarting a clip already under way; yield return 0 waits one
	/// frame. A null callback is allowed.
	/// </summary>
	private IEnumerator OnSwitchShowing(System.Action callback) 
	{
		while (cachedAnimation.IsPlaying(m_SwitchShowName)) 
		{
			yield return 0;
		}

		cachedAnimation.Play(m_SwitchShowName);
        
		while (cachedAnimation.IsPlaying(m_SwitchShowName)) 
		{
			yield return 0;
		}

        if(callback != null)
		    callback();
	}
	
	private IEnumerator OnSwitchHiding(System.Action callback) 
	{
		while(cachedAnimation.IsPlaying(m_SwitchHideName)) 
		{
			yield return 0;
		}
		
		cachedAnimation.Play(m_SwitchHideName);
		
		while(cachedAnimation.IsPlaying(m_SwitchHideName)) 
		{
			yield return 0;
		}
	    if (callback != null)
	        callback();
	}

    void Update()
    {
        if(!_waitForUpdate) return;

        // With no player state yet, polling simply continues next frame.
        if(PlayerManager.instance.state == null) return;

        var adapter = SocialManager.instance.GetAdapterByType(PlayerManager.instance.state.NetworkLoginedType);

        // With an adapter for the login type, the redraw waits until it is initialised, its
        // friends are loaded and the state no longer waits on a friends count; with no adapter it
        // redraws at once.
        if (adapter != null)
        {
            if (!adapter.isInitialised || PlayerManager.instance.state.WaitFriendsCount || !adapter.friendsLoaded)
                return;
        }

        // Cleared before redrawing so each request redraws only once.
        _waitForUpdate = false;
        UpdateView();
    }

	public override void UpdateView() 
	{
	    UpdateView(_model);
	}

    public void UpdateView(Island model)
    {
        _model = model;

        if (_model == null) return;

        _waitFriends = false;

        // The wait animation is stopped only while the panel's object is inactive in the
        // hierarchy.
        if(!cachedGameObject.activeInHierarchy) 
            m_WaitAnimation.Stop();

        // count is the slots the island needs and value the keys held; both are post-decremented,
        // so each is compared before it drops. Example: valueCount 3, Keys 1, five views gives
        // slot 0 Taken, slots 1 and 2 notTaken, slots 3 and 4 hidden, and index 3, so the
        // container uses offset entry 2.
        var count = model.valueCount;
        var value = PlayerManager.instance.state.Keys;

        int index = 0;

        for (int i = 0; i < m_Keys.Length; i++)
        {
            if (count-- > 0)
            {
                index++;

                if (value-- > 0)
                {
                    m_Keys[i].state = StarView.StarState.Taken;
                }
                else
                {
                    m_Keys[i].state = StarView.StarState.notTaken;
                }

				m_Keys[i].gameObject.SetActive(true);
            }
            else
            {
				m_Keys[i].gameObject.SetActive(false);
            }
        }

        // The container offset is picked by the number of shown keys, one-based; a count at or
        // past the table length, or a model needing zero keys, falls back to entry 0.
        if (index == 0 || index >= m_ActiveKeysPosition.Length)
        {
            m_KeysContainer.transform.localPosition = m_ActiveKeysPosition[0];
        }
        else
        {
            m_KeysContainer.transform.localPosition = m_ActiveKeysPosition[index - 1];
        }

        m_BuyPaywallPriceMesh.text = Configuration.PAYWALL_BUY_PRICE.ToString();

        UpdateFriendOpenButton();
    }

    void UpdateFriendOpenButton()
    {
    }


	 private void OnOpenPaywallPressed()
    {
        if (reciever != null)
        {
            // DontRequireReceiver means no error is logged if the receiver has no matching method.
            reciever.SendMessage(TRY_OPEN_PAYWALL_EVENT, _model.id, SendMessageOptions.DontRequireReceiver);
        }
    }

    private void OnBuyPaywallPressed()
    {
        if (reciever != null)
        {
            reciever.SendMessage(TRY_BUY_PAYWALL_EVENT, _model.id, SendMessageOptions.DontRequireReceiver);
        }
    }

    private void OnClosePaywallPressed()
    {
        if (reciever != null)
        {
            reciever.SendMessage(CLOSE_PAYWALL_PANEL_EVENT, SendMessageOptions.DontRequireReceiver);
        }
    }
    
    void OnSocialSharingPressed()
    {
    }

    void OnRefresFriendsButtonPressed()
    {
    }

    void OnSocialNetworkConnectRequest()
    {
        if (reciever != null)
        {
            // Sent without options, so Unity logs an error when the receiver has no method by this
            // name.
            reciever.SendMessage("OnSocialNetworkConnectRequest");
        }
    }

    void OnWaitAnimationIsEnd()
    {
        // Replays the wait animation each time it ends, and only while _waitFriends is set.
        if (!_waitFriends)
            return;

        m_WaitAnimation.Play();
    }

    public override void OnBackPressed()
    {
        // The back button behaves as the close button.
        OnClosePaywallPressed();
    }
}
