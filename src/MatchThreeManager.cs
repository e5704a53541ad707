/*
 * Runs the rules of a match-three board as an abstract Unity component. Player input through
 * TickBySwap or OnActivateSpellRequest changes the board and sets State.TickPhase. Repeated calls
 * to Tick then walk the phases: remove, fall and refill, teleport/drift/bring-down, union
 * detection, special-gem activity and special explosions, ending in OnMoveInitTick, which closes
 * the move or declares win or loss. Update runs every frame for the countdown and the PlayerWin,
 * PlayerLoose and MiniGamePrepare states. All board data lives in State: GemField maps points to
 * gems, Gems holds registered gems, MovedGems lists gems needing a union check,
 * GemsToAdd/GemsToRemove hold pending changes, and ActivatedSpecialGems queues specials to
 * explode. Tick returns a delay factor, and -1f where a move or the game ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// Subclasses supply the win test, the gem-selection move and the end-of-game handler. Every other
/// step of the move cycle here is virtual or protected, so a game variant can replace single phases
/// while keeping the shared State bookkeeping.
/// </summary>
public abstract class MatchThreeManager : GameStateSender
{
    //! Логика работы калбэков игры (анимации и т.п.)
    public IGameManagerDelegate Delegate { get; set;}

    //! Статистика (нужна для миниигр)
    internal StatCollector Collector { get; set;}

    //Modificators
    protected int m_ComboModificator = 1;
    /// <summary>
    /// Points earned during the current move only. Every scoring site adds the same amount here and
    /// to Score. OnMoveInitTick reports it through OnPointsCollectedEvent and then zeroes it, and
    /// ProcesRemovesBySpell scales it by the spell coefficient.
    /// </summary>
    protected int m_NotFixatedScore = 0;

    //Cells and completion states
    protected bool IsPlayerCompleteLevel = false;
    /// <summary>
    /// Group id passed to every cell explosion call so a cell can tell one union or blast from
    /// another. It is advanced after each union in CheckUnions, after each full
    /// CheckSpecialExplodes pass and after each spell removal.
    /// </summary>
    protected int m_UniteGroupId = 0;
    /// <summary>
    /// Seconds spent in the Game state, counted even when there is no time limit. The win and lose
    /// branches of Update copy it to Collector and set it to -1, so their notifications run once.
    /// CheckPregems and ProcessFallAndAddGems compare it with ADD_AFTER_SECOND before putting time
    /// parameters on new gems.
    /// </summary>
    protected float m_TotalTime = 0;

    //Is mechanism of cell transformation and activity checked in this move
    protected bool m_CellActivityCheckedInThisTick = false;

    //Is time on game running out
    protected bool m_TimeIsRunningOut = false;

    //Random class needed for different destriperations with grid
    protected static System.Random mRandom = new System.Random();

    //! Выиграл ли игрок
    public abstract bool IsWin { get; }

    //! Ход выбором самоцветов
    public abstract bool TickByGemsSelection(params Gem[] gems);

    //! Завершение игры
    public abstract void OnGameEnd();

    //! Состояние системы, назодится в пределах уровня
    public GameState State { get; protected set; }

    //! Включить ли ограничение по времени
    public bool IsTimeEnabled { get; set; }

    //! Сколько времени до конца игры
    public float TimeToEnd { get; set; }

    //! Включить ли ограничение по ходам
    public bool IsStepsEnabled { get; set; }

    //! Сколько ходов осталось
    public int StepCount { get; set; }

    //! Сколько убрано самоцветов
    public int Score { get; protected set; }

    //! Изменяются ли с течением времени условия на поле
    public bool WaterIsEnabled { get; set; }

    //! Включены ли какам-либо способом каменные самоветы на доске
    public bool IsStoneGemsEnabled { get; set; }

    //! В конце игры разрушать ли все спешальные самоцветы на поле
    public bool IsEnabledSpecGemExplodeOnGameEnd { get; set; }

    //! Сколько ходов осталось до следующего каменного самоцвета
    public int stepCountToNextStoneGem {get; internal set;}

    //! Сколько каменных самоцветов сейчас падает
    //! Предельное количество - по текущему уровню
    public int DroppedStoneGemsOnField { get; protected set; }

    //! Можно ли запустить миниигру
    public bool CanStartMiniGame { get; protected set; }
    /// <summary>
    /// Set by StartMiniGameRequest or CancelMiniGameRequest. The MiniGamePrepare branch of Update
    /// waits for it before choosing between the mini game and the plain win.
    /// </summary>
    public bool OnMiniGameCheckingComplete { get; protected set; }

    //! Включены ли какам-либо способом самоцветы с заложенным полем бонуса, либо отдельно без каменных
    public bool IsTimeGemsEnabled { get; set; }

    //! Сколько количество каменных самоцветов было подобрано
    public int CollectedDroppedGemsCount { get; protected set; }

    //! Включена ли миниигра
    public bool IsMiniGameEnabled { get; set; }

    //! Тип миниигры
    public MiniGameType MiniGameType { get; set; }
    
    //! Падают ли по правилам все драгоценные камни за раз в игре
    public bool IsInitialFalling {get; internal set;}
    /// <summary>
    /// Step added to m_ComboModificator after each union or spell removal. OnMoveInitTick turns the
    /// modifier back into a union count: with step 1 and three unions in one move the modifier
    /// reaches 4, and MaxUniteCount = (4 - 1) / 1 = 3.
    /// </summary>
    public static int COMBINATION_MODIFICATOR_ITERATOR = 1;
    /// <summary>
    /// OnFieldInitTick ends the game at once when the level has fewer gem colours than this.
    /// </summary>
    public static int GEM_MIN_COLOR_COUNT = 2;
    /// <summary>
    /// HasPossibleMoves needs at least one colour with this many gems on the board, otherwise the
    /// player loses instead of getting a shuffle.
    /// </summary>
    public const int MINIMAL_GEMS_ONE_COLOR_FOR_MOVE = 3;
    /// <summary>
    /// Lower bound on pregem positions at field init and on registered gems at move init; below it
    /// the game ends or is lost.
    /// </summary>
    public const int MINIMAL_TOTAL_GEMS_COUNT = 4;

    //! Юнити скриптовое событие обновления состояния каждый кадр
    protected virtual void Update()
    {
        // Outside the game scene nothing is updated, including the timer.
        if (Manager.instance.SceneType != Manager.SceneTypeEnum.Game)
        {
            return;
        }

        // Each frame handles the global state. Only the Game branch runs the countdown; the other
        // three branches react once to a finished level.
        switch (State.GlobalGameState)
        {
            case GameState.GlobalGameStates.Game:

            // Accumulated before the time-limit check, so levels without a time limit still
            // collect play time for Collector and for the time-gem delay.
            m_TotalTime += Time.deltaTime;

            if (IsTimeEnabled)
            {
                // Once the level is complete the countdown freezes. The call still runs so an
                // active low-time warning is withdrawn.
                if (IsPlayerCompleteLevel)
                {
                     CheckTimeRunningOut();
                     return;
                }

                // The previous value is kept to compare whole seconds. OnUpdateTime fires when the
                // integer part changes, e.g. 10.02 to 9.99 gives 10 != 9, or when the timer first
                // reaches exactly 0 after the clamp below.
                float savedTimer = TimeToEnd;
                TimeToEnd -=  Time.deltaTime;

                // Clamped so TimeToEnd never goes negative and the zero test below sees an exact
                // 0.
                TimeToEnd = (TimeToEnd < 0) ? 0 : TimeToEnd;

                if (((int)savedTimer != (int)TimeToEnd) || (savedTimer > 0 && TimeToEnd == 0))
                {
                    OnUpdateTime(TimeToEnd);
                }

                CheckTimeRunningOut();

                // Expiry is only decided while CanMoveNow is set. If time runs out during a
                // cascade, the decision waits until the cascade ends and moves are unlocked.
                if (TimeToEnd <= 0 && State.CanMoveNow)
                {
                    //Проверить, собраны ли все необходимые комбинации
                    if (CheckMission())
                    {
                        // With the mission met and end-of-game explosions enabled, the first pass
                        // marks the level complete, switches to the special-explosion phase and
                        // calls Delegate.Tick to restart ticking. Otherwise the win is declared at
                        // once.
                        if (!IsPlayerCompleteLevel && IsEnabledSpecGemExplodeOnGameEnd)
                        {
                            IsPlayerCompleteLevel = true;
                            State.TickPhase = GameState.TickPhases.TickPhaseSpecialGemExplode;
                            OnPlayerCompleteLevel();
                            OnSpecialGemExplode();
                            Delegate.Tick(this);
                        }
                        else
                        {
                            OnGameWin();
                        }
                    }
                    else
                    {
                        // A failed mission also sets IsPlayerCompleteLevel, which freezes the
                        // timer on later frames before the state change is handled.
                        IsPlayerCompleteLevel = true;
                        State.GlobalGameState = GameState.GlobalGameStates.PlayerLoose;
                    }
                    // Run again after IsPlayerCompleteLevel may have changed, so an active
                    // low-time warning is cancelled in the same frame.
                    CheckTimeRunningOut();
                }

            }
            break;

            case GameState.GlobalGameStates.PlayerWin:

            // m_TotalTime is set to -1 below, so this block and OnWin run once even though the
            // state stays PlayerWin on later frames.
            if (m_TotalTime >= 0)
            {
                State.CanMoveNow = false;
                if (Collector != null)
                {
                    Collector.PlayerWin = true;
                }
                if (Collector != null)
                {
                    Collector.TotalTime = m_TotalTime;
                }
                m_TotalTime = -1;
                OnWin();
            }
            break;

            case GameState.GlobalGameStates.PlayerLoose:

            if (m_TotalTime >= 0)
            {
                State.CanMoveNow = false;
                if (Collector != null)
                {
                    Collector.PlayerWin = false;
                }
                if (Collector != null)
                {
                    Collector.TotalTime = m_TotalTime;
                }
                m_TotalTime = -1;
                // OnLose gets two flags computed with afterGameOver = true: whether extra steps
                // can be bought normally and whether they can be bought through ads.
                OnLose(State.CanBuySteps(this, true), State.CanBuyStepsByAds(this, true));
            }
            break;

            case GameState.GlobalGameStates.MiniGamePrepare:

            // Waits until the player has answered the mini-game prompt; until then the state stays
            // MiniGamePrepare.
            if (OnMiniGameCheckingComplete)
            {
                // A declined or unavailable mini game turns into PlayerWin, which the next frame
                // handles like a normal win. Otherwise the level's mini game is marked done and
                // the Manager starts it.
                State.GlobalGameState =(CanStartMiniGame ? GameState.GlobalGameStates.MiniGame : GameState.GlobalGameStates.PlayerWin);
                if (State.GlobalGameState != GameState.GlobalGameStates.PlayerWin)
                {
                    State.Level.miniIsCompleted = true;
                    Manager.instance.OnStartMinigame();
                }
               
            }
            break;
        }
    }

    /// <summary>
    /// Edge-triggered warning: m_TimeIsRunningOut remembers the current state, so
    /// OnLittleTimeLeftEvent and OnBigTimeLeftEvent fire only on transitions. Falling below
    /// GAME_RUNNING_OUT_TIMER raises the little-time event once. A time gem that lifts TimeToEnd
    /// back above it raises the big-time event once.
    /// </summary>
    private void CheckTimeRunningOut()
    {
        // After completion no new warning is raised; an active one is cancelled once and the
        // method stops there.
        if (IsPlayerCompleteLevel)
        {
            if (m_TimeIsRunningOut)
            {
                m_TimeIsRunningOut = false;
                OnBigTimeLeftEvent();
            }
            return;
        }
        // TimeToEnd > 0 keeps a timer that already reached zero from starting a new warning.
        if (TimeToEnd <= Configuration.GAME_RUNNING_OUT_TIMER && TimeToEnd > 0 && !m_TimeIsRunningOut)
        {
            m_TimeIsRunningOut = true;
            OnLittleTimeLeftEvent();
        }
        else if (TimeToEnd > Configuration.GAME_RUNNING_OUT_TIMER && m_TimeIsRunningOut)
        {
            m_TimeIsRunningOut = false;
            OnBigTimeLeftEvent();
        }
    }

    //when user swap some gems
    public virtual bool TickBySwap(Gem gem1, Gem gem2)
    {
        // Swaps are refused while a cascade is running; OnMoveInitTick sets CanMoveNow again at
        // the end of the move.
        if (!State.CanMoveNow)
        {
            return false;
        }

        // A swap with a missing gem is ignored without touching the board.
        if (gem1 == null || gem2 == null)
        {
            return false;
        }

        // Gems standing in a cage or jumper cell cannot be swapped.
        if (State.Field.ContainInPoint(gem1.Point, Cell.CellType.Cage,Cell.CellType.Jumper) ||
            State.Field.ContainInPoint(gem2.Point, Cell.CellType.Cage, Cell.CellType.Jumper))
        {
            return false;
        }

        // Cleared so that CheckUnions below destroys matches instead of only reporting them, as it
        // does during filling or shuffling.
        IsInitialFalling = false;

        // The swap is applied to the gems and GemField before any check, because both
        // CheckSwappedGems and CheckUnions read the board as it looks after the swap.
        GamePoint temp = new GamePoint(gem1.Point);
        gem1.Point = new GamePoint(gem2.Point);
        gem2.Point = temp;

        State.GemField[gem1.Point] = gem1;
        State.GemField[gem2.Point] = gem2;


        // Both gems go into MovedGems so CheckUnions starts its scan from them.
        State.MovedGems.AddLast(gem1);
        State.MovedGems.AddLast(gem2);

        // onSwap stays set only while the checks run; every exit path below clears it.
        gem1.onSwap = true;
        gem2.onSwap = true;

        Delegate.GemMoved(gem1);
        Delegate.GemMoved(gem2);
        // Special-with-special combinations are tested first. When one applies, a step is used up
        // and the explosion starts right away in the special-explosion phase; ordinary unions are
        // not searched.
        if (CheckSwappedGems(gem1, gem2))
        {
            gem1.onSwap = false;
            gem2.onSwap = false;
            State.CanMoveNow = false;
            // Pre-decrement then clamp: 5 becomes 4, and 0 becomes -1 and is reset to 0. The count
            // is decremented even when steps are disabled; it is only reported when they are
            // enabled.
            StepCount = (--StepCount < 0) ? 0 : StepCount;
            if (IsStepsEnabled)
            {
                OnUpdateSteps(StepCount);
            }
            // Counter toward the next stone gem; it is decremented on every accepted move and is
            // not clamped here.
            stepCountToNextStoneGem--;

            State.TickPhase = GameState.TickPhases.TickPhaseSpecialGemExplode;
            // Explodes the queued specials now. The following Tick calls continue from the
            // special-explosion phase until the queue is empty.
            CheckSpecialExplodes();
            return true;
        }
        else if (!CheckUnions(gem1, gem2))
        {
            // No special combination and no union: the swap is undone in the gems and GemField,
            // and the delegate is told both gems moved back. The step is not spent and the method
            // returns false.
            temp = new GamePoint(gem1.Point);
            gem1.Point = new GamePoint(gem2.Point);
            gem2.Point = temp;
            
            State.GemField[gem1.Point] = gem1;
            State.GemField[gem2.Point] = gem2;
            
            Delegate.GemMoved(gem1);
            Delegate.GemMoved(gem2);

            gem1.onSwap = false;
            gem2.onSwap = false;

            return false;
        }

        // CheckUnions has already destroyed the matched gems and created any special gem. Only the
        // step accounting is left, and the next Tick starts at the remove phase.
        gem1.onSwap = false;
        gem2.onSwap = false;
        State.CanMoveNow = false;
        StepCount = (--StepCount < 0) ? 0 : StepCount;
        if (IsStepsEnabled)
        {
            OnUpdateSteps(StepCount);
        }

        stepCountToNextStoneGem--;
        State.TickPhase = GameState.TickPhases.TickPhaseRemove;

        return true;
    }

    //Must be override by game ideology
    protected virtual bool CheckSwappedGems(Gem gem1, Gem gem2)
    {
        // Handles swaps of two special gems and returns true when a pair combination applies. Each
        // branch changes the specials' flags and puts the gems that should explode into
        // ActivatedSpecialGems. A bomb paired with an ordinary gem, and pairs with no branch,
        // return false so TickBySwap falls back to normal unions.
        if (gem1 != null && gem2 != null)
        {
            // Two line gems: the first turns into a cross explosion and is the only one queued,
            // and the second is deactivated.
            if(gem1 is CrossExplodeGem && gem2 is CrossExplodeGem)
            {
                (gem1 as CrossExplodeGem).IsCrossExplode = true;
                gem2.IsDeactivated = true;
                State.ActivatedSpecialGems.AddLast(gem1);
                return true;
            }
            else if(gem1 is BombGem && gem2 is BombGem)
            {
                // Two bombs: both get diameter 5 and wait to explode, the second is deactivated,
                // and only the first is queued.
                BombGem bomb1 = gem1 as BombGem;
                bomb1.ExplodeDiameter = 5;
                bomb1.IsWaitMomentToExplode = true;
                BombGem bomb2 = gem2 as BombGem;
                bomb2.ExplodeDiameter = 5;
                bomb2.IsWaitMomentToExplode = true;
                bomb2.IsDeactivated = true;
                State.ActivatedSpecialGems.AddLast(bomb1);
                return true;
            }
            else if(gem1 is DestroyerGem || gem2 is DestroyerGem)
            {
                // Reorders the pair so gem1 is always the destroyer in the branches below.
                if (gem2 is DestroyerGem)
                {
                    Gem tempGem = gem1;
                    gem1 = gem2;
                    gem2 = tempGem;
                }

                // Destroyer with a line gem: both are deactivated, every gem of the line gem's
                // colour is replaced by a random line gem, and all of them are queued together
                // with the pair.
                if (gem2 is CrossExplodeGem)
                {
                    DestroyerGem destroyer = gem1 as DestroyerGem;
                    destroyer.IsDeactivated = true;
                    CrossExplodeGem horisontalLine = gem2 as CrossExplodeGem;
                    horisontalLine.IsDeactivated = true;

                    LinkedList<Gem> actGems = ReplaceGemsToLineExplode(gem2.ColorIndex);

                    State.ActivatedSpecialGems.AddLast(destroyer);
                    State.ActivatedSpecialGems.AddLast(horisontalLine);
                    State.AddActivatedSpecialGems(actGems);

                    return true;
                }
                else if (gem2 is BombGem)
                {
                    // Destroyer with a bomb: same pattern as the line case, but every gem of the
                    // bomb's colour becomes a bomb.
                    DestroyerGem destroyer = gem1 as DestroyerGem;
                    destroyer.IsDeactivated = true;
                    BombGem bomb = gem2 as BombGem;
                    bomb.IsDeactivated = true;

                    LinkedList<Gem> actGems = ReplaceGemsToBombExplode(gem2.ColorIndex);

                    State.ActivatedSpecialGems.AddLast(bomb);
                    State.ActivatedSpecialGems.AddLast(destroyer);
                    State.AddActivatedSpecialGems(actGems);

                    return true;
                }
                else if(gem2 is DestroyerGem)
                {
                    // Two destroyers: the first is made a total destroyer, the second is
                    // deactivated, and both are queued.
                    DestroyerGem destroyer1 = (DestroyerGem)gem1;
                    destroyer1.IsTotalDestroyer = true;
                    DestroyerGem destroyer2 = (DestroyerGem)gem2;
                    destroyer2.IsDeactivated = true;
                    State.ActivatedSpecialGems.AddLast(destroyer1);
                    State.ActivatedSpecialGems.AddLast(destroyer2);
                    return true;
                }

                // Destroyer with an ordinary gem: the destroyer adopts the partner's colour and is
                // queued alone.
                gem1.ColorIndex = gem2.ColorIndex;
                State.ActivatedSpecialGems.AddLast(gem1);
                return true;
            }
            else if (gem1 is BombGem || gem2 is BombGem)
            {
                // Reorders the pair so gem1 is the bomb.
                if (gem2 is BombGem)
                {
                    Gem tempGem = gem1;
                    gem1 = gem2;
                    gem2 = tempGem;
                }
                // Bomb with a line gem: the line gem becomes a cross of width 3 and the bomb is
                // deactivated; both are queued, the line gem first.
                if ((gem2 is CrossExplodeGem))
                {
                    CrossExplodeGem horisontLine = gem2 as CrossExplodeGem;
                    horisontLine.IsCrossExplode = true;
                    horisontLine.Width = 3;

                    BombGem bomb = gem1 as BombGem;
                    bomb.IsWaitMomentToExplode = false;
                    bomb.IsDeactivated = true; 
                    State.ActivatedSpecialGems.AddLast(gem2);
                    State.ActivatedSpecialGems.AddLast(gem1);

                    return true;
                }
            }
        }
        // Also reached when either gem is null.
        return false;
    }

    protected LinkedList<Gem> ReplaceGemsToLineExplode(int colorIndex)
    {
        // Works on an array copy of State.Gems because RemoveGem and AddGemToField change that
        // list inside the loop. Gems created here are not in the copy, so they are never replaced
        // again in the same call. Each matching gem is reported as united, removed, and replaced
        // by a new line gem built from it. The new gems are returned so the caller can queue them
        // for explosion.
        LinkedList<Gem> activateGems = new LinkedList<Gem>();
        Gem[] startGems = new Gem[State.Gems.Count];
        //Antipicp ReSharper
        State.Gems.CopyTo(startGems, 0);
        foreach (Gem gem in startGems)
        {
            if (gem.ColorIndex != colorIndex)
            {
                continue;
            }
            Delegate.GemUnited(gem);
            RemoveGem(gem);
            Gem newGem = null;

            // Next(100) < 50 picks horizontal or vertical with equal chance for each replaced gem.
            if (mRandom.Next(100) < 50)
            {
                newGem = new HorisontalExplodeGem(gem);
            }
            else
            {
                newGem = new VerticalExplodeGem(gem);
            }
            AddGemToField(newGem);
            activateGems.AddLast(newGem);
        }
        return activateGems;
    }

    protected LinkedList<Gem> ReplaceGemsToBombExplode(int colorIndex)
    {
        // Same replacement pattern as ReplaceGemsToLineExplode, with a bomb built from each gem of
        // the given colour.
        LinkedList<Gem> activateGems = new LinkedList<Gem>();
        Gem[] startGems = new Gem[State.Gems.Count];
        //Antipicp ReSharper
        State.Gems.CopyTo(startGems, 0);
        foreach (Gem gem in startGems)
        {
            if (gem.ColorIndex != colorIndex)
            {
                continue;
            }
            Delegate.GemUnited(gem);
            RemoveGem(gem);
            Gem newGem = null;

            newGem = new BombGem(gem);

            AddGemToField(newGem);       
            activateGems.AddLast(newGem);
        }
        return activateGems;
    }

    //Swapping two gems by their point
    protected void SwapGems(Gem gem1, Gem gem2)
    {
        // Swaps two gems' points and GemField entries and notifies the delegate. It does no
        // validity checks and no step accounting.
        GamePoint temp = new GamePoint(gem1.Point);
        gem1.Point = new GamePoint(gem2.Point);
        gem2.Point = temp;
        
        State.GemField[gem1.Point] = gem1;
        State.GemField[gem2.Point] = gem2;
        
        Delegate.GemMoved(gem1);
        Delegate.GemMoved(gem2);
    }

    //Main tick method for noninteractive game process, quality
    public float Tick()
    {
        // Runs one phase of the cascade per call. The phase methods set the next State.TickPhase
        // themselves; several of them fall straight into the next phase in the same call. The
        // returned value is that phase's delay factor.
        switch (State.TickPhase)
        {
            case GameState.TickPhases.TickFieldInit:
                return OnFieldInitTick();
                
            case GameState.TickPhases.TickPhaseRemove:
                return OnRemoveTick();

            case GameState.TickPhases.TickPhaseFallAdd:
                return OnFallAddTick();

            case GameState.TickPhases.TickPhaseDrift:
                return OnDriftTick();

            case GameState.TickPhases.TickPhaseUnion:
                return OnUnionTick();

            case GameState.TickPhases.TickCheckSpecialGemActivity:
                return OnCheckSpecialGemTick();

            case GameState.TickPhases.TickPhaseSpecialGemExplode:
                return OnSpecialGemExplodeTick();

            case GameState.TickPhases.TickMoveInit:
                return OnMoveInitTick();

            default:
                // An unknown phase is reset to remove and a delay of 1 is returned.
                State.TickPhase = GameState.TickPhases.TickPhaseRemove;
                break;
        }
        return 1f;
    }

    //there state for first init field tick
    protected virtual float OnFieldInitTick()
    {
        // A level with too few pregem positions or colours ends the game before any gem is made.
        if (State.Field.PregemsPos.Count < MINIMAL_TOTAL_GEMS_COUNT || State.gemsColorCount < GEM_MIN_COLOR_COUNT)
        {
            Manager.instance.OnGameEnd(this);
            return -1f;
        }
        // The phase is set first so the next Tick after filling checks unions.
        State.TickPhase = GameState.TickPhases.TickPhaseUnion;

        // Regenerates the whole board into GemField until CheckUnions reports no ready-made union
        // and HasMove finds at least one possible move.
        do
        {
            State.GemField.Clear();
            CheckPregems();
        } while (CheckUnions() || !HasMove());

        // So far the gems exist only in GemField. They are queued with AddGem and GemField is
        // cleared, and ProcessAdds then registers each gem properly (id, Gems list, colour count,
        // GemField again).
        foreach (Gem gem in State.GemField.Values)
        {
            AddGem(gem);
        }
        State.GemField.Clear();
        ProcessAdds();
        return 1f;
    }

    //there is state for delete unites
    protected virtual float OnRemoveTick()
    {
        // Handles removals queued in GemsToRemove, then falls straight into falling and refilling
        // in the same tick.
        ProcessRemoves();
        State.TickPhase = GameState.TickPhases.TickPhaseFallAdd;
        return  OnFallAddTick();
    }

    //there is state for fall gems and add them to field
    protected virtual float OnFallAddTick()
    {
        // ProcessFallAndAddGems only queues the refill gems through AddGem, so ProcessAdds has to
        // run afterwards to put them on the field.
        float fallTick = ProcessFallAndAddGems();

        ProcessAdds();

        State.TickPhase = GameState.TickPhases.TickPhaseDrift;
        // The largest start delay is scaled by the field height; for example a delay of 4 on an
        // 8-high field gives 0.5.
        return fallTick/State.Field.Height;
    }

    //there is state for checking drift
    protected virtual float OnDriftTick()
    {
        // The checks run in priority order: teleports, diagonal drift, then stone collection. Any
        // change sends the board back through removal and falling; drift moves one cell step, so
        // its delay is 1 / Height.
        if (CheckTeleports())
        {
            State.TickPhase = GameState.TickPhases.TickPhaseRemove;
            return 1f;
        }
        else if (CheckDrift())
        {
            State.TickPhase = GameState.TickPhases.TickPhaseRemove;
            return 1f / State.Field.Height;
        }
        else if (CheckBringDown())
        {
            State.TickPhase = GameState.TickPhases.TickPhaseRemove;
            return 1f;
        }
        // A settled board goes straight on to union detection in the same tick.
        State.TickPhase = GameState.TickPhases.TickPhaseUnion;
        return OnUnionTick();
    }

    //there is state for defining union
    protected virtual float OnUnionTick()
    {
        // CheckUnions without swapped gems already destroys matched gems and creates specials; the
        // remove phase then lets the gaps fill.
        if (CheckUnions())
        {
            State.TickPhase = GameState.TickPhases.TickPhaseRemove;
            return 0.6f;
        }
        State.TickPhase = GameState.TickPhases.TickCheckSpecialGemActivity;
        return OnCheckSpecialGemTick();
    }

    //there is state for defining special gem explode activating
    protected virtual float OnCheckSpecialGemTick()
    {
        // The flag stays true only when no gem reports special activity. In that case the
        // move-closing phase follows; otherwise the activated gems are queued and the explosion
        // phase follows.
        bool hasChanges = true;

        foreach (Gem gem in State.Gems)
        {
            if (gem.CheckSpecialActivity())
            {
                State.ActivatedSpecialGems.AddLast(gem);
                hasChanges = false;
            }
        }

        if (hasChanges)
        {
            State.TickPhase = GameState.TickPhases.TickMoveInit;
        }
        else
        {
            State.TickPhase = GameState.TickPhases.TickPhaseSpecialGemExplode;
        }

        return 0.3f;
    }

    //there is state for special gem exploding (destroyer, horizontal, vertical, bomb)
    protected virtual float OnSpecialGemExplodeTick()
    {
        //Activate all special gems when player collected all mission materials
        if (IsPlayerCompleteLevel)
        {
            // After the level is complete, every special gem on the board joins the explosion
            // queue.
            ActivateAllSpecialGems();
        }

        // CheckSpecialExplodes returns false only when ActivatedSpecialGems is empty; then the
        // board goes through removal and falling. Otherwise the phase stays the same and the next
        // tick explodes again.
        if (!CheckSpecialExplodes())
        {
            State.TickPhase = GameState.TickPhases.TickPhaseRemove;
            return 0.5f;
        }

        return 0.3f;
    }

    //there state for tick before make new move
    protected virtual float OnMoveInitTick()
    {
        // End-of-level sequence after completion. One queued move-made special is placed per tick,
        // each adding MOVE_SPEC_TRANSFROM_COST and using a step. When none are queued, remaining
        // specials are exploded. Otherwise new specials are made from the remaining steps. Because
        // each placement uses a step, MakeSpecialGemsFromMoves eventually finds no steps and the
        // method continues below.
        if (IsPlayerCompleteLevel)
        {
            if (State.GemsToSpecialTransform.Count > 0)
            {
                AddMoveSpecialGemToField();
                State.TickPhase = GameState.TickPhases.TickMoveInit;
                Score += Configuration.MOVE_SPEC_TRANSFROM_COST;
                OnUpdateScore(Score);
                return 0.3f;
            }
            else if (IsHasSpecialGems())
            {
                State.TickPhase = GameState.TickPhases.TickPhaseSpecialGemExplode;
                return 1.3f;
            }
            else if (MakeSpecialGemsFromMoves())
            {
                State.TickPhase = GameState.TickPhases.TickMoveInit;
                return 1f;
            }
        }

        // With no move left the game is won if the mission is met, lost if the board can no longer
        // form a line, and shuffled otherwise.
        if (!HasMove())
        {
            if (CheckMission())
            {
                // The first time the mission is met here, the level is marked complete and the
                // explosion phase runs before the win is declared on a later pass.
                if (!IsPlayerCompleteLevel)
                {
                    IsPlayerCompleteLevel = true;
                    OnPlayerCompleteLevel();
                    OnSpecialGemExplode();
                    State.TickPhase = GameState.TickPhases.TickPhaseSpecialGemExplode;
                    return 1f;
                }
                OnGameWin();
                return -1f;
            }
            else if (State.Gems.Count < MINIMAL_TOTAL_GEMS_COUNT || !HasPossibleMoves())
            {
                // Loss: the listener is told whether steps can be bought with afterGameOver =
                // false.
                State.GlobalGameState = GameState.GlobalGameStates.PlayerLoose;
                OnCanBuyStepsEvent(CanBuyStep(false));
                return -1f;
            }
            else
            {
                // IsInitialFalling makes CheckUnions return true at the first union without
                // destroying anything, so this loop reshuffles until the board has no ready union
                // and at least one move.
                IsInitialFalling = true;
                do
                {
                    Shuffle();
                } while (CheckUnions() || !HasMove());
                IsInitialFalling = false;

                // Every gem is marked as moved so the delegate animates the new layout and the
                // union phase scans it.
                foreach (Gem gem in State.Gems)
                {
                    State.MovedGems.AddLast(gem);
                    Delegate.GemMoved(gem);
                }
                State.TickPhase = GameState.TickPhases.TickPhaseUnion;
                return 1f;
            }
        }

        OnUpdateScore(Score);

        // The end-of-move checks below are skipped while IsInitialFalling is set.
        if (!IsInitialFalling)
        {
            // Lava and jumper activity runs once per move. The flag stops it from running again
            // after the removal it may trigger; only a jumper that moved sends the board back to
            // removal.
            if (!m_CellActivityCheckedInThisTick && CheckCellForActivity())
            {
                State.TickPhase = GameState.TickPhases.TickPhaseRemove;
                return 1f;
            }

            // Step-limited levels decide the outcome here once the steps are used up. For
            // time-limited levels Update makes the decision when the timer expires.
            if (!IsTimeEnabled)
            {
                if (StepCount <= 0)
                {
                    if (CheckMission())
                    {
                        if (!IsPlayerCompleteLevel &&  IsEnabledSpecGemExplodeOnGameEnd)
                        {
                            IsPlayerCompleteLevel = true;
                            OnPlayerCompleteLevel();
                            OnSpecialGemExplode();
                            State.TickPhase = GameState.TickPhases.TickPhaseSpecialGemExplode;
                            return 1f;
                        }
                        OnGameWin();
                    }
                    else
                    {
                        State.GlobalGameState = GameState.GlobalGameStates.PlayerLoose;
                    }
                    // On either outcome the method returns -1 so ticking stops.
                    return -1f;
                }
            }
            else if (IsEnabledSpecGemExplodeOnGameEnd)
            {
                // On time-limited levels with end explosions, meeting the mission before the timer
                // expires starts the end sequence right away.
                if (CheckMission() && !IsPlayerCompleteLevel)
                {
                    IsPlayerCompleteLevel = true;
                    OnPlayerCompleteLevel();
                    OnSpecialGemExplode();
                    State.TickPhase = GameState.TickPhases.TickPhaseSpecialGemExplode;
                    return 1f;
                }
            }
        }

        if (!IsInitialFalling)
        {
            // Collector receives the final score of the move and the number of unions in it.
            if (Collector != null)
            {
                Collector.Score = Score;
            }
            if (Collector != null)
            {
                // Turns the combo modifier back into a union count, e.g. a modifier of 4 with step
                // 1 gives 3.
                Collector.MaxUniteCount = (m_ComboModificator - 1) / COMBINATION_MODIFICATOR_ITERATOR;
            }
        }

        // Per-move state is reset here: cell activity may run again next move, swaps are unlocked,
        // and the combo multiplier goes back to 1.
        m_CellActivityCheckedInThisTick = false;
        State.CanMoveNow = true;
        m_ComboModificator = 1;

        if (!IsInitialFalling)
        {
            // The points of the whole move are reported before being zeroed.
            OnPointsCollectedEvent(m_NotFixatedScore);
        }
        m_NotFixatedScore = 0;

        // A last mission check catches levels completed by the move itself, whether they are step-
        // or time-limited.
        if (CheckMission())
        {
            if (!IsPlayerCompleteLevel &&  IsEnabledSpecGemExplodeOnGameEnd)
            {
                IsPlayerCompleteLevel = true;
                OnPlayerCompleteLevel();
                OnSpecialGemExplode();
                State.TickPhase = GameState.TickPhases.TickPhaseSpecialGemExplode;
                return 1f;
            }
            OnGameWin();
            return -1f;
        }
        // The board is idle; the phase is preset to remove and the delegate is told the move has
        // ended.
        State.TickPhase = GameState.TickPhases.TickPhaseRemove;
        Delegate.OnMoveEnd();
        return -1f;
    }

    //Reproduce only new gems, pregems position count = count of gems
    protected void CheckPregems()
    {
        // Builds the initial board into GemField only; registration happens later in
        // OnFieldInitTick. With stone gems enabled, start cells are left empty here and filled by
        // the second pass below.
        foreach (GamePoint pregemPosition in State.Field.PregemsPos)
        {
            Gem gem = null;
            if (IsStoneGemsEnabled && State.Field.ContainInPoint(pregemPosition, Cell.CellType.StartCell))
            {
            }
            else
            {
                //create random gem
                gem = Gem.CreateRandomGem(State.gemsColorCount);
                // Time parameters are added only once play time exceeds ADD_AFTER_SECOND, with the
                // time limit on and the level not complete; the same test appears wherever new
                // gems are made.
                if (IsTimeGemsEnabled && IsTimeEnabled && m_TotalTime > Configuration.ADD_AFTER_SECOND && !IsPlayerCompleteLevel)
                {
                    Gem.AddTimeParametersOnGem(gem);
                }
                gem.Point = pregemPosition;
                State.MovedGems.AddLast(gem);
                State.GemField[gem.Point] = gem;
            }
        }
        if (IsStoneGemsEnabled)
        {
            DroppedStoneGemsOnField = 0;
        
            // Picks which start cell, by its order among the start cells that are pregem
            // positions, receives the stone.
            int startCellIndexWithStone = mRandom.Next(State.StartCells.Count);
            int j = 0;
            // The level decides whether a stone may appear at all; without permission the start
            // cells stay empty.
            bool canAddStone = State.Level.CanAddStone(this);

            if(canAddStone)
            {
                // j counts visited start cells. At the chosen index a caged cell is skipped by j--
                // followed by j++, so the stone goes to the next eligible cell. After placement j
                // = -100 so no other cell matches. If the index is past the eligible cells, j
                // keeps growing on the next pass: with 3 eligible cells and index 3, pass one ends
                // at j = 3 and pass two places the stone on the first eligible cell.
                while (DroppedStoneGemsOnField == 0)
                {
                    foreach (StartCell startCell in State.StartCells)
                    {
                        if (!State.Field.PregemsPos.Contains(startCell.point))
                        {
                            continue;
                        }
                        Gem gem = null;
                        if (startCellIndexWithStone == j)
                        {
                            if (State.Field.ContainInPoint(startCell.point, Cell.CellType.Cage))
                            {
                                j--;
                                gem = Gem.CreateRandomGem(State.gemsColorCount);
                            }
                            else
                            {
                                j = -100;
                                gem = CreateStoneGem();
                                DroppedStoneGemsOnField = 1;
                            }
                        }
                        else
                        {
                            gem = Gem.CreateRandomGem(State.gemsColorCount);
                            if (IsTimeGemsEnabled && IsTimeEnabled && m_TotalTime > Configuration.ADD_AFTER_SECOND && !IsPlayerCompleteLevel)
                            {
                                Gem.AddTimeParametersOnGem(gem);
                            }
                        }
                        gem.Point = new GamePoint(startCell.point);
                        State.MovedGems.AddLast(gem);
                        State.GemField[gem.Point] = gem;
                        j++;
                    }
                }
            }           
        }
    }

    //Must be override by game ideology
    protected virtual bool CheckUnions(Gem swapped1 = null, Gem swapped2 = null)
    {
        bool hasUnites = false;
        // MovedGems is copied and cleared first, so gems moved or added during this call (for
        // example a new special gem) are queued for the next call.
        Gem[] tempMovedGems = new Gem[State.MovedGems.Count];
        State.MovedGems.CopyTo(tempMovedGems, 0);
        State.MovedGems.Clear();

        foreach (Gem gem in tempMovedGems)
        {
            // WasProcessed keeps a gem that already joined a union in this call from starting a
            // second, overlapping one. Every flag is cleared at the end of the method. Stones and
            // bonus gems share one colour and start no union.
            if (gem.WasProcessed || gem is StoneGem)
                continue;
            gem.WasProcessed = true;

            // Each list holds the whole same-colour run through the gem when it is 3 or longer,
            // and is empty otherwise.
            LinkedList<Gem> gemsHasResaltUnionHorizontal = CheckHorizontalUnionForGem(gem);
            int horizontalCount = gemsHasResaltUnionHorizontal.Count;
            LinkedList<Gem> gemsHasResaltUnionVertical = CheckVerticalUnionForGem(gem);
            int verticalCount = gemsHasResaltUnionVertical.Count;

            // Neither direction reaches three: this gem starts no union.
            if (horizontalCount < 3 && verticalCount < 3)
                continue;
            
            // While filling or shuffling, one union is enough to reject the board, so the method
            // returns before destroying anything.
            if (IsInitialFalling)
            {
                //Don't check unition when game fall down in initialization
                return true;
            }
            hasUnites = true;

            // Merges crossing runs into one union. For each gem of the horizontal run its vertical
            // run is added, and the other way round, repeating while the totals grow. The max-line
            // variables keep the longest single line for special-gem choice. For an L of row
            // (0,0)-(2,0) and column (2,0)-(2,2) scanned from (0,0), the pass over the row finds
            // the column through (2,0), so verticalCount goes from 0 to 3 and isCross holds below.
            bool checkCount = true;
            LinkedList<Gem> tempHorisontalUnion = new LinkedList<Gem>(gemsHasResaltUnionHorizontal);
            LinkedList<Gem> tempVerticalUnion = new LinkedList<Gem>(gemsHasResaltUnionVertical);
            int tempVerticalMaxLine = verticalCount;
            int tempHoristontalMaxLine = horizontalCount;
            //проверяем, не создают ли пересекающиеся комбинации комбинацию сложнее, чем та, которую мы нашли в этом проходе
            while (checkCount)
            {
                checkCount = false;
                foreach (Gem hasResaultGem in tempHorisontalUnion)
                {
                    LinkedList<Gem> tempVerticalResult = CheckVerticalUnionForGem(hasResaultGem);

                    foreach (Gem rGem in tempVerticalResult)
                    {
                        if (gemsHasResaltUnionVertical.Contains(rGem))
                        {
                            continue;
                        }
                        tempVerticalUnion.AddLast(rGem);
                    }
                    tempVerticalMaxLine = (tempVerticalResult.Count > tempVerticalMaxLine) ? tempVerticalResult.Count : tempVerticalMaxLine;

                    if (!checkCount)
                    {
                        checkCount = (verticalCount != gemsHasResaltUnionVertical.Count + tempVerticalUnion.Count) ? true : false;
                    }
                    verticalCount = gemsHasResaltUnionVertical.Count + tempVerticalUnion.Count;
                    
                }

                foreach (Gem rGem in gemsHasResaltUnionHorizontal)
                {
                    tempHorisontalUnion.Remove(rGem);
                }
                foreach (Gem rGem in tempHorisontalUnion)
                {
                    gemsHasResaltUnionHorizontal.AddLast(rGem);
                }


                foreach (Gem hasResaultGem in gemsHasResaltUnionVertical)
                {
                    LinkedList<Gem> tempHorizontalResult = CheckHorizontalUnionForGem(hasResaultGem);

                    foreach (Gem rGem in tempHorizontalResult)
                    {
                        if (gemsHasResaltUnionHorizontal.Contains(rGem))
                        {
                            continue;
                        }
                        tempHorisontalUnion.AddLast(rGem);
                    }

                    tempHoristontalMaxLine = (tempHorizontalResult.Count > tempHoristontalMaxLine) ? tempHorizontalResult.Count : tempHoristontalMaxLine;

                    if (!checkCount)
                    {
                        checkCount = (horizontalCount != gemsHasResaltUnionHorizontal.Count + tempHorisontalUnion.Count) ? true : false;
                    }
                    horizontalCount = gemsHasResaltUnionHorizontal.Count + tempHorisontalUnion.Count;

                }

                foreach (Gem rGem in gemsHasResaltUnionVertical)
                {
                    tempVerticalUnion.Remove(rGem);
                }
                foreach (Gem rGem in tempVerticalUnion)
                {
                    gemsHasResaltUnionVertical.AddLast(rGem);
                }
            }
            // Multiplier thresholds use the merged totals: 5 or more in a direction, else 4 or
            // more, else a cross of at least 3 by 3.
            bool countMoreFour = (horizontalCount > 3 || verticalCount > 3);
            bool countMoreFive = (horizontalCount > 4 || verticalCount > 4);
            bool isCross = (horizontalCount > 2 && verticalCount > 2);

            LinkedList<Gem> unitGems = new LinkedList<Gem>();
            foreach (Gem unitedItem in gemsHasResaltUnionHorizontal)
            {
                unitGems.AddLast(unitedItem);
            }
            foreach (Gem unitedItem in gemsHasResaltUnionVertical)
            {
                unitGems.AddLast(unitedItem);
            }

            // The event receives the number of entries collected from both directions.
            int countUnite = unitGems.Count;
            OnUniteGemsEvent(countUnite);

            //Backup of united gems for later use after unites are removed
            LinkedList<Gem> backup = new LinkedList<Gem>(unitGems);

            // The list is walked by nodes because it grows and shrinks during the walk; nextNode
            // is read before the body for that reason.
            LinkedListNode<Gem> node = null;
            LinkedListNode<Gem> nextNode = unitGems.First;
            
            //Count union points and reproduce special objects by unions
            while (nextNode != null)
            {                
                node = nextNode;
                nextNode = node.Next;

                // DestroyGem returns the gem's points and the points its strong and weak
                // explosions reach.
                GemExplosion gemExplosion = node.Value.DestroyGem(this);

                if (!IsInitialFalling)
                {
                    // Only the highest applicable multiplier is used. For base points P in a
                    // five-line with combo 2, the move gains P × FIVE_IN_A_ROW_MULTIPLIER × 2.
                    if (countMoreFive)
                        gemExplosion.Points *= Configuration.FIVE_IN_A_ROW_MULTIPLIER;
                    else if (countMoreFour)
                        gemExplosion.Points *= Configuration.FOUR_IN_A_ROW_MULTIPLIER;
                    else if (isCross)
                        gemExplosion.Points *= Configuration.CROSS_MULTIPLIER;

                    Score += gemExplosion.Points * m_ComboModificator;
                    m_NotFixatedScore += gemExplosion.Points * m_ComboModificator;
                    OnUpdateScore(Score);
                }

                // A strong-explosion point holding a gem adds that gem to this union, marked as
                // destroyed by this gem's type and carrying this gem's weak-explosion flag. Only
                // points without a gem damage cells here; a gem's own point is handled by
                // ReportCells when that gem is processed.
                foreach (GamePoint point in gemExplosion.StrongExplosion)
                {
                    Gem explodeGem;
                    if (State.GemField.TryGetValue(point, out explodeGem))
                    {
                        if (!unitGems.Contains(explodeGem))
                        {
                            explodeGem.WeakExplosionEnabled = gemExplosion.WeakExplosionEnabled;
                            explodeGem.isDestroyedByAnotherGem = true;
                            explodeGem.gemDestroyerType = node.Value.gemType;
                            unitGems.AddLast(explodeGem);
                            // nextNode is refreshed so a gem appended after the last node is still
                            // visited.
                            nextNode = node.Next;
                        }
                        continue;
                    }
                    
                    Cell[] cells = State.Field.GetCells(point);
                    foreach (Cell cell in cells)
                    {
                        // Every cell at the point is offered the explosion with the current group
                        // id and decides whether it reacts. A destroyed cell scores
                        // CELL_BASIC_POINTS × combo, updates the jelly mission before RemoveCell
                        // lowers its count, and is removed. StopExplodeCell stops the cells below
                        // it at that point.
                        CellExplosion cellExpl = cell.StrongExplosionAtPoint(point, m_UniteGroupId);
                        if (!cellExpl.NeedCheck)
                        {
                            continue;
                        }
                        if (cell.IsDestroyed)
                        {
                            m_NotFixatedScore += Cell.CELL_BASIC_POINTS * m_ComboModificator;
                            Score += Cell.CELL_BASIC_POINTS * m_ComboModificator;
                            OnUpdateScore(Score);

                            CheckCellForMission(cell);

                            RemoveCell(cell);
                            Delegate.DestroyCell(cell);
                        }
                        else
                        {
                            Delegate.UpdateCell(cell);
                        }

                        if (cellExpl.StopExplodeCell)
                        {
                            break;
                        }
                    }
                }
                
                // Weak explosions only touch cells, and only when the gem's flag allows it; gems
                // hit by another gem inherit the hitter's flag.
                if (gemExplosion.WeakExplosionEnabled)
                {
                    foreach (GamePoint point in gemExplosion.WeakExplosion)
                    {
                        Cell[] cells = State.Field.GetCells(point);
                        foreach (Cell cell in cells)
                        {
                            CellExplosion cellExpl = cell.WeakExplosionAtPoint(point, m_UniteGroupId);
                            if (!cellExpl.NeedCheck)
                            {
                                continue;
                            }
                            if (cell.IsDestroyed)
                            {
                                m_NotFixatedScore += Cell.CELL_BASIC_POINTS * m_ComboModificator;
                                Score += Cell.CELL_BASIC_POINTS * m_ComboModificator;
                                OnUpdateScore(Score);

                                CheckCellForMission(cell);

                                RemoveCell(cell);
                                Delegate.DestroyCell(cell);
                            }
                            else
                            {
                                Delegate.UpdateCell(cell);
                            }

                            if (cellExpl.StopExplodeCell)
                            {
                                break;
                            }
                        }
                    }
                }

                // The gem stays when a cell at its point keeps it or its explosion does not
                // require destruction. It is then shown as activated and dropped from unitGems, so
                // the removal loop below skips it. The flags are reset for later checks.
                bool gemStayInField = ReportCells(node.Value.Point, m_UniteGroupId) || !gemExplosion.NeedGemDestroy;
                node.Value.WasProcessed = true;
                node.Value.WeakExplosionEnabled = true;
                node.Value.isInSpecGemCreateCombo = false;
                if (gemStayInField)
                {
                    node.Value.isDestroyedByAnotherGem = false;
                    Delegate.GemActivated(node.Value);
                    node.Value.GemExplosionDisabled();
                    unitGems.Remove(node);
                }
                else if (!IsInitialFalling)
                {
                    if (Collector != null)
                    {
                        Collector.ExplodeGem(node.Value);
                    }
                }
            }

            //Complication on multiple combinations at one move
            m_ComboModificator += COMBINATION_MODIFICATOR_ITERATOR;

            //Counting unions and unite cells in union
            m_UniteGroupId++;

            // The combo and group id were just advanced, so with step 1 the second union in a move
            // scores ×2, the third ×3.
            Gem specGem = null; 
            // Special-gem choice uses the longest single lines and the original union, not the
            // merged totals.
            CheckSpecialGemCreating(tempHoristontalMaxLine, tempVerticalMaxLine, swapped1, swapped2, backup, out specGem);

            // Remove exploded gems from game

            foreach (Gem unitGem in unitGems)
            {
                // Only gems whose IsDestroyed is set leave the field; the rest stay where they
                // are.
                if (unitGem == null || !unitGem.IsDestroyed)
                {
                    continue;
                }
                // The GemField entry is removed explicitly, because RemoveGem clears it only when
                // the entry still maps to this gem.
                State.GemField.Remove(unitGem.Point);
                Delegate.GemUnited(unitGem);
                RemoveGem(unitGem);
            }
            if (specGem != null)
            {
                // The special is added after the removals, so the point freed by the gem it was
                // built from now holds the special. AddGemToField also puts it into MovedGems for
                // the next union check.
                AddGemToField(specGem);
            }
        }

        // Clears the per-call flag on every registered gem, including specials created in this
        // call.
        foreach (Gem gem in State.Gems)
        {
            gem.WasProcessed = false;
        }

        return hasUnites;
    }

    protected virtual void CheckSpecialGemCreating(int horisontalMaxLine, int verticalMaxLine, Gem swapped1, Gem swapped2, LinkedList<Gem> unitedGems, out Gem specGem)
    {
        // At most one special per union, in priority order: destroyer for a line of 5 or more,
        // bomb for a cross, line gem for a line of 4. If none applies, specGem stays null.
        if (CreateDestroyerGem(horisontalMaxLine, verticalMaxLine, swapped1, swapped2, unitedGems, out specGem))
        {
            return;
        }
        else if (CreateBombGem(horisontalMaxLine, verticalMaxLine, swapped1, swapped2, unitedGems, out specGem))
        {
            return;
        }
        else if (CreateLineGem(horisontalMaxLine, verticalMaxLine, swapped1, swapped2, unitedGems, out specGem))
        {
            return;
        }
    }

    //check teleports must be override
    protected virtual bool CheckTeleports()
    {
        // Each teleport cell moves the gem on its entry point to its target when the target is
        // empty, and marks it moved for the union check. Cells are handled in list order, so a gem
        // can pass through more than one teleport in one call.
        bool hasResult = false;

        //Teleports
        foreach (TeleportCell cell in State.Field.TeleportCells)
        {
            Gem gem1 = null;
            Gem gem2 = null;

            if (State.GemField.TryGetValue(cell.point, out gem1) && !State.GemField.TryGetValue(cell.TeleportPoint, out gem2))
            {
                State.GemField.Remove(gem1.Point);
                gem1.Point = new GamePoint(cell.TeleportPoint);
                State.GemField[gem1.Point] = gem1;
                State.MovedGems.AddLast(gem1);
                Delegate.OnTeleportGem(gem1, cell);
                hasResult = true;
            }
        }
        return hasResult;
    }

    //Must be override
    protected virtual bool CheckDrift()
    {
        // Slides gems diagonally into holes that straight falling cannot reach. Falling increases
        // y, so row j-1 is the row gems come from. For each empty point whose cells accept a gem,
        // the diagonal neighbours at (i±1, j-1) are candidates. One drift is done per column scan,
        // then the scan moves to the next column.
        bool hasDrift = false;

        for (int i = 0; i < State.Field.Width; i++)
        {
            for (int j = 0; j < State.Field.Height; j++)
            {
                //Rule #1 - check empty cells on field
                if (State.GemField.TryGetValue(new GamePoint(i, j), out Gem _))
                {
                    continue;
                }

                //Rule #1.1 - check if cell can contain gem in this spot
                Cell[] cells = State.Field.GetCells(new GamePoint(i, j));
                bool canDrift = true;
                foreach (Cell cell in cells)
                {
                    // Only points whose cells are all Empty, Jelly or Cage can receive a drifting
                    // gem.
                    if (cell.cellType != Cell.CellType.Empty && cell.cellType != Cell.CellType.Jelly
                        && cell.cellType != Cell.CellType.Cage)
                    {
                        canDrift = false;
                        break;
                    }
                }
                if (!canDrift)
                {
                    continue;
                }

                GamePoint downPoint = new GamePoint(i, j - 1);

                //Downleft and left bricks for rule #2 check
                bool leftBricks = State.Field.ContainInPoint(downPoint, Cell.CellType.Brick, Cell.CellType.Cage,Cell.CellType.Jumper);

                //Check gems on left down and right down        Rule #2
                Gem leftDownGem, rightDownGem;
                int driftCounter = 0;
                // WasProcessed keeps a gem that already drifted in this call from moving again
                // into the next column.
                if (State.GemField.TryGetValue(new GamePoint(i - 1, j - 1), out leftDownGem) && !leftDownGem.WasProcessed)
                {
                    GamePoint leftHorPoint = new GamePoint(i - 1, j);
                    bool hasLeftHor = !leftBricks || !State.Field.ContainInPoint(leftHorPoint, Cell.CellType.Brick, Cell.CellType.Cage, Cell.CellType.Jumper);

                    if (hasLeftHor)
                    {
                        // A candidate in a cage or jumper cannot move and is cleared.
                        if (State.Field.ContainInPoint(new GamePoint(i - 1, j - 1), Cell.CellType.Cage, Cell.CellType.Jumper))
                        {
                            leftDownGem = null;
                        }
                        else
                        {
                            driftCounter++;
                        }
                    }
                }
                // A left gem that can't drift is not the one moved.
                if (driftCounter == 0)
                {
                    leftDownGem = null;
                }

                if (State.GemField.TryGetValue(new GamePoint(i + 1, j - 1), out rightDownGem) && !rightDownGem.WasProcessed)
                {
                    GamePoint rightHorPoint = new GamePoint(i + 1, j);
                    bool hasRightHor = !leftBricks || !State.Field.ContainInPoint(rightHorPoint, Cell.CellType.Brick, Cell.CellType.Cage, Cell.CellType.Jumper);

                    if (hasRightHor)
                    {
                        if (State.Field.ContainInPoint(new GamePoint(i + 1, j - 1), Cell.CellType.Cage, Cell.CellType.Jumper))
                        {
                            rightDownGem = null;
                        }
                        else
                        {
                            driftCounter++;
                        }
                    }
                }

                // One candidate moves into the hole; with two, Next(100) < 50 chooses the right
                // one, otherwise the left. The break ends this column's scan, so each column gets
                // at most one drift per call.
                if (driftCounter == 1)
                {
                    hasDrift = true;
                    if (leftDownGem == null)
                    {
                        leftDownGem = rightDownGem;
                    }
                    State.GemField.Remove(leftDownGem.Point);
                    leftDownGem.Point = new GamePoint(i, j);
                    State.GemField[leftDownGem.Point] = leftDownGem;
                    State.MovedGems.AddLast(leftDownGem);
                    Delegate.GemMoved(leftDownGem);
                    leftDownGem.WasProcessed = true;
                    break;
                }
                else if (driftCounter == 2)
                {
                    hasDrift = true;
                    if (mRandom.Next(100) < 50)
                    {
                        leftDownGem = rightDownGem;
                    }
                    State.GemField.Remove(leftDownGem.Point);
                    leftDownGem.Point = new GamePoint(i, j);
                    State.GemField[leftDownGem.Point] = leftDownGem;
                    State.MovedGems.AddLast(leftDownGem);
                    Delegate.GemMoved(leftDownGem);
                    leftDownGem.WasProcessed = true;
                    break;
                }
            }
        }
        // Drift flags are cleared for the next call.
        foreach (Gem gem in State.Gems)
        {
            gem.WasProcessed = false;
        }
        return hasDrift;
    }

    //Collect stone gems that reached end cells
    protected virtual bool CheckBringDown()
    {
        // With stone gems enabled, each stone standing on an end cell is collected. Its explosion
        // points are added without the combo multiplier, the collected count rises, and the
        // BringDown condition is updated. An array copy is walked because RemoveGem changes
        // State.Gems. True sends the board back through removal and falling.
        bool needReinit = false;

        if (IsStoneGemsEnabled)
        {
            Gem[] gemsToCheck = new Gem[State.Gems.Count];
            State.Gems.CopyTo(gemsToCheck, 0);
            foreach (Gem gem in gemsToCheck)
            {
                if (gem is StoneGem && State.Field.ContainInPoint(gem.Point, Cell.CellType.EndCell))
                {
                    needReinit = true;
                    GemExplosion explosion = gem.DestroyGem(this);
                    m_NotFixatedScore += explosion.Points;
                    Score += explosion.Points;

                    CollectedDroppedGemsCount++;
                    OnUpdateScore(Score);
                    OnUpdateStoneGems();

                    Delegate.GemUnited(gem);
                    RemoveGem(gem);
                }
            }
        }

        return needReinit;
    }

    //Check level conditions
    protected bool CheckMission()
    {
        // The level object decides whether all its conditions are met.
        return State.Level.CheckConditionsComplete(this);
    }

    protected void OnUpdateStoneGems()
    {
        // Returns early without state, level or necessaryConditions. Otherwise it reports the
        // first BringDown entry of conditions as (target power, collected stones).
        if (State == null || State.Level == null || State.Level.necessaryConditions == null)
        {
            return;
        }

        foreach (LevelCondition conditon  in State.Level.conditions)
        {
            if (conditon == null)
            {
                continue;
            }
            if (conditon.type != LevelCondition.ConditionType.BringDown)
            {
                continue;
            }
            OnUpdateCondition((int)conditon.power, CollectedDroppedGemsCount, LevelCondition.ConditionType.BringDown);
            break;
        }
    }

    /// <summary>
    /// Only jelly cells count, and only for the first DestroyJelly necessary condition. Missing
    /// dictionary entries read as 0.
    /// </summary>
    protected void CheckCellForMission(Cell cell)
    {
        if (cell == null)
        {
            return;
        }
        if (cell.cellType != Cell.CellType.Jelly)
        {
            return;
        }
        if (State == null || State.Level == null || State.Level.necessaryConditions == null)
        {
            return;
        }

        LinkedList<LevelCondition> necessaryConditions = State.Level.necessaryConditions;

        foreach(LevelCondition condition in necessaryConditions)
        {
            if (condition == null)
            {
                continue;
            }
            if (condition.type != LevelCondition.ConditionType.DestroyJelly)
            {
                continue;
            }
            int startJelly;
            State.cellStartCountByType.TryGetValue(cell.cellType, out startJelly);

            int currentJelly;
            State.cellCountOnFieldByType.TryGetValue(cell.cellType, out currentJelly);

            // Called before RemoveCell lowers the on-field count, so +1 counts this cell: 10 at
            // start and 7 still counted gives 10 - 7 + 1 = 4 destroyed.
            currentJelly = startJelly - currentJelly + 1;

            OnUpdateCondition(startJelly, currentJelly, LevelCondition.ConditionType.DestroyJelly);

            break;
        }
    }

    //If level is complete, set all special gems exploding on field
    protected virtual void ActivateAllSpecialGems()
    {
        // Queues every special gem not yet queued, skipping deactivated bombs, by walking the list
        // nodes directly.
        for (LinkedListNode<Gem> node = State.Gems.First; node != null; )
        {
            if (node.Value == null)
            {
                node = node.Next;
                continue;
            }
            if (!(node.Value.isSpecialGem && !State.ActivatedSpecialGems.Contains(node.Value)))
            {
                node = node.Next;
                continue;
            }

            if (node.Value.gemType == Gem.GemType.Bomb)
            {
                BombGem bomb = node.Value as BombGem;
                if (bomb.IsDeactivated)
                {
                    node = node.Next;
                    continue;
                }
            }

            State.ActivatedSpecialGems.AddLast(node.Value);
            node = node.Next;
        }
    }

    //Defining explode radiuses by special gem and delationed somethimes chains
    protected virtual bool CheckSpecialExplodes()
    {
        // Breadth-first chain explosion. A queue starts from ActivatedSpecialGems, and every gem
        // on a strong-explosion point is enqueued, ordinary or special, unless it is already
        // waiting. Gem points are added without the combo multiplier; destroyed cells use it. The
        // group id advances once per pass, and true is returned whenever the list was non-empty.
        if (State.ActivatedSpecialGems.Count == 0)
        {
            return false;
        }
        Queue<Gem> activIterator = new Queue<Gem>(State.ActivatedSpecialGems);
        while (activIterator.Count > 0)
        {
            // Deque
            Gem actGem = activIterator.Dequeue();
            GemExplosion explosion = actGem.DestroyGem(this);
            m_NotFixatedScore += explosion.Points;
            Score += explosion.Points;
            OnUpdateScore(Score);

            foreach (GamePoint point in explosion.StrongExplosion)
            {
                Gem explodedGem;
                if (State.GemField.TryGetValue(point, out explodedGem))
                {
                    // A queued special hit by another explosion is taken off ActivatedSpecialGems
                    // and counted by type in Collector; it still goes through the local queue.
                    if (State.ActivatedSpecialGems.Contains(explodedGem))
                    {
                        State.ActivatedSpecialGems.Remove(explodedGem);
                        switch (explodedGem.gemType)
                        {
                            case Gem.GemType.Cross:
                            case Gem.GemType.Horisontal:
                            case Gem.GemType.Vertical:
                                if (Collector != null)
                                {
                                    Collector.OnLineDestroyed();
                                }
                            break;
                            case Gem.GemType.Bomb:
                                if (Collector != null)
                                {
                                    Collector.OnBombDestroyed();
                                }
                            break;
                            case Gem.GemType.Destroyer:
                                if (Collector != null)
                                {
                                    Collector.OnCandyDestroyed();
                                }
                            break;
                        }
                    }

                    if (activIterator.Contains(explodedGem))
                    {
                        continue;
                    }
                    activIterator.Enqueue(explodedGem);
                    // The hit gem inherits the weak-explosion flag of the gem that hit it.
                    explodedGem.WeakExplosionEnabled = explosion.WeakExplosionEnabled;
                    continue;
                }
                
                Cell[] cells = State.Field.GetCells(point);
                foreach (Cell cell in cells)
                {
                    CellExplosion cellExpl = cell.StrongExplosionAtPoint(point, m_UniteGroupId);
                    if (!cellExpl.NeedCheck)
                    {
                        continue;
                    }
                    if (cell.IsDestroyed)
                    {
                        m_NotFixatedScore += Cell.CELL_BASIC_POINTS * m_ComboModificator;
                        Score += Cell.CELL_BASIC_POINTS * m_ComboModificator;
                        OnUpdateScore(Score);

                        CheckCellForMission(cell);

                        RemoveCell(cell);
                        Delegate.DestroyCell(cell);
                    }
                    else
                    {
                        Delegate.UpdateCell(cell);
                    }

                    if (cellExpl.StopExplodeCell)
                    {
                        break;
                    }
                }
            }
            
            if (explosion.WeakExplosionEnabled)
            {
                foreach (GamePoint point in explosion.WeakExplosion)
                {
                    Cell[] cells = State.Field.GetCells(point);
                    foreach (Cell cell in cells)
                    {
                        CellExplosion cellExpl = cell.WeakExplosionAtPoint(point, m_UniteGroupId);
                        if (!cellExpl.NeedCheck)
                        {
                            continue;
                        }
                        if (cell.IsDestroyed)
                        {
                            m_NotFixatedScore += Cell.CELL_BASIC_POINTS * m_ComboModificator;
                            Score += Cell.CELL_BASIC_POINTS * m_ComboModificator;
                            OnUpdateScore(Score);

                            CheckCellForMission(cell);

                            RemoveCell(cell);
                            Delegate.DestroyCell(cell);
                        }
                        else
                        {
                            Delegate.UpdateCell(cell);
                        }

                        if (cellExpl.StopExplodeCell)
                        {
                            break;
                        }
                    }
                }
            }
            // The exploding gem's own flag is restored for later explosions.
            actGem.WeakExplosionEnabled = true;

            //If gem which we destroing stay on field(due to multicell) explode "as is", if it was destroyed, destroy him..
            if (ReportCells(actGem.Point, m_UniteGroupId) || !explosion.NeedGemDestroy)
            {
                // A gem kept by its cells, or one that needs no destruction, only shows
                // activation; otherwise it is reported as united and removed, which also takes it
                // off ActivatedSpecialGems.
                Delegate.GemActivated(actGem);
            }
            else
            {
                Delegate.GemUnited(actGem);
                RemoveGem(actGem);
            }
        }
        m_UniteGroupId++;
        return true;
    }

    //Cell can be hamed or be activated somethimes, multicells emits spell(destroyer gems) or lava destroing neibourgh gem for example
    protected virtual bool CheckCellForActivity()
    {
        // Lava pass: lava cells are visited in random order without repeats. A random index is
        // taken among the first Count - i slots of the snapshot, and that slot is refilled from
        // the list's tail element. The pass stops when LavaCell.DEACTIVATED_ON_THIS_TICK is set or
        // every cell has been visited.
        int i = 0;

        //Lava activity
        LavaCell[] lavaCells = new LavaCell[State.LavaCells.Count];
        //Antipicp ReSharper
        State.LavaCells.CopyTo(lavaCells, 0);
        while (!LavaCell.DEACTIVATED_ON_THIS_TICK && i < State.LavaCells.Count)
        {
            int number = mRandom.Next(State.LavaCells.Count - i);
            LavaCell cageCell = lavaCells[number];
            lavaCells[number] = State.LavaCells[State.LavaCells.Count - i -1];

            // When the captured point holds a gem, the gem is removed and a cell generated from
            // the capturing lava cell is placed there and appended to LavaCells.
            GamePoint victimPoint = cageCell.CaptureCell();
            Gem victimGem = null;
            if (victimPoint != null && State.GemField.TryGetValue(victimPoint, out victimGem))
            {
                Delegate.GemRemoved(victimGem);
                RemoveGem(victimGem);

                Cell emptyCell = Cell.GenerateByAnotherCell(cageCell);
                emptyCell.point = victimPoint;
                State.Field.AddCell(emptyCell, victimPoint, true, true);
                Delegate.SpecialCellAdded(emptyCell);
                State.LavaCells.Add(emptyCell as LavaCell);
            }
            i++;

        }

        LavaCell.Activate();

        //Jumper activity
        bool isJump = false;
        // Jumper pass: a jumper whose chosen victim point holds a gem removes any gem on its own
        // point and moves its cell to the victim point. Each jumper's cell is updated whether it
        // jumped or not.
        foreach (Jumper jumper in State.JumperCells)
        {
            GamePoint victimPoint = jumper.ChooseVictimCell();
            Gem victimGem = null;
            if (victimPoint != null && State.GemField.TryGetValue(victimPoint, out victimGem))
            {
                Gem oldGem = null;
                if (State.GemField.TryGetValue(jumper.point, out oldGem))
                {
                    Delegate.GemUnited(oldGem);
                    RemoveGem(oldGem);
                }

                State.Field.RemoveCell(jumper, jumper.point);
                State.Field.AddCell(jumper, victimPoint, false, false);
                jumper.point = victimPoint;
                isJump = true;
            }
            Delegate.UpdateCell(jumper);
        }        

        //Trigger mechanism was checked
        m_CellActivityCheckedInThisTick = true;
        return isJump; 
    }

    //Proccess all cell on positions around (gems, latyers, multicells...how --UniteGroupId
    protected bool ReportCells(GamePoint point, int uniteGroupId)
    {
        // Applies a strong explosion to the cells under the gem's own point, with the same
        // scoring, jelly check and removal as elsewhere. Returns true when any reacting cell says
        // the gem stays on the field.
        bool gemStayInField = false;
        Cell[] cells = State.Field.GetCells(point);
        foreach (Cell cell in cells)
        {
            CellExplosion cellExpl = cell.StrongExplosionAtPoint(point, uniteGroupId);
            if (!cellExpl.NeedCheck)
            {
                continue;
            }
            if (cell.IsDestroyed)
            {
                m_NotFixatedScore += Cell.CELL_BASIC_POINTS * m_ComboModificator;
                Score += Cell.CELL_BASIC_POINTS * m_ComboModificator;
                OnUpdateScore(Score);

                CheckCellForMission(cell);

                RemoveCell(cell);
                Delegate.DestroyCell(cell);
            }
            else
            {
                Delegate.UpdateCell(cell);
            }
            gemStayInField = gemStayInField || cellExpl.GemStayInField;

            if (cellExpl.StopExplodeCell)
            {
                break;
            }
        }
        return gemStayInField;
    }

    //Calcule a horizontal combination for current gem
    protected LinkedList<Gem> CheckHorizontalUnionForGem(Gem gem)
    {
        // Walks right, then left, while points hold gems of the same colour. countMatch counts the
        // gem plus matches. When it reaches 3, the three gems of that window are added; every
        // further match is added alone. Gem at x=2 with matches at 3 and 1: the right walk reaches
        // 2, the left walk reaches 3 at x=1 and adds x=1..3. A run shorter than 3 returns an empty
        // list.
        LinkedList<Gem> result = new LinkedList<Gem>();
        int countMatch = 1;
        for (int i = gem.Point.x + 1; i < State.Field.Width; i++) 
        {
            Gem rightGem;
            if (!State.GemField.TryGetValue(new GamePoint(i, gem.Point.y), out rightGem))
            {
                break;
            }
            if (rightGem.ColorIndex != gem.ColorIndex)
            {
                break;
            }
            countMatch++;
            if (countMatch == 3)
            {
                for (int j = i; j > Mathf.Max(i - 3, -1); j--)
                {
                    result.AddLast(State.GemField[new GamePoint(j, gem.Point.y)]);
                }
            }
            else if (countMatch > 3)
            {
                result.AddLast(rightGem);
            }
        }
        for (int i = gem.Point.x - 1; i > -1; i--)
        {
            Gem leftGem;
            if (!State.GemField.TryGetValue(new GamePoint(i, gem.Point.y), out leftGem))
            {
                break;
            }
            if (leftGem.ColorIndex != gem.ColorIndex)
            {
                break;
            }
            countMatch++;
            if (countMatch == 3)
            {
                for (int j = i; j < Mathf.Min(i + 3, State.Field.Width); j++)
                {
                    result.AddLast(State.GemField[new GamePoint(j, gem.Point.y)]);
                }
            }
            else if (countMatch > 3)
            {
                result.AddLast(leftGem);
            }
        }
        return result;
    }

    //Calcule a Vertical combination for current gem
    protected LinkedList<Gem> CheckVerticalUnionForGem(Gem gem)
    {
        // Same walk as the horizontal version along the y axis: up first, then down.
        LinkedList<Gem> result = new LinkedList<Gem>();
        int countMatch = 1;
        for (int i = gem.Point.y + 1; i < State.Field.Height; i++) 
        {
            Gem upGem;
            if (!State.GemField.TryGetValue(new GamePoint(gem.Point.x, i), out upGem))
            {
                break;
            }
            if (upGem.ColorIndex != gem.ColorIndex)
            {
                break;
            }
            countMatch++;
            if (countMatch == 3)
            {
                for (int j = i; j > Mathf.Max(i - 3, -1); j--)
                {
                    result.AddLast(State.GemField[new GamePoint(gem.Point.x, j)]);
                }
            }
            else if (countMatch > 3)
            {
                result.AddLast(upGem);
            }
        }
        for (int i = gem.Point.y - 1; i > -1; i--)
        {
            Gem downGem;
            if (!State.GemField.TryGetValue(new GamePoint(gem.Point.x, i), out downGem))
            {
                break;
            }
            if (downGem.ColorIndex != gem.ColorIndex)
            {
                break;
            }
            countMatch++;
            if (countMatch == 3)
            {
                for (int j = i; j < Mathf.Min(i + 3, State.Field.Height); j++)
                {
                    result.AddLast(State.GemField[new GamePoint(gem.Point.x, j)]);
                }
            }
            else if (countMatch > 3)
            {
                result.AddLast(downGem);
            }
        }
        return result;
    }

    //Check mission logic
    protected bool HasPossibleMoves()
    {
        // Checks only colour counts, not positions: some colour must still have at least three
        // gems.
        foreach (KeyValuePair<int, int> keyPairs in State.GemsColorCountDictionary)
        {
            if (keyPairs.Value >= MINIMAL_GEMS_ONE_COLOR_FOR_MOVE)
            {
                return true;
            }
        }
        return false;
    }

    //return true if we a has moves with exploding
    protected bool HasMove()
    {
        //Loop all field, x line
        for (int i = 0; i < (State.Field.Width - 1); i++)
        {
            ///loop all field, y line
            for (int j = 0; j < (State.Field.Height - 1); j++)
            {
                // Scans every point except the last column and row. For each usable pair with the
                // right or upper neighbour, it looks for the patterns where swapping that pair
                // makes a line of three. The first hit is passed to Delegate.AvailableCombination
                // and ends the search. ColorAtPoint returns -1 for empty points, so those never
                // match a colour.
                GamePoint point = new GamePoint(i, j);
                if (!CanUseInCombo(point))
                {
                    continue;
                }

                //color on current point
                int colorInPoint = ColorAtPoint(point);

                GamePoint rightPoint = new GamePoint(i + 1, j);
                int rightColor = ColorAtPoint(rightPoint);

                if (CanUseInCombo(rightPoint))
                {
                    // Right colour at i-2 and i-1: swapping (i,j) with (i+1,j) puts it at i and
                    // completes i-2..i.
                    if (i > 1
                        && (ColorAtPoint(new GamePoint(i - 2, j)) == rightColor
                        && ColorAtPoint(new GamePoint(i - 1, j)) == rightColor))
                    {
                        Delegate.AvailableCombination(new GamePoint(i - 1, j), new GamePoint(i + 1, j), new GamePoint(i - 2, j));
                        return true;
                    }

                    // Current colour at i+2 and i+3: the swap moves the current gem to i+1 and
                    // completes i+1..i+3.
                    if (i < (State.Field.Width - 3)
                        && (ColorAtPoint(new GamePoint(i + 3, j)) == colorInPoint
                        && ColorAtPoint(new GamePoint(i + 2, j)) == colorInPoint))
                    {
                        Delegate.AvailableCombination(new GamePoint(i + 3, j), new GamePoint(i, j), new GamePoint(i + 2, j));
                        return true;
                    }

                    // The gem moved into column i (or i+1) completes a vertical line with the gems
                    // just below and above it.
                    if (j > 0)
                    {
                        if (ColorAtPoint(new GamePoint(i, j - 1)) == rightColor
                            && ColorAtPoint(new GamePoint(i, j + 1)) == rightColor)
                        {
                            Delegate.AvailableCombination(new GamePoint(i, j - 1), new GamePoint(i + 1, j), new GamePoint(i, j + 1));
                            return true;
                        }

                        if (ColorAtPoint(new GamePoint(i + 1, j - 1)) == colorInPoint
                            && ColorAtPoint(new GamePoint(i + 1, j + 1)) == colorInPoint)
                        {
                            Delegate.AvailableCombination(new GamePoint(i + 1, j - 1), new GamePoint(i, j), new GamePoint(i + 1, j + 1));
                            return true;
                        }
                    }
                    // Same test with the two gems below the landing point.
                    if (j > 1)
                    {
                        if (ColorAtPoint(new GamePoint(i, j - 2)) == rightColor
                            && ColorAtPoint(new GamePoint(i, j - 1)) == rightColor)
                        {
                            Delegate.AvailableCombination(new GamePoint(i, j - 2), new GamePoint(i + 1, j), new GamePoint(i, j - 1));
                            return true;
                        }

                        if (ColorAtPoint(new GamePoint(i + 1, j - 2)) == colorInPoint
                            && ColorAtPoint(new GamePoint(i + 1, j - 1)) == colorInPoint)
                        {
                            Delegate.AvailableCombination(new GamePoint(i + 1, j - 2), new GamePoint(i, j), new GamePoint(i + 1, j - 1));
                            return true;
                        }
                    }

                    // Same test with the two gems above; j < Height - 2 keeps j+2 inside the
                    // field.
                    if (j < (State.Field.Height - 2))
                    {
                        if (ColorAtPoint(new GamePoint(i, j + 2)) == rightColor
                            && ColorAtPoint(new GamePoint(i, j + 1)) == rightColor)
                        {
                            Delegate.AvailableCombination(new GamePoint(i, j + 2), new GamePoint(i + 1, j), new GamePoint(i, j + 1));
                            return true;
                        }

                        if (ColorAtPoint(new GamePoint(i + 1, j + 2)) == colorInPoint
                            && ColorAtPoint(new GamePoint(i + 1, j + 1)) == colorInPoint)
                        {
                            Delegate.AvailableCombination(new GamePoint(i + 1, j + 2), new GamePoint(i, j), new GamePoint(i + 1, j + 1));
                            return true;
                        }
                    }
                }

                // Vertical pair (i,j)-(i,j+1): the same six patterns turned by 90 degrees, i.e.
                // lines along the column and rows through either landing point.
                GamePoint upPoint = new GamePoint(i, j + 1);
                if (CanUseInCombo(upPoint))
                {
                    int upPointColor = ColorAtPoint(upPoint);
                    
                    if (j > 1)
                    {
                        if (ColorAtPoint(new GamePoint(i, j - 2)) == upPointColor
                            && ColorAtPoint(new GamePoint(i, j - 1)) == upPointColor)
                        {
                            Delegate.AvailableCombination(new GamePoint(i, j - 2), new GamePoint(i, j + 1), new GamePoint(i, j - 1));
                            return true;
                        }
                    }
                    if (j < (State.Field.Height - 3))
                    {
                        if (ColorAtPoint(new GamePoint(i, j + 3)) == colorInPoint
                            && ColorAtPoint(new GamePoint(i, j + 2)) == colorInPoint)
                        {
                            Delegate.AvailableCombination(new GamePoint(i, j + 3), new GamePoint(i, j), new GamePoint(i, j + 2));
                            return true;
                        }
                    }

                    if (i > 0)
                    {
                        if (ColorAtPoint(new GamePoint(i - 1, j)) == upPointColor
                            && ColorAtPoint(new GamePoint(i + 1, j)) == upPointColor)
                        {
                            Delegate.AvailableCombination(new GamePoint(i - 1, j), new GamePoint(i, j + 1), new GamePoint(i + 1, j));
                            return true;
                        }
                        
                        if (ColorAtPoint(new GamePoint(i - 1, j + 1)) == colorInPoint
                            && ColorAtPoint(new GamePoint(i + 1, j + 1)) == colorInPoint)
                        {
                            Delegate.AvailableCombination(new GamePoint(i - 1, j + 1), new GamePoint(i, j), new GamePoint(i + 1, j + 1));
                            return true;
                        }
                    }
                    if (i > 1)
                    {
                        if (ColorAtPoint(new GamePoint(i - 2, j)) == upPointColor
                            && ColorAtPoint(new GamePoint(i - 1, j)) == upPointColor)
                        {
                            Delegate.AvailableCombination(new GamePoint(i - 2, j), new GamePoint(i, j + 1), new GamePoint(i - 1, j));
                            return true;
                        }

                        if (ColorAtPoint(new GamePoint(i - 2, j + 1)) == colorInPoint
                            && ColorAtPoint(new GamePoint(i - 1, j + 1)) == colorInPoint)
                        {
                            Delegate.AvailableCombination(new GamePoint(i - 2, j + 1), new GamePoint(i, j), new GamePoint(i - 1, j + 1));
                            return true;
                        }
                    }

                    if (i < (State.Field.Width - 2))
                    {
                        if (ColorAtPoint(new GamePoint(i + 2, j)) == upPointColor
                            && ColorAtPoint(new GamePoint(i + 1, j)) == upPointColor)
                        {
                            Delegate.AvailableCombination(new GamePoint(i + 2, j), new GamePoint(i, j + 1), new GamePoint(i + 1, j));
                            return true;
                        }

                        if (ColorAtPoint(new GamePoint(i + 2, j + 1)) == colorInPoint
                            && ColorAtPoint(new GamePoint(i + 1, j + 1)) == colorInPoint)
                        {
                            Delegate.AvailableCombination(new GamePoint(i + 2, j + 1), new GamePoint(i, j), new GamePoint(i + 1, j + 1));
                            return true;
                        }
                    }
                }
            }
        }
        return false;        
    }

    //Check cell logic
    private bool CanUseInCombo(GamePoint gp)
    {
        // A point is usable when it holds a gem that is not in a cage or jumper.
        if (ColorAtPoint(gp) == -1)
        {
            return false;
        }
        if (State.Field.ContainInPoint(gp, Cell.CellType.Cage,Cell.CellType.Jumper))
        {
            return false;
        }
        return true;
    }

    //Fall gems down to empty spot and add new from top
    protected virtual int ProcessFallAndAddGems(bool sendToDelegate = true)
    {
        // Column by column, scans from the highest y down, because falling increases y. emptyCount
        // counts open points below the current one since the last blocker, and each gem moves down
        // by that much. Brick, wall, lava and jumper points reset the count, and a caged gem stays
        // and resets it too. Column with a gem at y=1 and y=2 and holes at 3 and 4: the gem at 2
        // moves to 4, and the gem at 1 moves by the same 2 to 3.
        for (int i = 0; i < State.Field.Width; i++)
        {
            int emptyCount = 0;
            for (int j = State.Field.Height - 1; j >= 0; j--)
            {
                GamePoint point = new GamePoint(i, j);
                if (State.Field.ContainInPoint(point, Cell.CellType.Brick, Cell.CellType.Wall, Cell.CellType.Lava,Cell.CellType.Jumper))
                {
                    emptyCount = 0;
                    continue;
                }
                else
                {
                    //Search gem 
                    Gem gemOnPoint;   
                    if (!State.GemField.TryGetValue(point, out gemOnPoint))
                    {
                        emptyCount++;
                    }
                    else if (emptyCount > 0)
                    {
                        if (State.Field.ContainInPoint(point, Cell.CellType.Cage,Cell.CellType.Jumper))
                        {
                            emptyCount = 0;
                            continue;
                        }

                        // Shortens the fall while the landing point is a brick.
                        while (State.Field.ContainInPoint(new GamePoint(gemOnPoint.Point.x, gemOnPoint.Point.y + emptyCount), Cell.CellType.Brick) && emptyCount > 0)
                        {
                            emptyCount--;
                        }
                        if (emptyCount <= 0)
                        {
                            continue;
                        }

                        gemOnPoint.Point = new GamePoint(gemOnPoint.Point.x, gemOnPoint.Point.y + emptyCount);
                        // The new key is written before the old one is removed; the points always
                        // differ because emptyCount > 0.
                        State.GemField[gemOnPoint.Point] = gemOnPoint;
                        State.GemField.Remove(point);
                        State.MovedGems.AddLast(gemOnPoint);
                        Delegate.GemMoved(gemOnPoint);
                    }
                }
            }
        }

        // Refill: from each start cell, open points are counted upward in y until a gem, a blocker
        // or another start cell. That many new gems are queued, filling the farthest point first
        // with startMoveDelay 0, 1, 2, ... Start cell at y=0 with holes at 0..2 gives three gems
        // at y = 2, 1, 0 with delays 0, 1, 2, and the method returns the largest delay.
        int maxMoveDelay = 0;
        foreach (StartCell startCell in State.StartCells)
        {
            int higherSameGemsCount = 0;
            for (int i = startCell.point.y; i < State.Field.Height; i++)
            {
                Gem gemInPoint = null;
                GamePoint point = new GamePoint(startCell.point.x, i);
                if (State.GemField.TryGetValue(point, out gemInPoint))
                {
                    break;
                }
                if (State.Field.ContainInPoint(point, Cell.CellType.Brick, Cell.CellType.Lava, Cell.CellType.Wall))
                {
                    break;
                }
                if (i != startCell.point.y && State.Field.ContainInPoint(point, Cell.CellType.StartCell))
                {
                    break;
                }
                higherSameGemsCount++;
            }

            int z = 0;
            for (int i = startCell.point.y + higherSameGemsCount - 1; i >= startCell.point.y; i--)
            {
                GamePoint point = new GamePoint(startCell.point.x, i);
                if (State.Field.ContainInPoint(point, Cell.CellType.Brick))
                {
                    continue;
                }
                if (IsStoneGemsEnabled)
                {
                    // With stone gems on, each new gem asks the level whether it may be a stone;
                    // DroppedStoneGemsOnField counts stones and RemoveGem lowers it again.
                    bool canAddSone = State.Level.CanAddStone(this);
                    if(canAddSone)
                    {
                        Gem newGem = CreateStoneGem();
                        newGem.Point = point;
                        // New gems start their entry one step before the start cell.
                        PrepareGemStartPoint(newGem, startCell.point);
                        newGem.startMoveDelay = z;
                        maxMoveDelay = (z > maxMoveDelay) ? z : maxMoveDelay;
                        
                        AddGem(newGem);
                        
                        DroppedStoneGemsOnField++;
                    }
                    else
                    {
                        Gem newGem = Gem.CreateRandomGem(State.gemsColorCount);
                        if (IsTimeGemsEnabled && IsTimeEnabled && m_TotalTime > Configuration.ADD_AFTER_SECOND && !IsPlayerCompleteLevel)
                        {
                            Gem.AddTimeParametersOnGem(newGem);
                        }
                        newGem.Point = point;
                        
                        PrepareGemStartPoint(newGem, startCell.point);
                        newGem.startMoveDelay = z;
                        maxMoveDelay = (z > maxMoveDelay) ? z : maxMoveDelay;
                        AddGem(newGem);
                    }
                }
                else
                {
                    Gem newGem = Gem.CreateRandomGem(State.gemsColorCount);
                    if (IsTimeGemsEnabled && IsTimeEnabled && m_TotalTime > Configuration.ADD_AFTER_SECOND && !IsPlayerCompleteLevel)
                    {
                        Gem.AddTimeParametersOnGem(newGem);
                    }
                    newGem.Point = point;

                    PrepareGemStartPoint(newGem, startCell.point);
                    newGem.startMoveDelay = z;
                    maxMoveDelay = (z > maxMoveDelay) ? z : maxMoveDelay;
                    AddGem(newGem);
                }
                z++;
            }
        }
        return maxMoveDelay;
    }

    protected void PrepareGemStartPoint(Gem gem, GamePoint point)
    {
        // Ignores null arguments; otherwise the start point is one y-step before the given point.
        if (gem == null || point == null)
        {
            return;
        }

        gem.StartPoint = new GamePoint(point.x, point.y - 1);
    }

    //dafault destroyer gen create logic
    protected virtual bool CreateDestroyerGem(int horizontalCount, int verticalCount, Gem swapped1, Gem swapped2, LinkedList<Gem> unitedGems, out Gem specGem)
    {
        // A line of 5 or more becomes a destroyer. Placement prefers the first swapped gem if it
        // is in this union and destroyed, then the second, then the first destroyed gem in the
        // list. The other destroyed gems of the union are marked as part of the combo and given
        // the special's point and type.
        bool hasResult = false;
        specGem = null;

        if (horizontalCount > 4 || verticalCount > 4)
        {
            if (swapped1 != null && unitedGems.Contains(swapped1) && swapped1.IsDestroyed)
            {
                specGem = new DestroyerGem(swapped1);
            }
            else if (swapped2 != null && unitedGems.Contains(swapped2) && swapped2.IsDestroyed)
            {
                specGem = new DestroyerGem(swapped2);
            }

            if (specGem == null)
            {
                foreach (Gem gem in unitedGems)
                {
                    if (gem == null || gem.Point == null)
                    {
                        continue;
                    }
                    if (!gem.IsDestroyed)
                    {
                        continue;
                    }
                    //forcedly replace gem state to not interactive (if it was recently performed  as unite/destroyer/etc gem)
                    gem.isInSpecGemCreateCombo = false;

                    specGem = new DestroyerGem(gem);
                    break;
                }
            }
            if (specGem != null)
            {
                hasResult = true;
                if (Collector != null)
                {
                    Collector.OnCandyCreated();
                }
                specGem.WasProcessed = true;
            }
        }

        if (hasResult)
        {
            foreach (Gem gem in unitedGems)
            {
                if (gem == null || !gem.IsDestroyed || gem.Point.Equals(specGem.Point))
                {
                    continue;
                }
                gem.isInSpecGemCreateCombo = true;
                gem.specGemPoint = new GamePoint(specGem.Point);
                gem.specGemType = specGem.gemType;
            }
        }
        return hasResult;
    }

    //dafault bomb gen create logic
    protected virtual bool CreateBombGem(int horizontalCount, int verticalCount, Gem swapped1, Gem swapped2, LinkedList<Gem> unitedGems, out Gem specGem)
    {
        // Needs a single line of at least 3 in both directions. Placement and marking follow the
        // same order as CreateDestroyerGem.
        bool hasResult = false;
        specGem = null;

        if (horizontalCount > 2 && verticalCount > 2)
        {
            if (swapped1 != null && unitedGems.Contains(swapped1) && swapped1.IsDestroyed)
            {
                specGem = new BombGem(swapped1);
            }
            else if (swapped2 != null && unitedGems.Contains(swapped2) && swapped2.IsDestroyed)
            {
                specGem = new BombGem(swapped2);
            }


            if (specGem == null)
            {
                foreach (Gem gem in unitedGems)
                {
                    if (gem == null || gem.Point == null)
                    {
                        continue;
                    }
                    if (!gem.IsDestroyed)
                    {
                        continue;
                    }

                    specGem = new BombGem(gem);
                    break;
                }
            }
            if (specGem != null)
            {
                hasResult = true;
                if (Collector != null)
                {
                    Collector.OnBombCreated();
                }
                specGem.WasProcessed = true;
            }
        }
        if (hasResult)
        {
            foreach (Gem gem in unitedGems)
            {
                if (gem == null || !gem.IsDestroyed || gem.Point.Equals(specGem.Point))
                {
                    continue;
                }
                gem.isInSpecGemCreateCombo = true;
                gem.specGemPoint = new GamePoint(specGem.Point);
                gem.specGemType = specGem.gemType;
            }
        }
        return hasResult;
    }

    //dafault line(horisontal and vertical gems) gen create logic
    protected virtual bool CreateLineGem(int horizontalCount, int verticalCount, Gem swapped1, Gem swapped2, LinkedList<Gem> unitedGems, out Gem specGem)
    {
        // A horizontal line of 4 or more gives a VerticalExplodeGem and a vertical one gives a
        // HorisontalExplodeGem; the horizontal case is tested first. Placement and marking follow
        // CreateDestroyerGem.
        specGem = null;

        if (horizontalCount > 3)
        {
            if (swapped1 != null && unitedGems.Contains(swapped1) && swapped1.IsDestroyed)
            {
                specGem = new VerticalExplodeGem(swapped1);
            }
            else if (swapped2 != null && unitedGems.Contains(swapped2) && swapped2.IsDestroyed)
            {
                specGem = new VerticalExplodeGem(swapped2);
            }

            if (specGem == null)
            {
                foreach (Gem gem in unitedGems)
                {
                    if (gem == null || gem.Point == null)
                    {
                        continue;
                    }
                    if (!gem.IsDestroyed)
                    {
                        continue;
                    }

                    specGem = new VerticalExplodeGem(gem);
                    break;
                }
            }
            if (specGem != null)
            {
                if (Collector != null)
                {
                    Collector.OnLineCreated();
                }
                specGem.WasProcessed = true;
                foreach (Gem gem in unitedGems)
                {
                    if (gem == null || !gem.IsDestroyed || gem.Point.Equals(specGem.Point))
                    {
                        continue;
                    }
                    gem.isInSpecGemCreateCombo = true;
                    gem.specGemPoint = new GamePoint(specGem.Point);
                    gem.specGemType = specGem.gemType;
                }
                return true;
            }
        }

        if (verticalCount > 3)
        {
            if (swapped1 != null && unitedGems.Contains(swapped1) && swapped1.IsDestroyed)
            {
                specGem = new HorisontalExplodeGem(swapped1);
            }
            else if (swapped2 != null && unitedGems.Contains(swapped2) && swapped2.IsDestroyed)
            {
                specGem = new HorisontalExplodeGem(swapped2);
            }


            if (specGem == null)
            {
                foreach (Gem gem in unitedGems)
                {
                    if (gem == null || gem.Point == null)
                    {
                        continue;
                    }
                    if (!gem.IsDestroyed)
                    {
                        continue;
                    }

                    specGem = new HorisontalExplodeGem(gem);
                    break;
                }
            }
            if (specGem != null)
            {
                if (Collector != null)
                {
                    Collector.OnLineCreated();
                }
                specGem.WasProcessed = true;
                foreach (Gem gem in unitedGems)
                {
                    if (gem == null || !gem.IsDestroyed || gem.Point.Equals(specGem.Point))
                    {
                        continue;
                    }
                    gem.isInSpecGemCreateCombo = true;
                    gem.specGemPoint = new GamePoint(specGem.Point);
                    gem.specGemType = specGem.gemType;
                }
                return true;
            }
        }

        return false;
    }

    //dafault StoneGem create logic
    protected virtual Gem CreateStoneGem()
    {
        // Factory for stones, used by both the initial fill and the refill; variants may override
        // it.
        return new StoneGem();
    }

    //make default special gems from moves
    protected virtual bool MakeSpecialGemsFromMoves()
    {
        // Already queued transforms count as success without queuing more.
        if (State.GemsToSpecialTransform.Count > 0)
        {
            return true;
        }
        // At most MAX_STEP_TO_GEM_COUNT_BY_ITERATION specials per call, and no more than the steps
        // left.
        int availableSpecGemsCount = StepCount < Configuration.MAX_STEP_TO_GEM_COUNT_BY_ITERATION ? StepCount : Configuration.MAX_STEP_TO_GEM_COUNT_BY_ITERATION;
        if (availableSpecGemsCount == 0)
        {
            return false;
        }
        Gem[] allGems = new Gem[State.Gems.Count];

        //Antipicp ReSharper
        State.Gems.CopyTo(allGems, 0);
        
        // Partitions the copy: non-special gems move to the front and copyLen counts them. [a, S,
        // b] becomes [a, b, S] with copyLen 2; i-- rechecks the gem swapped into slot i.
        int copyLen = allGems.Length;
        for (int i = 0; i < copyLen; i++)
        {
            if (allGems[i] == null || allGems[i].isSpecialGem)
            {
                copyLen--;
                Gem tempGem = allGems[copyLen];
                allGems[copyLen] = allGems[i];
                allGems[i] = tempGem;
                i--;
            }
            continue;
        }

        if (copyLen <= 0)
        {
            return false;
        }

        // Also capped by the number of ordinary gems available.
        availableSpecGemsCount = ((availableSpecGemsCount < copyLen) ? availableSpecGemsCount : copyLen);

        Gem newGem = null;
        do
        {
            newGem = null;
            // Sampling without repeats: the index is drawn among the first copyLen slots, and the
            // chosen gem is swapped just past the shrinking range. Each pick gets a random line
            // orientation, is flagged as generated from moves and is queued; OnMoveInitTick places
            // one per tick. With 3 steps, 10 ordinary gems and a cap of at least 3, three distinct
            // gems are queued.
            int n = mRandom.Next(allGems.Length - (allGems.Length - copyLen));
            availableSpecGemsCount--;
            copyLen--;
            
            if (mRandom.Next(2) == 0)
            {
                newGem = new HorisontalExplodeGem(allGems[n]);
            }
            else
            {
                newGem = new VerticalExplodeGem(allGems[n]);
            }
            newGem.IsGeneratedFromMoves = true;

            State.GemsToSpecialTransform.AddLast(newGem);
            Gem temp = allGems[copyLen];
            allGems[copyLen] = allGems[n];
            allGems[n] = temp;
        } while (availableSpecGemsCount > 0);
        return true;
    }

    //Just add gems to field
    protected void ProcessAdds()
    {
        // Registers every pending gem and empties the queue.
        foreach (Gem gem in State.GemsToAdd)
        {
            AddGemToField(gem);
        }
        State.GemsToAdd.Clear();
    }

    //Just remove gems from field
    protected void ProcessRemoves()
    {
        // Unregisters every pending gem and empties the queue.
        foreach (Gem gem in State.GemsToRemove)
        {
            RemoveGem(gem);
        }
        State.GemsToRemove.Clear();
    }

    //remove gem all same-color gems (needed for special gem)
    public LinkedList<Gem> RemoveGemByColor(int colorIndex)
    {
        // Collects the gems of one colour without removing anything; the caller decides what to do
        // with them.
        LinkedList <Gem> result = new LinkedList<Gem>();
        foreach (Gem gem in State.Gems)
        {
            if (gem == null || gem.ColorIndex != colorIndex)
            {
                continue;
            }
            result.AddLast(gem);
        }
        return result;
    }

    //Cross linear explosion from special gem
    public LinkedList<Gem> RemoveCross(GamePoint position)
    {
        // Collects the whole row through the position, then the column without the centre, so the
        // centre appears once. Empty points and stones are left out, and nothing is removed.
        Gem resultGem = null;

        int yr = position.y;
        int xr;
        LinkedList<Gem> result = new LinkedList<Gem>();

        for (xr = 0; xr < State.Field.Width; xr++)
        {
            if (!State.GemField.TryGetValue(new GamePoint(xr, yr), out resultGem) || resultGem == null || resultGem is StoneGem)
            {
                continue;
            }
            result.AddLast(resultGem);
        }

        xr = position.x;
        
        for (yr = 0; yr < State.Field.Height; yr++)
        {
            if (yr == position.y)
            {
                continue;
            }

            if (!State.GemField.TryGetValue(new GamePoint(xr, yr), out resultGem) || resultGem == null || resultGem is StoneGem)
            {
                continue;
            }
            result.AddLast(resultGem);
        }
        return result;
    }

    //Explosion from special gem by radius
    public LinkedList<Gem> ExplodeInRadius(GamePoint position, int explodeRadius)
    {
        // Returns null for a null position. A negative radius is made positive and an odd radius
        // is raised by 1, so 1 gives 2 and a 5×5 square clipped to the field. Stones and empty
        // points are left out.
        if (position == null)
        {
            return null;
        }
        if (explodeRadius < 0)
        {
            explodeRadius *= -1;
        }

        if (explodeRadius % 2 == 1)
        {
            explodeRadius++;
        }

        LinkedList<Gem> result = new LinkedList<Gem>();

        Gem resultGem = null;
        for (int x = -explodeRadius; x <= explodeRadius; x++)
        {
            if (x + position.x < 0 || x + position.x >= State.Field.Width)
            {
                continue;
            }

            for (int y = -explodeRadius; y <= explodeRadius; y++)
            {
                if (y + position.y < 0 || y + position.y >= State.Field.Height)
                {
                    continue;
                }
                resultGem = null;
                if (!State.GemField.TryGetValue(new GamePoint(x + position.x, y + position.y), out resultGem) || resultGem == null || resultGem is StoneGem)
                {
                    continue;
                }
                result.AddLast(resultGem);
            }
        }
        return result;
    }

    //explode activated gems after spell activation
    public void ProcesRemovesBySpell(GemExplosion explosion)
    {
        // A null explosion does nothing. Otherwise the gems its strong explosion reaches become
        // the list that is then processed.
        if (explosion == null)
        {
            return;
        }
        LinkedList<Gem> unitedGems = new LinkedList<Gem>();
        ActivateExplosion(explosion, unitedGems);

        ProcesRemovesBySpell(unitedGems);
    }

    //Proccess explode gems united
    public void ProcesRemovesBySpell(LinkedList<Gem> unitedGems)
    {
        // Walks the list while ActivateExplosion appends further gems, so chained gems are reached
        // through node.Next. Each gem scores with the combo multiplier and is removed unless its
        // cells keep it or its explosion needs no destruction. Unlike union removal, its GemField
        // entry is removed here explicitly.
        if (unitedGems == null)
        {
            return;
        }
        LinkedListNode<Gem> node = unitedGems.First;
        while (node != null)
        {
            GemExplosion explosion = node.Value.DestroyGem(this);

            m_NotFixatedScore += explosion.Points * m_ComboModificator;
            Score += explosion.Points * m_ComboModificator;
            OnUpdateScore(Score);

            ActivateExplosion(explosion, unitedGems);

            bool gemStayInField = ReportCells(node.Value.Point, m_UniteGroupId) || !explosion.NeedGemDestroy;
            node.Value.WasProcessed = true;
            node.Value.WeakExplosionEnabled = true;
            if (gemStayInField)
            {
                node = node.Next;
                continue;
            }
            else
            {
                State.GemField.Remove(node.Value.Point);
                Delegate.GemUnited(node.Value);
                RemoveGem(node.Value);
                if (!IsInitialFalling && Collector != null)
                {
                    Collector.ExplodeGem(node.Value);
                }
                node = node.Next;
            }
        }

        // Scales the whole pending score of the move by SPELL_POINTS_COEFFICIENT: with 100 pending
        // and a coefficient of 1.5, int(150) - 100 = 50 is added to both totals. The combo and
        // group id then advance as after a union.
        int spellPoints = (int)(m_NotFixatedScore * Configuration.SPELL_POINTS_COEFFICIENT) - m_NotFixatedScore;
        m_NotFixatedScore += spellPoints;
        Score += spellPoints; 
        OnUpdateScore(Score);

        m_ComboModificator += COMBINATION_MODIFICATOR_ITERATOR;

        m_UniteGroupId++;
    }

    private void ActivateExplosion(GemExplosion explosion, LinkedList<Gem> unitedGems)
    {
        // Gems on strong-explosion points join the list once and take over the explosion's weak
        // flag; points without a gem damage their cells. Weak explosions only reach cells, and
        // only when enabled.
        foreach (GamePoint point in explosion.StrongExplosion)
        {
            Gem explodeGem;
            if (State.GemField.TryGetValue(point, out explodeGem))
            {
                if (!unitedGems.Contains(explodeGem))
                {
                    explodeGem.WeakExplosionEnabled = explosion.WeakExplosionEnabled;
                    unitedGems.AddLast(explodeGem);
                }
                continue;
            }
            
            Cell[] cells = State.Field.GetCells(point);
            foreach (Cell cell in cells)
            {
                CellExplosion cellExpl = cell.StrongExplosionAtPoint(point, m_UniteGroupId);
                if (!cellExpl.NeedCheck)
                {
                    continue;
                }
                if (cell.IsDestroyed)
                {
                    m_NotFixatedScore += Cell.CELL_BASIC_POINTS * m_ComboModificator;
                    Score += Cell.CELL_BASIC_POINTS * m_ComboModificator;
                    OnUpdateScore(Score);

                    CheckCellForMission(cell);
                    
                    RemoveCell(cell);
                    Delegate.DestroyCell(cell);
                }
                else
                {
                    Delegate.UpdateCell(cell);
                }

                if (cellExpl.StopExplodeCell)
                {
                    break;
                }
            }
        }
        
        if (explosion.WeakExplosionEnabled)
        {
            foreach (GamePoint point in explosion.WeakExplosion)
            {
                Cell[] cells = State.Field.GetCells(point);
                foreach (Cell cell in cells)
                {
                    CellExplosion cellExpl = cell.WeakExplosionAtPoint(point, m_UniteGroupId);
                    if (!cellExpl.NeedCheck)
                    {
                        continue;
                    }
                    if (cell.IsDestroyed)
                    {
                        m_NotFixatedScore += Cell.CELL_BASIC_POINTS * m_ComboModificator;
                        Score += Cell.CELL_BASIC_POINTS * m_ComboModificator;
                        OnUpdateScore(Score);

                        CheckCellForMission(cell);

                        RemoveCell(cell);
                        Delegate.DestroyCell(cell);
                    }
                    else
                    {
                        Delegate.UpdateCell(cell);
                    }

                    if (cellExpl.StopExplodeCell)
                    {
                        break;
                    }
                }
            }
        }
    }

    //spell activation from main interface
    public void OnActivateSpellRequest(int spellID)
    {
        Spell actSpell = null;
        // While moves are locked the spell stays on the list.
        if (!State.CanMoveNow)
        {
            return;
        }
        // Takes the first spell with the requested id out of the player's available spells; an
        // unknown id changes nothing.
        for (int i = 0; i < State.MainPlayer.availableSpells.Count; i++) 
        {
            if (State.MainPlayer.availableSpells[i] == null)
            {
                continue;
            }
            if (State.MainPlayer.availableSpells[i].id == spellID) 
            {
                actSpell = State.MainPlayer.availableSpells[i];
                State.MainPlayer.availableSpells.RemoveAt(i);
                break;
            }
        }

        if (actSpell == null)
        {
            return;
        }

        State.MainPlayer.selectedSpell = actSpell;
        // Spells without parameters run at once. On success they are recorded, a step is used
        // without clamping or a steps event, and the removal phase starts. When Activate returns
        // false the spell stays in selectedSpell and is not put back into availableSpells.
        switch (State.MainPlayer.selectedSpell.ActivateParameters)
        {
            case Spell.SpellActivateParams.DontNeedParameters:
                if (State.MainPlayer.selectedSpell.Activate(this))
                {
                    State.TickPhase = GameState.TickPhases.TickPhaseRemove;
                    State.MainPlayer.activatedSpell.Add(State.MainPlayer.selectedSpell);
                    State.MainPlayer.selectedSpell = null;
                    IsInitialFalling = false;
                    stepCountToNextStoneGem--;
                    StepCount -- ;
                    Delegate.StartMove();
                }
                break;
            case Spell.SpellActivateParams.NeedOneGem:
                // Spells that target gems only ask the delegate for a selection and report the
                // chosen spell; nothing on the board changes here.
                Delegate.NeedOneGemRequest();
                OnSpellSelected(spellID);
                return;
            case Spell.SpellActivateParams.NeedTwoGems:
                Delegate.NeedTwoGemsRequest();
                OnSpellSelected(spellID);
                return;
            default:
                return;
        }
    }

    //Swap gems on field
    protected virtual void Shuffle()
    {
        // The array is shuffled with Next(i), which picks from 0..i-1. Then each movable gem
        // trades points with the next unpaired movable gem in array order. Stones and gems in
        // cages or jumpers keep their points, and an odd gem out keeps its own. With movable [A,
        // B, C], A and B trade points and C stays.
        Gem[] gemArray = new Gem[State.Gems.Count];

        //Antipicp ReSharper
        State.Gems.CopyTo(gemArray, 0);

        for (int i = gemArray.Length - 1; i > 0; i--)
        {
            int n = mRandom.Next(i);
            Gem temp = gemArray[n];
            gemArray[n] = gemArray[i];
            gemArray[i] = temp;
        }
        for (int i = 0; i < gemArray.Length; i++)
        {
            if (gemArray[i].WasProcessed ||State.Field.ContainInPoint(gemArray[i].Point, Cell.CellType.Cage,Cell.CellType.Jumper) || gemArray[i] is StoneGem)
            {
                continue;
            }

            for (int j = i + 1; j < gemArray.Length; j++)
            {
                if (gemArray[j].WasProcessed || State.Field.ContainInPoint(gemArray[j].Point, Cell.CellType.Cage, Cell.CellType.Jumper) || gemArray[j] is StoneGem)
                {
                    continue;
                }

                GamePoint tempPoint = gemArray[i].Point;
                gemArray[i].Point = gemArray[j].Point;
                gemArray[j].Point = tempPoint;
                gemArray[ j].WasProcessed = true;
                State.MovedGems.AddLast(gemArray[j]);
                break;
            }
            State.MovedGems.AddLast(gemArray[i]);
            gemArray[ i].WasProcessed = true;
        }

        // Every gem rewrites its GemField entry at its new point and its flag is cleared.
        foreach (Gem gem in gemArray)
        {
            State.GemField[gem.Point] = gem;
            gem.WasProcessed = false;
        }
        if (Collector != null)
        {
            Collector.OnFieldRefresh();
        }

        // The phase set here is overwritten by OnMoveInitTick, which continues with the union
        // phase.
        State.TickPhase = GameState.TickPhases.TickPhaseRemove;
    }

    protected void AddGem(Gem gem)
    {
        // Only queues the gem; it becomes part of the board when ProcessAdds runs.
        State.GemsToAdd.AddLast(gem);
    }

    //Careful, this function add gem to field list directly
    protected void AddGemToField(Gem gem)
    {
        // Pre-increment assigns the next id, so NextGemId 5 gives id 6. The gem joins the list,
        // the moved set for the next union check, the id dictionary, its colour count and
        // GemField. Delegate is notified when one is set.
        gem.ID = ++State.NextGemId;
        State.Gems.AddLast(gem);
        State.MovedGems.AddLast(gem);
        State.GemsDictionary[gem.ID] = gem;
        int colorCount = 0;
        if (State.GemsColorCountDictionary.ContainsKey(gem.ColorIndex))
        {
            colorCount = State.GemsColorCountDictionary[gem.ColorIndex];
        }
        State.GemsColorCountDictionary[gem.ColorIndex] = ++colorCount;

        State.GemField[gem.Point] = gem;
        if(Delegate != null)
        {
            Delegate.GemAdded(gem);
        }
    }

    protected void AddMoveSpecialGemToField()
    {
        // Places the first queued move-made special over the gem at its point and uses one step,
        // clamped at 0.
        if (State.GemsToSpecialTransform.Count == 0)
        {
            return;
        }
        
        Gem special = State.GemsToSpecialTransform.First.Value;
        State.GemsToSpecialTransform.RemoveFirst();
        ReplaceGem(special.Point, special);

        StepCount = (--StepCount < 0) ? 0 : StepCount;
        if (IsStepsEnabled)
        {
            OnUpdateSteps(StepCount);
        }
    }

    //Add new gem and replace other gem on field (searching gem by coordinate)
    public void ReplaceGem(GamePoint point, Gem gem)
    {
        // The new gem takes a copy of the point. If no gem stands there, nothing else happens and
        // the new gem is not added. Otherwise the old gem is reported as united and removed, and
        // the new one is registered.
        Gem oldGem = null;
        gem.Point = new GamePoint(point);
        if(!State.GemField.TryGetValue(point, out oldGem) || oldGem == null)
        {
            return;
        }
        Delegate.GemUnited(oldGem);
        RemoveGem(oldGem);
        AddGemToField(gem);
    }

    public void SpellActivated(Spell.SpellKind kind, GamePoint point, LinkedList<Gem> activatedGems)
    {
        // Forwards spell activation to the delegate for display; a null point is ignored.
        if (point == null)
        {
            return;
        }
        Delegate.OnSpellActivated(kind, point, activatedGems);
    }

    //Careful, this function remove gem from field list directly
    protected void RemoveGem(Gem gem)
    {
        // The GemField entry is removed only when it still maps to this gem, so a gem already
        // replaced at that point is left alone. A time gem removed during timed play adds its time
        // first.
        Gem key;
        if (State.GemField.TryGetValue(gem.Point, out key) && key == gem)
        {
            State.GemField.Remove(gem.Point);
        }

        if (IsTimeGemsEnabled && IsTimeEnabled && !IsPlayerCompleteLevel)
        {
            AddTimeFromGem(gem);
        }

        if(gem.gemType == Gem.GemType.Stone)
        {
            // Stone count is lowered and clamped at 0.
            DroppedStoneGemsOnField = (--DroppedStoneGemsOnField < 0) ? 0 : DroppedStoneGemsOnField;
        }

        State.Gems.Remove(gem);
        State.MovedGems.Remove(gem);
        State.GemsDictionary.Remove(gem.ID);
        State.ActivatedSpecialGems.Remove(gem);
        // The colour count drops by one and is clamped at 0; a colour missing from the dictionary
        // is stored as 0.
        int colorCount = 1;
        if (State.GemsColorCountDictionary.ContainsKey(gem.ColorIndex))
        {
            colorCount = State.GemsColorCountDictionary[gem.ColorIndex];
        }
        colorCount = ((colorCount - 1) < 0) ? 0 : colorCount - 1;
        State.GemsColorCountDictionary[gem.ColorIndex] = colorCount;

        Delegate.GemRemoved(gem);
    }

    //add time from gem (can be invoked on game over for add bonuses for removed gems)
    protected void AddTimeFromGem(Gem gem)
    {
        // Adds the gem's time when it can, and reports the new time. Going back above the warning
        // threshold ends the low-time warning on the next frame.
        if (gem.CanAddTime)
        {
            TimeToEnd+= gem.AddedTime;
            OnUpdateTime(TimeToEnd);
        }
    }

    //Careful, this function remove cell from field list directly
    protected void RemoveCell(Cell cell)
    {
        // Takes the cell off the field and off the lava and jumper lists; the casts give null for
        // other cell types. The per-type count drops by one, clamped at 0, and types without an
        // entry are left untouched.
        if (cell == null)
        {
            return;
        }
        State.Field.RemoveCell(cell, cell.point);
        State.LavaCells.Remove(cell as LavaCell);
        State.JumperCells.Remove(cell as Jumper);
        
        int count = 0;
        if(State.cellCountOnFieldByType.TryGetValue(cell.cellType, out count))
        {
            count = (count - 1 < 0) ? 0 : count - 1;
            State.cellCountOnFieldByType[cell.cellType] = count;
        }
    }

	/// <summary>
	/// Returns -1 when no gem stands at the point; CanUseInCombo treats that as an empty point.
	/// </summary>
	protected int ColorAtPoint(GamePoint point)
	{
		Gem gem;
		if (State.GemField.TryGetValue(point, out gem))
		{
			return gem.ColorIndex;
		}
		return -1;
	}

    protected bool IsHasSpecialGems()
    {
        // True as soon as any registered gem is special.
        foreach (Gem gem in State.Gems)
        {
            if (gem == null || !gem.isSpecialGem)
            {
                continue;
            }
            return true;
        }
        return false;
    }

    //Notify on level win and send message to switch logic implementation from game to main scene or mini-game
    protected virtual void OnGameWin()
    {
        // Sets PlayerWin and computes stars. With the mini game enabled, the state switches to
        // MiniGamePrepare in the same call, the level decides whether the mini game may start, and
        // its conditions are shown. Update then waits for the player's answer.
        State.GlobalGameState = GameState.GlobalGameStates.PlayerWin;
        State.Level.CalculateCollectedStars(this);

        if (!IsMiniGameEnabled)
        {
            return;
        }
        CanStartMiniGame = State.Level.IsCanStartMiniGame(this);

        State.GlobalGameState = GameState.GlobalGameStates.MiniGamePrepare;
        OnNeedShowMiniGameConditions();
    }

    public bool CanBuyStep(bool afterGameOver)
    {
        // Asks the game state whether extra steps can be bought, for use after game over or during
        // play.
        return State.CanBuySteps(this, afterGameOver);
    }

    //Accept confirmation message, then show message "start mini game", then start mini game
    public void StartMiniGameRequest()
    {
        // Keeps the permission decided in OnGameWin and marks the prompt as answered for Update.
        CanStartMiniGame = CanStartMiniGame && true;
        OnMiniGameCheckingComplete = true;
    }

    //Cancel confirmation message (or don't send message lol), return to main scene (level complete)
    public void CancelMiniGameRequest()
    {
        // Declining forces a plain win: Update turns MiniGamePrepare into PlayerWin.
        CanStartMiniGame = false;
        OnMiniGameCheckingComplete = true;
    }

    //Destroy all links to scene objects (IMPORTANT). Call it before reloading scenes
    public void Disconnect()
    {
        // Releases the delegate, drops the board state and destroys this component. It must be
        // called before reloading scenes.
        if (Delegate != null)
        {
            Delegate.Destroy();
        }
        State = null;
        Destroy(this);
    }
}
