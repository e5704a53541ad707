using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using SimpleJSON;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using SocialNetwork;
using com.drasara.sqba;
using Com.Drasara.DwarfRush.Model.VkPlatform;
using Com.Drasara.Match3.GooglePlayGames;


/// <summary>
/// Этот файл отвечает за управление основным игровым циклом, который образуется между Камнем, Картой, Игроком, Игрой и ГУИ
/// </summary>
public class Manager : MonoBehaviour ,ISQBAPurshareListener
{
    #region CONSTANTS
    private const string UNITY_ADS_ID = "YOUR_UNITY_ADS_GAME_ID";
    #endregion

    #region DEBUG SETTINGS
    /// <summary>
    /// One generator is shared by the whole game. System.Random is not thread-safe, so use it from
    /// the main thread only.
    /// </summary>
    public static System.Random RAND
    {
        get
        {
            return _RAND;
        }
    }
    private static System.Random _RAND = new System.Random();
    #endregion
    #region Singleton
    public static Manager instance
    {
        get;
        private set;
    }

    /// <summary>
    /// Потокобезопасная версия проверки instance упрощающая доступ к нему из других модулей
    /// </summary>
    private bool CheckInstance()
    {
        // The first Manager to run keeps the slot. Destroy(this) removes only this component, not
        // its GameObject.
        if (instance == null || instance == this)
        {
            instance = this;
            return true;
        }
        Destroy(this);
        return false;
    }
    #endregion Singleton

    #region FIELDS

    private bool m_GameStarted;

    /// <summary>
    /// Показатель того, что игра прошла процедуру полного запуска
    /// </summary>
    public bool GameStarted
    {
        get
        {
            return m_GameStarted;
        }
        private set
        {
            // Equal values are ignored, so listeners hear only real changes.
            if (m_GameStarted == value)
                return;
            m_GameStarted = value;
            if (GameStartedValueChanged != null)
                GameStartedValueChanged(value);
        }
    }

    /// <summary>
    /// Текстовая ассета с исходной информацией о конфигурации игры
    /// </summary>
    public TextAsset ConfigurationAsset;

    /// <summary>
    /// Текстовая ассета с исходной информацией о уровнях
    /// </summary>
    public TextAsset LevelAsset;

    /// <summary>
    /// Показатель того что игровые параметры прочитаны
    /// </summary>
    private bool mConfigIsReaded = false;

    /// <summary>
    /// Показатель того что информация по уровням прочитана
    /// </summary>
    private bool mLevelIsReaded = false;

    /// <summary>
    /// Модуль карты. Отвечает за стартовый экран и экран Островов. Так же за реализация ухода в гугл плей и параметры сетевого взаимодействия в целом.
    /// </summary>
    public MapManager mapManager;

    /// <summary>
    /// Основная камера. Управляет стекшн-сценами GUI.
    /// </summary>
    public Camera mainCamera;

    /// <summary>
    /// Камера Карты. Отрисовывает объекты, связанные со вселенной. А так же управляет этим.
    /// </summary>
    public Camera mapCamera;

    /// <summary>
    /// Камера для FX сцен.
    /// </summary>
    public Camera fxCamera;
    #endregion

    /// <summary>
    /// Тип текущей отображаемой 3D сцены
    /// </summary>
    public enum SceneTypeEnum : byte
    {
        ///<summary>
        /// MainMenu Scene. MapManager do it
        ///</summary>
        Map,

        ///<summary>
        /// Battle Scene
        ///</summary>
        Game,

        ///<summary>
        /// MatchThree minigame scene
        ///</summary>
        Match3MiniGame,

        ///<summary>
        /// MemoryGame minigame Scene
        ///</summary>
        MemoryMiniGame
    }

    /// <summary>
    /// Reads as Map, the first member of the enum, until the first assignment.
    /// </summary>
    private SceneTypeEnum _sceneType;

    #region Статистика
    /// <summary>
    /// Null until TryToStartGame runs.
    /// </summary>
    private StatCollector mStatCollector;


    //Это необходимо для правильной обработки исхода игры
    private int mLastPlayedLevel;
    #endregion

    public event Action<bool> GameStartedValueChanged;
    public event Action<CoinPack> OnCoinPackBuyed;

    private LinkedList<IGlobalEventListener> mGlobalEventListeners = new LinkedList<IGlobalEventListener>();

    #region SQBA
    void ISQBAPurshareListener.OnPurshareCallback(SQBAResult res)
    {
        // Answers without an in-app id, and answers that are not purchases, are dropped and leave
        // any pending callback registered.
        if (res == null || string.IsNullOrEmpty(res.text) || res.purshareType == SQBAResult.PurshareEnum.NotAPurshare)
            return;
        BuyDelegate callback = null;
        // The pending callback is removed before the result is handled, so each registered
        // callback fires at most once.
        if(mInAppIdToWaitingCallbacks.ContainsKey(res.text))
        {
            callback = mInAppIdToWaitingCallbacks[res.text];
            mInAppIdToWaitingCallbacks.Remove(res.text);

        }
        // The loader stays visible while any other purchase is still waiting. With two packs
        // pending, it hides only after the second answer.
        if (mInAppIdToWaitingCallbacks.Count == 0)
        {
            GUIManager.instance.SetEnabledPurshareLoader(false);
        }
        switch (res.purshareType)
        {
            case SQBAResult.PurshareEnum.PurshareSuccess:
                // Only the first pack whose in-app id matches is credited, and then the method
                // returns. A success for an id with no matching pack is reported as false.
                foreach (CoinPack pack in Configuration.COIN_PACKS)
                    if (pack.inAppId.Equals(res.text))
                    {
                        PlayerManager.instance.OnCoinPackIsBought(pack);
                        if (OnCoinPackBuyed!=null)
                            OnCoinPackBuyed(pack);
                        if (callback != null)
                            callback(true);
                        return;
                    }
                if (callback != null)
                    callback(false);
                break;
            case SQBAResult.PurshareEnum.PurshareError:
            case SQBAResult.PurshareEnum.PurshareCanceled:
                if (callback != null)
                    callback(false);
                break;

        }
    }
    void ISQBAPurshareListener.OnGetPricesCallback(SQBAResult res)
    {
        // On an error the flag stays false, so the next NeedCheckPrices call asks again.
        if (!string.IsNullOrEmpty(res.error))
            return;
        JSONNode node = JSON.Parse(res.text)["prices"];
        string price;
        foreach (CoinPack pack in Configuration.COIN_PACKS)
        {
            // Null packs and packs without an in-app id keep their current cost.
            if (pack == null || string.IsNullOrEmpty(pack.inAppId))
                continue;
            price = node[pack.inAppId];
            pack.cost = price;
        }
        // After the first successful answer, NeedCheckPrices sends no more requests for the rest
        // of the session.
        mPricesIsComing = true;
        // The GUI is told only after every pack cost has been updated.
        GUIManager.instance.OnInAppPricesComming();
    }
    void ISQBAPurshareListener.OnPriseCodeGiving(string msg)
    {

    }
    void ISQBAPurshareListener.OnPriseCodeError(string msg)
    {

    }


