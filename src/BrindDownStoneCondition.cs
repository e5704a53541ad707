/// <summary>
/// Sets up a stone bring-down goal. Preparation turns stone gems on. The goal is met once collected
/// dropped gems reach power. New stones stop once collected stones plus stones still on the field
/// would reach power.
/// </summary>
public sealed class BrindDownStoneCondition : LevelCondition
{
    public BrindDownStoneCondition(float power, bool isNecessary)
        : base(LevelCondition.ConditionType.BringDown, power, isNecessary, false, false)
    { }

    public override void PrepareGameManager(MatchThreeManager gm)
    {
        if (gm == null)
            return;
        gm.IsStoneGemsEnabled = true;
    }

    public override bool IsConditionComplete(MatchThreeManager gm)
    {
        if (base.IsConditionComplete(gm) == false)
            return false;
        return gm.CollectedDroppedGemsCount >= power;
    }

    public override bool IsCanBuySteps(MatchThreeManager gm, bool afterGameOver)
    {
        if (base.IsCanBuySteps(gm, afterGameOver) == false)
            return false;
        if (isNecessary == false)
            return true;

        int crystalStepLimit = CalculateStepLimit(gm.State.purshareStepEnableCoefficient);

        // After game over, a necessary goal allows buying steps only if the gems still missing fit
        // the step limit. For example, with power 10, collected 7 and limit 3, the missing count
        // is 3, and 3 <= 3 is allowed.
        return afterGameOver == false || (power - gm.CollectedDroppedGemsCount) <= crystalStepLimit;
    }

    public override bool CanAddStone(MatchThreeManager gm)
    {
        if (base.CanAddStone(gm) == false)
            return false;

        return gm.CollectedDroppedGemsCount + gm.DroppedStoneGemsOnField < power;
    }
}
