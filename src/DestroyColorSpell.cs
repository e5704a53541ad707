/*
 * Clears every gem that shares the chosen gem's color. Activate checks the chosen gem, asks the
 * manager for all gems of that color, reports the spell with that list, and then hands the same
 * list to removal before deactivating.
 */
using System.Collections.Generic;

public class DestroyColorSpell : Spell
{
    public DestroyColorSpell(int spellID, int spellKind, string name, string description, int price, int spellRefresh, float[] spellParams)
        : base(spellID, name, description, price, spellRefresh)
    {
        Kind = SpellKind.DestroyColor;
        ActivateParameters = SpellActivateParams.NeedOneGem;
    }

    public override bool Activate(MatchThreeManager gm, params object[] parameters)
    {
        Gem chosen = null;
        // This returns false before base.Activate runs in four cases: no argument, an argument
        // that is not a Gem, a gem with color index -1, or a stone gem.
        if (parameters.Length == 0 || (chosen = parameters[0] as Gem) == null || chosen.ColorIndex == -1 || chosen is StoneGem)
        {
            return false;
        }

        base.Activate(gm, parameters);

        LinkedList<Gem> gemsToRemove = gm.RemoveGemByColor(chosen.ColorIndex);

        // The spell is reported with the gem list before that same list goes to removal.
        gm.SpellActivated(Kind, chosen.Point, gemsToRemove);
        gm.ProcesRemovesBySpell(gemsToRemove);

        Deactivate(gm);
        return true;
    }

    public override Spell Copy()
    {
        return new DestroyColorSpell(id, (byte)Kind, Name, Description, Price, SpellRefresh, null);
    }
}
