/*
 * Panel offering one paid purchase of extra moves or time. UpdateView fills the offer text and
 * price, and the show and hide requests play two named clips before invoking the callback.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class MovesPanelUIController : ParentUIController
{
    /// <summary>
    /// Localization keys formatted with the amount from Configuration.
    /// </summary>
    public const string ADD_STEP_TEMPLATE = "step_add";
    public const string ADD_TIME_TEMPLATE = "time_add";

    public TextMesh addStepMesh;
    public TextMesh priceMesh;

    [Header("Animations")]
    public string DefaultShowName;
    public string DefaultHideName;

    #region Proto ParentUIController
    public override void OnDefaultShow(System.Action callback)
    {
        StartCoroutine(OnDefaultShowing(callback));
    }
    
    public override void OnDefaultHide(System.Action callback)
    {
        StartCoroutine(OnDefaultHiding(callback));
    }

    /// <summary>
    /// Switch transitions reuse the default show and hide clips.
    /// </summary>
    public override void OnSwitchShow(System.Action callback)
    {
        StartCoroutine(OnDefaultShowing(callback));
    }
    
    public override void OnSwitchHide(System.Action callback)
    {
        StartCoroutine(OnDefaultHiding(callback));
    }
    
    /// <summary>
    /// Called when panel is Showing assync
    /// </summary>
    /// <returns>The default showing.</returns>
    private IEnumerator OnDefaultShowing(System.Action callback)
    {
        // Waits for any running play of the clip, plays it again, and invokes the callback once it
        // ends.
        while (cachedAnimation.IsPlaying(DefaultShowName))
        {
            yield return null;
        }
        
        cachedAnimation.Play(DefaultShowName);
        
        while (cachedAnimation.IsPlaying(DefaultShowName))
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
        while (cachedAnimation.IsPlaying(DefaultHideName))
        {
            yield return null;
        }
        
        cachedAnimation.Play(DefaultHideName);
        
        while (cachedAnimation.IsPlaying(DefaultHideName))
        {
            yield return null;
        }
        
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Steps mode is checked before time mode. When neither is on, the offer text keeps its
    /// previous value, but the price is always refreshed.
    /// </summary>
    public override void UpdateView()
    {
        if(Manager.instance.GameManager.IsStepsEnabled)
        {
            addStepMesh.text = string.Format(LanguageManager.GetLangString(ADD_STEP_TEMPLATE), Configuration.ADD_MOVES_COUNT);
        }
        else if(Manager.instance.GameManager.IsTimeEnabled)
        {
            addStepMesh.text = string.Format(LanguageManager.GetLangString(ADD_TIME_TEMPLATE), Configuration.ADD_TIME_COUNT);
        }
        
        priceMesh.text = Configuration.ADD_IN_GAME_COST.ToString();
    }
    #endregion
}
