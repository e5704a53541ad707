/*
 * Passes power, truncated to int, to a mini-game manager as its bonus pack.
 */
using UnityEngine;

internal class MiniGameSetBonusPackCondition : LevelCondition {

    public MiniGameSetBonusPackCondition(float power)
        : base(ConditionType.MiniGameSetBonusPackCondition, power, false, false, false) {}

    #region VIRTUAL_METHODS

    public override void PrepareGameManager(MatchThreeManager gm) {
        // For null or any other manager type the cast yields null, and nothing is set.
        MatchThreeMiniGameManager mgm = gm as MatchThreeMiniGameManager;
        if (mgm == null) {
            return;
        }
        mgm.SetMinigameBonusPack((int)power);
    }

    #endregion
}
