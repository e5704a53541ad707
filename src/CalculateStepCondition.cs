/// <summary>
/// Sets up step-limited play. Preparation enables steps and sets the count to power truncated to an
/// int, so 25.9 gives 25. The goal holds while the count stays zero or above.
/// </summary>
public sealed class CalculateStepCondition : LevelCondition
{
    public CalculateStepCondition(float power, bool isNecessary, bool isStarCondition)
        : base(LevelCondition.ConditionType.CalcStep, power, isNecessary, isStarCondition, false)
    { }

    public override void PrepareGameManager(MatchThreeManager gm)
    {
        if (gm == null)
            return;
        gm.IsStepsEnabled = true;
        gm.StepCount = (int)power;
    }

    public override bool IsConditionComplete(MatchThreeManager gm)
    {
        if (base.IsConditionComplete(gm) == false)
            return false;
        return gm.StepCount >= 0;
    }
}
