// Stand-in for the native social core (Java class com.drasara.unity.socialcore.SocialManager, an Android plug-in
// with the VK and Facebook SDKs, not here): sign-in answers a local player with no friends and, as the SDKs keep
// their session in the app's storage, the next init answers that player again; a post is recorded and succeeds
// when signed in, is refused when not; an avatar download writes a blank picture to the path asked for. Answers go
// back through UnitySendMessage to the object named at init, as the SDKs' answers would.
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.StandIn;
using SimpleJSON;

namespace Natives
{
    public class SocialManager
    {
        public const string JavaClass = "com.drasara.unity.socialcore.SocialManager";

        readonly Dictionary<string, string> answerTo = new Dictionary<string, string>();

        /// <summary>What was asked: "vk login", "fb friends", "vk post ID TEXT IMAGE", "fb avatar ID".</summary>
        public readonly List<string> Requests = new List<string>();

        void Answer(string network, string method, string text)
        {
            Host.UnitySendMessage(answerTo[network], method, text);
        }

        static string Session(string network)
        {
            return Path.Combine(Application.persistentDataPath, "socialcore-" + network);
        }

        static string User(string network)
        {
            return "{\"user\":{\"first_name\":\"Local\",\"last_name\":\"Player\",\"id\":" + JSONNode.Quote(network + "-local") + "}}";
        }

        // At init the session kept by an earlier sign-in answers its player; with none, nobody is signed in.
        void Init(string network, string objectName)
        {
            answerTo[network] = objectName;
            Answer(network, "OnInitialised", File.Exists(Session(network)) ? User(network) : "{}");
        }

        void Login(string network)
        {
            Requests.Add(network + " login");
            File.WriteAllText(Session(network), network + "-local");
            Answer(network, "OnLogin", User(network));
        }

        void GetFriends(string network)
        {
            Requests.Add(network + " friends");
            Answer(network, "OnGetFriends", "{\"friends\":[]}");
        }

        // With no session the post is refused with the "not logged in" error code (6) the adapters read.
        void PostImage(string network, string postId, string text, string image)
        {
            bool signedIn = File.Exists(Session(network));
            Requests.Add(network + " post " + postId + " " + text + " " + image + (signedIn ? "" : " refused"));
            Answer(network, "OnPostImage", "{\"postId\":" + JSONNode.Quote(postId) + (signedIn ? "" : ",\"error\":\"Code=6 not logged in\"") + "}");
        }

        void DownloadUserAvatar(string network, string userId, string savePath)
        {
            Requests.Add(network + " avatar " + userId);
            Directory.CreateDirectory(Path.GetDirectoryName(savePath));
            File.WriteAllBytes(savePath, new Texture2D(100, 100).EncodeToPNG());
            Answer(network, "OnDownloadUserAvatar", "{\"userId\":" + JSONNode.Quote(userId) + "}");
        }

        public void vkUnityInit(string objectName) { Init("vk", objectName); }
        public void vkUnityLogin() { Login("vk"); }
        public void vkUnityPostImage(string postId, string text, string image) { PostImage("vk", postId, text, image); }
        public void vkUnityDownloadUserAvatar(string userId, string savePath) { DownloadUserAvatar("vk", userId, savePath); }
        public void vkUnityGetFriends() { GetFriends("vk"); }

        public void fbUnityInit(string objectName) { Init("fb", objectName); }
        public void fbUnityLogin() { Login("fb"); }
        public void fbUnityPostImage(string postId, string text, string image) { PostImage("fb", postId, text, image); }
        public void fbUnityDownloadUserAvatar(string userId, string savePath) { DownloadUserAvatar("fb", userId, savePath); }
        public void fbUnityGetFriends() { GetFriends("fb"); }
    }
}
