/// <summary>
/// Goal of clearing every jelly cell from the field.
/// </summary>
public sealed class DestroyJellyCondition : DestroyCellCondition
{
    public DestroyJellyCondition(bool isNecessary)
        : base(LevelCondition.ConditionType.DestroyJelly, isNecessary, Cell.CellType.Jelly)
    { }
}
