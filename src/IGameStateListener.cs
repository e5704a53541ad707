	/// <summary>
	/// Callbacks for anyone watching game state: updates to time, steps, score, collected things
	/// and level conditions, plus win, lose, spell selection, level load and timer events. OnLose's
	/// two flags say whether more steps can be bought directly or through ads.
	/// </summary>
	public interface IGameStateListener
	{
		void OnUpdateTime(float time);
		void OnUpdateSteps(int steps);
		void OnUpdateScore(int score);
		void OnPointsCollected(int collectedScore);
		void OnUpdateThingCount(int collected, int needed);
		void OnUpdateCondition(float needed, float count, LevelCondition.ConditionType type);
		void OnWin();
		void OnLose(bool canBuySteps, bool canBuyStepsByAds);
		void OnCanBuySteps(bool canBuy);
		void OnSpellSelected(int spellID);
		void OnSpellUnselected();
		void OnLevelLoaded();
		void OnUniteGems(int unitedCount);
		void OnLittleTimeLeft();
		void OnBigTimeLeft();
		void OnTimerStop();
		void OnSpecialGemExplode();
		void OnNeedShowMiniGameConditions();
		void OnPLayerCompleteLevel ();
	}
