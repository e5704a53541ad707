/*
 * Describes one request to the server. Its type and string key-value parameters are serialised
 * with the save, while the success flag and raw answer are filled per send and are not saved.
 */
#pragma warning disable 0618

using System;
using System.Collections.Generic;
using System.Xml.Serialization;

public class ServerMessage
{
    public enum MessageType : byte
    {
        Register,
        Update,
        GetUser,
        SendResult,
        GetChampion
    }
    public MessageType type;
    [XmlIgnore]
    public Boolean isSendSuccess;
    [XmlIgnore]
    public String serverAnswer;
    public List<SerializableKeyValuePair<String, String>> parameters = new List<SerializableKeyValuePair<String, String>>();
}
