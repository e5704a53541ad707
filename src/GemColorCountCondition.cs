/// <summary>
/// Sets the number of gem colors; a fractional power is truncated.
/// </summary>
public sealed class GemColorCountCondition : LevelCondition
{
    public GemColorCountCondition(float power)
        : base(LevelCondition.ConditionType.GemColorCount, power, false, false, false)
    { }

    public override void PrepareGameManager(MatchThreeManager gm)
    {
        if (gm == null || gm.State == null)
            return;
        gm.State.gemsColorCount = (int)power;
    }
}
