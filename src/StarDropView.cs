using UnityEngine;

/// <summary>
/// Star hanging over the water: Drop lets it fall and shrink, and hides it when it has gone;
/// Reset stops the fall and gives the star back its size.
/// </summary>
public class StarDropView : MonoBehaviour
{
    public float dropTime = 0.5f;
    public float dropDistance = 200f;

    private GameObject _cachedGameObject;
    public GameObject cachedGameObject
    {
        get
        {
            if (_cachedGameObject == null)
            {
                _cachedGameObject = gameObject;
            }
            return _cachedGameObject;
        }
    }

    private Transform _cachedTransform;
    public Transform cachedTransform
    {
        get
        {
            if (_cachedTransform == null)
            {
                _cachedTransform = transform;
            }
            return _cachedTransform;
        }
    }

    private bool mIsInitialised;
    private Vector3 mStartScale;
    private Vector3 mDropStartPosition;
    private bool mIsDropping;
    private float mDropTimer;

    private void CacheStartScale()
    {
        if (mIsInitialised)
            return;

        mIsInitialised = true;
        mStartScale = cachedTransform.localScale;
    }

    public void Reset()
    {
        CacheStartScale();

        mIsDropping = false;
        cachedTransform.localScale = mStartScale;
    }

    public void Drop()
    {
        CacheStartScale();

        mDropStartPosition = cachedTransform.localPosition;
        mDropTimer = 0f;
        mIsDropping = true;
    }

    void Update()
    {
        if (!mIsDropping)
            return;

        mDropTimer += Time.deltaTime;
        float t = dropTime > 0f ? mDropTimer / dropTime : 1f;
        if (t > 1f)
            t = 1f;

        // Falls with growing speed, like a weight, and shrinks to nothing on the way.
        Vector3 pos = mDropStartPosition;
        pos.y -= dropDistance * t * t;
        cachedTransform.localPosition = pos;
        cachedTransform.localScale = Vector3.Lerp(mStartScale, Vector3.zero, t);

        if (t >= 1f)
        {
            mIsDropping = false;
            cachedGameObject.SetActive(false);
        }
    }
}
