/// <summary>
/// The player's saved entry for one spell: the spell id and how many free uses are left. Public
/// fields and the empty constructor keep it XML-serializable.
/// </summary>
public class SpellDescription
{
    public int id;
    public int count;

    public SpellDescription()
    {
    }

    public SpellDescription(int id, int count)
    {
        this.id = id;
        this.count = count;
    }
}
