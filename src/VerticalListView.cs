/*
 * Recycles a fixed pool of ListViewElement objects down a vertical column of slots inside a
 * clipped UIPanel, keeping active elements only in slots that overlap the visible clip area. Slot
 * centres run downward from below the top offset in steps of itemHeight. Each frame Update
 * compares the clip centre y with the last value, frees elements whose slot scrolled out and
 * places free elements into newly visible slots, notifying the listener. Changing itemsCount or
 * itemHeight rebuilds positions and calls Reset, which scrolls the panel back to y 0 and returns
 * all elements to the unused pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class VerticalListView : MonoBehaviour
{
    /// <summary>
    /// Notified with the slot index and the element each time one is placed; may be null.
    /// </summary>
    public IListViewListener listener;
    public UIPanel panel;

    private Transform _panelTransform;
    [HideInInspector]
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
    /// Half of the clip height, set in Start; the visible band is the clip centre y plus or minus
    /// this.
    /// </summary>
    [HideInInspector]
    public float panelHalfHeight;

    /// <summary>
    /// Both offsets are read directly on every layout call; changing them does not trigger a
    /// rebuild by itself.
    /// </summary>
    public float topOffset;
    public float bottomOffset;

    public Transform topOffsetTransform;
    GameObject mTopOffsetObject;

    public Transform bottomOffsetTransform;
    GameObject mBottomOffsetObject;

    int _itemsCount;
    /// <summary>
    /// Update assigns itemsCount every frame, and only an actual change rebuilds the layout and
    /// resets the list.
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
                UpdateBottomOffsetPosition();
                UpdateItemsPositions();
                Reset();
            }
        }
    }
    public int itemsCount;

	float _itemHeight;
    float mItemHeight
    {
        get
        {
            return _itemHeight;
        }
        set
        {
            if (_itemHeight != value)
            {
                _itemHeight = value;
                mItemHalfHeight = value * 0.5f;
                UpdateBottomOffsetPosition();
                UpdateItemsPositions();
                Reset();
            }
        }
    }
    public float itemHeight;

    float mItemHalfHeight;

    /// <summary>
    /// elements is the whole pool, split by Reset into free (unused) and placed (used) lists.
    /// </summary>
    public List<ListViewElement> elements;
    public List<ListViewElement> unusedElements;
    public List<ListViewElement> usedElements;

    /// <summary>
    /// positions holds slot centre y values, decreasing from the top; showedPosition holds the slot
    /// indices already handled as visible.
    /// </summary>
    public List<float> positions = new List<float>();
    public List<int> showedPosition = new List<int>();
    /// <summary>
    /// Clip centre y at the last layout pass; setting it to clip y + 1 forces the next pass.
    /// </summary>
    float panelLastPosition;
    LinkedList<int> _waitingPositions = new LinkedList<int>();

    void Start()
    {
        // The full clip width (z) is used as the horizontal size of both offset objects.
        float panelHalfWidth = panel.clipRange.z;
        panelHalfHeight = panel.clipRange.w * 0.5f;
        if (topOffsetTransform != null)
        {
            mTopOffsetObject = topOffsetTransform.gameObject;
            // Zero or negative hides the filler.
            if (topOffset <= 0.0f)
            {
                mTopOffsetObject.SetActive(false);
            }
            else
            {
                topOffsetTransform.localScale = new Vector3(panelHalfWidth, topOffset);

                // The filler's top edge sits on the panel top: for a clip height of 600 and
                // topOffset 40, the centre is 300 - 20 = 280.
                topOffsetTransform.localPosition = new Vector3(0.0f, panelHalfHeight - topOffset * 0.5f);

                mTopOffsetObject.SetActive(true);
            }
        }
        if (bottomOffsetTransform != null)
        {
            mBottomOffsetObject = bottomOffsetTransform.gameObject;
            if (bottomOffset <= 0)
            {
                mBottomOffsetObject.SetActive(false);
            }
            else
            {
                // Only the size is set here; UpdateBottomOffsetPosition places it.
                bottomOffsetTransform.localScale = new Vector3(panelHalfWidth, bottomOffset);

                mBottomOffsetObject.SetActive(true);
            }
        }
    }
    void Update()
    {
        mItemsCount = itemsCount;
        mItemHeight = itemHeight;
        // No vertical scroll since the last pass.
        if (panelLastPosition == panel.clipRange.y)
        {
            return;
        }

        panelLastPosition = panel.clipRange.y;
        float cutMax = panelLastPosition + panelHalfHeight;
        float cutMin = panelLastPosition - panelHalfHeight;

        for (int i = 0; i < positions.Count; i++)
        {
            // Any overlap with [cutMin, cutMax] counts as visible: with clip y 0, half height 300
            // and item height 100, a slot at -340 spans -390..-290 and is shown.
            if (positions[i] - mItemHalfHeight <= cutMax && positions[i] + mItemHalfHeight >= cutMin)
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
                    // Freed by matching the element's stored y against the slot centre.
                    RemoveElementFromPosition(positions[i]);
                }
            }
        }
        // Placed after the scan, so elements freed this pass can fill slots that just became
        // visible.
        foreach (int i in _waitingPositions)
        {
            showedPosition.Add(i);
            PlaceElementToPosition(i, positions[i]);
        }
        _waitingPositions.Clear();
    }

    /// <summary>
    /// Uses the first non-null unused element and prunes nulls; does nothing if the pool is empty.
    /// </summary>
    void PlaceElementToPosition(int position, float y)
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
            v.y = y;
            unusedElements[i].elementTransform.localPosition = v;
            unusedElements[i].position = y;

            usedElements.Add(unusedElements[i]);
            // The listener sees the element before SetActive(true) makes it visible.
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
    /// Exact float match works because both values come from the same positions entry.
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

    void UpdateBottomOffsetPosition()
    {
        // A zero bottom offset leaves the filler where it is.
        if (bottomOffsetTransform == null || bottomOffset == 0)
        {
            return;
        }
        // The bottom filler goes below the content. With a top filler centre of 280, topOffset 40,
        // five items of 100 and bottomOffset 20, the y is 280 - 20 - 500 - 10 = -250.
        bottomOffsetTransform.localPosition = new Vector3(0.0f, (topOffsetTransform != null ? topOffsetTransform.localPosition.y : panelHalfHeight - topOffset * 0.5f) - topOffset * 0.5f - itemsCount * itemHeight - bottomOffset * 0.5f);
    }

    void UpdateItemsPositions()
    {
        positions.Clear();
        showedPosition.Clear();
        // Forces a layout pass on the next Update.
        panelLastPosition = panel.clipRange.y + 1.0f;

        if (itemsCount > 0)
        {
            // The first slot centre is the content top minus half an item: 280 - 20 - 50 = 210,
            // then 110, 10 and so on.
            positions.Add((topOffsetTransform != null ? topOffsetTransform.localPosition.y : panelHalfHeight - topOffset * 0.5f) - topOffset * 0.5f - itemHeight * 0.5f);
        }
        
        for (int i = 1; i < itemsCount; i++)
        {
            positions.Add(positions[i - 1] - itemHeight);
        }
	}

    /// <summary>
    /// Scrolls to y 0, clears the used list and deactivates every element, putting all of them back
    /// as unused; positions are left as they are.
    /// </summary>
    public void Reset()
    {
        // Syncing the backing field keeps the next Update from resetting a second time.
        _itemsCount = itemsCount;
        Vector3 c = panelTransform.localPosition;
        c.y = 0.0f;
        panelTransform.localPosition = c;
        Vector4 a = panel.clipRange;
        a.y = 0.0f;
        panel.clipRange = a;
        panelLastPosition = a.y + 1.0f;
        usedElements.Clear();
        unusedElements.Clear();
        unusedElements.AddRange(elements);
        foreach (var element in elements)
        {
            element.elementGameObject.SetActive(false);
        }
    }
}
