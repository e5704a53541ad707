    /// <summary>
    /// Setup-only condition, created as not necessary. Preparation switches time gems on in the
    /// game manager.
    /// </summary>
    public sealed class EnableTimeGemsCondition : LevelCondition
    {
        public EnableTimeGemsCondition()
            : base(LevelCondition.ConditionType.EnableTimeGems, 0, false, false, false)
        { }

        public override void PrepareGameManager(MatchThreeManager gm)
        {
            if (gm == null)
                return;

            gm.IsTimeGemsEnabled = true;
        }
    }
