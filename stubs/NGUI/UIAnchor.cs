// Stand-in for NGUI 2.x's UIAnchor: each frame puts its object at the centre of the screen seen by the camera
// above it in the hierarchy (the UI camera), moved by pixelOffset (pixels).
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
    public Vector2 pixelOffset = Vector2.zero;

    void Update()
    {
        Camera cam = null;
        for (Transform t = transform.parent; t != null && cam == null; t = t.parent)
            cam = t.GetComponent<Camera>();
        if (cam == null)
            return;

        Vector3 v = new Vector3(Screen.width * 0.5f + pixelOffset.x, Screen.height * 0.5f + pixelOffset.y, 0f);
        v.z = cam.WorldToScreenPoint(transform.position).z;

        Vector3 world = cam.ScreenToWorldPoint(v);
        if (transform.position != world)
            transform.position = world;
    }
}
