/// <summary>
/// Met when the manager's score reaches power. Steps can always be bought if the condition is not
/// necessary or the game is not over. Otherwise, the missing points must not exceed power times the
/// purchase coefficient, rounded half up: 1000 and 0.1 give 100, so a score of 920 qualifies.
/// </summary>
public sealed class ScorePointsCondition : LevelCondition {

    public ScorePointsCondition(float power, bool isNecessary, bool isStarCondition)
        : base(ConditionType.ScorePoints, power, isNecessary, isStarCondition, false) { }

    public override bool IsConditionComplete(MatchThreeManager gm) {
        if (!base.IsConditionComplete(gm)) {
            return false;
        }
        return gm.Score >= power;
    }

    public override bool IsCanBuySteps(MatchThreeManager gm, bool afterGameOver) {
        if (!base.IsCanBuySteps(gm, afterGameOver)) {
            return false;
        }
        if (!isNecessary) {
            return true;
        }
        int limitSteps = CalculateStepLimit(gm.State.purshareStepEnableCoefficient);
        return !afterGameOver || power - gm.Score <= limitSteps;
    }
}
