	/// <summary>
	/// Server registration status, player id, and whether the player is waiting for an update.
	/// </summary>
	public interface IServerState {
		bool isRegisteredOnServer { get; }
		long playerId { get; }
		bool playerWaitUpdating { get; }
	}
