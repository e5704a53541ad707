    /// <summary>
    /// Setup-only condition, created as not necessary. Preparation makes the game manager explode
    /// special gems when the game ends.
    /// </summary>
    public sealed class EnableSpecGemExplosionOnEndCondition : LevelCondition
    {
        public EnableSpecGemExplosionOnEndCondition()
            : base(LevelCondition.ConditionType.DestroySpecGemsOnGameComplete, 0, false, false, false)
        { }

        public override void PrepareGameManager(MatchThreeManager gm)
        {
            if (gm == null)
                return;
            gm.IsEnabledSpecGemExplodeOnGameEnd = true;
        }
    }
