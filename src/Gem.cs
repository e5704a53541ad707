/*
 * Gem model for the match-three board: color, position, kind and the flags that drive its
 * destruction. DestroyGem marks a gem destroyed and returns a GemExplosion that lists its four
 * orthogonal neighbours as weak hits; GemExplosionDisabled clears the destroyed flag again. Static
 * helpers roll random colors in 1..colorCount and may attach a bonus time to a gem, drawn from
 * configured probabilities.
 */
using System;

public class Gem {

    public enum GemType : byte
    {
        Default,
        Bomb,
        Cross,
        Horisontal,
        Vertical,
        Destroyer,
        Stone,
        Bonus
    }

    public static int BASIC_POINTS { get; set; }

    /// <summary>
    /// A single generator shared by every gem and by the static helpers.
    /// </summary>
    private static System.Random RAND = new System.Random();
    protected bool _isSpecialGem;

    public int ID { get; set; }
    public int ColorIndex { get; set; }
    public GamePoint Point { get; set; }
    public bool WasProcessed { get; set; }
    public bool CanBeEaten { get; protected set; }
    public bool CanAddTime { get; protected set; }
    public int AddedTime { get; protected set; }
    public GemType gemType { get; protected set; }
    public bool IsDestroyed { get; protected set; }
    public bool isDestroyedByAnotherGem;
    public Gem.GemType gemDestroyerType;
    public bool IsDeactivated;

    public bool isSpecialGem
    {
        get
        {
            return _isSpecialGem;
        }
    }

    public GemExplosion lastExplosionInformation { get; protected set; }

    public bool IsGeneratedFromMoves = false;
    public bool isInSpecGemCreateCombo;
    public Gem.GemType specGemType;
    public GamePoint specGemPoint;
    public GamePoint StartPoint;
    public int startMoveDelay;
    public bool onSwap;
    public bool WeakExplosionEnabled = true;

    public Gem()
    {
        IsDestroyed = false;
        WasProcessed = false;
        CanBeEaten = true;
        gemType = GemType.Default;
    }

    public Gem(int id, int colorIndex, GamePoint point) : this()
    {
        ID = id;
        ColorIndex = colorIndex;
        Point = point;
    }

    /// <summary>
    /// Copies the ID, color and point; the Point reference is shared, so SetPoint on one gem's
    /// point moves both gems.
    /// </summary>
    public Gem(Gem other) : 
        this (other.ID, other.ColorIndex, other.Point)
    {
    }

    public virtual int GemIndex()
    {
        return ColorIndex;
    }

    public virtual GemExplosion DestroyGem(MatchThreeManager gm)
    {
        IsDestroyed = true;
        GemExplosion result = new GemExplosion(Gem.BASIC_POINTS);
        result.WeakExplosionEnabled = WeakExplosionEnabled;
        result.NeedGemDestroy = true;
        // Neighbours are listed without a bounds check; for a gem at (2,3) the list is (2,4),
        // (2,2), (3,3), (1,3).
        result.WeakExplosion.AddLast(new GamePoint(Point.x, Point.y + 1));
        result.WeakExplosion.AddLast(new GamePoint(Point.x, Point.y - 1));
        result.WeakExplosion.AddLast(new GamePoint(Point.x + 1, Point.y));
        result.WeakExplosion.AddLast(new GamePoint(Point.x - 1, Point.y));
        // The same object is returned and stored, so later edits to the returned lists also show
        // here.
        lastExplosionInformation = result;
        return result;
    }

    public virtual void GemExplosionDisabled()
    {
        IsDestroyed = false;
    }

    public virtual bool CheckSpecialActivity() { return false; }

    public static Gem CreateRandomGem(int colorCount)
    {
        // Next's upper bound is exclusive, so colorCount 5 gives colors 1 to 5, which is the range
        // IsRightColor accepts.
        return new Gem { ColorIndex = RAND.Next(1, colorCount + 1) };
    }

    public static Gem AddTimeParametersOnGem(Gem gem)
    {
        if (gem == null)
        {
            return gem;
        }

        // Rolls below prob*100 go on: with 0.2, rolls 0–19 pass, which is 20 of 100.
        if (RAND.Next(100) >= Configuration.ADD_TIME_GEM_PROB * 100)
        {
            return gem;
        }

        // Picks one time bonus by cumulative percent: probabilities 0.5 and 0.3 give thresholds 50
        // and 80, so a roll of 65 takes the second and a roll of 85 takes none.
        TimeValue[] values = Configuration.TIME_VALUES;

        int value = RAND.Next(100);
        int curValue = 0;
        for (int i = 0; i < values.Length; i++)
        {
            // Each probability is truncated to a whole percent before it is summed.
            curValue +=(int)(values[i].Probability * 100);
            if (value < curValue)
            {
                gem.CanAddTime = true;
                gem.AddedTime = values[i].AddTime;
                break;
            }
        }
        return gem;
    }

    public static int GenerateRandomColor(int colorCount)
    {
        return RAND.Next(1, colorCount + 1);
    }

    public static bool IsRightColor(int colorIndex, int colorCount)
    {
        return colorIndex >= 1 && colorIndex <= colorCount;
    }
}
