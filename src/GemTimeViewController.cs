/*
 * Shows a time pickup animation and removes the object after its take animation. EnableTime
 * activates the object and plays the live clip. TakeAndDestroy stops that clip, plays the take
 * clip and sets a flag, and Update then destroys the GameObject on the first frame the take clip
 * is no longer playing.
 */
using UnityEngine;

public class GemTimeViewController : MonoBehaviour
{

    #region Cached
    private Animation _cachedAnimation;
    public Animation cachedAnimation
    {
        get
        {
            if (_cachedAnimation == null)
            {
                _cachedAnimation = GetComponent<Animation>();
            }
            return _cachedAnimation;
        }
    }
    #endregion

    public string liveAnimationName;
    public string takeAnimationName;
    bool mIsWaitDestroying;

    /// <summary>
    /// Stays idle every frame until TakeAndDestroy sets the flag.
    /// </summary>
    private void Update()
    {
        if (!mIsWaitDestroying)
        {
            return;
        }
        if (cachedAnimation.IsPlaying(takeAnimationName))
        {
            return;
        }
        Destroy(gameObject);
    }

    public void EnableTime()
    {
        gameObject.SetActive(true);
        cachedAnimation.Play(liveAnimationName);
    }

    public void TakeAndDestroy()
    {
        cachedAnimation.Stop(liveAnimationName);
        cachedAnimation.Play(takeAnimationName);
        // The flag is set after the take clip starts, so Update does not destroy the object before
        // that clip has played.
        mIsWaitDestroying = true;
    }
}
