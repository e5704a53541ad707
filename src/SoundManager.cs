/*
 * Plays the game's sound effects in response to game and global events, and applies one on/off
 * setting to the audio sources it owns. OnGameLoaded applies the saved sound setting, plays a
 * start clip and subscribes to global events. OnLevelStarted and OnMiniGameStarted then subscribe
 * to the current level's or mini-game's state events, and mOnMiniGame records which one is
 * running. Most game callbacks are empty; the rest forward to dedicated controllers or audio
 * sources.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour, IGameStateListener, IGlobalEventListener
{
    public static SoundManager instance
    {
        get;
        private set;
    }
    /// <summary>
    /// The first instance wins; a duplicate destroys only its own component and returns false.
    /// </summary>
    private bool CheckInstance()
    {
        if (instance == null || instance == this)
        {
            instance = this;
            return true;
        }
        GameObject.Destroy(this);
        return false;
    }
    [Header("Controllers")]
    public RandomPlaySoundController startGameSoundController;
    public GamePointsAudioController gamePointsController;
    public RandomPlaySoundController notEnoghGoldSoundController;
    public RandomPlaySoundController notEnoughLivesSoundController;
    public RandomPlaySoundController buyStepSoundController;
    public RandomPlaySoundController winSoundController;
    public RandomPlaySoundController loseSoundController;
    public PaywallAudioController paywallAudioController;
    public CombinationAudioController combinationAudioController;
    public TimerAudioController timerAudioController;
    [Header("AudioSources")]
    public AudioSource keyTakenAudioSource;
    public AudioSource miniGameWinSource;
    [Header("AudioListeners")]
    [SerializeField]
    private AudioListener audioListener;
    private bool mOnMiniGame;
    private bool mSoundEnabled;    
    /// <summary>
    /// Mutes every controller source listed here and sets NGUI's volume to 1 or 0. Sources not
    /// listed, such as keyTakenAudioSource, get their mute state from Play and PlayOneShot at play
    /// time instead. Every referenced controller must be assigned, or the setter throws.
    /// </summary>
    public bool soundEnabled
    {
        get
        {
            return mSoundEnabled;
        }
        set
        {
            mSoundEnabled = value;

            startGameSoundController.aSource.mute = !value;
            gamePointsController.aSource.mute = !value;
            notEnoghGoldSoundController.aSource.mute = !value;
            notEnoughLivesSoundController.aSource.mute = !value;
            buyStepSoundController.aSource.mute = !value;
            winSoundController.aSource.mute = !value;
            loseSoundController.aSource.mute = !value;
            paywallAudioController.aSource.mute = !value;
            combinationAudioController.threeGemSource.mute = !value;
            combinationAudioController.fourGemSource.mute = !value;
            combinationAudioController.fiveGemSource.mute = !value;
            timerAudioController.aSource.mute = !value;
            NGUITools.soundVolume = value ? 1 : 0;
        }
    }
    /// <summary>
    /// Minimum stars for OnGameWin to play a win clip; for example, 2 stars plays nothing and 3
    /// plays one.
    /// </summary>
    private const int STARS_COMPLIMENT_VALUE = 3;
    #region Мобильные события (MonoBehaviour)
    private void Awake()
    {
        if (!CheckInstance())
        {
            return;
        }
    }
    #endregion

    /// <summary>
    /// Загрузилась
    /// </summary>
    public void OnGameLoaded()
    {
        // Applied before the first clip so the start sound respects the saved setting.
        soundEnabled = PlayerManager.instance.state.SoundOn;
        startGameSoundController.PlayRandomClip();
        Manager.instance.AddGlobalEventListener(this);
    }
    public void OnLevelStarted()
    {
        if (Manager.instance.GameManager == null)
        {
            return;
        }
        // Reset here so that a win in a normal level does not play the mini-game win sound.
        mOnMiniGame = false;
        Manager.instance.GameManager.AddStateListener(this);
    }
    public void OnMiniGameStarted()
    {
        if(Manager.instance.miniGameManager == null)
        {
            return;
        }
        mOnMiniGame = true;
        Manager.instance.miniGameManager.gameStateSender.AddStateListener(this);
    }
    //Выйгрыш/проигрыш: 
    public void OnGameWin(int starsCount) //Выйгрыш
    {
        if (starsCount >= STARS_COMPLIMENT_VALUE)
        {
            winSoundController.PlayRandomClip();
        }
    }
    public void OnGameLose()
    {
        loseSoundController.PlayRandomClip();
    }
    public void OnPaywallCompleted()
    {
        paywallAudioController.Play();
    }
    public void OnKeyIsTaken()
    {
        Play(keyTakenAudioSource);
    }
    /// <summary>
    /// Sets mute from the current setting just before playing, so any source follows the setting,
    /// including ones the soundEnabled setter does not mute.
    /// </summary>
    public void Play(AudioSource source)
    {
        if (source == null)
        {
            return;
        }
        source.mute = !soundEnabled;
        source.Play();
    }
    public void PlayOneShot(AudioSource source, AudioClip clip)
    {
        if (source == null || clip == null)
        {
            return;
        }
        source.mute = !soundEnabled;
        source.PlayOneShot(clip);
    }
    //Нехватки (покупка шагов): 
    //  пак монет
    public void OnNotEnoughMoney()
    {
        notEnoghGoldSoundController.PlayRandomClip();
    }
    //  пак жизней
    public void OnNotEnoughLives()
    {
        notEnoughLivesSoundController.PlayRandomClip();
    }
    //Игровые
    public void OnUpdateTime(float time)
    {
    }
    public void OnUpdateSteps(int steps)
    {
    }
    public void OnUpdateScore(int score)
    {
    }
    public void OnCanBuySteps(bool canBuy)
    {
    }
    public void OnPointsCollected(int collectedScore)
    {
        gamePointsController.OnPointsCollected(collectedScore);
    }
    
    public void OnUpdateThingCount(int collected, int needed)
    {
    }
    public void OnUpdateCondition(float needed, float count, LevelCondition.ConditionType type)
    {
    }
    /// <summary>
    /// Plays only for a mini-game win, and clears the flag so a repeated win event plays the sound
    /// once; level wins are voiced through OnGameWin.
    /// </summary>
    public void OnWin()
    {
        if (mOnMiniGame)
        {
            mOnMiniGame = false;
            Play(miniGameWinSource);
        }
    }
    /// <summary>
    /// Plays only when the losing player can still buy steps.
    /// </summary>
    public void OnLose(bool canBuySteps, bool canBuyStepsByAds)
    {
        if (canBuySteps)
        {
            buyStepSoundController.PlayRandomClip();
        }
    }
    public void OnSpellSelected(int spellID)
    {
    }
    public void OnSpellUnselected()
    {
    }
    public void OnLevelLoaded()
    {
    }
    public void OnUniteGems(int unitedCount)
    {
        combinationAudioController.OnUnitedGems(unitedCount);
    }
    /// <summary>
    /// The timer sound runs while little time is left, and is switched off both when time goes back
    /// up and when the timer stops.
    /// </summary>
    public void OnLittleTimeLeft()
    {
        timerAudioController.SetTimerEnabled(true);
    }
    public void OnBigTimeLeft()
    {
        timerAudioController.SetTimerEnabled(false);
    }
    public void OnTimerStop()
    {
        timerAudioController.SetTimerEnabled(false);
    }
    public void OnSpecialGemExplode()
    {
    }
    public void OnNeedShowMiniGameConditions()
    {
    }
    public void OnPLayerCompleteLevel()
    {
    }
}
