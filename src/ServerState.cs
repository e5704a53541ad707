/*
 * Holds the server-related part of the save. XML serialisation keeps the registration flag, player
 * id, pending-update flag and result queue. The in-flight flags, the new-request flag and the
 * level cache are XmlIgnore and start fresh each session.
 */
#pragma warning disable 0618

using System;
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlRoot("ServerState")]
public class ServerState : IServerState
{
    #region main
    public Boolean isRegisteredOnServer
    {
        get;
        set;
    }
    [XmlIgnore]
    public Boolean isOnRegistration
    {
        get;
        set;
    }

    public Int64 playerId
    {
        get;
        set;
    }
    public Boolean playerWaitUpdating
    {
        get;
        set;
    }
    [XmlIgnore]
    public Boolean haveNewPlayerUpdateRequest
    {
        get;
        set;
    }
    [XmlIgnore]
    public Boolean playerIsOnUpdate
    {
        get;
        set;
    }

    /// <summary>
    /// Keyed by level id; ServerManager.IsLevelInfoActual creates missing entries before any
    /// request.
    /// </summary>
    private Dictionary<Int32, ServerLevelInfo> _serverLevelInfo = new Dictionary<Int32,ServerLevelInfo>();
    [XmlIgnore]
    public Dictionary<Int32, ServerLevelInfo> serverLevelInfo
    {
        get
        {
            return _serverLevelInfo;
        }
    }

    private List<ServerMessage> _resultOutcommingMessages = new List<ServerMessage>();
    public List<ServerMessage> resultOutcommingMessages
    {
        get
        {
            return _resultOutcommingMessages;
        }
        set
        {
            _resultOutcommingMessages = value;
        }
    }
    #endregion main
}
