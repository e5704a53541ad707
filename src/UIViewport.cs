using UnityEngine;

/// <summary>
/// Attaching this script to one camera will cause it to act like it's viewing another camera, except with its own settings (depth, clearing, culling, etc).
/// </summary>

[AddComponentMenu("NGUI/UI/Viewport Camera")]
[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;

	Camera mCam;

	/// <summary>
	/// Cache the camera and grab the primary camera.
	/// </summary>

	void Start ()
	{
		mCam = GetComponent<Camera>();
		if (sourceCamera == null) sourceCamera = Camera.main;
	}

	/// <summary>
	/// Adjust the camera's parameters with each change.
	/// </summary>

	void LateUpdate ()
	{
		if (topLeft != null && bottomRight != null)
		{
			Vector3 sp0 = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 sp1 = sourceCamera.WorldToScreenPoint(bottomRight.position);
			// Screen y grows upward, so the bottom edge comes from bottomRight. On a 1000x500
			// screen, corners at (100,400) and (300,100) give the rect (0.1, 0.2, 0.2, 0.6).
			Rect rect = new Rect(sp0.x / Screen.width, sp1.y / Screen.height,
				(sp1.x - sp0.x) / Screen.width, (sp0.y - sp1.y) / Screen.height);
			// The orthographic size scales with the height fraction, so a 0.6-high rect with
			// fullSize 1 gives 0.6.
			float x = fullSize * rect.height;

			if (rect != mCam.rect) mCam.rect = rect;

			if (mCam.orthographicSize != x)
				mCam.orthographicSize = x;
		}
	}
}
