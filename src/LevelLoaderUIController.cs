using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Curtain between the map and a level: ShowLoader closes it and then runs the callback, HideLoader
/// opens it, switches it off and then runs the callback.
/// </summary>
public class LevelLoaderUIController : ParentUIController
{
    [Header("Animations")]
    public string ShowName;
    public string HideName;

    private bool mIsShowed;

    public void ShowLoader(Action callback)
    {
        mIsShowed = true;
        cachedGameObject.SetActive(true);

        // With the parent switched off no coroutine can run, so the curtain counts as closed.
        if (!cachedGameObject.activeInHierarchy)
        {
            if (callback != null)
                callback();
            return;
        }

        StartCoroutine(OnShowing(callback));
    }

    public void HideLoader(Action callback)
    {
        mIsShowed = false;

        if (!cachedGameObject.activeInHierarchy)
        {
            cachedGameObject.SetActive(false);
            if (callback != null)
                callback();
            return;
        }

        StartCoroutine(OnHiding(callback));
    }

    private IEnumerator OnShowing(Action callback)
    {
        if (!string.IsNullOrEmpty(ShowName))
        {
            cachedAnimation.Play(ShowName);

            while (mIsShowed && cachedAnimation.IsPlaying(ShowName))
            {
                yield return null;
            }
        }

        if (callback != null)
            callback();
    }

    private IEnumerator OnHiding(Action callback)
    {
        if (!string.IsNullOrEmpty(HideName))
        {
            cachedAnimation.Play(HideName);

            // A ShowLoader during the clip ends the wait and keeps the curtain on.
            while (!mIsShowed && cachedAnimation.IsPlaying(HideName))
            {
                yield return null;
            }
        }

        if (!mIsShowed)
            cachedGameObject.SetActive(false);

        if (callback != null)
            callback();
    }
}
