/*
 * Lets a stone drop only when none is on the field or the step countdown has run out.
 */
using UnityEngine;

public sealed class StoneGemAddCondition : LevelCondition {

    public StoneGemAddCondition(float power)
        : base(ConditionType.StoneGemAdd, power, false, false, false) { }

    public override bool CanAddStone(MatchThreeManager gm) {
        if (!base.CanAddStone(gm)) {
            return false;
        }
        if (gm.DroppedStoneGemsOnField == 0 || gm.stepCountToNextStoneGem <= 0) {
            // Each allowed drop restarts the countdown at truncated power, so 5.9 gives 5 steps.
            gm.stepCountToNextStoneGem = (int)power;
            return true;
        }
        return false;
    }

}
