/// <summary>
/// Limits how often steps can be bought with ads. IsCanBuyStepsByAds refuses once the state's ad
/// purchase count reaches power, or when there is no state. For example, power 2 allows purchases
/// only while the count is 0 or 1.
/// </summary>
public class BuyStepByAdsEnablingCountCondition : LevelCondition
{
    public BuyStepByAdsEnablingCountCondition(float power)
        : base(ConditionType.BuyStepByAdsEnablingCount, power, false, false, false)
    { }

    public override bool IsCanBuyStepsByAds(MatchThreeManager gm, bool afterGameOver)
    {
        if (base.IsCanBuyStepsByAds(gm, afterGameOver) == false)
            return false;

        if (gm.State == null)
            return false;

        return gm.State.StepsBuyingCountByAds < power;
    }
}
