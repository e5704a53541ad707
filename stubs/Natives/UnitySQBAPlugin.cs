// Stand-in for the native SQBA Android plug-in (Java class com.drasara.sqba.UnitySQBAPlugin, not here): it hands out
// the paths of the defaults and levels files that ship with the game, keeps the local notifications it is given,
// records the dialogs, mails and rate requests, and answers as the store would for a player who does not pay:
// a purchase is cancelled unless a test's own call sets AnswerPaid. Answers go back through UnitySendMessage.
// The store answers each product the price it holds for it (Prices, as set in a store's console).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.StandIn;
using SimpleJSON;

namespace Natives
{
    public class UnitySQBAPlugin
    {
        public const string JavaClass = "com.drasara.sqba.UnitySQBAPlugin";

        readonly string dataFolder;
        string answerTo;

        /// <summary>Only a test's own call sets this: the store then answers a purchase as paid.</summary>
        public bool AnswerPaid;
        /// <summary>The store's products and their prices, as set in the store's console (the game's in-app ids).</summary>
        public readonly Dictionary<string, string> Prices = new Dictionary<string, string>
        {
            { "com.example.match3.coins_100", "0.99 USD" }, { "com.example.match3.coins_550", "4.99 USD" },
            { "com.example.match3.coins_1200", "9.99 USD" },
        };
        public readonly string Token = Guid.NewGuid().ToString("N");
        public readonly Dictionary<int, string> Notifications = new Dictionary<int, string>();
        public readonly List<string> Requests = new List<string>();

        public UnitySQBAPlugin(string dataFolder)
        {
            this.dataFolder = dataFolder;
        }

        void Answer(string method, string text)
        {
            Host.UnitySendMessage(answerTo, method, text);
        }

        public void init(string gameObjectName)
        {
            answerTo = gameObjectName;
            Answer("OnInitComplete", "");
        }

        public void getDefaultsFilePath()
        {
            Answer("OnDefaultsFilePath", "{\"path\":" + JSONNode.Quote(new Uri(Path.Combine(dataFolder, "defaults.json")).AbsoluteUri) + "}");
        }

        public void getLevelsFilePath()
        {
            Answer("OnLevelsFilePath", "{\"path\":" + JSONNode.Quote(new Uri(Path.Combine(dataFolder, "levels.json")).AbsoluteUri) + "}");
        }

        public void getInAppPrices(string[] packs)
        {
            List<string> prices = new List<string>();
            // An id the store does not sell gets no price.
            foreach (string pack in packs)
                if (Prices.ContainsKey(pack))
                    prices.Add(JSONNode.Quote(pack) + ":" + JSONNode.Quote(Prices[pack]));
            Answer("OnPricesGetSuccess", "{\"prices\":{" + string.Join(",", prices) + "}}");
        }

        public void inAppPurshareRequest(string inAppId)
        {
            Requests.Add("purchase " + inAppId);
            Answer(AnswerPaid ? "OnPurshareSuccess" : "OnPurshareCanceled", "{\"iap\":" + JSONNode.Quote(inAppId) + "}");
        }

        public void registerForPushes()
        {
            Answer("OnTokenUpdate", "{\"token\":" + JSONNode.Quote(Token) + "}");
        }

        public void addLocalNotification(int id, int delaySeconds, string body, string title, string ticker, string repeat)
        {
            Notifications[id] = title + ": " + body + " in " + delaySeconds + "s (" + repeat + ")";
        }

        public void removeAllLocalNotifications(int[] ids)
        {
            foreach (int id in ids)
                Notifications.Remove(id);
        }

        public void openRateWindow(string appId) { Requests.Add("rate " + appId); }
        public void sendMailMessage(string mailAddress, string topic, string body) { Requests.Add("mail " + mailAddress + " " + topic); }
        public void showSystemAlert(string title, string text) { Requests.Add("alert " + title); }
        public void closeApplicationRequest(string title, string message, string ok, string cancel) { Requests.Add("close " + title + ": " + message + " [" + ok + "] [" + cancel + "]"); }
    }
}
