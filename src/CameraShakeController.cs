/*
 * Adds a zoom jitter to the base shake by randomly changing an orthographic camera's size.
 * UpdateParams records the resting size, Shake sets an intensity, and Update lowers that intensity
 * by orthoDecay per second while offsetting the size within ±intensity. When the intensity runs
 * out, or the component is disabled, the resting size is put back.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraShakeController : ShakeController 
{
    public Camera cachedCamera
    {
        get
        {
            if (_cachedCamera == null)
                _cachedCamera = GetComponent<Camera>();
            return _cachedCamera;
        }
    }

	public float orthoDecay;

    private float mOrthoIntensity = 0;
    private float mBaseOrthoSize = 0;

    private Camera _cachedCamera;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        // Restores the size recorded by UpdateParams, so UpdateParams must run before shaking for
        // this to be the real resting size.
        cachedCamera.orthographicSize = mBaseOrthoSize;
        mOrthoIntensity = 0;
    }

    public override void UpdateParams()
    {
        base.UpdateParams();

        UpdateOrthoSize();
    }

    private void UpdateOrthoSize()
    {
        if (cachedCamera == null)
            return;

        mBaseOrthoSize = cachedCamera.orthographicSize;
    }

    public override void Shake(float time)
    {
        base.Shake(time);
        
        if (!gameObject.activeInHierarchy)
            return;

        // Intensity falls by orthoDecay each second, so the jitter lasts about time seconds. For
        // example, orthoDecay 0.5 and time 2 give intensity 1, which shrinks to zero after 2 s.
        mOrthoIntensity = orthoDecay * time;
    }

    public override void Shake(float time, float xDecayCoeff, float yDecayCoeff)
    {
        base.Shake(time, xDecayCoeff, yDecayCoeff);
        
        if (!gameObject.activeInHierarchy)
            return;

        mOrthoIntensity = orthoDecay * time;
    }

    protected override void Update()
    {
        base.Update();

        if (cachedCamera == null)
            return;
	
        if (mOrthoIntensity > 0)
        {
            mOrthoIntensity -= orthoDecay * Time.deltaTime;
            if (mOrthoIntensity > 0)
            {
                cachedCamera.orthographicSize = mBaseOrthoSize + Random.Range(-mOrthoIntensity, mOrthoIntensity);
            }
			else
			{
				// The last frame snaps back exactly instead of leaving a random offset.
				cachedCamera.orthographicSize = mBaseOrthoSize;
			}
        }       
    }
}
