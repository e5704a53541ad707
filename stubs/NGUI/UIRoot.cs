// Stand-in for NGUI 2.x's UIRoot: scales its transform so that manualHeight UI units span the height that
// the UI camera (orthographic size 1) shows, i.e. a scale of 2 / manualHeight.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
    public int manualHeight = 720;

    void Start()
    {
        Update();
    }

    void Update()
    {
        if (manualHeight <= 0)
            return;
        float size = 2f / manualHeight;
        if (transform.localScale != new Vector3(size, size, size))
            transform.localScale = new Vector3(size, size, size);
    }
}
