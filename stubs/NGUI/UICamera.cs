// Stand-in for NGUI 2.x's UICamera (Tasharen; NGUI is not here). It sends no events itself: whoever stands in
// for the touch screen (the start, tests) sends OnClick/OnPress/OnDrag to the touched object; the touch
// positions (currentTouch.pos, lastTouchPosition) stay at 0,0 unless a caller sets them.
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

    // The camera of the current event: the first active UICamera's camera.
    public static Camera currentCamera
    {
        get
        {
            List<UICamera> live = Host.FindActive<UICamera>();
            return live.Count > 0 ? live[0].cachedCamera : null;
        }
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
