/*
 * Removes gems around a chosen point within a radius read from the spell parameters. Activate
 * checks the chosen gem, gets the affected gems from the manager, reports them, passes them to
 * removal and deactivates the spell.
 */
using System.Collections.Generic;

public class ExplodeInRadiusSpell : Spell
{
    private int mExplodeRadius;

    public ExplodeInRadiusSpell(int spellId, int spellKind, string name, string description, int price, int spellRefresh, float[] spellParams)
        : base(spellId, name, description, price, spellRefresh)
    {
        Kind = SpellKind.ExplodeInRadius;

        // With null or empty parameters the radius stays 0 and ActivateParameters keeps the base
        // class value instead of NeedOneGem.
        if (spellParams == null || spellParams.Length == 0)
        {
            return;
        }

        // The float is truncated, so 2.7 gives a radius of 2.
        mExplodeRadius = (int)spellParams[0];
        ActivateParameters = SpellActivateParams.NeedOneGem;
    }

    public override bool Activate(MatchThreeManager gm, params object[] parameters)
    {
        Gem chosen = null;
        if (parameters.Length == 0 || (chosen = parameters[0] as Gem) == null)
        {
            return false;
        }

        base.Activate(gm, parameters);

        LinkedList<Gem> gemsToRemove = gm.ExplodeInRadius(chosen.Point, mExplodeRadius);
        gm.SpellActivated(Kind, chosen.Point, gemsToRemove);
        gm.ProcesRemovesBySpell(gemsToRemove);

        Deactivate(gm);
        return true;
    }

    public override Spell Copy()
    {
        // The radius goes back in as a one-element float array, so a copy keeps the same radius: 2
        // becomes 2f and then (int)2f = 2.
        return new ExplodeInRadiusSpell(id, (byte)Kind, Name, Description, Price, SpellRefresh, new float[] { mExplodeRadius });
    }
}
