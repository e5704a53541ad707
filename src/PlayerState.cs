using System;
using System.Collections.Generic;
using UnityEngine;
using DalroNix;

	/// <summary>
	/// Read-only player snapshot; changes to keys and stars are signalled through the two events.
	/// </summary>
	public interface IPlayerState
	{
		event Action<int> OnKeysValueChanged;
		/// <summary>
		/// Stars are counted as a long, unlike keys, so handlers take Action&lt;long&gt;.
		/// </summary>
		event Action<long> OnStarsCountChanged;
		string Name { get; }
		int Keys { get; }
		long Money { get; }
		int Lives { get; }
		int MaxLives { get; }
		/// <summary>
		/// Reserved lives are reported separately from Lives and MaxLives.
		/// </summary>
		int ReservedLives { get; }
		bool CanRateGame { get; }
		long StarsCount { get; }
		DateTime NewRoulleteCreateTime { get; }
		bool CanGiveLivesGift { get; }
		DateTime NextLivesGiftTime { get; }
		bool CanFreeRespinRoullete { get;}
		bool CanRespinRoulleteForMoney { get;}
		bool RoulleteAdsShowed { get; }
		bool CanForceShowRoullete { get; }
		RoulleteItem[] RoulleteItems { get; }
		string ConfigVersion { get; }
		bool MaxLivesIsUpdated { get; }
		float TimeToLiveAdding { get; }
		float TimeToLiveAddingAmount { get; }
		float TimeToFullLiveRestore { get; }
		List<Level> LevelInformation { get; }
		List<Island> IslandInformation { get; }
		List<SpellDescription> SpellsDescription { get; }
		float MapBlockPosition { get;}
		SocialNetworkType NetworkLoginedType { get; }
		string NetworkLoginId { get; }
		bool SocialNetworkLoginedPreviously { get; }
		int StartFriendCount { get; }
		bool WaitFriendsCount { get; }
		bool SoundOn { get; }
		Island LastOpenedIsland { get; }
	}

	/// <summary>
	/// Receives player progress changes; OnLevelCompleted also passes how many tries the level
	/// took.
	/// </summary>
	public interface IPlayerStateListener
	{
		void OnIslandOpened(Island island, bool justOpened);
		void OnLevelOpened();
		void OnLevelCompleted(int levelID, int completeTryCount);
		void OnUpdateLiveTime();
		void OnLivesUpdated();
		void OnMoneyUpdated();
		void OnUpdateRoulleteTimerEvent(DateTime newRoulleteCreateTime);
		void OnRoulleteOpenEvent();
		void OnSpellUpdatedEvent(int spellId);
	}
