/*
 * Holds the whole mutable state of one match-three game: the global and tick phases, the field,
 * the random source, the level, and many gem and cell collections. Managers and spells read and
 * change these collections in place. Each collection is created with the object and can be changed
 * only through its contents, never replaced from outside. SetDefaultparams must run before Field
 * is used, and Level must be set before the step-buying and mini-game helpers are called.
 */
using System.Collections.Generic;

public class GameState
{
    /// <summary>
    /// A new state starts in the Game phase at TickFieldInit, with its own Random instance.
    /// </summary>
    public GameState()
    {
        GlobalGameState = GlobalGameStates.Game;
        TickPhase = TickPhases.TickFieldInit;
        Random = new System.Random();
    }

    public enum GlobalGameStates { Game, GameEnd, PlayerWin, PlayerLoose, MiniGamePrepare, MiniGame }
    public GlobalGameStates GlobalGameState { get; set; }

    /// <summary>
    /// These are the phases that one game tick steps through. The order shown here is declaration
    /// order, not necessarily the order in which they run.
    /// </summary>
    public enum TickPhases
    {
        TickFieldInit,
        TickPhaseRemove,
        TickPhaseFallAdd,
        TickPhaseUnion,
        TickPhaseDone,
        TickPhaseDrift,
        TickPhaseSpecialGemExplode,
        TickMoveInit,
        TickCheckSpecialGemActivity
    }
    public TickPhases TickPhase { get; set; }

    /// <summary>
    /// Field is assigned only by SetDefaultparams and stays null until one of them is called.
    /// </summary>
    public Field Field { get; private set; }
    public System.Random Random { get; private set;}
    public bool FieldIsChecked { get; set; }
    public Player MainPlayer;

    public int NextGemId { get; set; }
    public byte LeaderChooseRound;
    public Level Level { get; set; }

    public float StepsBuyingCount { get; set; }
    public float StepsBuyingCountByAds { get; set; }
    public int gemsColorCount { get; set; }

    public bool CanMoveNow;

    public float purshareStepEnableCoefficient { get; set; }

    /// <summary>
    /// Gems are looked up by board position, so lookups depend on GamePoint's equality and hash
    /// code.
    /// </summary>
    private Dictionary<GamePoint, Gem> _fieldDic = new Dictionary<GamePoint, Gem>();
    public Dictionary<GamePoint, Gem> GemField
    {
        get { return _fieldDic; }
        private set { _fieldDic = value; }
    }

    private LinkedList<Gem> _gemsToAdd = new LinkedList<Gem>();
    public LinkedList<Gem> GemsToAdd
    {
        get { return _gemsToAdd; }
        private set { _gemsToAdd = value; }
    }

    private LinkedList<Gem> _gemsToSpecialTransform = new LinkedList<Gem>();
    public LinkedList<Gem> GemsToSpecialTransform
    {
        get { return _gemsToSpecialTransform; }
        private set { _gemsToSpecialTransform = value; }
    }

    private LinkedList<Gem> _gemsToRemove = new LinkedList<Gem>();
    public LinkedList<Gem> GemsToRemove
    {
        get { return _gemsToRemove; }
        private set { _gemsToRemove = value; }
    }

    private LinkedList<Gem> _gems = new LinkedList<Gem>();
    public LinkedList<Gem> Gems
    {
        get { return _gems; }
        private set { _gems = value; }
    }

    /// <summary>
    /// This indexes gems by an integer key, separate from the positional GemField.
    /// </summary>
    private Dictionary<int, Gem> _gemsDictionary = new Dictionary<int, Gem>();
    public Dictionary<int, Gem> GemsDictionary
    {
        get { return _gemsDictionary; }
        private set { _gemsDictionary = value; }
    }

    private Dictionary<int, int> _gemsColorCountDictionary = new Dictionary<int, int>();
    public Dictionary<int, int> GemsColorCountDictionary
    {
        get { return _gemsColorCountDictionary; }
        private set { _gemsColorCountDictionary = value; }
    }

    private LinkedList<Gem> _movedGems = new LinkedList<Gem>();
    public LinkedList<Gem> MovedGems
    {
        get { return _movedGems; }
        private set { _movedGems = value; }
    }

