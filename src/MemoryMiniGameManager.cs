/*
 * Runs the memory card mini-game as a phase machine. The state starts in Init until
 * InitialiseState moves it to Game. Update then loads money once and asks the delegate to start
 * ticking, and the delegate calls Tick repeatedly. TickByCardSelection flips a card and sets the
 * phase to TickCardSelected. Ticking then charges the step, waits for a second card, compares the
 * pair and returns to TickMoveEnd. That phase either re-enables moves or sets GameIsOver, which
 * Update turns into a single OnWin.
 */
using UnityEngine;
using System.Collections.Generic;

public class MemoryMiniGameManager : GameStateSender, IMiniGame
{
    /// <summary>
    /// A comparison happens only when exactly this many cards are face up.
    /// </summary>
    private static int CARD_CHECKING_COUNT = 2;

    private MiniGameType _type;
    public MiniGameType type { get { return _type; } }

    public GameStateSender gameStateSender { get { return this; } }

    private bool _miniGameIsStarted;
    public bool miniGameIsStarted { get { return _miniGameIsStarted; } private set { _miniGameIsStarted = value; } }

    private bool _miniGameIsEnded;
    public bool miniGameIsEnded { get { return _miniGameIsEnded; } private set { _miniGameIsEnded = value; } }

    public IMemoryMiniGameManagerDelegate gameDelegate { get; set;}
    public IMemoryMiniGameState state { get { return mState; } }

    protected MemoryMiniGameState mState;

	// Use this for initialization
	void Awake () 
    {
        _type = MiniGameType.Memory;
        mState= new MemoryMiniGameState();
	}

    /// <summary>
    /// The Game branch prepares only once because of the miniGameIsStarted flag. The GameIsOver
    /// branch calls OnWin once because of miniGameIsEnded.
    /// </summary>
    void Update() 
    {
        switch (mState.globalState)
        {
            case MemoryMiniGameState.GlobalState.Init:
                return;
            case MemoryMiniGameState.GlobalState.Game:
                if (!miniGameIsStarted)
                {
                    Prepare();
                    miniGameIsStarted = true;
                    gameDelegate.Tick(this);
                }
                break;
            case MemoryMiniGameState.GlobalState.GameIsOver:
                if (!miniGameIsEnded)
                {
                    mState.canMoveNow = false;
                    miniGameIsEnded = true;
                    OnWin();
                }
                break;
        }
	}

    /// <summary>
    /// This depends on level, which InitialiseState sets before the state reaches Game.
    /// </summary>
    void Prepare()
    {
        mState.money = mState.level.moneyCount;
        mState.stepCost = mState.level.stepCost;

        OnPointsCollectedEvent(mState.money);
    }

    /// <summary>
    /// A card is accepted only while moves are allowed, only if it is face down, and only if it is
    /// still in play. An accepted card is flipped, queued for checking and starts a new move phase.
    /// </summary>
    public bool TickByCardSelection(MemoryGameCard card)
    {
        if (!mState.canMoveNow)
        {
            return false;
        }
        if (card == null || !card.isFaceDown)
        {
            return false;
        }

        if (!mState.gameCards.Contains(card))
        {
            return false;
        }

        mState.cardsToCheck.Add(card);
        card.isFaceDown = false;

        mState.tick = MemoryMiniGameState.TickPhase.TickCardSelected;
        gameDelegate.FaceUpCard(card.id);

        return true;
    }

    /// <summary>
    /// Intermediate phases return 1f and the move-end phase returns -1f. An unrecognised phase is
    /// sent to TickMoveEnd with 1f.
    /// </summary>
    public float Tick()
    {
        switch (mState.tick)
        {
            case MemoryMiniGameState.TickPhase.TickFieldInit:
                return OnFieldInitTick();
            case MemoryMiniGameState.TickPhase.TickCardSelected:
                return OnCardSelectedTick();
            case MemoryMiniGameState.TickPhase.TickCardShow:
                return OnCardShowTick();
            case MemoryMiniGameState.TickPhase.TickCardCheck:
                return OnCardCheckTick();
            case MemoryMiniGameState.TickPhase.TickMoveEnd:
                return OnMoveEndTick();
        }

        mState.tick = MemoryMiniGameState.TickPhase.TickMoveEnd;
        return 1f;
    }

    /// <summary>
    /// Queued cards are placed and the phase goes to move end, which enables the first move.
    /// </summary>
    private float OnFieldInitTick()
    {
        mState.tick = MemoryMiniGameState.TickPhase.TickMoveEnd;
        ProcessCardsAdd();
        return 1f;
    }

    /// <summary>
    /// Every flipped card costs one step, and moves stay blocked until the move has ended.
    /// </summary>
    private float OnCardSelectedTick()
    {
        mState.canMoveNow = false;
        ProcessMove();
        mState.tick = MemoryMiniGameState.TickPhase.TickCardShow;
        return 1f;
    }

    /// <summary>
    /// With only one card open this goes straight to move end, so the player can pick a second
    /// card.
    /// </summary>
    private float OnCardShowTick()
    {
        if (mState.cardsToCheck.Count < 2)
        {
            return OnMoveEndTick();
        }

        mState.tick = MemoryMiniGameState.TickPhase.TickCardCheck;
        return 1f;
    }

