/*
 * Turns the mini-game on for the manager, with power giving its type, unless the level's mini-game
 * is already marked completed.
 */
using UnityEngine;

internal class MiniGameEnableCondition : LevelCondition {

    public MiniGameEnableCondition(float power)
        : base(ConditionType.MiniGameEnableCondition, power, false, false, false) {}

    #region VIRTUAL_METHODS

    public override void PrepareGameManager(MatchThreeManager gm) {
        if (gm == null) {
            return;
        }
        if (gm.State.Level.miniIsCompleted) {
            return;
        }
        gm.IsMiniGameEnabled = true;
        // Power is truncated to int, then to byte, before the enum cast, so 2.7 selects type 2.
        gm.MiniGameType = (MiniGameType) (byte) (int) power;
    }

    #endregion
}
