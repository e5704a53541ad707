// Stand-in for NGUI 2.x's UIGrid (with the game's extra RepositionOnUpdate): lays its active children out
// in a row of cellWidth steps.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public float cellWidth = 200f;

    bool mRepositionNext;

    void Start()
    {
        Reposition();
    }

    void Update()
    {
        if (!mRepositionNext)
            return;
        mRepositionNext = false;
        Reposition();
    }

    public void Reposition()
    {
        int x = 0;
        foreach (Transform t in transform)
        {
            if (!t.gameObject.activeSelf)
                continue;
            t.localPosition = new Vector3(cellWidth * x++, 0f, t.localPosition.z);
        }
    }

    // Lays the children out in the next Update, after this frame's destroys have taken effect.
    public void RepositionOnUpdate()
    {
        mRepositionNext = true;
    }
}
