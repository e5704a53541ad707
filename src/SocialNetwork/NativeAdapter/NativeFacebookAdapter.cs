/*
 * Bridges Facebook sign-in, wall posts, friend lists and avatar downloads to a native Android
 * class through static calls, and turns the JSON answers that come back into adapter state and
 * callback invocations. Each request method queues its callback first, and for login and friends
 * it sends a native call only when none is already pending. The matching On* method parses the
 * answer, updates the flags and the user or friend data, and drains the queue. Login before
 * initialisation is chained through the init queue, so the order is native init, init answer,
 * native login, login answer, caller callback. Posts are matched back to callbacks by a numeric id
 * sent with the request, and avatars by user network id.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;
using UnityEngine;
using com.drasara.sqba;

namespace SocialNetwork.NativeAdapter
{
    public class NativeFacebookAdapter : SocialNetworkAdapter
    {
        /// <summary>
        /// The same Java class name is used by the VK adapter; the two are told apart only by the
        /// fb or vk prefix of the static method names below.
        /// </summary>
        private const string FB_CONNECTOR_CLASS_NAME = "com.drasara.unity.socialcore.SocialManager";
        private const string FRIENDS_KEY = "get_friends";
        private const string POST_IMAGE_NAME = "fb_def_post";
        private const string NOT_LOGINED_TITLE = "facebook_not_logined_title";
        private const string NOT_LOGINED_MESSAGE = "facebook_not_logined_message";
        private const string NOT_GRANTED_TITLE = "facebook_not_granted_title";
        private const string NOT_GRANTED_MESSAGE = "facebook_not_granted_message";
        /// <summary>
        /// Error answers are searched for this text with one of the codes below filled in; for
        /// example ERROR_NOT_LOGINED formats to "Code=6".
        /// </summary>
        private const string SEARCH_ERROR_TEMPLATE = "Code={0}";
        private const byte ERROR_NO_TOKEN = 1;
        private const byte ERROR_NOT_LOGINED = 6;
        private const byte ERROR_NOT_GRANTED = 7;

        private const string NATIVE_INIT_METHOD_NAME = "fbUnityInit";
        private const string NATIVE_LOGIN_METHOD_NAME = "fbUnityLogin";
        private const string NATIVE_POST_IMAGE_METHOD_NAME = "fbUnityPostImage";
        private const string NATIVE_DOWNLOAD_USER_AVATAR_METHOD_NAME = "fbUnityDownloadUserAvatar";
        private const string NATIVE_GET_FRIENDS_METHOD_NAME = "fbUnityGetFriends";

        /// <summary>
        /// Backing field for mConnectorClass; it stays null until the first native call.
        /// </summary>
        private AndroidJavaClass _connectorClass;

        private bool mIsInitialised;
        /// <summary>
        /// Set when Initialise sends a native init; while it is set, a second Initialise sends
        /// nothing.
        /// </summary>
        private bool mIsOnInitialise;
        /// <summary>
        /// True between sending a native login and receiving OnLogin, so concurrent Login calls
        /// share one native request.
        /// </summary>
        private bool mIsLoginOnProcess;
        private bool mIsLoggedIn;

        /// <summary>
        /// Last id handed to a post request; it is pre-incremented, so the first post uses 1.
        /// </summary>
        private int postId;

        /// <summary>
        /// The signed-in user's data, filled by ParseUserData and read by the userId, userName and
        /// userAvatarUrl properties.
        /// </summary>
        private SocialData mUserSocialData = new SocialData();

        /// <summary>
        /// Waiters drained by OnInitialised and OnLogin through CallbackAllInList, which clears
        /// each list after running it.
        /// </summary>
        private LinkedList<Action> mInitCallbacks = new LinkedList<Action>();
        private LinkedList<Action> mLoginCallbacks = new LinkedList<Action>();

        /// <summary>
        /// Pending post callbacks keyed by the id sent to native code; OnPostImage removes the
        /// entry when its answer arrives.
        /// </summary>
        private Dictionary<int, Action<bool>> mPostIdToCallback = new Dictionary<int, Action<bool>>();
        /// <summary>
        /// Pending avatar callbacks grouped by the SocialData they were requested for; the answer
        /// is matched back through the key's userNetworkID.
        /// </summary>
        private Dictionary<SocialData, LinkedList<Action<bool>>> mSocialDataToAvatarLoadCallback = new Dictionary<SocialData, LinkedList<Action<bool>>>();

        public NativeFacebookAdapter()
        {

        }

        /// <summary>
        /// Creates the AndroidJavaClass on first access and reuses it for every later native call.
        /// </summary>
        private AndroidJavaClass mConnectorClass
        {
            get
            {
                if (_connectorClass == null)
                {
                    _connectorClass = new AndroidJavaClass(FB_CONNECTOR_CLASS_NAME);
                }
                return _connectorClass;
            }
        }

        #region Properties Impl

        public override bool isInitialised
        {
            get
            {
                return mIsInitialised;
            }
        }

        public override bool isLoggedIn
        {
            get
            {
                return mIsLoggedIn;
            }
        }

        public override string userId
        {
            get
            {
                return mUserSocialData.userNetworkID;
            }
        }

        public override string userName
        {
            get
            {
                return mUserSocialData.fullName;
            }
        }

        public override string userAvatarUrl
        {
            get
            {
                return mUserSocialData.avatarUrl;
            }
        }

        #endregion

        #region Unity Methods

        void Awake()
        {
            // Sets the network type that OnUserLoginedEvent reports to listeners.
            networkType = SocialNetworkType.Facebook;
        }

        #endregion

        #region Methods Impl

        /// <summary>
        /// Sends the native init at most once while it is pending or done; the answer arrives in
        /// OnInitialised. This path queues no callback.
        /// </summary>
        public override void Initialise()
        {
            if (mIsInitialised || mIsOnInitialise)
            {
                return;
            }

            mIsOnInitialise = true;
            // adapterName is the runtime class name, here "NativeFacebookAdapter", and it is
            // handed to native code with the init request.
            FBNativeInitialize(adapterName);
        }

        public override void Login()
        {
            Login(null);
        }

        /// <summary>
        /// Before initialisation the login is chained behind the init answer; afterwards it goes
        /// straight to ProcessLogin. In both cases the callback runs whether or not login
        /// succeeded, so callers must check isLoggedIn themselves.
        /// </summary>
        public override void Login(Action callback)
        {
            if (!mIsInitialised)
            {
                ProcessInitAndLogin(callback);
            }
            else
            {
                ProcessLogin((isSuccess) =>
                {
                    if (callback != null)
                    {
                        callback();
                    }
                });
            }
        }

        /// <summary>
        /// Queues a login to start when OnInitialised drains mInitCallbacks, then sends a native
        /// init. This path does not consult mIsOnInitialise, so each call sends its own init
        /// request.
        /// </summary>
        private void ProcessInitAndLogin(Action callback)
        {
            mInitCallbacks.AddLast(() =>
            {
                ProcessLogin((a) =>
                {
                    if (callback != null)
                    {
                        callback();
                    }
                });
            });

            FBNativeInitialize(adapterName);
        }

        /// <summary>
        /// The callback is queued before the in-flight check, so every caller is answered by the
        /// next OnLogin with the mIsLoggedIn value it has set. This includes callers that arrive
        /// while a login is already pending.
        /// </summary>
        private void ProcessLogin(Action<bool> callback)
        {
            mLoginCallbacks.AddLast(() =>
            {
                if (callback != null)
                {
                    callback(mIsLoggedIn);
                }
            });

            if (mIsLoginOnProcess)
            {
                return;
            }

            mIsLoginOnProcess = true;
            FBNativeLogin();
        }

        /// <summary>
        /// Sends the default post image with a text chosen by type; any other PostingType leaves
        /// the text null. The callback later receives true only when the answer carries no error.
        /// </summary>
        public override void PostToTheWall(Action<bool> callback, PostingType type)
        {
            Debug.Log("FACEBOOK POSTING");
            string postText = null;
            string postImage = POST_IMAGE_NAME;
            switch (type)
            {
                case PostingType.CompleteLevel:
                    {
                        postText = Configuration.FB_POST_LEVEL_TEXT;
                        break;
                    }
                case PostingType.NewIsland:
                    {
                        postText = Configuration.FB_POST_ISLAND_TEXT;
                        break;
                    }
                case PostingType.ShareForFriends:
                    {
                        postText = Configuration.FB_POST_FRIENDS_TEXT;
                        break;
                    }
            }

            // The pre-increment reserves the id before the native call. For example, the first
            // post stores its callback under 1 and sends "1", which OnPostImage parses back with
            // AsInt.
            mPostIdToCallback.Add(++postId, callback);
            FBNativePostImage(postId.ToString(), postText, postImage);
        }

        /// <summary>
        /// Serves the cached list at once unless forceUpdate is set. Otherwise the callback waits
        /// in mCallbacks under FRIENDS_KEY, and at most one native friends request is outstanding
        /// at a time.
        /// </summary>
        public override void GetFriends(GetSocialCallback callback, bool forceUpdate = false)
        {
            if (mFriendsIsLoaded && !forceUpdate)
            {
                callback(mFriendsList);
                return;
            }

            // Clearing the flag makes friendsLoaded report false while the refresh is pending;
            // OnGetFriends sets it again.
            mFriendsIsLoaded = false;

            LinkedList<object> callbacks = null;
            // mCallbacks belongs to the base class and holds an untyped list per request key; the
            // list for FRIENDS_KEY is created on first use.
            mCallbacks.TryGetValue(FRIENDS_KEY, out callbacks);
            if (callbacks == null)
            {
                callbacks = new LinkedList<object>();
                mCallbacks[FRIENDS_KEY] = callbacks;
            }
            callbacks.AddLast(callback);

            if (mFriendsOnLoading)
            {
                return;
            }
            mFriendsOnLoading = true;

            FBNativeGetFriends();
        }

        /// <summary>
        /// Requests with null data or a null callback are ignored. Callbacks for the same
        /// SocialData accumulate in one list, but each call still sends its own native download.
        /// </summary>
        public override void DownloadAvatarForSocialData(SocialData data, string savePath, Action<bool> callback)
        {
            if (data == null || callback == null)
            {
                return;
            }

            LinkedList<Action<bool>> avatarDownloadCallbacks;

            mSocialDataToAvatarLoadCallback.TryGetValue(data, out avatarDownloadCallbacks);
            if (avatarDownloadCallbacks == null)
            {
                // TryGetValue also yields null when the key exists with a null list. The stale
                // entry is removed first because Add would throw on the duplicate key.
                mSocialDataToAvatarLoadCallback.Remove(data);

                avatarDownloadCallbacks = new LinkedList<Action<bool>>();
                mSocialDataToAvatarLoadCallback.Add(data, avatarDownloadCallbacks);
            }
            avatarDownloadCallbacks.AddLast(callback);

            // Native code receives only the network id and the path; OnDownloadUserAvatar matches
            // the answer back by that id.
            FBNativeDownloadUserAvatar(data.userNetworkID, savePath);
        }

        #endregion

        #region Native FB Methods

        /// <summary>
        /// Each FBNative method forwards its arguments to a static Java method and returns nothing;
        /// results arrive later through the matching On* method.
        /// </summary>
        private void FBNativeInitialize(string objectName)
        {
            mConnectorClass.CallStatic(NATIVE_INIT_METHOD_NAME, objectName);
        }

        private void FBNativeLogin()
        {
            mConnectorClass.CallStatic(NATIVE_LOGIN_METHOD_NAME);
        }

        private void FBNativePostImage(string postId, string postText, string postImage)
        {
            mConnectorClass.CallStatic(NATIVE_POST_IMAGE_METHOD_NAME, postId, postText, postImage);
        }

        private void FBNativeDownloadUserAvatar(string userId, string savePath)
        {
            mConnectorClass.CallStatic(NATIVE_DOWNLOAD_USER_AVATAR_METHOD_NAME, userId, savePath);
        }

        private void FBNativeGetFriends()
        {
            mConnectorClass.CallStatic(NATIVE_GET_FRIENDS_METHOD_NAME);
        }

        #endregion

        #region Callback Methods

        /// <summary>
        /// The adapter counts as initialised even when the answer carries an error. Only an
        /// error-free answer is parsed for user data, and a non-null user id then marks the user as
        /// signed in and notifies listeners. Init waiters run in every case, so a chained login
        /// still starts after a failed init.
        /// </summary>
        private void OnInitialised(string answer)
        {
            Debug.Log("FACEBOOK INIT ANS: " + answer);

            JSONNode messegeNode = SimpleJSON.JSON.Parse(answer);

            mIsInitialised = true;

            // The error may sit at the top level or inside the user object, as a value or with a
            // message; all three must be empty for the answer to count as successful.
            string error = (string)messegeNode["error"];
            string errorUser = (string)messegeNode["user"]["error"];
            string errorUserMessage = (string)messegeNode["user"]["error"]["message"];
            Debug.Log("ERROR IN USER: " + errorUser);
            if (string.IsNullOrEmpty(error) && string.IsNullOrEmpty(errorUser) && string.IsNullOrEmpty(errorUserMessage))
            {
                JSONNode fbUserData = messegeNode["user"];
                ParseUserData(fbUserData);

                // The id comes from ParseUserData just above, so a user node without an id leaves
                // the adapter signed out.
                if (userId != null)
                {
                    mIsLoggedIn = true;
                    OnUserLoginedEvent();
                }
                else
                {
                    mIsLoggedIn = false;
                }
            }

            CallbackAllInList(mInitCallbacks);
        }

        /// <summary>
        /// Clears the in-flight flag, sets mIsLoggedIn from the parsed user id or from the error,
        /// and shows an alert for known error codes. It then runs every queued login callback.
        /// </summary>
        private void OnLogin(string answer)
        {
            Debug.Log("FACEBOOK LOGIN ANS: " + answer);

            JSONNode messegeNode = SimpleJSON.JSON.Parse(answer);

            mIsLoginOnProcess = false;

            string error = (string)messegeNode["error"];
            if (string.IsNullOrEmpty(error))
            {
                JSONNode fbUserData = messegeNode["user"];
                ParseUserData(fbUserData);

                if (userId != null)
                {
                    mIsLoggedIn = true;
                    OnUserLoginedEvent();
                }
                else
                {
                    mIsLoggedIn = false;
                }
            }
            else
            {
                // This is a substring search: an error containing "Code=6" shows the not-signed-in
                // alert and one containing "Code=7" the permission alert. Other errors only sign
                // the user out.
                if (error.Contains(string.Format(SEARCH_ERROR_TEMPLATE, ERROR_NOT_LOGINED)))
                {
                    SQBA.ShowSystemAlert(LanguageManager.GetLangString(NOT_LOGINED_TITLE, false), LanguageManager.GetLangString(NOT_LOGINED_MESSAGE, false));
                }
                else if (error.Contains(string.Format(SEARCH_ERROR_TEMPLATE, ERROR_NOT_GRANTED)))
                {
                    SQBA.ShowSystemAlert(LanguageManager.GetLangString(NOT_GRANTED_TITLE, false), LanguageManager.GetLangString(NOT_GRANTED_MESSAGE, false));
                }
                mIsLoggedIn = false;
            }

            CallbackAllInList(mLoginCallbacks);
        }

        /// <summary>
        /// Friends answer. On error the old list is kept, and callbacks queued under FRIENDS_KEY
        /// get that list.
        /// </summary>
        private void OnGetFriends(string answer)
        {
            Debug.Log("FACEBOOK GET FRIENDS ANS: " + answer);

            JSONNode messageNode = SimpleJSON.JSON.Parse(answer);

            // Cleared before parsing, so whatever the outcome a later GetFriends can send a new
            // request.
            mFriendsOnLoading = false;

            string error = (string)messageNode["error"];
            if (!string.IsNullOrEmpty(error))
            {
                // With a cached list the adapter still reports friends as loaded, so later
                // GetFriends calls serve that list without a new request.
                if (mFriendsList.Count == 0)
                {
                    mFriendsIsLoaded = false;
                }
                else
                {
                    mFriendsIsLoaded = true;
                }
                // An error containing "Code=1" also marks the user as signed out.
                if (error.Contains(string.Format(SEARCH_ERROR_TEMPLATE, ERROR_NO_TOKEN)))
                {
                    mIsLoggedIn = false;
                }
            }
            else
            {
                // The merge works by set difference: start with every current friend, drop each
                // one the answer confirms, then remove what is left. For example, with list {A, B}
                // and answer {B, C}, B is updated in place and dropped from the set, and C is
                // appended. A is still in the set and is removed, leaving {B, C}.
                HashSet<SocialData> friends = new HashSet<SocialData>(mFriendsList);

                JSONNode friendsNode = messageNode["friends"];
                for (int i = 0; i < friendsNode.Count; ++i)
                {
                    UpdateFriendFromNode(friendsNode[i], friends);
                }

                LinkedListNode<SocialData> listNode = null;
                LinkedListNode<SocialData> iterator = mFriendsList.First;
                // Next is read before a node may be removed, because a removed LinkedListNode no
                // longer links to the rest of the list.
                while (iterator != null)
                {
                    listNode = iterator;
                    iterator = listNode.Next;

                    SocialData data = listNode.Value;

                    if (data == null)
                    {
                        continue;
                    }

                    if (friends.Contains(data))
                    {
                        mFriendsList.Remove(listNode);
                    }
                }

                mFriendsIsLoaded = true;
            }

            // Waiters receive the live mFriendsList rather than a copy, and entries of other types
            // are skipped. The list is cleared only after all waiters have run.
            LinkedList<object> callbacks = null;
            mCallbacks.TryGetValue(FRIENDS_KEY, out callbacks);
            if (callbacks != null)
            {
                foreach (object o in callbacks)
                {
                    GetSocialCallback c = o as GetSocialCallback;

                    if (c == null)
                    {
                        continue;
                    }

                    c(mFriendsList);
                }
                callbacks.Clear();
            }
        }

        /// <summary>
        /// Looks up the callback by the id echoed in the answer; an unknown id, or one whose entry
        /// was already consumed, is ignored.
        /// </summary>
        private void OnPostImage(string answer)
        {
            Debug.Log("FACEBOOK POST IMG ANS: " + answer);

            JSONNode messageNode = SimpleJSON.JSON.Parse(answer);

            int id = messageNode["postId"].AsInt;
            string error = (string)messageNode["error"];

            Action<bool> callback = null;
            if (mPostIdToCallback.ContainsKey(id))
            {
                callback = mPostIdToCallback[id];
                mPostIdToCallback.Remove(id);
            }

            if (callback != null)
            {
                callback(string.IsNullOrEmpty(error));
            }
        }

        /// <summary>
        /// Serves the first pending entry whose SocialData has the answered user id; any other
        /// entries with the same id stay pending.
        /// </summary>
        private void OnDownloadUserAvatar(string answer)
        {
            Debug.Log("FACEBOOK DOWNLOAD AVATART ANS: " + answer);

            JSONNode messegeNode = SimpleJSON.JSON.Parse(answer);

            string error = (string)messegeNode["error"];
            string userId = (string)messegeNode["userId"];

            foreach (KeyValuePair<SocialData, LinkedList<Action<bool>>> keyValue in mSocialDataToAvatarLoadCallback)
            {
                if (keyValue.Key.userNetworkID == null || !string.Equals(keyValue.Key.userNetworkID, userId))
                {
                    continue;
                }

                LinkedList<Action<bool>> callbacks = keyValue.Value;
                // The dictionary is changed inside the foreach. The break below ends the loop
                // before the enumerator advances again, which would otherwise throw.
                mSocialDataToAvatarLoadCallback.Remove(keyValue.Key);
                if (callbacks != null)
                {
                    foreach (Action<bool> callback in callbacks)
                    {
                        if (callback != null)
                        {
                            callback(string.IsNullOrEmpty(error));
                        }
                    }
                }
                break;
            }
        }

        #endregion

        #region Json parsing

        /// <summary>
        /// Overwrites the shared user data with the names and id from the answer. The id written
        /// here decides, in OnInitialised and OnLogin, whether the user counts as signed in.
        /// </summary>
        private void ParseUserData(JSONNode userNode)
        {
            string userName = (string)userNode["first_name"];
            string userLastname = (string)userNode["last_name"];
            string userId = (string)userNode["id"];
            Debug.Log("FACEBOOK_ID:" + userId);

            mUserSocialData.SetName(userName, userLastname);
            mUserSocialData.userNetworkID = userId;
        }

        /// <summary>
        /// Builds a SocialData from one entry of the friends array and merges it. An entry with the
        /// signed-in user's own id is not added. The full name is passed to the one-argument
        /// SetName.
        /// </summary>
        private void UpdateFriendFromNode(JSONNode friendNode, HashSet<SocialData> friends)
        {
            if (friendNode == null)
            {
                return;
            }

            SocialData data = new SocialData();
            data.networkType = SocialNetworkType.Facebook;

            data.userNetworkID = (string)friendNode["id"];
            if (data.userNetworkID.Equals(mUserSocialData.userNetworkID))
            {
                return;
            }

            data.fullName = (string)friendNode["name"];
            data.SetName(data.fullName);

            UpdateInfoAboutFriend(data, friends);
        }

        /// <summary>
        /// Scans mFriendsList and drops null entries found on the way. A match by userNetworkID is
        /// updated in place with CopyFrom, which keeps the existing object that callers may hold,
        /// and is removed from the set so OnGetFriends keeps it. Unmatched data is appended as a
        /// new friend. Each call is linear, so merging n friends costs O(n²).
        /// </summary>
        private void UpdateInfoAboutFriend(SocialData friendData, HashSet<SocialData> friends)
        {
            if (friendData == null)
            {
                return;
            }

            LinkedListNode<SocialData> listNode;
            LinkedListNode<SocialData> iterator = mFriendsList.First;
            bool isFound = false;
            while (iterator != null)
            {
                listNode = iterator;
                iterator = listNode.Next;
                if (listNode.Value == null)
                {
                    mFriendsList.Remove(listNode);
                    continue;
                }

                if (listNode.Value.userNetworkID != friendData.userNetworkID)
                {
                    continue;
                }

                isFound = true;
                listNode.Value.CopyFrom(friendData);
                friends.Remove(listNode.Value);
                break;
            }

            if (isFound)
            {
                return;
            }
            mFriendsList.AddLast(friendData);
        }

        #endregion
    }
}
