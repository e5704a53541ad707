using System;
using System.Xml.Serialization;

/// <summary>
/// Root of the save file. Each part is created by its manager when it is missing.
/// </summary>
[XmlRoot("SaveState")]
public class SaveState : ISaveState
{
    /// <summary>
    /// Local time of the last save; lives restored while the game was closed are counted from it.
    /// </summary>
    public DateTime lastSaveTime { get; set; }

    public PlayerState playerState { get; set; }
    public ServerState serverState { get; set; }
    public NotificationState notificationState { get; set; }
}
