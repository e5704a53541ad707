/*
 * Keeps one scene-wide instance that holds a list of listeners and broadcasts block and unblock
 * requests to them. A requester can leave itself out by passing itself as sender. Each listener is
 * added at most once and is called in the order it was added.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventManager : MonoBehaviour
{
    public static EventManager instance { get; private set; }
    private LinkedList<IEventManagerListener> mEventListeners = 
                  new LinkedList<IEventManagerListener>();

    void Awake ()
    {
        if (instance != null)
        {
            // A second manager removes only this component, so the first instance stays in place.
            Destroy(this);
            return;
        } 

        instance = this;
    }

    public bool AddListener(IEventManagerListener listener)
    {
        if (mEventListeners.Contains(listener))
            return false;
        
        mEventListeners.AddLast(listener);
        return true;
    }

    public bool RemoveListener(IEventManagerListener listener)
    {
        return mEventListeners.Remove(listener);
    }

    public void BlockActivity(IEventManagerListener sender = null)
    {
        foreach(IEventManagerListener l in mEventListeners)
        {
            // A null sender matches no stored listener, so every listener is called.
            if(l != sender)
                l.BlockActivity();
        }
    }

    public void UnblockActivity(IEventManagerListener sender = null)
    {
        foreach(IEventManagerListener l in mEventListeners)
        {
            if(l != sender)
                l.UnblockActivity();
        }
    }
}
