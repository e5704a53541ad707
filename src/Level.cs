/*
 * Holds one level's identity, progress, board data and conditions. SortConditions splits the
 * conditions into necessary, star and mini-game lists by each condition's flags. Only members
 * without XmlIgnore, such as Id and the progress fields, take part in XML serialization.
 * Completion and mini-game start require every condition in their list to agree. Stars count the
 * star conditions that grant one. Stone adding and step buying can be vetoed by any single
 * condition.
 */
using System.Xml.Serialization;
using System;
using System.Collections.Generic;
using UnityEngine;

public class Level
{
    #region Serialized fields

    [XmlIgnore]
    public LevelCondition[] conditions;

    #endregion //Serialized fields

    #region Constructors

    /// <summary>
    /// XmlSerializer needs this parameterless constructor. The derived lists stay empty until
    /// conditions are set and SortConditions is called.
    /// </summary>
    public Level()
    {}

    public Level(int id, LevelCondition[] conditions)
    {
        Id = id;
        this.conditions = conditions;
        // Sorting here keeps the three derived lists in step with the array. Changing the
        // conditions later needs another SortConditions call.
        SortConditions();
    }

    public Level(Level other)
    {
        if (other == null)
            return;

        Id = other.Id;
        levelNumber = other.levelNumber;
        islandNumber = other.islandNumber;
        width = other.width;
        height = other.height;
        miniIsCompleted = other.miniIsCompleted;
        if (other.conditions != null)
        {
            // The array is new, but its entries are the same condition objects. State changed on
            // one of them, such as power in DestroyCellCondition, is seen by both levels.
            conditions = new LevelCondition[other.conditions.Length];
            other.conditions.CopyTo(conditions, 0);
            SortConditions();
        }

        // Layers become a new list holding the same Cell arrays. Teleport cells are not copied.
        // isOpen, starsCollected, collectedScore, isCompleted and completeTryCount keep their
        // defaults.
        Gems.AddRange(other.Gems);
        Layers.AddRange(other.Layers);
    }

    #endregion //Constructors

    #region ignoring fields

    List<Cell[,]> _layers = new List<Cell[,]>();
    [XmlIgnore]
    public List<Cell[,]> Layers
    {
        get { return _layers; }
        private set { _layers = value; }
    }

    Dictionary<int, TeleportCell> _teleportCells = new Dictionary<int, TeleportCell>();
    [XmlIgnore]
    public Dictionary<int, TeleportCell> TeleportCells
    {
        get { return _teleportCells; }
        private set { _teleportCells = value; }
    }

    List<GamePoint> _gems = new List<GamePoint>();
    [XmlIgnore]
    public List<GamePoint> Gems
    {
        get { return _gems; }
        private set { _gems = value; }
    }

    LinkedList<LevelCondition> _necessaryConditions = new LinkedList<LevelCondition>();
    [XmlIgnore]
    public LinkedList<LevelCondition> necessaryConditions
    {
        get { return _necessaryConditions; }
    }

    LinkedList<LevelCondition> _starConditions = new LinkedList<LevelCondition>();
    [XmlIgnore]
    public LinkedList<LevelCondition> starConditions
    {
        get { return _starConditions; }
    }

    LinkedList<LevelCondition> _miniGameConditions = new LinkedList<LevelCondition>();
    [XmlIgnore]
    public LinkedList<LevelCondition> miniGameConditions
    {
        get { return _miniGameConditions; }
    }

    [XmlIgnore]
    public int miniLevelId
    {
        get
        {
            if (conditions == null)
                return 0;

            for (int i = 0; i < conditions.Length; i++)
            {
                if (conditions[i] == null)
                    continue;

                // The first MiniGameLevelCondition wins, and its power is truncated. A result of 0
                // means none was found.
                if (conditions[i].type == LevelCondition.ConditionType.MiniGameLevelCondition)
                    return (int)conditions[i].power;
            }
            return 0;
        }
    }

