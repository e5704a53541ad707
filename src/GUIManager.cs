/*
 * Runs the panel flow of the game's UI. At start it loads a panel container prefab and makes this
 * object the receiver of every panel controller. After that it shows and hides panels in response
 * to scene changes, level results, purchases, social actions and roulette events. Most methods
 * read and rewrite a linked list of active panels, and full-screen panels such as shop, restore,
 * rate and share first hide each listed panel, counting down its hide callbacks before they
 * appear. Two locks work together: the local isBlocked flag, which most handlers check first, and
 * EventManager's BlockActivity and UnblockActivity.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SocialNetwork;

/// <summary>
/// A singleton MonoBehaviour that also takes roulette, event manager and player state callbacks.
/// The event manager and player state listeners are only registered in OnGameFullStarted.
/// </summary>
public class GUIManager : MonoBehaviour, IRouletteListener, IEventManagerListener, IPlayerStateListener {
    /// <summary>
    /// Delay in seconds that OnScrollingToLevel passes to the timed LevelSelected overload after
    /// the level-select scroll animation reports done.
    /// </summary>
    public const float LEVEL_SELECTING_TIMER = 0.3f;
    public const float END_LEVEL_PARTICLE_MOVE_TIMER = 0.5f; 

    /// <summary>
    /// Chooses which share panel OnOpenSharePanel shows. OnIslandOpened sets it to Island and
    /// OnLevelCompleted sets it to Level.
    /// </summary>
    private enum ShareType : byte {
        Level,
        Island
    }

    /// <summary>
    /// Set in Awake by the first GUIManager. Any later copy removes its own component and leaves
    /// this reference alone.
    /// </summary>
    public static GUIManager instance { get; private set; }

    // Tech
    [SerializeField] UICamera m_UICamera;
    [SerializeField] UICamera m_WaterCamera;
    [SerializeField] UICamera m_CardCamera;
    [SerializeField] ShakeController[] m_GameFieldShakeControllers;
    /// <summary>
    /// Resource path of the panel prefab that Start loads on screens taller than 960 pixels. The
    /// next field is used otherwise.
    /// </summary>
    [SerializeField] string m_PathToHDPanel;
    [SerializeField] string m_PathToSDPanel;
    /// <summary>
    /// Replaced in Start by the container of the freshly instantiated prefab, so a value set in the
    /// inspector does not survive Start.
    /// </summary>
    [SerializeField] GUIContainer m_Container;
    [SerializeField] bool m_UseHighScreen = true;
    [SerializeField] Transform m_UIPanelsRoot;
    /// <summary>
    /// Shown until OnGameFullStarted destroys it and sets the field to null, so that cleanup
    /// happens at most once.
    /// </summary>
    [SerializeField] UIPanel loaderPanel;

    // Logic actions
    LinkedList<ParentUIController> _activePanels = new LinkedList<ParentUIController>();
    /// <summary>
    /// Copied from OnLevelEnded when the player wins. OnContinueGameRequest and OnCloseWinPanel
    /// read it to decide whether to run the key-giving map animation.
    /// </summary>
    bool _needShowKeyGiving;
    /// <summary>
    /// Raised by OnIslandOpened or OnLevelCompleted. Cleared when a win-panel close or a next-level
    /// scroll opens the share panel.
    /// </summary>
    bool _needToShowSharePanel;
    ShareType _shareType;
    /// <summary>
    /// Last scene passed to ChangeScene. It picks which panel answers field and gem queries, and
    /// whether closing the shop or restore panel shows the map again.
    /// </summary>
    Manager.SceneTypeEnum _currentScene;

    /// <summary>
    /// Share panel currently on screen. Its closeCallback runs once in CloseSharePanelRequest, and
    /// then the field is set back to null.
    /// </summary>
    SharePanelUIController _activeSharePanel;

    /// <summary>
    /// Armed when GameStarted becomes true and consumed by OnMapLoaded, which offers the roulette
    /// once after startup.
    /// </summary>
    bool _justStarted = false;


    #region Properties

    public UICamera UICamera
    {
        get
        {
            return m_UICamera;
        }
    }

    public UICamera WaterCamera
    {
        get
        {
            return m_WaterCamera;
        }
    }

    public UICamera CardCamera
    {
        get
        {
            return m_CardCamera;
        }
    }

    public GUIContainer Container
    {
        get
        {
            return m_Container;
        }
    }

    bool m_GameStarted;
    /// <summary>
    /// Setting true also arms _justStarted for OnMapLoaded. Setting false leaves _justStarted as it
    /// was.
    /// </summary>
    bool GameStarted
    {
        get { return m_GameStarted; }
        set
        {
            m_GameStarted = value;
            if (value)
            {
                _justStarted = true;
            }
        }
    }

    /// <summary>
    /// UI-local lock. Most handlers return at once while it is set, and animation callbacks,
    /// UnblockActivity or OnStartingLevel clear it.
    /// </summary>
    public bool isBlocked { get; private set; }

    #endregion

    // Use this for initialization
    void Awake()
    {
        // Only the first instance survives. Destroy(this) removes just this component and leaves
        // its GameObject in place.
        if (instance != null)
        {
            Destroy(this);
            return;
        }
        instance = this;

        UIRoot root = GetComponent<UIRoot>();
        // The root's manual height becomes twice OrthoSizeCalculator.OrthoSize. For example, an
        // ortho size of 480 gives a height of 960.
        root.manualHeight = OrthoSizeCalculator.OrthoSize * 2;
    }

    void Start()
    {
        // A screen of exactly 960 pixels still loads the SD prefab, because the test is strictly
        // greater.
        string prefabPath = Screen.height > 960 ? m_PathToHDPanel : m_PathToSDPanel;

        GameObject panelOrigin = Resources.Load(prefabPath) as GameObject;
        m_Container = (Instantiate(panelOrigin) as GameObject).GetComponent<GUIContainer>();
        // Setting parent keeps the world transform, so local position and scale are reset right
        // after to seat the container at the root's origin.
        m_Container.transform.parent = m_UIPanelsRoot;
        m_Container.transform.localPosition = Vector3.zero;
        m_Container.transform.localScale = Vector3.one;

        // Every controller gets this GameObject as its receiver. Many private handlers below, such
        // as OnRateLaterPressed, have no caller in this class and are reached through that
        // receiver.
        GameObject recieverGO = gameObject;
        m_Container.LevelSelectPanelController.reciever = recieverGO;
        m_Container.topPanelController.reciever = recieverGO;
        m_Container.pregamePanelController.reciever = recieverGO;
        m_Container.restorePanelController.reciever = recieverGO;
        m_Container.winPanelController.reciever = recieverGO;
        m_Container.loosePanelController.reciever = recieverGO;
        m_Container.shopPanelController.reciever = recieverGO;
        m_Container.liveGiftPanelController.reciever = recieverGO;
        m_Container.paywallController.reciever = recieverGO;
        m_Container.paywallInactiveController.reciever = recieverGO;
        m_Container.rateController.reciever = recieverGO;
        m_Container.shareIslandController.reciever = recieverGO;
        m_Container.shareLevelController.reciever = recieverGO;
        m_Container.mapController.reciever = recieverGO;
        m_Container.roulleteController.reciever = recieverGO;
        m_Container.matchThreeMiniGamePanelController.reciever = recieverGO;
        m_Container.memoryPanelUIController.reciever = recieverGO;
        m_Container.socialNetworkSelectController.reciever = recieverGO;
        m_Container.socialNetworkShareController.reciever = recieverGO;
        m_Container.VKPrizeController.reciever = recieverGO;
    }

    /// <summary>
    /// Escape is ignored until OnGameFullStarted sets GameStarted, and also while the local lock is
    /// held.
    /// </summary>
    void Update() {
        if (!GameStarted || isBlocked)
            return;

        if (Input.GetKeyDown(KeyCode.Escape)) {
            // The map, restore and shop panels are checked in that order, and only the first
            // visible one gets the back press.
            if (m_Container.mapController.cachedGameObject.activeSelf)
                m_Container.mapController.OnBackPressed();
            else if (m_Container.restorePanelController.cachedGameObject.activeSelf)
                m_Container.restorePanelController.OnBackPressed();
            else if (m_Container.shopPanelController.cachedGameObject.activeSelf)
                m_Container.shopPanelController.OnBackPressed();
            else {
                // Otherwise every listed panel gets OnBackPressed. The next node is read before
                // the call because a handler may remove its own panel from the list, which would
                // cut the walk short.
                LinkedListNode<ParentUIController> node = _activePanels.First;
                while (node != null) {
                    LinkedListNode<ParentUIController> current = node;
                    node = current.Next;
                    current.Value.OnBackPressed();
                }

            }
        }
    }

    /// <summary>
    /// Registers for player-state and event-manager callbacks only once loading is done, removes
    /// the loader panel, and then enables Escape handling through GameStarted.
    /// </summary>
    public void OnGameFullStarted() {
        PlayerManager.instance.AddStateListener(this);
        EventManager.instance.AddListener(this);
        if (loaderPanel != null) {
            loaderPanel.cachedGameObject.SetActive(false);
            Destroy(loaderPanel.cachedGameObject);
            loaderPanel = null;
        }
        GameStarted = true;
    }

    /// <summary>
    /// Returns false for null or a panel already listed, so this path never adds a duplicate. Many
    /// methods below call AddLast directly and skip this check.
    /// </summary>
    public bool AddActivePanel(ParentUIController panel) {
        if (panel == null || _activePanels.Contains(panel))
            return false;
        _activePanels.AddLast(panel);
        return true;
    }

    /// <summary>
    /// Returns true only when the panel was actually in the list.
    /// </summary>
    public bool RemoveActivePanel(ParentUIController panel) {
        if (panel == null)
            return false;
        return _activePanels.Remove(panel);
    }

    /// <summary>
    /// Each handled scene clears the active list before showing its own panels. _currentScene is
    /// stored after the switch, even for a scene value with no case.
    /// </summary>
    public void ChangeScene(Manager.SceneTypeEnum sceneType) {
        switch (sceneType) {
            case Manager.SceneTypeEnum.Map: {
                    // Refreshes the lives display on the top panel and the restore panel before
                    // the map comes back.
                    OnLivesUpdated();
                    _activePanels.Clear();
                    m_Container.gamePanelController.gameObject.SetActive(false);
                    m_Container.gameBackgroundController.cachedGameObject.SetActive(false);

                    m_Container.topPanelController.PrepareForScene(sceneType);
                    m_Container.topPanelController.mode = TopPanelUIController.PanelMode.normal;
                    m_Container.topPanelController.cachedGameObject.SetActive(true);

                    m_Container.mapController.cachedGameObject.SetActive(true);
                    break;
                }
            case Manager.SceneTypeEnum.Game: {
                    _activePanels.Clear();
                    m_Container.gamePanelController.PrepareForGame();
                    m_Container.gamePanelController.cachedGameObject.SetActive(true);

                    m_Container.gameBackgroundController.ResetPanel();
                    m_Container.gameBackgroundController.cachedGameObject.SetActive(true);

                    // The game may begin only once the game panel's show animation finishes,
                    // because canStart is set in its callback.
                    m_Container.gamePanelController.OnDefaultShow(() => {
                        Manager.instance.GameManager.canStart = true;
                    });

                    m_Container.levelLoaderController.HideLoader(null);
                    // The game panel is the only listed panel, so it is the one that gets Escape
                    // in this scene.
                    _activePanels.AddLast(m_Container.gamePanelController);
                    break;
                }
            case Manager.SceneTypeEnum.Match3MiniGame:
            case Manager.SceneTypeEnum.MemoryMiniGame: {
                    _activePanels.Clear();
                    m_Container.gamePanelController.cachedGameObject.SetActive(false);
                    // With no mini-game manager, no mini-game panel is shown, yet _currentScene
                    // still takes the requested mini-game scene.
                    if (Manager.instance.miniGameManager == null)
                        break;

                    // The panel is picked from the manager's own type, not from the scene value
                    // passed in.
                    switch (Manager.instance.miniGameManager.type) {
                        case MiniGameType.Match3: {
                                m_Container.matchThreeMiniGamePanelController.PrepareForGame();
                                m_Container.matchThreeMiniGamePanelController.cachedGameObject.SetActive(true);

                                m_Container.matchThreeMiniGamePanelController.OnDefaultShow(null);
                                _activePanels.AddLast(m_Container.matchThreeMiniGamePanelController);
                            }
                            break;
                        case MiniGameType.Memory: {
                                m_Container.memoryPanelUIController.PrepareView();
                                m_Container.memoryPanelUIController.cachedGameObject.SetActive(true);

                                m_Container.memoryPanelUIController.OnDefaultShow(null);
                                _activePanels.AddLast(m_Container.memoryPanelUIController);
                            }
                            break;
                    }
                    break;
                }
        }
        _currentScene = sceneType;
    }

    public void OnMapLoaded() {
        // Offers the roulette once after startup, and only if the player state allows it.
        // _justStarted stays set when CanForceShowRoullete is false, so a later map load can still
        // open it.
        if (_justStarted && PlayerManager.instance.state.CanForceShowRoullete) {
            _justStarted = false;
            OnOpenRoulleteRequest();
        }
        // Hides a level loader that is still showing from an earlier transition.
        if (m_Container.levelLoaderController.gameObject.activeSelf)
            m_Container.levelLoaderController.HideLoader(null);
    }

    public void OnInAppPricesComming() {
        m_Container.shopPanelController.UpdateView();
    }

    /// <summary>
    /// Releases the EventManager lock taken by OnLevelEnded when there is no next level to move to.
    /// </summary>
    public void NextLevelNotFounded() {
        EventManager.instance.UnblockActivity(this);
    }

    /// <summary>
    /// Blurs the map and blocks EventManager activity in both outcomes. The map is hidden whether
    /// the win, lives-gift or lose panel is shown.
    /// </summary>
    public void OnLevelEnded(Level levelInfo, bool playerWin, bool needShowKeyGiving) {
        Manager.instance.SetMapBlur(true);

        if (playerWin) {
            EventManager.instance.BlockActivity(this);
            // Remembered for OnContinueGameRequest and OnCloseWinPanel.
            _needShowKeyGiving = needShowKeyGiving;
            m_Container.winPanelController.model = levelInfo;
            m_Container.winPanelController.gameObject.SetActive(true);
            m_Container.winPanelController.UpdateView();
            _activePanels.AddLast(m_Container.winPanelController);
        } else {
            EventManager.instance.BlockActivity(this);

            // A loss shows the lives-gift panel first when the state allows it. CloseLiveGiftPanel
            // then leads on to the lose panel.
            if (PlayerManager.instance.state.CanGiveLivesGift)
                ShowLiveGiftPanel(levelInfo);
            else
                ShowLosePanel(levelInfo.Id);
        }
        m_Container.mapController.cachedGameObject.SetActive(false);
    }

    void ShowLiveGiftPanel(Level level) {
        m_Container.liveGiftPanelController.cachedGameObject.SetActive(true);
        m_Container.liveGiftPanelController.LevelId = level.Id;
        m_Container.liveGiftPanelController.UpdateView();
        _activePanels.AddLast(m_Container.liveGiftPanelController);
    }

    /// <summary>
    /// LevelId is read from the gift panel after it is hidden, so the lose panel gets the same
    /// level the gift panel was showing.
    /// </summary>
    void CloseLiveGiftPanel() {
        m_Container.liveGiftPanelController.cachedGameObject.SetActive(false);
        _activePanels.Remove(m_Container.liveGiftPanelController);
        ShowLosePanel(m_Container.liveGiftPanelController.LevelId);
    }

    /// <summary>
    /// An id missing from Configuration.LEVELS leaves the lose panel's model null.
    /// OnLosePanelClosePressed then skips the island lookup and just returns to the map.
    /// </summary>
    void ShowLosePanel(int levelId) {
        Level level = null;
        Configuration.LEVELS.TryGetValue(levelId, out level);
        m_Container.loosePanelController.model = level;
        m_Container.loosePanelController.gameObject.SetActive(true);
        m_Container.loosePanelController.UpdateView();
        _activePanels.AddLast(m_Container.loosePanelController);
    }

    /// <summary>
    /// Unknown, null or locked levels are ignored with no state change. Otherwise the level-select
    /// panel is swapped for the pregame panel with the chosen level and its island.
    /// </summary>
    public void LevelSelected(int id) {
        if (isBlocked)
            return;

        Level levelInfo;
        if (!Configuration.LEVELS.TryGetValue(id, out levelInfo) || levelInfo == null)
            return;

        if (!levelInfo.isOpen)
            return;

        Island island = Configuration.GetIslandForLevel(levelInfo.Id);

        // The lock is taken only after every check has passed, so a rejected id leaves
        // EventManager unblocked.
        EventManager.instance.BlockActivity(this);
        Manager.instance.SetMapBlur(true);

        m_Container.mapController.cachedGameObject.SetActive(false);

        m_Container.pregamePanelController.Level = levelInfo;
        m_Container.pregamePanelController.Island = island;
        m_Container.pregamePanelController.gameObject.SetActive(true);
        m_Container.pregamePanelController.UpdateView();

        m_Container.LevelSelectPanelController.cachedGameObject.SetActive(false);
        // Removing a panel that is not listed does nothing. This is the case when the call comes
        // from OnRestartLevel or OnScrollingToLevel.
        _activePanels.Remove(m_Container.LevelSelectPanelController);

        _activePanels.AddLast(m_Container.pregamePanelController);
    }

    /// <summary>
    /// Reverses LevelSelected and goes back to the level-select panel, which shows its levels
    /// again. EventManager stays blocked because a panel is still open.
    /// </summary>
    public void OnPregamePanelClose() {
        if (isBlocked)
            return;

        m_Container.pregamePanelController.cachedGameObject.SetActive(false);

        _activePanels.Remove(m_Container.pregamePanelController);
        _activePanels.AddLast(m_Container.LevelSelectPanelController);

        m_Container.LevelSelectPanelController.cachedGameObject.SetActive(true);
        m_Container.LevelSelectPanelController.ForceShowLevels();
    }

    /// <summary>
    /// A time of zero or less selects at once. Otherwise the coroutine waits, for example 0.3 s
    /// with LEVEL_SELECTING_TIMER, and the delayed call re-checks isBlocked at that moment.
    /// </summary>
    void LevelSelected(int id, float time) {
        if (time <= 0)
            LevelSelected(id);
        else
            StartCoroutine(OnLevelSelection(id, time));
    }

    IEnumerator OnLevelSelection(int id, float time) {
        yield return new WaitForSeconds(time);
        LevelSelected(id);
    }

    /// <summary>
    /// Default islands open level selection. Paywall islands only scroll the map to themselves, and
    /// the paywall panel opens through OnPaywallSelected.
    /// </summary>
    public void OnIslandSelected(Island island) {
        if (isBlocked)
            return;

        if (island == null)
            return;

        switch (island.type) {
            case Island.IslandType.Default:
                OnDefaultIslandSelected(island);
                break;
            case Island.IslandType.Paywall:
                Manager.instance.mapManager.ScrollToIsland(island.id);
                break;
        }
    }

    void OnDefaultIslandSelected(Island island) {
        if (isBlocked || island == null)
            return;

        // Re-reads the island by id from Configuration and replaces the passed reference. A failed
        // lookup leaves whatever the out parameter holds, and the next check rejects null.
        Configuration.TryGetIsland(island.id, out island);

        if (island == null || !island.isOpen)
            return;

        EventManager.instance.BlockActivity(this);
        Manager.instance.SetMapBlur(true);
        m_Container.mapController.cachedGameObject.SetActive(false);

        m_Container.LevelSelectPanelController.gameObject.SetActive(true);
        m_Container.LevelSelectPanelController.SetData(island);
        _activePanels.AddLast(m_Container.LevelSelectPanelController);

        m_Container.mapController.cachedGameObject.SetActive(false);
    }

    /// <summary>
    /// Ignores anything but a paywall island whose key has not been given. Open paywalls use the
    /// active paywall panel and closed ones the inactive panel, and either one is added to the
    /// list.
    /// </summary>
    void OnPaywallSelected(Island island) {
        if (isBlocked || island == null || island.type != Island.IslandType.Paywall || island.keyIsGiven)
            return;

        EventManager.instance.BlockActivity(this);
        Manager.instance.SetMapBlur(true);

        ParentUIController paywallControllerToOpen = null;
        if (island.isOpen) {
            paywallControllerToOpen = m_Container.paywallController;
            m_Container.paywallController.UpdateView(island);
        } else {
            paywallControllerToOpen = m_Container.paywallInactiveController;
            m_Container.paywallInactiveController.UpdateView(island);
        }

        paywallControllerToOpen.cachedGameObject.SetActive(true);
        paywallControllerToOpen.OnDefaultShow(null);
        _activePanels.AddLast(paywallControllerToOpen);

        m_Container.mapController.cachedGameObject.SetActive(false);
        // Clears only the local lock. EventManager stays blocked until OnClosePaywallPanel or
        // OnCloseInactivePaywallPanel runs.
        instance.UnblockActivity();
    }

    void OnLevelSelectPanelClosePressed() {
        if (isBlocked)
            return;

        // Closing level selection with nothing else open removes blur and releases the
        // EventManager lock, handing control back to the map.
        m_Container.LevelSelectPanelController.gameObject.SetActive(false);
        RemoveActivePanel(m_Container.LevelSelectPanelController);
        m_Container.mapController.gameObject.SetActive(true);


        Manager.instance.SetMapBlur(false);
        EventManager.instance.UnblockActivity(null);
    }

    /// <summary>
    /// With enough energy the level starts. Otherwise the energy shop is forced open and the
    /// restore panel is bound to this level, so a later purchase can start it through
    /// OnStartLevelAfterBuyPanelsClosing.
    /// </summary>
    public void OnStartLevelAcceptPressed(int levelId) {
        if (isBlocked)
            return;

        if (Manager.instance.EnoughEnergyForLevel()) {
            OnStartingLevel(levelId);
        } else {
            Manager.instance.OnForceOpenEnergyShop();
            OnRestorePanelOpen(levelId);
        }
    }

    /// <summary>
    /// The local lock is held through the whole start sequence, so no other handler runs during the
    /// animation. It is cleared right before StartLevel.
    /// </summary>
    void OnStartingLevel(int levelId) {
        if (isBlocked)
            return;

        isBlocked = true;

        // With no energy item on the top panel to animate, the flight, background and loader steps
        // are skipped and the level starts at once. The top panel stays active in that branch.
        GameObject energyDropped = m_Container.topPanelController.GetLastActiveEnergyItem(true);

        if (energyDropped == null) {
            foreach(ParentUIController panel in _activePanels) {
                panel.cachedGameObject.SetActive(false);
            }
            _activePanels.Clear();
            Manager.instance.StartLevel(levelId);
            isBlocked = false;
            return;
        }

        // The game background is chosen by the island's number. A level with no island uses key 0.
        Island island = Configuration.GetIslandForLevel(levelId);
        if (island != null)
            m_Container.gameBackgroundController.Texture = PersonageBackgroundSelector.Instance.GetBackgroundByKey(island.number);
        else
            m_Container.gameBackgroundController.Texture = PersonageBackgroundSelector.Instance.GetBackgroundByKey(0);

        m_Container.energyDroppedItem.transform.position = energyDropped.transform.position;
        m_Container.energyDroppedItem.gameObject.SetActive(true);
        // The energy icon flies from the top panel to the drop point, the start particles play,
        // and the loader shows. In the loader's callback every listed panel and the top panel are
        // hidden, and then the level starts.
        m_Container.energyDroppedItem.DropTo(
            m_Container.energyDropTransform.position,
            () => {
                m_Container.energyDroppedItem.gameObject.SetActive(false);

                m_Container.startParticles.Play();

                m_Container.levelLoaderController.ShowLoader(() => {
                    foreach (ParentUIController panel in _activePanels) {
                        panel.cachedGameObject.SetActive(false);
                    }
                    _activePanels.Clear();
                    m_Container.topPanelController.gameObject.SetActive(false);
                    isBlocked = false;
                    Manager.instance.StartLevel(levelId);
                });
            },
            false
        );
    }

    /// <summary>
    /// Continuing from the win panel runs a pending key-giving animation first. Otherwise it moves
    /// on to the level after this one.
    /// </summary>
    void OnContinueGameRequest(int levelId) {
        if (isBlocked)
            return;

        if (_needShowKeyGiving) {
            OnShowKeyGiving(levelId, true);
        } else {
            OnSelectLevelAfter(levelId, true);
        }
    }

    /// <summary>
    /// Does nothing for a level with no island. Otherwise it closes the win panel and chains map
    /// animations: scroll to the island, show the key giving, then scroll with the key to the
    /// paywall. EventManager stays blocked until the last step.
    /// </summary>
    void OnShowKeyGiving(int levelId, bool openNextLevel) {
        if (isBlocked)
            return;

        Island island = Configuration.GetIslandForLevel(levelId);
        if (island == null) {
            return;
        }

        EventManager.instance.BlockActivity(null);

        m_Container.winPanelController.gameObject.SetActive(false);
        _activePanels.Remove(m_Container.winPanelController);

        Manager.instance.OnWinPanelClosed();

        Manager.instance.mapManager.ScrollToIsland(island.id,
            () => {
                Manager.instance.mapManager.ShowKeyGiving(island.id, 
                    () => {
                        ScrollWithKeyToPaywall(levelId, openNextLevel);
                    });
            }
        );
    }

    /// <summary>
    /// When the key reaches the paywall, a sound plays, EventManager is unblocked and the current
    /// paywall tries to open with keys. Then the next level is selected, with false because the win
    /// panel is already closed.
    /// </summary>
    void ScrollWithKeyToPaywall(int levelId, bool openNextLevel) {
        Manager.instance.mapManager.ScrollWithKeyToPaywall(
            () => {
                SoundManager.instance.OnKeyIsTaken();
                EventManager.instance.UnblockActivity(null);

                Island paywall = PlayerManager.instance.GetCurrentPaywall();
                if (paywall != null) {
                    OnPaywallTryOpen(paywall.id);
                }

                if (openNextLevel)
                    OnSelectLevelAfter(levelId, false);
            });
    }

    /// <summary>
    /// A next id of 0 means there is no later level, so only the win panel closes and it may show a
    /// pending share panel. Otherwise the win panel closes without sharing, and any pending share
    /// panel is shown before scrolling to the next level.
    /// </summary>
    public void OnSelectLevelAfter(int levelId, bool needDisabelWinPanel = true) {
        if (isBlocked)
            return;

        int nextId = Manager.instance.GetLevelAfter(levelId);
        if (nextId == 0) {
            if (needDisabelWinPanel)
                OnCloseWinPanel(0, true);
        } else {
            if (needDisabelWinPanel)
                OnCloseWinPanel(0, false);
            if (_needToShowSharePanel) {
                m_Container.mapController.cachedGameObject.SetActive(false);
                OnOpenSharePanel(() => {
                    m_Container.mapController.cachedGameObject.SetActive(true);
                    _needToShowSharePanel = false;
                    OnScrollingToLevel(nextId);
                });
            } else {
                OnScrollingToLevel(nextId);
            }
        }
    }

    /// <summary>
    /// A level with no island goes straight to LevelSelected. Otherwise the level-select panel
    /// animates to the level, and after the local lock is released the level is selected with a 0.3
    /// s delay.
    /// </summary>
    void OnScrollingToLevel(int levelId) {
        Island island = Configuration.GetIslandForLevel(levelId);

        Manager.instance.SetMapBlur(true);
        m_Container.mapController.cachedGameObject.SetActive(false);

        if (island == null) {
            LevelSelected(levelId);
            return;
        }

        EventManager.instance.BlockActivity(null);
        ShowLevelSelection(
            island,
            levelId,
            () => {
                UnblockActivity();
                LevelSelected(levelId, LEVEL_SELECTING_TIMER);
            }
        );
    }

    /// <summary>
    /// The panel is activated before SetData and ShowLevelSelect run. The callback is handed to
    /// ShowLevelSelect, which decides when it runs.
    /// </summary>
    void ShowLevelSelection(Island island, int levelId, System.Action callback) {
        m_Container.LevelSelectPanelController.cachedGameObject.SetActive(true);
        m_Container.LevelSelectPanelController.SetData(island, false);
        m_Container.LevelSelectPanelController.ShowLevelSelect(levelId, callback);
    }

    /// <summary>
    /// Restart goes back through LevelSelected to the pregame panel rather than starting directly,
    /// so OnStartLevelAcceptPressed still checks energy.
    /// </summary>
    public void OnRestartLevel(int levelId) {
        if (isBlocked)
            return;

        m_Container.loosePanelController.gameObject.SetActive(false);
        RemoveActivePanel(m_Container.loosePanelController);
        Manager.instance.OnLosePanelClosed();
        LevelSelected(levelId);
    }

    /// <summary>
    /// After a loss the map comes back, and the lost level's island selection reopens when it is
    /// known. Otherwise blur is removed and EventManager is unblocked.
    /// </summary>
    public void OnLosePanelClosePressed() {
        if (isBlocked)
            return;

        m_Container.loosePanelController.gameObject.SetActive(false);
        RemoveActivePanel(m_Container.loosePanelController);
        m_Container.mapController.cachedGameObject.SetActive(true);

        Manager.instance.OnLosePanelClosed();

        Island island = null;
        if (m_Container.loosePanelController.model != null)
            island = Configuration.GetIslandForLevel(m_Container.loosePanelController.model.Id);

        if (island != null)
            OnIslandSelected(island);
        else {
            Manager.instance.SetMapBlur(false);
            EventManager.instance.UnblockActivity(null);
        }
    }

    public void OnBackToMap() {
        if (isBlocked)
            return;
        // Releases the EventManager lock, hides every listed panel without animation, empties the
        // list and shows the clear map.
        EventManager.instance.UnblockActivity(this);
        foreach (ParentUIController panel in _activePanels) {
            panel.cachedGameObject.SetActive(false);
        }

        _activePanels.Clear();

        m_Container.mapController.cachedGameObject.SetActive(true);
        Manager.instance.SetMapBlur(false);
    }

    /// <summary>
    /// The match-3 mini-game uses its own panel's field. Every other scene, including the memory
    /// mini-game and the map, gets the main game panel's field.
    /// </summary>
    public Transform GetCenterFieldTransform() {
        Transform retVal =
        _currentScene == Manager.SceneTypeEnum.Match3MiniGame ?
        m_Container.matchThreeMiniGamePanelController.fieldCenterTransform
        : m_Container.gamePanelController.fieldCenterTransform;

        return retVal;
    }

    public Vector2 GetFieldScale() {
        Vector2 retVal =
        _currentScene == Manager.SceneTypeEnum.Match3MiniGame ?
        m_Container.matchThreeMiniGamePanelController.fieldSize
        : m_Container.gamePanelController.fieldSize;

        return retVal;
    }

    /// <summary>
    /// The top panel is activated before its show animation. The optional callback runs after that
    /// animation.
    /// </summary>
    public void OnShowTopPanel(Action callback = null) {
        m_Container.topPanelController.gameObject.SetActive(true);
        m_Container.topPanelController.OnSwitchShow(
            () => {
                if (callback != null)
                    callback();
            });
    }

    /// <summary>
    /// The top panel is deactivated only after its hide animation ends, and then the optional
    /// callback runs.
    /// </summary>
    public void OnHideTopPanel(Action callback = null) {
        m_Container.topPanelController.OnDefaultHide(
            () => {
                m_Container.topPanelController.gameObject.SetActive(false);
                if (callback != null)
                    callback();
            });
    }

    /// <summary>
    /// Level id 0 means there is no level to start after a purchase, which OnRestoreLivesIsBought
    /// checks.
    /// </summary>
    public void OnRestorePanelOpen() {
        OnRestorePanelOpen(0);
    }

    /// <summary>
    /// Three cases. If the shop is visible, it switches out while restore switches in. If no panel
    /// is listed, restore opens over the blurred map. Otherwise each listed panel hides before
    /// restore shows.
    /// </summary>
    void OnRestorePanelOpen(int levelId) {
        if (isBlocked)
            return;

        if (m_Container.restorePanelController.gameObject.activeSelf)
            return;

        EventManager.instance.BlockActivity(this);

        m_Container.restorePanelController.UpdateView(levelId);

        if (m_Container.mapController.gameObject.activeSelf)
            m_Container.mapController.gameObject.SetActive(false);

        if (m_Container.shopPanelController.gameObject.activeSelf) {
            isBlocked = true;
            m_Container.shopPanelController.OnSwitchHide(() => {
                m_Container.shopPanelController.gameObject.SetActive(false);
            });
            m_Container.restorePanelController.gameObject.SetActive(true);
            m_Container.restorePanelController.OnSwitchShow(() => {
                isBlocked = false;
            });
        } else {
            // Countdown example: with two listed panels the count starts at 2 and each hide
            // callback lowers it, so restore opens on the second callback. Null entries are
            // subtracted in the loop, and panels stay listed so closing restore can re-show them.
            int activatedCount = _activePanels.Count;

            if (activatedCount == 0) {
                Manager.instance.SetMapBlur(true);
                m_Container.restorePanelController.cachedGameObject.SetActive(true);
                m_Container.restorePanelController.OnDefaultShow(() => {
                    isBlocked = false;
                });
                return;
            }

            foreach (ParentUIController ap in _activePanels) {
                if (ap == null) {
                    --activatedCount;
                    continue;
                }

                isBlocked = true;
                ap.OnSwitchHide(() => {
                    --activatedCount;
                    if (activatedCount == 0) {
                        m_Container.restorePanelController.cachedGameObject.SetActive(true);
                        m_Container.restorePanelController.OnDefaultShow(() => {
                            isBlocked = false;
                        });
                    }
                    // Each panel is deactivated after its own hide animation. On the last callback
                    // the restore panel is activated just before that panel's deactivation.
                    ap.cachedGameObject.SetActive(false);
                });
            }
        }
    }

    public void OnShopPanelOpen() {
        OnShopPanelOpen(null);
    }

    /// <summary>
    /// The callback is stored on the shop controller and later handed on by OnBuyCoinPack. The
    /// opening steps mirror OnRestorePanelOpen, but the local lock is set before branching.
    /// </summary>
    public void OnShopPanelOpen(Manager.BuyDelegate callback) {
        if (isBlocked)
            return;

        if (m_Container.shopPanelController.gameObject.activeSelf)
            return;

        m_Container.shopPanelController.buyCallback = callback;
        EventManager.instance.BlockActivity(this);
        
        m_Container.shopPanelController.UpdateView();

        isBlocked = true;

        if (m_Container.mapController.gameObject.activeSelf)
            m_Container.mapController.gameObject.SetActive(false);

        if (m_Container.restorePanelController.gameObject.activeSelf) {
            m_Container.restorePanelController.OnSwitchHide(() => {
                m_Container.restorePanelController.gameObject.SetActive(false);
            });
            m_Container.shopPanelController.gameObject.SetActive(true);
            m_Container.shopPanelController.OnSwitchShow(() => {
                isBlocked = false;
            });
        } else {
            int activatedCount = _activePanels.Count;

            if (activatedCount == 0) {
                Manager.instance.SetMapBlur(true);
                m_Container.shopPanelController.gameObject.SetActive(true);
                m_Container.shopPanelController.OnDefaultShow(() => {
                    isBlocked = false;
                });
                return;
            }

            foreach (ParentUIController ap in _activePanels) {
                if (ap == null) {
                    --activatedCount;
                    continue;
                }

                ap.OnSwitchHide(() => {
                    --activatedCount;
                    if (activatedCount == 0) {
                        m_Container.shopPanelController.gameObject.SetActive(true);
                        m_Container.shopPanelController.OnDefaultShow(() => {
                            isBlocked = false;
                        });
                    }
                    ap.cachedGameObject.SetActive(false);
                });
            }
        }
    }

    /// <summary>
    /// The rate panel is offered only when this call actually opened the paywall with keys and the
    /// player state allows rating.
    /// </summary>
    public void OnPaywallTryOpen(int paywallId) {
        if (isBlocked)
            return;

        bool openedNow = Manager.instance.TryToOpenPaywalByKeys(paywallId);

        if (openedNow && PlayerManager.instance.state.CanRateGame)
            OnOpenRatePanel(true);
    }

    /// <summary>
    /// The immediate bool result goes to OnPaywallIsBought, and the same method is passed as the
    /// callback for a later result. It does nothing on false.
    /// </summary>
    public void OnBuyPaywall(int paywallId) {
        if (isBlocked)
            return;

        OnPaywallIsBought(Manager.instance.TryToBuyPaywal(paywallId, OnPaywallIsBought));
    }

    /// <summary>
    /// If friends can open the paywall and opening succeeds, the paywall closes and rating may
    /// follow. If friends cannot open it, the social share panel is listed and shown, and the local
    /// lock is released.
    /// </summary>
    void OnOpenPaywallByFriends(int paywallId)
    {
        if (isBlocked)
            return;

        if (PlayerManager.instance.CanOpenPaywallByFriends(paywallId))
        {
            if (PlayerManager.instance.TryToOpenPaywalByFriends(paywallId))
            {
                OnClosePaywallPanel();

                if (PlayerManager.instance.state.CanRateGame)
                    OnOpenRatePanel(true);
            }
        }
        else
        {
            m_Container.socialNetworkShareController.UpdateView();
            m_Container.socialNetworkShareController.cachedGameObject.SetActive(true);
            _activePanels.AddLast(m_Container.socialNetworkShareController);

            UnblockActivity();
        }
    }

    void UpdateFriendsInPaywall()
    {
        if (isBlocked)
            return;

        // The paywall view is refreshed only after the friend list has been updated.
        SocialManager.instance.UpdateFriends(() => {
            m_Container.paywallController.UpdateView();
        });
    }

    void ShareForFriend(SocialNetworkType networkType)
    {
        if (isBlocked)
            return;

        // The purchase loader stays visible while the post is pending. Only a successful post
        // closes the share panel and refreshes the remaining panels, so on failure it stays open.
        SetEnabledPurshareLoader(true);
        Manager.instance.SocialPost(SocialNetwork.PostingType.ShareForFriends, networkType, (isSucces) => {
            SetEnabledPurshareLoader(false);
            if (isSucces)
            {
                _activePanels.Remove(m_Container.socialNetworkShareController);
                m_Container.socialNetworkShareController.cachedGameObject.SetActive(false);

                foreach (ParentUIController controller in _activePanels)
                {
                    if (controller == null)
                    continue;

                    controller.UpdateView();
                }
            }
        });
    }

    void CancelShareForFriend()
    {
        if (isBlocked)
            return;

        // Closes the share panel without posting and refreshes every remaining panel, since what
        // they show may depend on it.
        _activePanels.Remove(m_Container.socialNetworkShareController);
        m_Container.socialNetworkShareController.cachedGameObject.SetActive(false);

        foreach (ParentUIController controller in _activePanels)
        {
            if (controller == null)
                continue;

            controller.UpdateView();
        }
    }

    void OnPaywallIsBought(bool boughtIsSuccess) {
        if (!boughtIsSuccess)
            return;

        // A successful purchase closes the paywall. If the shop is also open, the rate panel is
        // offered only after the shop finishes closing and EventManager is unblocked.
        OnClosePaywallPanel();

        if (m_Container.shopPanelController.cachedGameObject.activeSelf) {
            OnCloseShopPanel(() => {
                EventManager.instance.UnblockActivity(null);
                if (PlayerManager.instance.state.CanRateGame)
                    OnOpenRatePanel(true);
            });
        } else if (PlayerManager.instance.state.CanRateGame)
            OnOpenRatePanel(true);
    }

    public void OnRestoreLives() {
        if (isBlocked)
            return;

        OnRestoreLivesIsBought(Manager.instance.BuyRestoreLives(OnRestoreLivesIsBought));
    }

    void OnRestoreLivesIsBought(bool isBoughtSuccess) {
        if (!isBoughtSuccess)
            return;

        // A selected level id of 0 only closes whichever of restore or shop is visible, with
        // restore checked first. A nonzero id also tries to start that level once the panel has
        // closed.
        if (m_Container.restorePanelController.selectedLevelId == 0) {
            if (m_Container.restorePanelController.cachedGameObject.activeSelf)
                OnCloseRestorePanel();
            else if (m_Container.shopPanelController.cachedGameObject.activeSelf)
                OnCloseShopPanel();
        } else {
            if (m_Container.restorePanelController.cachedGameObject.activeSelf)
                OnCloseRestorePanel(OnStartLevelAfterBuyPanelsClosing);
            else if (m_Container.shopPanelController.cachedGameObject.activeSelf)
                OnCloseShopPanel(OnStartLevelAfterBuyPanelsClosing);
        }
    }

    /// <summary>
    /// Starts only if the pregame panel is still active with a level whose id is nonzero. It goes
    /// through OnStartLevelAcceptPressed, so energy is checked again.
    /// </summary>
    void OnStartLevelAfterBuyPanelsClosing() {
        if (m_Container.pregamePanelController.gameObject.activeSelf &&
            m_Container.pregamePanelController.Level != null &&
            m_Container.pregamePanelController.Level.Id != 0) {
            OnStartLevelAcceptPressed(m_Container.pregamePanelController.Level.Id);
        }
    }

    public void OnBuyCoinPack(int coinPackId) {
        if (isBlocked)
            return;

        // Passes on the callback stored when the shop was opened, or null when the plain overload
        // opened it.
        Manager.instance.BuyCoinPack(coinPackId, m_Container.shopPanelController.buyCallback);
    }

    public void OnRestoreExtendLives() {
        if (isBlocked)
            return;

        OnExtendLivesIsBought(Manager.instance.BuyRestoreExtendLives(OnExtendLivesIsBought));
    }

    void OnExtendLivesIsBought(bool isBoughtSuccess) {
        if (!isBoughtSuccess)
            return;

        // Same routing as OnRestoreLivesIsBought: id 0 only closes the panel, and a nonzero id
        // closes it and then tries to start the level.
        if (m_Container.restorePanelController.selectedLevelId == 0) {
            if (m_Container.restorePanelController.cachedGameObject.activeSelf)
                OnCloseRestorePanel();
            else if (m_Container.shopPanelController.cachedGameObject.activeSelf)
                OnCloseShopPanel();
        } else {
            if (m_Container.restorePanelController.cachedGameObject.activeSelf)
                OnCloseRestorePanel(OnStartLevelAfterBuyPanelsClosing);
            else if (m_Container.shopPanelController.cachedGameObject.activeSelf)
                OnCloseShopPanel(OnStartLevelAfterBuyPanelsClosing);
        }
    }

    public void OnCloseRestorePanel() {
        OnCloseRestorePanel(null);
    }

    /// <summary>
    /// After the restore panel hides, every listed panel is re-activated and switched in, and the
    /// callback runs once the last one reports. With no listed panels, both locks are released and
    /// the callback runs directly.
    /// </summary>
    void OnCloseRestorePanel(Action callback) {
        if (isBlocked)
            return;

        isBlocked = true;
        m_Container.restorePanelController.OnDefaultHide(() => {
            m_Container.restorePanelController.cachedGameObject.SetActive(false);

            // Countdown example: three listed panels start the count at 3, and the callback runs
            // on the third OnSwitchShow callback. In this branch the EventManager lock is left to
            // the panels now shown.
            int activatedCount = _activePanels.Count;

            if (_activePanels.Count > 0) {
                foreach (ParentUIController ap in _activePanels) {
                    if (ap == null) {
                        --activatedCount;
                        continue;
                    }

                    ap.cachedGameObject.SetActive(true);
                    ap.OnSwitchShow(() => {
                        --activatedCount;
                        if (activatedCount == 0) {
                            isBlocked = false;
                            if (callback != null)
                                callback();
                        }
                    });
                }

                return;
            } else if (activatedCount == 0)
                isBlocked = false;

            EventManager.instance.UnblockActivity(this);

            if (callback != null)
                callback();
        });

        // Runs straight away, not in the hide callback. On the map with nothing listed, blur is
        // removed and the map is shown while restore is still hiding.
        if (_activePanels.Count == 0 && _currentScene == Manager.SceneTypeEnum.Map) {
            Manager.instance.SetMapBlur(false);
            m_Container.mapController.cachedGameObject.SetActive(true);
        }
    }

    public void OnCloseShopPanel() {
        OnCloseShopPanel(null);
    }

    /// <summary>
    /// Same sequence as OnCloseRestorePanel, applied to the shop panel.
    /// </summary>
    public void OnCloseShopPanel(Action callback) {
        if (isBlocked)
            return;

        isBlocked = true;
        m_Container.shopPanelController.OnDefaultHide(() => {
            m_Container.shopPanelController.cachedGameObject.SetActive(false);

            int activatedCount = _activePanels.Count;

            if (_activePanels.Count > 0) {
                foreach (ParentUIController ap in _activePanels) {
                    if (ap == null) {
                        --activatedCount;
                        continue;
                    }

                    ap.cachedGameObject.SetActive(true);
                    ap.OnSwitchShow(() => {
                        --activatedCount;
                        if (activatedCount == 0) {
                            isBlocked = false;
                            if (callback != null)
                                callback();
                        }
                    });
                }

                return;
            } else if (activatedCount == 0)
                isBlocked = false;

            EventManager.instance.UnblockActivity(this);

            if (callback != null)
                callback();
        });


        if (_activePanels.Count == 0 && _currentScene == Manager.SceneTypeEnum.Map) {
            Manager.instance.SetMapBlur(false);
            m_Container.mapController.cachedGameObject.SetActive(true);
        }
    }

    public void OnCloseWinPanel(int levelId) {
        // The public overload allows a pending share panel to appear.
        OnCloseWinPanel(levelId, true);
    }

    /// <summary>
    /// Closes the win panel and releases EventManager. Then it shows a pending share panel when
    /// allowed, and runs key giving after the share panel closes. Otherwise it shows the map and
    /// runs key giving, island selection or just blur removal.
    /// </summary>
    void OnCloseWinPanel(int levelId, bool needToShowSharePanelIfNeeded) {
        if (isBlocked)
            return;

        Manager.instance.OnWinPanelClosed();

        m_Container.winPanelController.gameObject.SetActive(false);
        _activePanels.Remove(m_Container.winPanelController);
        EventManager.instance.UnblockActivity(null);

        if (needToShowSharePanelIfNeeded && _needToShowSharePanel) {
            Manager.instance.SetMapBlur(false);
            _needToShowSharePanel = false;
            m_Container.mapController.cachedGameObject.SetActive(false);
            OnOpenSharePanel(
                () => {
                    if (_needShowKeyGiving) {
                        OnShowKeyGiving(levelId, false);
                    }
                }
            );
        } else {
            m_Container.mapController.cachedGameObject.SetActive(true);

            if (_needShowKeyGiving) {
                Manager.instance.SetMapBlur(false);
                OnShowKeyGiving(levelId, false);
            } else {
                Island island = null;
                // A level id of 0 skips the island lookup and ends with blur removed.
                // OnSelectLevelAfter always passes 0 here.
                if (levelId != 0)
                    island = Configuration.GetIslandForLevel(levelId);
                if (island == null)
                    Manager.instance.SetMapBlur(false);
                else
                    OnIslandSelected(island);
            }
        }
    }

    public void OnClosePaywallPanel() {
        if (isBlocked)
            return;

        // Closing either paywall panel removes blur, drops it from the list, shows the map and
        // releases the EventManager lock.
        m_Container.paywallController.cachedGameObject.SetActive(false);
        Manager.instance.SetMapBlur(false);
        _activePanels.Remove(m_Container.paywallController);
        m_Container.mapController.cachedGameObject.SetActive(true);
        EventManager.instance.UnblockActivity(this);
    }

    public void OnCloseInactivePaywallPanel() {
        if (isBlocked)
            return;

        m_Container.paywallInactiveController.cachedGameObject.SetActive(false);
        Manager.instance.SetMapBlur(false);
        _activePanels.Remove(m_Container.paywallInactiveController);
        m_Container.mapController.cachedGameObject.SetActive(true);
        EventManager.instance.UnblockActivity(this);
    }

    /// <summary>
    /// Hides the top panel, then hides each listed panel and counts down. When the count reaches
    /// zero the rate panel shows and becomes the only listed panel.
    /// </summary>
    public void OnOpenRatePanel(bool needDisableBlur = true) {
        if (isBlocked)
            return;

        EventManager.instance.BlockActivity(null);

        int apCount = _activePanels.Count;
        // Callers pass false to keep the map blurred behind the rate panel.
        if (needDisableBlur)
            Manager.instance.SetMapBlur(false);

        OnHideTopPanel(null);
        m_Container.mapController.cachedGameObject.SetActive(false);

        foreach (ParentUIController ap in _activePanels) {
            if (ap == null) {
                --apCount;
                continue;
            }

            ap.OnDefaultHide(() => {
                ap.cachedGameObject.SetActive(false);

                --apCount;
                if (apCount == 0) {
                    m_Container.rateController.cachedGameObject.SetActive(true);
                    m_Container.rateController.OnDefaultShow(() => {
                        // Clears only the local lock. EventManager stays blocked until
                        // OnCloseRatePanel hides the panel.
                        instance.UnblockActivity();
                        _activePanels.Clear();
                        _activePanels.AddLast(m_Container.rateController);
                    });
                }
            });
        }

        // An empty list, or one holding only nulls, brings the count to zero before any callback,
        // so the rate panel shows at once.
        if (apCount == 0) {
            m_Container.rateController.gameObject.SetActive(true);
            m_Container.rateController.OnDefaultShow(() => {
                instance.UnblockActivity();
                _activePanels.Clear();
                _activePanels.AddLast(m_Container.rateController);
            });
        }
    }

    /// <summary>
    /// Brings the top panel back, and after the hide animation empties the list, shows the map and
    /// releases EventManager.
    /// </summary>
    void OnCloseRatePanel() {
        if (isBlocked)
            return;

        EventManager.instance.BlockActivity(null);
        OnShowTopPanel(null);
        m_Container.rateController.OnDefaultHide(() => {
            EventManager.instance.UnblockActivity(null);
            _activePanels.Clear();
            m_Container.mapController.cachedGameObject.SetActive(true);
            m_Container.rateController.cachedGameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Every rate-panel button closes it. Sending a message and opening the rate window also
    /// forward the request to Manager after the close starts.
    /// </summary>
    void OnRateLaterPressed() {
        OnCloseRatePanel();
    }

    void OnSendMessagePressed() {
        OnCloseRatePanel();
        Manager.instance.OnSendMessageRequest();
    }

    void OnRatePressed() {
        OnCloseRatePanel();
    }

    void OnOpenRate() {
        OnCloseRatePanel();
        Manager.instance.OnOpenRateWindowRequest();
    }

    /// <summary>
    /// Picks the panel from _shareType and stores the caller's callback for CloseSharePanelRequest.
    /// It then hides the top panel and every listed panel, using the same countdown as
    /// OnOpenRatePanel.
    /// </summary>
    void OnOpenSharePanel(System.Action callback) {
        if (isBlocked)
            return;

        switch (_shareType) {
            case ShareType.Island:
                _activeSharePanel = m_Container.shareIslandController;
                break;
            case ShareType.Level:
                _activeSharePanel = m_Container.shareLevelController;
                break;
        }

        if (_activeSharePanel == null)
            return;

        EventManager.instance.BlockActivity(null);

        _activeSharePanel.closeCallback = callback;
        _activeSharePanel.PrepareView();

        int apCount = _activePanels.Count;

        OnHideTopPanel(null);
        foreach (ParentUIController ap in _activePanels) {
            if (ap == null) {
                --apCount;
                continue;
            }

            ap.OnDefaultHide(() => {
                ap.cachedGameObject.SetActive(false);

                --apCount;
                if (apCount == 0) {
                    _activeSharePanel.cachedGameObject.SetActive(true);
                    _activeSharePanel.OnDefaultShow(() => {
                        instance.UnblockActivity();
                        _activePanels.Clear();
                        _activePanels.AddLast(_activeSharePanel);
                    });
                }
            });
        }

        // Shows at once when nothing had to be hidden, because the countdown never went above
        // zero.
        if (apCount == 0) {
            _activeSharePanel.cachedGameObject.SetActive(true);
            _activeSharePanel.OnDefaultShow(() => {
                instance.UnblockActivity();
                _activePanels.Clear();
                _activePanels.AddLast(_activeSharePanel);
            });
        }
    }

    /// <summary>
    /// After the hide animation the list is emptied and the stored closeCallback runs. Only then is
    /// _activeSharePanel cleared and the map shown.
    /// </summary>
    void CloseSharePanelRequest() {
        if (isBlocked)
            return;

        if (_activeSharePanel == null)
            return;

        EventManager.instance.BlockActivity(null);
        OnShowTopPanel(null);
        _activeSharePanel.OnDefaultHide(() => {
            EventManager.instance.UnblockActivity(null);
            _activePanels.Clear();
            _activeSharePanel.cachedGameObject.SetActive(false);

            if (_activeSharePanel.closeCallback != null)
                _activeSharePanel.closeCallback();
            _activeSharePanel = null;

            m_Container.mapController.cachedGameObject.SetActive(true);
        });
    }

    /// <summary>
    /// Opens only when the manager allows it. The roulette controller listens to player state while
    /// shown, and this object becomes the view's listener so RoulleteOnMove and RoulleteStoped
    /// arrive here.
    /// </summary>
    void OnOpenRoulleteRequest() {
        if (isBlocked)
            return;

        if (!Manager.instance.CanOpenRoullete)
            return;

        PlayerManager.instance.AddStateListener(m_Container.roulleteController);

        EventManager.instance.BlockActivity(null);
        Manager.instance.SetMapBlur(true);
        m_Container.mapController.cachedGameObject.SetActive(false);
        m_Container.roulleteController.cachedGameObject.SetActive(true);

        m_Container.roulleteController.roulleteViewController.Model = Manager.instance.GetRoulleteModel();
        m_Container.roulleteController.roulleteViewController.Listener = this;
        m_Container.roulleteController.roulleteViewController.UpdateView();

        // The panel is listed and the local lock released only after the show animation, so Escape
        // cannot reach a roulette that is still opening.
        m_Container.roulleteController.OnDefaultShow(() => {
            _activePanels.AddLast(m_Container.roulleteController);
            instance.UnblockActivity();
        });
    }

    void OnSwitchSoundRequest() {
        if (isBlocked)
            return;

        Manager.instance.SwitchSound();
    }

    public void OnShowMiniGameBackgroundRequest() {
        if (!m_Container.gameBackgroundController.cachedGameObject.activeSelf)
            return;

        // Only switches the game background to the mini-game look when that background is already
        // active.
        m_Container.gameBackgroundController.ShowMinigameBackground();
    }

    void OnCloseRoulleteRequest() {
        if (isBlocked)
            return;

        // Undoes OnOpenRoulleteRequest: it stops the player-state listening, detaches this object
        // as listener, delists the panel and shows the map after the hide animation.
        EventManager.instance.BlockActivity(null);

        PlayerManager.instance.RemoveStateListener(m_Container.roulleteController);

        Manager.instance.SetMapBlur(false);

        m_Container.roulleteController.OnDefaultHide(() => {
            m_Container.mapController.cachedGameObject.SetActive(true);
            m_Container.roulleteController.cachedGameObject.SetActive(false);

            m_Container.roulleteController.roulleteViewController.Listener = null;

            _activePanels.Remove(m_Container.roulleteController);
            EventManager.instance.UnblockActivity(null);
        });
    }

    /// <summary>
    /// Opens the network-select panel without blocking EventManager.
    /// </summary>
    void OnSocialNetworkConnectRequest() {
        if (isBlocked)
            return;

        m_Container.socialNetworkSelectController.gameObject.SetActive(true);
        _activePanels.AddLast(m_Container.socialNetworkSelectController);
    }

    /// SocialNetwork
    void OnSocialNetworkSelected(SocialNetworkType networkType) {
        // Undefined is ignored. The loader shows while the choice is processed, and the select
        // panel closes only if the chosen network's adapter reports a login. Otherwise it stays
        // open.
        if (networkType == SocialNetworkType.Undefined)
            return;

		SetEnabledPurshareLoader(true);
        Manager.instance.PlayerChooseNework(networkType, () => { 
            SocialNetworkAdapter adapter = SocialManager.instance.GetAdapterByType(networkType);
			SetEnabledPurshareLoader(false);
            if (adapter == null)
                return;

            if (adapter.isLoggedIn) {
                m_Container.socialNetworkSelectController.gameObject.SetActive(false);
                _activePanels.Remove(m_Container.socialNetworkSelectController);

                foreach (ParentUIController controller in _activePanels)
                {
                    if (controller == null)
                        continue;

                    controller.UpdateView();
                }
            }
        });
    }

    /// <summary>
    /// Sets the local lock and removes the select panel. With no panels left, only the EventManager
    /// lock is released. Otherwise only the local lock is released.
    /// </summary>
    void OnSocialSelectPanelCancelRequest() {
        if (isBlocked)
            return;
        
        BlockActivity();
        m_Container.socialNetworkSelectController.gameObject.SetActive(false);
        _activePanels.Remove(m_Container.socialNetworkSelectController);

        if (_activePanels.Count == 0) {
            EventManager.instance.UnblockActivity(null);
        } else {
            UnblockActivity();
        }
    }

    public void Shake(float time) {
        // Null entries in the shake controller array are skipped.
        for (int i = 0; i < m_GameFieldShakeControllers.Length; ++i) {
            if (m_GameFieldShakeControllers[i] == null)
                continue;

            m_GameFieldShakeControllers[i].Shake(time);
        }
    }

    public void OnCloseGameRequest() {
        Manager.instance.OnCloseApplicationRequest();
    }

    /// <summary>
    /// Gem selection goes to the main game panel or the match-3 mini-game panel. Other scenes
    /// ignore it.
    /// </summary>
    public void OnGemSelected() {
        switch (_currentScene) {
            case Manager.SceneTypeEnum.Game: {
                    m_Container.gamePanelController.OnGemSelected();
                } break;
            case Manager.SceneTypeEnum.Match3MiniGame: {
                    m_Container.matchThreeMiniGamePanelController.OnGemSelected();
                } break;
        }
    }

    /// <summary>
    /// Without a callback nothing is spawned. If the particle clone comes back null, the callback
    /// runs at once so the caller is never left waiting.
    /// </summary>
    public void GemGeneratedFromMoves(Vector2 pos, System.Action callback) {
        if (callback == null)
            return;

        GameObject g = Instantiate(m_Container.gamePanelController.stepParticleController.gameObject);
        if (g == null) {
            callback();
            return;
        }

        Transform gTransform = g.transform;
        Transform particleControllerTransform = m_Container.gamePanelController.stepParticleController.transform;

        // The clone takes the template's parent, position and scale, so it starts exactly where
        // the template sits.
        gTransform.parent = particleControllerTransform.parent;
        gTransform.position = particleControllerTransform.position;
        gTransform.localScale = particleControllerTransform.localScale;

        // The Vector2 widens to a Vector3 with z 0, then the UI camera turns the screen point into
        // the world point the particle flies to in 0.5 s.
        pos = m_UICamera.cachedCamera.ScreenToWorldPoint(pos);
        g.GetComponent<StepParticleController>().MoveToPoint(pos, 0.5f, true, callback);
    }

    public void UniteMinigameBonusGem(BonusGemViewController gemVC) {
        // Only the match-3 mini-game takes bonus gems, and a null view is ignored.
        if (_currentScene != Manager.SceneTypeEnum.Match3MiniGame)
            return;

        if (gemVC == null)
            return;

        m_Container.matchThreeMiniGamePanelController.UniteMinigameBonusGem(gemVC);
    }

    #region Events
    public void OnIslandOpened(Island island, bool justOpened) {
        // Only a default island that has just opened requests a share, and the island share
        // replaces any pending level share.
        if (island == null || island.type != Island.IslandType.Default || !justOpened)
            return;

        _needToShowSharePanel = true;
        _shareType = ShareType.Island;
    }

    public void OnLevelOpened() {

    }

    public void OnLevelCompleted(int levelID, int completeTryCount) {
        Debug.Log("OnLevelCompleted");

        // A pending island share takes priority, so level completions leave it alone.
        if (_needToShowSharePanel && _shareType == ShareType.Island)
            return;

        // A share is requested when the try count is above COMPLETE_TRY_COUNT_BEFORE_SHARE. For
        // example, with a limit of 3 a count of 4 raises it and a count of 3 does not.
        bool needShowSharePanel = !(completeTryCount <= Configuration.COMPLETE_TRY_COUNT_BEFORE_SHARE);

        if (needShowSharePanel) {
            _needToShowSharePanel |= needShowSharePanel;
            _shareType = ShareType.Level;
        }
    }

    public void OnUpdateLiveTime() {
        // The lives timer and the lives count refresh both the top panel and the restore panel, so
        // a visible restore panel stays current.
        m_Container.topPanelController.OnUpdateLiveTime();
        m_Container.restorePanelController.OnUpdateLiveTime();
    }

    public void OnLivesUpdated() {
        m_Container.topPanelController.OnLivesUpdated();
        m_Container.restorePanelController.OnLivesUpdated();
    }

    public void OnMoneyUpdated() {
        m_Container.topPanelController.OnMoneyUpdated();
    }

    public void OnUpdateRoulleteTimerEvent(DateTime roulleteCreateTime) {
        m_Container.mapController.OnUpdateRoulleteTime(roulleteCreateTime);
    }

    /// <summary>
    /// If the roulette panel is visible, it closes with its animation. Otherwise only a stale list
    /// entry is dropped.
    /// </summary>
    public void OnRoulleteOpenEvent() {
        m_Container.mapController.OnRoulleteOpened();
        if (m_Container.roulleteController.isActiveAndEnabled)
            OnCloseRoulleteRequest();
        else if (_activePanels.Contains(m_Container.roulleteController))
            _activePanels.Remove(m_Container.roulleteController);
    }

    public void OnSpellUpdatedEvent(int spellId) {
        
    }
    #endregion

    #region RoulleteDelegate

    public void OnRoulleteClosed() {
        OnCloseRoulleteRequest();
    }

    /// <summary>
    /// With a null callback no purchase is attempted. The callback runs only on success and is
    /// never called with false, and an open shop closes first.
    /// </summary>
    public void OnRespinRequest(Roullete roullete, System.Action<bool> callback) {
        if (callback == null)
            return;

        Manager.instance.TryToBuyRespinRoullete(roullete, (bool success) => {
            if (!success)
                return;

            if (m_Container.shopPanelController.cachedGameObject.activeSelf)
                OnCloseShopPanel();

            callback(success);
        });
    }

    public void OnItemAdded(RoulleteItem item) {
        Manager.instance.AddRoulleteItemRequest(item);
    }

    /// <summary>
    /// Money and energy fly to the top panel's drop points. Any other item type gets Vector3.zero.
    /// </summary>
    public Vector3 GetMovePositionForRoulleteItem(RoulleteItem.ItemType itemType) {
        Vector3 position = Vector3.zero;

        switch (itemType) {
            case RoulleteItem.ItemType.money:
                position = m_Container.topPanelController.moneyDropTransform.position;
                break;
            case RoulleteItem.ItemType.energy:
                position = m_Container.topPanelController.energyDropTransform.position;
                break;
        }

        return position;
    }

    /// <summary>
    /// Same mapping as for roulette items: money and energy go to the top panel's drop points, and
    /// other bonus types get Vector3.zero.
    /// </summary>
    public Vector3 GetMovePositionForMinigameBonus(MinigameBonus.BonusType bonusType) {
        Vector3 position = Vector3.zero;

        switch (bonusType) {
            case MinigameBonus.BonusType.money:
                position = m_Container.topPanelController.moneyDropTransform.position;
                break;
            case MinigameBonus.BonusType.energy:
                position = m_Container.topPanelController.energyDropTransform.position;
                break;
        }

        return position;
    }

    public IMemoryMiniGameManagerDelegate GetMemoryMiniGameDelegate() {
        // The memory panel controller acts as the memory mini-game's delegate.
        return m_Container.memoryPanelUIController;
    }

    #endregion
    #region RouleteViewControllerListener

    /// <summary>
    /// A spinning roulette holds the local lock, so no other panel handler runs mid-spin.
    /// </summary>
    public void RoulleteOnMove() {
        instance.BlockActivity();
    }

    /// <summary>
    /// Releases the spin lock and closes the roulette when its model allows no further spin.
    /// </summary>
    public void RoulleteStoped() {
        instance.UnblockActivity();
        if (!m_Container.roulleteController.roulleteViewController.Model.canRoulAgain) {
            OnCloseRoulleteRequest();
        }
    }

    #endregion

    /// <summary>
    /// Affects only the local isBlocked flag, never EventManager's lock.
    /// </summary>
    public void BlockActivity() {
        isBlocked = true;
    }

    public void UnblockActivity() {
        isBlocked = false;
    }

    public void SetEnabledPurshareLoader(bool isEnabled) {
        m_Container.purshareLoaderController.SetEnabled(isEnabled);
    }

    /// <summary>
    /// Shows the prize panel over the blurred map with EventManager blocked. The local lock is
    /// cleared after the show animation.
    /// </summary>
    public void OnAddMoneyFromVK(long moneyCount) {
        if (isBlocked)
            return;

        Manager.instance.SetMapBlur(true);
        EventManager.instance.BlockActivity(null);

        AddActivePanel(Container.VKPrizeController);
        Container.VKPrizeController.Prize = moneyCount;
        Container.VKPrizeController.cachedGameObject.SetActive(true);
        Container.VKPrizeController.OnSwitchShow(() => {
            UnblockActivity();
        });
        m_Container.mapController.gameObject.SetActive(false);
    }

    void OnCloseVKPrizeController() {
        if (isBlocked)
            return;

        // The panel is removed before OnBackToMap runs, so that method's loop does not deactivate
        // it before its own hide animation plays.
        RemoveActivePanel(Container.VKPrizeController);

        OnBackToMap();
        Container.VKPrizeController.OnSwitchHide(() => {
            Container.VKPrizeController.gameObject.SetActive(false);
        });
    }
}
