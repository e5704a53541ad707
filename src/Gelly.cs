/*
 * Jelly cell, typed Jelly whatever its lives, that only strong explosions at its own point wear
 * down, one life per unite group, until it is destroyed.
 */
using System;

public class Gelly : Cell {
    public Gelly(GamePoint point, int livesCount)
        : base(CellType.Jelly, point, livesCount)
    {
    }

    /// <summary>
    /// Jelly is type 3, so a two-life jelly reports 302.
    /// </summary>
    public override int cellIndex { get { return base.cellIndex + livesCount; } }

    public override CellExplosion WeakExplosionAtPoint(GamePoint point, int uniteGroup)
    {
        // Weak explosions never touch jelly.
        return new CellExplosion();
    }

    public override CellExplosion StrongExplosionAtPoint(GamePoint point, int uniteGroup)
    {
        var result = new CellExplosion();
        if (this._lastUniteGroup == uniteGroup)
        {
            return result;
        }

        if (this.point.Equals(point))
        {
            result.NeedCheck = true;
            this._lastUniteGroup = uniteGroup;
            this.livesCount--;
            if (this.livesCount <= 0)
            {
                this.IsDestroyed = true;
            }
        }

        return result;
    }
}
