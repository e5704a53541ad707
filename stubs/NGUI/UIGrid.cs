// Stand-in for NGUI 2.x's UIGrid (with the game's extra RepositionOnUpdate): lays its active children out
// in a row of cellWidth steps, wrapping every maxPerLine children to a new row cellHeight lower.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public int maxPerLine = 0;
    public bool hideInactive = true;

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
        int y = 0;
        foreach (Transform t in transform)
        {
            if (hideInactive && !t.gameObject.activeSelf)
                continue;
            t.localPosition = new Vector3(cellWidth * x, -cellHeight * y, t.localPosition.z);
            if (++x >= maxPerLine && maxPerLine > 0)
            {
                x = 0;
                y++;
            }
        }
    }

    // Lays the children out in the next Update, after this frame's destroys have taken effect.
    public void RepositionOnUpdate()
    {
        mRepositionNext = true;
    }
}
