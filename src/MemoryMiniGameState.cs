/*
 * Holds the memory game's phases, money, level and card collections, and deals the cards.
 * InitialiseState copies the level, places shuffled pairs on the usable cells, and queues them in
 * cardsToAdd for the manager to add. Cells left over after pairing become black-mark cards.
 */
using System.Collections.Generic;
using UnityEngine;

public class MemoryMiniGameState : IMemoryMiniGameState
{
    private static int CARD_GROUP_MAX_COUNT = 2;
    /// <summary>
    /// This random source is static, so every instance draws from the same one.
    /// </summary>
    static System.Random mRandom = new System.Random();

    public MemoryMiniGameState()
    {
        globalState = GlobalState.Init;
        tick = TickPhase.TickFieldInit;
    }

    public enum GlobalState : byte
    {
        Init, Game, GameIsOver
    };

    public enum TickPhase : byte
    {
        TickFieldInit, TickCardSelected, TickCardShow, TickCardCheck, TickMoveEnd
    };

    public GlobalState globalState { get; set; }
    public TickPhase tick { get; set; }  

    public int money { get; set; }
    public int stepCost { get; set; }
    /// <summary>
    /// A null point gives null, and so does an empty position.
    /// </summary>
    MemoryGameCard IMemoryMiniGameState.GetCardInPosition(GamePoint point)
    {
        if (point == null || cardsByPoint == null)
        {
            return null;
        }

        MemoryGameCard card = null;
        cardsByPoint.TryGetValue(point, out card);
        return card;
    }

    public bool canMoveNow { get; set; }
    public MemoryLevel level { get; set; }

    private LinkedList<MemoryGameCard> _gameCards = new LinkedList<MemoryGameCard>();
    public LinkedList<MemoryGameCard> gameCards { get { return _gameCards; } }

    private Dictionary<GamePoint, MemoryGameCard> _cardsByPoint = new Dictionary<GamePoint, MemoryGameCard>();
    public Dictionary<GamePoint, MemoryGameCard> cardsByPoint { get { return _cardsByPoint; } }

    private LinkedList<MemoryGameCard> _cardsToAdd = new LinkedList<MemoryGameCard>();
    public LinkedList<MemoryGameCard> cardsToAdd { get { return _cardsToAdd; } }

    private List<MemoryGameCard> _cardsToCheck = new List<MemoryGameCard>();
    public List<MemoryGameCard> cardsToCheck { get { return _cardsToCheck; } }

    /// <summary>
    /// This works only once, while the state is still in Init, and a null level is ignored.
    /// Switching to Game is what makes the manager's Update start the game.
    /// </summary>
    void IMemoryMiniGameState.InitialiseState(MemoryLevel level)
    {
        if (globalState != GlobalState.Init)
        {
            return;
        }

        if (level == null)
        {
            return;
        }

        this.level = new MemoryLevel(level);
        PrepareLevel();
        globalState = GlobalState.Game;
    }

    private void PrepareLevel()
    {
        List<GamePoint> positions = new List<GamePoint>();
        int n = level.width * level.height;

        for (int i = 0; i < n; i++)
        {
            // Cells are scanned row by row. With width 3, i = 4 gives x = 1 and y = 1.
            int x = i % level.width, y = i / level.width;

            if (!level.CanUsePosition(x, y))
            {
                continue;
            }

            positions.Add(new GamePoint(x, y));
        }

        // This is the number of pairs. For example, 7 usable cells give 3 pairs, or 6 cards, with
        // one cell left over.
        int fieldCardCount = positions.Count, trioCardCount = fieldCardCount / CARD_GROUP_MAX_COUNT;
        int usedPointCount = positions.Count;

        for (int i = 1; i <= trioCardCount; i++)
        {
            for (int j = 0; j < CARD_GROUP_MAX_COUNT; j++)
            {
                MemoryGameCard card = new MemoryGameCard();

                // The chosen cell is overwritten by the last unused one and the range shrinks, so
                // no cell is dealt twice.
                int pos = mRandom.Next(usedPointCount);
                card.point = positions[pos];
                card.cardType = i;
                card.isFaceDown = true;

                cardsToAdd.AddLast(card);

                positions[pos] = positions[--usedPointCount];
            }
        }

        // With pairs of two, at most one cell can be left over, and it becomes a black mark.
        if (usedPointCount > 0)
        {
            for (int i = 0; i < usedPointCount; i++)
            {
                MemoryGameCard card = new MemoryGameCard();
                card.point = positions[i];
                card.isBlackMark = true;
                card.isFaceDown = true;
                cardsToAdd.AddLast(card);
            }
        }
    }
}
