/*
 * Keeps the game in touch with a game server: it registers the player, pushes level results and
 * player updates, and fetches per-level leaderboards. Once the save manager has loaded, the
 * connector component is added and Update drives a small state machine. The machine waits for
 * registration; after that, each frame sends queued results one at a time and sends a pending
 * player update after a pause. Progress flags, the player id, the result queue and the cached
 * level info all live in the ServerState taken from the save, and most successful answers end with
 * SaveManager.Save. Every server call goes through ServerConnector with a retry count and pause,
 * and answers are parsed as JSON, where a non-zero error_code marks a failure.
 */
#pragma warning disable 0618

using SimpleJSON;
using SocialNetwork;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ServerManager : MonoBehaviour, ISaveManagerListener
{
    #region constants
    /// <summary>
    /// Answer field that HasAnswerError reads; any non-zero integer in it counts as a failed
    /// request.
    /// </summary>
    private const String ERROR_CODE = "error_code";
    private const String RESPONSE_NODE = "response";
    private const String PLAYER_ID_NODE = "player_id";
    /// <summary>
    /// Parameter keys of a SendResult message built by SendInformationAboutLevel; the score key is
    /// also read from each player entry of a leaderboard answer.
    /// </summary>
    private const String FIELD_LEVEL_ID = "level";
    private const String FIELD_LEVEL_SCORE = "score";
    private const String FIELD_LEVEL_STAR = "star";
    #endregion constants

    #region singleton
    private static ServerManager _instance;
    public static ServerManager instance
    {
        get
        {
            return _instance;
        }
    }

    /// <summary>
    /// Keeps the first instance. A later one destroys only its own component, not the GameObject,
    /// and returns false so that Awake skips registering it as a save listener. The surviving
    /// instance's object persists across scene loads.
    /// </summary>
    private bool TryToInitSingleton()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(this);
            return false;
        }
        _instance = this;
        DontDestroyOnLoad(this.gameObject);
        return true;
    }
    #endregion singleton

    #region vars
    /// <summary>
    /// Persisted state taken from the save; it is null until OnSaveManagerIsLoaded runs, which is
    /// why Update does nothing while in IsNotInitialised.
    /// </summary>
    private ServerState mState;

    /// <summary>
    /// States of Update's machine: IsNotInitialised until the save loads, IsRegistrationNotChecked
    /// for one frame to read the saved flag, then IsNotRegistered (keeps trying to register) or
    /// IsRegistered (sends results and updates).
    /// </summary>
    private enum ServerManagerGlobalState : byte
    {
        IsNotInitialised,
        IsRegistrationNotChecked,
        IsNotRegistered,
        IsRegistered
    }
    private ServerManagerGlobalState mGlobalState;
    private ServerConnector mServerConnector;

    /// <summary>
    /// Counts down by frame time and starts at 0, so the first registration attempt happens on the
    /// first check and later ones after SERVER_REGISTER_PAUSE.
    /// </summary>
    private float mTimerToNextRegistration;
    /// <summary>
    /// Cooldown between result sends; it is reset only when a message was actually handed to the
    /// connector.
    /// </summary>
    private float mTimerToNextResultMessage;
    /// <summary>
    /// Result message waiting for its callback; while it is non-null no further result is sent.
    /// </summary>
    private ServerMessage mCurrentResultMessage;

    /// <summary>
    /// Cooldown that must run out before another player update may start.
    /// </summary>
    private float mTimerToPlayerUpdate;
    #endregion vars

    public delegate void ServerAnswerDelegate(ServerMessage outcommingMessage);

    #region ISaveManagerListener implementtaion
    /// <summary>
    /// Entry point of the whole flow. It binds to the saved server state, creating one on first run
    /// so later code never sees null, adds the connector and moves the state machine out of
    /// IsNotInitialised. A null save leaves the manager idle.
    /// </summary>
    void ISaveManagerListener.OnSaveManagerIsLoaded(SaveState state)
    {
        if (state == null)
            return;
        if (state.serverState == null)
            state.serverState = new ServerState();
        mState = state.serverState;

        // The connector exists only from this point, so Update must not leave IsNotInitialised any
        // earlier.
        mServerConnector = this.gameObject.AddComponent<ServerConnector>();

        mGlobalState = ServerManagerGlobalState.IsRegistrationNotChecked;
    }

    void ISaveManagerListener.OnCheckParamsAfterPause()
    {
    }
    #endregion ISaveManagerListener implementtaion

    public IServerState state
    {
        get
        {
            return mState;
        }
    }

    #region MonoBehaviour events
    private void Awake()
    {
        // Only the surviving instance listens, so the save load initialises a single manager.
        if (TryToInitSingleton())
            SaveManager.instance.AddSaveManagerListener(this);
    }

    private void Update()
    {
        switch (mGlobalState)
        {
            case ServerManagerGlobalState.IsNotInitialised:
                break;
            case ServerManagerGlobalState.IsRegistrationNotChecked:
                // The saved flag picks the branch on the first frame after loading; for example, a
                // player registered in an earlier session goes straight to IsRegistered without
                // contacting the server.
                mGlobalState = mState.isRegisteredOnServer ? ServerManagerGlobalState.IsRegistered : ServerManagerGlobalState.IsNotRegistered;
                break;
            case ServerManagerGlobalState.IsNotRegistered:
                this.CheckRegistration();
                break;
            case ServerManagerGlobalState.IsRegistered:
                this.CheckImportantOutcommingMessages();
                this.CheckUpdateUser();
                break;
            default:
                break;
        }
    }
    #endregion MonoBehaviour events

    #region update player
    /// <summary>
    /// Runs every frame while unregistered. While a request is in flight the timer is frozen;
    /// otherwise it counts down, and each expiry starts one TryToRegister batch with its own retry
    /// count and pause. isOnRegistration is not saved, so after a restart no request looks pending.
    /// </summary>
    private void CheckRegistration()
    {
        if (mState.isRegisteredOnServer)
        {
            mGlobalState = ServerManagerGlobalState.IsRegistered;
            return;
        }

        if (mState.isOnRegistration)
        {
            return;
        }

        mTimerToNextRegistration -= Time.deltaTime;
        if (mTimerToNextRegistration <= 0.0f)
        {
            // Set before the call, so a callback that runs synchronously and clears the flag is
            // not overwritten afterwards.
            mState.isOnRegistration = true;
            mTimerToNextRegistration = Configuration.SERVER_REGISTER_PAUSE;
            mServerConnector.TryToRegister(Configuration.SERVER_REGISTER_TRY_COUNT, 
                                           Configuration.SERVER_REGISTER_TRY_PAUSE,
                                           this.OnRegistrationEnd);
        }
    }
    /// <summary>
    /// Clears the in-flight flag first, so any failure path lets CheckRegistration retry after the
    /// pause. Success needs a sent message, a parsed answer without an error code and a player id
    /// that parses to non-zero. Only then is the registration saved and result sending enabled.
    /// </summary>
    private void OnRegistrationEnd(ServerMessage message)
    {
        mState.isOnRegistration = false;
        if (message == null || !message.isSendSuccess || message.serverAnswer == null)
            return;

        JSONNode answerNode = JSON.Parse(message.serverAnswer);
        if (this.HasAnswerError(answerNode))
            return;
        Debug.Log("Register Success");
        String playerIdStr = (String)answerNode[RESPONSE_NODE][PLAYER_ID_NODE];

        Int64 playerId;
        // A failed parse leaves playerId at 0, so an unparsable or missing id is rejected by the
        // same check as an explicit zero; for example, "12345" stores 12345, while "abc" gives 0
        // and returns.
        Int64.TryParse(playerIdStr, out playerId);
        if (playerId == 0)
            return;
        Debug.Log(String.Format("playerId = {0}", playerId));
        mState.playerId = playerId;
        mState.isRegisteredOnServer = true;
        mGlobalState = ServerManagerGlobalState.IsRegistered;
        SaveManager.instance.Save();
    }

    /// <summary>
    /// Sends at most one queued result at a time, oldest first; the next starts only after the
    /// callback clears mCurrentResultMessage and the pause after the last send has passed.
    /// </summary>
    private void CheckImportantOutcommingMessages()
    {
        if (mCurrentResultMessage != null)
            return;
        mTimerToNextResultMessage -= Time.deltaTime;
        if (mTimerToNextResultMessage > 0.0f)
            return;

        // Null entries at the head are dropped so they cannot block the queue; the loop ends once
        // the first real message is handed to the connector.
        while (mCurrentResultMessage == null && mState.resultOutcommingMessages.Count > 0)
        {
            if (mState.resultOutcommingMessages[0] == null)
            {
                mState.resultOutcommingMessages.RemoveAt(0);
                continue;
            }

            mCurrentResultMessage = mState.resultOutcommingMessages[0];
            // Removal in the callback uses List.Remove, which compares by reference since
            // ServerMessage does not override Equals, so it succeeds only if the connector passes
            // this same instance back.
            mServerConnector.SendResultMessageToServer(mCurrentResultMessage, 
                                                       this.OnResultOutcommingMessageSended,
                                                       Configuration.SERVER_RESULT_SEND_MESSAGE_TRY_COUNT,
                                                       Configuration.SERVER_RESULT_SEND_MESSAGE_TRY_PAUSE);
            break;
        }

        // If nothing was sent, the timer stays at or below zero, so a result queued later goes out
        // on the next frame without waiting.
        if (mCurrentResultMessage != null)
            mTimerToNextResultMessage = Configuration.SERVER_RESULT_SEND_MESSAGE_MESSAGES_PAUSE;
    }
    /// <summary>
    /// The message stays queued unless the server confirms it without an error code, so failed
    /// results are retried after the pause and survive restarts.
    /// </summary>
    private void OnResultOutcommingMessageSended(ServerMessage message)
    {
        // Cleared before any check, so a failed send lets a later frame retry once the pause set
        // at send time has run out.
        mCurrentResultMessage = null;
        if (message == null || !message.isSendSuccess || String.IsNullOrEmpty(message.serverAnswer))
            return;

        JSONNode answerNode = JSON.Parse(message.serverAnswer);
        if (this.HasAnswerError(answerNode))
            return;

        mState.resultOutcommingMessages.Remove(message);
        SaveManager.instance.Save();
    }

    /// <summary>
    /// Keeps at most one update in flight. The cooldown counts down first, and only a pending
    /// request starts UpdatingUser, after which the cooldown restarts. For example, with
    /// playerWaitUpdating set and the timer at 0, this frame sends, and the next send comes no
    /// sooner than SERVER_UPDATE_USER_PAUSE later.
    /// </summary>
    private void CheckUpdateUser()
    {
        if (!mState.isRegisteredOnServer || mState.playerIsOnUpdate)
            return;

        if (mTimerToPlayerUpdate > 0.0f)
        {
            mTimerToPlayerUpdate -= Time.deltaTime;
            return;
        }

        if (mState.playerWaitUpdating)
        {
            Debug.Log("ServerManager.StartUpdatingUser");
            this.UpdatingUser();
            mTimerToPlayerUpdate = Configuration.SERVER_UPDATE_USER_PAUSE;
        }
    }
    //send info about player
    public void UpdateUser()
    {
        // Only marks the request; CheckUpdateUser sends it later. playerWaitUpdating is saved, so
        // a request made before quitting still goes out next session, while
        // haveNewPlayerUpdateRequest is not saved and only tracks requests made during a send.
        mState.playerWaitUpdating = true;
        mState.haveNewPlayerUpdateRequest = true;
        SaveManager.instance.Save();
    }
    private void UpdatingUser()
    {
        // Cleared at send time, so any UpdateUser call made while this request is in flight sets
        // it again.
        mState.haveNewPlayerUpdateRequest = false;
        mState.playerIsOnUpdate = true;
        mServerConnector.TryToUpdateUser(Configuration.SERVER_UPDATE_USER_MESSAGE_TRY_COUNT,
                                         Configuration.SERVER_UPDATE_USER_MESSAGE_WAIT_TIME,
                                         this.OnUserUpdated);
    }
    private void OnUserUpdated(ServerMessage message)
    {
        Debug.Log("OnUserUpdated");
        // Cleared first, so every outcome, failure included, allows the next attempt.
        mState.playerIsOnUpdate = false;
        if (message == null || !message.isSendSuccess || String.IsNullOrEmpty(message.serverAnswer))
        {
            return;
        }

        JSONNode answerNode = JSON.Parse(message.serverAnswer);
        if (this.HasAnswerError(answerNode))
        {
            Debug.Log("Update User Error: " + message.serverAnswer);
            return;
        }
        Debug.Log("UserUpdate No Errors");
        // Any failure above leaves playerWaitUpdating true, so the update is retried after the
        // cooldown. On success, if no request arrived during the send the flag becomes false and
        // updating stops; if one did arrive, it stays true and another update goes out.
        mState.playerWaitUpdating = mState.haveNewPlayerUpdateRequest;
        Debug.Log(String.Format("Need Update Again? {0}", mState.playerWaitUpdating));
        SaveManager.instance.Save();
    }
    #endregion update player

    #region get users
    /// <summary>
    /// On failure userData is null; on success it is the cached array for the level.
    /// </summary>
    public delegate void GetUserDataDelegate(bool isSuccess, IEnumerable<UserData> userData);
    /// <summary>
    /// Answers from the cache when IsLevelInfoActual allows, after merging in the player's current
    /// local score. Otherwise it requests the level from the server, sending the friend list of the
    /// logged-in network when there is one, and reparses the cache. A null callback makes the call
    /// do nothing, not even a request. The lambda's dictionary lookup relies on IsLevelInfoActual
    /// having created the entry first.
    /// </summary>
    public void GetUsersForLevel(int level, GetUserDataDelegate callback)
    {
        if (callback == null)
        {
            return;
        }
        if (this.IsLevelInfoActual(level))
        {
            ServerLevelInfo levelInfo = mState.serverLevelInfo[level];
            this.CheckLevelDataForLocalChanging(levelInfo);
            callback(true, levelInfo.usersData);
            return;
        }

        SocialNetworkAdapter curAdapter = SocialManager.instance.GetAdapterByType(PlayerManager.instance.state.NetworkLoginedType);
        // Captured now so the cache records whether this request included friends;
        // IsLevelInfoActual refetches data gathered without friends once a network is logged in.
        bool socialNetworkLoggedIn = curAdapter != null && curAdapter.isLoggedIn;
        List<SocialData> socData = socialNetworkLoggedIn ? SocialManager.instance.GetFriendListByType(curAdapter.networkType) : null;
        mServerConnector.GetUsersForLevel(Configuration.SERVER_GET_USERS_TRY_COUNT,
                                          Configuration.SERVER_GET_USERS_TRY_PAUSE,
                                          level,
                                          (message) =>
                                          {
                                              if (message == null || !message.isSendSuccess || String.IsNullOrEmpty(message.serverAnswer))
                                              {
                                                  callback(false, null);
                                                  return;
                                              }

                                              JSONNode answerNode = JSON.Parse(message.serverAnswer);
                                              if (this.HasAnswerError(answerNode))
                                              {
                                                  callback(false, null);
                                                  return;
                                              }
                                              ServerLevelInfo levelInfo = mState.serverLevelInfo[level];
                                              ParseLevelInfo(levelInfo, answerNode);
                                              // Clearing needUpdate and stamping the time let
                                              // later calls use the cache until IsLevelInfoActual
                                              // reports it stale.
                                              levelInfo.needUpdate = false;
                                              levelInfo.isRequestedWithFriends = socialNetworkLoggedIn;
                                              levelInfo.lastUpdateDateTime = DateTime.UtcNow;
                                              callback(true, levelInfo.usersData);
                                          },
                                          socialNetworkLoggedIn ? curAdapter.networkType : SocialNetworkType.Undefined, 
                                          socData);
    }

    /// <summary>
    /// Patches cached leaderboard data with the player's local score, so a just-finished level
    /// shows up without a new request; nothing changes unless the level is complete locally.
    /// Without cached users, the player becomes the sole entry and champion. Otherwise the player's
    /// entry is found or added and its score replaced, then the list is sorted, the first entry is
    /// marked champion and any later entry that is neither the player nor a friend is dropped.
    /// </summary>
    private void CheckLevelDataForLocalChanging(ServerLevelInfo levelInfo)
    {
        if (levelInfo == null)
        {
            return;
        }
        if (!PlayerManager.instance.IsLevelComplete(levelInfo.levelId))
        {
            return;
        }
        if (levelInfo.usersData == null)
        {
            levelInfo.usersData = new UserData[1];
            levelInfo.usersData[0] = SocialManager.instance.GetUserData();
            levelInfo.usersData[0].score = PlayerManager.instance.GetScoreForLevel(levelInfo.levelId);
            levelInfo.usersData[0].isUser = true;
            levelInfo.usersData[0].isChampion = true;
            return;
        }
        
        List<UserData> allUsersData = new List<UserData>(levelInfo.usersData);
        UserData champion = null;
        UserData me = null;
        // Marked as the player because it is added as the player's entry when none is found.
        UserData mySocData = SocialManager.instance.GetUserData();
        mySocData.isUser = true;
        for (int i = 0; i < allUsersData.Count; i++)
        {
            if (levelInfo.usersData[i] == null)
            {
                allUsersData.RemoveAt(i--);
                continue;
            }
            if (levelInfo.usersData[i].isChampion)
            {
                champion = levelInfo.usersData[i];
            }
            if (levelInfo.usersData[i].isUser)
            {
                me = levelInfo.usersData[i];
            }
            if (champion != null && me != null)
            {
                break;
            }
        }
        if (me == null)
        {
            allUsersData.Add(mySocData);
            me = mySocData;
        }
        else
        {
            // An existing entry keeps its server fields but takes the current social data.
            me.socialData = mySocData.socialData;
        }
        me.score = PlayerManager.instance.GetScoreForLevel(levelInfo.levelId);

        // Order comes from UserData's own comparison; the first element after sorting becomes
        // champion.
        allUsersData.Sort();
        for (int i = 0; i < allUsersData.Count; i++)
        {
            if (i == 0)
            {
                allUsersData[i].isChampion = true;
            }
            else if (allUsersData[i].isUser || SocialManager.instance.IsFriend(allUsersData[i].socialData))
            {
                allUsersData[i].isChampion = false;
            }
            else
            {
                allUsersData.RemoveAt(i--);
            }
        }
        // The array is reallocated only when its length changed; otherwise the sorted list is
        // copied over the existing array in place.
        if (allUsersData.Count != levelInfo.usersData.Length)
        {
            levelInfo.usersData = new UserData[allUsersData.Count];
        }
        allUsersData.CopyTo(levelInfo.usersData);
    }
    /// <summary>
    /// Rebuilds the level's user array from the answer's response.players list, where each entry
    /// gives id, nick, score and social ids. The player's own entry, matched by player id, is
    /// replaced with local social data and the local score. If the player is absent but has
    /// completed the level locally, they are appended. After sorting, the first entry is champion
    /// and the following ones get places counting from 1; for example, three entries give champion,
    /// place 1, place 2.
    /// </summary>
    private void ParseLevelInfo(ServerLevelInfo levelInfo, JSONNode answerNode)
    {
        if (levelInfo == null || answerNode == null)
        {
            return;
        }
        JSONNode allPlayersNode = answerNode[RESPONSE_NODE]["players"];

        List<UserData> allUsersData = new List<UserData>();
        int myIndex = -1;
        int playerCount = allPlayersNode.Count;
        SocialNetworkAdapter adapter = SocialManager.instance.GetAdapterByType(PlayerManager.instance.state.NetworkLoginedType);
        // Undefined when no adapter is found; ParseUserSocialData then keeps the last recognised
        // network of each player.
        SocialNetworkType needType = adapter == null ? SocialNetworkType.Undefined : adapter.networkType;

        for (int i = 0; i < playerCount; i++)
        {
            UserData newUserData = new UserData();
            newUserData.playerId = allPlayersNode[i][PLAYER_ID_NODE].AsInt;
            newUserData.SetName((String)allPlayersNode[i]["nick"]);
            newUserData.score = allPlayersNode[i][FIELD_LEVEL_SCORE].AsInt;
            newUserData.socialData = new SocialData();
            this.ParseUserSocialData(newUserData.socialData, allPlayersNode[i]["soc"], needType);
            // Compared with the saved playerId, which stays at its default of 0 until registration
            // stores one.
            newUserData.isUser = (newUserData.playerId == this.state.playerId);

            if (newUserData.isUser)
            {
                myIndex = i;
            }

            allUsersData.Add(newUserData);
        }

        if (myIndex >= 0)
        {
            UserData socData = SocialManager.instance.GetUserData();
            socData.score = PlayerManager.instance.GetScoreForLevel(levelInfo.levelId);
            socData.isChampion = allUsersData[myIndex].isChampion;
            allUsersData[myIndex] = socData;
        }
        else if (PlayerManager.instance.IsLevelComplete(levelInfo.levelId))
        {
            UserData socData = SocialManager.instance.GetUserData();
            socData.score = PlayerManager.instance.GetScoreForLevel(levelInfo.levelId);
            allUsersData.Add(socData);
            if (allUsersData.Count == 1)
            {
                socData.isChampion = true;
            }
        }
        
        allUsersData.Sort();
        if (allUsersData.Count > 0)
        {
            allUsersData[0].isChampion = true;
            int curPlace = 1;
            for (int i = 1; i < allUsersData.Count; i++)
            {
                if (allUsersData[i] == null)
                    continue;
                allUsersData[i].place = curPlace++;
            }
        }

        levelInfo.usersData = allUsersData.ToArray();
    }
    /// <summary>
    /// Picks one social identity from the player's list: unknown network codes are skipped, each
    /// known one overwrites the result, and the loop stops at the first that matches neededType.
    /// For example, with two known entries where the first matches, the first is kept; with
    /// Undefined, the last known one stays. A null node, or a list with no known entry, leaves
    /// networkType Undefined.
    /// </summary>
    private void ParseUserSocialData(SocialData socData, JSONNode playerNode, SocialNetworkType neededType)
    {
        if (socData == null)
        {
            return;
        }
        socData.networkType = SocialNetworkType.Undefined;
        if (playerNode == null)
        {
            return;
        }
        for (int networkIndex = 0; networkIndex < playerNode.Count; networkIndex++)
        {
            String snStr = (String)playerNode[networkIndex]["network"];
            SocialNetworkType newType =
                snStr.Equals("fb") ? SocialNetworkType.Facebook :
                snStr.Equals("vk") ? SocialNetworkType.VK :
                SocialNetworkType.Undefined;
            if (newType == SocialNetworkType.Undefined)
            {
                continue;
            }
            String userNID = (String)playerNode[networkIndex]["soc_id"];
            socData.networkType = newType;
            socData.userNetworkID = userNID;
            if (newType == neededType)
            {
                return;
            }
        }
    }
    #endregion get users

    #region level info
    /// <summary>
    /// Queues the level's id, collected score and stars as a SendResult message and saves, so the
    /// result survives a restart; CheckImportantOutcommingMessages sends it once the player is
    /// registered. A null level queues nothing.
    /// </summary>
    public void SendInformationAboutLevel(Level level)
    {
        if (level == null)
        {
            return;
        }

        ServerMessage newMessage = new ServerMessage();
        newMessage.type = ServerMessage.MessageType.SendResult;
        newMessage.parameters.Add(new SerializableKeyValuePair<String, String>(FIELD_LEVEL_ID, level.Id.ToString()));
        newMessage.parameters.Add(new SerializableKeyValuePair<String, String>(FIELD_LEVEL_SCORE, level.collectedScore.ToString()));
        newMessage.parameters.Add(new SerializableKeyValuePair<String, String>(FIELD_LEVEL_STAR, level.starsCollected.ToString()));

        mState.resultOutcommingMessages.Add(newMessage);
        SaveManager.instance.Save();
    }
    #endregion level info

    /// <summary>
    /// A null node counts as an error, as does any non-zero error_code.
    /// </summary>
    private Boolean HasAnswerError(JSONNode answerNode)
    {
        if (answerNode == null)
        {
            return true;
        }
        return (answerNode[ERROR_CODE].AsInt != 0);
    }

    /// <summary>
    /// Decides whether cached data may be used. A missing entry is created with needUpdate set and
    /// reported stale, which is what lets GetUsersForLevel's callback find an entry. Data fetched
    /// without friends is stale once a network is logged in. Otherwise the result is the negation
    /// of needUpdate after CheckRelevance is given SERVER_TIME_BETWEEN_LEVEL_UPDATE.
    /// </summary>
    private Boolean IsLevelInfoActual(int level)
    {
        ServerLevelInfo info = null;
        mState.serverLevelInfo.TryGetValue(level, out info);
        if (info == null)
        {
            info = new ServerLevelInfo();
            info.levelId = level;
            info.needUpdate = true;
            mState.serverLevelInfo[level] = info;
            return false;
        }

        SocialNetworkAdapter adapter = SocialManager.instance.GetAdapterByType(PlayerManager.instance.state.NetworkLoginedType);
        if (adapter != null && adapter.isLoggedIn && !info.isRequestedWithFriends)
        {
            return false;            
        }

        info.CheckRelevance(Configuration.SERVER_TIME_BETWEEN_LEVEL_UPDATE);
        return !info.needUpdate;
    }
}
