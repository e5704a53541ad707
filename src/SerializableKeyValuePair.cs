/// <summary>
/// Key/value pair that XmlSerializer can store (KeyValuePair has no setters, so it is not saved).
/// </summary>
public class SerializableKeyValuePair<K, V>
{
    public K Key { get; set; }
    public V Value { get; set; }

    public SerializableKeyValuePair()
    {
    }

    public SerializableKeyValuePair(K key, V value)
    {
        Key = key;
        Value = value;
    }
}
