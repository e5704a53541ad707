/*
 * Plays named show and hide animation clips for a panel and invokes the callback once each
 * finishes. It also holds a MatchThreeManager that callers assign.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class MiniGameRequestPanelUIController : ParentUIController
{
    [Header("Animations")]
    public string defaultShowAnimationName;
    public string defaultHideAnimationName;

    /// <summary>
    /// Assigned from outside; nothing in this class reads it.
    /// </summary>
    public MatchThreeManager GameManager
    {
        get;
        set;
    }

    #region Proto ParentUIController
    public override void OnDefaultShow(System.Action callback)
    {
        StartCoroutine(OnDefaultShowing(callback));
    }
    
    /// <summary>
    /// Unity does not start a coroutine on an inactive GameObject. When the panel is not active in
    /// the hierarchy, the callback runs at once, so the caller's chain still continues.
    /// </summary>
    public override void OnDefaultHide(System.Action callback)
    {
        if(cachedGameObject.activeInHierarchy)
        {
            StartCoroutine(OnDefaultHiding(callback));
        }
        else if(callback != null)
        {
            callback();
        }
    }
    
    /// <summary>
    /// Called when panel is Showing assync
    /// </summary>
    /// <returns>The default showing.</returns>
    private IEnumerator OnDefaultShowing(System.Action callback)
    {
        // Waits for any play of the show clip already running before restarting it; the callback
        // runs only after the new play ends.
        while (cachedAnimation.IsPlaying(defaultShowAnimationName))
        {
            yield return null;
        }
        
        cachedAnimation.Play(defaultShowAnimationName);
        
        while (cachedAnimation.IsPlaying(defaultShowAnimationName))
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
    private IEnumerator OnDefaultHiding(System.Action callback)
    {
        // Same waiting pattern as showing, using the hide clip.
        while (cachedAnimation.IsPlaying(defaultHideAnimationName))
        {
            yield return null;
        }
        
        cachedAnimation.Play(defaultHideAnimationName);
        
        while (cachedAnimation.IsPlaying(defaultHideAnimationName))
        {
            yield return null;
        }
        
        if (callback != null)
        {
            callback();
        }
    }
    #endregion
}
