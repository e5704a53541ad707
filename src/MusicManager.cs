/*
 * Plays the game's music through two audio sources: the main source carries the main and battle
 * themes, and the secondary source carries the win and lose clips. The public On* hooks each start
 * a coroutine. That coroutine waits for its turn in a LocalEventManager queue. Where needed it
 * fades the main source out over mainThemeFadeoutTime, then swaps or plays clips and releases its
 * queue number. The mute setting for both sources is shared through soundEnabled.
 */
using UnityEngine;
using System.Collections;

public class MusicManager : MonoBehaviour
{
    public static MusicManager instance { get; private set; }

    /// <summary>
    /// Keeps the first instance. A later one removes only this component, not its GameObject, and
    /// returns false.
    /// </summary>
    private bool CheckInstance()
    {
        if (instance == null || instance == this)
        {
            instance = this;
            return true;
        }

        Destroy(this);
        return false;
    }

    [Tooltip("Listener of all sounds in game")]
    public AudioListener listener;
    [Tooltip("Audio source for playing main theme")]
    [Header("AudioSources")]
    public AudioSource musicSource;
    [Tooltip("Audio source for playing win/lose themes for example")]
    public AudioSource secondarySource;

    [Tooltip("Main Theme Clip")]
    [Header("AudioClips")]
    public AudioClip mainThemeClip;
    [Tooltip("Battle Theme Clip")]
    [SerializeField]
    private AudioClip m_BattleThemeClip;
    [Tooltip("Win Clip")]
    public AudioClip winThemeClip;
    [Tooltip("Lose Clip")]
    public AudioClip loseThemeClip;

    public float mainThemeFadeoutTime = 0.7f;

    private LocalEventManager _eventManager = new LocalEventManager();
    
    private void Awake()
    {
        if(!CheckInstance())
            return;
    }

    /// <summary>
    /// Reads mute only from musicSource, but setting it mutes or unmutes both sources together.
    /// </summary>
    public bool soundEnabled {
        get {
            return !musicSource.mute;
        }
        set {
            musicSource.mute = !value;
            secondarySource.mute = !value;
        }
    }

    public void OnGameLoaded()
    {
        // Applies the saved sound setting before Play, so the main theme does not start audible
        // when sound is off.
        soundEnabled = PlayerManager.instance.state.SoundOn;
        musicSource.clip = mainThemeClip;
        musicSource.Play();
    }

    /// <summary>
    /// Passes playMainThemeFromBegin true and startMainThemeAfter false, so the main theme is
    /// stopped rather than paused and stays silent after the clip. OnBackToMapFromGameEndPanels
    /// starts it again. OnLose does the same.
    /// </summary>
    public void OnWin()
    {
        StartCoroutine(StopMainThemePlayClip(winThemeClip, mainThemeFadeoutTime, true, false));
    }

    public void OnLose()
    {
        StartCoroutine(StopMainThemePlayClip(loseThemeClip, mainThemeFadeoutTime, true, false));
    }

    public void OnStartBattle()
    {
        StartCoroutine(PlayBattleTheme());
    }

    public void OnBackToMapFromGameEndPanels()
    {
        StartCoroutine(PlayMainTheme());
    }

    IEnumerator PlayMainTheme()
    {
        // Polls CanStart once per frame with the number from SubscribeToEventQueue. The number is
        // released at the end of the coroutine.
        int queueNumber = _eventManager.SubscribeToEventQueue();
        while(!_eventManager.CanStart(queueNumber)) {
            yield return null;
        }

        musicSource.clip = mainThemeClip;
        // Resets volume to 1 because an earlier fade may have left the main source at 0.
        musicSource.volume = 1;
        musicSource.Play();

        _eventManager.UnsubscribeFromEventQueue(queueNumber);
    }

    IEnumerator PlayBattleTheme()
    {
        int queueNumber = _eventManager.SubscribeToEventQueue();
        while(!_eventManager.CanStart(queueNumber)) {
            yield return null;
        }

        float fadeOutMainThemeTime = mainThemeFadeoutTime;
        if(musicSource.isPlaying && fadeOutMainThemeTime > 0) {
            // The speed is in volume per second. At volume 1 and 0.7 s it drops by about 1.43 per
            // second, so reaching 0 takes about 0.7 s whatever the frame rate.
            float fadeoutSpeed = musicSource.volume / fadeOutMainThemeTime;
            yield return null;
            while(musicSource.volume > 0) {
                musicSource.volume -= fadeoutSpeed * Time.deltaTime;
                yield return null;
            }
        }
        // Runs even when nothing was playing or the fade time is 0, so the battle theme starts
        // from its beginning at volume 1.
        musicSource.Stop();
        musicSource.clip = m_BattleThemeClip;
        musicSource.volume = 1f;
        musicSource.Play();

        _eventManager.UnsubscribeFromEventQueue(queueNumber);
    }

    IEnumerator StopMainThemePlayClip(AudioClip clip, float fadeOutMainThemeTime, bool playMainThemeFromBegin, bool startMainThemeAfter)
    {
        // A missing clip is logged, and the coroutine ends before taking a queue number, so no
        // number is left held.
        if(clip == null) {
            Debug.LogWarning("Trying to playing empty Clip.");
            yield break;
        }

        int queueNumber = _eventManager.SubscribeToEventQueue();
        while(!_eventManager.CanStart(queueNumber)) {
            yield return null;
        }

        //Stop main theme
        if(musicSource.isPlaying) {

            if(fadeOutMainThemeTime > 0) {
                float fadeoutSpeed = musicSource.volume / fadeOutMainThemeTime;
                yield return null;
                while(musicSource.volume > 0) {
                    musicSource.volume -= fadeoutSpeed * Time.deltaTime;
                    yield return null;
                }
            }

            // Stop rewinds the main theme, while Pause keeps its position.
            if(playMainThemeFromBegin)
                musicSource.Stop();
            else
                musicSource.Pause();
        }
        //Start Clip
        secondarySource.clip = clip;
        secondarySource.Play();
        // Keeps the queue number until the secondary clip has finished playing.
        while(secondarySource.isPlaying) {
            yield return null;
        }

        if(startMainThemeAfter) {
            // Restores the volume, since the fade above may have left the main source at 0.
            musicSource.volume = 1;
            musicSource.Play();
        }

        _eventManager.UnsubscribeFromEventQueue(queueNumber);
    }
}
