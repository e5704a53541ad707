/*
 * Native bridge contract plus its listener interfaces and delegates. Results come back in three
 * ways: purchase and token listeners registered through add and remove methods, callbacks passed
 * to single calls, and the InitDelegate given to Init. The defaults and levels paths can be read
 * as properties or fetched through callback getters.
 */
using com.drasara.notification;
using System;
using UnityEngine;

namespace com.drasara.sqba
{
    /// <summary>
    /// Interface that communicate with native platform
    /// </summary>
    public interface ISQBA
    {
        /// <summary>
        /// Init takes a callback with no arguments; IsInitiated can be read on its own to check the
        /// state.
        /// </summary>
        void Init(InitDelegate initCallback);

        void AddPurshareListener(ISQBAPurshareListener listener);
        void RemovePurshareListener(ISQBAPurshareListener listener);
        void AddTokenListener(ISQBATokenListener listener);
        void RemoveTokenListener(ISQBATokenListener listener);
        
        bool IsInitiated { get; }

        string DefaultsPath { get; }
        string LevelsPath { get; }
        
        void GetDefaultsFilePath(SQBADelegate pathCallback);
        void GetLevelsFilePath(SQBADelegate pathCallback);
        /// <summary>
        /// Returns void; the purchase listener has OnGetPricesCallback for price results.
        /// </summary>
        void GetInAppPrices(string[] packs);
        void InAppPurshareRequest(string inAppID);
        void RegisterForPushes();
        void IsMusicEnabled(Action<Boolean> callback);
        void IsSoundsEnabled(Action<Boolean> callback);
        void GenerateFacebookNetworkImage(string text, Action<string> callback);
        string GetRemoteToken();
        void PushStatInfo(string stat);
        void PostFacebook(string imageName, string text, Action<Boolean> callback);
        void GameCenterLogin();
        void SendToGameCenterNewScore(string score, string leaderboard);
        void OpenGameCenterLeaderboard();
        void OpenRateWindow(string appId);
        void SendMailMessage(string mailAddress, string topic, string body);
        void ShowSystemAlert(string title, string text);
        void AddLocalNotification(NotificationData notification);
        /// <summary>
        /// Removal takes the full array of notification data, not ids.
        /// </summary>
        void RemoveAllLocalNotifications(NotificationData[] allNotifications);
        void Test();
        void CloseApplicationRequest(string title, string message, string okButtonMess, string cancelButtonMess);


    }

    public interface ISQBAPurshareListener
    {
        void OnPurshareCallback(SQBAResult res);

        void OnGetPricesCallback(SQBAResult res);
        void OnPriseCodeGiving(string msg);

        void OnPriseCodeError(string msg);
    }

    /// <summary>
    /// Unlike purchase and token listeners, push listeners have no add or remove method on ISQBA.
    /// </summary>
    public interface ISQBAPushListener
    {
        void OnGotPush(string push);
    }

    public interface ISQBATokenListener
    {

        void OnTokenUpdate(string token);

    }
  
    /// <summary>
    /// Both path getters deliver their result to this delegate as an SQBAResult.
    /// </summary>
    public delegate void SQBADelegate(SQBAResult result);
    public delegate void InitDelegate();
}
