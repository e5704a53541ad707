	/// <summary>
	/// Receives the input block and unblock broadcasts of EventManager.
	/// </summary>
	public interface IEventManagerListener
	{
		void BlockActivity();
		void UnblockActivity();
	}
