/// <summary>
/// Configuration only: preparation copies power into the state's purchase coefficient. Other
/// conditions pass that coefficient to CalculateStepLimit when deciding whether steps can be bought
/// after game over.
/// </summary>
public sealed class BuyStepEnablingCoefficientCondition : LevelCondition
{
    public BuyStepEnablingCoefficientCondition(float power)
        : base(LevelCondition.ConditionType.BuyStepEnablingCoeff, power, false, false, false)
    { }

    public override void PrepareGameManager(MatchThreeManager gm)
    {
        if (gm == null || gm.State == null)
            return;
        gm.State.purshareStepEnableCoefficient = power;
    }
}
