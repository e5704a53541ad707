/*
 * Shows the conditions a minigame needs, then an overall result mark. UpdateView fills the
 * condition slots from the end of the list backwards, places the container by the number of
 * conditions, and refreshes the result controller. OnConditionShow then plays each active slot's
 * completion, then the result's, one at a time. It waits for each to finish, plus half a second,
 * before invoking the callback.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class MiniGameConditionPanelUIController : ParentUIController
{
    /// <summary>
    /// Container for the condition slots; UpdateView moves it to oneConditionOffset or
    /// twoConditionOffset.
    /// </summary>
    public Transform                   conditionContainerTransform;
    public Vector3                     oneConditionOffset;
    public Vector3                     twoConditionOffset;

    /// <summary>
    /// Slots filled from last to first, so when the list is shorter than the array, the leading
    /// slots are the empty ones.
    /// </summary>
    public MiniGameConditionController[] conditionControllers;
    public MiniGameConditionResultController conditionResultController;

    [Header("Animations")]
    public string defaultShowAnimationName;
    public string defaultHideAnimationName;

    #region Proto ParentUIController
    public override void OnDefaultShow(System.Action callback)
    {
        StartCoroutine(OnDefaultShowing(callback));
    }

    public override void OnDefaultHide(System.Action callback)
    {
        StartCoroutine(OnDefaultHiding(callback));
    }

    public void OnConditionShow(System.Action callback)
    {
        StartCoroutine(OnConditionShowing(callback));
    }

    /// <summary>
    /// Called when panel is Showing assync
    /// </summary>
    /// <returns>The default showing.</returns>
    private IEnumerator OnDefaultShowing(System.Action callback)
    {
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

    /// <summary>
    /// Completions play one at a time, skipping null slots and slots whose GameObject is inactive.
    /// Each one waits until the slot reports it is no longer busy, then half a second more.
    /// </summary>
    private IEnumerator OnConditionShowing(System.Action callback)
    {
        foreach (var conditionController in conditionControllers)
        {
            if(conditionController == null || !conditionController.cachedGameObject.activeSelf)
            {
                continue;
            }

            conditionController.ShowCompletition();

            while (conditionController.isBusy)
            {
                yield return null;
            }

            yield return new WaitForSeconds(0.5f);
        }

        // The result mark comes last, after every condition slot has finished.
        if (conditionResultController != null)
        {
            conditionResultController.ShowCompletition();
            
            while (conditionResultController.isBusy)
            {
                yield return null;
            }
            
            yield return new WaitForSeconds(0.5f);
        }

        if (callback != null)
        {
            callback();
        }
    }
        
    /// <summary>
    /// A null manager or a null or empty list hides the container and leaves the slots as they are.
    /// Otherwise the last condition goes to the last slot. With three slots and two conditions,
    /// slot 2 gets the last, slot 1 the first, and slot 0 gets (null, null). With more conditions
    /// than slots, the earliest conditions get no slot.
    /// </summary>
    public void UpdateView(MatchThreeManager gm, LinkedList<LevelCondition> conditions)
    {
        if (gm == null || conditions == null || conditions.Count == 0)
        {
            conditionContainerTransform.gameObject.SetActive(false);
            return;
        }
    
        conditionContainerTransform.gameObject.SetActive(true);
    
        LinkedListNode<LevelCondition> ctd = conditions.Last;
    
        for(int i = conditionControllers.Length - 1; i >= 0; i--)
        {
            if(ctd == null)
            {
                conditionControllers[i].UpdateView(null, null);
            }
            else
            {
                conditionControllers[i].UpdateView(gm, ctd.Value);
                ctd = ctd.Previous;
            }
        }
    
        // Exactly one condition uses the one-condition offset; any larger count uses the
        // two-condition offset.
        if (conditions.Count == 1)
        {
            conditionContainerTransform.localPosition = oneConditionOffset;
        }
        else
        {
            conditionContainerTransform.localPosition = twoConditionOffset;
        }
        
        // The result sprite is chosen here and stays hidden until ShowCompletition.
        conditionResultController.UpdateView(gm);
    }
    #endregion
}