    private LinkedList<Gem> _activatedSpecialGems = new LinkedList<Gem>();
    public LinkedList<Gem> ActivatedSpecialGems
    {
        get { return _activatedSpecialGems; }
        private set { _activatedSpecialGems = value; }
    }

    private List<LavaCell> _lavaCells = new List<LavaCell>();
    public List<LavaCell> LavaCells
    {
        get { return _lavaCells; }
        private set { _lavaCells = value; }
    }

    private List<Jumper> _jumperCells = new List<Jumper>();
    public List<Jumper> JumperCells
    {
        get { return _jumperCells; }
        private set { _jumperCells = value; }
    }

    private List<StartCell> _startCell = new List<StartCell>();
    public List<StartCell> StartCells
    {
        get { return _startCell; }
        private set { _startCell = value; }
    }

    private Dictionary<int, int> _collectedGemsCountByColor = new Dictionary<int, int>();
    public Dictionary<int, int> collectedGemsCountByColor
    {
        get { return _collectedGemsCountByColor; }
        private set { _collectedGemsCountByColor = value; }
    }

    /// <summary>
    /// This holds the current count of each special cell type on the field. CheckSpecialCells in
    /// the match-three mini-game fills it together with cellStartCountByType.
    /// </summary>
    private Dictionary<Cell.CellType, int> _cellCountOnFieldByType = new Dictionary<Cell.CellType, int>();
    public Dictionary<Cell.CellType, int> cellCountOnFieldByType
    {
        get { return _cellCountOnFieldByType; }
        private set { _cellCountOnFieldByType = value; }
    }

    /// <summary>
    /// This holds the count of each cell type recorded when the level was set up.
    /// </summary>
    private Dictionary<Cell.CellType, int> _cellStartCountByType = new Dictionary<Cell.CellType, int>();
    public Dictionary<Cell.CellType, int> cellStartCountByType
    {
        get { return _cellStartCountByType; }
        private set { _cellStartCountByType = value; }
    }

    public void SetDefaultparams(int fieldWidth, int fieldHeight)
    {
        Field = new Field(fieldWidth, fieldHeight);
    }

    /// <summary>
    /// The level's own size wins only when both dimensions are positive. For example, a level of 0
    /// by 5 keeps the width and height passed in.
    /// </summary>
    public void SetDefaultparams(int fieldWidth, int fieldHeight, Level level)
    {
        if (level.width > 0 && level.height > 0)
        {
            fieldWidth = level.width;
            fieldHeight = level.height;
        }

        Field = new Field(fieldWidth, fieldHeight, level);
    }

    public void OnGameStart()
    {
        GlobalGameState = GlobalGameStates.Game;
    }

    public void OnGameEnd()
    {
        GlobalGameState = GlobalGameStates.GameEnd;
    }

    /// <summary>
    /// Gems are appended in enumeration order with no check for duplicates.
    /// </summary>
    public void AddActivatedSpecialGems(IEnumerable<Gem> activated)
    {
        foreach (Gem item in activated)
        {
            ActivatedSpecialGems.AddLast(item);
        }
    }

    /// <summary>
    /// This forwards to Level, so Level must be assigned first.
    /// </summary>
    public bool CanBuySteps(MatchThreeManager gameManager, bool afterGameOver)
    {
        return Level.CanBuySteps(gameManager, afterGameOver);
    }

    public bool CanBuyStepsByAds(MatchThreeManager gameManager, bool afterGameOver)
    {
        return Level.CanBuyStepsByAds(gameManager, afterGameOver);
    }

    public int GetMiniGameLevelId()
    {
        return Level.miniLevelId;
    }

    /// <summary>
    /// This collects the gems at the given points in input order. A null sequence gives an empty
    /// list. Null points and empty cells are skipped, and a point listed twice adds its gem twice.
    /// </summary>
    public LinkedList<Gem> GetGemsInPoints(IEnumerable<GamePoint> points)
    {
        LinkedList<Gem> gemsList = new LinkedList<Gem>();

        if (points == null)
            return gemsList;

        foreach (GamePoint item in points)
        {
            if (item == null)
                continue;

            Gem g;
            GemField.TryGetValue(item, out g);

            if (g == null)
                continue;

            gemsList.AddLast(g);
        }

        return gemsList;
    }
}
