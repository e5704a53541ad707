using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A particle copy that flies to a point, calls back on arrival and is destroyed
/// destroyDelayAfterMove seconds later so its trail can fade. Callers instantiate a copy per flight.
/// </summary>
public class StepParticleController : MonoBehaviour
{
    public float destroyDelayAfterMove = 0.5f;

    private Transform mCachedTransform;

    private Transform cachedTransform
    {
        get
        {
            if (mCachedTransform == null)
                mCachedTransform = transform;
            return mCachedTransform;
        }
    }

    /// <summary>
    /// With local set the world point is turned into the parent's space and the move runs on
    /// localPosition (as CurveMover does); otherwise it runs on position.
    /// </summary>
    public void MoveToPoint(Vector3 point, float duration, bool local, Action callback)
    {
        // Coroutines cannot start on an inactive object, so it is switched on first.
        if (!gameObject.activeSelf)
            gameObject.SetActive(true);

        if (local)
            point = cachedTransform.parent == null ? point : cachedTransform.parent.InverseTransformPoint(point);

        StartCoroutine(OnMoving(point, duration, local, callback));
    }

    private IEnumerator OnMoving(Vector3 target, float duration, bool local, Action callback)
    {
        Vector3 start = local ? cachedTransform.localPosition : cachedTransform.position;
        float timer = 0f;
        while (timer < duration)
        {
            Vector3 pos = Vector3.Lerp(start, target, timer / duration);
            if (local)
                cachedTransform.localPosition = pos;
            else
                cachedTransform.position = pos;

            timer += Time.deltaTime;
            yield return null;
        }

        // The last frame snaps to the target exactly, and only then is the callback run.
        if (local)
            cachedTransform.localPosition = target;
        else
            cachedTransform.position = target;

        if (callback != null)
            callback();

        Destroy(gameObject, destroyDelayAfterMove);
    }
}
