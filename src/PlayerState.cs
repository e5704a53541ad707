using System;
using System.Collections.Generic;
using UnityEngine;
using DalroNix;
using System.Xml.Serialization;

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

/// <summary>
/// Saved player profile (inside SaveState, as XML). A new profile has Lives and Money at -1, which
/// PlayerManager reads as "fill from configuration". The computed values are not saved.
/// </summary>
public class PlayerState : IPlayerState
{
    public event Action<int> OnKeysValueChanged;
    public event Action<long> OnStarsCountChanged;

    private int _keys;
    private long _starsCount;
    private List<Level> _levelInformation = new List<Level>();
    private List<Island> _islandInformation = new List<Island>();
    private List<SpellDescription> _spellsDescription = new List<SpellDescription>();

    public PlayerState()
    {
        Lives = -1;
        Money = -1;
        TimeToLiveAdding = -1;
        SoundOn = true;
    }

    /// <summary>
    /// Set only on the profile created at first launch; never saved, so a loaded profile is not
    /// a first launch.
    /// </summary>
    [XmlIgnore]
    public bool IsFirstLaunch { get; set; }

    public string Name { get; set; }

    public int Keys
    {
        get { return _keys; }
        set
        {
            if (_keys == value)
                return;
            _keys = value;
            if (OnKeysValueChanged != null)
                OnKeysValueChanged(_keys);
        }
    }

    public long Money { get; set; }
    public int Lives { get; set; }
    public int MaxLives { get; set; }
    public int ReservedLives { get; set; }
    public bool CanRateGame { get; set; }

    public long StarsCount
    {
        get { return _starsCount; }
        set
        {
            if (_starsCount == value)
                return;
            _starsCount = value;
            if (OnStarsCountChanged != null)
                OnStarsCountChanged(_starsCount);
        }
    }

    public DateTime NewRoulleteCreateTime { get; set; }
    public DateTime NextLivesGiftTime { get; set; }
    public bool CanFreeRespinRoullete { get; set; }
    public bool CanRespinRoulleteForMoney { get; set; }
    public bool RoulleteAdsShowed { get; set; }
    public bool CanForceShowRoullete { get; set; }
    public RoulleteItem[] RoulleteItems { get; set; }
    public string ConfigVersion { get; set; }

    /// <summary>
    /// The extension is bought once: it raised the cap above the configured maximum.
    /// </summary>
    public bool MaxLivesIsUpdated
    {
        get { return MaxLives > Configuration.MAX_LIVES; }
    }

    /// <summary>
    /// Seconds until the next life; -1 when no life is pending.
    /// </summary>
    public float TimeToLiveAdding { get; set; }

    public List<Level> LevelInformation
    {
        get { return _levelInformation; }
        set { _levelInformation = value ?? new List<Level>(); }
    }

    public List<Island> IslandInformation
    {
        get { return _islandInformation; }
        set { _islandInformation = value ?? new List<Island>(); }
    }

    public List<SpellDescription> SpellsDescription
    {
        get { return _spellsDescription; }
        set { _spellsDescription = value ?? new List<SpellDescription>(); }
    }

    public SocialNetworkType NetworkLoginedType { get; set; }
    public string NetworkLoginId { get; set; }
    public bool SocialNetworkLoginedPreviously { get; set; }
    public int StartFriendCount { get; set; }
    public bool WaitFriendsCount { get; set; }
    public bool SoundOn { get; set; }

    /// <summary>
    /// The gift is offered again once its timeout (set when it is taken) has passed.
    /// </summary>
    public bool CanGiveLivesGift
    {
        get { return NextLivesGiftTime <= DateTime.UtcNow; }
    }

    /// <summary>
    /// Part of the restore period already passed, 0..1; 1 when no life is pending.
    /// </summary>
    public float TimeToLiveAddingAmount
    {
        get
        {
            if (TimeToLiveAdding == -1 || Configuration.LIVE_RESTORE_TIME <= 0)
                return 1;
            return Math.Min(1f, Math.Max(0f, 1f - TimeToLiveAdding / Configuration.LIVE_RESTORE_TIME));
        }
    }

    /// <summary>
    /// Seconds until lives are full: the running timer plus a whole period for every other missing
    /// life.
    /// </summary>
    public float TimeToFullLiveRestore
    {
        get
        {
            if (Lives >= MaxLives)
                return 0;
            float current = TimeToLiveAdding == -1 ? Configuration.LIVE_RESTORE_TIME : TimeToLiveAdding;
            return current + (MaxLives - Lives - 1) * Configuration.LIVE_RESTORE_TIME;
        }
    }

    /// <summary>
    /// The open island with the highest id, or null before any island is open.
    /// </summary>
    public Island LastOpenedIsland
    {
        get
        {
            Island last = null;
            foreach (Island island in _islandInformation)
            {
                if (island != null && island.isOpen && (last == null || island.id > last.id))
                    last = island;
            }
            return last;
        }
    }

    /// <summary>
    /// The map is blocked at the block position of the last opened island, or at the configured
    /// default while no island is open.
    /// </summary>
    public float MapBlockPosition
    {
        get
        {
            Island last = LastOpenedIsland;
            return last == null ? Configuration.DEFAULT_MAP_BLOCK_POSITION : last.blockedPosition;
        }
    }
}
