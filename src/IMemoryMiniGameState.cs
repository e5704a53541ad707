/*
 * Read-only memory mini-game state: global state, tick phase, money, the card at a grid point, and
 * level setup.
 */
using SimpleJSON;

	public interface IMemoryMiniGameState
	{
		MemoryMiniGameState.GlobalState globalState { get; }
		MemoryMiniGameState.TickPhase tick { get; }
		int money {get;}

		MemoryGameCard GetCardInPosition(GamePoint point);
		void InitialiseState (MemoryLevel level);
	}
