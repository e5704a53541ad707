/*
 * Defines the common base for social network adapters as a Unity component. It declares the
 * requests each network implements and holds the shared friend-list state, a per-key callback
 * store, listener registration and a helper that drains callback lists. Subclasses fill
 * mFriendsList and mCallbacks, and call OnUserLoginedEvent after a successful sign-in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using UnityEngine;
using SocialNetwork;
using SimpleJSON;

public abstract class SocialNetworkAdapter : MonoBehaviour
{
    #region Inner Class

    public delegate void GetSocialCallback(IEnumerable<SocialData> friendsData);

    #endregion

    #region Abstract Methods

    public abstract void Initialise();

    public abstract bool isInitialised
    {
        get;
    }

    public abstract bool isLoggedIn
    {
        get;
    }

    public abstract string userId
    {
        get;
    }

    public abstract string userName
    {
        get;
    }

    public abstract string userAvatarUrl
    {
        get;
    }

    public abstract void Login();

    public abstract void Login(Action callback);

    public abstract void PostToTheWall(Action<bool> callback, PostingType type);

    public abstract void GetFriends(GetSocialCallback callback, bool forceUpdate = false);

    public abstract void DownloadAvatarForSocialData(SocialData data, string savePath, Action<bool> callback);

    #endregion

    #region Protected Fiels

    private LinkedList<ISocialNetworkAdapterListener> mListeners = new LinkedList<ISocialNetworkAdapterListener>();

    protected LinkedList<SocialData> mFriendsList = new LinkedList<SocialData>();

    /// <summary>
    /// Pending callbacks per request key, stored untyped so one map serves any callback type;
    /// readers cast the entries and skip mismatches.
    /// </summary>
    protected Dictionary<string, LinkedList<object>> mCallbacks = new Dictionary<string, LinkedList<object>>();

    protected bool mFriendsOnLoading;
    protected bool mFriendsIsLoaded;

    #endregion

    #region Public Methods

    /// <summary>
    /// Returns false for null or an already registered listener; otherwise it appends the listener
    /// and returns true.
    /// </summary>
    public bool AddListener(ISocialNetworkAdapterListener listener)
    {
        if (listener == null || mListeners.Contains(listener))
        {
            return false;
        }
        mListeners.AddLast(listener);
        return true;
    }

    public bool RemoveListener(ISocialNetworkAdapterListener listener)
    {
        return mListeners.Remove(listener);
    }

    #endregion

    #region Protected Methods

    protected void OnUserLoginedEvent()
    {
        foreach (ISocialNetworkAdapterListener listener in mListeners)
        {
            if (listener == null)
            {
                continue;
            }

            listener.OnUserLoggedIn(networkType);
        }
    }

    #endregion

    #region Public Fields

    /// <summary>
    /// The runtime class name, for example "NativeVKAdapter" for that subclass.
    /// </summary>
    public string adapterName
    {
        get { return GetType().Name; }
    }

    public SocialNetworkType networkType
    {
        get;
        protected set;
    }

    public int friendsCount
    {
        get
        {
            return mFriendsList.Count;
        }
    }

    public bool friendsLoaded
    {
        get
        {
            return mFriendsIsLoaded;
        }
    }

    /// <summary>
    /// True once a list is loaded or while a request is pending.
    /// </summary>
    public bool friendsLoadedOrOnLoading
    {
        get
        {
            return mFriendsIsLoaded || mFriendsOnLoading;
        }
    }

    #endregion

    #region Protected Methods

    /// <summary>
    /// Runs each non-null callback in order, then empties the list. A callback must not add to the
    /// same list while it runs, since that would change the collection inside the foreach.
    /// </summary>
    protected void CallbackAllInList(ICollection<Action> callbacks)
    {
        if (callbacks == null)
        {
            return;
        }

        foreach (Action callback in callbacks)
        {
            if (callback == null)
            {
                continue;
            }

            callback();
        }
        callbacks.Clear();
    }

    #endregion
}
