/// <summary>
/// Caps ordinary step purchases. Buying is refused once the state's purchase count reaches power,
/// or when there is no state. For example, power 3 allows counts 0 to 2.
/// </summary>
public sealed class BuyStepEnablingCountCondition : LevelCondition
{
    public BuyStepEnablingCountCondition(float power)
        : base(LevelCondition.ConditionType.BuyStepEnablingCount, power, false, false, false)
    { }

    public override bool IsCanBuySteps(MatchThreeManager gm, bool afterGameOver)
    {
        if (base.IsCanBuySteps(gm, afterGameOver) == false)
            return false;

        if (gm.State == null)
            return false;

        return gm.State.StepsBuyingCount < power;
    }
}
