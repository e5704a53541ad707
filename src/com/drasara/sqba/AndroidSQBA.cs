/*
 * Bridges ISQBA to the native Android plug-in. Each request is a static call on the Java class,
 * and answers come back later as calls to the methods in the answers region. A request that
 * expects an answer first queues its callback, and the matching answer method takes the oldest
 * one, so answers are paired with requests by order. The path answers also keep the last good path
 * in DefaultsPath and LevelsPath. The music, sound and remote token queries return at once from
 * the Java call. The Java class is bound on first use.
 */
using com.drasara.notification;
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

namespace com.drasara.sqba
{
    /// <summary>
    /// ISQBA over the native Android plug-in: requests are static calls on the Java class, answers
    /// come back as UnitySendMessage to this component's GameObject ("UnitySQBAPlugin"). The
    /// purchase, price, token and post answers are received by AbstractSQBA; the init, path and
    /// image answers here.
    /// </summary>
    internal class AndroidSQBA : AbstractSQBA, ISQBA
    {
        /// <summary>
        /// Every method name string passed to CallStatic must exist as a static method on this Java
        /// class.
        /// </summary>
        private const string JAVA_CLASS_NAME = "com.drasara.sqba.UnitySQBAPlugin";

        /// <summary>
        /// Backing field of mPlugin, null until the first call.
        /// </summary>
        private AndroidJavaClass _plugin;

        /// <summary>
        /// Set only by OnInitComplete, so it stays false until the plug-in has answered.
        /// </summary>
        private bool mIsInitiated;
        /// <summary>
        /// Only the latest Init callback is kept; calling Init again before the answer replaces it.
        /// </summary>
        private InitDelegate mInitCallback;
        private string mDefaultsPath;
        private string mLevelsPath;
        /// <summary>
        /// First-in, first-out queues with one entry per pending request; two requests before any
        /// answer give two entries, answered oldest first.
        /// </summary>
        private LinkedList<SQBADelegate> mDefaultsPathCallbacks = new LinkedList<SQBADelegate>();
        private LinkedList<SQBADelegate> mLevelsPathCallbacks = new LinkedList<SQBADelegate>();
        private LinkedList<Action<string>> mImageCallbacks = new LinkedList<Action<string>>();

        private AndroidJavaClass mPlugin
        {
            get
            {
                // Bound on first use, after which the same AndroidJavaClass is reused.
                if (_plugin == null)
                    _plugin = new AndroidJavaClass(JAVA_CLASS_NAME);
                return _plugin;
            }
        }

        public bool IsInitiated
        {
            get { return mIsInitiated; }
        }

        public string DefaultsPath
        {
            get { return mDefaultsPath; }
        }

        public string LevelsPath
        {
            get { return mLevelsPath; }
        }

        /// <summary>
        /// The plug-in is told the GameObject to answer to; it answers OnInitComplete.
        /// </summary>
        public void Init(InitDelegate initCallback)
        {
            mInitCallback = initCallback;
            mPlugin.CallStatic("init", SQBAComponentFactory.gameObjectName);
        }

        public void GetDefaultsFilePath(SQBADelegate pathCallback)
        {
            // Queued before the request so OnDefaultsFilePath can take it; a null callback still
            // takes a place, which keeps later answers in order.
            mDefaultsPathCallbacks.AddLast(pathCallback);
            mPlugin.CallStatic("getDefaultsFilePath");
        }

        public void GetLevelsFilePath(SQBADelegate pathCallback)
        {
            mLevelsPathCallbacks.AddLast(pathCallback);
            mPlugin.CallStatic("getLevelsFilePath");
        }

        public void GetInAppPrices(string[] packs)
        {
            // Wrapped in object[] so the array reaches Java as a single string-array argument
            // instead of being spread as the params list.
            mPlugin.CallStatic("getInAppPrices", new object[] { packs });
        }

        public void InAppPurshareRequest(string inAppID)
        {
            mPlugin.CallStatic("inAppPurshareRequest", inAppID);
        }

        public void RegisterForPushes()
        {
            mPlugin.CallStatic("registerForPushes");
        }

        public void IsMusicEnabled(Action<bool> callback)
        {
            // The Java call returns the value directly, so the callback runs before this method
            // returns.
            bool enabled = mPlugin.CallStatic<bool>("isMusicEnabled");
            if (callback != null)
                callback(enabled);
        }

        public void IsSoundsEnabled(Action<bool> callback)
        {
            bool enabled = mPlugin.CallStatic<bool>("isSoundsEnabled");
            if (callback != null)
                callback(enabled);
        }

        public void GenerateFacebookNetworkImage(string text, Action<string> callback)
        {
            // Answered by OnFacebookImageGenerated, oldest callback first.
            mImageCallbacks.AddLast(callback);
            mPlugin.CallStatic("generateFacebookNetworkImage", text);
        }

        public string GetRemoteToken()
        {
            return mPlugin.CallStatic<string>("getRemoteToken");
        }

        public void PushStatInfo(string stat)
        {
            mPlugin.CallStatic("pushStatInfo", stat);
        }

