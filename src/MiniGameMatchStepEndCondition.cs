/// <summary>
/// A required, non-star condition that is met once the manager's step count reaches zero or below;
/// a null manager never meets it.
/// </summary>
public sealed class MiniGameMatchStepEndCondition : LevelCondition {

    public MiniGameMatchStepEndCondition()
        : base(ConditionType.MiniGameMatchStepEndCondition, 0, true, false, false) { }

    #region PUBLIC_VIRTUAL_METHODS

    public override bool IsConditionComplete(MatchThreeManager gm) {
        if (!base.IsConditionComplete(gm)) {
            return false;
        }
        return gm.StepCount <= 0;
    }

    #endregion
}
