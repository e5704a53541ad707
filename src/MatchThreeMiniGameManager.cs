/*
 * Runs the match-three board as a mini-game: Awake creates a fresh GameState, and Start prepares
 * the level, registers special cells, and asks the delegate to begin ticking. Player input arrives
 * through TickByGemsSelection, which uses only the currently selected spell, spends one step per
 * successful cast, and restores CanMoveNow on failure. Update only watches for PlayerWin and fires
 * OnWin once. Stone gems are produced as bonus gems carrying a random reward from the configured
 * bonus pack.
 */
using UnityEngine;

public class MatchThreeMiniGameManager : MatchThreeManager, IMiniGame
{
    private MiniGameType _type;
    public MiniGameType type { get { return _type; } }

    public GameStateSender gameStateSender { get { return this; } }

    private bool _miniGameIsStarted;
    public bool miniGameIsStarted { get { return _miniGameIsStarted; } private set { _miniGameIsStarted = value; } }

    private bool _miniGameIsEnded;
    public bool miniGameIsEnded { get { return _miniGameIsEnded; } private set { _miniGameIsEnded = value; } }

    /// <summary>
    /// Winning is tied to the ended flag, which Update sets just before OnWin.
    /// </summary>
    public override bool IsWin
    {
        get
        {
            return miniGameIsEnded;
        }
    }
    private MinigameBonus[] bonusPack;

    /// <summary>
    /// Unity calls Awake before Start, so State exists before PrepareLevel uses State.Field.
    /// </summary>
    private void Awake()
    {
        _type = MiniGameType.Match3;
        State = new GameState();
        IsInitialFalling = true;
    }

    private void Start()
    {
        PrepareLevel();
        Delegate.Tick(this);
        miniGameIsStarted = true;
        miniGameIsEnded = false;
    }

    /// <summary>
    /// Only PlayerWin is handled here. The miniGameIsEnded guard makes OnWin fire only once, even
    /// though the state stays PlayerWin on later frames.
    /// </summary>
    protected override void Update()
    {
        switch (State.GlobalGameState)
        {
            case GameState.GlobalGameStates.PlayerWin:
                if (miniGameIsEnded)
                {
                    break;
                }
                else
                {
                    State.CanMoveNow = false;
                    miniGameIsEnded = true;
                    OnWin();
                }
                break;
        }
    }

    /// <summary>
    /// When conditions are null, condition setup and the step, time, score and count updates are
    /// skipped, but OnLevelLoaded still runs.
    /// </summary>
    private void PrepareLevel()
    {
        State.Level = new Level(State.Field.Level);
        CheckSpecialCells();
        if (State.Level.conditions == null)
        {
            OnLevelLoaded();
            return;
        }
        for (int i = 0; i < State.Level.conditions.Length; i++)
        {
            if (State.Level.conditions[i] == null)
                continue;
            State.Level.conditions[i].PrepareGameManager(this);
        }
        // Steps take priority: if both steps and time are enabled, only the steps display is
        // updated.
        if (IsStepsEnabled)
            OnUpdateSteps(StepCount);
        else if (IsTimeEnabled)
            OnUpdateTime(TimeToEnd);
        OnUpdateScore(Score);
        OnUpdateThingCount();
        OnLevelLoaded();
    }

    /// <summary>
    /// This walks every cell in every column and row and keeps a running count per cell type. For
    /// example, three lava cells write 1, then 2, then 3, so both dictionaries end at 3. It also
    /// registers lava, jumper and start cells in their lists and tells the delegate about each
    /// cell.
    /// </summary>
    private void CheckSpecialCells()
    {
        int count = 0;
        for (int i = 0; i < State.Field.Width; i++)
        {
            for (int j = 0; j < State.Field.Height; j++)
            {
                Cell[] cellArray = State.Field.GetCells(new GamePoint(i, j));
                foreach (Cell c in cellArray)
                {
                    if (c == null)
                        continue;

                    if (!State.cellCountOnFieldByType.TryGetValue(c.cellType, out count))
                        count = 1;
                    else
                        count++;

                    State.cellCountOnFieldByType[c.cellType] = count;
                    State.cellStartCountByType[c.cellType] = count;

                    switch (c.cellType)
                    {
                        case Cell.CellType.Lava:
                            State.LavaCells.Add(c as LavaCell);
                            break;
                        case Cell.CellType.Jumper:
                            (c as Jumper).GenerateColor(State.gemsColorCount);
                            State.JumperCells.Add(c as Jumper);
                            break;
                        case Cell.CellType.StartCell:
                            State.StartCells.Add(c as StartCell);
                            break;
                    }

                    Delegate.SpecialCellAdded(c);
                }
            }
        }
    }

