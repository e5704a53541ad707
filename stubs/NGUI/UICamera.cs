// Stand-in for NGUI 2.x's UICamera (Tasharen; NGUI is not here). It sends no events itself: whoever stands in
// for the touch screen (the start, tests) sets currentCamera, currentTouch.pos and lastTouchPosition and then
// sends OnClick/OnPress/OnDrag to the touched object.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
    public class MouseOrTouch
    {
        public Vector2 pos;
    }

    public static MouseOrTouch currentTouch = new MouseOrTouch();
    public static Vector2 lastTouchPosition;

    static Camera mCurrentCamera;

    // The camera of the current event: the one last set while it is live (a camera from before Host.Reset
    // is not), else the first active UICamera's camera.
    public static Camera currentCamera
    {
        get
        {
            if (mCurrentCamera != null && Host.AllObjects<Camera>().Contains(mCurrentCamera))
                return mCurrentCamera;
            List<UICamera> live = Host.FindActive<UICamera>();
            return live.Count > 0 ? live[0].cachedCamera : null;
        }
        set { mCurrentCamera = value; }
    }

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
}
