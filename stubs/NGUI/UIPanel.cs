// Stand-in for NGUI 2.x's UIPanel: draws nothing; holds the clip rectangle (x, y = centre, z, w = size in
// panel units) that the game's list views read and move while scrolling.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    [SerializeField] Vector4 mClipRange;

    public Vector4 clipRange
    {
        get { return mClipRange; }
        set { mClipRange = value; }
    }

    public GameObject cachedGameObject
    {
        get { return gameObject; }
    }

    public Transform cachedTransform
    {
        get { return transform; }
    }
}
