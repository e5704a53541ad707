/// <summary>
/// Sets up time-limited play. Preparation enables the timer and sets the time left to power. The
/// goal holds while that time is zero or above, so dropping below zero fails it.
/// </summary>
public sealed class CalculateTimeCondition : LevelCondition
{
    public CalculateTimeCondition(float power, bool isNecessary, bool isStarCondition)
        : base(LevelCondition.ConditionType.CalcTime, power, isNecessary, isStarCondition, false)
    { }

    public override void PrepareGameManager(MatchThreeManager gm)
    {
        if (gm == null)
            return;
        gm.IsTimeEnabled = true;
        gm.TimeToEnd = power;
    }

    public override bool IsConditionComplete(MatchThreeManager gm)
    {
        if (base.IsConditionComplete(gm) == false)
            return false;
        return gm.TimeToEnd >= 0;
    }
}
