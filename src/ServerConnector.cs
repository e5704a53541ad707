#pragma warning disable 0618

using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using com.drasara.notification;
using UnityEngine;

/// <summary>
/// HTTP client of the game server: every request is a form POST to SERVER_URL + a path, retried
/// after a pause until it gets through or the tries run out. The answer text is handed back in the
/// message (isSendSuccess, serverAnswer); ServerManager reads the JSON.
/// </summary>
public class ServerConnector : MonoBehaviour
{
    /// <summary>
    /// Address of the game server; the start points it at the server it runs.
    /// </summary>
    public static String SERVER_URL = "http://127.0.0.1:8080/";

    private const String FIELD_PLAYER_ID = "player_id";
    private const String FIELD_NICK = "nick";
    private const String FIELD_TOKEN = "token";
    private const String FIELD_NETWORK = "network";
    private const String FIELD_SOC_ID = "soc_id";
    private const String FIELD_LEVEL = "level";
    private const String FIELD_FRIENDS = "friends";

    public void TryToRegister(int tryCount, float delay, ServerManager.ServerAnswerDelegate callback)
    {
        ServerMessage message = new ServerMessage();
        message.type = ServerMessage.MessageType.Register;
        AddParameter(message, FIELD_NICK, PlayerManager.instance.state.Name);
        StartCoroutine(Sending(message, callback, tryCount, delay));
    }

    /// <summary>
    /// Sends the nick, the push token and the social account of the player.
    /// </summary>
    public void TryToUpdateUser(int tryCount, float delay, ServerManager.ServerAnswerDelegate callback)
    {
        IPlayerState player = PlayerManager.instance.state;
        ServerMessage message = new ServerMessage();
        message.type = ServerMessage.MessageType.Update;
        AddParameter(message, FIELD_NICK, player.Name);
        AddParameter(message, FIELD_TOKEN, NotificationManager.instance == null || NotificationManager.instance.state == null
                                           ? null : NotificationManager.instance.state.remoteToken);
        AddParameter(message, FIELD_NETWORK, NetworkName(player.NetworkLoginedType));
        AddParameter(message, FIELD_SOC_ID, player.NetworkLoginId);
        StartCoroutine(Sending(message, callback, tryCount, delay));
    }

    /// <summary>
    /// The queued message itself is sent and handed back, so ServerManager can remove it from the
    /// queue.
    /// </summary>
    public void SendResultMessageToServer(ServerMessage m, ServerManager.ServerAnswerDelegate callback, int tryCount, float delay)
    {
        StartCoroutine(Sending(m, callback, tryCount, delay));
    }

    /// <summary>
    /// Friends are sent as a comma-separated list of their network ids.
    /// </summary>
    public void GetUsersForLevel(int tryCount, float delay, int levelId, ServerManager.ServerAnswerDelegate callback,
                                 SocialNetworkType type, List<SocialData> friends)
    {
        ServerMessage message = new ServerMessage();
        message.type = ServerMessage.MessageType.GetUser;
        AddParameter(message, FIELD_LEVEL, levelId.ToString());
        AddParameter(message, FIELD_NETWORK, NetworkName(type));

        StringBuilder friendIds = new StringBuilder();
        if (friends != null)
        {
            foreach (SocialData friend in friends)
            {
                if (friend == null || String.IsNullOrEmpty(friend.userNetworkID))
                    continue;
                if (friendIds.Length > 0)
                    friendIds.Append(',');
                friendIds.Append(friend.userNetworkID);
            }
        }
        AddParameter(message, FIELD_FRIENDS, friendIds.ToString());
        StartCoroutine(Sending(message, callback, tryCount, delay));
    }

    private static void AddParameter(ServerMessage message, String key, String value)
    {
        message.parameters.Add(new SerializableKeyValuePair<String, String>(key, value ?? String.Empty));
    }

    private static String NetworkName(SocialNetworkType type)
    {
        switch (type)
        {
            case SocialNetworkType.Facebook:
                return "fb";
            case SocialNetworkType.VK:
                return "vk";
        }
        return String.Empty;
    }

    private static String PathOf(ServerMessage.MessageType type)
    {
        switch (type)
        {
            case ServerMessage.MessageType.Register:
                return "register";
            case ServerMessage.MessageType.Update:
                return "update";
            case ServerMessage.MessageType.GetUser:
                return "users";
            case ServerMessage.MessageType.SendResult:
                return "result";
        }
        return "champion";
    }

    /// <summary>
    /// At least one try is made; a registered player's id is added to every request.
    /// </summary>
    private IEnumerator Sending(ServerMessage message, ServerManager.ServerAnswerDelegate callback, int tryCount, float delay)
    {
        message.isSendSuccess = false;
        message.serverAnswer = null;
        String url = SERVER_URL + PathOf(message.type);

        for (int i = 0; ; i++)
        {
            WWWForm form = new WWWForm();
            if (ServerManager.instance != null && ServerManager.instance.state != null && ServerManager.instance.state.isRegisteredOnServer)
                form.AddField(FIELD_PLAYER_ID, ServerManager.instance.state.playerId.ToString());
            foreach (SerializableKeyValuePair<String, String> parameter in message.parameters)
            {
                if (parameter != null)
                    form.AddField(parameter.Key, parameter.Value ?? String.Empty);
            }

            WWW www = new WWW(url, form);
            yield return www;
            if (String.IsNullOrEmpty(www.error))
            {
                message.isSendSuccess = true;
                message.serverAnswer = www.text;
                www.Dispose();
                break;
            }
            Debug.Log(String.Format("Server request {0} failed: {1}", url, www.error));
            www.Dispose();

            if (i + 1 >= tryCount)
                break;
            yield return new WaitForSeconds(delay);
        }

        if (callback != null)
            callback(message);
    }
}
