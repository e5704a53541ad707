/// <summary>
/// A necessary condition that is met once time reaches zero, so the level is won by outlasting the
/// timer.
/// </summary>
public class GameWaitEndTimeCondition : LevelCondition
{
    public GameWaitEndTimeCondition()
        : base(LevelCondition.ConditionType.GameWaitEndTime, 0f, true, false, false)
    { }

    public override bool IsConditionComplete(MatchThreeManager gm)
    {
        // Skips the base check, unlike the other conditions.
        return gm.TimeToEnd <= 0f;
    }
}
