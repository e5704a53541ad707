/// <summary>
/// Start marker cell with no lives; weak and strong explosions leave it untouched and return
/// all-false results.
/// </summary>
public class StartCell : Cell
{
    public StartCell(GamePoint point) : base(CellType.StartCell, point, 0)
    {
    }

    public override CellExplosion WeakExplosionAtPoint(GamePoint point, int uniteGroup)
    {
        return new CellExplosion();
    }

    public override CellExplosion StrongExplosionAtPoint(GamePoint point, int uniteGroup)
    {
        return new CellExplosion();
    }
}
