/*
 * Met while the manager's remaining time is at least power, so ending with 30 left against power
 * 20 counts.
 */
using UnityEngine;

public sealed class ScoreTimeCondition : LevelCondition {

    public ScoreTimeCondition(float power, bool isNecessary, bool isStarCondition)
        : base(ConditionType.ScoreTime, power, isNecessary, isStarCondition, false) {}

    #region PUBLIC_VIRTUAL_METHODS

    public override bool IsConditionComplete(MatchThreeManager gm) {
        // The base check fails on a null manager, so gm is non-null below.
        if (!base.IsConditionComplete(gm)) {
            return false;
        }
        return gm.TimeToEnd >= power;
    }

    #endregion
}
