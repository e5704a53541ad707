using System;


	public interface ISaveState {
		DateTime lastSaveTime { get;}
	}

	/// <summary>
	/// Notified when saved state is loaded and when parameters need rechecking after a pause.
	/// </summary>
	public interface ISaveManagerListener 
	{
		void OnSaveManagerIsLoaded(SaveState state);
		void OnCheckParamsAfterPause();
	}
