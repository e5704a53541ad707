/*
 * Result of destroying a gem: the points scored, whether the gem must be removed, and ordered
 * lists of points to hit weakly and strongly.
 */
using System.Collections.Generic;

public class GemExplosion
{

    public bool WeakExplosionEnabled = true;
    /// <summary>
    /// The lists are created with the explosion and exposed by reference, so callers fill them with
    /// AddLast.
    /// </summary>
    private LinkedList<GamePoint> _weakExplosion = new LinkedList<GamePoint>();
    public LinkedList<GamePoint> WeakExplosion
    {
        get
        {
            return _weakExplosion;
        }
    }
    private LinkedList<GamePoint> _strongExplosion = new LinkedList<GamePoint>();
    public LinkedList<GamePoint> StrongExplosion
    {
        get
        {
            return _strongExplosion;
        }
    }

    public bool NeedGemDestroy { get; set; }
    public int Points { get; set; }

    public GemExplosion(int point)
    {
        Points = point;
    }
}
