/// <summary>
/// Only carries power; it adds no checks or manager setup.
/// </summary>
public class MiniGameLevelCondition : LevelCondition {

    public MiniGameLevelCondition(float power)
        : base(ConditionType.MiniGameLevelCondition, power, false, false, false) { }
}
