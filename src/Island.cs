/*
 * Holds one map island's data: its level ids, map position, type and open/key flags. Only id,
 * isOpen and keyIsGiven are written by XmlSerializer, because every other public property is
 * marked XmlIgnore. The level ids are kept in a private array that is copied on write and on read.
 * Islands sort by id.
 */
using UnityEngine;
using System.Xml.Serialization;
using System;

public class Island: IComparable<Island>
{
    public Island()
    {
    }

    public Island(int id, int number, string name, IslandType type, int valueCount, int[] levelsId,
                  Vector2 position, int neededFriendCount, float blockedPosition)
    {
        this.id = id;
        this.number = number;
        this.name = name;
        this.type = type;
        this.valueCount = valueCount;
        this.levelsId = levelsId;
        this.position = position;
        this.neededFriendCount = neededFriendCount;
        this.blockedPosition = blockedPosition;
    }

    public int id { get; set; }
    [XmlIgnore]
    public int number { get; set; }
    public bool isOpen { get; set; }
    public bool keyIsGiven { get; set; }
    [XmlIgnore]
    public bool keyIsJustGiven { get; set; }
    [XmlIgnore]
    public string name { get; set; }
    [XmlIgnore]
    public IslandType type { get; private set; }
    [XmlIgnore]
    public int valueCount { get; private set; }
    [XmlIgnore]
    public Vector2 position { get; private set; }
    [XmlIgnore]
    public int neededFriendCount { get; set; }

    [XmlIgnore]
    public int[] levelsId
    {
        // Every read returns a new copy, so callers can't change the stored levels; the indexer,
        // GetNextLevelId and LevelsCount all read through this getter.
        get { return _levelsId == null ? null : _levelsId.Clone() as int[]; }
        private set
        {
            if (value == null)
            {
                _levelsId = value;
            }
            else
            {
                _levelsId = new int[value.Length];
                value.CopyTo(_levelsId, 0);
            }
        }
    }

    public int this[int index]
    {
        get
        {
            return levelsId[index];
        }
    }

    [XmlIgnore]
    public float blockedPosition { get; set; }

    private int[] _levelsId;

    public enum IslandType : byte
    {
        Default = 0,
        Paywall = 1
    }

    /// <summary>
    /// Returns the id after levelID in level order, or 0 if levelID is absent or last. For levels
    /// {5,7,9}, input 7 gives 9, while 9 gives 0 because the loop stops at the second-to-last
    /// index.
    /// </summary>
    public int GetNextLevelId(int levelID)
    {
        for (int i = 0; i < levelsId.Length - 1; i++)
        {
            if (levelsId[i] == levelID)
            {
                return levelsId[i + 1];
            }
        }
        return 0;
    }

    public int LevelsCount
    {
        get
        {
            return levelsId == null ? 0 : levelsId.Length;
        }
    }

    /// <summary>
    /// A null other sorts before this island. Otherwise the sign of the id difference decides the
    /// order: ids 3 and 5 give -2.
    /// </summary>
    public int CompareTo(Island other)
    {
        if (other == null)
        {
            return 1;
        }
        return id - other.id;
    }
}
