using UnityEngine;

/// <summary>
/// Base for one level goal; the level's condition list is asked whether it is won, which stars it
/// earns, whether moves may be bought and whether a stone may drop.
/// </summary>
public abstract class LevelCondition {

    protected LevelCondition(ConditionType type, float power, bool isNecessary, bool isStarCondition, bool isMiniGameCondition) {
        this.type = type;
        this.power = power;
        this.isNecessary = isNecessary;
        this.isStarCondition = isStarCondition;
        this.isMiniGameCondition = isMiniGameCondition;
    }

    #region METHODS

    /// <summary>
    /// One shared instance serves every Empty condition, so it must hold no per-level state.
    /// </summary>
    private static LevelCondition _EMPTY = new EmptyLevelCondition();
    public static LevelCondition EMPTY {
        get {
            return _EMPTY;
        }
    }

    /// <summary>
    /// Создаёт условие.
    /// </summary>
    /// <param name="conditionType">Тип условия.</param>
    /// <param name="power">Параметр условия (количество очков, время для сËбора камня,
    /// шаг, в котором будет выбран пакет кнопок и т.п.)</param>
    /// <param name="isNecessary">Необходимо ли для прохождения в качестве звёздного
    /// условия.</param>
    /// <param name="isStarCondition">Звёздное условие (возможно получить столько звёзд за
    /// уровень, сколько было выполнено таких условий).</param>
    public static LevelCondition CreateCondition(ConditionType conditionType,
                                          float power,
                                          bool isNecessary,
                                          bool isStarCondition) {
        // A type with no case returns null, so callers must handle null when the enum grows.
        LevelCondition newCondition = null;
        switch (conditionType) {
        case ConditionType.Empty:
            // Empty returns the shared instance, not a new object.
            newCondition = EMPTY;
            break;
        case ConditionType.ScorePoints:
            newCondition = new ScorePointsCondition(power,
                                                    isNecessary,
                                                    isStarCondition);
            break;
        case ConditionType.BringDown:
            // Only the listed flags reach each constructor; for example BringDown ignores
            // isStarCondition.
            newCondition = new BrindDownStoneCondition(power, isNecessary);
            break;
        case ConditionType.DestroyJelly:
            newCondition = new DestroyJellyCondition(isNecessary);
            break;
        case ConditionType.CalcStep:
            newCondition = new CalculateStepCondition(power,
                                                      isNecessary,
                                                      isStarCondition);
            break;
        case ConditionType.CalcTime:
            newCondition = new CalculateTimeCondition(power,
                                                      isNecessary,
                                                      isStarCondition);
            break;
        case ConditionType.GemColorCount:
            newCondition = new GemColorCountCondition(power);
            break;
        case ConditionType.BuyStepEnablingCoeff:
            newCondition = new BuyStepEnablingCoefficientCondition(power);
            break;
        case ConditionType.BuyStepEnablingCount:
            newCondition = new BuyStepEnablingCountCondition(power);
            break;
        case ConditionType.StoneGemAdd:
            newCondition = new StoneGemAddCondition(power);
            break;
        case ConditionType.EnableTimeGems:
            newCondition = new EnableTimeGemsCondition();
            break;
        case ConditionType.EnableWater:
            newCondition = new EnableWaterCondition();
            break;
        case ConditionType.DestroySpecGemsOnGameComplete:
            newCondition = new EnableSpecGemExplosionOnEndCondition();
            break;
        case ConditionType.ScoreTime:
            newCondition = new ScoreTimeCondition(power,
                                                  isNecessary,
                                                  isStarCondition);
            break;
        case ConditionType.MiniGameStoneCondition:
            newCondition = new MiniGameStoneCondition(power);
            break;
        case ConditionType.MiniGameStarCondition:
            newCondition = new MiniGameStarCondition(power);
            break;
        case ConditionType.MiniGameEnableCondition:
            newCondition = new MiniGameEnableCondition(power);
            break;
        case ConditionType.MiniGameLevelCondition:
            newCondition = new MiniGameLevelCondition(power);
            break;
        case ConditionType.MiniGameMatchStepEndCondition:
            newCondition = new MiniGameMatchStepEndCondition();
            break;
        case ConditionType.MiniGameSetBonusPackCondition:
            newCondition = new MiniGameSetBonusPackCondition(power);
            break;
        case ConditionType.GameWaitEndTime:
            newCondition = new GameWaitEndTimeCondition();
            break;
        case ConditionType.BuyStepByAdsEnablingCount:
            newCondition = new BuyStepByAdsEnablingCountCondition(power);
            break;
        }
        return newCondition;
    }

    #endregion

    #region GETTERS_SETTERS

    /// <summary>
    /// Тип условия.
    /// </summary>
    public ConditionType type { get; private set; }

    /// <summary>
    /// Параметр условия (количество очков, время для сËбора камня,
    /// шаг, в котором будет выбран пакет кнопок и т.п.).
    /// </summary>
    public float power { get; protected set; }

    /// <summary>
    /// Необходимо ли для прохождения в качестве звёздного условия.
    /// </summary>
    public bool isNecessary { get; private set; }

    /// <summary>
    /// Звёздное условие (возможно получить столько звёзд за уровень,
    /// сколько было выполнено таких условий).
    /// </summary>
    public bool isStarCondition { get; private set; }

