/*
 * One wheel cell: reward kind, ids, count, draw weight and taken flag. Clone returns a new item
 * with the same six values, which Roullete uses before changing a weight. The constructor's
 * integer probability is stored as a float.
 */
using System;
using UnityEngine;

public class RoulleteItem: ICloneable
{
    public RoulleteItem()
    {
    }

    public RoulleteItem(ItemType itemType, int id, int thingId, int count, int probability)
    {
        this.itemType = itemType;
        this.id = id;
        this.thingId = thingId;
        this.count = count;
        this.probability = probability;
        isTaken = false;
    }

    public enum ItemType : byte
    {
        money = 1,
        energy = 2,
        spell = 3
    }
    
    public ItemType itemType { get; set; }
    public int id { get; set; }
    public int thingId { get; set; }
    public int count { get; set; }
    public float probability { get; set; }
    public bool isTaken { get; set; }

    #region ICloneable implementation

    public object Clone()
    {
        return new RoulleteItem()
        {
            probability = probability,
            itemType = itemType,
            id = id,
            count = count,
            thingId = thingId,
            isTaken = isTaken
        };
    }

    #endregion
}