        /// <summary>
        /// Answered by OnFBPostSuccess or OnFBPostCancel.
        /// </summary>
        public void PostFacebook(string imageName, string text, Action<bool> callback)
        {
            // A single callback is held; a second post before the answer replaces the first.
            mFBCallback = callback;
            mPlugin.CallStatic("postFacebook", imageName, text);
        }

        public void GameCenterLogin()
        {
            mPlugin.CallStatic("gameCenterLogin");
        }

        public void SendToGameCenterNewScore(string score, string leaderboard)
        {
            mPlugin.CallStatic("sendToGameCenterNewScore", score, leaderboard);
        }

        public void OpenGameCenterLeaderboard()
        {
            mPlugin.CallStatic("openGameCenterLeaderboard");
        }

        public void OpenRateWindow(string appId)
        {
            mPlugin.CallStatic("openRateWindow", appId);
        }

        public void SendMailMessage(string mailAddress, string topic, string body)
        {
            mPlugin.CallStatic("sendMailMessage", mailAddress, topic, body);
        }

        public void ShowSystemAlert(string title, string text)
        {
            mPlugin.CallStatic("showSystemAlert", title, text);
        }

        /// <summary>
        /// The delay is in seconds; the repeat is "none", "day" or "week".
        /// </summary>
        public void AddLocalNotification(NotificationData notification)
        {
            // A null notification sends nothing to the plug-in.
            if (notification == null)
                return;
            // The id is what RemoveAllLocalNotifications later sends to cancel it.
            mPlugin.CallStatic("addLocalNotification", notification.id, notification.addIntervalTime,
                               notification.body, notification.title, notification.ticker,
                               notification.repeatInterval.ToString());
        }

        public void RemoveAllLocalNotifications(NotificationData[] allNotifications)
        {
            // Duplicate ids are dropped, so notifications with ids 1, 2, 1 send [1, 2]; a null
            // array or null entries send an empty or shorter array, and the call is still made.
            List<int> ids = new List<int>();
            if (allNotifications != null)
            {
                foreach (NotificationData notification in allNotifications)
                {
                    if (notification != null && !ids.Contains(notification.id))
                        ids.Add(notification.id);
                }
            }
            mPlugin.CallStatic("removeAllLocalNotifications", ids.ToArray());
        }

        /// <summary>
        /// Debug hook of the interface; SQBA.Test does not call it and the plug-in has no test.
        /// </summary>
        public void Test()
        {
        }

        /// <summary>
        /// The plug-in shows the dialog and closes the application itself when it is accepted.
        /// </summary>
        public void CloseApplicationRequest(string title, string message, string okButtonMess, string cancelButtonMess)
        {
            mPlugin.CallStatic("closeApplicationRequest", title, message, okButtonMess, cancelButtonMess);
        }

        #region Native answers

        public void OnInitComplete(string msg)
        {
            // Set before the callback so that it already sees IsInitiated as true.
            mIsInitiated = true;
            InitDelegate callback = mInitCallback;
            // Cleared before the call, so a repeated answer finds no callback and only sets the
            // flag again.
            mInitCallback = null;
            if (callback != null)
                callback();
        }

        /// <summary>
        /// {"path": "..."} or {"error": "..."}; answers the oldest request.
        /// </summary>
        public void OnDefaultsFilePath(string msg)
        {
            SQBAResult result = ParsePath(msg);
            // Only an answer without an error updates the stored path; on error the previous path
            // stays, and the callback still gets the result with its error.
            if (string.IsNullOrEmpty(result.error))
                mDefaultsPath = result.text;
            Answer(mDefaultsPathCallbacks, result);
        }

        public void OnLevelsFilePath(string msg)
        {
            SQBAResult result = ParsePath(msg);
            if (string.IsNullOrEmpty(result.error))
                mLevelsPath = result.text;
            Answer(mLevelsPathCallbacks, result);
        }

        /// <summary>
        /// The text is the generated image name, empty when it failed.
        /// </summary>
        public void OnFacebookImageGenerated(string msg)
        {
            // An answer with no waiting request is dropped.
            if (mImageCallbacks.Count == 0)
                return;
            Action<string> callback = mImageCallbacks.First.Value;
            mImageCallbacks.RemoveFirst();
            if (callback != null)
                callback(msg);
        }

        #endregion

        private static SQBAResult ParsePath(string msg)
        {
            // A message that does not parse to a node becomes an error result that quotes the
            // message.
            JSONNode root = JSON.Parse(msg);
            SQBAResult result = new SQBAResult();
            if (root == null)
            {
                result.error = "bad answer: " + msg;
                return result;
            }
            // An answer {"path": "/x"} gives the text "/x".
            result.text = root["path"];
            result.error = root["error"];
            return result;
        }

        private static void Answer(LinkedList<SQBADelegate> callbacks, SQBAResult result)
        {
            // An answer with no waiting request is dropped.
            if (callbacks.Count == 0)
                return;
            SQBADelegate callback = callbacks.First.Value;
            // The slot is removed even when its callback is null, which keeps later answers
            // matched to their requests.
            callbacks.RemoveFirst();
            if (callback != null)
                callback(result);
        }
    }
}
