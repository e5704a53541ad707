/*
 * Jumper cell that picks a gem position to attack unless it is shocked or destroyed; a weak hit
 * anywhere shocks it, and a strong hit on its own point destroys it.
 */
using System;

public class Jumper : Cell {
    public int ShockTime { get; private set; }
    public int ColorIndex { get; set; }

    public Jumper(GamePoint point, int livesCount)
        : base(CellType.Jumper, point, livesCount)
    {
    }

    /// <summary>
    /// The color falls in 1..colorCount and comes from the shared gem generator.
    /// </summary>
    public void GenerateColor(int colorCount)
    {
        ColorIndex = Gem.GenerateRandomColor(colorCount);
    }

    public GamePoint ChooseVictimCell()
    {
        if (IsDestroyed)
        {
            return null;
        }

        // Each call while shocked uses up one turn: with ShockTime 1, this call drops it to 0,
        // clears the shock and returns null, and the next call may pick a target.
        if (IsShocked)
        {
            ShockTime--;
            IsShocked = ShockTime > 0;
            return null;
        }

        // Takes the first gem in state order that is not on this cell and whose point holds no
        // Jumper or Cage.
        foreach (var gem in Manager.instance.GameManager.State.Gems)
        {
            if (!gem.Point.Equals(point) && !Manager.instance.GameManager.State.Field.ContainInPoint(gem.Point, CellType.Jumper, CellType.Cage))
            {
                return gem.Point;
            }
        }

        return null;
    }

    public override CellExplosion WeakExplosionAtPoint(GamePoint point, int uniteGroup)
    {
        var result = new CellExplosion();
        if (uniteGroup == _lastUniteGroup)
        {
            return result;
        }

        // A repeated shock does not reset the remaining time.
        if (!IsShocked)
        {
            IsShocked = true;
            ShockTime = livesCount;
        }

        _lastUniteGroup = uniteGroup;
        result.NeedCheck = true;
        return result;
    }

    public override CellExplosion StrongExplosionAtPoint(GamePoint point, int uniteGroup)
    {
        var result = new CellExplosion();
        // Skips only when it was already destroyed by this same group; a hit on its point from any
        // other group destroys it.
        if (IsDestroyed && uniteGroup == _lastUniteGroup)
        {
            return result;
        }

        if (point.Equals(this.point))
        {
            IsDestroyed = true;
            result.NeedCheck = true;
            _lastUniteGroup = uniteGroup;
        }

        return result;
    }
}
