/*
 * Common mini-game contract: its type, state sender, started and ended flags, and end hook.
 */
using System;

	public interface IMiniGame 
	{
		MiniGameType type { get; }
		GameStateSender gameStateSender { get; }
		bool miniGameIsStarted { get; }
		bool miniGameIsEnded { get; }
		void OnGameEnd();

	}
	/// <summary>
	/// Values start at 1, so the default 0 matches no named type.
	/// </summary>
	public enum MiniGameType : byte
	{
		Match3 = 1,
		Memory = 2,
	}
