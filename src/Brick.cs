/*
 * Brick cell that loses one life per hit from weak or strong explosions landing on its own point,
 * and is destroyed when its lives reach zero.
 */
using System;

public class Brick : Cell {
    public Brick(GamePoint point, int livesCount)
        : base(CellType.Brick, point, livesCount)
    {
    }

    /// <summary>
    /// The index grows with remaining lives: Brick is type 1, so its base is 100, and a three-life
    /// brick reports 103.
    /// </summary>
    public override int cellIndex { get { return base.cellIndex + livesCount; } }

    public override CellExplosion WeakExplosionAtPoint(GamePoint point, int uniteGemGroup)
    {
        var result = new CellExplosion();
        // A brick takes at most one hit per unite group; a repeat of the same group returns an
        // all-false result.
        if (uniteGemGroup == this._lastUniteGroup)
        {
            return result;
        }

        if (this.point.Equals(point))
        {
            this._lastUniteGroup = uniteGemGroup;
            this.livesCount--;
            this.livesCount = this.livesCount < 0 ? 0 : this.livesCount;
            if (this.livesCount == 0)
            {
                this.IsDestroyed = true;
            }

            result.NeedCheck = true;
        }

        return result;
    }

    public override CellExplosion StrongExplosionAtPoint(GamePoint point, int uniteGemGroup)
    {
        var result = new CellExplosion();
        // Strong explosions stop at a brick whether or not it is hit.
        result.StopExplodeCell = true;

        if (_lastUniteGroup == uniteGemGroup)
        {
            return result;
        }

        if (this.point.Equals(point))
        {
            this._lastUniteGroup = uniteGemGroup;
            this.livesCount--;
            if (this.livesCount <= 0)
            {
                this.IsDestroyed = true;
            }
            result.NeedCheck = true;
        }
        return result;
    }

}