    #endregion SQBA


    #region Управление сценами
    /// <summary>
    /// Замена 3д сцены. Помимо смены сцены, вызывает функции смены 3д-сцены во всех частных системах
    /// </summary>
    /// <param name="sceneType">Извне - просто смена сцены</param>
    private void ChangeScene(SceneTypeEnum sceneType)
    {
        // Each branch switches the GUI first and then unloads unused assets, so the assets of the
        // scene just left are no longer referenced when Unity frees them.
        switch (sceneType)
        {
            case SceneTypeEnum.Map:
                if (GameManager != null)
                {
                    GameManager.Disconnect();
                    GameManager = null;
                }

                // A new MapManager component is added on every return to the map, and the Game
                // branch destroys it again.
                mapManager = gameObject.AddComponent<MapManager>();
                GUIManager.instance.ChangeScene(sceneType);
                Resources.UnloadUnusedAssets();
                break;
            case SceneTypeEnum.Game:
                if (mapManager != null)
                {
                    mapManager.Destroy();
                }
                GUIManager.instance.ChangeScene(sceneType);
                Resources.UnloadUnusedAssets();
                break;
            case SceneTypeEnum.Match3MiniGame:
                GUIManager.instance.ChangeScene(sceneType);
                Resources.UnloadUnusedAssets();
                break;
            case SceneTypeEnum.MemoryMiniGame:
                GUIManager.instance.ChangeScene(sceneType);
                Resources.UnloadUnusedAssets();
                break;
            default:
                break;
        }
    }


    /// <summary>
    /// При изменении 3D сцены, сюда необходимо помещать действия, которые необходимо выполнить в связи с этим событием
    /// </summary>
    private void OnChangeScene()
    {
        // This runs from the SceneType setter, before the matching ChangeScene call. For the map,
        // GameManager is already null by the time ChangeScene checks it.
        switch (SceneType)
        {
            case SceneTypeEnum.Map:

                if (GameManager != null)
                {
                    GameManager.Disconnect();
                    GameManager = null;
                }


                break;
            case SceneTypeEnum.Game:

                break;
            default:
                break;
        }
    }

    public SceneTypeEnum SceneType
    {
        get
        {
            return _sceneType;
        }
        private set
        {
            // Unlike GameStarted, every assignment runs OnChangeScene, even when the value is
            // unchanged.
            _sceneType = value;
            OnChangeScene();
        }
    }

    #endregion

    #region Геймплей

    public GameManager GameManager
    {
        get;
        private set;
    }

    public IMiniGame miniGameManager
    {
        get;
        private set;
    }


    #endregion

    /// <summary>
    /// Wrap for GPU service object
    /// </summary>
    public IGooglePlayGameServiceManager GooglePlayServiceManager
    {
        get { return m_GooglePlayServiceManager; }
    }

    /// <summary>
    /// Google play service mananger
    /// </summary>
    [SerializeField]
    private GooglePlayGameServiceManager m_GooglePlayServiceManager;
	
	void Awake ()
    {
        // A second Manager returns here, before DontDestroyOnLoad and the VK subscription, so only
        // the kept instance persists and listens.
        if (!CheckInstance())
            return;
        //This is NEEDED for right work of saving. If i had more time, i could do it in the KingAccount
        Application.targetFrameRate = 60;
        // Unity ignores targetFrameRate while vSync is on, so vSync is turned off for the limit of
        // 60 to apply.
        QualitySettings.vSyncCount = 0;

        DontDestroyOnLoad(this);

        if(Advertisement.isSupported)
        {
            // The second argument turns test mode off.
            Advertisement.Initialize(UNITY_ADS_ID,false);
            Debug.Log("Advertisement INTI CALLED");
        }
        else
        {
            Debug.Log("Advertisement IS NOT SUPPORTED");
        }
        //Чтение параметров игрока
        PlayerManager.Instantiate();

        //Подготавливаем платформу
        VkPlatformManager.Initialise();
        VkPlatformManager.Instance.OnPlatformAnswerCome += OnVkPlatformAnswerCome;
    }

    void OnVkPlatformAnswerCome(VKPlatformAnswer answer)
    {
        if(answer != null)
        {
            // Only positive amounts are credited. Zero or a negative amount leaves money and GUI
            // untouched.
            long addMoney = (long)answer.moneyRecieved;
            if (addMoney > 0)
            {
                PlayerManager.instance.AddMoney(addMoney);
                GUIManager.instance.OnAddMoneyFromVK(addMoney);

            }

        }
    }

    private bool mPricesIsComing = false;

    void Start()
    {
        // Both paths are requested only after SQBA is initialised, and their answers can arrive in
        // either order.
        SQBA.Init(() =>
        {
            SQBA.GetDefaultsPath(OnDefaultPathIsGetted);
            SQBA.GetLevelsPath(OnLevelsPathIsGetted);
        });
    }


    private string mDefaultsPath;
    private string mLevelsPath;

    /// <summary>
    /// Holds at most one waiting callback per in-app id. An entry is removed when SQBA answers for
    /// that id.
    /// </summary>
    Dictionary<string, BuyDelegate> mInAppIdToWaitingCallbacks = new Dictionary<string, BuyDelegate>();
    /// <summary>
    /// Call every time when SQBA server return us path of defaults.prop file
    /// </summary>
    /// <param name="result"></param>
    private void OnDefaultPathIsGetted(SQBAResult result)
    {
        if (result == null || !String.IsNullOrEmpty(result.error) || String.IsNullOrEmpty(result.text))
        {
            Debug.Log("Defaults is not getted");
            return;
        }
        mDefaultsPath = result.text;
        // Reading starts from whichever answer comes second, once both paths are known. A failed
        // answer leaves its path empty, and then the game never starts.
        if(!string.IsNullOrEmpty(mLevelsPath))
            StartCoroutine(ReadingAllParams());
    }

    /// <summary>
    /// Call every time when SQBA server return us path of levels.prop file
    /// </summary>
    /// <param name="result"></param>
    private void OnLevelsPathIsGetted(SQBAResult result)
    {
        if (result == null || !String.IsNullOrEmpty(result.error) || String.IsNullOrEmpty(result.text))
        {
            Debug.Log("Defaults is not getted");
            return;
        }
        mLevelsPath = result.text;
        if(!string.IsNullOrEmpty(mDefaultsPath))
            StartCoroutine(ReadingAllParams());
    }

