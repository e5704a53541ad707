using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;


	public interface ISaveState {
		DateTime lastSaveTime { get;}
	}

	/// <summary>
	/// Notified when saved state is loaded and when parameters need rechecking after a pause.
	/// </summary>
	public interface ISaveManagerListener 
	{
		void OnSaveManagerIsLoaded(SaveState state);
		void OnCheckParamsAfterPause();
	}

/// <summary>
/// Keeps the game save as XML in a file under the persistent data path. It must wake before the
/// managers that subscribe to it in their Awake (PlayerManager through Manager, ServerManager,
/// NotificationManager).
/// </summary>
public class SaveManager : MonoBehaviour
{
    private const string SAVE_FILE_NAME = "save.xml";

    private static SaveManager _instance;
    public static SaveManager instance
    {
        get
        {
            return _instance;
        }
    }

    private static readonly XmlSerializer mSerializer = new XmlSerializer(typeof(SaveState));

    private LinkedList<ISaveManagerListener> mListeners = new LinkedList<ISaveManagerListener>();

    public SaveState state { get; private set; }

    public static string SavePath
    {
        get
        {
            return Path.Combine(Application.persistentDataPath, SAVE_FILE_NAME);
        }
    }

    private void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(this);
            return;
        }
        _instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void AddSaveManagerListener(ISaveManagerListener listener)
    {
        if (listener == null || mListeners.Contains(listener))
            return;
        mListeners.AddLast(listener);
    }

    /// <summary>
    /// Loads the save (a new empty one when there is no file or it cannot be read) and hands it to
    /// every listener before returning.
    /// </summary>
    public void Initialise()
    {
        state = null;
        if (File.Exists(SavePath))
        {
            try
            {
                using (StreamReader reader = new StreamReader(SavePath))
                {
                    state = mSerializer.Deserialize(reader) as SaveState;
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Save is not loaded: " + e.Message);
            }
        }
        if (state == null)
            state = new SaveState();

        foreach (ISaveManagerListener listener in mListeners)
        {
            listener.OnSaveManagerIsLoaded(state);
        }
    }

    /// <summary>
    /// Stamps the save time and writes the whole save; does nothing before Initialise.
    /// </summary>
    public void Save()
    {
        if (state == null)
            return;

        state.lastSaveTime = DateTime.Now;
        Directory.CreateDirectory(Application.persistentDataPath);
        using (StreamWriter writer = new StreamWriter(SavePath))
        {
            mSerializer.Serialize(writer, state);
        }
    }

    public void CheckParametersAfterPause()
    {
        foreach (ISaveManagerListener listener in mListeners)
        {
            listener.OnCheckParamsAfterPause();
        }
    }
}
