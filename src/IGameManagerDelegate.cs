using System.Collections.Generic;

	/// <summary>
	/// View side of the board: MatchThreeManager reports every board event here, and the view drives
	/// the manager's ticks.
	/// </summary>
	public interface IGameManagerDelegate
	{
		MatchThreeManager gameManager { get; set; }

		void Tick(MatchThreeManager gm);
		void StartMove();
		void OnMoveEnd();
		void ToDefaultState();
		void Destroy();

		void GemAdded(Gem gem);
		void GemMoved(Gem gem);
		void GemRemoved(Gem gem);
		void GemUnited(Gem gem);
		void GemActivated(Gem gem);
		void OnTeleportGem(Gem gem, Cell teleportCell);

		void DestroyCell(Cell cell);
		void UpdateCell(Cell cell);
		void SpecialCellAdded(Cell cell);

		void AvailableCombination(params GamePoint[] points);

		void NeedOneGemRequest();
		void NeedTwoGemsRequest();
		void OnSpellActivated(Spell.SpellKind kind, GamePoint point, LinkedList<Gem> activatedGems);
	}
