/*
 * Serializable push notification settings: an enabled flag and the remote token.
 */
using System.Xml.Serialization;

[XmlRoot("NotificationState")]
public class NotificationState : INotificationState
{
    public bool isNotificationEnabled { get; set; }
    public string remoteToken { get; set; }
}
