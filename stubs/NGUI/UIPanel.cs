// Stand-in for NGUI 2.x's UIPanel: draws nothing; holds the clip rectangle (x, y = centre, z, w = size in
// panel units) that the game's list views read and move while scrolling.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    [SerializeField] Vector4 mClipRange;

    GameObject mGo;
    Transform mTrans;

    public Vector4 clipRange
    {
        get { return mClipRange; }
        set { mClipRange = value; }
    }

    public GameObject cachedGameObject
    {
        get
        {
            if (mGo == null)
                mGo = gameObject;
            return mGo;
        }
    }

    public Transform cachedTransform
    {
        get
        {
            if (mTrans == null)
                mTrans = transform;
            return mTrans;
        }
    }
}
