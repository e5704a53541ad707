/// <summary>
/// A mini-game condition that is met when the manager's count of collected dropped gems reaches
/// power, so 12 against power 10 counts. GetMiniGameCount reports that count as progress, or zero
/// for a null manager.
/// </summary>
public sealed class MiniGameStoneCondition : LevelCondition {

    public MiniGameStoneCondition(float power)
        : base(ConditionType.MiniGameStoneCondition, power, false, false, true) {}

    #region VIRTUAL_METHODS

    public override bool IsConditionComplete(MatchThreeManager gm) {
        if (!base.IsConditionComplete(gm)) {
            return false;
        }
        return gm.CollectedDroppedGemsCount >= power;
    }

    public override float GetMiniGameCount(MatchThreeManager gm) {
        if (gm == null) {
            return 0;
        }
        return gm.CollectedDroppedGemsCount;
    }
    #endregion
}
