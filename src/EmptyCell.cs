/// <summary>
/// Plain floor cell with no lives; both explosion kinds leave it untouched and return an all-false
/// result.
/// </summary>
public class EmptyCell : Cell {

    public EmptyCell(GamePoint point) 
        : base(CellType.Empty, point, 0) {}

    public override CellExplosion WeakExplosionAtPoint(GamePoint point, int uniteGroup)
    {
        return new CellExplosion();
    }

    public override CellExplosion StrongExplosionAtPoint(GamePoint point, int uniteGemGroup)
    {
        return new CellExplosion();
    }
}