    private float OnCardCheckTick()
    {
        ProcessCardChecking();
        mState.tick = MemoryMiniGameState.TickPhase.TickMoveEnd;
        return 1f;
    }

    /// <summary>
    /// Null or face-down entries are removed with i-- so the next entry is not skipped. An open
    /// black mark sets money to 0, which makes CanPlay fail and ends the game.
    /// </summary>
    private float OnMoveEndTick()
    {
        for (int i = 0; i < mState.cardsToCheck.Count; i++)
        {
            if (mState.cardsToCheck[i] == null || mState.cardsToCheck[i].isFaceDown)
            {
                mState.cardsToCheck.RemoveAt(i--);
                continue;
            }

            if (mState.cardsToCheck[i].isBlackMark)
            {
                gameDelegate.OnBlackMarkIsOpen();
                mState.money = 0;

                OnPointsCollectedEvent(mState.money);
                break;
            }
        }

        if (CanPlay())
        {
            mState.canMoveNow = true;
            return -1f;
        }

        mState.globalState = MemoryMiniGameState.GlobalState.GameIsOver;
        return -1f;
    }

    /// <summary>
    /// The next node is read before AddCard runs, and the queue is cleared only after every card
    /// has been added.
    /// </summary>
    private void ProcessCardsAdd()
    {
        LinkedListNode<MemoryGameCard> nextNode = null, node = mState.cardsToAdd.First;
        while (node != null)
        {
            nextNode = node;
            node = nextNode.Next;

            AddCard(nextNode.Value);
        }
        mState.cardsToAdd.Clear();
    }

    /// <summary>
    /// Money is clamped at 0. For example, money 3 with a cost of 5 gives -2 and then 0.
    /// </summary>
    private void ProcessMove()
    {
        mState.money -= mState.stepCost;
        mState.money = mState.money < 0 ? 0 : mState.money;

        OnPointsCollectedEvent(mState.money);
    }

    /// <summary>
    /// An open black mark zeroes the money and skips the comparison. For two open cards, matching
    /// types such as 3 and 3 are removed, while types 3 and 5 are turned face down again.
    /// </summary>
    private void ProcessCardChecking()
    {
        if (mState.cardsToCheck.Count == 0)
        {
            return;
        }

        for (int i = 0; i < mState.cardsToCheck.Count; i++)
        {
            if (mState.cardsToCheck[i] == null || mState.cardsToCheck[i].isFaceDown)
            {
                mState.cardsToCheck.RemoveAt(i--);
                continue;
            }

            if (mState.cardsToCheck[i].isBlackMark)
            {
                mState.money = 0;
                OnPointsCollectedEvent(mState.money);
                return;
            }
        }

        if (mState.cardsToCheck.Count != CARD_CHECKING_COUNT)
        {
            return;
        }

        int cardType = mState.cardsToCheck[0].cardType;
        for (int i = 1; i < mState.cardsToCheck.Count; i++)
        {
            if (mState.cardsToCheck[i].cardType == cardType)
            {
                continue;
            }

            FaceDownCheckCards();
            return;
        }

        RemoveCheckCards();
    }

    private void FaceDownCheckCards()
    {
        for (int i = 0; i < mState.cardsToCheck.Count; i++)
        {
            mState.cardsToCheck[i].isFaceDown = true;
            gameDelegate.FaceDownCard(mState.cardsToCheck[i].id);
        }
        mState.cardsToCheck.Clear();
    }

    private void RemoveCheckCards()
    {
        for (int i = 0; i < mState.cardsToCheck.Count; i++)
        {
            if (mState.cardsToCheck[i] == null)
            {
                continue;
            }

            RemoveCard(mState.cardsToCheck[i]);
        }
        mState.cardsToCheck.Clear();
    }

    /// <summary>
    /// The game continues only with money left and at least two cards on the field, so a single
    /// leftover black mark ends it.
    /// </summary>
    bool CanPlay()
    {
        return mState.money > 0 && mState.gameCards.Count > 1;
    }

    /// <summary>
    /// The counter is incremented before it is assigned, so the first card gets id 1 and every
    /// later card gets the next number for the life of this manager.
    /// </summary>
    private int cardIdCounter = 0;

    private void AddCard(MemoryGameCard card)
    {
        if (card == null || card.point == null)
        {
            return;
        }

        card.id = cardIdCounter += 1;
        mState.gameCards.AddLast(card);
        // A second card at the same point replaces the first one in the position lookup.
        mState.cardsByPoint[card.point] = card;

        gameDelegate.OnCardAdd(card);
    }

    private void RemoveCard(MemoryGameCard card)
    {
        if (card == null)
        {
            return;
        }

        mState.gameCards.Remove(card);
        mState.cardsByPoint.Remove(card.point);
        gameDelegate.OnCardRemove(card.id);
    }

    /// <summary>
    /// The final state is reported to the player manager before the delegate and this component are
    /// destroyed.
    /// </summary>
    public void OnGameEnd()
    {
        PlayerManager.instance.MemoryMiniGameEnded(state);
        if (gameDelegate != null)
            gameDelegate.Destroy();

        Destroy(this);
    }
}