    #endregion //ignoring fields

    #region Custom properties

    public int Id { get; set; }
    [XmlIgnore]
    public int islandNumber { get; set; }
    [XmlIgnore]
    public int levelNumber { get; set; }
    [XmlIgnore]
    public int width { get; set; }
    [XmlIgnore]
    public int height { get; set; }
    public bool isOpen { get; set; }
    public bool miniIsCompleted { get; set; }
    public int starsCollected { get; set;}
    public int collectedScore { get; set; }
    public bool isCompleted { get; set; }

    public int completeTryCount { get; set; }

    [XmlIgnore]
    public int maxStarsCount
    {
        // Reflects the star list, so it is 0 until SortConditions has run.
        get { return starConditions.Count; }
    }

    #endregion //Custom properties

    #region Public methods

    public void SortConditions()
    {
        necessaryConditions.Clear();
        starConditions.Clear();
        miniGameConditions.Clear();

        if (conditions == null)
            return;

        for (int i = 0; i < conditions.Length; ++i)
        {
            if (conditions[i] == null)
                continue;

            // The flags are independent, so one condition can land in several lists or in none.
            if (conditions[i].isNecessary)
                necessaryConditions.AddLast(conditions[i]);

            if (conditions[i].isStarCondition)
                starConditions.AddLast(conditions[i]);

            if (conditions[i].isMiniGameCondition)
                miniGameConditions.AddLast(conditions[i]);
        }
    }


    public bool IsCanStartMiniGame(MatchThreeManager gm)
    {
        if (gm == null || gm.State == null)
            return false;

        foreach(LevelCondition c in miniGameConditions)
        {
            if (c == null)
                continue;

            // With an empty mini-game list, the mini-game can start whenever a state exists.
            if (c.IsConditionComplete(gm) == false)
                return false;
        }
        return true;
    }

    public int CalculateCollectedStars(MatchThreeManager gm)
    {
        if (gm == null || gm.State == null)
            return 0;

        // starsCollected is overwritten with this run's count as a side effect. For example, two
        // of three star conditions granting a star gives 2.
        starsCollected = 0;
        foreach (LevelCondition c in starConditions)
        {
            if (c != null && c.CanGiveStar(gm))
                starsCollected++;
        }
        return starsCollected;
    }

    public bool CheckConditionsComplete(MatchThreeManager gm)
    {
        // Only necessary conditions decide completion, and with none the level counts as complete.
        foreach (LevelCondition c in necessaryConditions)
        {
            if (c == null)
                continue;

            if (c.IsConditionComplete(gm) == false)
            {
                return false;
            }
        }
        return true;
    }

    public bool CanAddStone(MatchThreeManager gm)
    {
        if (conditions == null)
            return true;

        // Every condition, not just necessary ones, may veto a new stone. The first false stops
        // the scan.
        for (int i = 0; i < conditions.Length; ++i)
        {
            if (conditions[i] == null)
                continue;

            if (conditions[i].CanAddStone(gm) == false)
                return false;
        }
        return true;
    }

    public bool CanBuySteps(MatchThreeManager gm, bool afterGameOver)
    {
        if (conditions == null)
            return true;

        // Any single condition can forbid buying steps, while a null array allows it.
        foreach(LevelCondition lc in conditions)
        {
            if (lc == null)
                continue;
            if (lc.IsCanBuySteps(gm, afterGameOver) == false)
                return false;
        }
        return true;
    }

    public bool CanBuyStepsByAds(MatchThreeManager gm, bool afterGameOver)
    {
        if (conditions == null)
            return true;

        // Uses the same veto rule as CanBuySteps, but with the ad purchase check.
        foreach (LevelCondition lc in conditions)
        {
            if (lc == null)
                continue;
            if (lc.IsCanBuyStepsByAds(gm, afterGameOver) == false)
                return false;
        }
        return true;
    }

    #endregion //Public methods
}
