// Stand-in for NGUI 2.x's UIAnchor: each frame puts its object at a side of the screen seen by the camera
// above it in the hierarchy (the UI camera), moved by relativeOffset (screen fractions) and pixelOffset (pixels).
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
    public enum Side
    {
        BottomLeft,
        Left,
        TopLeft,
        Top,
        TopRight,
        Right,
        BottomRight,
        Bottom,
        Center,
    }

    public Side side = Side.Center;
    public Vector2 relativeOffset = Vector2.zero;
    public Vector2 pixelOffset = Vector2.zero;

    void Update()
    {
        Camera cam = null;
        for (Transform t = transform.parent; t != null && cam == null; t = t.parent)
            cam = t.GetComponent<Camera>();
        if (cam == null)
            return;

        float w = Screen.width;
        float h = Screen.height;
        Vector3 v = new Vector3(w * 0.5f, h * 0.5f, 0f);
        if (side == Side.BottomLeft || side == Side.Left || side == Side.TopLeft)
            v.x = 0f;
        else if (side == Side.BottomRight || side == Side.Right || side == Side.TopRight)
            v.x = w;
        if (side == Side.BottomLeft || side == Side.Bottom || side == Side.BottomRight)
            v.y = 0f;
        else if (side == Side.TopLeft || side == Side.Top || side == Side.TopRight)
            v.y = h;
        v.x += relativeOffset.x * w + pixelOffset.x;
        v.y += relativeOffset.y * h + pixelOffset.y;
        v.z = cam.WorldToScreenPoint(transform.position).z;

        Vector3 world = cam.ScreenToWorldPoint(v);
        if (transform.position != world)
            transform.position = world;
    }
}
