/// <summary>
/// Base for goals that count the gems of one color id, read from the state's tally per color, where
/// a color with no entry counts as zero. The goal is met when that tally reaches power. Steps can
/// be bought before game over. After game over, the gems still missing must not exceed the rounded
/// power times the purchase coefficient: power 40 and coefficient 0.25 give 10, so 31 collected
/// qualifies.
/// </summary>
public abstract class ScoreGemsCondition : LevelCondition {

    public ScoreGemsCondition(ConditionType type, bool isNecessary, int colorId)
        : base(type, 0, isNecessary, false, false) {
        this.colorId = colorId;
    }
    
    #region GETTERS_SETTERS

    protected int colorId { get; private set; }

    #endregion

    #region VIRTUAL_METHODS

    public override bool IsConditionComplete(MatchThreeManager gm) {
        if (!base.IsConditionComplete(gm)) {
            return false;
        }
        if (gm.State == null) {
            return false;
        }
        int matchedGems = 0;
        gm.State.collectedGemsCountByColor.TryGetValue(colorId,
                                                       out matchedGems);
        return matchedGems >= power;
    }

    public override bool IsCanBuySteps(MatchThreeManager gm, bool afterGameOver) {
        if (!base.IsCanBuySteps(gm, afterGameOver)) {
            return false;
        }
        if (gm.State == null) {
            return false;
        }
        int limitSteps = CalculateStepLimit(gm.State.purshareStepEnableCoefficient);
        int collectedGems = 0;
        gm.State.collectedGemsCountByColor.TryGetValue(colorId,
                                                       out collectedGems);
        return !afterGameOver || power - collectedGems <= limitSteps;
    }

    #endregion
}
