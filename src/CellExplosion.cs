/// <summary>
/// Outcome flags a cell reports after an explosion; each one starts false.
/// </summary>
public class CellExplosion {
    public bool NeedCheck { get; set; }
    public bool GemStayInField { get; set; }
    public bool StopExplodeCell { get; set; }

    public CellExplosion()
    {
    }
}
