/*
 * Mirrors a match-three model as scene objects and drives its step loop. Game-manager callbacks
 * create, move, animate and destroy gem and cell views under one root object, tracked by gem ID,
 * cell ID and field point so later callbacks can find them. Tick runs the staged pregame reveal
 * once and then InnerTick, which calls the manager's Tick and reschedules itself by coroutine
 * until the manager returns a negative wait. IsProcessingMove spans that chain and rejects
 * overlapping moves. Selection and drag callbacks turn input into swap or gem-selection moves
 * according to DelegateState, and special-gem callbacks raise the shared unit times that the next
 * wait resets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FieldViewController : MonoBehaviour, IGameViewControllerListener, IGameManagerDelegate, IEventManagerListener
{
    public static int GAME_CAMERA_ORTHO_SIZE = 10;
    private static string GEM_ATLAS_PATH = "Atlas/Gems";

    /// <summary>
    /// Seconds between two pregame reveal steps, passed to WaitNextPregameTick by PregameTick.
    /// </summary>
    public static float PREGAME_TIME_UNIT = .5f;
    /// <summary>
    /// HINT_COUNT and HINT_TIME are copied into the CombinationController in Awake; this class does
    /// not read them again.
    /// </summary>
    public static int HINT_COUNT = 2;
    public static float HINT_TIME = 0.2f;

    /// <summary>
    /// Explicit interface property over mGameManager; Tick also fills mGameManager from its
    /// argument when it is still null.
    /// </summary>
    MatchThreeManager IGameManagerDelegate.gameManager
    {
        get
        {
            return (this.mGameManager);
        }
        set
        {
            this.mGameManager = value;
        }
    }

    private MatchThreeManager mGameManager;

    /// <summary>
    /// Looked up by cell type in SpecialCellAdded; on a miss the prefab is loaded from Resources
    /// instead.
    /// </summary>
    private IDictionary<int, GameObject> mCellPrefabs = new Dictionary<int, GameObject>();

    /// <summary>
    /// Primary lookup from a gem model's ID to its view, filled by GemAdded and emptied by
    /// GemRemoved; most gem callbacks do nothing when the ID is absent.
    /// </summary>
    private IDictionary<int, GemViewController> mGemVCs = new Dictionary<int, GemViewController>();

    /// <summary>
    /// Partial selection built by OnGemSelected and OnGemEnter; every mode switch and every
    /// finished swap or selection clears both fields.
    /// </summary>
    private GemViewController mFirstGem;
    private GemViewController mSecondGem;

    /// <summary>
    /// View by field point, written on add and move and read when explosions disable unite
    /// animations. GemMoved does not erase the gem's previous point, so GemRemoved deletes an entry
    /// only when it still maps to the removed view.
    /// </summary>
    private IDictionary<GamePoint, GemViewController> mGemsViewsByPoint = new Dictionary<GamePoint, GemViewController>();

    private LinkedList<HoleViewController> mHoleVCs = new LinkedList<HoleViewController>();
    private IDictionary<int, BrickViewController> mBrickVCs = new Dictionary<int, BrickViewController>();
    private IDictionary<int, CageViewController> mCageVCs = new Dictionary<int, CageViewController>();
    private IDictionary<int, JellyViewController> mJellyVCs = new Dictionary<int, JellyViewController>();
    private LinkedList<WallViewController> mWallVCs = new LinkedList<WallViewController>();
    private IDictionary<int, LavaViewController> mLavaVCs = new Dictionary<int, LavaViewController>();
    private IDictionary<int, JumperViewController> mJumperVCs = new Dictionary<int, JumperViewController>();
    private LinkedList<TeleportViewController> mTeleportVCs = new LinkedList<TeleportViewController>();
    /// <summary>
    /// Lets OnTeleportGem find the teleport view from the teleport cell's point.
    /// </summary>
    private IDictionary<GamePoint, TeleportViewController> mGamePointToTeleportVC = new Dictionary<GamePoint, TeleportViewController>();

    private SpritePicker mGemSpritePicker;
    private GameObject mRootObject;

    /// <summary>
    /// UI-space anchor that the field root follows; the last seen position is cached so Update
    /// recomputes only after the anchor moves.
    /// </summary>
    private Transform mCenterFieldTransform;
    private Vector3 mLastGameFieldPosition;

    /// <summary>
    /// True until the last pregame reveal step runs. It is passed to ShowCell and decides whether
    /// PrepareCellViewController shows a new cell at once or hides it.
    /// </summary>
    private bool mIsOnPregame = true;

    /// <summary>
    /// Set when a move or tick chain starts; cleared when InnerTick gets a negative wait from the
    /// manager, or at once when the manager rejects a swap or selection.
    /// </summary>
    public bool IsProcessingMove
    {
        get;
        private set;
    }

    private CombinationController mCombinationController;
    private LinkedList<CellViewController> mAllCells = new LinkedList<CellViewController>();

    private ShakeController mainCameraShakeController;

    /// <summary>
    /// Which input the controller is waiting for: ordinary drag swaps, a single gem for a selection
    /// move, or two gems for one.
    /// </summary>
    enum DelegateState : byte
    {
        NormalState,
        NeedOneGemState,
        NeedTwoGemsState,
    }

    private DelegateState _state = DelegateState.NormalState;

    /// <summary>
    /// Highest pregameShowNumber among cells added during pregame; PregameTick ends the reveal once
    /// its step passes this value.
    /// </summary>
    private int mMaxCellPregameShowNumber;

    /// <summary>
    /// mUnitTime is the animation duration handed to views. mRealUnitTime is the base number of
    /// seconds waited between ticks. Special-gem events raise both, and
    /// WaitNextTickAndResetUnitTime restores the defaults after each wait.
    /// </summary>
    private float mUnitTime;
    private float mRealUnitTime;

    /// <summary>
    /// Set and cleared by BlockActivity and UnblockActivity. Only selection input reads it:
    /// OnGemSelected, OnGemEnter and the two selection ticks.
    /// </summary>
    private bool mIsBlocked;

    void Awake()
    {
        this.mUnitTime = Configuration.GAME_DEFAULT_UNIT_TIME;
        this.mRealUnitTime = Configuration.GAME_DEFAULT_REAL_UNIT_TIME;

        this.mGemSpritePicker = new DefaultSpritePicker(FieldViewController.GEM_ATLAS_PATH);

        Manager.instance.mapCamera.gameObject.SetActive(false);
        Manager.instance.mainCamera.gameObject.SetActive(true);

        // The camera size is derived from the model's field height and the GUI's field scale. The
        // fx camera copies it so that effects line up with the gems.
        Manager.instance.mainCamera.orthographicSize = GameOrthoSizeCalculator.GetOrthoSize(Manager.instance.GameManager.State.Field.Height, GUIManager.instance.GetFieldScale().y);
        Manager.instance.fxCamera.orthographicSize = Manager.instance.mainCamera.orthographicSize;

        // The shake controller may be missing, so only this call is guarded here.
        this.mainCameraShakeController = Manager.instance.mainCamera.GetComponent<CameraShakeController>();
        if (this.mainCameraShakeController != null)
        {
            this.mainCameraShakeController.UpdateParams();
        }
        // Every cell and gem view is parented under this root. Moving it moves the whole field,
        // and Destroy removes all views by destroying it.
        this.mRootObject = new GameObject("root");
        this.mCombinationController = this.mRootObject.AddComponent<CombinationController>();

        this.mCombinationController.hintCount = HINT_COUNT;
        this.mCombinationController.hintTime = HINT_TIME;

        this.mRootObject.transform.localScale = Vector3.one;

        this.mCenterFieldTransform = GUIManager.instance.GetCenterFieldTransform();
        // Registers for BlockActivity and UnblockActivity; OnDestroy removes the registration.
        EventManager.instance.AddListener(this);
        UpdateRootPosition();
    }

    void Update()
    {
        // Skips the camera conversions on every frame in which the UI anchor has not moved.
        if (this.mLastGameFieldPosition == this.mCenterFieldTransform.position)
        {
            return;
        }
        UpdateRootPosition();
    }

    void OnDestroy()
    {
        EventManager.instance.RemoveListener(this);
    }

    private void UpdateRootPosition()
    {
        this.mLastGameFieldPosition = this.mCenterFieldTransform.position;
        // Projects the UI anchor to the screen through the UI camera, then back into the main
        // camera's world space.
        Vector3 gameFieldPosition = GUIManager.instance.UICamera.cachedCamera.WorldToScreenPoint(this.mLastGameFieldPosition);
        gameFieldPosition = Manager.instance.mainCamera.ScreenToWorldPoint(gameFieldPosition);
        // Shifts the root by half of each dimension's excess over 7. For a width of 9, x moves by
        // (9 - 7) * 0.5 = 1; for a width of 7 it does not move.
        gameFieldPosition.x -= (Manager.instance.GameManager.State.Field.Width - 7) * 0.5f;
        gameFieldPosition.y -= (Manager.instance.GameManager.State.Field.Height - 7) * 0.5f;
        // Keeps the root's current depth, so only x and y follow the anchor.
        gameFieldPosition.z = this.mRootObject.transform.position.z;
        this.mRootObject.transform.position = gameFieldPosition;
    }

    /// <summary>
    /// Each call is one reveal step. It increments the step number, shows the flagged cells with
    /// that number, and schedules the next step. Cells numbered 0 were already shown when they were
    /// added. Example: with a maximum of 2, steps 1 and 2 each reveal cells and wait 0.5 s. Step 3
    /// then reveals the remaining cells and starts the game loop.
    /// </summary>
    private void PregameTick(int previouslyShowedNumber)
    {
        ++previouslyShowedNumber;
        if (previouslyShowedNumber > this.mMaxCellPregameShowNumber)
        {
            // Final step: shows every cell not flagged for pregame. mIsOnPregame is still true
            // during this ShowCell call and is cleared only afterwards.
            foreach (CellViewController cellVC in this.mAllCells)
            {
                if (cellVC == null || cellVC.isNeedShowOnPregame)
                {
                    continue;
                }
                cellVC.ShowCell(this.mIsOnPregame);
            }
            this.mIsOnPregame = false;
            // The pregame ends by starting the tick chain; IsProcessingMove, set by Tick, stays
            // true through it.
            this.InnerTick();
            return;
        }

        foreach (CellViewController cellVC in this.mAllCells)
        {
            if (cellVC == null || cellVC.isNeedShowOnPregame == false || cellVC.pregameShowNumber != previouslyShowedNumber)
            {
                continue;
            }
            cellVC.ShowCell(this.mIsOnPregame);
        }
        StartCoroutine(this.WaitNextPregameTick(FieldViewController.PREGAME_TIME_UNIT, previouslyShowedNumber));
    }

    private IEnumerator WaitNextPregameTick(float time, int previouslyShowedNumber)
    {
        yield return new WaitForSeconds(time);
        this.PregameTick(previouslyShowedNumber);
    }

    /// <summary>
    /// Guards against overlapping moves. A swap the manager rejects releases the flag immediately.
    /// An accepted one waits one real unit and then enters the InnerTick chain.
    /// </summary>
    private void TickBySwap(Gem gem1, Gem gem2)
    {
        if (IsProcessingMove)
        {
            return;
        }
        IsProcessingMove = true;
        if (mGameManager.TickBySwap(gem1, gem2))
        {
            StartCoroutine(WaitNextTickAndResetUnitTime(this.mRealUnitTime));
        }
        else
        {
            IsProcessingMove = false;
        }
    }

    /// <summary>
    /// One step of the tick chain. The manager's return value multiplies mRealUnitTime: 2 with a
    /// real unit of 0.3 s means a 0.6 s wait before the next step. A negative value means the field
    /// has settled, so activity is unblocked and the move ends.
    /// </summary>
    private void InnerTick()
    {
        float waitTime = mGameManager.Tick();
        if (waitTime < 0f)
        {
            EventManager.instance.UnblockActivity(this);
            IsProcessingMove = false;
            return;
        }

        StartCoroutine(this.WaitNextTickAndResetUnitTime(this.mRealUnitTime * waitTime));
    }

    /// <summary>
    /// Restores the default unit times after every wait, so a slower pace set by a special-gem
    /// event lasts for a single step unless a later event sets it again.
    /// </summary>
    private IEnumerator WaitNextTickAndResetUnitTime(float time)
    {
        yield return new WaitForSeconds(time);
        this.mUnitTime = Configuration.GAME_DEFAULT_UNIT_TIME;
        this.mRealUnitTime = Configuration.GAME_DEFAULT_REAL_UNIT_TIME;
        InnerTick();
    }

    /// <summary>
    /// Entry point from the manager. It adopts gm when no manager is set yet and ignores calls made
    /// while a chain runs. The first accepted call plays the pregame reveal; later ones tick
    /// directly.
    /// </summary>
    public void Tick(MatchThreeManager gm)
    {
        if (this.mGameManager == null)
        {
            this.mGameManager = gm;
        }

        if (IsProcessingMove)
        {
            return;
        }
        IsProcessingMove = true;
        if (this.mIsOnPregame)
        {
            this.PregameTick(0);
        }
        else
        {
            InnerTick();
        }
    }

    /// <summary>
    /// Single-gem selection move. On acceptance it blocks EventManager activity, which InnerTick
    /// releases once the field settles, and waits 1.5 real units before the first step. On
    /// rejection it only clears IsProcessingMove.
    /// </summary>
    private void TickByOneGemSelect(Gem gem)
    {
        if (this.mIsBlocked)
        {
            return;
        }
        if (IsProcessingMove)
        {
            return;
        }
        IsProcessingMove = true;
        if (mGameManager.TickByGemsSelection(new Gem[] { gem }))
        {
            EventManager.instance.BlockActivity(this);
            StartCoroutine(WaitNextTickAndResetUnitTime(this.mRealUnitTime * 1.5f));
        }
        else
        {
            IsProcessingMove = false;
        }
    }

    /// <summary>
    /// Two-gem counterpart of TickByOneGemSelect: same guards, block and 1.5-unit wait, with both
    /// gems passed as the selection.
    /// </summary>
    private void TickByTwoGemsSelect(Gem gem1, Gem gem2)
    {
        if (this.mIsBlocked)
        {
            return;
        }
        if (IsProcessingMove)
        {
            return;
        }
        IsProcessingMove = true;
        if (mGameManager.TickByGemsSelection(new Gem[] { gem1, gem2 }))
        {
            EventManager.instance.BlockActivity(this);
            StartCoroutine(WaitNextTickAndResetUnitTime(this.mRealUnitTime * 1.5f));
        }
        else
        {
            IsProcessingMove = false;
        }
    }

    /// <summary>
    /// Creates the view for a new gem model through the factory and links it to this controller as
    /// listener.
    /// </summary>
    public void GemAdded(Gem gem)
    {
        GemViewController gemVC = GemControllerFactory.instance.CreateGemController(gem);
        gemVC.gameObject.transform.parent = this.mRootObject.transform;
        gemVC.spritePicker = this.mGemSpritePicker;
        gemVC.model = gem;
        gemVC.Listener = this;
        gemVC.isStretchEnabled = false;
        gemVC.stretchListener = null;

        // A gem inside a cage gets stretch enabled, with the cage view as listener, but only when
        // that cage's view is registered.
        Cell cellCage = this.mGameManager.State.Field.GetCellByType(gemVC.model.Point, Cell.CellType.Cage);
        if (cellCage != null)
        {
            CageViewController cageVC = null;
            this.mCageVCs.TryGetValue(cellCage.ID, out cageVC);
            gemVC.isStretchEnabled = cageVC != null;
            gemVC.stretchListener = cageVC;
        }

        // Runs before the add animation so that the animation already uses any combo unit time.
        this.CheckOnAddGemUnitTime(gem);

        this.mGemVCs[gem.ID] = gemVC;
        this.mGemsViewsByPoint[gem.Point] = gemVC;
        // For a gem generated from moves, the view's field position is converted to screen space
        // for the GUI. The add animation starts only in the GUI callback, and it reads mUnitTime
        // when the callback runs, not now.
        if (gem.IsGeneratedFromMoves)
        {
            Vector2 pos = gemVC.localPosition;
            pos = this.mRootObject.transform.TransformPoint(pos);
            pos = Manager.instance.mainCamera.WorldToScreenPoint(pos);
            GUIManager.instance.GemGeneratedFromMoves(pos, () =>
            {
                gemVC.StartAddAnimation(this.mUnitTime);
            });
        }
        else
        {
            gemVC.StartAddAnimation(this.mUnitTime);
        }
    }

    /// <summary>
    /// Cage linking is reset and then rebuilt for the gem's new cell, so a gem leaving a cage stops
    /// stretching.
    /// </summary>
    public void GemMoved(Gem gem)
    {
        GemViewController gemVC;
        if (this.mGemVCs.TryGetValue(gem.ID, out gemVC) && gemVC != null)
        {
            gemVC.isStretchEnabled = false;
            gemVC.stretchListener = null;

            Cell cellCage = this.mGameManager.State.Field.GetCellByType(gemVC.model.Point, Cell.CellType.Cage);
            if (cellCage != null)
            {
                CageViewController cageVC = null;
                mCageVCs.TryGetValue(cellCage.ID, out cageVC);
                gemVC.isStretchEnabled = cageVC != null;
                gemVC.stretchListener = cageVC;
            }

            // Records the view at its new point; the old point entry is left as it is.
            this.mGemsViewsByPoint[gem.Point] = gemVC;
            gemVC.StartMoveAnimation(this.mUnitTime);
        }
    }

    /// <summary>
    /// Removes the gem by ID and clears its point entry only when that entry is still this view,
    /// because another gem may already occupy the point.
    /// </summary>
    public void GemRemoved(Gem gem)
    {
        GemViewController gemVC;
        if (this.mGemVCs.TryGetValue(gem.ID, out gemVC) && gemVC != null)
        {
            this.mGemVCs.Remove(gem.ID);
            GemViewController gemVCByPoint = null;
            this.mGemsViewsByPoint.TryGetValue(gem.Point, out gemVCByPoint);
            if (gemVCByPoint == gemVC)
            {
                this.mGemsViewsByPoint.Remove(gem.Point);
            }
            gemVC.GemRemoved();
        }
    }

    /// <summary>
    /// The unit time is adjusted before the unite animation reads it. Bonus gems are handed to the
    /// GUI instead of being animated here.
    /// </summary>
    public void GemUnited(Gem gem)
    {
        GemViewController gemVC;
        if (this.mGemVCs.TryGetValue(gem.ID, out gemVC))
        {
            this.CheckOnUniteGemUnitTime(gem);

            gemVC.isStretchEnabled = false;
            gemVC.stretchListener = null;

            // Gems destroyed by another gem keep their current unite flag; an explosion may
            // already have cleared it.
            if (!gem.isDestroyedByAnotherGem)
            {
                gemVC.isUniteEnabled = true;
            }

            if (gem.gemType == Gem.GemType.Bonus)
            {
                GUIManager.instance.UniteMinigameBonusGem(gemVC as BonusGemViewController);
            }
            else
            {
                gemVC.StartUniteAnimation(this.mUnitTime);
            }
            this.CreateExplodeFxFromGemIfNeeded(gem);
        }

        // Hint playback stops on every unite, even when no view was found for the gem.
        this.mCombinationController.Stop();
        this.mCombinationController.RemoveAllGems();
    }

    /// <summary>
    /// Plays the camera shake and the line or cross effect for an exploding special gem; other gem
    /// types only get the shake check.
    /// </summary>
    private void CreateExplodeFxFromGemIfNeeded(Gem gem)
    {
        if (gem == null)
        {
            return;
        }
        this.CreateExplodeCameraFxIfNeeded(gem);

        LinkedList<GemViewController> disabledGems = null;
        switch (gem.gemType)
        {
            case Gem.GemType.Horisontal:
                HorisontalExplodeGem horisontalGem = gem as HorisontalExplodeGem;
                if (horisontalGem != null && horisontalGem.IsCrossExplode)
                {
                    // A horizontal or vertical gem flagged for cross explosion uses the cross
                    // branch below.
                    goto case Gem.GemType.Cross;
                }
                disabledGems = new LinkedList<GemViewController>();
				// Gems in the strong explosion area have unite turned off and are handed to the
				// effect, so the effect stands in for their unite animation.
				DisableGemsUniteOnExplosion(gem.lastExplosionInformation, disabledGems);
                GemFxPull.instance.RunFx(AbstractGemFx.GemFxType.horisontalFx, gem.Point, disabledGems, this.mGemSpritePicker, this.mRootObject.transform);
                break;
            case Gem.GemType.Vertical:
                VerticalExplodeGem verticalGem = gem as VerticalExplodeGem;
                if (verticalGem != null && verticalGem.IsCrossExplode)
                {
                    goto case Gem.GemType.Cross;
                }
                disabledGems = new LinkedList<GemViewController>();
                DisableGemsUniteOnExplosion(gem.lastExplosionInformation, disabledGems);
                GemFxPull.instance.RunFx(AbstractGemFx.GemFxType.verticalFx, gem.Point, disabledGems, this.mGemSpritePicker, this.mRootObject.transform);
                break;
            case Gem.GemType.Cross:
                disabledGems = new LinkedList<GemViewController>();
                DisableGemsUniteOnExplosion(gem.lastExplosionInformation, disabledGems);
                CrossExplodeGem crossGem = gem as CrossExplodeGem;
                // A cross of width 1 gets the normal cross effect; any other width gets the big
                // one.
                if (crossGem != null && crossGem.Width == 1)
                {
                    GemFxPull.instance.RunFx(AbstractGemFx.GemFxType.crossFx, gem.Point, disabledGems, this.mGemSpritePicker, this.mRootObject.transform);
                }
                else
                {
                    GemFxPull.instance.RunFx(AbstractGemFx.GemFxType.bigCrossFx, gem.Point, disabledGems, this.mGemSpritePicker, this.mRootObject.transform);
                }
                break;
        }
    }

    /// <summary>
    /// Bomb and destroyer get single-strength shakes. The horizontal and vertical gems pass the
    /// same first value with the last two arguments swapped. Other types do not shake.
    /// </summary>
    private void CreateExplodeCameraFxIfNeeded(Gem gem)
    {
        if (gem == null)
        {
            return;
        }
        switch (gem.gemType)
        {
            case Gem.GemType.Bomb:
                this.mainCameraShakeController.Shake(0.5f);
                break;
            case Gem.GemType.Destroyer:
                this.mainCameraShakeController.Shake(1f);
                break;
            case Gem.GemType.Horisontal:
                this.mainCameraShakeController.Shake(0.5f, 1f, 0.3f);
                break;
            case Gem.GemType.Vertical:
                this.mainCameraShakeController.Shake(0.5f, 0.3f, 1f);
                break;
        }
    }

    /// <summary>
    /// Plays the activation animation when the gem has a view, and stops hints either way.
    /// </summary>
    public void GemActivated(Gem gem)
    {
        GemViewController gemVC;
        if (this.mGemVCs.TryGetValue(gem.ID, out gemVC))
        {
            gemVC.StartActivateAnimation(this.mUnitTime);
        }
        this.mCombinationController.Stop();
        this.mCombinationController.RemoveAllGems();
    }

    /// <summary>
    /// Ignored without a point. Each activated gem that has a view gets unite turned off and is
    /// collected for the effect. Each listed spell kind then plays its effect and switches to the
    /// special-destroy unit times.
    /// </summary>
    public void OnSpellActivated(Spell.SpellKind kind, GamePoint point, LinkedList<Gem> activatedGems)
    {
        if (point == null)
        {
            return;
        }

        LinkedList<GemViewController> disabledGems = new LinkedList<GemViewController>();
        GemViewController gvc = null;
        LinkedListNode<Gem> currentNode = null;
        // A null gem list gives an empty collection. The next node is saved before each item is
        // handled, and null gems or gems without views are skipped.
        LinkedListNode<Gem> nextNode = activatedGems?.First;
        while (nextNode != null)
        {
            currentNode = nextNode;
            nextNode = currentNode.Next;
            if (currentNode.Value == null)
            {
                continue;
            }

            gvc = null;
            this.mGemVCs.TryGetValue(currentNode.Value.ID, out gvc);
            if (gvc == null)
            {
                continue;
            }
            gvc.isUniteEnabled = false;
            disabledGems.AddLast(gvc);
        }

        switch (kind)
        {
            case Spell.SpellKind.RemoveCross:
                GemFxPull.instance.RunFx(AbstractGemFx.GemFxType.crossFx, point, disabledGems, this.mGemSpritePicker, this.mRootObject.transform);
                this.mUnitTime = Configuration.SPEC_DESTROY_UNIT_TIME;
                this.mRealUnitTime = Configuration.SPEC_DESTROY_REAL_UNIT_TIME;
                break;
            case Spell.SpellKind.ExplodeInRadius:
                this.mainCameraShakeController.Shake(0.5f);
                GemFxPull.instance.RunFx(AbstractGemFx.GemFxType.bigBombFx, point, disabledGems, this.mGemSpritePicker, this.mRootObject.transform);
                this.mUnitTime = Configuration.SPEC_DESTROY_UNIT_TIME;
                this.mRealUnitTime = Configuration.SPEC_DESTROY_REAL_UNIT_TIME;
                break;
            case Spell.SpellKind.DestroyColor:
                GemFxPull.instance.RunFx(AbstractGemFx.GemFxType.colorDestroyerFx, point, disabledGems, this.mGemSpritePicker, this.mRootObject.transform);
                this.mUnitTime = Configuration.SPEC_DESTROY_UNIT_TIME;
                this.mRealUnitTime = Configuration.SPEC_DESTROY_REAL_UNIT_TIME;
                break;
        }
    }

    /// <summary>
    /// Collects the views of the gems at the given points for hint playback, skipping null points,
    /// empty points and gems without views. Play runs even when nothing was added.
    /// </summary>
    public void AvailableCombination(params GamePoint[] points)
    {
        foreach (GamePoint point in points)
        {
            if (point == null)
            {
                continue;
            }

            Gem gemModel = null;
            this.mGameManager.State.GemField.TryGetValue(point, out gemModel);
            if (gemModel == null)
            {
                continue;
            }

            GemViewController gvc = null;
            this.mGemVCs.TryGetValue(gemModel.ID, out gvc);
            if (gvc == null)
            {
                continue;
            }

            this.mCombinationController.AddGem(gvc);
        }

        this.mCombinationController.Play();
    }

    /// <summary>
    /// Loads the prefab for the cell type and instantiates the matching view. Each type is
    /// registered in its own collection so that later destroy and update callbacks can find the
    /// view by cell ID, or by point for teleports.
    /// </summary>
    public void SpecialCellAdded(Cell cell)
    {
        GameObject prefab = null;
        if (!this.mCellPrefabs.TryGetValue((int)cell.cellType, out prefab))
        {
            prefab = Resources.Load<GameObject>(string.Format("Prefabs/Cells/Cell_{0}", (int)cell.cellType));
        }
        CellViewController cellVC = null;
        switch (cell.cellType)
        {
            case Cell.CellType.Empty:
                cellVC = GameObject.Instantiate(prefab.gameObject).GetComponent<EmptyCellViewController>();
                break;
            case Cell.CellType.Hole:
                cellVC = GameObject.Instantiate(prefab.gameObject).GetComponent<HoleViewController>();
                this.mHoleVCs.AddLast(cellVC as HoleViewController);
                break;
            case Cell.CellType.Brick:
                cellVC = GameObject.Instantiate(prefab.gameObject).GetComponent<BrickViewController>();
                this.mBrickVCs[cell.ID] = cellVC as BrickViewController;
                break;
            case Cell.CellType.Cage:
                cellVC = GameObject.Instantiate(prefab.gameObject).GetComponent<CageViewController>();
                this.mCageVCs[cell.ID] = cellVC as CageViewController;
                break;
            case Cell.CellType.Jelly:
                cellVC = GameObject.Instantiate(prefab.gameObject).GetComponent<JellyViewController>();
                this.mJellyVCs[cell.ID] = cellVC as JellyViewController;
                break;
            case Cell.CellType.Wall:
                cellVC = GameObject.Instantiate(prefab.gameObject).GetComponent<WallViewController>();
                this.mWallVCs.AddLast(cellVC as WallViewController);
                break;
            case Cell.CellType.Lava:
                cellVC = GameObject.Instantiate(prefab.gameObject).GetComponent<LavaViewController>();
                this.mLavaVCs[cell.ID] = cellVC as LavaViewController;
                break;
            case Cell.CellType.Jumper:
                cellVC = GameObject.Instantiate(prefab.gameObject).GetComponent<JumperViewController>();
                this.mJumperVCs[cell.ID] = cellVC as JumperViewController;
                break;
            case Cell.CellType.TeleportCell:
                cellVC = GameObject.Instantiate(prefab.gameObject).GetComponent<TeleportViewController>();
                this.mTeleportVCs.AddLast(cellVC as TeleportViewController);
                this.mGamePointToTeleportVC[cell.point] = cellVC as TeleportViewController;
                break;
            // Any other type leaves cellVC null, so PrepareCellViewController returns without
            // registering anything.
            default:
                break;
        }
        this.PrepareCellViewController(cellVC, cell);
        // Links the new cell with what already shares its point. A cage makes the gem there
        // stretch toward it. Lava or brick hides the jelly underneath. A jelly added under lava or
        // brick starts hidden.
        switch (cell.cellType)
        {
            case Cell.CellType.Cage:
                if (this.mGameManager == null)
                {
                    break;
                }
                Gem gemModel = null;
                if (!this.mGameManager.State.GemField.TryGetValue(cell.point, out gemModel) || gemModel == null)
                {
                    break;
                }
                GemViewController gemVC;
                if (!this.mGemVCs.TryGetValue(gemModel.ID, out gemVC) || gemVC == null)
                {
                    break;
                }
                gemVC.isStretchEnabled = true;
                gemVC.stretchListener = cellVC as CageViewController;
                break;
            case Cell.CellType.Lava:
            case Cell.CellType.Brick:
                if (this.mGameManager == null)
                {
                    break;
                }
                Cell cellJelly = this.mGameManager.State.Field.GetCellByType(cell.point, Cell.CellType.Jelly);
                if (cellJelly == null)
                {
                    break;
                }
                JellyViewController jellyVC;
                if (!this.mJellyVCs.TryGetValue(cellJelly.ID, out jellyVC) || jellyVC == null)
                {
                    break;
                }
                jellyVC.isShowing = false;
                break;
            case Cell.CellType.Jelly:
                if (this.mGameManager == null)
                {
                    break;
                }
                if (!this.mGameManager.State.Field.ContainInPoint(cell.point, Cell.CellType.Lava, Cell.CellType.Brick))
                {
                    break;
                }
                // The jelly view was stored under this ID by the first switch.
                this.mJellyVCs[cell.ID].isShowing = false;
                break;
        }
    }

    /// <summary>
    /// Registers the cell for pregame reveal and parents it under the field root. After pregame it
    /// shows at once; during pregame only flagged step-0 cells show now, and the rest stay inactive
    /// until PregameTick reaches their step.
    /// </summary>
    private void PrepareCellViewController(CellViewController cellVC, Cell model)
    {
        if (cellVC == null)
        {
            return;
        }
        this.mAllCells.AddLast(cellVC);
        cellVC.gameObject.transform.parent = this.mRootObject.transform;
        cellVC.picker = this.mGemSpritePicker;
        cellVC.model = model;
        if (!this.mIsOnPregame || (cellVC.isNeedShowOnPregame && cellVC.pregameShowNumber == 0))
        {
            cellVC.ShowCell(this.mIsOnPregame);
        }
        else
        {
            cellVC.cachedGameObject.SetActive(false);
        }

        if (this.mIsOnPregame)
        {
            // Raises the reveal limit to this cell's number. Cells numbered 0, 1 and 3 give a
            // maximum of 3, so PregameTick runs steps 1 to 3 and finishes on step 4.
            this.mMaxCellPregameShowNumber = this.mMaxCellPregameShowNumber < cellVC.pregameShowNumber ? cellVC.pregameShowNumber : this.mMaxCellPregameShowNumber;
        }
    }

    /// <summary>
    /// Looks up the view in the cell type's collection and removes it there. All brick levels share
    /// mBrickVCs, and all jelly levels share mJellyVCs. Types without a collection leave cellVC
    /// null, so no view is destroyed.
    /// </summary>
    public void DestroyCell(Cell cell)
    {
        if (cell == null)
        {
            return;
        }
        CellViewController cellVC = null;
        switch (cell.cellType)
        {
            case Cell.CellType.Brick:
            case Cell.CellType.Brick2:
            case Cell.CellType.Brick3:
                BrickViewController brickVC;
                if (!this.mBrickVCs.TryGetValue(cell.ID, out brickVC))
                {
                    break;
                }
                this.mBrickVCs.Remove(cell.ID);
                cellVC = brickVC as BrickViewController;
                break;
            case Cell.CellType.Cage:
                CageViewController cageVC;
                if (this.mCageVCs.TryGetValue(cell.ID, out cageVC))
                {
                    this.mCageVCs.Remove(cell.ID);
                    cellVC = cageVC as CageViewController;
                    // A removed cage also turns off stretching on the gem it held.
                    if (this.mGameManager == null)
                    {
                        break;
                    }
                    Gem gemModel = null;
                    if (!this.mGameManager.State.GemField.TryGetValue(cell.point, out gemModel) || gemModel == null)
                    {
                        // With no gem or gem view to unlink, the cage view is still removed and
                        // destroyed below, after the jelly check.
                        break;
                    }
                    GemViewController gemVC = null;
                    if (!this.mGemVCs.TryGetValue(gemModel.ID, out gemVC) || gemVC == null)
                    {
                        break;
                    }
                    gemVC.isStretchEnabled = false;
                    gemVC.stretchListener = null;
                }
                break;
            case Cell.CellType.Jelly:
            case Cell.CellType.Gelly2:
            case Cell.CellType.Gelly3:
                JellyViewController jellyVC;
                if (this.mJellyVCs.TryGetValue(cell.ID, out jellyVC))
                {
                    this.mJellyVCs.Remove(cell.ID);
                    cellVC = jellyVC as JellyViewController;
                }
                break;
            case Cell.CellType.Lava:
                LavaViewController lavaVC;
                if (this.mLavaVCs.TryGetValue(cell.ID, out lavaVC))
                {
                    this.mLavaVCs.Remove(cell.ID);
                    cellVC = lavaVC as LavaViewController;
                }
                break;
            case Cell.CellType.Jumper:
                JumperViewController jumperVC;
                if (this.mJumperVCs.TryGetValue(cell.ID, out jumperVC))
                {
                    this.mJumperVCs.Remove(cell.ID);
                    cellVC = jumperVC as JumperViewController;
                }
                break;
        }

        // A jelly at this point is shown again when no brick or lava is left there, so the jelly
        // appears once its cover is destroyed.
        if (this.mGameManager != null)
        {
            Cell cellJelly = this.mGameManager.State.Field.GetCellByType(cell.point, Cell.CellType.Jelly);
            if (cellJelly != null && !this.mGameManager.State.Field.ContainInPoint(cell.point, Cell.CellType.Brick, Cell.CellType.Lava))
            {
                JellyViewController jellyVC;
                if (this.mJellyVCs.TryGetValue(cellJelly.ID, out jellyVC) && jellyVC != null)
                {
                    jellyVC.isShowing = true;
                }
            }
        }

        if (cellVC != null)
        {
            // The view is dropped from the pregame list before its destroy animation runs.
            this.mAllCells.Remove(cellVC);
            cellVC.DestroyCell(this.mUnitTime);
        }
    }

    /// <summary>
    /// Refreshes a damage-level view with the current unit time; other cell types and unregistered
    /// IDs are ignored.
    /// </summary>
    public void UpdateCell(Cell cell)
    {
        switch (cell.cellType)
        {
            case Cell.CellType.Brick:
            case Cell.CellType.Brick2:
            case Cell.CellType.Brick3:
                BrickViewController brickVC;
                if (this.mBrickVCs.TryGetValue(cell.ID, out brickVC))
                {
                    brickVC.UpdateView(this.mUnitTime);
                }
                break;
            case Cell.CellType.Jelly:
            case Cell.CellType.Gelly2:
            case Cell.CellType.Gelly3:
                JellyViewController jellyVC;
                if (this.mJellyVCs.TryGetValue(cell.ID, out jellyVC))
                {
                    jellyVC.UpdateView(this.mUnitTime);
                }
                break;
            case Cell.CellType.Jumper:
                JumperViewController jumperVC = null;
                if (this.mJumperVCs.TryGetValue(cell.ID, out jumperVC))
                {
                    jumperVC.UpdateView(this.mUnitTime);
                }
                break;
        }
    }

    /// <summary>
    /// Starts a tick step directly, without checking or setting IsProcessingMove.
    /// </summary>
    public void StartMove()
    {
        InnerTick();
    }

    private void CheckOnAddGemUnitTime(Gem gem)
    {
        if (gem == null)
        {
            return;
        }
        // A gem created as part of a special-gem combo switches both times to the special-create
        // values.
        if (gem.isInSpecGemCreateCombo)
        {
            this.mUnitTime = Configuration.SPEC_CREATE_UNIT_TIME;
            this.mRealUnitTime = Configuration.SPEC_CREATE_REAL_UNIT_TIME;
            return;
        }
    }

    private void CheckOnUniteGemUnitTime(Gem unitedGem)
    {
        if (unitedGem == null)
        {
            return;
        }
        // Special gem types always switch to the special-destroy timing. Other gems in a creation
        // combo only raise the timing: if mUnitTime is already at or above SPEC_CREATE_UNIT_TIME,
        // both values are kept as they are.
        switch (unitedGem.gemType)
        {
            case Gem.GemType.Bomb:
            case Gem.GemType.Cross:
            case Gem.GemType.Horisontal:
            case Gem.GemType.Vertical:
            case Gem.GemType.Destroyer:
                this.mUnitTime = Configuration.SPEC_DESTROY_UNIT_TIME;
                this.mRealUnitTime = Configuration.SPEC_DESTROY_REAL_UNIT_TIME;
                break;
            default:
                if (unitedGem.isInSpecGemCreateCombo)
                {
                    if (this.mUnitTime < Configuration.SPEC_CREATE_UNIT_TIME)
                    {
                        this.mUnitTime = Configuration.SPEC_CREATE_UNIT_TIME;
                        this.mRealUnitTime = Configuration.SPEC_CREATE_REAL_UNIT_TIME;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Clears the view maps, destroys the root together with every view parented under it, and then
    /// destroys this component; OnDestroy then unregisters from EventManager.
    /// </summary>
    public void Destroy()
    {
        this.mGemVCs.Clear();
        this.mGemsViewsByPoint.Clear();

        this.mHoleVCs.Clear();
        this.mBrickVCs.Clear();
        this.mCageVCs.Clear();
        this.mJellyVCs.Clear();
        this.mWallVCs.Clear();
        this.mLavaVCs.Clear();
        this.mJumperVCs.Clear();
        this.mTeleportVCs.Clear();
        this.mGamePointToTeleportVC.Clear();

        GameObject.Destroy(this.mRootObject);
        GameObject.Destroy(this);
    }

    /// <summary>
    /// No view reaction to mission events.
    /// </summary>
    public void OnCollectGemMission(Level level)
    {

    }

    public void OnDestroyObjectMission(Level level)
    {

    }

    /// <summary>
    /// Plays the gem's teleport animation and notifies the teleport view at the teleport cell's
    /// point, each only when the view exists.
    /// </summary>
    public void OnTeleportGem(Gem gem, Cell teleportCell)
    {
        GemViewController gemVC = null;
        if (mGemVCs.TryGetValue(gem.ID, out gemVC))
        {
            gemVC.StartTeleportAnimation(this.mUnitTime);
        }
        TeleportViewController teleportVC = null;
        if (mGamePointToTeleportVC.TryGetValue(teleportCell.point, out teleportVC))
        {
            teleportVC.OnTeleport();
        }
    }

    /// <summary>
    /// Each mode change clears the partial selection, so a gem picked under the previous mode never
    /// completes a move in the new one.
    /// </summary>
    public void ToDefaultState()
    {
        this._state = DelegateState.NormalState;
        this.mFirstGem = null;
        this.mSecondGem = null;
    }

    public void NeedOneGemRequest()
    {
        this._state = DelegateState.NeedOneGemState;
        this.mFirstGem = null;
        this.mSecondGem = null;
    }

    public void NeedTwoGemsRequest()
    {
        this._state = DelegateState.NeedTwoGemsState;
        this.mFirstGem = null;
        this.mSecondGem = null;
    }

    public void OnMoveEnd()
    {
        this._state = DelegateState.NormalState;
        this.mFirstGem = null;
        this.mSecondGem = null;
    }

    /// <summary>
    /// The first selected gem is held for a later OnGemEnter. In single-gem mode the selection is
    /// sent to the GUI and made a move at once, and the mode returns to normal whether or not the
    /// move was accepted.
    /// </summary>
    public void OnGemSelected(GemViewController gvc)
    {
        if (this.mIsBlocked)
        {
            return;
        }

        if (this.mFirstGem == null)
        {
            this.mFirstGem = gvc;
        }

        switch (this._state)
        {
            case DelegateState.NormalState:
                // Second gem is taken in OnGemEnter.
                if (this.mFirstGem == null)
                {
                    this.mFirstGem = gvc;
                }
                break;
            case DelegateState.NeedOneGemState:
                GUIManager.instance.OnGemSelected();
                TickByOneGemSelect(gvc.model);
                this._state = DelegateState.NormalState;
                break;
            case DelegateState.NeedTwoGemsState:
                if (gvc == null)
                {
                    break;
                }
                // Second gem is taken in OnGemEnter.
                if (this.mFirstGem == null)
                {
                    this.mFirstGem = gvc;
                }
                break;
        }
    }

    /// <summary>
    /// Releasing the held gem drops it from the pending selection; releasing any other gem changes
    /// nothing.
    /// </summary>
    public void OnGemUnselected(GemViewController gvc)
    {
        if (this.mFirstGem != null && this.mFirstGem == gvc)
        {
            this.mFirstGem = null;
        }
    }

    /// <summary>
    /// Dragging onto an orthogonally adjacent gem swaps the two; the first block does that in every
    /// mode but two-gem mode, where any other gem completes the selection, adjacent or not.
    /// </summary>
    public void OnGemEnter(GemViewController gvc)
    {
        if (this.mIsBlocked)
        {
            return;
        }

        if (this._state != DelegateState.NeedTwoGemsState && this.mFirstGem != null && this.mFirstGem != gvc)
        {
            this.mSecondGem = gvc;
            GamePoint gamePoint1 = this.mFirstGem.model.Point;
            GamePoint gamePoint2 = this.mSecondGem.model.Point;
            // Orthogonal adjacency: (3,4) and (3,5) pass, but the diagonal (3,4) and (4,5) does
            // not, so that pair is kept without a swap.
            if (gamePoint1.x == gamePoint2.x && (gamePoint1.y == gamePoint2.y + 1 || gamePoint1.y == gamePoint2.y - 1)
                || gamePoint1.y == gamePoint2.y && (gamePoint1.x == gamePoint2.x + 1 || gamePoint1.x == gamePoint2.x - 1))
            {
                // The selection is cleared even when TickBySwap ignores the swap because a move is
                // still running.
                TickBySwap(this.mFirstGem.model, this.mSecondGem.model);
                this.mFirstGem = null;
                this.mSecondGem = null;
            }
        }

        switch (this._state)
        {
            case DelegateState.NormalState:
                // The block above has already handled an adjacent pair and cleared mFirstGem, so
                // in normal mode this branch can only repeat the same check for a pair that is not
                // adjacent.
                if (this.mFirstGem != null && this.mFirstGem != gvc)
                {
                    this.mSecondGem = gvc;
                    GamePoint gamePoint1 = this.mFirstGem.model.Point;
                    GamePoint gamePoint2 = this.mSecondGem.model.Point;
                    if (gamePoint1.x == gamePoint2.x && (gamePoint1.y == gamePoint2.y + 1 || gamePoint1.y == gamePoint2.y - 1)
                        || gamePoint1.y == gamePoint2.y && (gamePoint1.x == gamePoint2.x + 1 || gamePoint1.x == gamePoint2.x - 1))
                    {
                        TickBySwap(this.mFirstGem.model, this.mSecondGem.model);
                        this.mFirstGem = null;
                        this.mSecondGem = null;
                    }
                }
                break;
            case DelegateState.NeedOneGemState:
                break;
            case DelegateState.NeedTwoGemsState:
                // Any second gem different from the first completes a two-gem selection. The pair
                // is cleared even if TickByTwoGemsSelect returns early because activity is blocked
                // or a move is running.
                if (this.mFirstGem != null && this.mFirstGem != gvc)
                {
                    this.mSecondGem = gvc;
                    TickByTwoGemsSelect(this.mFirstGem.model, this.mSecondGem.model);
                    this.mFirstGem = null;
                    this.mSecondGem = null;
                }
                break;
        }
    }

    /// <summary>
    /// Walks the strong explosion points through the point map. Each view found gets unite turned
    /// off and is appended to the caller's list. A null explosion, null points and points without
    /// views add nothing.
    /// </summary>
    private void DisableGemsUniteOnExplosion(GemExplosion explosion, LinkedList<GemViewController> disabledGems)
    {
        if (explosion == null)
        {
            return;
        }

        LinkedListNode<GamePoint> currentNode = null;
        LinkedListNode<GamePoint> nextNode = explosion.StrongExplosion.First;

        GemViewController gvc = null;
        while (nextNode != null)
        {
            currentNode = nextNode;
            nextNode = currentNode.Next;
            if (currentNode.Value == null)
            {
                continue;
            }

            gvc = null;
            if (!this.mGemsViewsByPoint.TryGetValue(currentNode.Value, out gvc) || gvc == null)
            {
                continue;
            }
            gvc.isUniteEnabled = false;
            disabledGems.AddLast(gvc);
        }
    }

    public void BlockActivity()
    {
        this.mIsBlocked = true;
    }

    public void UnblockActivity()
    {
        this.mIsBlocked = false;
    }
}
