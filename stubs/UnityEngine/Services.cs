// Stand-ins for UnityEngine.UI.Text, UnityEngine.Events.UnityEvent<T0>, the Unity Ads API
// (UnityEngine.Advertisements: records what it is given, shows nothing, a shown ad finishes) and the Social API
// (UnityEngine.Social / UnityEngine.SocialPlatforms: a local player signs in, reports succeed and do nothing).
// Unity is the host and is not here.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using UnityEngine.StandIn;

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public virtual string text { get; set; } = "";
    }
}

namespace UnityEngine.Events
{
    public abstract class UnityEventBase
    {
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed = 0,
        Skipped = 1,
        Finished = 2
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool isSupported { get { return true; } }
        public static bool isShowing { get { return false; } }

        public static void Initialize(string gameId, bool testMode)
        {
            Host.Records.Add("Advertisement.Initialize " + gameId);
        }

        /// <summary>
        /// This is always true, even before Initialize and whatever placement is meant, where Unity
        /// reports false until an ad has loaded.
        /// </summary>
        public static bool IsReady()
        {
            return true;
        }

        public static void Show()
        {
            Show(null, null);
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Host.Records.Add("Advertisement.Show " + placementId);
            if (showOptions != null && showOptions.resultCallback != null)
            {
                showOptions.resultCallback(ShowResult.Finished);
            }
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
    }

    internal sealed class LocalUser : ILocalUser
    {
        public void Authenticate(Action<bool> callback)
        {
            Host.Records.Add("Social.Authenticate");
            if (callback != null)
            {
                callback(true);
            }
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        static ILocalUser user = new LocalUser();

        public static ILocalUser localUser { get { return user; } }

        internal static void Reset()
        {
            user = new LocalUser();
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Host.Records.Add("Social.ReportScore " + board + " " + score);
            if (callback != null)
            {
                callback(true);
            }
        }
    }
}
