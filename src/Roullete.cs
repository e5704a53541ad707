/*
 * A prize wheel. GenerateReward picks a cell at random, weighted by the probability of items that
 * are not yet taken. It caches that index until GetReward marks the item taken, so the two must be
 * called in that order. A bought respin reopens the wheel through OnRespinIsBought.
 * RecalculateValues scales down the last winner's weight and scales up the respin cost.
 */
using System;
using UnityEngine;

public class Roullete
{
    /// <summary>
    /// One Random is shared by every wheel.
    /// </summary>
    static System.Random _RAND = new System.Random();

    public int RespinCost { get; private set; }
    public int RespinMP { get; private set; }
    public float RespinPastProbMP { get; private set; }

    public bool rewardGeneratedPreviously { get; private set; } 

    public int RewardNumber;

    public int MaxItemsCount  { get; private set; }

    RoulleteItem[] _items;
    public RoulleteItem[] Items 
    { 
        get 
        { 
            return _items; 
        } 
        set 
        { 
            _items = value; 
        } 
    }
    
    public int takenItemsCount { get; private set; }

    public String Message;

    public bool _repeatRoulIsEnabled = true;
    public bool repeateRoulIsEnabled 
    {
        get
        {
            return _repeatRoulIsEnabled;
        }
        set
        {
            _repeatRoulIsEnabled = value;
        }
    }

    public Boolean canRoulNow = true;

    /// <summary>
    /// True while fewer items are taken than MaxItemsCount and repeating is enabled.
    /// </summary>
    public bool canRoulAgain
    {
        get { return takenItemsCount < MaxItemsCount && repeateRoulIsEnabled; }
    }

    public Roullete(int respinCost, int respinCostMultiplicator, float respinPastProbMP, int maxItemsCount)
    {
        // A wheel with zero or fewer items allowed can't be spun at all.
        canRoulNow = maxItemsCount > 0;
        RespinCost = respinCost;
        RespinMP = respinCostMultiplicator;
        RespinPastProbMP = respinPastProbMP;
        MaxItemsCount = maxItemsCount;
        takenItemsCount = 0;
    }

    public int GenerateReward()
    {
        // Repeated calls return the same index until GetReward clears the flag.
        if (rewardGeneratedPreviously)
        {
            return RewardNumber;
        }

        rewardGeneratedPreviously = true;

        // Next(1000) gives 0..999, so A is a percentage from 0.0 to 99.9.
        int wheelPosition = _RAND.Next(1000);

        float A = wheelPosition / 10f;
        float vPr = 0f;

        // A taken item weighs nothing, so it can't be drawn again.
        foreach (var roulleteItem in Items)
        {
            if (roulleteItem == null || roulleteItem.isTaken)
            {
                continue;
            }

            vPr += roulleteItem.probability;
        }

        if (vPr == 0)
        {
            RewardNumber = 0;
            return 0;
        }

        // The array holds running sums scaled to percent bounds. With weights 1, 0 and 3, the sums
        // are 1, 1, 4 and vPr is 4, giving bounds 25, 25, 100. A=10 picks index 0 and A=30 picks
        // index 2. A zero or taken cell repeats the previous bound, so it is never the first bound
        // above A.
        float[] sideProbarray = new float[Items.Length];

        for (int i = 0; i < sideProbarray.Length; i++)
        {
            sideProbarray[i] = ((Items[i] != null && !Items[i].isTaken ? Items[i].probability : 0) + (i == 0 ? 0 : sideProbarray[i - 1]));
        }

        for (int i = 0; i < sideProbarray.Length; i++)
        {
            sideProbarray[i] /= vPr / 100;
        }

        for (int i = 0; i < sideProbarray.Length; i++)
        {
            if (A < sideProbarray[i])
            {
                RewardNumber = i;
                return i;
            }
        }

        // Reached only if no bound exceeds A.
        RewardNumber = 0;
        return 0;
    }

    public RoulleteItem GetReward()
    {
        // Uses the index from the last GenerateReward: it marks that item taken, blocks spinning
        // until a respin and clears the cached draw.
        takenItemsCount++;
        Items[RewardNumber].isTaken = true;

        canRoulNow = false;
        rewardGeneratedPreviously = false;
        CheckAllProbabilities();

        return Items[RewardNumber];
    }

    public void OnRespinIsBought(bool isSuccessfull)
    {
        if (isSuccessfull)
        {
            canRoulNow = true;
        }
    }

    private void CheckAllProbabilities()
    {

        // If any untaken item still has positive weight, nothing changes. Otherwise every untaken
        // item gets weight 1, so later draws are uniform. Each item is cloned first so the
        // previous object is left unchanged.
        bool nextRandomProbIntervalNeeded = true;

        for (int i = 0; i < Items.Length; i++)
        {
            if (Items[i] == null)
            {
                continue;
            }

            if (Items[i].isTaken)
            {
                continue;
            }

            if (Items[i].probability > 0)
            {
                nextRandomProbIntervalNeeded = false;
                break;
            }
        }

        if (!nextRandomProbIntervalNeeded)
        {
            return;
        }

        for (int i = 0; i < Items.Length; i++)
        {
            if (Items[i] == null)
            {
                continue;
            }

            if (Items[i].isTaken)
            {
                continue;
            }

            Items[i] = Items[i].Clone() as RoulleteItem;
            Items[i].probability = 1;
        }
    }

    public int GetEmptyCellsBefore(int selectedNumber)
    {
        int res = 0;

        // Counts consecutive null or taken cells going backward from selectedNumber-1, wrapping
        // from 0 to the last cell. It stops at an available cell or on returning to
        // selectedNumber. With 5 cells, selected 2, and cells 1 and 0 taken while 4 is free, the
        // result is 2.
        for (int counter = (selectedNumber == 0 ? Items.Length : selectedNumber) - 1;
            counter >= 0 && counter < Items.Length && counter != selectedNumber;
            counter--)
        {
            if (Items[counter] != null && !Items[counter].isTaken)
            {
                break;
            }

            res++;
            if (counter == 0)
            {
                counter = Items.Length;
            }
        }

        return res;
    }

    public void RecalculateValues()
    {
        // The last winner is cloned before its weight is multiplied, and the respin cost grows by
        // RespinMP.
        Items[RewardNumber] = Items[RewardNumber].Clone() as RoulleteItem;
        Items[RewardNumber].probability *= RespinPastProbMP;
        RespinCost *= RespinMP;
    }

    public Roullete Copy()
    {
        // The copy keeps the costs, limits and flags, but has no Items, zero taken items and no
        // cached reward.
        var res = new Roullete(RespinCost, RespinMP, RespinPastProbMP, MaxItemsCount);
        res.repeateRoulIsEnabled = repeateRoulIsEnabled;
        res.canRoulNow = canRoulNow;
        return res;
    }
}
