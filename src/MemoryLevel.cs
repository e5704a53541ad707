/*
 * Describes a memory level: its size, starting money, cost per step and a grid saying which cells
 * can hold cards.
 */
using UnityEngine;

public class MemoryLevel
{
    public MemoryLevel(int id, int moneyCount, int stepCost, int width, int height, bool[][] positions)
    {
        this.id = id;
        this.moneyCount = moneyCount;
        this.stepCost = stepCost;
        this.width = width;
        this.height = height;
        this.positions = positions;
    }

    /// <summary>
    /// A null source leaves every field at its default. The positions grid is shared with the
    /// source, not copied.
    /// </summary>
    public MemoryLevel(MemoryLevel other)
    {
        if (other == null)
            return;

        id = other.id;
        moneyCount = other.moneyCount;
        stepCost = other.stepCost;
        width = other.width;
        height = other.height;
        positions = other.positions;
    }

    private bool[][] positions;

    public int id { get; private set; }
    public int width { get; private set; }
    public int height { get; private set; }
    public int moneyCount { get; private set; }
    public int stepCost { get; private set; }

    /// <summary>
    /// The grid is indexed by x first and then y. A missing grid or an x or y past the end gives
    /// false.
    /// </summary>
    public bool CanUsePosition(int x, int y)
    {
        if (positions == null || x >= positions.Length || y >= positions[x].Length)
        {
            return false;
        }

        return positions[x][y];
    }
}
