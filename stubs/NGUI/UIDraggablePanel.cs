// Stand-in for NGUI 2.x's UIDraggablePanel (with the game's extra Reset): nothing drags here; Reset puts the
// panel on the same object back to its start (no offset of its position or of its clip centre).
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIDraggablePanel : IgnoreTimeScale
{
    public void Reset()
    {
        UIPanel panel = GetComponent<UIPanel>();
        if (panel == null)
            return;
        Vector3 pos = panel.cachedTransform.localPosition;
        Vector4 clip = panel.clipRange;
        panel.cachedTransform.localPosition = new Vector3(0f, 0f, pos.z);
        panel.clipRange = new Vector4(0f, 0f, clip.z, clip.w);
    }
}
