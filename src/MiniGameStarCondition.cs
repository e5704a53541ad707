/// <summary>
/// A mini-game condition that is met when the level's collected stars reach power, so 3 stars
/// against power 3 counts. GetMiniGameCount reports that star count as progress. A null manager,
/// state or level means the condition is not met and the count is zero.
/// </summary>
public sealed class MiniGameStarCondition : LevelCondition {

    public MiniGameStarCondition(float power)
        : base(ConditionType.MiniGameStarCondition, power, false, false, true) {}

    #region PUBLIC_VIRTUAL_METHODS

    public override bool IsConditionComplete(MatchThreeManager gm) {
        if (!base.IsConditionComplete(gm)) {
            return false;
        }
        if (gm.State == null || gm.State.Level == null) {
            return false;
        }
        return gm.State.Level.starsCollected >= power;
    }

    public override float GetMiniGameCount(MatchThreeManager gm) {
        if (gm == null || gm.State == null || gm.State.Level == null) {
            return 0;
        }
        return gm.State.Level.starsCollected;
    }

    #endregion
}