    /// <summary>
    /// The field is always overwritten with whatever the lookup puts in its out value, even when
    /// the lookup fails.
    /// </summary>
    public void SetMinigameBonusPack(int id)
    {
        MinigameBonus[] bonusPack = null;
        Configuration.TryGetMinigameBonusPack(id, out bonusPack);
        this.bonusPack = bonusPack;
    }

    public void AddMinigameBonus(MinigameBonus bonus)
    {
        Manager.instance.AddMinigameBonus(bonus, this);
    }

    /// <summary>
    /// Without a bonus pack the gem carries no bonus. Otherwise each bonus in the pack is picked
    /// with equal chance.
    /// </summary>
    protected override Gem CreateStoneGem()
    {
        BonusGem gem = new BonusGem();
        if (bonusPack == null)
        {
            return gem;
        }
        gem.bonus = bonusPack[mRandom.Next(bonusPack.Length)];
        return gem;
    }

    /// <summary>
    /// Without a selected spell this returns false and leaves CanMoveNow unchanged. In every other
    /// path CanMoveNow is cleared first and set back to true on any failure.
    /// </summary>
    public override bool TickByGemsSelection(params Gem[] gems)
    {
        if (State.MainPlayer.selectedSpell == null)
        {
            return false;
        }

        State.CanMoveNow = false;
        Gem gem1 = null, gem2 = null;
        // The spell selection UI is cleared before activation, so it is cleared even when the cast
        // fails.
        OnSpellUnselected();

        switch (State.MainPlayer.selectedSpell.ActivateParameters)
        {
            case Spell.SpellActivateParams.NeedOneGem:
                // Missing or null gems restore CanMoveNow and return false.
                if (gems.Length < 1 || (gem1 = gems[0]) == null)
                {
                    State.CanMoveNow = true;
                    return false;
                }

                if (State.MainPlayer.selectedSpell.Activate(this, gem1))
                {
                    IsInitialFalling = false;
                    State.MainPlayer.activatedSpell.Add(State.MainPlayer.selectedSpell);
                    State.MainPlayer.selectedSpell = null;

                    // A cast uses up a step. StepCount is clamped at 0, so 0 becomes -1 and then 0
                    // again, while the stone-gem countdown is not clamped.
                    stepCountToNextStoneGem--;
                    StepCount = StepCount - 1;
                    StepCount = StepCount < 0 ? 0 : StepCount;

                    if (IsStepsEnabled)
                        OnUpdateSteps(StepCount);

                    return true;
                }
                State.CanMoveNow = true;
                return false;
            case Spell.SpellActivateParams.NeedTwoGems:
                if (gems.Length < 2 || (gem1 = gems[0]) == null || (gem2 = gems[1]) == null)
                {
                    State.CanMoveNow = true;
                    return false;
                }

                if (State.MainPlayer.selectedSpell.Activate(this, gem1, gem2))
                {
                    IsInitialFalling = false;
                    State.MainPlayer.activatedSpell.Add(State.MainPlayer.selectedSpell);
                    State.MainPlayer.selectedSpell = null;

                    stepCountToNextStoneGem--;
                    StepCount = StepCount - 1;
                    StepCount = StepCount < 0 ? 0 : StepCount;

                    if (IsStepsEnabled)
                        OnUpdateSteps(StepCount);

                    return true;
                }
                State.CanMoveNow = true;
                return false;
            // Spells that need no gem parameters are not activated through this path.
            default:
                State.CanMoveNow = true;
                return false;
        }
    }

    public override void OnGameEnd()
    {
        if (Delegate != null)
            Delegate.Destroy();

        Destroy(this);
    }
}