    /// <summary>
    /// Both files must have been read. The order below matters: GameStarted is set last, so Update
    /// and OnApplicationPause do nothing until saving, the map and the game services are ready.
    /// </summary>
    private void TryToStartGame()
    {
        if (!mLevelIsReaded || !mConfigIsReaded)
            return;
        VkPlatformManager.Instance.SetBaseParameters(Configuration.VK_PLATFORM_BASE_PARAMS);

        //Подключаем слушателя платежей
        SQBA.AddPurshareListener(this);
        // Needs COIN_PACKS from the configuration, which is why the listener and the price request
        // come only after reading.
        NeedCheckPrices();

        //Подготавливаем модуль статистики
        mStatCollector = gameObject.AddComponent<StatCollector>();

        //Запускаем сохранение и вычисляем, сколько должно пройти времени для зачисления денег и жизней и занимаемся всякими делами
        SaveManager.instance.Initialise();

        //Теперь запускаем следующий уровень - уровень 3д-сцен в стек
        GUIManager.instance.OnGameFullStarted();

        //Запускаем первую 3д-сцену
        ChangeScene(SceneTypeEnum.Map);
        MusicManager.instance.OnGameLoaded();
        SoundManager.instance.OnGameLoaded();

        //Starting game services
        m_GooglePlayServiceManager.Activate();
        m_GooglePlayServiceManager.Authenticate();

        // Set only here. The setter fires GameStartedValueChanged only on an actual change.
        GameStarted = true;
    }

    /// <summary>
    /// Defaults are read before levels, and LinkData runs only after both. If the defaults request
    /// fails, neither flag is set. If the levels request fails, only the config flag is set. In
    /// both cases TryToStartGame is never reached.
    /// </summary>
    private IEnumerator<YieldInstruction> ReadingAllParams()
    {
        //Читаем конфигурационный файл
        WWW www = new WWW(mDefaultsPath);
        // Polls once per frame until the download finishes.
        while (!www.isDone)
            yield return null;
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError(www.error);
            Debug.LogError(mDefaultsPath);
            www.Dispose();
            Debug.LogError("DEFAULTS LOADING ERROR");
            yield break;
        }
        JSONNode configNode = JSON.Parse(www.text);
        Configuration.ConfigurationFromFile(configNode);
        www.Dispose();

        mConfigIsReaded = true;


        //Читаем файл уровней
        www = new WWW(mLevelsPath);
        while (!www.isDone)
            yield return null;
        if (!string.IsNullOrEmpty(www.error))
        {
            www.Dispose();
            Debug.LogError("LEVELS LOADING ERROR");
            yield break;
        }
        configNode = JSON.Parse(www.text);
        Configuration.LevelsFromFile(configNode);
        www.Dispose();

        // Must follow both ConfigurationFromFile and LevelsFromFile.
        Configuration.LinkData();

        mLevelIsReaded = true;

        TryToStartGame();

