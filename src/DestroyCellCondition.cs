/// <summary>
/// Base for goals that clear every cell of one type, with both overrides sealed. Completion reads
/// the live per-type count on the field. Buying steps after game over is allowed only while the
/// cells left fit the step limit.
/// </summary>
public abstract class DestroyCellCondition : LevelCondition
{
    protected DestroyCellCondition(LevelCondition.ConditionType type, bool isNecessary, Cell.CellType cellType)
        : base(type, 0, isNecessary, false, false)
    {
        this.cellType = cellType;
    }

    public Cell.CellType cellType { get; private set; }

    public sealed override bool IsConditionComplete(MatchThreeManager gm)
    {
        if (base.IsConditionComplete(gm) == false)
            return false;

        if (gm.State == null)
            return false;
        
        int count = 0;
        // TryGetValue leaves count at 0 for a type missing from the dictionary, so that type
        // counts as already cleared.
        gm.State.cellCountOnFieldByType.TryGetValue(cellType, out count);

        return count <= 0;
    }

    public sealed override bool IsCanBuySteps(MatchThreeManager gm, bool afterGameOver)
    {
        if (base.IsCanBuySteps(gm, afterGameOver) == false)
            return false;

        if (gm.State == null)
            return false;

        int startCount = 0;
        gm.State.cellStartCountByType.TryGetValue(cellType, out startCount);
        // On every call, power is replaced with the type's start count before CalculateStepLimit
        // runs.
        power = startCount;

        int aCrystalCount = CalculateStepLimit(gm.State.purshareStepEnableCoefficient);

        int count = 0;
        gm.State.cellCountOnFieldByType.TryGetValue(cellType, out count);

        int startCellCount = 0;
        gm.State.cellStartCountByType.TryGetValue(cellType, out startCellCount);

        // Before game over, buying is always allowed. For example, with 4 cells left and a limit
        // of 5, buying is also allowed after game over.
        return afterGameOver == false || count <= aCrystalCount;
    }
}
