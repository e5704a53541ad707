/*
 * Runs the view side of a card-matching minigame. It binds card views to the card models that
 * MemoryMiniGameManager reports, flips and removes those views when the manager asks, and paces
 * the manager's ticks with coroutines. Awake indexes the views by grid position, and OnCardAdd
 * re-indexes each bound view by card id, which later calls use. A Tick from the manager starts a
 * loop: InnerTick gets a delay, waits, and repeats until the delay is negative. On a win it plays
 * the result clip, may fly the money counter to the top panel, then shows the loader and closes.
 * PrepareView should run before a round.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class MemoryPanelUIController : ParentUIController, IGameStateListener, IMemoryMiniGameManagerDelegate
{
    /// <summary>
    /// Seconds per manager time unit. Card flips last one unit, and InnerTick multiplies the
    /// manager's delay by it, so a delay of 3 waits 1.5 s.
    /// </summary>
    private static float TIME_UNIT = 0.5f;
    /// <summary>
    /// Pause in seconds after a win before the money counter starts moving toward the top panel.
    /// </summary>
    private static float TIME_SHOW_MONEY = 0.7f;

    /// <summary>
    /// Awake replaces this with the GUIManager card camera. It is enabled on show and disabled
    /// after hide or on final close.
    /// </summary>
    public Camera cardCamera;

    public Transform cardsPanel;
    public Transform infoPanel;

    public AudioSource aSource;

    public AudioClip blackMarkClip;

    public AudioClip winClip;

    #region Animation Names
    public string defaultShowAnimName;

    public string defaultHideAnimName;

    public string resultShowAnimName;
    #endregion

    #region Scoring
    public TextMesh scoreMesh;
    /// <summary>
    /// Moving copy of scoreMesh, used only for the money drop; Awake caches its CurveMover as
    /// mScoreMover.
    /// </summary>
    public TextMesh curveMoveScoreMesh;

    private CurveMover mScoreMover;
    #endregion

    #region View
    /// <summary>
    /// Card views set in the inspector; null entries are skipped both when indexing in Awake and
    /// when unbinding in Destroy.
    /// </summary>
    public List<MemoryCardViewController> cards;

    /// <summary>
    /// Built once in Awake from each view's position. OnCardAdd finds the view for a model through
    /// the model's point.
    /// </summary>
    private Dictionary<GamePoint, MemoryCardViewController> mCardsByGamePoint = new Dictionary<GamePoint, MemoryCardViewController>();

    /// <summary>
    /// Live map from model card id to its bound view. OnCardAdd fills it, OnCardRemove removes
    /// entries, and Destroy clears it; every flip and remove request goes through it.
    /// </summary>
    private Dictionary<int, MemoryCardViewController> mCardsByCardId = new Dictionary<int, MemoryCardViewController>();
    #endregion

    #region Private Propreties
    /// <summary>
    /// Set on the first Tick call and kept afterwards. InnerTick and OnCardSelected read it, so
    /// they depend on Tick having run at least once.
    /// </summary>
    private MemoryMiniGameManager mGameManager
    {
        get;
        set;
    }
    #endregion

    #region Public Propreties
    /// <summary>
    /// True while a tick loop is running. Tick sets it, and only a negative delay from the manager
    /// clears it.
    /// </summary>
    public bool IsProcessingMove
    {
        get;
        private set;
    }
    #endregion

    #region Proto ParentUIController
    /// <summary>
    /// The camera is enabled right away, not after the coroutine, so the cards render while the
    /// show clip plays.
    /// </summary>
    public override void OnDefaultShow(System.Action callback)
    {
        StartCoroutine(OnDefaultShowing(callback));
        cardCamera.gameObject.SetActive(true);
    }

    /// <summary>
    /// First waits for any play of this clip already running, then restarts it and waits for it to
    /// end before invoking the callback. The other show, hide and result coroutines follow the same
    /// pattern.
    /// </summary>
    private IEnumerator OnDefaultShowing(System.Action callback)
    {
        while (cachedAnimation.IsPlaying(defaultShowAnimName))
        {
            yield return null;
        }
        
        cachedAnimation.Play(defaultShowAnimName);
        
        while (cachedAnimation.IsPlaying(defaultShowAnimName))
        {
            yield return null;
        }
        
        if (callback != null)
        {
            callback();
        }
    }

    public override void OnDefaultHide(System.Action callback)
    {
        StartCoroutine(OnDefaultHiding(callback));
    }

    private IEnumerator OnDefaultHiding(System.Action callback)
    {
        while (cachedAnimation.IsPlaying(defaultHideAnimName))
        {
            yield return null;
        }

        cachedAnimation.Play(defaultHideAnimName);

        while (cachedAnimation.IsPlaying(defaultHideAnimName))
        {
            yield return null;
        }

        // The card camera turns off only once the hide clip has finished, so the cards stay
        // visible during it.
        cardCamera.gameObject.SetActive(false);

        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Used by the win handler; the callback runs only after the result clip ends.
    /// </summary>
    public void OnResultShow(System.Action callback)
    {
        StartCoroutine(OnResultShowing(callback));
    }

    private IEnumerator OnResultShowing(System.Action callback)
    {
        while (cachedAnimation.IsPlaying(resultShowAnimName))
        {
            yield return null;
        }

        cachedAnimation.Play(resultShowAnimName);

        while (cachedAnimation.IsPlaying(resultShowAnimName))
        {
            yield return null;
        }
        
        if (callback != null)
        {
            callback();
        }
    }

    #endregion

    #region Proto IGameStateListener
    /// <summary>
    /// Most listener events are ignored here; only collected points and a win change this panel.
    /// </summary>
    void IGameStateListener.OnUpdateTime(float time)
    { }

    void IGameStateListener.OnUpdateSteps(int steps)
    { }

    void IGameStateListener.OnUpdateScore(int score)
    { }

    /// <summary>
    /// Keeps the static score text current; OnDropMoneyToPanel later copies this text into the
    /// moving mesh.
    /// </summary>
    void IGameStateListener.OnPointsCollected(int collectedScore)
    {
        scoreMesh.text = collectedScore.ToString();
    }

    void IGameStateListener.OnUpdateThingCount(int collected, int needed)
    { }

    void IGameStateListener.OnUpdateCondition(float needed, float count, LevelCondition.ConditionType type)
    { }

    /// <summary>
    /// When the current minigame is a MemoryMiniGameManager, this shows the result clip. It then
    /// either drops the money, when state.money is above 0, or closes directly. The return stops
    /// the fallback path below from also running.
    /// </summary>
    void IGameStateListener.OnWin()
    {
        MemoryMiniGameManager mgm = Manager.instance.miniGameManager as MemoryMiniGameManager;

        if (mgm != null)
        {
            OnResultShow(
            ()=>
                {
                    if(mgm.state.money > 0)
                    {
                        // Money path: the win sound starts now, and after TIME_SHOW_MONEY the
                        // counter flies, then OnFinalClose runs.
                        StartCoroutine(WaitAndDropMoney(OnFinalClose));

                        SoundManager.instance.PlayOneShot(aSource, winClip);
                    }
                    else
                    {
                        OnFinalClose();
                    }
                }
            );
            
            return;
        }

        // Fallback for any other minigame manager: hide the panel, show the loader, then close
        // after a delay.
        OnDefaultHide(
        ()=>
            {
                GUIManager.instance.Container.levelLoaderController.ShowLoader(
                ()=>
                    {
                        StartCoroutine(CloseGameAfterTime());
                    }
                );
            }
        );
    }

    void IGameStateListener.OnLose(bool canBuySteps, bool canBuyStepsByAds)
    { }

    void IGameStateListener.OnSpellSelected(int spellID)
    { }

    void IGameStateListener.OnSpellUnselected()
    { }

    void IGameStateListener.OnCanBuySteps(bool canBuy)
    { }

    void IGameStateListener.OnLevelLoaded()
    { }

    void IGameStateListener.OnUniteGems(int unitedCount)
    { }

    void IGameStateListener.OnLittleTimeLeft()
    { }

    void IGameStateListener.OnBigTimeLeft()
    { }

    void IGameStateListener.OnTimerStop()
    { }

    void IGameStateListener.OnSpecialGemExplode()
    { }

    void IGameStateListener.OnNeedShowMiniGameConditions()
    { }

    void IGameStateListener.OnPLayerCompleteLevel()
    { }
    #endregion

    #region Proto IMemoryMiniGameManagerDelegate
    /// <summary>
    /// The manager is recorded only on the first call. A Tick that arrives while a loop is running
    /// is dropped, not queued.
    /// </summary>
    void IMemoryMiniGameManagerDelegate.Tick(MemoryMiniGameManager mgm)
    {
        if (mGameManager == null)
        {
            mGameManager = mgm;
        }

        if (IsProcessingMove)
        {
            return;
        }

        IsProcessingMove = true;

        InnerTick();
    }

    /// <summary>
    /// Cards with no point, or with no view at that point, are ignored. Otherwise the model is
    /// bound to the view and the view is indexed by id; a repeated id replaces the earlier entry.
    /// </summary>
    void IMemoryMiniGameManagerDelegate.OnCardAdd(MemoryGameCard card)
    {
        if ((card == null) || (card.point == null))
        {
            return;
        }

        MemoryCardViewController cardVC = null;
        mCardsByGamePoint.TryGetValue(card.point, out cardVC);

        if (cardVC == null)
        {
            return;
        }

        // Bind 2 VC & Model
        cardVC.model = card;

        mCardsByCardId[card.id] = cardVC;
    }

    /// <summary>
    /// Unknown ids are ignored. After the view handles its removal, the id leaves the map, so later
    /// flips of that id do nothing.
    /// </summary>
    void IMemoryMiniGameManagerDelegate.OnCardRemove(int id)
    {
        MemoryCardViewController cardVC = null;
        mCardsByCardId.TryGetValue(id, out cardVC);

        if (cardVC == null)
        {
            return;
        }

        cardVC.OnCardRemove();
        
        mCardsByCardId.Remove(id);
    }

    /// <summary>
    /// Unknown ids are ignored; the flip to the face lasts one TIME_UNIT.
    /// </summary>
    void IMemoryMiniGameManagerDelegate.FaceUpCard(int id)
    {
        MemoryCardViewController cardVC = null;
        mCardsByCardId.TryGetValue(id, out cardVC);

        if (cardVC == null)
        {
            return;
        }

        cardVC.ShowCardFace(TIME_UNIT);
    }

    void IMemoryMiniGameManagerDelegate.FaceDownCard(int id)
    {
        MemoryCardViewController cardVC = null;
        mCardsByCardId.TryGetValue(id, out cardVC);

        if (cardVC == null)
        {
            return;
        }

        cardVC.ShowCardBack(TIME_UNIT);
    }

    /// <summary>
    /// Plays the black-mark clip through this panel's AudioSource.
    /// </summary>
    void IMemoryMiniGameManagerDelegate.OnBlackMarkIsOpen()
    {
        SoundManager.instance.PlayOneShot(aSource, blackMarkClip);
    }

    /// <summary>
    /// Unbinds models from every non-null view and clears the id map. The position map stays,
    /// because it comes from the fixed layout built in Awake.
    /// </summary>
    void IMemoryMiniGameManagerDelegate.Destroy()
    {
        foreach(MemoryCardViewController card in cards)
        {
            if (card == null)
            {
                continue;
            }

            card.model = null;
        }

        mCardsByCardId.Clear();
    }
    #endregion
    
    #region Money
    /// <summary>
    /// Hides the static score and shows its moving copy at the same place with the same text. After
    /// the top panel opens, the copy moves to the money bonus target in 0.3 s. On arrival the copy
    /// is hidden, the round's money is added to the top panel, and the top panel hides before the
    /// callback runs.
    /// </summary>
    private void OnDropMoneyToPanel(System.Action callback)
    {
        curveMoveScoreMesh.transform.position = scoreMesh.transform.position;
        curveMoveScoreMesh.text = scoreMesh.text;

        curveMoveScoreMesh.gameObject.SetActive(true);
        scoreMesh.gameObject.SetActive(false);

        GUIManager.instance.OnShowTopPanel(
        ()=>
            {
                Vector3 targetPoint = GUIManager.instance.GetMovePositionForMinigameBonus(MinigameBonus.BonusType.money);
                
                mScoreMover.MoveTo(targetPoint,
                                   0.3f,
                ()=>
                    {
                        mScoreMover.gameObject.SetActive(false);

                        // The money amount is read from the current minigame manager when the copy
                        // arrives, not when the drop starts.
                        MemoryMiniGameManager mgm = Manager.instance.miniGameManager as MemoryMiniGameManager;
                        GUIManager.instance.Container.topPanelController.AddFakeMoney(mgm.state.money);

                        GUIManager.instance.OnHideTopPanel(callback);
                    },
                    false);
            }
        );
    }
    
    private IEnumerator WaitAndDropMoney(System.Action callback)
    {
        yield return new WaitForSeconds(TIME_SHOW_MONEY);
        OnDropMoneyToPanel(callback);
    }
    #endregion

    /// <summary>
    /// Once the loader is showing, the card camera is turned off and the delayed close begins.
    /// </summary>
    private void OnFinalClose()
    {
        GUIManager.instance.Container.levelLoaderController.ShowLoader(
        ()=>
            {
                cardCamera.gameObject.SetActive(false);
                StartCoroutine(CloseGameAfterTime());
            }
        );
    }

    /// <summary>
    /// Indexes views by viewPosition cast to int, so (2.7, 1.2) becomes point (2, 1). When two
    /// views truncate to the same point, the later one wins.
    /// </summary>
    void Awake()
    {
        cardCamera = GUIManager.instance.CardCamera.cachedCamera;

        for (int i = 0; i < cards.Count; i++)
        {
            if (cards[i] == null)
            {
                continue;
            }

            mCardsByGamePoint[new GamePoint((int)cards[i].viewPosition.x, (int)cards[i].viewPosition.y)] = cards[i];
        }

        mScoreMover = curveMoveScoreMesh.GetComponent<CurveMover>();
    }

    /// <summary>
    /// Unbinds the previous round's cards, registers for game state events, puts the score meshes
    /// back to their static state, and moves both panels to their local origin.
    /// </summary>
    public void PrepareView()
    {
        (this as IMemoryMiniGameManagerDelegate).Destroy();

        Manager.instance.miniGameManager.gameStateSender.AddStateListener(this);

        curveMoveScoreMesh.gameObject.SetActive(false);
        scoreMesh.gameObject.SetActive(true);

        cardsPanel.localPosition = Vector3.zero;
        infoPanel.localPosition  = Vector3.zero;
    }

    /// <summary>
    /// Each step advances the manager and gets a delay in time units. A negative delay ends the
    /// loop and clears IsProcessingMove; a delay of 2 waits 1 s, then steps again.
    /// </summary>
    private void InnerTick()
    { 
        float delay = mGameManager.Tick();

        if (delay < 0f)
        {
            IsProcessingMove = false;
            return;
        }

        StartCoroutine(WaitNextTick(TIME_UNIT * delay));
    }

    private IEnumerator WaitNextTick(float time)
    {
        yield return new WaitForSeconds(time);

        InnerTick();
    }

    /// <summary>
    /// Views with no model are ignored. When the manager accepts the selection, a step runs at once
    /// through InnerTick, without Tick's IsProcessingMove check.
    /// </summary>
    private void OnCardSelected(MemoryCardViewController cardVC)
    {
        if ((cardVC == null) || (cardVC.model == null))
        {
            return;
        }

        if(mGameManager.TickByCardSelection(cardVC.model))
        {
            InnerTick();
        }
    }

    /// <summary>
    /// Waits half a second, then deactivates the panel and asks Manager to close the minigame.
    /// </summary>
    private IEnumerator CloseGameAfterTime()
    {
        yield return new WaitForSeconds(0.5f);

        cachedGameObject.SetActive(false);
        Manager.instance.OnCloseMinigameRequest();
    }
}
