/*
 * Recycles a fixed pool of ListViewElement objects across a horizontal row of item slots inside a
 * clipped UIPanel, so that only slots overlapping the visible clip area hold an active element.
 * Slot centres are computed into positions from the left offset, the item width and the item
 * count. Each frame Update compares the panel's clip centre x with the value it last saw. When the
 * panel has scrolled, elements whose slot left the view go back to the unused pool, and free
 * elements are placed into newly visible slots, with the listener notified. Changing itemsCount,
 * itemWidth or either offset rebuilds the slot positions and calls Reset, which scrolls the panel
 * back to x 0 and returns every element to the unused pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HorisontalListView : MonoBehaviour
{
    /// <summary>
    /// Receives OnItemInPositionVisible with the slot index and the element just placed there; may
    /// be null, in which case placement happens without notification.
    /// </summary>
    public IListViewListener listener;
    public UIPanel panel;
    public UIDraggablePanel draggablePanel;

    /// <summary>
    /// Filled from panel.transform on first read and reused after that.
    /// </summary>
    private Transform _panelTransform;
    public Transform panelTransform
    {
        get
        {
            if (_panelTransform == null)
            {
                _panelTransform = panel.transform;
            }
            return _panelTransform;
        }
    }

    /// <summary>
    /// Half of the clip range width, set in Start; the visible band is the clip centre x plus or
    /// minus this value.
    /// </summary>
    [HideInInspector]
    public float panelHalfWidth;

    /// <summary>
    /// Copy of leftOffset as last applied by Start; Update compares it with the public field to
    /// detect a changed offset.
    /// </summary>
    float mLeftOffset;

    public float leftOffset;

    /// <summary>
    /// Copy of rightOffset as last applied by Start; it is used the same way as mLeftOffset.
    /// </summary>
    float mRightOffset;

    public float rightOffset;

    public Transform leftOffsetTransform;
    GameObject mLeftOffsetObject;

    public Transform rightOffsetTransform;
    GameObject mRightOffsetObject;

    int _itemsCount;
    /// <summary>
    /// Update assigns itemsCount here every frame. Only a real change rebuilds the layout and
    /// resets the list, so assigning the same value again does nothing.
    /// </summary>
    int mItemsCount
    {
        get
        {
            return _itemsCount;
        }
        set
        {
            if (_itemsCount != value)
            {
                _itemsCount = value;
                UpdateRightOffsetPosition();
                UpdateItemsPositions();
                Reset();
            }
        }
    }
    public int itemsCount;

    float _itemWidth;
    float mItemWidth
    {
        get
        {
            return _itemWidth;
        }
        set
        {
            if (_itemWidth != value)
            {
                _itemWidth = value;
                // The half width is kept for the visibility test in Update.
                mItemHalfWidth = value * 0.5f;
                UpdateRightOffsetPosition();
                UpdateItemsPositions();
                Reset();
            }
        }
    }
    public float itemWidth;

    float mItemHalfWidth;

    /// <summary>
    /// Set by MoveToPosition and consumed by the next Update, which clears it whether or not the
    /// jump is applied.
    /// </summary>
    bool mNeedForceMoveToPosition;
    int mForcePositionNumber;

    /// <summary>
    /// elements is the whole pool, unusedElements holds free ones, and usedElements holds those
    /// placed in a slot; Reset refills unusedElements from elements.
    /// </summary>
    public List<ListViewElement> elements;
    public List<ListViewElement> unusedElements;
    public List<ListViewElement> usedElements;

    /// <summary>
    /// positions holds the centre x of each slot, indexed by item index; showedPosition lists the
    /// slot indices already handled as visible.
    /// </summary>
    public List<float> positions = new List<float>();
    public List<int> showedPosition = new List<int>();
    /// <summary>
    /// Clip centre x at the last layout pass. Setting it to clip x + 1 guarantees a mismatch, so
    /// the next Update runs a full layout pass.
    /// </summary>
    float panelLastPosition;
    /// <summary>
    /// Newly visible slot indices collected during the scan and placed only after it.
    /// </summary>
    LinkedList<int> _waitingPositions = new LinkedList<int>();

    void Start()
    {
        // The full clip height (w) is used as the vertical scale of both offset objects.
        float panelHalfHeight = panel.clipRange.w;
        panelHalfWidth = panel.clipRange.z * 0.5f;
        mLeftOffset = leftOffset;
        mRightOffset = rightOffset;
        if (leftOffsetTransform != null)
        {
            mLeftOffsetObject = leftOffsetTransform.gameObject;
            // A negative offset hides the filler, while zero keeps it active with zero width.
            if (leftOffset < 0.0f)
            {
                mLeftOffsetObject.SetActive(false);
            }
            else
            {
                // The filler is leftOffset wide, with its left edge on the panel's left edge: for
                // a clip width of 400 and leftOffset 20, the centre is -200 + 10 = -190.
                leftOffsetTransform.localScale = new Vector3(leftOffset, panelHalfHeight);

                leftOffsetTransform.localPosition = new Vector3(-panelHalfWidth + leftOffset * 0.5f, 0.0f);

                mLeftOffsetObject.SetActive(true);
            }
        }
        if (rightOffsetTransform != null)
        {
            mRightOffsetObject = rightOffsetTransform.gameObject;
            if (rightOffset < 0)
            {
                mRightOffsetObject.SetActive(false);
            }
            else
            {
                // Only the size is set here; UpdateRightOffsetPosition places the filler once the
                // item count and width are known.
                rightOffsetTransform.localScale = new Vector3(rightOffset, panelHalfHeight);

                mRightOffsetObject.SetActive(true);
            }
        }
    }
    void Update()
    {
        // An offset changed since the last Start: the fillers are resized, the slots rebuilt and
        // the list reset, and the rest of this frame is skipped.
        if (mLeftOffset != leftOffset || mRightOffset != rightOffset)
        {
            Start();
            UpdateRightOffsetPosition();
            UpdateItemsPositions();
            Reset();
            return;
        }
        mItemsCount = itemsCount;
        mItemWidth = itemWidth;

        if (mNeedForceMoveToPosition)
        {
            mNeedForceMoveToPosition = false;
            // An out-of-range slot number is ignored.
            if (mForcePositionNumber >= 0 && mForcePositionNumber < positions.Count)
            {
                // Moving the clip centre to the slot x and the panel by -x brings that slot's
                // centre to the middle of the visible area.
                Vector4 c = panel.clipRange;
                c.x = positions[mForcePositionNumber];
                panel.clipRange = c;

                Vector3 pos = panel.cachedTransform.localPosition;
                pos.x = -positions[mForcePositionNumber];
                panel.cachedTransform.localPosition = pos;
            }
        }

        // Nothing has scrolled since the last pass, so the visible set is unchanged.
        if (panelLastPosition == panel.clipRange.x)
        {
            return;
        }

        panelLastPosition = panel.clipRange.x;
        float cutMin = panelLastPosition - panelHalfWidth;
        float cutMax = panelLastPosition + panelHalfWidth;

        for (int i = 0; i < positions.Count; i++)
        {
            // A slot counts as visible if any part of it overlaps [cutMin, cutMax]. With clip x 0,
            // panelHalfWidth 200 and item width 100, a slot at 240 spans 190..290 and is shown,
            // while a slot at 260 spans 210..310 and is not.
            if (positions[i] + mItemHalfWidth >= cutMin && positions[i] - mItemHalfWidth <= cutMax)
            {
                if (showedPosition.Contains(i))
                {
                    continue;
                }
                _waitingPositions.AddLast(i);
            }
            else
            {
                if (showedPosition.Contains(i))
                {
                    showedPosition.Remove(i);
                    // The element is found by its stored x, because elements do not record a slot
                    // index.
                    RemoveElementFromPosition(positions[i]);
                }
            }
        }
        // Placement runs after the scan, so elements freed in this pass can be reused for slots
        // that became visible in the same frame.
        foreach (int i in _waitingPositions)
        {
            showedPosition.Add(i);
            PlaceElementToPosition(i, positions[i]);
        }
        _waitingPositions.Clear();
    }

    /// <summary>
    /// The number is a slot index into positions; the jump happens on the next Update.
    /// </summary>
    public void MoveToPosition(int number)
    {
        mNeedForceMoveToPosition = true;
        mForcePositionNumber = number;
    }

    /// <summary>
    /// Takes the first non-null unused element, pruning null entries it passes; does nothing when
    /// no unused element is left.
    /// </summary>
    void PlaceElementToPosition(int position, float x)
    {
        for (int i = 0; i < unusedElements.Count; i++)
        {
            if (unusedElements[i] == null)
            {
                unusedElements.RemoveAt(i);
                i--;
                continue;
            }
            var v = unusedElements[i].elementTransform.localPosition;
            v.x = x;
            unusedElements[i].elementTransform.localPosition = v;
            unusedElements[i].position = x;

            usedElements.Add(unusedElements[i]);
            // The listener is called while the element is still inactive, before SetActive(true)
            // shows it.
            if (listener != null)
            {
                listener.OnItemInPositionVisible(position, unusedElements[i]);
            }

            unusedElements[i].elementGameObject.SetActive(true);
            unusedElements.RemoveAt(i);
            break;
        }
    }

    /// <summary>
    /// The match is exact float equality; it works because the stored x and the argument both come
    /// from the same positions entry.
    /// </summary>
    void RemoveElementFromPosition(float position)
    {
        for (int i = 0; i < usedElements.Count; i++)
        {
            if (usedElements[i] == null)
            {
                usedElements.RemoveAt(i);
                i--;
                continue;
            }
            if (usedElements[i].position != position)
            {
                continue;
            }
            usedElements[i].elementGameObject.SetActive(false);
            unusedElements.Add(usedElements[i]);
            usedElements.RemoveAt(i);
            break;
        }
    }

    void UpdateRightOffsetPosition()
    {
        // A zero right offset leaves the filler where it is.
        if (rightOffsetTransform == null || rightOffset == 0)
        {
            return;
        }
        // The right filler sits after the content: left filler centre + leftOffset/2 gives the
        // first slot's left edge, then count × width, then rightOffset/2. For -190, leftOffset 20,
        // five items of 60 and rightOffset 10, that gives -190 + 10 + 300 + 5 = 125.
        rightOffsetTransform.localPosition = new Vector3((leftOffsetTransform != null ? leftOffsetTransform.localPosition.x : -panelHalfWidth + leftOffset * 0.5f) + leftOffset * 0.5f + itemsCount * itemWidth + rightOffset * 0.5f, 0.0f);
    }

    void UpdateItemsPositions()
    {
        positions.Clear();
        showedPosition.Clear();
        // Forces a layout pass on the next Update.
        panelLastPosition = panel.clipRange.x + 1.0f;

        if (itemsCount > 0)
        {
            // The first slot centre is the content's left edge plus half an item: with -190,
            // leftOffset 20 and width 60, it is -150, followed by -90, -30 and so on.
            positions.Add((leftOffsetTransform != null ? leftOffsetTransform.localPosition.x : -panelHalfWidth + leftOffset * 0.5f) + leftOffset * 0.5f + itemWidth * 0.5f);
        }
        
        for (int i = 1; i < itemsCount; i++)
        {
            positions.Add(positions[i - 1] + itemWidth);
        }
	}

    /// <summary>
    /// Rewinds the draggable panel, rebuilds positions, scrolls to x 0 and deactivates every pooled
    /// element. showedPosition is emptied, so the next Update places elements from scratch.
    /// </summary>
    public void Reset()
    {
        // The backing field is synced, so the next Update's assignment of itemsCount does not
        // trigger a second reset.
        _itemsCount = itemsCount;
        draggablePanel.Reset();
        UpdateItemsPositions();
        Vector3 c = panelTransform.localPosition;
        c.x = 0.0f;
        panelTransform.localPosition = c;
        Vector4 a = panel.clipRange;
        a.x = 0.0f;
        panel.clipRange = a;
        panelLastPosition = a.x + 1.0f;
        usedElements.Clear();
        unusedElements.Clear();
        unusedElements.AddRange(elements);
        foreach (var element in elements)
        {
            element.elementGameObject.SetActive(false);
        }
    }
}
