/*
 * Cage cell that ignores weak explosions and is removed by a single strong explosion at its own
 * point, leaving the gem in place.
 */
using System;

public class Cage : Cell {
    public Cage(GamePoint point) : base(CellType.Cage, point, 1) { }

    public override CellExplosion WeakExplosionAtPoint(GamePoint point, int uniteGroup)
    {
        return new CellExplosion();
    }

    public override CellExplosion StrongExplosionAtPoint(GamePoint point, int uniteGroup)
    {
        var result = new CellExplosion();
        if (this.point.Equals(point))
        {
            result.NeedCheck = true;
            // Asks that the gem at this point stay on the field while the cage is destroyed.
            result.GemStayInField = true;
            result.StopExplodeCell = true;
            this.IsDestroyed = true;
        }
        return result;
    }
}
