	/// <summary>
	/// Told which gem effect instance has ended.
	/// </summary>
	public interface IGemFxListener  {
		void OnFxIsEnded (AbstractGemFx gemFx);
	}
