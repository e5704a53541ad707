using UnityEngine;

/// <summary>
/// Shakes its transform around its rest position (taken when a shake starts, or in UpdateParams).
/// Shake(time) sets the strength to decay * time, which falls by decay per second, so the shake
/// lasts about time seconds; the x and y coefficients weight the two directions.
/// </summary>
public class ShakeController : MonoBehaviour
{
    public float decay = 1f;

    private Transform mCachedTransform;
    private Vector3 mBasePosition;
    private float mIntensity;
    private float mXDecayCoeff = 1f;
    private float mYDecayCoeff = 1f;

    protected Transform cachedTransform
    {
        get
        {
            if (mCachedTransform == null)
                mCachedTransform = transform;
            return mCachedTransform;
        }
    }

    protected virtual void Awake()
    {
        mCachedTransform = transform;
    }

    /// <summary>
    /// A shake cut short by disabling puts the transform back at once.
    /// </summary>
    protected virtual void OnDisable()
    {
        if (mIntensity > 0)
            cachedTransform.localPosition = mBasePosition;
        mIntensity = 0;
    }

    /// <summary>
    /// Takes the current position as the rest position; call it after the transform was moved.
    /// </summary>
    public virtual void UpdateParams()
    {
        if (mIntensity > 0)
            return;
        mBasePosition = cachedTransform.localPosition;
    }

    public virtual void Shake(float time)
    {
        StartShake(time, 1f, 1f);
    }

    public virtual void Shake(float time, float xDecayCoeff, float yDecayCoeff)
    {
        StartShake(time, xDecayCoeff, yDecayCoeff);
    }

    private void StartShake(float time, float xDecayCoeff, float yDecayCoeff)
    {
        if (!gameObject.activeInHierarchy)
            return;

        if (mIntensity <= 0)
            mBasePosition = cachedTransform.localPosition;
        mIntensity = decay * time;
        mXDecayCoeff = xDecayCoeff;
        mYDecayCoeff = yDecayCoeff;
    }

    protected virtual void Update()
    {
        if (mIntensity <= 0)
            return;

        mIntensity -= decay * Time.deltaTime;
        if (mIntensity > 0)
        {
            cachedTransform.localPosition = mBasePosition + new Vector3(
                Random.Range(-mIntensity, mIntensity) * mXDecayCoeff,
                Random.Range(-mIntensity, mIntensity) * mYDecayCoeff,
                0f);
        }
        else
        {
            cachedTransform.localPosition = mBasePosition;
        }
    }
}
