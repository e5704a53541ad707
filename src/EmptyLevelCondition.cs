/// <summary>
/// Placeholder condition of type Empty with zero power that keeps every base behavior.
/// </summary>
public sealed class EmptyLevelCondition : LevelCondition
{
    public EmptyLevelCondition()
        : base(LevelCondition.ConditionType.Empty, 0, false, false, false)
    { }
}
