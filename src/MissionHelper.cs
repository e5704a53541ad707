using System.Collections.Generic;
using System.Text;

/// <summary>
/// Builds the goal text of a level from its necessary conditions, one line per goal. Every text is
/// formatted with {0} = the goal value and {1} = the move or time limit of the level.
/// </summary>
public static class MissionHelper
{
    public static string GenerateMissionText(LinkedList<LevelCondition> conditions)
    {
        if (conditions == null)
            return string.Empty;

        // The limit comes first, since a score goal reads differently with moves or with time.
        int limit = 0;
        bool isTimeLimit = false;
        bool hasLimit = false;
        foreach (LevelCondition condition in conditions)
        {
            if (condition == null)
                continue;

            if (condition.type == LevelCondition.ConditionType.CalcStep || condition.type == LevelCondition.ConditionType.CalcTime)
            {
                limit = (int)condition.power;
                isTimeLimit = condition.type == LevelCondition.ConditionType.CalcTime;
                hasLimit = true;
                break;
            }
        }

        StringBuilder text = new StringBuilder();
        foreach (LevelCondition condition in conditions)
        {
            if (condition == null)
                continue;

            string key = null;
            switch (condition.type)
            {
                case LevelCondition.ConditionType.ScorePoints:
                    key = !hasLimit ? PregamePanelUIController.SCORE_POINT
                        : PregamePanelUIController.SCORE_POINT + (isTimeLimit ? PregamePanelUIController.TIME_TASK : PregamePanelUIController.MOVE_TASK);
                    break;
                case LevelCondition.ConditionType.BringDown:
                    key = PregamePanelUIController.BRING_TO_BOTTOM_TASK;
                    break;
                case LevelCondition.ConditionType.DestroyJelly:
                    key = PregamePanelUIController.DESTROY_JELLY_TASK;
                    break;
            }

            if (key == null)
                continue;

            if (text.Length > 0)
                text.Append('\n');

            text.Append(string.Format(LanguageManager.GetLangString(key), (int)condition.power, limit));
        }

        return text.ToString();
    }
}
