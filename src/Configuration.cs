/*
 * Holds game-wide tuning values and lookup tables as static state, filled from parsed JSON trees.
 * ConfigurationFromFile reads the scalar settings under "data" and then hands the same root to one
 * parser per section: islands, spells, bonus packs, coin packs, roulette items, server, game,
 * bundles and notifications. LevelsFromFile builds the match-three, mini and memory levels. It
 * reads field sizes set by ConfigurationFromFile, and LinkData then needs both islands and levels,
 * so the three calls must run in that order. Several readers hand out fresh arrays or new objects,
 * while LEVELS returns the stored dictionary itself.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using com.drasara.core.assetBundle;
using com.drasara.notification;
using UnityEngine;

public class Configuration
{
    public static string VERSION { get; private set; }
    public static string APP_ID { get; private set; }
    /// <summary>
    /// Filled from "gems_color_count" by ConfigurationFromFile, like every property here whose
    /// private setter is called there.
    /// </summary>
    public static int GEMS_COLOR_COUNT { get; private set; }
    /// <summary>
    /// Default board size. GenerateLayer and GenerateTeleport use it for any level whose own width
    /// or height is not positive.
    /// </summary>
    public static int FIELD_WIDTH { get; private set; }
    public static int FIELD_HEIGHT { get; private set; }

    /// <summary>
    /// Fixed size of every memory level's grid. It must be set before ParseMemoryLevels runs,
    /// because that method sizes and reads each field with it.
    /// </summary>
    public static int MEMORY_FIELD_WIDTH { get; private set; }
    public static int MEMORY_FIELD_HEIGHT { get; private set; }

    public static int FOUR_IN_A_ROW_MULTIPLIER { get; private set; }
    public static int FIVE_IN_A_ROW_MULTIPLIER { get; private set; }
    public static int CROSS_MULTIPLIER { get; private set; }
    /// <summary>
    /// Unlike the neighbouring settings, these three point values have public setters, so code
    /// outside this class can change them after loading.
    /// </summary>
    public static int COLLECTED_POINTS_SMALL_VALUE { get; set; }
    public static int COLLECTED_POINTS_MEDIUM_VALUE { get; set; }
    public static int COLLECTED_POINTS_LARGE_VALUE { get; set; }
    /// <summary>
    /// The cell type value that marks a gem start position in level layers. It is set by
    /// ParseDefaultLevels rather than ConfigurationFromFile, and must be read before any layer is
    /// generated.
    /// </summary>
    public static int GEM_ID { get; private set; }
    
    public static float ADD_TIME_GEM_PROB { get; private set; }
    public static int ADD_AFTER_SECOND { get; private set; }
    public static int MAX_LIVES { get; private set; }
    public static int LIVE_RESTORE_COST { get; private set; }
    public static int LIVE_RESTORE_EXTEND_COST { get; private set; }
    public static int LIVE_EXTEND_COUNT { get; private set; }
    public static int LIVE_RESTORE_TIME { get; private set; }
    /// <summary>
    /// Declared as long but loaded through AsInt, so the value in the file is limited to the int
    /// range.
    /// </summary>
    public static long START_MONEY_COUNT { get; private set; }
    public static int PAYWALL_BUY_PRICE { get; private set; }
    public static int ADD_MOVES_COUNT { get; private set; }
    public static float ADD_TIME_COUNT { get; private set; }

    public static int ADD_MOVES_BY_ADS_COUNT { get; private set; }
    public static float ADD_BY_ADS_TIME_COUNT { get; private set; }

    public static int ADD_IN_GAME_COST { get; private set; }
    public static float SPELL_POINTS_COEFFICIENT { get; private set; }
    public static int MAX_STEP_TO_GEM_COUNT_BY_ITERATION { get; private set; }

    public static float DEFAULT_MAP_BLOCK_POSITION { get; private set; }

    //Post
    public static string POST_MAIL_ADDRESS { get; private set; }

    public static string MAIL_TOPIC { get; private set; }

    public static string MAIL_BODY { get; private set; }

    public static string OPEN_LINK_REAL { get; private set; }

    public static int COMPLETE_TRY_COUNT_BEFORE_SHARE { get; private set; }
    public static int VK_POST_LEVEL_PRICE { get; private set; }

    public static int FB_POST_LEVEL_PRICE { get; private set; }

    public static int VK_POST_ISLAND_PRICE { get; private set; }

    public static int FB_POST_ISLAND_PRICE { get; private set; }

    /// <summary>
    /// {0} takes the platform prefix "vk" or "fb" and {1} the language code. For example, "vk" with
    /// "ru" yields the key vk_post_level_ru under "data".
    /// </summary>
    private const string LEVEL_POST_TEMPLATE = "{0}_post_level_{1}";

    private const string ISLAND_POST_TEMPLATE = "{0}_post_island_{1}";

    private const string FRIENDS_POST_TEMPLATE = "{0}_post_friend_{1}";

    /// <summary>
    /// {0} receives the SystemLanguage enum name, for example open_link_real_German. The literal
    /// "Default" is used as a fallback key.
    /// </summary>
    private const string OPEN_LINK_TEMPLATE = "open_link_real_{0}";

    public static string VK_POST_LEVEL_TEXT { get; private set; }

    public static string FB_POST_LEVEL_TEXT { get; private set; }

    public static string VK_POST_ISLAND_TEXT { get; private set; }

    public static string FB_POST_ISLAND_TEXT { get; private set; }

    public static string VK_POST_FRIENDS_TEXT { get; private set; }

    public static string FB_POST_FRIENDS_TEXT { get; private set; }

    public static Com.Drasara.DwarfRush.Model.VkPlatform.VkPlatformBaseParams VK_PLATFORM_BASE_PARAMS { get; private set; }

    public static string VK_POST_IMAGE { get; private set; }

    //Roullete
    public static int ITEMS_ON_ROULLETE_COUNT { get; private set; }

    /// <summary>
    /// Built from hours, minutes and seconds in the "roullete_timeout" node; see
    /// ConfigurationFromFile for how the parts are combined.
    /// </summary>
    public static TimeSpan ROULETTE_TIMEOUT { get; private set; }

    public static TimeSpan LIVE_AFTER_LOSE_GIFT_TIMEOUT { get; private set; }

    public static int GIFT_LIVES_COUNT { get; private set; }

    public static int RESPIN_COST { get; private set; }

    public static float STARTING_WATER_FILL { get; private set; }

    #region Game

    public static float GAME_RUNNING_OUT_TIMER { get; private set; }
    public static float GAME_DEFAULT_UNIT_TIME { get; private set; }
    public static float GAME_DEFAULT_REAL_UNIT_TIME { get; private set; }

    public static float SPEC_CREATE_UNIT_TIME { get; private set; }
    public static float SPEC_CREATE_REAL_UNIT_TIME { get; private set; }

    public static float SPEC_DESTROY_UNIT_TIME { get; private set; }
    public static float SPEC_DESTROY_REAL_UNIT_TIME { get; private set; }


    public static int MOVE_SPEC_TRANSFROM_COST { get; private set; }

    #endregion

    #region Server
    public static int SERVER_REGISTER_TRY_COUNT { get; private set; }
    public static float SERVER_REGISTER_TRY_PAUSE { get; private set; }
    public static float SERVER_REGISTER_PAUSE { get; private set; }
    
    public static int SERVER_RESULT_SEND_MESSAGE_TRY_COUNT { get; private set; }
    public static float SERVER_RESULT_SEND_MESSAGE_TRY_PAUSE { get; private set; }
    public static float SERVER_RESULT_SEND_MESSAGE_MESSAGES_PAUSE { get; private set; }

    public static int SERVER_UPDATE_USER_MESSAGE_TRY_COUNT { get; private set; }
    public static float SERVER_UPDATE_USER_MESSAGE_WAIT_TIME { get; private set; }
    public static float SERVER_UPDATE_USER_PAUSE { get; private set; }

    public static int SERVER_GET_USERS_TRY_COUNT { get; private set; }
    public static float SERVER_GET_USERS_TRY_PAUSE { get; private set; }

    public static int SERVER_TIME_BETWEEN_LEVEL_UPDATE { get; private set; }

    #endregion

    #region Notification

    public static string DEFAULT_NOTIFICATION_TITLE { get; private set; }
    public static string DEFAULT_NOTIFICATION_TICKER { get; private set; }

    #endregion

    #region Settings

    /// <summary>
    /// Always returns false, whatever the device.
    /// </summary>
    public static bool CanUseEffectOnThisDevice()
    {
        return false;
    }

    #endregion


    /// <summary>
    /// Returns a new array on each read, so callers may reorder or resize it without touching the
    /// stored table. The RoulleteItem elements themselves are the stored instances. Before parsing,
    /// it returns an empty array.
    /// </summary>
    public static RoulleteItem[] ALL_ROULLETE_ITEMS
    {
        get
        {
            if (_ALL_ROULLETE_ITEMS == null) return new RoulleteItem[0];

            var items = new RoulleteItem[_ALL_ROULLETE_ITEMS.Length];
            _ALL_ROULLETE_ITEMS.CopyTo(items, 0);
            return items;
        }
    }

    private static RoulleteItem[] _ALL_ROULLETE_ITEMS;

    /// <summary>
    /// Unlike the other array getters, this returns null rather than an empty array when nothing
    /// has been parsed. Each element is the result of Clone, so callers get their own TimeValue
    /// objects.
    /// </summary>
    public static TimeValue[] TIME_VALUES
    {
        get
        {
            if (_TIME_VALUES == null)
                return null;

            var result = new TimeValue[_TIME_VALUES.Length];
            for (int i = 0; i < _TIME_VALUES.Length; i++)
            {
                result[i] = _TIME_VALUES[i].Clone() as TimeValue;
            }

            return result;
        }
    }

    private static TimeValue[] _TIME_VALUES;

    #region Islands

    /// <summary>
    /// Plain dictionary lookup by island id. On a miss, island is set to null and false is
    /// returned.
    /// </summary>
    public static bool TryGetIsland(int key, out Island island)
    {
        return mIslands.TryGetValue(key, out island);
    }

    /// <summary>
    /// Looks up the id one above islandId, so ids are expected to run consecutively. For example, 3
    /// looks up island 4, and the result is null when no such key exists.
    /// </summary>
    public static Island GetNextIsland(int islandId)
    {
        islandId++;
        Island result;
        TryGetIsland(islandId, out result);
        return result;
    }

    /// <summary>
    /// Returns the first island whose levelsId contains lid, skipping null islands and islands
    /// without a level list. The scan follows dictionary enumeration order, so if a level were
    /// listed by two islands, which one wins is not fixed by the code.
    /// </summary>
    public static Island GetIslandForLevel(int lid)
    {
        foreach (var island in mIslands.Values)
        {
            if (island == null || island.levelsId == null)
                continue;
            foreach (var levelId in island.levelsId)
            {
                if (levelId == lid)
                {
                    return island;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// The array is new, but it holds the same Island instances that are stored here.
    /// </summary>
    public static Island[] GetAllIslands()
    {
        Island[] islands = new Island[mIslands.Values.Count];
        mIslands.Values.CopyTo(islands, 0);
        return islands;
    }

    /// <summary>
    /// Finds the smallest key that maps to a non-null island and looks it up. For keys {2, 5, 7} it
    /// returns island 2. If every entry is null, or the dictionary is empty, minKey stays
    /// int.MaxValue and the lookup normally yields null.
    /// </summary>
    public static Island GetFirstIsland()
    {
        int minKey = int.MaxValue;

        foreach (var pair in mIslands)
        {
            if (pair.Key < minKey && pair.Value != null)
            {
                minKey = pair.Key;
            }
        }

        Island result;
        mIslands.TryGetValue(minKey, out result);
        return result;
    }

    /// <summary>
    /// Keyed by island_id. Filled by ParseIslands and read by the island helpers and LinkData.
    /// </summary>
    private static Dictionary<int, Island> mIslands = new Dictionary<int, Island>();

    #endregion

    #region Levels

    private static Dictionary<int, Level> _levels = new Dictionary<int, Level>();

    /// <summary>
    /// Exposes the live dictionary, so any change a caller makes, such as adding, removing or
    /// editing a Level, affects every later reader.
    /// </summary>
    public static Dictionary<int, Level> LEVELS
    {
        get { return _levels; }
    }

    #endregion

    #region MatchThreeMiniLevel

    private static Dictionary<int, Level> _MATCH_THREE_MINI_LEVEL = new Dictionary<int, Level>();

    /// <summary>
    /// A null stored value is treated the same as a missing id. On success, the caller receives a
    /// new Level constructed from the stored one, not the stored instance.
    /// </summary>
    public static bool TryGetMatchThreeMiniLevel(int id, out Level level)
    {
        Level result = null;
        _MATCH_THREE_MINI_LEVEL.TryGetValue(id, out result);
        if (result == null)
        {
            level = null;
            return false;
        }

        level = new Level(result);
       return true;
    }

    #endregion

    #region MemoryLevels

    private static Dictionary<int, MemoryLevel> _MEMORY_LEVELS = new Dictionary<int, MemoryLevel>();

    /// <summary>
    /// Same pattern as the mini levels: a miss or null entry returns false, and a hit returns a new
    /// MemoryLevel built from the stored one.
    /// </summary>
    public static bool TryGetMemoryLevel(int id, out MemoryLevel level)
    {
        MemoryLevel result = null;
        _MEMORY_LEVELS.TryGetValue(id, out result);
        if (result == null)
        {
            level = null;
            return false;
        }

        level = new MemoryLevel(result);
        return true;
    }

    #endregion

    #region Spells

    private static Dictionary<int, Spell> mSpells = new Dictionary<int, Spell>();

    /// <summary>
    /// Returns false both for an unknown id and for an id that maps to null. On success, spell is
    /// whatever Copy returns, never the stored object.
    /// </summary>
    public static bool TryGetSpell(int sid, out Spell spell)
    {
        spell = null;
        if (!mSpells.TryGetValue(sid, out spell))
        {
            return false;
        }
        if (spell == null)
        {
            return false;
        }

        spell = spell.Copy();

        return true;
    }

    /// <summary>
    /// Copies the dictionary values into a new array, then replaces each element with its Copy. The
    /// order is the dictionary's enumeration order.
    /// </summary>
    public static Spell[] GetAllSpells()
    {
        Spell[] spells = new Spell[mSpells.Values.Count];
        mSpells.Values.CopyTo(spells, 0);
        for (int i = 0; i < spells.Length; i++)
        {
            spells[i] = spells[i].Copy();
        }
        return spells;
    }

    /// <summary>
    /// Counts dictionary entries, including any whose value is null.
    /// </summary>
    public static int spellCount
    {
        get { return mSpells.Values.Count; }
    }

    #endregion

    #region Mini-game bonuses

    /// <summary>
    /// Keyed by pack id. Each value is the ordered bonus array read from the "pack" node.
    /// </summary>
    private static Dictionary<int, MinigameBonus[]> _MINIGAME_BONUSES = new Dictionary<int, MinigameBonus[]>();

    #endregion

    #region Coin packs

    /// <summary>
    /// Returns a fresh array on each read, sharing the stored CoinPack instances. Before
    /// ParseCoinPacks has run, it returns an empty array.
    /// </summary>
    public static CoinPack[] COIN_PACKS
    {
        get
        {
            if (_COIN_PACKS == null) return new CoinPack[0];

            CoinPack[] packs = new CoinPack[_COIN_PACKS.Length];
            _COIN_PACKS.CopyTo(packs, 0);
            return packs;
        }
    }

    private static CoinPack[] _COIN_PACKS;
    #endregion

    /// <summary>
    /// A missing pack id gives false and a null array. Otherwise the caller gets a new array
    /// holding the same MinigameBonus objects, so reordering it does not affect the stored pack.
    /// </summary>
    public static bool TryGetMinigameBonusPack(int packId, out MinigameBonus[] bonuses)
    {
        MinigameBonus[] pack;
        _MINIGAME_BONUSES.TryGetValue(packId, out pack);

        if (pack == null)
        {
            bonuses = null;
            return false;
        }

        bonuses = new MinigameBonus[pack.Length];
        pack.CopyTo(bonuses, 0);

        return true;
    }


    /// <summary>
    /// Looks up the bundle info by the string id read from "island_bundle_data". The {sassets}
    /// placeholder in the URL has already been expanded at parse time.
    /// </summary>
    public static bool TryGetBundleInfoByIslandBundleId(string islandBundleId, out BundleInfo value)
    {
        return _islandBundleIdToBundleInfo.TryGetValue(islandBundleId, out value);
    }

    public static bool TryGetNotificationDataByNotificationId(int notificationId, out NotificationData value)
    {
        return _notificationsIdToNotificationData.TryGetValue(notificationId, out value);
    }

    /// <summary>
    /// Returns a snapshot array in parse order, so later parsing does not change arrays already
    /// handed out.
    /// </summary>
    public static NotificationData[] GetAllNotifications()
    {
        return _notificationsList.ToArray();
    }

    /// <summary>
    /// Reads settings mostly from the "data" object, and sections from top-level keys. Besides its
    /// own properties, it sets static values on MatchThreeManager, Gem and Cell, so those classes
    /// see the file's values only after this call.
    /// </summary>
    public static void ConfigurationFromFile(SimpleJSON.JSONNode root)
    {
        // The cast to string reads the JSON value as text. The numeric settings below go through
        // AsInt and AsFloat instead.
        VERSION = (string) root["version"];
        // Only the "android" entry of app_id is read. The store links, coin shop and bundle data
        // below likewise use the android variants.
        APP_ID = (string) root["data"]["app_id"]["android"];
        MatchThreeManager.COMBINATION_MODIFICATOR_ITERATOR =
            root["data"]["combination_modificator_iterator"].AsInt;
        GEMS_COLOR_COUNT = root["data"]["gems_color_count"].AsInt;
        FIELD_WIDTH = root["data"]["field_w"].AsInt;
        FIELD_HEIGHT = root["data"]["field_h"].AsInt;
        MEMORY_FIELD_WIDTH = root["data"]["memory_field_w"].AsInt;
        MEMORY_FIELD_HEIGHT = root["data"]["memory_field_h"].AsInt;

        Gem.BASIC_POINTS = root["data"]["points"].AsInt;
        Cell.CELL_BASIC_POINTS = root["data"]["cell_basic_points"].AsInt;
        FOUR_IN_A_ROW_MULTIPLIER = root["data"]["four_row_multiplier"].AsInt;
        FIVE_IN_A_ROW_MULTIPLIER = root["data"]["five_row_multiplier"].AsInt;
        CROSS_MULTIPLIER = root["data"]["cross_multiplier"].AsInt;
        COLLECTED_POINTS_SMALL_VALUE = root["data"]["points_collected_small_value"].AsInt;
        COLLECTED_POINTS_MEDIUM_VALUE = root["data"]["points_collected_medium_value"].AsInt;
        COLLECTED_POINTS_LARGE_VALUE = root["data"]["points_collected_large_value"].AsInt;
        ADD_TIME_GEM_PROB = root["data"]["add_time_gem_drop_probabillty"].AsFloat;
        ADD_AFTER_SECOND = root["data"]["add_after_second"].AsInt;
        MAX_LIVES = root["data"]["max_lives"].AsInt;
        LIVE_RESTORE_COST = root["data"]["live_restore_cost"].AsInt;
        LIVE_RESTORE_EXTEND_COST = root["data"]["live_restore_extend_cost"].AsInt;
        LIVE_EXTEND_COUNT = root["data"]["live_extend_count"].AsInt;
        LIVE_RESTORE_TIME = root["data"]["live_restore_time"].AsInt;
        START_MONEY_COUNT = root["data"]["start_money_count"].AsInt;
        PAYWALL_BUY_PRICE = root["data"]["paywall_buy_price"].AsInt;
        ADD_MOVES_COUNT = root["data"]["add_moves_count"].AsInt;
        ADD_TIME_COUNT = root["data"]["add_time_count"].AsFloat;

        ADD_MOVES_BY_ADS_COUNT = root["data"]["add_moves_by_ads_count"].AsInt;
        ADD_BY_ADS_TIME_COUNT = root["data"]["add_time_by_ads_count"].AsFloat;

        ADD_IN_GAME_COST = root["data"]["add_in_game_cost"].AsInt;
        SPELL_POINTS_COEFFICIENT = root["data"]["spell_points_coefficient"].AsFloat;
        MAX_STEP_TO_GEM_COUNT_BY_ITERATION = root["data"]["max_step_to_gem_count_by_iteration"].AsInt;
        DEFAULT_MAP_BLOCK_POSITION = root["data"]["default_map_block_position"].AsFloat;
        COMPLETE_TRY_COUNT_BEFORE_SHARE = root["data"]["complete_try_count_before_share"].AsInt;
        POST_MAIL_ADDRESS = (string)root["data"]["post_mail_address"];
        MAIL_TOPIC = (string)root["data"]["mail_topic"];
        MAIL_BODY = (string)root["data"]["mail_body"];
        VK_POST_LEVEL_PRICE = root["data"]["vk_post_level_price"].AsInt;
        FB_POST_LEVEL_PRICE = root["data"]["fb_post_level_price"].AsInt;
        VK_POST_ISLAND_PRICE = root["data"]["vk_post_island_price"].AsInt;
        FB_POST_ISLAND_PRICE = root["data"]["fb_post_island_price"].AsInt;
        RESPIN_COST = root["data"]["respin_roullete_cost"].AsInt;

        // Turns an hours, minutes and seconds triple into a duration. new DateTime() has zero
        // ticks, so the ticks after the additions equal the total length. For example, hours 1,
        // minutes 30 and seconds 15 give 1:30:15. A total below zero would fall under DateTime's
        // minimum and throw.
        var timeout = root["data"]["roullete_timeout"];
        ROULETTE_TIMEOUT = TimeSpan.FromTicks(new DateTime().AddHours(timeout["hours"].AsInt).AddMinutes(timeout["minutes"].AsInt).AddSeconds(timeout["seconds"].AsInt).Ticks);

        // Same conversion as the roulette timeout, reusing the timeout variable for the gift node.
        timeout = root["data"]["live_after_lose_gift_timeout"];
        LIVE_AFTER_LOSE_GIFT_TIMEOUT =
            TimeSpan.FromTicks(
                new DateTime().AddHours(timeout["hours"].AsInt).AddMinutes(timeout["minutes"].AsInt).AddSeconds(
                    timeout["seconds"].AsInt).Ticks);
        GIFT_LIVES_COUNT = root["data"]["gift_lives_count"].AsInt;

        STARTING_WATER_FILL = root["data"]["starting_water_fill"].AsFloat;

        // Only Russian maps to "ru"; every other system language falls back to "en". This code
        // picks which localized post texts are read below.
        string language = null;
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Russian:
                language = "ru";
                break;

            default:
                language = "en";
                break;
        }

        // The whole "vk_platform_data" node is passed to the constructor, which reads its own
        // fields.
        VK_PLATFORM_BASE_PARAMS = new Com.Drasara.DwarfRush.Model.VkPlatform.VkPlatformBaseParams(root["data"]["vk_platform_data"]);

        VK_POST_IMAGE = (string)root["data"]["vk_post_image"];

        // Each post text key is built from a template, a platform prefix and the language code.
        // For example, FRIENDS_POST_TEMPLATE with "fb" and "en" reads fb_post_friend_en.
        VK_POST_LEVEL_TEXT = (string)root["data"][string.Format(LEVEL_POST_TEMPLATE, "vk", language)];
        FB_POST_LEVEL_TEXT = (string)root["data"][string.Format(LEVEL_POST_TEMPLATE, "fb", language)];
        VK_POST_ISLAND_TEXT = (string)root["data"][string.Format(ISLAND_POST_TEMPLATE, "vk", language)];
        FB_POST_ISLAND_TEXT = (string)root["data"][string.Format(ISLAND_POST_TEMPLATE, "fb", language)];
        VK_POST_FRIENDS_TEXT = (string)root["data"][string.Format(FRIENDS_POST_TEMPLATE, "vk", language)];
        FB_POST_FRIENDS_TEXT = (string)root["data"][string.Format(FRIENDS_POST_TEMPLATE, "fb", language)];
        ITEMS_ON_ROULLETE_COUNT = root["data"]["items_on_roullete_count"].AsInt;

        SimpleJSON.JSONNode storeLinksNode = null;
        storeLinksNode = root["data"]["android_store_link"];

        // Formatting an enum writes its name. A French device therefore asks for
        // "open_link_real_French", which goes beyond the ru/en split used for post texts.
        string openLink = string.Format(OPEN_LINK_TEMPLATE, Application.systemLanguage);

        string resultLink = (string)storeLinksNode[openLink];

        // A missing or empty language entry falls back to the "open_link_real_Default" entry in
        // the same store links node.
        if (string.IsNullOrEmpty(resultLink))
        {
            resultLink = (string)storeLinksNode[string.Format(OPEN_LINK_TEMPLATE, "Default")];
        }

        OPEN_LINK_REAL = resultLink;

        // LevelPositionHelper receives the whole root and reads its own part of it.
        LevelPositionHelper.PreparePositions(root);

        // These run after every scalar above is assigned. Each parser works on its own section of
        // root and writes only its own tables and properties.
        ParseAddTimeValue(root);
        ParseIslands(root);
        ParseSpells(root);
        ParseMiniGameBonuses(root);
        ParseCoinPacks(root);
        ParseRoulleteItems(root);
        ParseServer(root);
        ParseGame(root);
        ParseIslandBundleInfo(root);
        ParseNotifications(root);

    }

    /// <summary>
    /// Rebuilds the array from scratch on each call, so an empty "add_time_values" node leaves an
    /// empty array rather than null.
    /// </summary>
    private static void ParseAddTimeValue(SimpleJSON.JSONNode root)
    {
        _TIME_VALUES = new TimeValue[root["data"]["add_time_values"].Count];
        for (int i = 0; i < _TIME_VALUES.Length; i++)
        {
            int addtTime = root["data"]["add_time_values"][i]["added_time"].AsInt;
            float prob = root["data"]["add_time_values"][i]["probability"].AsFloat;

            // added_time is read as an int, and probability as a float in whatever scale the file
            // uses.
            _TIME_VALUES[i] = new TimeValue(addtTime, prob);
        }
    }

    /// <summary>
    /// Adds to the existing dictionary without clearing it. A repeated island_id replaces the
    /// earlier island, so the last one in the file wins.
    /// </summary>
    private static void ParseIslands(SimpleJSON.JSONNode root)
    {
        var node = root["islands"];
        for (int id = 0; id < node.Count; id++)
        {
            int islandId = node[id]["island_id"].AsInt;
            int islandNumber = node[id]["island_number"].AsInt;
            string islandName = (string)node[id]["island_name"];
            // island_type is stored as an int but narrowed through byte before the enum cast. With
            // default unchecked arithmetic, a value like 257 would become 1.
            int type = node[id]["island_type"].AsInt;
            int count = node[id]["value_count"].AsInt;

            var levels = node[id]["levels_id"];
            Vector2 position = new Vector2(node[id]["position"]["x"].AsFloat, node[id]["position"]["y"].AsFloat);
            int friendsCount = node[id]["friends_count"].AsInt;
            float blockPosition = node[id]["block_position"].AsFloat;
            int[] levelsId = new int[levels.Count];
            for (int j = 0; j < levels.Count; j++)
            {
                levelsId[j] = levels[j].AsInt;
            }

            // levelsId keeps the file's order. LinkData later numbers levels from that order.
            mIslands[islandId] = new Island(islandId, islandNumber, islandName, (Island.IslandType) (byte) type, count,
                levelsId, position,friendsCount,blockPosition);
        }
    }

    /// <summary>
    /// Spells are keyed by spell_id, with a later duplicate replacing an earlier one.
    /// Spell.CreateSpell chooses the concrete spell from kind, and params is passed as a float
    /// array of whatever length the file gives.
    /// </summary>
    private static void ParseSpells(SimpleJSON.JSONNode root)
    {
        var node = root["spells"];
        for (int i = 0; i < node.Count; i++)
        {
            int spellId = node[i]["spell_id"].AsInt;
            int kind = node[i]["kind"].AsInt;
            string name = (string)node[i]["name"];
            string description = (string)node[i]["description"];
            int price = node[i]["price"].AsInt;
            int stepRefresh = node[i]["step_refresh"].AsInt;
            var paramsNode = node[i]["params"];
            float[] parameters = new float[paramsNode.Count];
            for (int j = 0; j < parameters.Length; j++)
            {
                parameters[j] = paramsNode[j].AsFloat;
            }

            Spell spell = Spell.CreateSpell(spellId, kind, name, description, price, stepRefresh, parameters);
            mSpells[spellId] = spell;
        }
    }

    /// <summary>
    /// Reads the top-level "match_three_minigame_bonus_packs" array. Each pack keeps its bonuses in
    /// file order.
    /// </summary>
    private static void ParseMiniGameBonuses(SimpleJSON.JSONNode root)
    {
        var node = root["match_three_minigame_bonus_packs"];
        for (int i = 0; i < node.Count; i++)
        {
            int packId = node[i]["id"].AsInt;
            var bonuses = node[i]["pack"];
            MinigameBonus[] bonusPack = new MinigameBonus[bonuses.Count];
            for (int j = 0; j < bonusPack.Length; j++)
            {
                // The bonus type goes through byte before the enum cast, as island types do. The
                // id and count fields are passed as read.
                bonusPack[j] = new MinigameBonus((MinigameBonus.BonusType) (byte) bonuses[j]["type"].AsInt,
                    bonuses[j]["id"].AsInt, bonuses[j]["count"].AsInt);
            }
            // Add, unlike the indexer used by the other parsers, throws ArgumentException when
            // packId is already present, including a pack kept from an earlier call.
            _MINIGAME_BONUSES.Add(packId, bonusPack);
        }
    }

    private static void ParseCoinPacks(SimpleJSON.JSONNode root)
    {
        var packNode = root["coin_shop_android"];
        // The array is replaced on each call. CoinPack reads its own fields from each element
        // node.
        _COIN_PACKS = new CoinPack[packNode.Count];
        for (int i = 0; i < _COIN_PACKS.Length; i++)
        {
            _COIN_PACKS[i] = new CoinPack(packNode[i]);
        }
    }

    /// <summary>
    /// Replaces the stored roulette table with a new array in file order. The probability is read
    /// as an int.
    /// </summary>
    private static void ParseRoulleteItems(SimpleJSON.JSONNode root)
    {
        var itemNode = root["roullete_items"];

        _ALL_ROULLETE_ITEMS = new RoulleteItem[itemNode.Count];

        for (int i = 0; i < _ALL_ROULLETE_ITEMS.Length; i++)
        {
            RoulleteItem.ItemType type = (RoulleteItem.ItemType) (byte) itemNode[i]["type"].AsInt;
            int id = itemNode[i]["id"].AsInt;
            int thingId = itemNode[i]["thing_id"].AsInt;
            int count = itemNode[i]["count"].AsInt;
            int prob = itemNode[i]["probability"].AsInt;

            _ALL_ROULLETE_ITEMS[i] = new RoulleteItem(type, id, thingId, count, prob);
        }
    }

    /// <summary>
    /// Retry counts are read as ints, and pauses and wait times as floats. The units are whatever
    /// the consumers of these properties assume.
    /// </summary>
    private static void ParseServer(SimpleJSON.JSONNode root)
    {
        SERVER_REGISTER_TRY_COUNT = root["data"]["server"]["register_try_count"].AsInt;
        // The pause is read from "register_trying", not a key named after the property. The
        // result-send pause also uses a "trying" key.
        SERVER_REGISTER_TRY_PAUSE = root["data"]["server"]["register_trying"].AsFloat;
        SERVER_REGISTER_PAUSE = root["data"]["server"]["register_pause"].AsFloat;

        SERVER_RESULT_SEND_MESSAGE_TRY_COUNT = root["data"]["server"]["result_send_message_try_count"].AsInt;
        SERVER_RESULT_SEND_MESSAGE_TRY_PAUSE = root["data"]["server"]["result_send_message_trying"].AsFloat;
        SERVER_RESULT_SEND_MESSAGE_MESSAGES_PAUSE = root["data"]["server"]["result_send_message_pause"].AsFloat;

        SERVER_UPDATE_USER_MESSAGE_TRY_COUNT = root["data"]["server"]["update_user_message_try_count"].AsInt;
        SERVER_UPDATE_USER_MESSAGE_WAIT_TIME = root["data"]["server"]["update_user_message_wait_time"].AsFloat;
        SERVER_UPDATE_USER_PAUSE = root["data"]["server"]["update_user_pause"].AsFloat;

        SERVER_GET_USERS_TRY_COUNT = root["data"]["server"]["get_users_try_count"].AsInt;
        SERVER_GET_USERS_TRY_PAUSE = root["data"]["server"]["get_users_try_pause"].AsFloat;

        SERVER_TIME_BETWEEN_LEVEL_UPDATE = root["data"]["server"]["time_between_level_update"].AsInt;
    }

    /// <summary>
    /// Per-board timing values for the game, plus the cost of a spec transform move. All of them
    /// are read from data.game.
    /// </summary>
    private static void ParseGame(SimpleJSON.JSONNode root)
    {
        GAME_RUNNING_OUT_TIMER = root["data"]["game"]["running_out_timer"].AsFloat;
        GAME_DEFAULT_UNIT_TIME = root["data"]["game"]["default_unit_time"].AsFloat;
        GAME_DEFAULT_REAL_UNIT_TIME = root["data"]["game"]["default_real_unit_time"].AsFloat;
        SPEC_CREATE_UNIT_TIME = root["data"]["game"]["spec_create_unit_time"].AsFloat;
        SPEC_CREATE_REAL_UNIT_TIME = root["data"]["game"]["spec_create_real_unit_time"].AsFloat;
        SPEC_DESTROY_UNIT_TIME = root["data"]["game"]["spec_destroy_unit_time"].AsFloat;
        SPEC_DESTROY_REAL_UNIT_TIME = root["data"]["game"]["spec_destroy_real_unit_time"].AsFloat;
        MOVE_SPEC_TRANSFROM_COST = root["data"]["game"]["spec_transform_cost"].AsInt;
    }

    /// <summary>
    /// Maps island_bundle_id to its URL, version and resource flag. A repeated id keeps the last
    /// entry.
    /// </summary>
    private static Dictionary<string, BundleInfo> _islandBundleIdToBundleInfo = new Dictionary<string, BundleInfo>();
    private static void ParseIslandBundleInfo(SimpleJSON.JSONNode root)
    {
        // Only the android list of island bundles is read.
        var islandBundleData = root["island_bundle_data"]["android"];

        for (int i = 0, imax = islandBundleData.Count; i < imax; i++)
        {
            string islandBundleId = (string)islandBundleData[i]["island_bundle_id"];
            string bundleUrl = (string)islandBundleData[i]["bundle_url"];
            // The literal {sassets} in a URL is replaced with Unity's streaming assets path, so
            // bundle URLs can point inside the app package.
            bundleUrl = bundleUrl.Replace("{sassets}", UnityEngine.Application.streamingAssetsPath);
            int bundleVersion = islandBundleData[i]["bundle_version"].AsInt;
            bool isResource = islandBundleData[i]["is_resource"].AsBool;

            _islandBundleIdToBundleInfo[islandBundleId] = new BundleInfo(bundleUrl, bundleVersion, isResource);
        }
    }

    /// <summary>
    /// Indexed by notification id. A repeated id replaces the earlier entry here.
    /// </summary>
    static Dictionary<int, NotificationData> _notificationsIdToNotificationData = new Dictionary<int, NotificationData>();
    /// <summary>
    /// Keeps every parsed entry in file order and is never cleared. A repeated id therefore appears
    /// in this list twice while the dictionary keeps one.
    /// </summary>
    static List<NotificationData> _notificationsList = new List<NotificationData>();
    /// <summary>
    /// Reads the default ticker and title keys, then builds one NotificationData per item in
    /// "local_notifications".
    /// </summary>
    private static void ParseNotifications(SimpleJSON.JSONNode root)
    {

        DEFAULT_NOTIFICATION_TICKER = (string) root["data"]["notification_ticker_key"];
        DEFAULT_NOTIFICATION_TITLE = (string) root["data"]["notification_title_key"];

        var notifications = root["local_notifications"];
        var notificationsMax = notifications.Count;
        Type type = typeof (NotificationData.AddIntervalType);
        Type repeatTimeType = typeof (NotificationData.RepeatIntervalType);

        for (int i = 0; i < notificationsMax; i++)
        {
            var notificationId = notifications[i]["notification_id"].AsInt;
            var addIntervalTypeString = (string) notifications[i]["add_interval_type"];
            var interval = notifications[i]["add_interval_time"].AsInt;
            var repeatIntervalTypeString = (string) notifications[i]["repeat_interval"];
            var body = (string) notifications[i]["body"];
            var title = (string) notifications[i]["title"];
            var ticker = (string) notifications[i]["ticker"];

            // Enum.Parse matches the name case-sensitively, and throws for a null or unknown
            // string. The boxed result is unboxed as byte, which works only while these enums use
            // byte as their underlying type.
            NotificationData.AddIntervalType addIntervalType =
                (NotificationData.AddIntervalType) (byte) Enum.Parse(type, addIntervalTypeString);
            NotificationData.RepeatIntervalType repeatInterval = (NotificationData.RepeatIntervalType)(byte)Enum.Parse(repeatTimeType, repeatIntervalTypeString);
            var notificationData = new NotificationData(notificationId, addIntervalType, interval, body, title, ticker, repeatInterval);
            _notificationsIdToNotificationData[notificationId] = notificationData;
            _notificationsList.Add(notificationData);
        }
    }

    /// <summary>
    /// Must run after ConfigurationFromFile, because default and mini levels fall back to
    /// FIELD_WIDTH and FIELD_HEIGHT, and memory levels use the memory field size. Default levels go
    /// first, because they set GEM_ID, which GenerateLayer compares against for every level type.
    /// </summary>
    public static void LevelsFromFile(SimpleJSON.JSONNode root)
    {
        ParseDefaultLevels(root);
        ParseMatchThreeMiniLevels(root);
        ParseMemoryLevels(root);
    }

    private static void ParseDefaultLevels(SimpleJSON.JSONNode root)
    {
        // root is reassigned step by step to data and then data.levels, so the loop indexes the
        // levels array directly.
        root = root["data"];
        GEM_ID = root["gem_id"].AsInt;
        root = root["levels"];
        for (int i = 0; i < root.Count; i++)
        {
            // Each level's conditions are built first. Then width and height are read, and only
            // after that the layers, because the layer generators use those dimensions.
            Level level = new Level();
            level.Id = root[i]["id"].AsInt;
            var node = root[i]["conditions"];
            int count = node.Count;
            level.conditions = new LevelCondition[count];
            for (int j = 0; j < count; j++)
            {
                // The condition type is cast straight from int, without the byte narrowing used
                // for other enums. CreateCondition picks the condition class from it.
                level.conditions[j] = LevelCondition.CreateCondition(
                    (LevelCondition.ConditionType) node[j]["type"].AsInt,
                    node[j]["power"].AsFloat, node[j]["is_necessary"].AsBool, node[j]["star_condition"].AsBool);
            }
            level.width = root[i]["width"].AsInt;
            level.height = root[i]["height"].AsInt;
            var layers = root[i]["layers"];
            for (int j = 0; j < layers.Count; j++)
            {
                // Each layer node is either an ordinary cell layer, appended to level.Layers in
                // file order, or a teleport layer, which fills level.TeleportCells instead.
                if (!layers[j]["teleport_layer"].AsBool)
                {
                    GenerateLayer(layers[j]["layer"], level);
                    continue;
                }
                GenerateTeleport(layers[j]["layer"], level);
            }
            // Sorting happens only once all conditions are in place. A repeated id replaces the
            // earlier level in the dictionary.
            level.SortConditions();
            _levels[level.Id] = level;
        }
    }



    /// <summary>
    /// Follows the same steps as ParseDefaultLevels but reads "match_3_mini_levels" and stores into
    /// the mini-level table. GEM_ID still comes from the default levels parsed before it.
    /// </summary>
    private static void ParseMatchThreeMiniLevels(SimpleJSON.JSONNode root)
    {
        root = root["data"];
        root = root["match_3_mini_levels"];
        for (int i = 0; i < root.Count; i++)
        {
            Level level = new Level();
            level.Id = root[i]["id"].AsInt;

            var node = root[i]["conditions"];
            int count = node.Count;
            level.conditions = new LevelCondition[count];
            for (int j = 0; j < count; j++)
            {
                level.conditions[j] = LevelCondition.CreateCondition(
                    (LevelCondition.ConditionType) node[j]["type"].AsInt,
                    node[j]["power"].AsFloat, node[j]["is_necessary"].AsBool, node[j]["star_condition"].AsBool);
            }
            level.width = root[i]["width"].AsInt;
            level.height = root[i]["height"].AsInt;
            var layers = root[i]["layers"];
            for (int j = 0; j < layers.Count; j++)
            {
                if (!layers[j]["teleport_layer"].AsBool)
                {
                    GenerateLayer(layers[j]["layer"], level);
                    continue;
                }
                GenerateTeleport(layers[j]["layer"], level);
            }
            level.SortConditions();
            _MATCH_THREE_MINI_LEVEL[level.Id] = level;
        }
    }

    /// <summary>
    /// Every memory level uses the global memory field size, with no per-level width or height. The
    /// id, money and step_cost values pass straight to the MemoryLevel constructor.
    /// </summary>
    private static void ParseMemoryLevels(SimpleJSON.JSONNode root)
    {
        root = root["data"];
        root = root["memory_levels"];

        for (int i = 0; i < root.Count; i++)
        {
            int id = root[i]["id"].AsInt;
            int cost = root[i]["money"].AsInt;
            int moveCost = root[i]["step_cost"].AsInt;

            var field = root[i]["field"];

            // cells is indexed [x][y], while the flat field array is row by row. With a width of
            // 4, field[5] is read into cells[1][1].
            bool[][] cells = new bool[MEMORY_FIELD_WIDTH][];

            int count = 0;
            for (int y = 0; y < MEMORY_FIELD_HEIGHT; ++y)
            {
                for (int x = 0; x < MEMORY_FIELD_WIDTH; ++x)
                {
                    // The inner column arrays are allocated during the first row. If
                    // MEMORY_FIELD_HEIGHT is zero, the loop never runs and every column stays
                    // null.
                    if (y == 0)
                    {
                        cells[x] = new bool[MEMORY_FIELD_HEIGHT];
                    }
                    cells[x][y] = field[count++].AsBool;
                }
            }

            MemoryLevel level = new MemoryLevel(id, cost, moveCost, MEMORY_FIELD_WIDTH, MEMORY_FIELD_HEIGHT, cells);
            _MEMORY_LEVELS[level.id] = level;
        }
    }

    /// <summary>
    /// Builds one cell grid indexed [x, y] from a flat row-major array. A level with both
    /// dimensions positive uses its own size; otherwise the global field size applies.
    /// </summary>
    private static void GenerateLayer(SimpleJSON.JSONNode layerNode, Level level)
    {
        int levelFieldWidth = FIELD_WIDTH;
        int levelFieldHeight = FIELD_HEIGHT;

        if (level.width > 0 && level.height > 0)
        {
            levelFieldWidth = level.width;
            levelFieldHeight = level.height;
        }

        Cell[,] layer = new Cell[levelFieldWidth, levelFieldHeight];
        for (int i = 0; i < levelFieldWidth; i++)
        {
            for (int j = 0; j < levelFieldHeight; j++)
            {
                // Row-major index: with a width of 9, the cell at x 2, y 3 comes from element 3 *
                // 9 + 2 = 29.
                int type = layerNode[j * levelFieldWidth + i].AsInt;
                // Gem start positions are collected in level.Gems in addition to being turned into
                // cells, so a gem cell is recorded in both places.
                if (type == GEM_ID)
                {
                    level.Gems.Add(new GamePoint(i, j));
                }
                // The cell type is narrowed through byte before the enum cast. A value above 255
                // would wrap around.
                Cell cell = Cell.GenerateCellByType(new GamePoint(i, j), (Cell.CellType) (byte) type);
                layer[i, j] = cell;
            }
        }
        level.Layers.Add(layer);
    }

    /// <summary>
    /// Nonzero values in a teleport layer name pairs, and zero means no teleport. The first cell
    /// found with a value creates a TeleportCell at that point. A later cell with the same value
    /// sets its TeleportPoint, and any further one overwrites it.
    /// </summary>
    private static void GenerateTeleport(SimpleJSON.JSONNode layerNode, Level level)
    {
        int levelFieldWidth = FIELD_WIDTH;
        int levelFieldHeight = FIELD_HEIGHT;

        if (level.width > 0 && level.height > 0)
        {
            levelFieldWidth = level.width;
            levelFieldHeight = level.height;
        }

        // Columns are the outer loop. Within a pair, the cell with the smaller x, or the smaller y
        // in the same column, becomes the TeleportCell's origin.
        for (int i = 0; i < levelFieldWidth; i++)
        {
            for (int j = 0; j < levelFieldHeight; j++)
            {
                int type = layerNode[j*(levelFieldWidth)+i].AsInt;
                if (type == 0)
                {
                    continue;
                }
                TeleportCell tmpCell;
                if (level.TeleportCells.TryGetValue(type, out tmpCell))
                {
                    tmpCell.TeleportPoint = new GamePoint(i, j);
                }
                else
                {
                    level.TeleportCells[type] = new TeleportCell(new GamePoint(i, j));
                }
            }
        }
    }

    /// <summary>
    /// Gives each level its 1-based position within its island's levelsId and that island's number.
    /// For example, the third id in the list gets levelNumber 3. Ids with no parsed level are
    /// skipped. A level listed by two islands ends up with whichever island the enumeration reaches
    /// last.
    /// </summary>
    public static void LinkData()
    {
        // Both dictionaries are created at declaration, so this guard only stops the method when a
        // field has been set to null.
        if (mIslands == null || LEVELS == null)
            return;
        Level lev = null;
        foreach (var island in mIslands)
        {
            if (island.Value == null || island.Value.levelsId == null)
                continue;
            for (int i = 0; i < island.Value.levelsId.Length; i++)
            {
                lev = null;
                LEVELS.TryGetValue(island.Value.levelsId[i], out lev);
                if (lev == null)
                    continue;
                lev.levelNumber = i + 1;
                lev.islandNumber = island.Value.number;
            }
        }
    }
}
