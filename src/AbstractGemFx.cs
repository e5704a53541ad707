/*
 * Base for one-shot board effects. LaunchFx stores the listener, the start cell and the gems held
 * back from merging, then parents and sets up the object, activates it and hands control to the
 * subclass's Launching. The subclass calls End when it is done. End re-enables merging on each gem
 * still held, empties the list, deactivates the object and then notifies the listener.
 * positionFromPoint gives the local position for a board cell, with rows flipped.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class AbstractGemFx : MonoBehaviour
{
    public enum GemFxType
    {
        undefined,
        empty,
        horisontalFx,
        verticalFx,
        crossFx,
        bigCrossFx,
        bigBombFx,
        colorDestroyerFx
    }

    public GemFxType fxType;

    private Transform _cachedTransform;
    public Transform cachedTransform
    {
        get
        {
            if (_cachedTransform == null)
            {
                _cachedTransform = transform;
            }
            return _cachedTransform;
        }
    }

    protected IGemFxListener mListener;
    protected GamePoint mStartPoint;

    protected LinkedList<GemViewController> mWaitingGems = new LinkedList<GemViewController>();

    public void LaunchFx(GamePoint startPoint, LinkedList<GemViewController> waitingGems, SpritePicker picker, IGemFxListener listener, Transform parent)
    {
        // Stored before the input check, so a launch that is aborted still reports back through
        // End.
        mListener = listener;
        if (startPoint == null || parent == null)
        {
            End();
            return;
        }
        mStartPoint = startPoint;
        mWaitingGems = waitingGems;
        cachedTransform.parent = parent;
        // Setup runs before activation and Launching runs after it, since coroutines started by
        // subclasses need an active object.
        Setup(picker);
        gameObject.SetActive(true);
        Launching();
    }

    protected abstract void Launching();

    protected bool mIsFirstSettuped;
    protected virtual void Setup (SpritePicker picker) {
        mIsFirstSettuped = true;
    }
    /// <summary>
    /// Listener is cleared and the object deactivated before the callback, so a relaunch started
    /// from inside the callback is neither overwritten nor stopped.
    /// </summary>
    protected virtual void End()
    {
        // With no list, nothing is released, the object stays active and the listener is not
        // called.
        if (mWaitingGems == null)
        {
            return;
        }
        LinkedListNode<GemViewController> node = null;
        LinkedListNode<GemViewController> gem = mWaitingGems.First;
        while (gem != null)
        {
            node = gem;
            // Advanced before the null check, so the continue below does not loop on the same
            // node.
            gem = node.Next;
            GemViewController curr = node.Value;
            if (curr == null)
            {
                continue;
            }
            curr.isUniteEnabled = true;
        }
        mWaitingGems.Clear();
        IGemFxListener listener = mListener;
        mListener = null;
        gameObject.SetActive(false);
        if (listener != null)
        {
            listener.OnFxIsEnded(this);
        }
    }

    public Vector3 positionFromPoint (GamePoint point)
    {
        if (point == null)
        {
            return Vector3.zero;
        }
        // Column x shifts left by 3 and row y is flipped against FIELD_HEIGHT; e.g. point (3,
        // FIELD_HEIGHT - 4) maps to the origin.
        return new Vector3(point.x - 3, Configuration.FIELD_HEIGHT - 1 - point.y - 3);
    }
}
