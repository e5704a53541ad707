using UnityEngine;

/// <summary>
/// Scrolls an NGUI draggable panel back to where it started, e.g. when the level list is filled
/// for another island.
/// </summary>
public class UIDraggablePanelReseter : MonoBehaviour
{
    public UIDraggablePanel draggablePanel;
    public UIPanel panel;

    private bool mIsInitialised;
    private Vector3 mStartLocalPosition;
    private Vector4 mStartClipRange;

    void Awake()
    {
        CacheStartState();
    }

    private void CacheStartState()
    {
        if (mIsInitialised || panel == null)
            return;

        mIsInitialised = true;
        mStartLocalPosition = panel.cachedTransform.localPosition;
        mStartClipRange = panel.clipRange;
    }

    public void Reset()
    {
        CacheStartState();

        if (draggablePanel != null)
            draggablePanel.Reset();

        // The panel moves and its clip moves the other way while scrolling, so both go back.
        if (panel != null)
        {
            panel.cachedTransform.localPosition = mStartLocalPosition;
            panel.clipRange = mStartClipRange;
        }
    }
}
