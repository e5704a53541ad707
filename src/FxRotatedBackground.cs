using System.Collections;
using UnityEngine;

/// <summary>
/// Rotating rays behind the open wheel on the map. isShowed plays the show or hide clip; the rays
/// turn while shown and the object switches off once hidden.
/// </summary>
public class FxRotatedBackground : MonoBehaviour
{
    public Transform rotatedTransform;
    /// <summary>
    /// Turns per second, clockwise.
    /// </summary>
    public float speed = 0.1f;

    public Animation anim;
    public string showAnimationName;
    public string hideAnimationName;

    private bool mIsShowed;

    public bool isShowed
    {
        get
        {
            return mIsShowed;
        }
        set
        {
            if (mIsShowed == value)
                return;

            mIsShowed = value;

            if (mIsShowed)
            {
                gameObject.SetActive(true);
                if (anim != null && !string.IsNullOrEmpty(showAnimationName))
                    anim.Play(showAnimationName);
            }
            else if (gameObject.activeInHierarchy)
            {
                StartCoroutine(OnHiding());
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }

    private IEnumerator OnHiding()
    {
        if (anim != null && !string.IsNullOrEmpty(hideAnimationName))
        {
            anim.Play(hideAnimationName);

            // Showing again during the clip keeps the rays on.
            while (!mIsShowed && anim.IsPlaying(hideAnimationName))
            {
                yield return null;
            }
        }

        if (!mIsShowed)
            gameObject.SetActive(false);
    }

    void Update()
    {
        if (!mIsShowed || rotatedTransform == null)
            return;

        rotatedTransform.Rotate(0, 0, -360f * speed * Time.deltaTime);
    }
}
