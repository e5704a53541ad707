/// <summary>
/// Lava cell that any weak or strong explosion destroys, with strong ones also stopping the blast
/// there. CaptureCell checks the in-bounds orthogonal neighbours whose cells are all Empty, Jelly
/// or EndCell and that hold a gem that can be eaten, then returns one of them at random, or null
/// when there are none. The static DEACTIVATED_ON_THIS_TICK flag is shared by all lava cells: any
/// explosion or successful capture sets it, and only Activate clears it.
/// </summary>
public class LavaCell : Cell {
    public static bool DEACTIVATED_ON_THIS_TICK { get; private set; }

    public LavaCell(GamePoint point) : base(CellType.Lava, point, 0) { }

    public override CellExplosion WeakExplosionAtPoint(GamePoint point, int uniteGroup)
    {
        IsDestroyed = true;
        DEACTIVATED_ON_THIS_TICK = true;
        return new CellExplosion { NeedCheck = true };
    }

    public override CellExplosion StrongExplosionAtPoint(GamePoint point, int uniteGroup)
    {
        IsDestroyed = true;
        DEACTIVATED_ON_THIS_TICK = true;
        return new CellExplosion { NeedCheck = true, StopExplodeCell = true };
    }

    public GamePoint CaptureCell()
    {
        int count = 0;
        GamePoint[] avalibleCells = new GamePoint[4];
        var gameState = Manager.instance.GameManager.State;
        Gem gem = null;
        if (point.x - 1 >= 0 && gameState.Field.ContainInPointOnly(new GamePoint(point.x - 1, point.y), CellType.Empty, CellType.Jelly, CellType.EndCell) )
        {
            var curPoint = new GamePoint(point.x - 1, point.y);
            if (gameState.GemField.TryGetValue(curPoint, out gem) && gem.CanBeEaten)
            {
                avalibleCells[count] = curPoint;
                count++;
            }
        }

        if (point.x + 1 < gameState.Field.Width && gameState.Field.ContainInPointOnly(new GamePoint(point.x + 1, point.y), CellType.Empty, CellType.Jelly, CellType.EndCell))
        {
            var curPoint = new GamePoint(point.x + 1, point.y);
            if (gameState.GemField.TryGetValue(curPoint, out gem) && gem.CanBeEaten)
            {
                avalibleCells[count] = curPoint;
                count++;
            }
        }

        if (point.y - 1 >= 0 && gameState.Field.ContainInPointOnly(new GamePoint(point.x, point.y - 1), CellType.Empty, CellType.Jelly, CellType.EndCell))
        {
            var curPoint = new GamePoint(point.x, point.y - 1);
            if (gameState.GemField.TryGetValue(curPoint, out gem) && gem.CanBeEaten)
            {
                avalibleCells[count] = curPoint;
                count++;
            }
        }

        if (point.y + 1 < gameState.Field.Height && gameState.Field.ContainInPointOnly(new GamePoint(point.x, point.y + 1), CellType.Empty, CellType.Jelly, CellType.EndCell))
        {
            var curPoint = new GamePoint(point.x, point.y + 1);
            if (gameState.GemField.TryGetValue(curPoint, out gem) && gem.CanBeEaten)
            {
                avalibleCells[count] = curPoint;
                count++;
            }
        }

        if (count != 0)
        {
            DEACTIVATED_ON_THIS_TICK = true;
            return avalibleCells[RAND.Next(count)];
        }
        return null;
    }

    public static void Activate()
    {
        DEACTIVATED_ON_THIS_TICK = false;
    }
}
