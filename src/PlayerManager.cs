/*
 * Keeps the player's saved progress as a single lazily created instance and applies the game's
 * rules for lives, money, spells, the roulette, levels, islands and paywalls. When the save system
 * reports a load, it takes the loaded PlayerState, fills first-run defaults and copies the saved
 * per-island and per-level flags onto the Island and Level objects that Configuration hands out.
 * It then puts those same objects back into the state lists, so later changes through either path
 * touch one shared object. A per-frame Update runs the life-restore countdown, the roulette
 * refresh timer, deferred social-login checks and a pending friend-count capture. Most public
 * operations change m_State, call SaveManager.instance.Save and notify the registered
 * IPlayerStateListener objects. Nearly every member reads m_State without a null check, so the
 * load callback has to run before they are used.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SocialNetwork;

public class PlayerManager : ISaveManagerListener
{
    /// <summary>
    /// Created on first access through instance or Instantiate; no other code path assigns it.
    /// </summary>
    private static PlayerManager _instance;

    /// <summary>
    /// The same object as the loaded SaveState's playerState, so edits made here are visible
    /// through that SaveState. It stays null until OnSaveManagerIsLoaded receives a non-null state.
    /// </summary>
    private PlayerState m_State;

    /// <summary>
    /// Set by CheckUserLogin when a login check arrives before m_State exists. Update retries it
    /// through CheckUserRegistration, which resets it to Undefined before retrying, so each request
    /// is handled once.
    /// </summary>
    private SocialNetworkType mCheckNetworkType;

    /// <summary>
    /// Each dispatch loop reads node.Next before calling a listener, so a listener may remove
    /// itself inside a callback without breaking iteration.
    /// </summary>
    private LinkedList<IPlayerStateListener> mStateListeners = new LinkedList<IPlayerStateListener>();

    /// <summary>
    /// Registering in the constructor means the first touch of instance subscribes to the load and
    /// pause callbacks.
    /// </summary>
    private PlayerManager()
    {
        SaveManager.instance.AddSaveManagerListener(this);     // subscribe on need save event and load event
    }

    public event Action<Island> OnIslandOpenedEvent;

    #region ISaveManagerListener
    /// <summary>
    /// A null SaveState is ignored, which leaves m_State as it was, possibly still null.
    /// </summary>
    void ISaveManagerListener.OnSaveManagerIsLoaded(SaveState state)
    {
        if (state == null)
            return;

        if (state.playerState == null)          // first launch of user
        {
            state.playerState = new PlayerState();
            state.playerState.IsFirstLaunch = true;
        }

        m_State = state.playerState;
        
        Prepare();
    }
    
    /// <summary>
    /// Called when the app resumes. Offline time is applied to lives, but ReservedLives is left
    /// untouched.
    /// </summary>
    void ISaveManagerListener.OnCheckParamsAfterPause()
    {
        CheckLivesAfterPause();
    }
    #endregion

    public static PlayerManager instance
    {
        get
        {
            Instantiate();
            return _instance;
        }
    }

    /// <summary>
    /// Idempotent: a second call does nothing once _instance exists.
    /// </summary>
    public static void Instantiate()
    {
        if (_instance == null)
        {
            _instance = new PlayerManager();
        }
    }

    /// <summary>
    /// Read-only view of the same object that this class mutates.
    /// </summary>
    public IPlayerState state
    {
        get { return m_State; }
    }

    /// <summary>
    /// The order of steps matters. PrepareIslands can open the first island and its first level,
    /// which adds Level objects before PrepareLevels merges the saved data. PrepareAvailableLevels
    /// runs last because it needs the merged islands and the loaded Keys count.
    /// </summary>
    private void Prepare()
    {
        // Only missing names are generated, from a number in 0..99999, for example "player4271".
        if (m_State.Name == null)
            m_State.Name = "player" + new System.Random().Next(100000);

        PrepareIslands();
        PrepareLevels();
        PrepareLives();
        PrepareMoney();
        PrepareSpells();
        PrepareRoullete();
        PrepareAvailableLevels();
        
        // A different configuration version turns the rating prompt back on, even after the player
        // has already rated.
        if(m_State.ConfigVersion != Configuration.VERSION)    // new config
        {
            m_State.ConfigVersion = Configuration.VERSION;
            m_State.CanRateGame = true;
        }
    }

    /// <summary>
    /// If no island is saved, the first configured island is opened silently; that call also saves.
    /// Each saved entry is then swapped for the configuration's Island after isOpen and keyIsGiven
    /// are copied across. keyIsJustGiven is not copied. Entries whose id is missing from the
    /// configuration stay as the loaded objects.
    /// </summary>
    private void PrepareIslands()
    {
        if (m_State.IslandInformation.Count == 0)
        {
            OpenIsland(Configuration.GetFirstIsland().id, needNotificate: false);
        }

        for (int i = 0; i < m_State.IslandInformation.Count; i++)                       // update references
        {
            Island island;
            if (!Configuration.TryGetIsland(m_State.IslandInformation[i].id, out island) || island == null)
                continue;

            island.isOpen = m_State.IslandInformation[i].isOpen;
            island.keyIsGiven = m_State.IslandInformation[i].keyIsGiven;
            
            m_State.IslandInformation[i] = island;
        }
    }

    /// <summary>
    /// Merges the saved progress into the configuration's Level objects the same way PrepareIslands
    /// does for islands, and rebuilds StarsCount from scratch. Only completed, resolvable levels
    /// count. For example, completed levels with 3 and 2 stars plus an unfinished level holding 1
    /// star give 5.
    /// </summary>
    private void PrepareLevels()
    {
        long starsCount = 0;
        for (int j = 0; j < m_State.LevelInformation.Count; j++)                       // update references
        {
            Level level;
            if (!Configuration.LEVELS.TryGetValue(m_State.LevelInformation[j].Id, out level) || level == null)
                continue;

            level.isOpen = m_State.LevelInformation[j].isOpen;
            level.starsCollected = m_State.LevelInformation[j].starsCollected;
            level.collectedScore = m_State.LevelInformation[j].collectedScore;
            level.isCompleted = m_State.LevelInformation[j].isCompleted;
            level.completeTryCount = m_State.LevelInformation[j].completeTryCount;
            level.miniIsCompleted = m_State.LevelInformation[j].miniIsCompleted;
            
            m_State.LevelInformation[j] = level;

            if (level.isCompleted)
                starsCount += level.starsCollected;
        }

        m_State.StarsCount = starsCount;
    }

    /// <summary>
    /// -1 in Lives means no lives value has been saved yet. -1 in TimeToLiveAdding means no restore
    /// countdown is running. Offline catch-up example with LIVE_RESTORE_TIME 1800, a remaining
    /// timer of 600 and 4000 seconds since the last save: 600 is not above 4000, so one life is
    /// added and 3400 seconds remain. 3400/1800 adds one more life, and the remainder 1600 leaves a
    /// timer of 1800-1600=200, unless MaxLives was reached.
    /// </summary>
    private void PrepareLives(bool afterPause = false)
    {
        if (m_State.Lives == -1)
        {
            m_State.Lives = Configuration.MAX_LIVES;                        // first time visit base
            m_State.MaxLives = Configuration.MAX_LIVES;
            m_State.TimeToLiveAdding = -1;

            return;
        }

        // Lives reserved by ReserveLive and not settled by OnLevelCompleted or OnLevelLoosed are
        // charged here on a fresh load, and the countdown restarts at the full period. After a
        // pause the reservation is kept.
        if (!afterPause)
        {
            if (m_State.ReservedLives > 0)                                      // user exit from level
            {
                m_State.Lives -= m_State.ReservedLives;
                m_State.TimeToLiveAdding = Configuration.LIVE_RESTORE_TIME;
            }

            m_State.ReservedLives = 0;
        }

        // The timer is not cleared here; CheckEnergyTime sets it to -1 on the next Update once
        // lives are full.
        if (m_State.Lives >= m_State.MaxLives)
        {
            m_State.Lives = m_State.MaxLives;
            return;
        }

        if (m_State.TimeToLiveAdding == -1)         // no restore timer running
            return;
        
        // Whole seconds from the stored last save time to DateTime.Now; the fraction is dropped.
        int differneceInSeconds = GetDifferenceBetweenTwoDates(SaveManager.instance.state.lastSaveTime,
                                                            DateTime.Now);

        if (m_State.TimeToLiveAdding > Configuration.LIVE_RESTORE_TIME)         // fix error with small time
            m_State.TimeToLiveAdding = Configuration.LIVE_RESTORE_TIME;

        // Less time has passed than the timer still needs, so the timer only counts down and no
        // life is added.
        if (m_State.TimeToLiveAdding > differneceInSeconds)
        {
            m_State.TimeToLiveAdding -= differneceInSeconds;
            return;
        }

        // The rest of this method grants the life whose timer ran out, then one life per further
        // full period. The leftover seconds become progress toward the next life.
        differneceInSeconds -= (int)m_State.TimeToLiveAdding;
        m_State.Lives++;
        
        int addedLivesCount = differneceInSeconds / Configuration.LIVE_RESTORE_TIME;
        int remainOfLivesCount = (int)differneceInSeconds % Configuration.LIVE_RESTORE_TIME;

        m_State.Lives += addedLivesCount;
        m_State.Lives = m_State.Lives > m_State.MaxLives ? m_State.MaxLives : m_State.Lives;
        
        // A full bar stops the countdown. Otherwise the next life needs the full period minus the
        // seconds already accumulated.
        if(m_State.Lives == m_State.MaxLives)
            m_State.TimeToLiveAdding = -1;
        else
            m_State.TimeToLiveAdding = Configuration.LIVE_RESTORE_TIME - remainOfLivesCount;

        m_State.TimeToLiveAdding = m_State.TimeToLiveAdding == 0 ? Configuration.LIVE_RESTORE_TIME : m_State.TimeToLiveAdding;     // fix zero error
    }

    /// <summary>
    /// -1 is the unset value, so the starting balance is granted only when Money has never been
    /// stored.
    /// </summary>
    private void PrepareMoney()
    {
        if (m_State.Money == -1)
            m_State.Money = Configuration.START_MONEY_COUNT;                // first visit base
    }

    /// <summary>
    /// Makes sure each configured spell has a SpellDescription, starting with 0 free charges;
    /// existing entries keep their counts. Null entries are removed while scanning, and j-- keeps
    /// the index on the element that slid into the removed slot. Only the part of the list scanned
    /// before a match is pruned.
    /// </summary>
    private void PrepareSpells()
    {
        Spell[] spells = Configuration.GetAllSpells();
        if (spells == null)
            return;

        for (int i = 0; i < spells.Length; i++)                                     // configure description
        {
            if (spells[i] == null)
                continue;

            bool foundFlag = false;								// check is configure price is correct
            for (int j = 0; j < m_State.SpellsDescription.Count; j++)
            {
                if (m_State.SpellsDescription[j] == null)
                {
                    m_State.SpellsDescription.RemoveAt(j--);
                    continue;
                }

                if (m_State.SpellsDescription[j].id != spells[i].id)
                    continue;

                foundFlag = true;
                break;
            }

            if (foundFlag)
                continue;

            // A spell without a saved entry gets one with 0 free charges, so AddFreeSpell and
            // TryToActivateSpell can find it later.
            m_State.SpellsDescription.Add(new SpellDescription(spells[i].id, 0));
        }
    }

    /// <summary>
    /// If the refresh time passed while the app was closed, the free spin, the paid respin and the
    /// ads flag are reset and a new item set is drawn. The result is not saved here.
    /// </summary>
    private void PrepareRoullete()
    {
        if (!m_State.CanFreeRespinRoullete && m_State.NewRoulleteCreateTime < DateTime.UtcNow)
        {
            m_State.CanFreeRespinRoullete = true;
            m_State.CanRespinRoulleteForMoney = true;
            m_State.RoulleteAdsShowed = false;
            GenerateRoulleteItems();
        }

        // Recomputed on every load: the roulette may pop up by itself only when a free spin is
        // waiting, no ad has been shown for it, and this is not the first launch.
        m_State.CanForceShowRoullete = m_State.CanFreeRespinRoullete && !m_State.RoulleteAdsShowed && !m_State.IsFirstLaunch;
    }

    /// <summary>
    /// Opens the current paywall at load if enough keys have been gathered. This also spends all
    /// keys; see TryToOpenPaywallByKeys.
    /// </summary>
    private void PrepareAvailableLevels()
    {
        Island currentPaywall = GetCurrentPaywall();
        if (currentPaywall != null && m_State.Keys >= currentPaywall.valueCount)
            TryToOpenPaywallByKeys(currentPaywall.id);
    }

    /// <summary>
    /// Returns -1 when second is earlier than first. Otherwise it returns whole elapsed seconds,
    /// truncated toward zero.
    /// </summary>
    private int GetDifferenceBetweenTwoDates(DateTime first, DateTime second)
    {
        if (second < first)
            return -1;

        return (int)second.Subtract(first).TotalSeconds;
    }

    /// <summary>
    /// Takes the frame's elapsed time in seconds, the same unit as TimeToLiveAdding and
    /// LIVE_RESTORE_TIME.
    /// </summary>
    public void Update(float time)
    {
        CheckEnergyTime(time);
        CheckRoulleteTime(time);
        CheckUserRegistration();
        CheckStartFriendsCount();
    }

    /// <summary>
    /// The whole second of the life timer last reported, so OnUpdateLiveTime fires about once per
    /// second rather than every frame.
    /// </summary>
    private int mLastSavedEnergySecond;
    /// <summary>
    /// The wall-clock second (0-59) of the last roulette tick. AddItemFromRoullete sets it to -1 so
    /// the next tick always reports.
    /// </summary>
    private int mLastSecond;
    /// <summary>
    /// Counts the life-restore timer down by the frame time and adds a life when it reaches zero.
    /// At most one life is added per call.
    /// </summary>
    private void CheckEnergyTime(float time)
    {
        // With lives full, a leftover timer is cleared and listeners are told once; later frames
        // return without any notification.
        if (m_State.Lives >= m_State.MaxLives)
        {                               // energy is full
            if (m_State.TimeToLiveAdding != -1)
            {
                m_State.TimeToLiveAdding = -1;
                OnUpdateLiveTime();
            }

            return;
        }

        // A missing timer while lives are below the maximum, for example after a loss, starts a
        // full-length countdown.
        if (m_State.TimeToLiveAdding == -1)
        {
            if(m_State.Lives >= m_State.MaxLives)
                return;

            m_State.TimeToLiveAdding = Configuration.LIVE_RESTORE_TIME;        // when user exit from game
        }

        m_State.TimeToLiveAdding -= time;

        // The overshoot past zero is carried into the next period. For example, -0.3 with
        // LIVE_RESTORE_TIME 1800 becomes 1799.7, so frame jitter does not stretch restore times.
        if (m_State.TimeToLiveAdding <= 0)                         // user wait whole time
        {
            m_State.Lives++;

            if (m_State.Lives >= m_State.MaxLives)
            {
                m_State.Lives = m_State.MaxLives;
                m_State.TimeToLiveAdding = -1;

                OnUpdateLiveTime();
                OnLivesUpdated();

                return;
            }
            else
            {
                OnLivesUpdated();
                m_State.TimeToLiveAdding = Configuration.LIVE_RESTORE_TIME + m_State.TimeToLiveAdding;
            }
        }

        // Compares against the truncated timer value, so the listener call happens when the
        // displayed second changes.
        if (mLastSavedEnergySecond != (int)m_State.TimeToLiveAdding)
        {
            mLastSavedEnergySecond = (int)m_State.TimeToLiveAdding;
            OnUpdateLiveTime();
        }
    }

    /// <summary>
    /// The time argument is not read; the roulette timer is wall-clock based, using UtcNow against
    /// NewRoulleteCreateTime. This is unlike the life timer, which is frame based.
    /// </summary>
    private void CheckRoulleteTime(float time)
    {
        if (m_State.CanFreeRespinRoullete)
            return;
        
        if (m_State.NewRoulleteCreateTime <= DateTime.UtcNow)
        {
            m_State.CanFreeRespinRoullete = true;
            m_State.CanRespinRoulleteForMoney = true;
            m_State.RoulleteAdsShowed = false;
            GenerateRoulleteItems();

            OnRoulleteOpenEvent();
            SaveManager.instance.Save();
        }
        else
        {
            // DateTime.Second changes once per wall second, which limits timer notifications to
            // about one per second.
            int second = DateTime.UtcNow.Second;
            if(mLastSecond != second)
            {
                mLastSecond = second;
                OnUpdateRoulleteTimerEvent();
            }
        }
    }

    /// <summary>
    /// Gives a free spin but turns off the paid respin. It does not draw new items and does not
    /// start a new timer.
    /// </summary>
    public void SetRoulleteReloaded(bool reloaded)
    {
        m_State.CanFreeRespinRoullete = true;
        m_State.CanRespinRoulleteForMoney = false;
        SaveManager.instance.Save();
    }

    /// <summary>
    /// Saves only on the first call in each roulette cycle. PrepareRoullete and CheckRoulleteTime
    /// clear the flag when a new cycle begins.
    /// </summary>
    public void RoulleteAdsWasShowed()
    {
        if (m_State.RoulleteAdsShowed)
            return;

        m_State.RoulleteAdsShowed = true;
        SaveManager.instance.Save();
    }

    /// <summary>
    /// Handles a login check that CheckUserLogin put off because m_State was not yet loaded.
    /// </summary>
    private void CheckUserRegistration()
    {
        if (m_State == null || mCheckNetworkType == SocialNetworkType.Undefined)
            return;

        // The pending type is cleared before the check, so a failing check is not retried every
        // frame.
        SocialNetworkType networkType = mCheckNetworkType;
        mCheckNetworkType = SocialNetworkType.Undefined;

        if (UpdateLoginData(networkType))
        {
            ServerManager.instance.UpdateUser();
        }
    }
    
    /// <summary>
    /// Waits for the logged-in network adapter to finish loading friends, then stores the count as
    /// the baseline for friend-based paywalls.
    /// </summary>
    private void CheckStartFriendsCount()
    {
        if (!m_State.WaitFriendsCount)
            return;
        
        SocialNetworkAdapter networkAdapter = SocialNetwork.SocialManager.instance.GetAdapterByType(m_State.NetworkLoginedType);
        if (networkAdapter == null || !networkAdapter.friendsLoaded)
            return;

        m_State.StartFriendCount = networkAdapter.friendsCount;
        m_State.WaitFriendsCount = false;
        SaveManager.instance.Save();
    }

    public void CheckLivesAfterPause()
    {
        PrepareLives(afterPause: true);
        OnLivesUpdated();
    }

    /// <summary>
    /// No upper bound or overflow check. Listeners are notified, then the game saves.
    /// </summary>
    public void AddMoney(int count)
    {
        m_State.Money += count;
        OnMoneyUpdated();
        SaveManager.instance.Save();
    }

    public void AddMoney(long count)
    {
        m_State.Money += count;
        OnMoneyUpdated();
        SaveManager.instance.Save();
    }

    /// <summary>
    /// Clamped at zero: a balance of 50 minus 80 becomes 0 rather than -30.
    /// </summary>
    public void TakeMoney(int count)
    {
        m_State.Money -= count;
        m_State.Money = m_State.Money < 0 ? 0 : m_State.Money;
        OnMoneyUpdated();
        SaveManager.instance.Save();
    }

    public void TakeMoney(long count)
    {
        m_State.Money -= count;
        m_State.Money = m_State.Money < 0 ? 0 : m_State.Money;
        OnMoneyUpdated();
        SaveManager.instance.Save();
    }

    /// <summary>
    /// Unknown bonus types change nothing, but still save.
    /// </summary>
    public void AddMinigameBonus(MinigameBonus bonus)
    {
        if (bonus == null)
            return;
        
        switch (bonus.type)
        {
            case MinigameBonus.BonusType.money:
                AddMoney(bonus.count);
                OnMoneyUpdated();
                break;
            case MinigameBonus.BonusType.energy:
                // The energy bonus fills lives to the maximum no matter what bonus.count is.
                m_State.Lives = m_State.MaxLives;
                OnLivesUpdated();
                break;
            case MinigameBonus.BonusType.spell:
                // Has no effect unless the spell already has a SpellDescription entry.
                AddFreeSpell(bonus.id, bonus.count);
                break;
        }

        SaveManager.instance.Save();
    }

    /// <summary>
    /// Draws ITEMS_ON_ROULLETE_COUNT distinct items at random into a new RoulleteItems array,
    /// rearranging allItems in place. If fewer items remain than slots, the trailing slots stay
    /// null.
    /// </summary>
    private void GenerateRoulleteItems()
    {
        RoulleteItem[] allItems = Configuration.ALL_ROULLETE_ITEMS;
        m_State.RoulleteItems = new RoulleteItem[Configuration.ITEMS_ON_ROULLETE_COUNT];

        int freeMemoryArrsyID = 0;
        int arrayUnUsedTail = allItems.Length;
        System.Random random = new System.Random();

        // A null entry is overwritten by the last entry still in use, and the in-use range shrinks
        // by one.
        for (int i = 0; i < allItems.Length; i++)                    // clear null RoulleteItems
        {
            if (allItems[i] != null)
                continue;

            allItems[i] = allItems[arrayUnUsedTail - 1];
            arrayUnUsedTail--;
        }

        // Partial Fisher-Yates draw. With 5 usable items, random.Next(5) might return 2; item 2 is
        // taken and the item at index 4 moves into slot 2. The next draw uses Next(4), so no item
        // is picked twice.
        while(freeMemoryArrsyID < m_State.RoulleteItems.Length && arrayUnUsedTail > 0)
        {
            int randomRoulleteItemID = random.Next(arrayUnUsedTail);

            m_State.RoulleteItems[freeMemoryArrsyID++] = allItems[randomRoulleteItemID];
            allItems[randomRoulleteItemID] = allItems[--arrayUnUsedTail];
        }
    }
    
    /// <summary>
    /// Marks the configuration's island open and adds it to the state if it is not already there,
    /// then handles the island by type and saves. needNotificate false is used for the silent
    /// first-run open.
    /// </summary>
    private void OpenIsland(int id, bool needNotificate = true)
    {
        Island island;
        if (!Configuration.TryGetIsland(id, out island) || island == null)
            return;

        // Read before isOpen is set, so listeners can tell a new opening (justOpened true) from
        // re-opening an island that was already open.
        bool wasOpen = island.isOpen;
        island.isOpen = true;

        if (!m_State.IslandInformation.Contains(island))
            m_State.IslandInformation.Add(island);
            
        // A regular island opens its first level, so levelsId must hold at least one id.
        if(island.type == Island.IslandType.Default)      // open first level on new island
            OpenLevel(island.levelsId[0]);

        // Opening a paywall records the friend-count baseline. If the player already holds the key
        // and has finished every earlier regular island, the island after the paywall opens at
        // once.
        if (island.type == Island.IslandType.Paywall)
        {
            UpdateStartFriendsCount();
            
            if (IsIslandsBeforeComplete(id) && island.keyIsGiven)
                OpenNextIsland(id, needNotificate);
        }

        // Listeners and OnIslandOpenedEvent are called only when needNotificate is true; the save
        // below happens either way.
        if (needNotificate)
        {
            OnIslandOpened(island, justOpened: !wasOpen);
        }

        SaveManager.instance.Save();
    }

    /// <summary>
    /// Opens the configuration's Level, adds it to LevelInformation once, notifies listeners and
    /// saves. Unknown ids are ignored.
    /// </summary>
    private void OpenLevel(int id)
    {
        Level level;
        if (!Configuration.LEVELS.TryGetValue(id, out level) || level == null)
            return;

        level.isOpen = true;
        if (!m_State.LevelInformation.Contains(level))
            m_State.LevelInformation.Add(level);

        OnLevelOpened();

        SaveManager.instance.Save();
    }

    /// <summary>
    /// True only when every regular (non-paywall) island with a smaller id than islandId is
    /// finished, meaning its last level is completed. Example with islandId 3: islands 0 and 1 are
    /// in the state with completed last levels and island 2 is a paywall, so the result is true. If
    /// regular island 1 were missing from the state, the second loop returns false.
    /// </summary>
    private bool IsIslandsBeforeComplete(int islandId)
    {
        Island island = null;
        HashSet<int> playerIslands = new HashSet<int>();
        // First pass: each earlier regular island in the state must have its last level completed.
        for (int i = 0; i < m_State.IslandInformation.Count; i++)                       // check the local islands
        {
            if (m_State.IslandInformation[i] == null)
                continue;
             
            if(m_State.IslandInformation[i].id >= islandId || m_State.IslandInformation[i].type == Island.IslandType.Paywall)
                continue;
            
            island = m_State.IslandInformation[i];

            // Uses the island's indexer with LevelsCount - 1 to fetch the last level id.
            int lastLevelOnIslandId = island[island.LevelsCount - 1];
            if (!IsLevelComplete(lastLevelOnIslandId))
                return false;

            playerIslands.Add(m_State.IslandInformation[i].id);
        }

        island = null;
        // Second pass: checks ids 0..islandId-1. This assumes island ids are consecutive from 0.
        for (int i = 0; i < islandId; i++)                                              // any earlier normal island not in player state is incomplete
        {
            if (playerIslands.Contains(i))
                continue;

            Configuration.TryGetIsland(i, out island);
            if (island == null || island.type == Island.IslandType.Paywall)
                continue;

            return false;
        }

        return true;
    }

    /// <summary>
    /// Opens the island whose id is one higher, which assumes islands are numbered consecutively in
    /// play order. A missing id makes OpenIsland return without doing anything.
    /// </summary>
    private void OpenNextIsland(int id, bool needNotificate = false)
    {
        id++;
        OpenIsland(id, needNotificate);
        SaveManager.instance.Save();
    }

    /// <summary>
    /// Looks the island up in Configuration so the key flags are set on the shared object.
    /// </summary>
    public void CheckIslandKey(int id)
    {
        Island island;
        if (!Configuration.TryGetIsland(id, out island) || island == null)
            return;
        
        CheckingKey(island);
    }

    /// <summary>
    /// The passed island is used only for its id. The key check runs on the configuration's
    /// instance, so flags never land on a detached copy.
    /// </summary>
    public void CheckIslandKey(Island island)
    {
        if (island == null)
            return;

        Island otherRef = null;
        if (!Configuration.TryGetIsland(island.id, out otherRef) || otherRef == null)
            return;
        
        CheckingKey(otherRef);
    }

    /// <summary>
    /// Grants one key when a regular island's collected stars reach its valueCount. Each island
    /// grants a key at most once, guarded by keyIsGiven.
    /// </summary>
    private void CheckingKey(Island island)
    {
        if (island == null)
            return;

        if (island.type == Island.IslandType.Paywall)           // check only normal islands
            return;

        if (island.keyIsGiven)                                  // already given
            return;

        // Stars come from the configuration's Level objects, which PrepareLevels merged with saved
        // progress.
        int starsInIsland = 0;
        foreach (int levelId in island.levelsId)               // adding all stars which user collected
        {
            Level level = null;
            if (!Configuration.LEVELS.TryGetValue(levelId, out level) || level == null)
                continue;

            starsInIsland += level.starsCollected;
        }

        // Example with valueCount 9: levels holding 3, 3 and 2 stars give 8, so no key. Raising
        // the last level to 3 stars gives 9 and grants the key.
        if (starsInIsland < island.valueCount)
            return;

        // Keys is a shared pool across islands. It is spent as a whole when a paywall opens.
        m_State.Keys++;
        island.keyIsGiven = true;
        island.keyIsJustGiven = true;
        
        SaveManager.instance.Save();
    }

    /// <summary>
    /// Returns the first paywall, in GetAllIslands order, that has no state entry with keyIsGiven
    /// set. Returns null when every paywall is passed or IslandInformation is null.
    /// </summary>
    public Island GetCurrentPaywall()
    {
        if (m_State.IslandInformation == null)
            return null;

        Island[] islands = Configuration.GetAllIslands();      // getting all paywalls
        foreach (var currentIsland in islands)
        {
            if (currentIsland == null)
                continue;

            if (currentIsland.type != Island.IslandType.Paywall)
                continue;

            bool isFound = false;
            foreach (var openedIsland in m_State.IslandInformation)
            {
                if (openedIsland == null || openedIsland.id != currentIsland.id)
                    continue;

                // Only the state's copy is read. A paywall missing from the state counts as not
                // passed.
                isFound = openedIsland.keyIsGiven;
                break;
            }

            if (!isFound)
                return currentIsland;
        }

        return null;
    }

    /// <summary>
    /// Opens a paywall when Keys reaches its valueCount. Fails for unknown ids and for islands that
    /// are not paywalls.
    /// </summary>
    public bool TryToOpenPaywallByKeys(int paywallId)
    {
        Island island = null;
        if (!Configuration.TryGetIsland(paywallId, out island) || island == null)
            return false;

        if (island.type == Island.IslandType.Paywall && m_State.Keys >= island.valueCount)
        {
            island.keyIsGiven = true;
            // All keys are spent, not only valueCount. For example, 4 keys against a valueCount of
            // 3 leaves 0.
            m_State.Keys = 0;
            DestroyKeysOnIslandsBefore(paywallId);

            OpenIsland(paywallId);
            SaveManager.instance.Save();

            return true;
        }

        return false;
    }

    /// <summary>
    /// Buys a way past an already opened paywall. The paywall is marked passed, keys are cleared,
    /// and the island with the next id is opened with notification.
    /// </summary>
    public bool TryToBuyNextIsland(int islandId)
    {
        Island island = null;
        if (!Configuration.TryGetIsland(islandId, out island) || island == null)
            return false;

        // The price check happens here, so the direct subtraction below cannot go negative.
        if (island.isOpen && island.type == Island.IslandType.Paywall && m_State.Money >= Configuration.PAYWALL_BUY_PRICE)
        {
            island.keyIsGiven = true;
            DestroyKeysOnIslandsBefore(islandId);
            m_State.Keys = 0;
            
            // The next island opens before the money is taken; both changes are saved by the Save
            // call below.
            OpenNextIsland(islandId, true);
            m_State.Money -= Configuration.PAYWALL_BUY_PRICE;
            OnMoneyUpdated();

            SaveManager.instance.Save();
            return true;
        }

        return false;
    }
    
    /// <summary>
    /// Passes an already opened paywall once the player's friend count has grown enough. The friend
    /// check runs before the island lookup.
    /// </summary>
    public bool TryToOpenPaywalByFriends(int islandId)
    {
        if (!CanOpenPaywallByFriends(islandId))
            return false;

        Island island = null;
        if (!Configuration.TryGetIsland(islandId, out island) || island == null)
            return false;

        if(island.isOpen && island.type == Island.IslandType.Paywall)
        {
            island.keyIsGiven = true;
            DestroyKeysOnIslandsBefore(islandId);
            m_State.Keys = 0;
            
            OpenNextIsland(islandId);

            SaveManager.instance.Save();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Marks every island with a smaller id as passed (key given, not just given), so CheckingKey
    /// cannot grant those keys again. Earlier islands missing from the state are added open from
    /// the configuration.
    /// </summary>
    private void DestroyKeysOnIslandsBefore(int islandId)
    {
        HashSet<int> openedIslands = new HashSet<int>();

        for(int i = 0; i < m_State.IslandInformation.Count; i++)
        {
            if (m_State.IslandInformation[i] == null || m_State.IslandInformation[i].id >= islandId)
                continue;

            m_State.IslandInformation[i].keyIsGiven = true;
            m_State.IslandInformation[i].keyIsJustGiven = false;

            openedIslands.Add(m_State.IslandInformation[i].id);
        }

        Island islandRef = null;
        // Covers ids 0..islandId-1 that were not found in the state.
        for(int i = 0; i < islandId; i++)
        {
            if (openedIslands.Contains(i))
                continue;

            Configuration.TryGetIsland(i, out islandRef);
            if (islandRef == null)
                continue;

            islandRef.isOpen = true;
            islandRef.keyIsGiven = true;
            islandRef.keyIsJustGiven = false;
            
            m_State.IslandInformation.Add(islandRef);
        }
    }

    /// <summary>
    /// Does nothing unless the level is already completed, so OnLevelCompleted sets isCompleted
    /// before calling this.
    /// </summary>
    public void TryToOpenNextLevel(int levelID)
    {
        if (!IsLevelComplete(levelID))
        {
            return;
        }

        Island currentIsland = Configuration.GetIslandForLevel(levelID);
        if (currentIsland == null)
            return;

        // 0 means there is no next level on this island. In that case a regular island opens the
        // next island, and a paywall island opens nothing.
        int nextLevelId = currentIsland.GetNextLevelId(levelID);
        
        if (nextLevelId != 0)
            OpenLevel(nextLevelId);                   // we have new level on current island
        else
        {
            if(currentIsland.type == Island.IslandType.Default)
                OpenNextIsland(currentIsland.id, true);          // it is last level, we need open next island level by notification
        }
            
        SaveManager.instance.Save();
    }

    /// <summary>
    /// Refills lives to the maximum for LIVE_RESTORE_COST. TakeMoney already notifies and saves.
    /// </summary>
    public bool TryToBuyLives()
    {
        if (m_State.Money < Configuration.LIVE_RESTORE_COST)
            return false;

        TakeMoney(Configuration.LIVE_RESTORE_COST);

        m_State.Lives = m_State.MaxLives;
        OnLivesUpdated();

        SaveManager.instance.Save();
        return true;
    }

    /// <summary>
    /// Raises MaxLives to MAX_LIVES plus LIVE_EXTEND_COUNT and fills lives. It refuses once
    /// MaxLivesIsUpdated is set.
    /// </summary>
    public bool TryToBuyLivesExtended()
    {
        if (m_State.MaxLivesIsUpdated)
            return false;

        if (m_State.Money < Configuration.LIVE_RESTORE_EXTEND_COST)
            return false;

        TakeMoney(Configuration.LIVE_RESTORE_EXTEND_COST);

        // Set to an absolute value rather than added to the current maximum, so repeated purchases
        // cannot stack.
        m_State.MaxLives = Configuration.MAX_LIVES + Configuration.LIVE_EXTEND_COUNT;
        m_State.Lives = m_State.MaxLives;
        OnLivesUpdated();

        SaveManager.instance.Save();
        return true;
    }

    /// <summary>
    /// Only checks the balance and charges ADD_IN_GAME_COST; the return value tells the caller
    /// whether the charge went through.
    /// </summary>
    public bool TryToBuyExtraMoves()
    {
        if (m_State.Money < Configuration.ADD_IN_GAME_COST)
            return false;

        TakeMoney(Configuration.ADD_IN_GAME_COST);

        SaveManager.instance.Save();
        return true;
    }

    /// <summary>
    /// Uses a free charge when one is available. Otherwise it charges spell.Price. Returns false
    /// for unknown spells or when money is short.
    /// </summary>
    public bool TryToActivateSpell(int spellId)
    {
        Spell spell = null;
        if (!Configuration.TryGetSpell(spellId, out spell) || spell == null)
            return false;

        for (int i = 0; i < m_State.SpellsDescription.Count; i++)
        {
            if (m_State.SpellsDescription[i] == null)
                continue;

            if (m_State.SpellsDescription[i].id != spellId)
                continue;

            // An entry with no charges, or a negative count, is reset to 0 and the code falls
            // through to paying with money.
            if (m_State.SpellsDescription[i].count <= 0)
            {
                m_State.SpellsDescription[i].count = 0;
                break;
            }

            m_State.SpellsDescription[i].count--;

            SaveManager.instance.Save();
            return true;
        }

        // Also reached when the spell has no SpellDescription entry.
        if (m_State.Money < spell.Price)
            return false;

        m_State.Money -= spell.Price;
        OnMoneyUpdated();

        SaveManager.instance.Save();
        return true;
    }

    /// <summary>
    /// Claims an item shown on the roulette. It needs either a free spin or a paid respin. The item
    /// must match by id an entry still in RoulleteItems.
    /// </summary>
    public void AddItemFromRoullete(RoulleteItem item)
    {
        if (item == null || m_State.RoulleteItems == null)
            return;

        if (!m_State.CanFreeRespinRoullete &&
            !m_State.CanRespinRoulleteForMoney)
        {
            return;
        }

        // Using the free spin starts the cooldown until the next free roulette. A paid respin
        // leaves the timer alone.
        if (m_State.CanFreeRespinRoullete)
        {
            m_State.NewRoulleteCreateTime = DateTime.UtcNow + Configuration.ROULETTE_TIMEOUT;   // start new timer
            mLastSecond = -1;
        }

        m_State.CanFreeRespinRoullete = false;                                                  // spend free respin
        
        bool itemFoundFlag = false;
        // The first matching entry is set to null, so the same item cannot be claimed twice.
        for (int i = 0; i < m_State.RoulleteItems.Length; i++)                                  // spend if is in game respin
        {
            if (m_State.RoulleteItems[i] == null ||
                m_State.RoulleteItems[i].id != item.id)
            {
                continue;
            }
            else
            {
                itemFoundFlag = true;
                m_State.RoulleteItems[i] = null;
                break;
            }
        }

        // The spin is spent and saved even when the item is not on the current roulette.
        if (!itemFoundFlag)
        {
            SaveManager.instance.Save();
            return;
        }

        switch(item.itemType)
        {
            case RoulleteItem.ItemType.money:
                m_State.Money += item.count;
                OnMoneyUpdated();
                break;
            case RoulleteItem.ItemType.energy:
                m_State.Lives = m_State.MaxLives;
                OnLivesUpdated();
                break;
            case RoulleteItem.ItemType.spell:
                AddFreeSpell(item.thingId, item.count);
                break;
        }

        SaveManager.instance.Save();
    }

    /// <summary>
    /// Routes the level result to the win or loss handling. Stars and score are used only on a win.
    /// </summary>
    public void LevelEnded(bool playerIsWin, int levelID, bool miniIsCompleted = false, int collectedStarsCount = 0, int score = 0)
    {
        if (playerIsWin)
            OnLevelCompleted(levelID, miniIsCompleted, collectedStarsCount, score);
        else
            OnLevelLoosed(levelID);
    }

    /// <summary>
    /// Keeps the best stars and score, marks the level completed, opens what comes next, checks the
    /// island key, releases reserved lives, reports improved scores and notifies listeners.
    /// </summary>
    private void OnLevelCompleted(int levelID, bool miniIsCompleted, int collectedStarsCount, int score)
    {
        Level thisLevel = null;

        if (!Configuration.LEVELS.TryGetValue(levelID, out thisLevel) || thisLevel == null)
            return;

        if (!m_State.LevelInformation.Contains(thisLevel))
            m_State.LevelInformation.Add(thisLevel);

        AppMetricaUtls.ReportLevelCompletedEvent(AppMetrica.Instance, levelID);

        // Worked out before collectedScore is raised below; a tie does not count as a new best.
        bool bestResultFlag = score > thisLevel.collectedScore;
        thisLevel.starsCollected = collectedStarsCount < thisLevel.starsCollected ? thisLevel.starsCollected : collectedStarsCount;
        thisLevel.collectedScore = score < thisLevel.collectedScore ? thisLevel.collectedScore : score;

        thisLevel.isCompleted = true;

        thisLevel.miniIsCompleted = thisLevel.miniIsCompleted || miniIsCompleted;

        // The count of failed tries before this win is sent to listeners, then reset to 0.
        int previousTryCount = thisLevel.completeTryCount;
        thisLevel.completeTryCount = 0;

        // Must run after isCompleted is set, because TryToOpenNextLevel checks IsLevelComplete
        // first.
        TryToOpenNextLevel(levelID);
        CheckIslandKey(Configuration.GetIslandForLevel(levelID));

        m_State.ReservedLives = 0;

        SaveManager.instance.Save();

        // Only a strictly higher score is reported, using this run's stars and score in a separate
        // Level object.
        if (bestResultFlag)
        {
            Level levelStat = new Level();
            levelStat.Id = levelID; levelStat.starsCollected = collectedStarsCount; levelStat.collectedScore = score;
            ServerManager.instance.SendInformationAboutLevel(levelStat);
        }

        CalculateStars();
        OnLevelCompletedEvent(levelID, previousTryCount);
    }

    /// <summary>
    /// Counts a failed try on an uncompleted level, then charges the reserved lives. Null entries
    /// in LevelInformation are removed along the way.
    /// </summary>
    private void OnLevelLoosed(int levelID)
    {
        for (int i = 0; i < m_State.LevelInformation.Count; i++)
        {
            if (m_State.LevelInformation[i] == null)
            {
                m_State.LevelInformation.RemoveAt(i--);
                continue;
            }

            if (m_State.LevelInformation[i].Id != levelID)
                continue;

            // Completed levels do not count failed tries.
            if(m_State.LevelInformation[i].isCompleted)
                break;

            m_State.LevelInformation[i].completeTryCount++;
        }

        // Settles the reservation: the lives held for this level are taken now.
        m_State.Lives -= m_State.ReservedLives;
        m_State.ReservedLives = 0;

        OnLivesUpdated();
        SaveManager.instance.Save();
    }

    /// <summary>
    /// Returns false for levels not in the state. As a side effect it removes null entries,
    /// adjusting i so no element is skipped.
    /// </summary>
    public bool IsLevelComplete(int levelId)
    {
        for (int i = 0; i < m_State.LevelInformation.Count; i++)
        {
            if (m_State.LevelInformation[i] == null)
            {
                m_State.LevelInformation.RemoveAt(i--);
                continue;
            }

            if (m_State.LevelInformation[i].Id != levelId)
                continue;

            return m_State.LevelInformation[i].isCompleted;
        }

        return false;
    }

    /// <summary>
    /// Returns 0 for levels with no saved entry.
    /// </summary>
    public int GetScoreForLevel(int levelId)
    {
        for (int i = 0; i < m_State.LevelInformation.Count; i++)
        {
            if (m_State.LevelInformation[i] == null)
                continue;

            if (m_State.LevelInformation[i].Id != levelId)
                continue;

            return m_State.LevelInformation[i].collectedScore;
        }

        return 0;
    }

    /// <summary>
    /// Adds free charges only to an existing SpellDescription. It notifies listeners but does not
    /// save; the callers save.
    /// </summary>
    public void AddFreeSpell(int spellId, int count)
    {
        for (int i = 0; i < m_State.SpellsDescription.Count; i++)
        {
            if (m_State.SpellsDescription[i] == null)
                continue;

            if (m_State.SpellsDescription[i].id != spellId)
                continue;

            m_State.SpellsDescription[i].count += count;
            OnSpellUpdatedEvent(spellId);

            break;
        }
    }

    /// <summary>
    /// True when at least one free charge is left.
    /// </summary>
    public bool HaveFreeSpells(int spellId)
    {
        return GetFreeSpellCount(spellId) > 0;
    }

    public int GetFreeSpellCount(int spellId)
    {
        for (int i = 0; i < m_State.SpellsDescription.Count; i++)
        {
            if (m_State.SpellsDescription[i] == null)
                continue;

            if (m_State.SpellsDescription[i].id != spellId)
                continue;

            return m_State.SpellsDescription[i].count;
        }

        return 0;
    }

    /// <summary>
    /// Despite the name, returns nothing. It attaches the state's SpellDescription objects to the
    /// given spells, so later count changes show through them.
    /// </summary>
    public void GetSpellDescriptionForSpells(Spell[] spells)
    {
        if (spells == null)
            return;

        for (int i = 0; i < spells.Length; i++)
        {
            if (spells[i] == null)
                continue;

            for (int j = 0; j < m_State.SpellsDescription.Count; j++)
            {
                if (m_State.SpellsDescription[j] == null ||
                    m_State.SpellsDescription[j].id != spells[i].id)
                {
                    continue;
                }

                // A shared reference rather than a copy, so changes to count through either side
                // are seen by both.
                spells[i].spellDescription = m_State.SpellsDescription[j];
                break;
            }
        }
    }

    /// <summary>
    /// Adds the purchased coins directly, with no bound, then notifies and saves.
    /// </summary>
    public void OnCoinPackIsBought(CoinPack pack)
    {
        if (pack == null)
            return;

        m_State.Money += pack.count;
        OnMoneyUpdated();
        SaveManager.instance.Save();
    }

    /// <summary>
    /// AddMoney already notifies and saves the reward.
    /// </summary>
    public void MemoryMiniGameEnded(IMemoryMiniGameState state)
    {
        if (state == null)
            return;

        AddMoney(state.money);
        SaveManager.instance.Save();
    }

    /// <summary>
    /// Holds a life for a level in progress. It is taken by OnLevelLoosed, released by
    /// OnLevelCompleted, or charged at the next load if neither ran.
    /// </summary>
    public void ReserveLive()
    {
        m_State.ReservedLives++;
        SaveManager.instance.Save();
    }

    #region AccountMeneger
    /// <summary>
    /// Not saved here; it persists with the next Save call.
    /// </summary>
    public void SetName(string name)
    {
        m_State.Name = name;
    }

    public void OnPlayerRateGame()
    {
        m_State.CanRateGame = false;
        SaveManager.instance.Save();
    }

    /// <summary>
    /// Only Facebook and VK are checked; any other type returns false.
    /// </summary>
    public bool UpdateLoginData(SocialNetworkType networkType)
    {
        switch (networkType)
        {
            case SocialNetworkType.Undefined:
                return false;

            case SocialNetworkType.Facebook:
            case SocialNetworkType.VK:
                return CheckUserLogin(networkType, SocialNetwork.SocialManager.instance.GetAdapterByType(networkType));
        }

        return false;
    }

    /// <summary>
    /// Syncs the player name and stores the network identity. It returns true when something
    /// changed that should be sent to the server.
    /// </summary>
    private bool CheckUserLogin(SocialNetworkType networkType, SocialNetworkAdapter networkAdapter)
    {
        // Before loading, the request is queued for CheckUserRegistration.
        if (m_State == null)
        {
            mCheckNetworkType = networkType;
            return false;
        }

        bool newUserName = false;
        // An empty network name never overwrites the stored name.
        if(!string.IsNullOrEmpty(networkAdapter.userName) && !string.Equals(m_State.Name, networkAdapter.userName))
        {
            m_State.Name = networkAdapter.userName;
            newUserName = true;
        }

        // Same account as before: true only if the name changed.
        if (m_State.SocialNetworkLoginedPreviously &&
            m_State.NetworkLoginedType == networkType &&
            string.Equals(m_State.NetworkLoginId, networkAdapter.userId))
        {
            if (newUserName)
            {
                SaveManager.instance.Save();
                return true;
            }
            
            return false;
        }

        // A new or different account resets the friend baseline. If friends are not loaded yet,
        // CheckStartFriendsCount captures it later.
        m_State.SocialNetworkLoginedPreviously = true;
        if(networkAdapter.friendsLoaded)
        {
            m_State.StartFriendCount = networkAdapter.friendsCount;
            m_State.WaitFriendsCount = false;
        }
        else
        {
            m_State.WaitFriendsCount = true;
        }
        
        m_State.NetworkLoginedType = networkType;
        m_State.NetworkLoginId = networkAdapter.userId;

        SaveManager.instance.Save();
        return true;
    }

    /// <summary>
    /// Called when a paywall opens. It stores the current friend count as the baseline, or defers
    /// the capture if friends are still loading.
    /// </summary>
    private void UpdateStartFriendsCount()
    {
        SocialNetworkAdapter networkAdapter = SocialNetwork.SocialManager.instance.GetAdapterByType(m_State.NetworkLoginedType);

        if (networkAdapter == null || !networkAdapter.isLoggedIn)
            return;

        if(!networkAdapter.friendsLoaded)
        {
            m_State.WaitFriendsCount = true;
            return;
        }

        m_State.StartFriendCount = networkAdapter.friendsCount;
    }

    /// <summary>
    /// Returns the friend total needed to pass the paywall, or 0 when the network is unavailable or
    /// the baseline is pending.
    /// </summary>
    public int GetFriendsCountForIsland(int islandId)
    {
        Island island = null;
        Configuration.TryGetIsland(islandId, out island);
        if (island == null)
            return 0;

        SocialNetworkAdapter networkAdapter = null;
        networkAdapter = SocialNetwork.SocialManager.instance.GetAdapterByType(state.NetworkLoginedType);

        if (networkAdapter == null || !networkAdapter.isLoggedIn || !networkAdapter.isInitialised || state.WaitFriendsCount)
            return 0;

        // For example, a baseline of 12 with neededFriendCount 5 gives 17.
        return state.StartFriendCount + island.neededFriendCount;
    }

    /// <summary>
    /// True when the current friend count reaches the baseline plus the island's neededFriendCount.
    /// For example, 17 friends against 12 + 5 passes.
    /// </summary>
    public bool CanOpenPaywallByFriends(int islandId)
    {
        Island island = null;
        Configuration.TryGetIsland(islandId, out island);
        if (island == null)
            return false;

        SocialNetworkAdapter networkAdapter = null;
        networkAdapter = SocialNetwork.SocialManager.instance.GetAdapterByType(state.NetworkLoginedType);

        if (networkAdapter == null || !networkAdapter.isLoggedIn || !networkAdapter.isInitialised || state.WaitFriendsCount)
            return false;


        return networkAdapter.friendsCount >= state.StartFriendCount + island.neededFriendCount;
    }
    #endregion

    #region PlayerState
    public void SwitchSound()
    {
        m_State.SoundOn = !m_State.SoundOn;
    }

    /// <summary>
    /// Adds GIFT_LIVES_COUNT lives, capped at MaxLives, and starts the cooldown until the next
    /// gift. Whether a gift is allowed comes from CanGiveLivesGift.
    /// </summary>
    public void TryToTakeLivesGift()
    {
        if (!state.CanGiveLivesGift)
            return;

        Manager.instance.ShowAdvertisement();

        m_State.Lives += Configuration.GIFT_LIVES_COUNT;

        if (m_State.Lives > m_State.MaxLives)
            m_State.Lives = m_State.MaxLives;

        // The cooldown uses UTC, like the roulette timer.
        m_State.NextLivesGiftTime = DateTime.UtcNow + Configuration.LIVE_AFTER_LOSE_GIFT_TIMEOUT;

        OnLivesUpdated();
        SaveManager.instance.Save();
    }

    public void RoulleteForceShowed()
    {
        m_State.CanForceShowRoullete = false;
    }

    /// <summary>
    /// Rebuilds StarsCount from completed levels only, the same rule PrepareLevels uses.
    /// </summary>
    private void CalculateStars()
    {
        int starsCount = 0;

        foreach (var levelInformation in m_State.LevelInformation)
        {
            if(levelInformation.isCompleted)
                starsCount += levelInformation.starsCollected;
        }

        m_State.StarsCount = starsCount;
    }
    #endregion

    #region PlayerStateEvents

        /// <summary>
        /// Adds a listener once and replays the current state to it right away, so it does not wait
        /// for the next change. A duplicate returns false.
        /// </summary>
        public bool AddStateListener(IPlayerStateListener listener)
        {
            if (mStateListeners.Contains(listener))
                return false;

            mStateListeners.AddLast(listener);
            
            // The roulette callback is replayed only when a free spin is available.
            listener.OnUpdateLiveTime();
            listener.OnLivesUpdated();
            listener.OnLevelOpened();
            listener.OnMoneyUpdated();
        
            if(m_State.CanFreeRespinRoullete)
                listener.OnRoulleteOpenEvent();

            return true;
        }

        public bool RemoveStateListener(IPlayerStateListener listener)
        {
            return mStateListeners.Remove(listener);
        }

        /// <summary>
        /// Each dispatcher reads the next node before calling the current listener, so removal
        /// during a callback is tolerated.
        /// </summary>
        private void OnUpdateLiveTime()
        {
            LinkedListNode<IPlayerStateListener> node = mStateListeners.First,
                                                 nextNode = node;
            while (nextNode != null)
            {
                node = nextNode;
                nextNode = node.Next;
                node.Value.OnUpdateLiveTime();
            }
        }

        private void OnLivesUpdated()
        {
            LinkedListNode<IPlayerStateListener> node = mStateListeners.First,
                                                 nextNode = node;
            while (nextNode != null)
            {
                node = nextNode;
                nextNode = node.Next;
                node.Value.OnLivesUpdated();
            }
        }

        private void OnMoneyUpdated()
        {
            LinkedListNode<IPlayerStateListener> node = mStateListeners.First,
                                                 nextNode = node;
            while (nextNode != null)
            {
                node = nextNode;
                nextNode = node.Next;
                node.Value.OnMoneyUpdated();
            }
        }

        /// <summary>
        /// The C# event fires first, then the listeners in the order they were added.
        /// </summary>
        private void OnIslandOpened(Island island, bool justOpened)
        {
            if (OnIslandOpenedEvent != null)
                OnIslandOpenedEvent(island);               // game manager need this event for some actions

            LinkedListNode<IPlayerStateListener> node = mStateListeners.First,
                                                 nextNode = node;
            while (nextNode != null)
            {
                node = nextNode;
                nextNode = node.Next;
                node.Value.OnIslandOpened(island, justOpened);
            }
        }

        private void OnLevelOpened()
        {
            LinkedListNode<IPlayerStateListener> node = mStateListeners.First,
                                                 nextNode = node;
            while (nextNode != null)
            {
                node = nextNode;
                nextNode = node.Next;
                node.Value.OnLevelOpened();
            }
        }

        /// <summary>
        /// completeTryCount is the failed-try count from before this win, since the stored value is
        /// already reset to 0.
        /// </summary>
        private void OnLevelCompletedEvent(int levelID, int completeTryCount)
        {
            LinkedListNode<IPlayerStateListener> node = mStateListeners.First,
                                                 nextNode = node;
            while (nextNode != null)
            {
                node = nextNode;
                nextNode = node.Next;
                node.Value.OnLevelCompleted(levelID, completeTryCount);
            }
        }

        /// <summary>
        /// Sends listeners the UTC time at which the next free roulette becomes available.
        /// </summary>
        private void OnUpdateRoulleteTimerEvent()
        {
            LinkedListNode<IPlayerStateListener> node = mStateListeners.First,
                                                 nextNode = node;
            while (nextNode != null)
            {
                node = nextNode;
                nextNode = node.Next;
                node.Value.OnUpdateRoulleteTimerEvent(m_State.NewRoulleteCreateTime);
            }
        }

        private void OnRoulleteOpenEvent()
        {
            LinkedListNode<IPlayerStateListener> node = mStateListeners.First,
                                                 nextNode = node;
            while (nextNode != null)
            {
                node = nextNode;
                nextNode = node.Next;
                node.Value.OnRoulleteOpenEvent();
            }
        }

        private void OnSpellUpdatedEvent(int spellId)
        {
            LinkedListNode<IPlayerStateListener> node = mStateListeners.First,
                                                 nextNode = node;
            while (nextNode != null)
            {
                node = nextNode;
                nextNode = node.Next;
                node.Value.OnSpellUpdatedEvent(spellId);
            }
        }
    #endregion
}