        yield break;
    }

    void Update()
    {
        if (GameStarted)
            PlayerManager.instance.Update(Time.deltaTime);
    }

    /// <summary>
    /// Saves when the app goes to the background, and on return rechecks the parameters that depend
    /// on elapsed time. Nothing happens before the game has fully started.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        if (!GameStarted)
            return;
        if (SaveManager.instance == null)
            return;
        if (paused)
            SaveManager.instance.Save();
        else
        {
            SaveManager.instance.CheckParametersAfterPause();
        }
    }

    #region Game Request
    /// <summary>
    /// Метод вызывается, когда игрок стартует битву с обычным противником.
    /// Этот метод отвечает за создание и управление контроллером поля игровым. Да, мне за это стыдно
    /// Параметры текущей игры генерируются в этом модуле, исходя из неких стратегизированных данных
    /// </summary>
    public void OnStartSingleplayerFight()
    {
        // Starts a fight without a level: SetDefaultparams gets only the field size, and no life
        // is reserved.
        GameManager = gameObject.AddComponent<GameManager>();
        GameManager.State.SetDefaultparams(Configuration.FIELD_WIDTH, Configuration.FIELD_HEIGHT);
        GameManager.State.MainPlayer = new Player(PlayerManager.instance.state.Name);
        GameManager.Delegate = gameObject.AddComponent<FieldViewController>();

        SceneType = SceneTypeEnum.Game;
    }

    /// <summary>
    /// Определитель того, что у нас есть необходимое число жизней для того, чтобы начать уровень
    /// </summary>
    /// <returns></returns>
    public bool EnoughEnergyForLevel()
    {
        return (PlayerManager.instance.state.Lives > 0);
    }

    /// <summary>
    /// Вызывается, когда требуется принудительно открыть лимит жизней.
    /// </summary>
    public void OnForceOpenEnergyShop()
    {
        OnNotEnoughLivesEvent();
    }

    /// <summary>
    /// Вызывается при старте следующего уровня после того как юзер получил луВыигрыша
    /// </summary>
    public void StartLevel(int selectedLevelId)
    {
        Level level = null;
        Configuration.LEVELS.TryGetValue(selectedLevelId, out level);

        // Every failed check here returns silently, without a GUI message. A life is reserved only
        // after all checks pass.
        if (PlayerManager.instance.state.Lives <= 0)
        {
            return;
        }

        if (level == null)
            return;

        if (!level.isOpen)
            return;

        PlayerManager.instance.ReserveLive();

        GameManager = gameObject.AddComponent<GameManager>();
        GameManager.State.SetDefaultparams(Configuration.FIELD_WIDTH, Configuration.FIELD_HEIGHT, level);
        GameManager.State.MainPlayer = new Player(PlayerManager.instance.state.Name);
        GameManager.Delegate = gameObject.AddComponent<FieldViewController>();
        GameManager.Collector = mStatCollector;
        mStatCollector.LevelId = selectedLevelId;

        MusicManager.instance.OnStartBattle();
        SoundManager.instance.OnLevelStarted();
        // The blur is set while the map manager still exists, since ChangeScene(Game) below
        // destroys it.
        this.SetMapBlur(false, true);

        SceneType = SceneTypeEnum.Game;
        // SceneType is assigned before ChangeScene. For Game, the setter's OnChangeScene does
        // nothing.
        ChangeScene(SceneType);
    }

    /// <summary>
    /// Начать минигру, предусмотренную данным уровнем. После этого требуется закрыть текущий уровень. 
    /// Так что, либо начать минигру, либо начать уровень
    /// </summary>
    public void OnStartMinigame()
    {
        if (GameManager == null || GameManager.State == null)
            return;
        // The main GameManager is disabled rather than removed, because OnMiniGameEnd later reads
        // its level, result and stars.
        GameManager.enabled = false;
        if (GameManager.Delegate != null)
            GameManager.Delegate.Destroy();
        switch (GameManager.MiniGameType)
        {
            case MiniGameType.Match3:
                MatchThreeMiniGameManager match3 = gameObject.AddComponent<MatchThreeMiniGameManager>();
                miniGameManager = match3;

                int mplID = GameManager.State.GetMiniGameLevelId();
                Level miniLevel;
                Configuration.TryGetMatchThreeMiniLevel(mplID, out miniLevel);

                match3.State.SetDefaultparams(Configuration.FIELD_WIDTH, Configuration.FIELD_HEIGHT, miniLevel);
                match3.State.MainPlayer = new Player(PlayerManager.instance.state.Name);
                SceneType = SceneTypeEnum.Match3MiniGame;
                ChangeScene(SceneType);

                match3.Delegate = gameObject.AddComponent<FieldViewController>();
                SoundManager.instance.OnMiniGameStarted();
                break;

            case MiniGameType.Memory:
                MemoryMiniGameManager mm = gameObject.AddComponent<MemoryMiniGameManager>();
                miniGameManager = mm;
                SceneType = SceneTypeEnum.MemoryMiniGame;
                ChangeScene(SceneType);
                int miniGameId = GameManager.State.GetMiniGameLevelId();
                MemoryLevel memoryLevel;
                Configuration.TryGetMemoryLevel(miniGameId, out memoryLevel);

                mm.state.InitialiseState(memoryLevel);
                mm.gameDelegate = GUIManager.instance.GetMemoryMiniGameDelegate();
                break;
            default:
                break;
        }
    }

    #region NDG
    /// <summary>
    /// Возвращает номер текущего "открытого" острова. Это то, куда необходимо направлять игрока при не активном GPS
    /// </summary>
    /// <returns></returns>
    public int GetLastOpenedIslandId(bool canBePaywall = false)
    {
        // Returns the largest island id, not the entry at the last index. Example: ids 1, 2 and 3,
        // with 3 a paywall, give 2, or 3 when canBePaywall is true. An empty list gives 0.
        int toReturn = 0;
        for (int i = 0; i < PlayerManager.instance.state.IslandInformation.Count; i++)
        {
            if (PlayerManager.instance.state.IslandInformation[i] == null)
                continue;
            if (!canBePaywall && PlayerManager.instance.state.IslandInformation[i].type == Island.IslandType.Paywall)
                continue;
            toReturn = PlayerManager.instance.state.IslandInformation[i].id > toReturn ? PlayerManager.instance.state.IslandInformation[i].id : toReturn;
        }
        return toReturn;
    }
    /// <summary>
    /// Островом, на который необходимо направлять игрока, если GPS активен, является последний сыгранный игроком уровень.
    /// Таким образом, организуется бесконечный скролл
    /// </summary>
    /// <returns></returns>
    public int GetLastPlayedIslandId()
    {
        // mLastPlayedLevel stays 0 until the first level ends, and a level with no island gives 0.
        Island isl = Configuration.GetIslandForLevel(mLastPlayedLevel);
        return isl == null ? 0 : isl.id;
    }
    /// <summary>
    /// Определитель первого открытого уровня на некотором острове.
    /// </summary>
    /// <param name="islandId"></param>
    /// <returns></returns>
    public bool FirstLevelIsOpenOnIsland(int islandId)
    {
        Island island;
        Configuration.TryGetIsland(islandId, out island);
        // Missing, closed or levelless islands count as not open.
        if (island == null || !island.isOpen || island.levelsId == null || island.levelsId.Length == 0)
            return false;
        Level lvl1;
        Configuration.LEVELS.TryGetValue(island.levelsId[0], out lvl1);
        if (lvl1 == null || !lvl1.isOpen)
            return false;
        return true;
    }

    /// <summary>
    /// Этот метод вычисляет последний открытый уровень на острове.
    /// </summary>
    /// <param name="islandId"></param>
    /// <returns></returns>
    public int GetLastOpenedLevelOnIsland(int islandId)
    {
        int toReturn = 0;
        Island island;
        Configuration.TryGetIsland(islandId, out island);
        if (island == null)
            return toReturn;
        // Scans from the end so the last open level wins. Example: levelsId {10, 11, 12} with 12
        // closed gives 11. A result of 0 means no level is open or the island is unknown.
        for (int i = island.levelsId.Length - 1; i >= 0; i--)
        {
            Level level = null;
            Configuration.LEVELS.TryGetValue(island.levelsId[i], out level);
            if (level == null || !level.isOpen)
                continue;
            return level.Id;
        }
        return toReturn;
    }

    /// <summary>
    /// Находит следующий открытый уровень, не учитывая paywall
    /// </summary>
    /// <param name="levelId">текущий уровень от которого отсчитываем</param>
    /// <returns></returns>
    public int GetLevelAfter(int levelId)
    {
        // A result of 0 means there is no next level. Paywall islands are always skipped here,
        // whether or not their key is given, and the search stops at the first closed island.
        Island island = Configuration.GetIslandForLevel(levelId);
        if (island == null)
        {
            return 0;
        }
        //ищем следующий уровень на этом же острове. Если такой есть - заканчиваем поиски
        int nextId = island.GetNextLevelId(levelId);

        //Если на этом же острове уровня нет - пробуем открыть уровень на другом острове.
        if (nextId == 0)
        {
            //Ищем следующий остров
            Island nextIsland = Configuration.GetNextIsland(island.id);
            while (nextIsland != null)
            {
                //что-то не так - уровней быть не может
                if (!nextIsland.isOpen)
                    break;
                switch (nextIsland.type)
                {
                    case Island.IslandType.Paywall:
                        //если это Паywall - берем остров ниже и повторяем процесс
                        nextIsland = Configuration.GetNextIsland(nextIsland.id);
                        break;
                    case Island.IslandType.Default:
                        //Если это нормальный остров - берем первый уровень и завершаем
                        if (FirstLevelIsOpenOnIsland(nextIsland.id))
                            nextId = nextIsland[0];
                        nextIsland = null;
                        break;
                }
            }
        }
        return nextId;
    }

    /// <summary>
    /// Начать следующий уровень для данного id (если id открыт)
    /// </summary>
    /// <param name="id"></param>
    public void StartLevelAfter(int id)
    {
        // Lives are checked first, and that failure returns without a GUI message. Every other
        // failure below calls NextLevelNotFounded.
        if (PlayerManager.instance.state.Lives <= 0)
        {
            return;
        }
        Island currIsland = Configuration.GetIslandForLevel(id);
        int nextLevelID = currIsland.GetNextLevelId(id);
        Level level = null;

        if (nextLevelID <= 0)
        {
            // Unlike GetLevelAfter, a paywall is skipped only when its key is given. A paywall
            // without a key ends the search with NextLevelNotFounded.
            do
            {
                currIsland = Configuration.GetNextIsland(currIsland.id);
            } while (
                currIsland != null &&
                currIsland.type == Island.IslandType.Paywall &&
                currIsland.keyIsGiven
                );

            if (currIsland == null)
            {
                GUIManager.instance.NextLevelNotFounded();
                return;
            }
            if(currIsland.type == Island.IslandType.Paywall)
            {
                GUIManager.instance.NextLevelNotFounded();
                return;
            }
            Configuration.LEVELS.TryGetValue(currIsland.levelsId[0], out level);
        }
        else
        {
            Configuration.LEVELS.TryGetValue(nextLevelID, out level);
        }
        if (level == null || !level.isOpen)
        {
            GUIManager.instance.NextLevelNotFounded();
            return;
        }

        // A life is reserved only once a valid open level has been found.
        PlayerManager.instance.ReserveLive();
        GameManager = gameObject.AddComponent<GameManager>();
        GameManager.State.SetDefaultparams(Configuration.FIELD_WIDTH, Configuration.FIELD_HEIGHT, level);
        GameManager.Collector = mStatCollector;

        mStatCollector.LevelId = level.Id;

        GameManager.State.MainPlayer = new Player(PlayerManager.instance.state.Name);
        GameManager.Delegate = gameObject.AddComponent<FieldViewController>();

        SceneType = SceneTypeEnum.Game;
        ChangeScene(SceneTypeEnum.Game);
    }
    #endregion
    /// <summary>
    /// Вызывается по требованию принудительно закрыть игру.
    /// </summary>
    public void OnCloseGameRequest()
    {
        if (GameManager == null)
            return;
        OnMainGameEnd();
    }

    /// <summary>
    /// Вызывается по требованию принудительно закрыть игру.
    /// </summary>
    public void OnCloseMinigameRequest()
    {
        if (miniGameManager == null)
            return;
        OnMiniGameEnd();
    }

    /// <summary>
    /// Этот интерфейс проверяет, а не завершил ли мородую игру игрок? Или не эта ли игра завершается? И выполняет соответствующие действия если да.
    /// </summary>
    /// <param name="mtm"></param>
    public void OnGameEnd(MatchThreeManager mtm)
    {
        // mStatCollector is cleared for any finished game, main or mini. After a main game ends,
        // GameManager is already null by the mini game check below.
        if (mtm == null)
            return;
        //Это обычная игра
        if (mtm == GameManager)
        {
            OnMainGameEnd();
        }

        mStatCollector.Clear();

        IMiniGame imtm = mtm as IMiniGame;
        if (imtm == null)
            return;
        //Это минигра
        if (imtm == miniGameManager)
        {
            OnMiniGameEnd();
        }
    }

    /// <summary>
    /// Завершение обычного уровня
    /// </summary>
    private void OnMainGameEnd()
    {
        Level currentLevel = GameManager.State.Level;
        GameManager.OnMiniGameEnd();

        bool isWin = GameManager.IsWin;
        int stars = GameManager.State.Level.starsCollected;
        //Собираем всю информацию перед уничтожением gameManager
        Island lastOpenedIsland = Configuration.GetIslandForLevel(GameManager.State.Level.Id);
        GameManager.OnGameEnd();

        mLastPlayedLevel = currentLevel.Id;
        // The flag is captured before it is reset below. The GUI sees it for this one level end,
        // and later ends on the same island report false unless it is set again.
        bool keyIsJustGiven = lastOpenedIsland.keyIsJustGiven;
        // The SceneType setter runs OnChangeScene, which disconnects GameManager and sets it to
        // null when the map is shown. Everything read from GameManager therefore has to be taken
        // before this line.
        SceneType = SceneTypeEnum.Map;
        ChangeScene(SceneTypeEnum.Map);

        lastOpenedIsland.keyIsJustGiven = false;
        GUIManager.instance.OnLevelEnded(currentLevel, isWin,keyIsJustGiven);
        if (isWin)
        {
            MusicManager.instance.OnWin();
            SoundManager.instance.OnGameWin(stars);
        }
        else
        {
            MusicManager.instance.OnLose();
            SoundManager.instance.OnGameLose();
        }
    }

    /// <summary>
    /// Завершение миниигры
    /// </summary>
    private void OnMiniGameEnd()
    {
        // The result, stars and island come from the main GameManager that OnStartMinigame
        // disabled. The mini game supplies no result here.
        Level currentLevel = GameManager.State.Level;
        GameManager.OnMiniGameEnd();
        bool isWin = GameManager.IsWin;
        int stars = GameManager.State.Level.starsCollected;
        //Собираем всю информацию перед уничтожением gameManager
        Island lastOpenedIsland = Configuration.GetIslandForLevel(GameManager.State.Level.Id);
        GameManager.OnGameEnd();
        miniGameManager.OnGameEnd();

        mLastPlayedLevel = currentLevel.Id;
        bool keyIsJustGiven = lastOpenedIsland.keyIsJustGiven;
        // The same rule applies as in OnMainGameEnd. The setter nulls GameManager, so the result,
        // stars and island were read above.
        SceneType = SceneTypeEnum.Map;
        ChangeScene(SceneTypeEnum.Map);
        lastOpenedIsland.keyIsJustGiven = false;
        GUIManager.instance.OnLevelEnded(currentLevel, isWin, keyIsJustGiven);
        if (isWin)
        {
            MusicManager.instance.OnWin();
            SoundManager.instance.OnGameWin(stars);
        }
        else
        {
            MusicManager.instance.OnLose();
            SoundManager.instance.OnGameLose();
        }
    }
    #endregion
    #region NGUI
    #region Авторизация и управление соцсетями
    /// <summary>
    /// Вызывается при нажатии на кнопку социальных сетей в главном меню. Предлагает игроку выбрать то, какой имя в социальной сети он хочет
    /// использовать в игре (vk, gp, fb) , после чего авторизается в соцсети и отсылает соответствующую информацию серверу как идентификатор
    /// </summary>
    /// <param name="networkType">тип социальной чего?</param>
    /// <returns></returns>
    public void PlayerChooseNework(SocialNetworkType networkType,Action callback)
    {
        SocialNetworkAdapter adapter = SocialNetwork.SocialManager.instance.GetAdapterByType(networkType);
        if (adapter == null) return;
        // When the player is already logged in, the server is updated only if UpdateLoginData
        // reports a change.
        if (adapter.isLoggedIn)
        {
            if (PlayerManager.instance.UpdateLoginData(networkType))
            {
                //Email of network isnot changed - but user should be informed, that username is changed
                ServerManager.instance.UpdateUser();
            }
            if (callback != null)
                callback();
            return;
        }
        // After a successful login the method calls itself and takes the logged-in branch;
        // otherwise the callback is called directly. Either way the callback runs once.
        Action onLoginResult = () =>
        {
            if (adapter.isLoggedIn)
            {
                PlayerChooseNework(networkType, callback);
            }
            else if (callback != null)
                callback();
        };
        SocialNetwork.SocialManager.instance.Login(networkType, onLoginResult);
    }

    public void OnUserLoggedIn(SocialNetworkType networkType)
    {
    }



    /// <summary>
    /// Метод, предназначенный для производства записи в социальной сети от имени игрока
    /// </summary>
    /// <param name="type"></param>
    /// <param name="networkType"></param>
    /// <param name="callback"></param>
    public void SocialPost(SocialNetwork.PostingType type, SocialNetworkType networkType, Action<bool> callback)
    {
        // Without a callback, nothing is posted.
        if (callback == null)
            return;
        SocialNetworkAdapter adapter = SocialNetwork.SocialManager.instance.GetAdapterByType(networkType);
        if (adapter == null)
            callback(false);
        else
            adapter.PostToTheWall(callback, type);
    }





    public void OnUserGetNickname()
    {
        ServerManager.instance.UpdateUser();
    }

    #endregion


    public void OnMainMenuReturn()
    {
        SceneType = SceneTypeEnum.Map;
        ChangeScene(SceneTypeEnum.Map);
    }


    /// <summary>
    /// Метод, вызывается при нажатии кнопки, подтверждающей, что будет проставлена оценка игре.
    /// </summary>
    public void OnOpenRateWindowRequest()
    {
        // The game is marked as rated as soon as the window opens, whatever the player does there.
        SQBA.OpenRateWindow(Configuration.APP_ID);
        OnPlayerRateTheGame();
    }

    /// <summary>
    /// Запрос на закрытие приложения
    /// </summary>
    public void OnCloseApplicationRequest()
    {
        SQBA.CloseApplicationRequest(
            LanguageManager.Instance.GetString("exit_title"),
            LanguageManager.Instance.GetString("exit_message"),
            LanguageManager.Instance.GetString("exit_ok_button"),
            LanguageManager.Instance.GetString("exit_cancel_button"));
    }

    public void OnSendMessageRequest()
    {
        SQBA.SendMessageRequest(Configuration.POST_MAIL_ADDRESS, Configuration.MAIL_TOPIC, Configuration.MAIL_BODY);
    }

    /// <summary>
    /// Попытка открыть паywall
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool TryToOpenPaywalByKeys(int id)
    {
        Island island;
        if (!Configuration.TryGetIsland(id, out island))
            return false;
        if (island == null)
            return false;
        // The PlayerManager attempt runs before the island type is checked. True needs both a
        // paywall island and a successful attempt.
        bool result = PlayerManager.instance.TryToOpenPaywallByKeys(id);
        if (island.type == Island.IslandType.Paywall && result)
        {
            SoundManager.instance.OnPaywallCompleted();
            return true;
        }
        else return false;

    }
    /// <summary>
    /// Попытка открыть paywall за деньги
    /// </summary>
    /// <param name="paywallId"></param>
    /// <returns></returns>
    public bool TryToBuyPaywal(int paywallId,BuyDelegate callback)
    {
        Island island;
        if (!Configuration.TryGetIsland(paywallId, out island))
            return false;
        if (island == null)
            return false;
        //Попытка купить остров
        if (PlayerManager.instance.TryToBuyNextIsland(paywallId))
        {
            SoundManager.instance.OnPaywallCompleted();
            return true;
        }
        //Попытка предложить денег
        //НА деньгах не предполагаем листенер и не такой же провал
        OnNotEnoughMoneyEvent();
        // True is returned only for an immediate purchase. Otherwise the shop opens, false is
        // returned, and the final outcome arrives through the callback. The purchase is retried
        // after the shop only when a callback was given.
        GUIManager.instance.OnShopPanelOpen((bool isSucces) =>
        {
            if (callback != null)
            {
                if (isSucces)
                {
                    bool result = PlayerManager.instance.TryToBuyNextIsland(paywallId);
                    if(result)
                    {
                        SoundManager.instance.OnPaywallCompleted();
                    }
                    callback(result);
                }
                else
                {
                    callback(false);
                }
            }
        });
        return false;
    }

    /// <summary>
    /// Попытка открыть paywall на основании того, что к игре присоединилось достаточно друзей
    /// </summary>
    /// <param name="paywallId"></param>
    /// <returns></returns>
    public bool TryToOpenPaywalByFriends(int paywallId)
    {
        //попытка покупки острова
        if (PlayerManager.instance.TryToOpenPaywalByFriends(paywallId))
        {
            SoundManager.instance.OnPaywallCompleted();
            return true;
        }
        return false;
    }

    /// <summary>
    /// TRY TO BUY SPIN OF ROULLETE
    /// </summary>
    /// <param name="roullete">OWNER OF ROULLETE OBJECT</param>
    public void TryToBuyRespinRoullete(Roullete roullete,Action<bool> callback)
    {
        // Without a callback, nothing is bought and the shop is not opened.
        if (callback == null)
            return;
        if (roullete == null)
        {
            callback(false);
            return;
        }
        // Equal money is enough. With a cost of 50 and 50 coins, the respin is bought and 0 coins
        // remain.
        if (roullete.RespinCost <= PlayerManager.instance.state.Money)
        {
            PlayerManager.instance.TakeMoney(roullete.RespinCost);
            PlayerManager.instance.SetRoulleteReloaded(true);
            callback(true);
            return;
        }
        OnNotEnoughMoneyEvent();
        GUIManager.instance.OnShopPanelOpen((bool isSucces) =>
            {
                if (isSucces)
                {
                        
                    // Money is checked again, because the shop can close successfully without
                    // enough coins having been bought.
                    if (roullete.RespinCost <= PlayerManager.instance.state.Money)
                    {
                        PlayerManager.instance.TakeMoney(roullete.RespinCost);
                        PlayerManager.instance.SetRoulleteReloaded(true);
                        callback(true);
                    }
                    else
                    {
                        callback(false);
                    }
                }
                else
                {
                    callback(false);
                }
            });
    }

    /// <summary>
    /// Включение и выключение блюра карты
    /// </summary>
    /// <param name="isEnabled">флаг, указывающий на предполагаемое состояние блюра</param>
    /// <param name="isEnableRightNow">флаг, указывающий на то, что требуется выстивить немедленное значение</param>
    public void SetMapBlur(bool isEnabled,bool isEnableRightNow = false)
    {
        if (mapManager == null)
            return;
        mapManager.SetBlurEnabled(isEnabled, isEnableRightNow);
    }

    /// <summary>
    /// Сообщает модулю игрока, что игра была оценена.
    /// </summary>
    public void OnPlayerRateTheGame()
    {
        PlayerManager.instance.OnPlayerRateGame();
    }

    public bool BuyRestoreLives(BuyDelegate callback)
    {
        //Возвращаем хер, если не достаточно денег. Выдаем экран, если жизни есть
        if (PlayerManager.instance.TryToBuyLives())
        {
            return true;
        }
        OnNotEnoughMoneyEvent();
        // Without a callback the shop still opens, but the lives purchase is not retried.
        GUIManager.instance.OnShopPanelOpen((bool isSucces) =>
        {
            if (callback != null)
            {
                if (isSucces)
                {
                    callback(PlayerManager.instance.TryToBuyLives());
                }
                else
                {
                    callback(false);
                }
            }
        });
        return false;
    }

    public bool BuyRestoreExtendLives(BuyDelegate callback)
    {
        //Возвращаем хер, если не достаточно денег. Выдаем экран, если жизни есть
        if (PlayerManager.instance.TryToBuyLivesExtended())
        {
            return true;
        }
        OnNotEnoughMoneyEvent();
        GUIManager.instance.OnShopPanelOpen((bool isSucces) =>
        {
            if (callback != null)
            {
                if (isSucces)
                {
                    callback(PlayerManager.instance.TryToBuyLivesExtended());
                }
                else
                {
                    callback(false);
                }
            }
        });
        return false;
    }

    /// <summary>
    /// Попытка купить дополнительные ходы. Если получается - добавляем. Нет - open shop
    /// </summary>
    /// <param name="callback"></param>
    public void BuyExtraMoves(BuyDelegate callback)
    {

        // Expects a running main game, which receives the moves.
        if (PlayerManager.instance.TryToBuyExtraMoves())
        {
            GameManager.AddExtraMoves();
            if (callback != null)
            {
                callback(true);
            }
        }
        else
        {
            OnNotEnoughMoneyEvent();
            // Here the purchase is retried after a successful shop visit even without a callback.
            GUIManager.instance.OnShopPanelOpen((bool isSucces) =>
            {
                if (isSucces)
                {
                    bool result = PlayerManager.instance.TryToBuyExtraMoves();
                    if (result)
                    {
                        GameManager.AddExtraMoves();
                        if (callback != null)
                        {
                            callback(true);
                        }
                    }
                    else
                    {
                        if (callback != null)
                        {
                            callback(false);
                        }
                    }
                }
                else
                {
                    if (callback != null)
                    {
                        callback(false);
                    }
                }
            });
        }
    }

    public void BuyByAdsExtraMoves(BuyDelegate callback)
    {
        // Extra moves are granted on every path: ads unsupported, no ad ready, or after the ad
        // whatever its result, including skipped or failed. The callback always gets true.
        if (!Advertisement.isSupported)
        {
            GameManager.AddAdsExtraMoves();
            if (callback != null)
            {
                callback(true);
            }
            return;
        }
        if (Advertisement.IsReady() && !Advertisement.isShowing)
        {
            ShowOptions so = new ShowOptions();
            so.resultCallback =  (ShowResult obj) =>
            {
                GameManager.AddAdsExtraMoves();
                if (callback != null)
                {
                    callback(true);
                }
            };
            Advertisement.Show(null,so);
        }
        else
        {
            GameManager.AddAdsExtraMoves();
            if (callback != null)
            {
                callback(true);
            }
        }
    }
    /// <summary>
    /// Покупка пакетов монет из магазина
    /// </summary>
    /// <param name="coinPackId"></param>
    public void BuyCoinPack(int coinPackId,BuyDelegate callback)
    {
        // An unknown coinPackId sends no request and never calls the callback.
        foreach(CoinPack pack in Configuration.COIN_PACKS)
        {
            if (pack == null || pack.id != coinPackId)
                continue;
            // Only one callback is kept per in-app id. A second request for the same pack before
            // the answer replaces the first callback, and that first callback is never called.
            mInAppIdToWaitingCallbacks[pack.inAppId] = callback;
            GUIManager.instance.SetEnabledPurshareLoader(true);
            SQBA.InAppPurshareRequest(pack.inAppId);
            return;
        }
        return;
    }

    /// <summary>
    /// Просто забирает из конфигурации все волшебства
    /// </summary>
    /// <returns></returns>
    public Spell[] GetAllSpells()
    {
        Spell[] toReturn = Configuration.GetAllSpells();
        PlayerManager.instance.GetSpellDescriptionForSpells(toReturn);
        return toReturn;
    }

    /// <summary>
    /// Пытается активировать определенное заклинание в gameManager
    /// </summary>
    /// <param name="spellId"></param>
    /// <param name="callback"></param>
    /// <returns></returns>
    public bool TryToEnableSpellInGame(int spellId,BuyDelegate callback)
    {
        return TryToEnableSpell(spellId, callback, GameManager);
    }

    public bool TryToEnableSpellInMiniGame(int spellId, BuyDelegate callback)
    {
        // Only match-three mini games take spells, so a memory game returns false.
        MatchThreeManager gm = miniGameManager as MatchThreeManager;
        if (gm == null)
            return false;
        return TryToEnableSpell(spellId, callback, gm);
    }

    /// <summary>
    /// Пытается активировать заклинание. Если get -true - всем пофигу доходит ли инфо на сервер или нет
    /// </summary>
    /// <param name="spellID"></param>
    /// <param name="callback"></param>
    /// <returns></returns>
    public bool TryToEnableSpell(int spellID,BuyDelegate callback,MatchThreeManager gm)
    {
        Spell spell = null;
        Configuration.TryGetSpell(spellID, out spell);
        // Unknown spell ids return false without opening the shop.
        if (spell == null)
            return false;
        if (PlayerManager.instance.TryToActivateSpell(spellID))
        {
            gm.State.MainPlayer.availableSpells.Add(spell.Copy());
            return true;
        }
        OnNotEnoughMoneyEvent();
        GUIManager.instance.OnShopPanelOpen((bool isSucces) =>
        {
            // After the shop, the spell is activated again only when a callback was given.
            if (callback != null)
            {
                if (isSucces)
                {
                    bool result = PlayerManager.instance.TryToActivateSpell(spellID);
                    if (result)
                    {
                        gm.State.MainPlayer.availableSpells.Add(spell.Copy());
                        callback(result);
                    }
                    else
                    {
                        callback(false);
                    }
                }
                else
                {
                    callback(false);
                }
            }
        });
        return false;
    }

    public bool CanOpenRoullete
    {
        get
        {
            return PlayerManager.instance.state.CanRespinRoulleteForMoney || PlayerManager.instance.state.CanFreeRespinRoullete;
        }
    }

    /// <summary>
    /// Возвращает модель рулетки
    /// </summary>
    /// <returns></returns>
    public Roullete GetRoulleteModel()
    {
        // Counts the available respins, from 0 to 2: one for a free respin and one for a paid one.
        int hasRespins = 0;
        hasRespins += PlayerManager.instance.state.CanFreeRespinRoullete ? 1 : 0;
        hasRespins += PlayerManager.instance.state.CanRespinRoulleteForMoney ? 1 : 0;

        return new Roullete(Configuration.RESPIN_COST, 1, 1f, hasRespins)
        {
            Items = PlayerManager.instance.state.RoulleteItems,
            canRoulNow = PlayerManager.instance.state.CanFreeRespinRoullete
        };
    }
    /// <summary>
    /// Запрос на добавление предмета из рулетки.
    /// </summary>
    /// <param name="item"></param>
    public void AddRoulleteItemRequest(RoulleteItem item)
    {
        if (item == null)
            return;
        PlayerManager.instance.AddItemFromRoullete(item);
    }

    /// <summary>
    /// Добавление бонуса из минигры.
    /// </summary>
    /// <param name="bonus"></param>
    public void AddMinigameBonus(MinigameBonus bonus,IMiniGame miniGame)
    {
        if (bonus == null)
            return;
        // Bonuses are accepted only from the mini game that is currently running.
        if (miniGame == null || miniGame != miniGameManager)
            return;
        PlayerManager.instance.AddMinigameBonus(bonus);
    }

    #region Review windows events
    public void OnWinPanelClosed()
    {
        MusicManager.instance.OnBackToMapFromGameEndPanels();
    }

    public void OnLosePanelClosed()
    {
        MusicManager.instance.OnBackToMapFromGameEndPanels();
    }

    #endregion

    #region Events
    /// <summary>
    /// Подписывает слушателя на глобальные игровые события
    /// </summary>
    /// <param name="listener"></param>
    /// <returns>false, если слушатель пуст или уже подписан</returns>
    public bool AddGlobalEventListener(IGlobalEventListener listener)
    {
        // Null and duplicates are rejected, so each listener is notified once per event, in
        // subscription order.
        if (listener == null || mGlobalEventListeners.Contains(listener))
            return false;
        mGlobalEventListeners.AddLast(listener);
        return true;
    }

    /// <summary>
    /// Отписывает слушателя от глобальных игровых событий
    /// </summary>
    /// <param name="listener"></param>
    /// <returns></returns>
    public bool RemoveGlobalEventListener(IGlobalEventListener listener)
    {
        return mGlobalEventListeners.Remove(listener);
    }

    private void OnNotEnoughMoneyEvent()
    {
        // Enumerating a LinkedList throws if the list changes, so listeners must not subscribe or
        // unsubscribe from inside these handlers.
        foreach (IGlobalEventListener listener in mGlobalEventListeners)
            listener.OnNotEnoughMoney();
    }

    private void OnNotEnoughLivesEvent()
    {
        foreach (IGlobalEventListener listener in mGlobalEventListeners)
            listener.OnNotEnoughLives();
    }

    /// <summary>
    /// Вызывается при необходимости проверить цены на данный момент. Необходимо вызывать всегда, когда вы заходите в магазин, однако, я не вижу в этом смысла из-за плагина SQBA
    /// </summary>
    public void NeedCheckPrices()
    {
        // Until the first successful price answer, every call sends a new request. TryToStartGame
        // makes the first call, after COIN_PACKS has been read from the configuration.
        if (mPricesIsComing)
            return;
        //Инициируем затребование цен на InAPP
        CoinPack[] coinPacks = Configuration.COIN_PACKS;
        string[] inAppIds = new string[coinPacks.Length];
        for (int i = 0; i < inAppIds.Length; i++)
        {
            inAppIds[i] = coinPacks[i].inAppId;
        }
        SQBA.GetInAppPrices(inAppIds);
        //Запрашиванием цены за пирожки
    }

    /// <summary>
    /// Вызывается по требованию показать рекламу
    /// </summary>
    /// <returns>Флаг о том, идет ли проигрывание рекламного ролика в данным момент времени</returns>
    /// 
    public bool ShowAdvertisement()
    {
        if (!Advertisement.isSupported)
            return false;
        // True means the ad started, not that it was watched.
        if (Advertisement.IsReady() && !Advertisement.isShowing)
        {
            Advertisement.Show();
            return true;
        }
        return false;
    }

    public void ShowAdvertisement(Action<bool> callback)
    {
        if(Advertisement.isSupported && Advertisement.IsReady() && !Advertisement.isShowing)
        {
            ShowOptions options = new ShowOptions();
            options.resultCallback = (result) =>
            {
                if (callback != null)
                {
                    // Only Finished counts as success. Skipped and Failed report false.
                    switch (result)
                    {
                        case ShowResult.Finished:
                            callback(true);
                            break;
                        case ShowResult.Skipped:
                        case ShowResult.Failed:
                            callback(false);
                            break;
                    }
                }
            };
            Advertisement.Show(null,options);
            return;
        }
        // When no ad can be shown, the callback gets false at once.
        if (callback != null)
            callback(false);
    }

    #endregion

    /// <summary>
    /// Вызывается по нажатию соответствующей кнопки. Включает/выключает звук
    /// </summary>
    public void SwitchSound()
    {
        // The state is toggled first, then both managers take the new value, and the change is
        // saved immediately.
        PlayerManager.instance.SwitchSound();
        SoundManager.instance.soundEnabled = PlayerManager.instance.state.SoundOn;
        MusicManager.instance.soundEnabled = PlayerManager.instance.state.SoundOn;


        SaveManager.instance.Save();
    }

    #endregion

    /// <summary>
    /// Делегат, используемый для определения того, успешно ли была осуществлена то или иная покупка. В свою очередь, он определяет то, что УжеНужно будет Сделать
    /// для покупки. Однако, фактическая покупка - уже выполнена.
    /// </summary>
    /// <param name="isSuccess"></param>
    public delegate void BuyDelegate(bool isSuccess);

    /// <summary>
    /// При принудительном вызове окна магазина сообщить менеджеру, что нам нунжо чтобы игра была поставлена на паузу.
    /// </summary>
    /// <param name="isPaused"></param>
    public void SetGamePaused(bool isPaused)
    {
        // Without a main game, the request is ignored.
        if (GameManager == null)
            return;
        GameManager.isPaused = isPaused;
    }
}
