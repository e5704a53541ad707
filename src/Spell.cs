/// <summary>
/// Base of the boosters ("spells"): the config data (id, kind, language keys, price, step refresh)
/// plus an action on the board. CreateSpell builds the subclass for the config "kind".
/// </summary>
public abstract class Spell
{
    /// <summary>
    /// The config "kind" value, cast through byte. Sprite names use the number, e.g. "spell_2_fg".
    /// </summary>
    public enum SpellKind : byte
    {
        CreateCandy = 0,
        RemoveCross = 1,
        ExplodeInRadius = 2,
        DestroyColor = 3,
    }

    /// <summary>
    /// What the player must pick before the spell acts.
    /// </summary>
    public enum SpellActivateParams : byte
    {
        DontNeedParameters,
        NeedOneGem,
        NeedTwoGems,
    }

    protected Spell(int spellID, string name, string description, int price, int spellRefresh)
    {
        id = spellID;
        Name = name;
        Description = description;
        Price = price;
        SpellRefresh = spellRefresh;
    }

    public int id { get; private set; }

    public SpellKind Kind { get; protected set; }

    /// <summary>
    /// Language key; "<Name>_using" is the key of the usage hint.
    /// </summary>
    public string Name { get; protected set; }

    /// <summary>
    /// Language key of the description.
    /// </summary>
    public string Description { get; protected set; }

    public int Price { get; protected set; }

    public int SpellRefresh { get; protected set; }

    public SpellActivateParams ActivateParameters { get; protected set; }

    /// <summary>
    /// The player's saved entry for this spell (free uses), set by PlayerManager; null until then.
    /// </summary>
    public SpellDescription spellDescription { get; set; }

    /// <summary>
    /// Returns null for an unknown kind, like LevelCondition.CreateCondition.
    /// </summary>
    public static Spell CreateSpell(int spellId, int kind, string name, string description, int price, int stepRefresh, float[] parameters)
    {
        switch ((SpellKind)(byte)kind)
        {
            case SpellKind.CreateCandy:
                return new CreateCandySpell(spellId, kind, name, description, price, stepRefresh, parameters);
            case SpellKind.RemoveCross:
                return new RemoveCrossSpell(spellId, kind, name, description, price, stepRefresh, parameters);
            case SpellKind.ExplodeInRadius:
                return new ExplodeInRadiusSpell(spellId, kind, name, description, price, stepRefresh, parameters);
            case SpellKind.DestroyColor:
                return new DestroyColorSpell(spellId, kind, name, description, price, stepRefresh, parameters);
        }
        return null;
    }

    /// <summary>
    /// A spell is a move: input stays locked until the board has settled after it.
    /// </summary>
    public virtual bool Activate(MatchThreeManager gm, params object[] parameters)
    {
        if (gm == null || gm.State == null)
        {
            return false;
        }
        gm.State.CanMoveNow = false;
        return true;
    }

    /// <summary>
    /// After the spell has taken its gems, the settle cycle goes on from the remove phase.
    /// </summary>
    public void Deactivate(MatchThreeManager gm)
    {
        if (gm == null || gm.State == null)
        {
            return;
        }
        gm.State.TickPhase = GameState.TickPhases.TickPhaseRemove;
    }

    public abstract Spell Copy();
}
