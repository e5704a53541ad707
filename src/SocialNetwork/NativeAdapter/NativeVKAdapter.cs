/*
 * Connects the VK network to a native Android class: requests go out as static calls, and JSON
 * answers come back through the On* methods. Callback queues plus in-flight flags merge concurrent
 * login and friends requests into one native call each. When the user is signed out, posting logs
 * in first and retries the post only after a successful login. Init and login answers check only
 * the top-level error, and user and friend data also carry a photo_100 avatar url.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SocialNetwork.NativeAdapter
{
    public class NativeVKAdapter : SocialNetworkAdapter
    {
        /// <summary>
        /// The vk prefix on the method names below selects the VK side of this Java class.
        /// </summary>
        private const string VK_CONNECTOR_CLASS_NAME = "com.drasara.unity.socialcore.SocialManager";
        private const string FRIENDS_KEY = "get_friends";

        private const string NATIVE_INIT_METHOD_NAME = "vkUnityInit";
        private const string NATIVE_LOGIN_METHOD_NAME = "vkUnityLogin";
        private const string NATIVE_POST_IMAGE_METHOD_NAME = "vkUnityPostImage";
        private const string NATIVE_DOWNLOAD_USER_AVATAR_METHOD_NAME = "vkUnityDownloadUserAvatar";
        private const string NATIVE_GET_FRIENDS_METHOD_NAME = "vkUnityGetFriends";

        private AndroidJavaClass _connectorClass;

        private bool mIsInitialised;
        /// <summary>
        /// True between sending a native login and OnLogin; while it is set, further logins only
        /// queue.
        /// </summary>
        private bool mIsLoginOnProcess;
        private bool mIsLoggedIn;

        /// <summary>
        /// Last post id, pre-incremented so the first post is 1; the answer echoes it back in
        /// postId.
        /// </summary>
        private int postId;

        /// <summary>
        /// The signed-in user's data, including the avatar url read by userAvatarUrl.
        /// </summary>
        private SocialData mUserSocialData = new SocialData();

        /// <summary>
        /// Drained by OnInitialised and OnLogin through CallbackAllInList.
        /// </summary>
        private LinkedList<Action> mInitCallbacks = new LinkedList<Action>();
        private LinkedList<Action> mLoginCallbacks = new LinkedList<Action>();

        /// <summary>
        /// Post callbacks by id and avatar callbacks by requested SocialData; each entry is removed
        /// when its answer is matched.
        /// </summary>
        private Dictionary<int, Action<bool>> mPostIdToCallback = new Dictionary<int, Action<bool>>();
        private Dictionary<SocialData, LinkedList<Action<bool>>> mSocialDataToAvatarLoadCallback = new Dictionary<SocialData, LinkedList<Action<bool>>>();

        public NativeVKAdapter()
        {

        }

        /// <summary>
        /// Created on the first native call and reused afterwards.
        /// </summary>
        private AndroidJavaClass mConnectorClass
        {
            get
            {
                if (_connectorClass == null)
                {
                    _connectorClass = new AndroidJavaClass(VK_CONNECTOR_CLASS_NAME);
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
            // networkType is what OnUserLoginedEvent reports to listeners.
            networkType = SocialNetworkType.VK;
        }

        #endregion

        #region Methods Impl

        /// <summary>
        /// There is no guard here: every call sends a native init. Each answer runs OnInitialised
        /// again with whatever init waiters are queued.
        /// </summary>
        public override void Initialise()
        {
            VKNativeInitialise(adapterName);
        }

        public override void Login()
        {
            Login(null);
        }

        /// <summary>
        /// Until the adapter is initialised, login is chained behind the init answer; after that it
        /// starts directly. The callback runs after the login answer whether or not login
        /// succeeded.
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
        /// Queues a login to start once OnInitialised runs the init waiters, and sends a native
        /// init for it.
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

            VKNativeInitialise(adapterName);
        }

        /// <summary>
        /// The callback is queued even while a login is in flight, so one native login answers all
        /// waiters with the same mIsLoggedIn.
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
            VKNativeLogin();
        }

        /// <summary>
        /// When the user is signed out, this logs in first and calls itself again only if login
        /// succeeded. The retry then takes the posting branch, because isLoggedIn is now true. A
        /// failed login reports false at once and sends no native post.
        /// </summary>
        public override void PostToTheWall(Action<bool> callback, PostingType type)
        {
            if (!isLoggedIn)
            {
                ProcessLogin((isSucess) =>
                {
                    if (isSucess)
                    {
                        PostToTheWall(callback, type);
                    }
                    else
                    {
                        if (callback != null)
                        {
                            callback(false);
                        }
                    }
                });
            }
            else
            {
                string postText = null;
                // The image comes from Configuration; an unlisted PostingType leaves postText
                // null.
                string postImage = Configuration.VK_POST_IMAGE;
                switch (type)
                {
                    case PostingType.CompleteLevel:
                        {
                            postText = Configuration.VK_POST_LEVEL_TEXT;
                            break;
                        }
                    case PostingType.NewIsland:
                        {
                            postText = Configuration.VK_POST_ISLAND_TEXT;
                            break;
                        }
                    case PostingType.ShareForFriends:
                        {
                            postText = Configuration.VK_POST_FRIENDS_TEXT;
                            break;
                        }
                }

                // The id is sent as text and parsed back by OnPostImage. For example, the third
                // post stores its callback under 3 and sends "3".
                mPostIdToCallback.Add(++postId, callback);
                VKNativePostImage(postId.ToString(), postText, postImage);
            }
        }

        /// <summary>
        /// Returns the cached list unless forced. Otherwise it queues under FRIENDS_KEY and sends a
        /// native request only if none is pending.
        /// </summary>
        public override void GetFriends(GetSocialCallback callback, bool forceUpdate = false)
        {
            if (mFriendsIsLoaded && !forceUpdate)
            {
                callback(mFriendsList);
                return;
            }

            // friendsLoaded reads false until OnGetFriends answers.
            mFriendsIsLoaded = false;

            LinkedList<object> callbacks = null;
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

            VKNativeGetFriends();
        }

        /// <summary>
        /// Ignores null data or a null callback. Callbacks for one SocialData share a list, and
        /// each call sends its own native download.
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
                // A key present with a null list also gives null here; removing it first keeps Add
                // from throwing on the existing key.
                mSocialDataToAvatarLoadCallback.Remove(data);

                avatarDownloadCallbacks = new LinkedList<Action<bool>>();
                mSocialDataToAvatarLoadCallback.Add(data, avatarDownloadCallbacks);
            }
            avatarDownloadCallbacks.AddLast(callback);

            VKNativeDownloadUserAvatar(data.userNetworkID, savePath);
        }

        #endregion

        #region Native VK Methods

        /// <summary>
        /// Each VKNative method forwards to a static Java method and returns nothing; results come
        /// back later through the On* methods.
        /// </summary>
        private void VKNativeInitialise(string objectName)
        {
            mConnectorClass.CallStatic(NATIVE_INIT_METHOD_NAME, objectName);
        }

        private void VKNativeLogin()
        {
            mConnectorClass.CallStatic(NATIVE_LOGIN_METHOD_NAME);
        }

        private void VKNativePostImage(string postId, string postText, string postImage)
        {
            mConnectorClass.CallStatic(NATIVE_POST_IMAGE_METHOD_NAME, postId, postText, postImage);
        }

        private void VKNativeDownloadUserAvatar(string userId, string savePath)
        {
            mConnectorClass.CallStatic(NATIVE_DOWNLOAD_USER_AVATAR_METHOD_NAME, userId, savePath);
        }

        private void VKNativeGetFriends()
        {
            mConnectorClass.CallStatic(NATIVE_GET_FRIENDS_METHOD_NAME);
        }

        #endregion

        #region Callback Methods

        /// <summary>
        /// Marks the adapter initialised even on error, and signs the user in only when an
        /// error-free answer yields a user id. The init waiters run in every case, so chained
        /// logins proceed.
        /// </summary>
        private void OnInitialised(string answer)
        {
            Debug.Log("VK INIT ANS: " + answer);

            JSONNode messegeNode = SimpleJSON.JSON.Parse(answer);

            mIsInitialised = true;

            string error = (string)messegeNode["error"];
            if (string.IsNullOrEmpty(error))
            {
                JSONNode vkUserData = messegeNode["user"];
                ParseUserData(vkUserData);

                // userId reads the id that ParseUserData just stored.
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
        /// Clears the in-flight flag, sets mIsLoggedIn from the answer and runs every queued login
        /// callback. Errors only sign the user out; no alert is shown.
        /// </summary>
        private void OnLogin(string answer)
        {
            Debug.Log("VK LOGIN ANS: " + answer);

            JSONNode messegeNode = SimpleJSON.JSON.Parse(answer);

            mIsLoginOnProcess = false;

            string error = (string)messegeNode["error"];
            if (string.IsNullOrEmpty(error))
            {
                JSONNode vkUserData = messegeNode["user"];
                ParseUserData(vkUserData);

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
                mIsLoggedIn = false;
            }

            CallbackAllInList(mLoginCallbacks);
        }

        /// <summary>
        /// On error the old list is kept, and queued friend callbacks get that list.
        /// </summary>
        private void OnGetFriends(string answer)
        {
            Debug.Log("VK FRIENDS ANS: " + answer);

            JSONNode messageNode = SimpleJSON.JSON.Parse(answer);

            // Cleared first, so after any outcome the next GetFriends can send a request.
            mFriendsOnLoading = false;

            string error = (string)messageNode["error"];
            if (!string.IsNullOrEmpty(error))
            {
                // On error, loaded stays true only when a previous list exists, so cached data
                // keeps being served.
                if (mFriendsList.Count == 0)
                {
                    mFriendsIsLoaded = false;
                }
                else
                {
                    mFriendsIsLoaded = true;
                }
            }
            else
            {
                // Each friend the answer confirms is removed from this set, and whatever remains
                // afterwards is deleted from mFriendsList. For example, {A, B} with answer {A, C}:
                // A is refreshed and dropped from the set, C is appended, and B is removed,
                // leaving {A, C}.
                HashSet<SocialData> friends = new HashSet<SocialData>(mFriendsList);

                JSONNode friendsNode = messageNode["friends"];
                for (int i = 0; i < friendsNode.Count; ++i)
                {
                    UpdateFriendFromNode(friendsNode[i], friends);
                }

                LinkedListNode<SocialData> listNode = null;
                LinkedListNode<SocialData> iterator = mFriendsList.First;
                // Next is saved before a possible removal, since a removed node no longer links
                // onward.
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

            // Every waiter gets the live list, not a copy; entries that are not GetSocialCallback
            // are skipped, and the queue is emptied afterwards.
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
        /// Matches the callback by the echoed postId and removes it; an unknown id is ignored, and
        /// success means an empty error.
        /// </summary>
        private void OnPostImage(string answer)
        {
            Debug.Log("VK POST ANS: " + answer);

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
        /// Answers the first pending SocialData whose network id equals the answered userId;
        /// entries with a null id never match.
        /// </summary>
        private void OnDownloadUserAvatar(string answer)
        {
            Debug.Log("VK AVATAR ANS: " + answer);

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
                // The dictionary is changed inside the foreach. The break below leaves before the
                // enumerator advances again, which would otherwise throw.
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
        /// Reads the names, id and photo_100 url into the shared user data. The id decides, in
        /// OnInitialised and OnLogin, whether the user counts as signed in.
        /// </summary>
        private void ParseUserData(JSONNode userNode)
        {
            string vkUserName = (string)userNode["first_name"];
            string vkUserLastname = (string)userNode["last_name"];
            string vkUserId = (string)userNode["id"];
            string vkUserAvatarUrl = (string)userNode["photo_100"];

            mUserSocialData.SetName(vkUserName, vkUserLastname);
            mUserSocialData.userNetworkID = vkUserId;
            mUserSocialData.avatarUrl = vkUserAvatarUrl;
        }

        /// <summary>
        /// Builds a VK friend from first name, last name and avatar url, then merges it. No entry
        /// is skipped for matching the signed-in user's id.
        /// </summary>
        private void UpdateFriendFromNode(JSONNode friendNode, HashSet<SocialData> friends)
        {
            if (friendNode == null)
            {
                return;
            }

            SocialData data = new SocialData();
            data.networkType = SocialNetworkType.VK;

            data.userNetworkID = (string)friendNode["id"];
            data.firstName = (string)friendNode["first_name"];
            data.lastName = (string)friendNode["last_name"];
            data.SetName(data.firstName, data.lastName);
            data.avatarUrl = (string)friendNode["photo_100"];

            UpdateInfoAboutFriend(data, friends);
        }

        /// <summary>
        /// Linear search by userNetworkID that drops null entries on the way. A match is refreshed
        /// with CopyFrom, so existing references stay valid, and is removed from the set so it
        /// survives the prune in OnGetFriends. Otherwise the new data is appended.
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
