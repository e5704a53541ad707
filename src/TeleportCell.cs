/// <summary>
/// Teleport cell holding its destination point; explosions leave it untouched, and
/// Cell.GenerateByAnotherCell copies the destination into a new GamePoint.
/// </summary>
public class TeleportCell : Cell
{
    public GamePoint TeleportPoint { get; set; }

    public TeleportCell(GamePoint point) : base(CellType.TeleportCell, point, 0){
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
