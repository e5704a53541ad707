/// <summary>
/// Hole cell with no lives; explosions of both kinds pass it by with an all-false result.
/// </summary>
public class Hole : Cell {
    public Hole(GamePoint point)
        : base(CellType.Hole, point, 0) { }

    public override CellExplosion WeakExplosionAtPoint(GamePoint point, int uniteGroup)
    {
        return new CellExplosion();
    }

    public override CellExplosion StrongExplosionAtPoint(GamePoint point, int uniteGemGroup)
    {
        return new CellExplosion();
    }
}
