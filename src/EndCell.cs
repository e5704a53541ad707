/// <summary>
/// End marker cell with no lives; weak and strong explosions leave it untouched and return
/// all-false results.
/// </summary>
internal class EndCell : Cell
{
    public EndCell(GamePoint point) : base(CellType.EndCell, point, 0)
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
