// Stand-in for NGUI 2.x's UICamera (Tasharen; NGUI is not here). It sends no events itself: whoever stands in
// for the touch screen (the start, tests) sets currentCamera, currentTouch.pos and lastTouchPosition and then
// sends OnClick/OnPress/OnDrag to the touched object.
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
    public class MouseOrTouch
    {
        public Vector2 pos;
    }

    // The camera of the current event; until someone sets it, the first UICamera that wakes up.
    public static Camera currentCamera;
    public static MouseOrTouch currentTouch = new MouseOrTouch();
    public static Vector2 lastTouchPosition;

    Camera mCam;

    public Camera cachedCamera
    {
        get
        {
            if (mCam == null)
                mCam = GetComponent<Camera>();
            return mCam;
        }
    }

    void Awake()
    {
        if (currentCamera == null)
            currentCamera = cachedCamera;
    }
}
