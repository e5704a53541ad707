/*
 * Paywall panel that lists the keys an island needs and marks the ones the player already holds.
 * UpdateView shows one key view per required key, marks the first ones as Taken up to the player's
 * key count, and places the container by how many are shown. Show and hide, default or switch, all
 * play the switch clips. The back press sends a close-request message to the receiver.
 */
using System.Collections;

using UnityEngine;

public class PaywallInactivePanelUIController : ParentUIController
{
    /// <summary>
    /// Method name passed to SendMessage on the receiver when closing is requested.
    /// </summary>
    public const string ON_CLOSE_REQUEST_EVENT  = "OnCloseInactivePaywallPanel";

    public Transform    keysContainer;

    public StarView[]   keys;
    /// <summary>
    /// Container positions indexed by shown key count minus one.
    /// </summary>
    public Vector2[]    activeKeysPosition;
    
    /// <summary>
    /// Both the default and switch transitions of this panel play these two clips.
    /// </summary>
    [Header("Animations")]
    public string       SwitchShowName;
    public string       SwitchHideName;

    #region Proto ParentUIController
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
    /// Called when panel is Showing assync
    /// </summary>
    /// <returns>The default showing.</returns>
    private IEnumerator OnSwitchShowing(System.Action callback)
    {
        while (cachedAnimation.IsPlaying(SwitchShowName))
        {
            yield return null;
        }
        
        cachedAnimation.Play(SwitchShowName);
        
        while (cachedAnimation.IsPlaying(SwitchShowName))
        {
            yield return null;
        }
        
        if (callback != null)
        {
            callback();
        }
    }
    
    /// <summary>
    /// Called when panel is Hiding assync
    /// </summary>
    /// <returns>The default hiding.</returns>
    private IEnumerator OnSwitchHiding(System.Action callback)
    {
        while (cachedAnimation.IsPlaying(SwitchHideName))
        {
            yield return null;
        }
        
        cachedAnimation.Play(SwitchHideName);
        
        while (cachedAnimation.IsPlaying(SwitchHideName))
        {
            yield return null;
        }
        
        if (callback != null)
        {
            callback();
        }
    }
    #endregion
    
    /// <summary>
    /// A null model leaves the keys and container as they were. Example: valueCount 3, the player
    /// holds 1 key, and there are 5 key views. Key 0 becomes Taken, keys 1 and 2 notTaken, and keys
    /// 3 and 4 are hidden. With a 4-entry position table the container goes to entry 2.
    /// </summary>
    public void UpdateView(Island model)
    {
        if (model == null)
        {
            return;
        }

        int activeValueCount = model.valueCount;
        int playerKeys = PlayerManager.instance.state.Keys;
        int activeKeysCount = 0;

        // Activating right amount of keys and marking them as Taken if player has them
        for (int i = 0; i < keys.Length; ++i)
        {
            // Post-decrement compares the value before subtracting, so exactly valueCount views
            // pass, capped by the number of views; the player-key check works the same way.
            if (activeValueCount-- > 0)
            {
                activeKeysCount++;

                if(playerKeys-- > 0)
                {
                    keys[i].state = StarView.StarState.Taken;
                }
                else
                {
                    keys[i].state = StarView.StarState.notTaken;
                }

                keys[i].gameObject.SetActive(true);
                continue;
            }

            keys[i].gameObject.SetActive(false);
        }
    
        // Positions are indexed by shown count minus one, e.g. 2 keys uses position 1. When the
        // count reaches the table length, or no key is needed, the first entry is used instead.
        if (activeKeysCount == 0 || activeKeysCount >= activeKeysPosition.Length)
        {
            keysContainer.transform.localPosition = activeKeysPosition[0];
        }
        else
        {
            keysContainer.transform.localPosition = activeKeysPosition[activeKeysCount - 1];
        }
    }

    /// <summary>
    /// Does nothing when no receiver is set.
    /// </summary>
    private void OnPaywallCloseRequest()
    {
        if(reciever != null)
        {
            reciever.SendMessage(ON_CLOSE_REQUEST_EVENT);
        }
    }

    /// <summary>
    /// Back press asks the receiver to close the panel rather than hiding it here.
    /// </summary>
    public override void OnBackPressed()
    {
        OnPaywallCloseRequest();
    }
}
