public class Wall : Cell {

    public Wall(GamePoint point) : base(CellType.Wall, point, 0) {}

    public override CellExplosion WeakExplosionAtPoint(GamePoint point, int uniteGroup)
    {
        return new CellExplosion();
    }

    public override CellExplosion StrongExplosionAtPoint(GamePoint point, int uniteGroup)
    {
        return new CellExplosion();
    }
}