    /// <summary>
    /// Set only through the constructor; true for the mini-game star and stone goals.
    /// </summary>
    public bool isMiniGameCondition { get; private set; }
    #endregion

    #region VIRTUAL_METHODS

    /// <summary>
    /// Подготовка игрового менеджера (присвоение ему требуемых условию параметров.
    /// </summary>
    public virtual void PrepareGameManager(MatchThreeManager gm) {
    }

    /// <summary>
    /// Проверяет, выполнено ли условие.
    /// </summary>
    public virtual bool IsConditionComplete(MatchThreeManager gm) {
        // Every override calls this first, so a null manager always reads as not complete.
        if (gm == null) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Может ли данное условие принести звезду за прохождение уровня.
    /// </summary>
    public bool CanGiveStar(MatchThreeManager gm) {
        // Non-star conditions never give a star, even when complete.
        if (!isStarCondition) {
            return false;
        }
        if (gm == null) {
            return false;
        }
        return IsConditionComplete(gm);
    }

    /// <summary>
    /// Проверяет, можно ли купить ходы при данном кондишне.
    /// </summary>
    public virtual bool IsCanBuySteps(MatchThreeManager gm, bool afterGameOver) {
        // By default buying moves is allowed whenever a manager exists, before or after game over.
        if (gm == null) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Buying moves through ads is allowed by default only after game over.
    /// </summary>
    public virtual bool IsCanBuyStepsByAds(MatchThreeManager gm, bool afterGameOver) {
        if (gm == null) {
            return false;
        }
        return afterGameOver;
    }

    /// <summary>
    /// Проверяет, можно ли падать камню при данном условии.
    /// </summary>
    public virtual bool CanAddStone(MatchThreeManager gm) {
        // By default a stone may drop on every check.
        if (gm == null) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Rounds power*coefficient half-up to a whole number of steps: 100*0.125 = 12.5 gives 13,
    /// 100*0.12 = 12 stays 12.
    /// </summary>
    protected virtual int CalculateStepLimit(float coefficient) {
        float limitSteps = power*coefficient;
        // For negative products the float remainder is negative, so this rounding is meant for
        // non-negative values.
        float remainder = limitSteps%1;
        if (remainder >= 0.5f) {
            limitSteps += 1 - remainder;
        } else {
            limitSteps -= remainder;
        }
        return (int)limitSteps;
    }

    /// <summary>
    /// Progress shown for mini-game goals; zero for the rest.
    /// </summary>
    public virtual float GetMiniGameCount(MatchThreeManager gm) {
        return 0;
    }
    
    #endregion

    #region ENUMS
    /// <summary>
    /// Тип условия уровня.
    /// </summary>
    public enum ConditionType {
        /// <summary>
        /// Условие-пустышка.
        /// </summary>
        Empty,
        /// <summary>
        ///  Количество очков
        /// </summary>
        ScorePoints,
        /// <summary>
        /// Сбросить камень/камни.
        /// </summary>
        BringDown,
        /// <summary>
        /// Уничтожить дополнительные ячейки на поле.
        /// </summary>
        DestroyJelly,
        /// <summary>
        /// Рассчитать количество шагов до начала уровня.
        /// </summary>
        CalcStep,
        /// <summary>
        /// Рассчитать время до начала уровня.
        /// </summary>
        CalcTime,
        /// <summary>
        /// Сбор камней определённого цвета.
        /// </summary>
        GemColorCount,
        /// <summary>
        /// Покупка ходов определённым небольшим числом до игровой победы.
        /// </summary>
        BuyStepEnablingCoeff,
        /// <summary>
        /// Покупка ходов определённым числом до игровой победы.
        /// </summary>
        BuyStepEnablingCount,
        /// <summary>
        /// Камни добавляются каждые n ходов.
        /// </summary>
        StoneGemAdd,
        /// <summary>
        /// Камни-счётчики на поле.
        /// </summary>
        EnableTimeGems,
        /// <summary>
        /// Вода на поле.
        /// </summary>
        EnableWater,
        /// <summary>
        /// Взорвать спец. камни в конце игры.
        /// </summary>
        DestroySpecGemsOnGameComplete,
        /// <summary>
        /// Набрать очки за определённое время.
        /// </summary>
        ScoreTime,
        /// <summary>
        /// Собрать определённое числом камней с поля.
        /// </summary>
        MiniGameStoneCondition,
        /// <summary>
        /// Набрать определённое колво звёзд в режиме мини-игры.
        /// </summary>
        MiniGameStarCondition,
        /// <summary>
        /// Разрешить определённую мини-игру.
        /// </summary>
        MiniGameEnableCondition,
        /// <summary>
        /// Уровень мини-игры.
        /// </summary>
        MiniGameLevelCondition,
        /// <summary>
        /// Условие окончания по минигре по ходам.
        /// </summary>
        MiniGameMatchStepEndCondition,
        /// <summary>
        /// Установить пакет бонусов для мини-игры.
        /// </summary>
        MiniGameSetBonusPackCondition,
        /// <summary>
        /// Ждать конец времени
        /// </summary>
        GameWaitEndTime,
        /// <summary>
        /// Покупка ходов определённым числом до игровой победы для промо.
        /// </summary>
        BuyStepByAdsEnablingCount
    }
    #endregion
}
