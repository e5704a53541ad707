using UnityEngine;

/// <summary>
/// Scene-wide holder of the personage backgrounds used by the pregame panel, the level and the
/// loader. keys[i] is the island number that backgrounds[i] belongs to.
/// </summary>
public class PersonageBackgroundSelector : MonoBehaviour
{
    public static PersonageBackgroundSelector Instance { get; private set; }

    public Texture[] backgrounds;
    public int[] keys;

    public int Count
    {
        get
        {
            return backgrounds == null ? 0 : backgrounds.Length;
        }
    }

    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(this);
            return;
        }
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    /// <summary>
    /// An island without its own background gets one by its number, going round the list.
    /// </summary>
    public Texture GetBackgroundByKey(int key)
    {
        if (Count == 0)
            return null;

        if (keys != null)
        {
            for (int i = 0; i < keys.Length && i < backgrounds.Length; i++)
            {
                if (keys[i] == key)
                    return backgrounds[i];
            }
        }

        int index = key % backgrounds.Length;
        return backgrounds[index < 0 ? -index : index];
    }

    public Texture GetBackgroundByIndex(int index)
    {
        if (index < 0 || index >= Count)
            return null;

        return backgrounds[index];
    }
}
