	/// <summary>
	/// Receives select, unselect and enter events for a gem view controller.
	/// </summary>
	public interface IGameViewControllerListener
	{
		void OnGemSelected(GemViewController gvc);
		void OnGemUnselected (GemViewController gvc);
		void OnGemEnter (GemViewController gvc);
	}
