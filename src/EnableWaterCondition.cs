    /// <summary>
    /// Setup-only condition, created as not necessary. Preparation switches water on in the game
    /// manager.
    /// </summary>
    public sealed class EnableWaterCondition : LevelCondition
    {
        public EnableWaterCondition()
            : base(LevelCondition.ConditionType.EnableWater, 0, false, false, false)
        { }

        public override void PrepareGameManager(MatchThreeManager gm)
        {
            if (gm == null)
                return;
            gm.WaterIsEnabled = true;
        }
    }
