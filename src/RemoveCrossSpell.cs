/*
 * Removes the whole row and column through a chosen gem. Activate builds a strong explosion over
 * those points, reports the gems found there, passes the explosion itself on for removal and
 * deactivates the spell.
 */
using System.Collections.Generic;

public class RemoveCrossSpell : Spell
{
    public RemoveCrossSpell(int spellID, int spellKind, string name, string description, int price, int spellRefresh, float[] spellParams)
        : base(spellID, name, description, price, spellRefresh)
    {
        Kind = SpellKind.RemoveCross;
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

        GemExplosion explosion = GenerateExplosion(gm, chosen.Point);
        // The gems listed with the spell are found from the same points that go to removal.
        LinkedList<Gem> gemsToRemove = gm.State.GetGemsInPoints(explosion.StrongExplosion);

        gm.SpellActivated(Kind, chosen.Point, gemsToRemove);
        gm.ProcesRemovesBySpell(explosion);

        Deactivate(gm);
        return true;
    }

    /// <summary>
    /// The row leaves out the chosen x and the column includes it, so the centre appears once. On
    /// an 8 by 8 field at (2,3) this gives 7 + 8 = 15 points. The column length comes from the
    /// field of Manager.instance.GameManager.
    /// </summary>
    private GemExplosion GenerateExplosion(MatchThreeManager gm, GamePoint point)
    {
        GemExplosion explosion = new GemExplosion(0);

        for (int i = 0; i < gm.State.Field.Width; i++)
        {
            if (i == point.x)
            {
                continue;
            }
            explosion.StrongExplosion.AddLast(new GamePoint(i, point.y));
        }

        for (int i = 0; i < Manager.instance.GameManager.State.Field.Height; i++)
        {
            explosion.StrongExplosion.AddLast(new GamePoint(point.x, i));
        }

        return explosion;
    }

    public override Spell Copy()
    {
        return new RemoveCrossSpell(id, (byte)Kind, Name, Description, Price, SpellRefresh, null);
    }
}
