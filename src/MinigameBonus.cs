/*
 * A mini-game reward: its kind (money, energy or spell, numbered from 1), an id and a count, all
 * set only by the constructor.
 */
using UnityEngine;

public class MinigameBonus
{
    public enum BonusType : byte
    {
        money = 1,
        energy = 2,
        spell = 3
    }

    public MinigameBonus(BonusType type, int id, int count)
    {
        this.type = type;
        this.id = id;
        this.count = count;
    }

    public BonusType type { get; private set; }
    public int id { get; private set; }
    public int count { get; private set; }
}
