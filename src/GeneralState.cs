/// <summary>
/// Has no members; the constructor is empty.
/// </summary>
public class GeneralState
{
    /// <summary>
    /// Конструктор состояния
    /// </summary>
    public GeneralState()
    {
    }
}
