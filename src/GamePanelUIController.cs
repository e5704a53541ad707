/*
 * Drives the in-game HUD panel. PrepareForGame registers it as a game-state listener,
 * OnLevelLoaded fills its views, and it stays registered until CloseGameAfterTime removes it; in
 * between, the game manager's callbacks pass score, time, steps and conditions on to child panels.
 * Every transition is a coroutine on the shared cachedAnimation: wait for any running play of the
 * named clip, play it, wait again, then run the callback. Multi-step flows are therefore written
 * as nested callbacks. Purchase results branch on whether the shop panel is open, closing it
 * first. Losing, accepting exit, or winning without a mini-game ends in the level loader and a
 * delayed close request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Because this class implements IGameStateListener, it must be passed to AddStateListener before
/// any game-state callbacks reach it, and it must be removed with RemoveStateListener when the game
/// closes.
/// </summary>
public class GamePanelUIController : ParentUIController, IGameStateListener {
    /// <summary>
    /// These are language keys, not display text; OnLevelLoaded passes one of them to
    /// LanguageManager for the label next to the counter.
    /// </summary>
    private const string STEP_TEXT = "steps";
    private const string TIMER_TEXT = "left";

    /// <summary>
    /// FormerlySerializedAs keeps the values already saved under the old field names, so renaming
    /// these fields does not drop their scene references.
    /// </summary>
    [SerializeField, FormerlySerializedAs ("stepCountMesh")]
    private TextMesh m_StepCountMesh;

    [SerializeField, FormerlySerializedAs ("stepTextMesh")]
    private TextMesh m_StepTextMesh;

    /// <summary>
    /// Receives the remaining step count directly from OnUpdateSteps, while m_StepCountMesh is
    /// overwritten with a formatted time in OnUpdateTime.
    /// </summary>
    [SerializeField, FormerlySerializedAs ("stepCountView")]
    private GameStepCountView m_StepCountView;

    public UISprite completeTaskSprite;
    public String completedTaskSpriteName;
    public String uncompletedTaskSpriteName;

    public Vector2 fieldSize = new Vector2 (1104.0f, 1104.0f);
    public SpellListUIController spellListController;
    public SpellUsageDescUIController spellUsageDescUIController;
    public MovesEndPanelUIController movesEndPanelController;
    public MovesPanelUIController movesPanelController;
    public GameExitPanelUIController gameExitController;
    public SpellUsageInfoUIController spellUsageInfoController;

    public PointsPanelUIController pointsPanelController;
    public FriendGamePanelViewController friendPanelController;
    public TaskPanelController taskPanelController;

    public UISprite buyStepsButtonSprite;
    public String activeStepsButtonSpriteName;
    public String inactiveStepsButtonSpriteName;

    [SerializeField]
    private MiniGameRequestPanelUIController m_MiniGameRequestController;

    /// <summary>
    /// Shown behind the moves, out-of-moves and exit panels while they are open, and hidden again
    /// on every path that closes one of them.
    /// </summary>
    public GameObject moveBuyBackground;

    /// <summary>
    /// OnLevelLoaded sets this, and OnWin and the lose-confirm path clear it; Update reads it.
    /// </summary>
    private bool mCanUpdate;

    public Transform fieldCenterTransform;

    public StepParticleController stepParticleController;

    public GameObject missionContainer;
    public TextMesh missionMesh;

    public GameObject glowContainer;

    public static String MISSION_COMPLETE_TEXT = "mission_complete_text";

    /// <summary>
    /// Number of seconds CloseGameAfterTime waits before it asks the manager to close the game.
    /// </summary>
    public static float AFTER_LOSE_WAITING = 1f;

    //water
    [Header ("Water Parameters")]
    public WaterController waterController;

    /// <summary>
    /// These are clip names on cachedAnimation, one pair per transition; each coroutine below waits
    /// on and plays only its own clip.
    /// </summary>
    [Header ("Animations")]
    public String DefaultShowName;
    public String DefaultHideName;
    public String SwitchShowName;
    public String SwitchHideName;
    public String SpellMessageShowName;
    public String SpellMessageHideName;
    public String TopPanelShowName;
    public String TopPanelHideName;
    public String StepBackgroundShowName;
    public String StepBackgroundHideName;

    /// <summary>
    /// The public entry points only start coroutines and return at once; callers learn that a
    /// transition finished through the callback, which may be null.
    /// </summary>
    public override void OnDefaultShow (Action callback) {
        StartCoroutine (OnDefaultShowing (callback));
    }

    public override void OnDefaultHide (Action callback) {
        StartCoroutine (OnDefaultHiding (callback));
    }

    public override void OnSwitchShow (Action callback) {
        StartCoroutine (OnSwitchShowing (callback));
    }

    public override void OnSwitchHide (Action callback) {
        StartCoroutine (OnSwitchHiding (callback));
    }

    public void OnSpellMessageShow (Action callback) {
        StartCoroutine (OnSpellMessageShowing (callback));
    }

    public void OnSpellMessageHide (Action callback) {
        StartCoroutine (OnSpellMessageHiding (callback));
    }

    public void OnTopPanelShow (Action callback) {
        StartCoroutine (OnTopPanelShowing (callback));
    }

    public void OnTopPanelHide (Action callback) {
        StartCoroutine (OnTopPanelHiding (callback));
    }

    public void OnStepBackgroundShow (Action callback) {
        StartCoroutine (OnStepBackgroundShowing (callback));
    }

    public void OnStepBackgroundHide (Action callback) {
        StartCoroutine (OnStepBackgroundHiding (callback));
    }

    /// <summary>
    /// The first loop lets a play of the same clip that is already running finish before the clip
    /// is restarted; the second loop holds the callback until the new play ends.
    /// </summary>
    private IEnumerator OnDefaultShowing (Action callback) {
        while (this.cachedAnimation.IsPlaying (DefaultShowName))
            yield return null;

        this.cachedAnimation.Play (DefaultShowName);

        while (this.cachedAnimation.IsPlaying (DefaultShowName))
            yield return null;

        // Unpausing happens only after the show clip has finished, so the game does not run while
        // the panel is still animating in; OnSwitchShowing does the same.
        Manager.instance.SetGamePaused (false);

        if (callback != null)
            callback.Invoke ();
    }

    private IEnumerator OnDefaultHiding (Action callback) {
        while (this.cachedAnimation.IsPlaying (DefaultHideName))
            yield return null;

        this.cachedAnimation.Play (DefaultHideName);

        while (this.cachedAnimation.IsPlaying (DefaultHideName))
            yield return null;

        if (callback != null)
            callback.Invoke ();
    }

    private IEnumerator OnSwitchShowing (Action callback) {
        while (this.cachedAnimation.IsPlaying (SwitchShowName))
            yield return null;

        this.cachedAnimation.Play (SwitchShowName);

        while (this.cachedAnimation.IsPlaying (SwitchShowName))
            yield return null;

        Manager.instance.SetGamePaused (false);

        if (callback != null)
            callback.Invoke ();
    }

    /// <summary>
    /// Unlike the other hide routines, this one pauses the game before the clip starts, and it
    /// stays paused until a later default or switch show ends.
    /// </summary>
    private IEnumerator OnSwitchHiding (Action callback) {
        Manager.instance.SetGamePaused (true);

        while (this.cachedAnimation.IsPlaying (SwitchHideName))
            yield return null;

        this.cachedAnimation.Play (SwitchHideName);

        while (this.cachedAnimation.IsPlaying (SwitchHideName))
            yield return null;

        if (callback != null)
            callback.Invoke ();
    }

    private IEnumerator OnSpellMessageShowing (Action callback) {
        while (this.cachedAnimation.IsPlaying (SpellMessageShowName))
            yield return null;

        // The global top panel is put into money-only mode and shown before the spell-message clip
        // plays; OnSpellMessageHiding hides it again before its own clip.
        GUIManager.instance.Container.topPanelController.mode = TopPanelUIController.PanelMode.moneyOnly;
        GUIManager.instance.OnShowTopPanel (null);

        this.cachedAnimation.Play (SpellMessageShowName);

        while (this.cachedAnimation.IsPlaying (SpellMessageShowName))
            yield return null;

        if (callback != null)
            callback.Invoke ();
    }

    private IEnumerator OnSpellMessageHiding (Action callback) {
        while (this.cachedAnimation.IsPlaying (SpellMessageHideName))
            yield return null;

        GUIManager.instance.OnHideTopPanel (null);

        this.cachedAnimation.Play (SpellMessageHideName);

        while (this.cachedAnimation.IsPlaying (SpellMessageHideName))
            yield return null;

        if (callback != null)
            callback.Invoke ();
    }

    private IEnumerator OnTopPanelShowing (Action callback) {
        while (this.cachedAnimation.IsPlaying (TopPanelShowName))
            yield return null;

        this.cachedAnimation.Play (TopPanelShowName);

        while (this.cachedAnimation.IsPlaying (TopPanelShowName))
            yield return null;

        if (callback != null)
            callback.Invoke ();
    }

    private IEnumerator OnTopPanelHiding (Action callback) {
        while (this.cachedAnimation.IsPlaying (TopPanelHideName))
            yield return null;

        this.cachedAnimation.Play (TopPanelHideName);

        while (this.cachedAnimation.IsPlaying (TopPanelHideName))
            yield return null;

        if (callback != null)
            callback.Invoke ();
    }

    private IEnumerator OnStepBackgroundShowing (Action callback) {
        while (this.cachedAnimation.IsPlaying (StepBackgroundShowName))
            yield return null;

        this.cachedAnimation.Play (StepBackgroundShowName);

        while (this.cachedAnimation.IsPlaying (StepBackgroundShowName))
            yield return null;

        if (callback != null)
            callback.Invoke ();
    }

    private IEnumerator OnStepBackgroundHiding (Action callback) {
        while (this.cachedAnimation.IsPlaying (StepBackgroundHideName))
            yield return null;

        this.cachedAnimation.Play (StepBackgroundHideName);

        while (this.cachedAnimation.IsPlaying (StepBackgroundHideName))
            yield return null;

        if (callback != null)
            callback.Invoke ();
    }

    void Update () {
        if (!mCanUpdate)
            return;
    }

    /// <summary>
    /// This must run before the level starts. It registers the listener and resets every sub-panel
    /// to hidden. It also clears the friend panel with a null list and blanks the step label, which
    /// OnLevelLoaded refills later.
    /// </summary>
    public void PrepareForGame () {
        Manager.instance.GameManager.AddStateListener (this);

        this.spellUsageDescUIController.gameObject.SetActive (false);
        this.spellListController.UpdateView ();
        this.spellListController.gameObject.SetActive (true);
        this.spellListController.grid.gameObject.SetActive (true);

        this.movesPanelController.cachedGameObject.SetActive (false);
        this.movesEndPanelController.cachedGameObject.SetActive (false);
        this.gameExitController.cachedGameObject.SetActive (false);

        this.moveBuyBackground.gameObject.SetActive (false);

        // The null list clears the friend panel until GetUsersForLevel, started in OnLevelLoaded,
        // answers through OnUsersGetted.
        this.friendPanelController.UpdateView (null);
        this.m_StepTextMesh.text = String.Empty;
    }

    /// <summary>
    /// The users are passed on whatever isSuccess says.
    /// </summary>
    private void OnUsersGetted (bool isSuccess, IEnumerable<UserData> users) {
        friendPanelController.UpdateView (users);
    }

    /// <summary>
    /// Does nothing while the GUI is blocked or when no manager is given. Otherwise it blocks
    /// events and turns off the water effect, then hides this panel. Only after that hide does it
    /// hand the manager to the request panel and show it; events are unblocked once the request
    /// panel has finished showing.
    /// </summary>
    private void OnShowMiniGameSelection (MatchThreeManager gm) {
        if (GUIManager.instance.isBlocked || gm == null)
            return;

        EventManager.instance.BlockActivity (null);
        this.waterController.waterEffect.enabled = false;

        this.OnDefaultHide (() => {
            m_MiniGameRequestController.GameManager = gm;
            m_MiniGameRequestController.gameObject.SetActive (true);
            m_MiniGameRequestController.OnDefaultShow (() => { EventManager.instance.UnblockActivity (null); });
        });
    }

    /// <summary>
    /// The request panel is hidden only inside the advertisement callback, and its argument is not
    /// used. The mini-game background is then requested, the panel is turned off, and the stored
    /// GameManager starts the mini-game request.
    /// </summary>
    private void OnPlayMinigameButtonPressed () {
        Manager
            .instance
            .ShowAdvertisement ((obj) => {
                m_MiniGameRequestController
                    .OnDefaultHide (() => {
                        GUIManager.instance.OnShowMiniGameBackgroundRequest ();
                        m_MiniGameRequestController.cachedGameObject.SetActive (false);
                        m_MiniGameRequestController.GameManager.StartMiniGameRequest ();
                    });
            });
    }

    /// <summary>
    /// Uses the GameManager that OnShowMiniGameSelection stored on the request panel, so it assumes
    /// that method has already run.
    /// </summary>
    private void OnCancelMinigameButtonPressed () {
        m_MiniGameRequestController.OnDefaultHide (() => {
            m_MiniGameRequestController.cachedGameObject.SetActive (false);
            m_MiniGameRequestController.GameManager.CancelMiniGameRequest ();
        });
    }

    /// <summary>
    /// The two buy buttons on the out-of-moves panel differ only in the purchase call; both report
    /// to OnExtraMovesIsBoughtAfterLose.
    /// </summary>
    private void OnBuyDefaultStepAfterLosePressed () {
        if (GUIManager.instance.isBlocked)
            return;

        Manager.instance.BuyExtraMoves (OnExtraMovesIsBoughtAfterLose);
    }

    private void OnBuyByAdsStepAfterLosePressed () {
        if (GUIManager.instance.isBlocked)
            return;

        Manager.instance.BuyByAdsExtraMoves (OnExtraMovesIsBoughtAfterLose);
    }

    /// <summary>
    /// A failed purchase leaves the out-of-moves panel open. When the shop panel was opened during
    /// the purchase, the moves panel's active entry is removed and the step background hidden here.
    /// The shop is then closed, and OnHideMovesEndPanelAfterShop finishes without animating the
    /// moves panel out.
    /// </summary>
    private void OnExtraMovesIsBoughtAfterLose (Boolean isBoughtSuccess) {
        if (!isBoughtSuccess)
            return;

        if (GUIManager.instance.Container.shopPanelController.cachedGameObject.activeSelf) {
            GUIManager.instance.RemoveActivePanel (movesEndPanelController);
            OnStepBackgroundHide (null);
            GUIManager.instance.OnCloseShopPanel (OnHideMovesEndPanelAfterShop);
        } else {
            GUIManager.instance.BlockActivity ();
            OnHideMovesEndPanelAfterBuy ();
        }
    }

    /// <summary>
    /// Order: hide the global top panel and play this panel's top-panel show clip. Next, animate
    /// the out-of-moves panel out, restore normal top-panel mode and hand the active-panel entry
    /// back to this panel. Last, turn off the background and the sub-panel and unblock events.
    /// </summary>
    private void OnHideMovesEndPanelAfterBuy () {
        GUIManager.instance.OnHideTopPanel (null);
        OnTopPanelShow (() => {
            movesEndPanelController
                .OnDefaultHide (() => {
                    GUIManager.instance.Container.topPanelController.mode = TopPanelUIController.PanelMode.normal;
                    GUIManager.instance.RemoveActivePanel (movesEndPanelController);
                    GUIManager.instance.AddActivePanel (this);

                    moveBuyBackground.SetActive (false);
                    movesEndPanelController.gameObject.SetActive (false);

                    EventManager.instance.UnblockActivity (null);
                });
        });
    }

    /// <summary>
    /// Takes the same closing steps as OnHideMovesEndPanelAfterBuy but does not animate the
    /// out-of-moves panel, whose active entry was already removed before the shop closed.
    /// </summary>
    private void OnHideMovesEndPanelAfterShop () {
        EventManager.instance.BlockActivity (null);
        GUIManager.instance.OnHideTopPanel (null);

        OnTopPanelShow (() => {
            GUIManager.instance.Container.topPanelController.mode = TopPanelUIController.PanelMode.normal;
            GUIManager.instance.AddActivePanel (this);

            moveBuyBackground.SetActive (false);
            movesEndPanelController.gameObject.SetActive (false);

            EventManager.instance.UnblockActivity (null);
        });
    }

    /// <summary>
    /// Confirming the loss: input is blocked, and the out-of-moves panel hide and the
    /// step-background hide start together. The top panel comes back only after the step background
    /// has finished. Panels are then restored and events blocked again. Last, the game panel hides,
    /// the loader appears and the delayed close starts.
    /// </summary>
    private void OnLooseButtonPressed () {
        if (GUIManager.instance.isBlocked)
            return;

        // Clearing this flag here matches OnWin, so Update returns at once for the rest of the
        // session.
        mCanUpdate = false;
        GUIManager.instance.BlockActivity ();
        GUIManager.instance.OnHideTopPanel (null);
        movesEndPanelController.OnDefaultHide (null);
        OnStepBackgroundHide (() => {
            OnTopPanelShow (() => {
                GUIManager.instance.Container.topPanelController.mode = TopPanelUIController.PanelMode.normal;
                GUIManager.instance.RemoveActivePanel (movesEndPanelController);
                GUIManager.instance.AddActivePanel (this);

                moveBuyBackground.SetActive (false);
                movesEndPanelController.gameObject.SetActive (false);

                EventManager.instance.BlockActivity (null);

                // Events are left blocked; CloseGameAfterTime blocks them again and unblocks them
                // only just before the close request.
                OnDefaultHide (() => GUIManager.instance.Container.levelLoaderController.ShowLoader (() => StartCoroutine (CloseGameAfterTime ())));
            });
        });
    }

    /// <summary>
    /// Also reached through OnBackPressed. It hides this panel's top section first, then shows the
    /// background, step background and exit panel; when the exit panel finishes showing, the
    /// active-panel entry moves to it and the GUI unblocks.
    /// </summary>
    private void OnExitButtonPressed () {
        if (GUIManager.instance.isBlocked)
            return;

        EventManager.instance.BlockActivity (null);

        OnTopPanelHide (() => {
            moveBuyBackground.SetActive (true);
            gameExitController.cachedGameObject.SetActive (true);
            OnStepBackgroundShow (null);

            gameExitController.OnDefaultShow (() => {
                GUIManager.instance.RemoveActivePanel (this);
                GUIManager.instance.AddActivePanel (gameExitController);
                GUIManager.instance.UnblockActivity ();
            });
        });
    }

    /// <summary>
    /// Three transitions start together here: the step-background hide, the top-panel show and the
    /// exit-panel hide. Only the exit-panel hide callback goes on to hide the game panel and start
    /// the loader and delayed close.
    /// </summary>
    private void OnExitAcceptButtonPressed () {
        if (GUIManager.instance.isBlocked)
            return;

        GUIManager.instance.BlockActivity ();

        OnStepBackgroundHide (() => {
            moveBuyBackground.SetActive (false);
        });
        OnTopPanelShow (null);
        gameExitController.OnDefaultHide (() => {
            GUIManager.instance.RemoveActivePanel (gameExitController);
            GUIManager.instance.AddActivePanel (this);
            gameExitController.cachedGameObject.SetActive (false);

            EventManager.instance.BlockActivity (null);
            OnDefaultHide (() => GUIManager.instance.Container.levelLoaderController.ShowLoader (() => StartCoroutine (CloseGameAfterTime ())));
        });
    }

    /// <summary>
    /// The public overload is for button events and always unblocks events once the exit panel is
    /// gone.
    /// </summary>
    public void OnExitDeclineButtonPressed () {
        OnExitDeclineButtonPressed (true);
    }

    /// <summary>
    /// OnSpecialGemExplode passes false so that events stay blocked after the exit panel closes.
    /// The isBlocked guard still applies, which is why that caller unblocks the GUI first.
    /// </summary>
    private void OnExitDeclineButtonPressed (Boolean needUnblockActivity) {
        if (GUIManager.instance.isBlocked)
            return;

        GUIManager.instance.BlockActivity ();

        OnStepBackgroundHide (() => {
            moveBuyBackground.SetActive (false);
        });

        gameExitController.OnDefaultHide (() => {
            GUIManager.instance.RemoveActivePanel (gameExitController);
            GUIManager.instance.AddActivePanel (this);
            gameExitController.cachedGameObject.SetActive (false);

            if (needUnblockActivity)
                EventManager.instance.UnblockActivity (null);

            OnTopPanelShow (null);
        });
    }

    /// <summary>
    /// Takes a Spell, unlike the public int overload, which only swaps the description panel for
    /// the grid. Null or a blocked GUI does nothing. The spell becomes the info panel's model,
    /// which the accept and decline handlers read later. The spell list hides after the message has
    /// shown.
    /// </summary>
    private void OnSpellSelected (Spell spell) {
        if (GUIManager.instance.isBlocked || spell == null)
            return;

        EventManager.instance.BlockActivity (null);
        this.spellUsageInfoController.model = spell;
        this.spellUsageInfoController.UpdateView ();

        OnSpellMessageShow (() => {    
            this.spellListController.gameObject.SetActive (false);
            EventManager.instance.UnblockActivity (null);
        });
    }

    /// <summary>
    /// Re-shows the spell list and reads the spell id from the info panel's model.
    /// OnSpellUsageIsConfirmed receives the return value of TryToEnableSpellInGame and is also
    /// passed as that call's callback.
    /// </summary>
    private void OnSpellUsageAccepted () {
        if (GUIManager.instance.isBlocked)
            return;

        this.spellListController.gameObject.SetActive (true);
        Int32 id = this.spellUsageInfoController.model.id;

        OnSpellUsageIsConfirmed (Manager.instance.TryToEnableSpellInGame (id, OnSpellUsageIsConfirmed));
    }

    /// <summary>
    /// A false result leaves everything as it is. When the shop is open, this panel leaves the
    /// active list and the shop is closed, with OnCloseSpellAfterShop taking over; otherwise the
    /// spell is activated at once and the message hidden.
    /// </summary>
    private void OnSpellUsageIsConfirmed (Boolean isCanUse) {
        if (!isCanUse)
            return;

        spellListController.UpdateView ();

        if (GUIManager.instance.Container.shopPanelController.cachedGameObject.activeSelf) {
            GUIManager.instance.RemoveActivePanel (this);
            GUIManager.instance.OnCloseShopPanel (OnCloseSpellAfterShop);
        } else {
            OnCloseSpellAfterBuy ();
        }
    }

    private void OnCloseSpellAfterBuy () {
        EventManager.instance.BlockActivity (null);
        Manager.instance.GameManager.OnActivateSpellRequest (spellUsageInfoController.model.id);

        OnSpellMessageHide (() => {
            EventManager.instance.UnblockActivity (null);
        });
    }

    /// <summary>
    /// After the shop closes, this panel goes back on the active list and is re-enabled. The spell
    /// request is sent before the default show, and the show then unpauses the game and unblocks
    /// events.
    /// </summary>
    private void OnCloseSpellAfterShop () {
        GUIManager.instance.BlockActivity ();
        GUIManager.instance.OnHideTopPanel (null);
        GUIManager.instance.AddActivePanel (this);
        this.cachedGameObject.SetActive (true);

        Manager.instance.GameManager.OnActivateSpellRequest (spellUsageInfoController.model.id);

        OnDefaultShow (() => {
            EventManager.instance.UnblockActivity (null);
        });
    }

    /// <summary>
    /// Only the message is hidden, and the spell list is turned back on before the clip plays; no
    /// spell request is made.
    /// </summary>
    private void OnSpellUsageDelcined () {
        if (GUIManager.instance.isBlocked)
            return;

        EventManager.instance.BlockActivity (null);

        this.spellListController.gameObject.SetActive (true);
        OnSpellMessageHide (() => {
            EventManager.instance.UnblockActivity (null);
        });
    }

    /// <summary>
    /// Returns when the GUI is blocked or CanBuyStep(false) refuses. Before this panel's top
    /// section hides, the global top panel is put into money-only mode. The moves panel is then
    /// shown, and it takes the active-panel entry once its show finishes.
    /// </summary>
    private void OnAddMovesButtonPressed () {
        if (GUIManager.instance.isBlocked || !Manager.instance.GameManager.CanBuyStep (false))
            return;

        EventManager.instance.BlockActivity (null);

        movesPanelController.UpdateView ();
        GUIManager.instance.Container.topPanelController.mode = TopPanelUIController.PanelMode.moneyOnly;
        GUIManager.instance.OnShowTopPanel (null);

        OnTopPanelHide (() => {
            this.moveBuyBackground.SetActive (true);
            OnStepBackgroundShow (null);
            this.movesPanelController.gameObject.SetActive (true);

            movesPanelController.OnDefaultShow (() => {
                GUIManager.instance.RemoveActivePanel (this);
                GUIManager.instance.AddActivePanel (movesPanelController);
                GUIManager.instance.UnblockActivity ();
            });
        });
    }

    /// <summary>
    /// Parameterless form for button events; OnSpecialGemExplode calls the Boolean overload with
    /// false instead.
    /// </summary>
    private void OnCloseMovesPanelButtonPressed () {
        OnCloseMovesPanelButtonPressed (true);
    }

    /// <summary>
    /// The moves-panel hide and the step-background hide start together. Panels are restored only
    /// after the step background and then the top panel have finished. needUnblockActivity decides
    /// whether events end up unblocked.
    /// </summary>
    private void OnCloseMovesPanelButtonPressed (Boolean needUnblockActivity) {
        if (GUIManager.instance.isBlocked)
            return;

        GUIManager.instance.BlockActivity ();
        GUIManager.instance.OnHideTopPanel (null);
        movesPanelController.OnDefaultHide (null);
        OnStepBackgroundHide (() => {
            OnTopPanelShow (() => {
                GUIManager.instance.Container.topPanelController.mode = TopPanelUIController.PanelMode.normal;
                GUIManager.instance.RemoveActivePanel (movesPanelController);
                GUIManager.instance.AddActivePanel (this);

                this.moveBuyBackground.SetActive (false);
                this.movesPanelController.gameObject.SetActive (false);

                if (needUnblockActivity)
                    EventManager.instance.UnblockActivity (null);
            });
        });
    }
    private void OnBuyMovesButtonPressed () {
        if (GUIManager.instance.isBlocked)
            return;

        Manager.instance.BuyExtraMoves (OnExtraMovesIsBought);
    }

    /// <summary>
    /// Same branching as OnExtraMovesIsBoughtAfterLose, but for the moves panel opened from the
    /// add-moves button during play.
    /// </summary>
    private void OnExtraMovesIsBought (Boolean isBoughtSuccess) {
        if (!isBoughtSuccess)
            return;

        if (GUIManager.instance.Container.shopPanelController.cachedGameObject.activeSelf) {
            GUIManager.instance.RemoveActivePanel (movesPanelController);
            OnStepBackgroundHide (null);
            GUIManager.instance.OnCloseShopPanel (OnHideMovesPanelAfterShop);
        } else {
            OnHideMovesPanelAfterBuy ();
        }
    }

    /// <summary>
    /// Blocks the GUI itself because OnExtraMovesIsBought calls it directly. Its ordering matches
    /// OnHideMovesEndPanelAfterBuy.
    /// </summary>
    private void OnHideMovesPanelAfterBuy () {
        GUIManager.instance.BlockActivity ();
        GUIManager.instance.OnHideTopPanel (null);

        OnTopPanelShow (() => {
            movesPanelController
                .OnDefaultHide (() => {
                    GUIManager.instance.Container.topPanelController.mode = TopPanelUIController.PanelMode.normal;
                    GUIManager.instance.RemoveActivePanel (movesPanelController);
                    GUIManager.instance.AddActivePanel (this);

                    moveBuyBackground.SetActive (false);
                    movesPanelController.gameObject.SetActive (false);

                    EventManager.instance.UnblockActivity (null);
                });
        });
    }

    private void OnHideMovesPanelAfterShop () {
        EventManager.instance.BlockActivity (null);
        GUIManager.instance.OnHideTopPanel (null);

        OnTopPanelShow (() => {
            GUIManager.instance.Container.topPanelController.mode = TopPanelUIController.PanelMode.normal;
            GUIManager.instance.AddActivePanel (this);

            this.moveBuyBackground.SetActive (false);
            this.movesPanelController.gameObject.SetActive (false);

            EventManager.instance.UnblockActivity (null);
        });
    }

    /// <summary>
    /// Undoes the int OnSpellSelected overload: the description panel hides and the spell grid
    /// shows again.
    /// </summary>
    public void OnGemSelected () {
        this.spellUsageDescUIController.gameObject.SetActive (false);
        this.spellListController.grid.gameObject.SetActive (true);
    }

    /// <summary>
    /// Turns seconds remaining into an "m:ss" label, rounded up to the next whole second. With zero
    /// or less it shows "0:00".
    /// </summary>
    public void OnUpdateTime (Single time) {
        Int32 minute = 0;
        Int32 seconds = 0;
        if (time > 0.0f) {
            // The cast applies before the division, so 125.4 gives 125 / 60 = 2 minutes and
            // seconds 125 - 120 + 1 = 6, which displays "2:06".
            minute = (Int32) time / 60;
            seconds = (Int32) time - (minute * 60) + 1;
        }

        // The +1 can reach 60. For example, 59.5 gives 0 minutes and 60 seconds, which becomes 1
        // minute and 0 seconds, displayed "1:00".
        minute += (seconds == 60) ? 1 : 0;
        seconds = (seconds == 60) ? 0 : seconds;

        // Width 1 lets minutes grow without padding, and the "00" format always shows two digits
        // for seconds.
        this.m_StepCountMesh.text = String.Format ("{0,1:0}:{1,2:00}", minute, seconds);

        // Water levels drive the points panel and water from the timer, matching the Time
        // calculation type that OnLevelLoaded chooses.
        if (Manager.instance.GameManager.WaterIsEnabled) {
            pointsPanelController.OnUpdateTime (time);
            this.waterController.OnUpdateTime (time);
        }
    }

    public void OnUpdateSteps (Int32 steps) {
        this.m_StepCountView.stepCount = steps;
    }

    /// <summary>
    /// Every score update goes to the points, friend and task panels, in that order.
    /// </summary>
    public void OnUpdateScore (Int32 score) {
        this.pointsPanelController.OnUpdateScore (score);
        this.friendPanelController.OnUpdateScore (score);
        this.taskPanelController.OnUpdateScore (score);
    }

    public void OnPointsCollected (Int32 collectedScore) {

    }

    public void OnPLayerCompleteLevel () {
        missionMesh.text = LanguageManager.GetLangString (MISSION_COMPLETE_TEXT);
        this.missionContainer.SetActive (true);
        missionContainer.GetComponent<Animation> ().Play ();
    }

    /// <summary>
    /// Stops updates. With a manager that can start a mini-game, nothing more happens here. With
    /// one that cannot, the loader is shown without hiding the panel first. Without a manager, the
    /// panel hides before the loader appears.
    /// </summary>
    public void OnWin () {
        this.mCanUpdate = false;

        GameManager gm = Manager.instance.GameManager;
        if (gm != null) {
            if (!gm.CanStartMiniGame)
                GUIManager.instance.Container.levelLoaderController.ShowLoader (() => StartCoroutine (CloseGameAfterTime ()));
        } else {
            OnDefaultHide (() => GUIManager.instance.Container.levelLoaderController.ShowLoader (() => StartCoroutine (CloseGameAfterTime ())));
        }
    }

    /// <summary>
    /// With canBuySteps true, the out-of-moves panel opens, taking the same path as the add-moves
    /// button. With it false, the game closes straight away, and canBuyStepsByAds is not used.
    /// </summary>
    public void OnLose (Boolean canBuySteps, Boolean canBuyStepsByAds) {
        if (canBuySteps) {
            EventManager.instance.BlockActivity (null);
            this.movesEndPanelController.CanBuySteps = canBuySteps;
            this.movesEndPanelController.CanBuyStepsByAds = canBuyStepsByAds;
            this.movesEndPanelController.UpdateView ();
            GUIManager.instance.Container.topPanelController.mode = TopPanelUIController.PanelMode.moneyOnly;
            GUIManager.instance.OnShowTopPanel (null);

            OnTopPanelHide (() => {
                this.moveBuyBackground.SetActive (true);
                OnStepBackgroundShow (null);
                this.movesEndPanelController.gameObject.SetActive (true);

                this.movesEndPanelController.OnDefaultShow (() => {
                    GUIManager.instance.RemoveActivePanel (this);
                    GUIManager.instance.AddActivePanel (movesEndPanelController);
                    GUIManager.instance.UnblockActivity ();
                });
            });
        } else {
            OnDefaultHide (() => GUIManager.instance.Container.levelLoaderController.ShowLoader (() => StartCoroutine (CloseGameAfterTime ())));
        }
    }

    public void OnUpdateThingCount (Int32 collected, Int32 needed) {
    }

    /// <summary>
    /// Counts come in as floats and are truncated to ints. Only BringDown and DestroyJelly
    /// conditions reach the task panel; any other type is ignored.
    /// </summary>
    public void OnUpdateCondition (Single needed, Single count, LevelCondition.ConditionType type) {
        switch (type) {
            case LevelCondition.ConditionType.BringDown: {
                    this.taskPanelController.OnStoneCountUpdated ((Int32) count, (Int32) needed);
                    break;
                }
            case LevelCondition.ConditionType.DestroyJelly: {
                    this.taskPanelController.OnJellyCountUpdated ((Int32) count, (Int32) needed);
                    break;
                }
        }
    }

    /// <summary>
    /// Only changes the button's sprite name; OnAddMovesButtonPressed checks CanBuyStep on its own.
    /// </summary>
    public void OnCanBuySteps (Boolean canBuy) {
        this.buyStepsButtonSprite.spriteName = canBuy ? this.activeStepsButtonSpriteName : this.inactiveStepsButtonSpriteName;
    }

    /// <summary>
    /// Events are blocked for the whole wait. The listener is removed before the close request, so
    /// no later game-state callback reaches this panel while the game shuts down.
    /// </summary>
    private IEnumerator CloseGameAfterTime () {
        EventManager.instance.BlockActivity (null);

        yield return new WaitForSeconds (AFTER_LOSE_WAITING);

        Manager.instance.GameManager.RemoveStateListener (this);
        EventManager.instance.UnblockActivity (null);
        Manager.instance.OnCloseGameRequest ();
    }

    public void OnSpellSelected (Int32 spellID) {
        this.spellUsageDescUIController.spellID = spellID;
        this.spellUsageDescUIController.UpdateView ();
        this.spellUsageDescUIController.gameObject.SetActive (true);
        this.spellListController.grid.gameObject.SetActive (false);
    }

    public void OnSpellUnselected () {

    }

    /// <summary>
    /// Runs after PrepareForGame. It sets the label key from IsTimeEnabled and picks the points
    /// calculation type from WaterIsEnabled. The same star values go to the points panel and, on
    /// water levels, to the water controller. It then starts the friend lookup and plays the
    /// mission intro.
    /// </summary>
    public void OnLevelLoaded () {
        this.mCanUpdate = true;

        m_StepTextMesh.text = LanguageManager.GetLangString (Manager.instance.GameManager.IsTimeEnabled ? TIMER_TEXT : STEP_TEXT);

        var starsValues = Manager.instance.GameManager.GetStarsRequiredValue ();

        if (Manager.instance.GameManager.WaterIsEnabled)
            this.pointsPanelController.calcType = PointsPanelUIController.CalculateType.Time;
        else
            pointsPanelController.calcType = PointsPanelUIController.CalculateType.Points;

        pointsPanelController.requiredPoints = starsValues;
        pointsPanelController.UpdateView ();

        this.taskPanelController.PrepareView (Manager.instance.GameManager);

        // The lookup is asynchronous; the friend panel stays empty from PrepareForGame until
        // OnUsersGetted runs.
        ServerManager.instance.GetUsersForLevel (Manager.instance.GameManager.State.Level.Id, OnUsersGetted);

        glowContainer.gameObject.SetActive (Manager.instance.GameManager.IsStoneGemsEnabled);

        if (Manager.instance.GameManager.WaterIsEnabled) {
            this.waterController.cachedGameObject.SetActive (true);
            this.waterController.Prepare (starsValues);
        } else {
            this.waterController.cachedGameObject.SetActive (false);
        }

        // The same mission container is reused later by OnPLayerCompleteLevel, which replaces the
        // text and plays the animation again.
        missionMesh.text = MissionHelper.GenerateMissionText (Manager.instance.GameManager.State.Level.necessaryConditions);
        missionContainer.SetActive (true);
        missionContainer.GetComponent<Animation> ().Play ();
    }

    public void OnUniteGems (Int32 unitedCount) {

    }

    public void OnLittleTimeLeft () {

    }

    public void OnBigTimeLeft () {

    }

    public void OnTimerStop () {

    }

    /// <summary>
    /// If the moves panel or the exit panel is open, the GUI is unblocked so that the close
    /// handler's isBlocked guard passes. The handler runs with false, which keeps events blocked.
    /// If neither panel is open, the GUI is simply blocked.
    /// </summary>
    public void OnSpecialGemExplode () {
        Boolean needBlockActivity = true;

        if (movesPanelController.cachedGameObject.activeInHierarchy) {
            GUIManager.instance.UnblockActivity ();
            OnCloseMovesPanelButtonPressed (false);
            needBlockActivity = false;
        }

        if (gameExitController.cachedGameObject.activeInHierarchy) {
            GUIManager.instance.UnblockActivity ();
            OnExitDeclineButtonPressed (false);
            needBlockActivity = false;
        }

        if (needBlockActivity)
            GUIManager.instance.BlockActivity ();
    }

    /// <summary>
    /// Unblocks the GUI before calling OnShowMiniGameSelection, which returns at once while the GUI
    /// reports blocked.
    /// </summary>
    public void OnNeedShowMiniGameConditions () {
        GUIManager.instance.UnblockActivity ();
        OnShowMiniGameSelection (Manager.instance.GameManager);
    }

    /// <summary>
    /// The back key takes the same path as the exit button, including its isBlocked guard.
    /// </summary>
    public override void OnBackPressed () {
        OnExitButtonPressed ();
    }
}
