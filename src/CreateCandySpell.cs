/// <summary>
/// A spell that asks for no gem parameters; Activate reports success without touching the manager,
/// and Copy builds a new instance from the same id, kind, name, description, price and refresh
/// values.
/// </summary>
public class CreateCandySpell : Spell
{
    public CreateCandySpell(int spellID, int spellKind, string name, string description, int price, int spellRefresh, float[] spellParams)
        : base(spellID, name, description, price, spellRefresh)
    {
        ActivateParameters = SpellActivateParams.DontNeedParameters;
    }

    public override bool Activate(MatchThreeManager gm, params object[] parameters)
    {
        return true;
    }

    private Gem ChooseGem(GameManager gm)
    {
        return null;
    }

    public override Spell Copy()
    {
        return new CreateCandySpell(id, (byte)Kind, Name, Description, Price, SpellRefresh, null);
    }
}
