using UnityEngine;

/// <summary>
/// One row of the bonus-round condition panel: an icon for the goal (stars or stones), the progress
/// as "count/needed" and a done or not-done mark that appears with its animation in
/// ShowCompletition. A row with no condition is hidden.
/// </summary>
public class MiniGameConditionController : MonoBehaviour
{
    public UISprite iconSprite;
    public string starIconSpriteName;
    public string stoneIconSpriteName;

    public TextMesh countMesh;

    public UISprite completedSprite;
    public string completedSpriteName;
    public string incompletedSpriteName;

    public Animation completitionAnimation;

    private GameObject mCachedGameObject;
    public GameObject cachedGameObject
    {
        get
        {
            if (mCachedGameObject == null)
                mCachedGameObject = gameObject;
            return mCachedGameObject;
        }
    }

    public bool isBusy
    {
        get
        {
            return completitionAnimation.isPlaying;
        }
    }

    /// <summary>
    /// Progress is truncated to whole numbers, e.g. 2 of 3 stars shows "2/3". The mark is hidden
    /// here so it appears only with its animation.
    /// </summary>
    public void UpdateView(MatchThreeManager gm, LevelCondition condition)
    {
        if (gm == null || condition == null)
        {
            cachedGameObject.SetActive(false);
            return;
        }

        cachedGameObject.SetActive(true);

        iconSprite.spriteName = condition.type == LevelCondition.ConditionType.MiniGameStarCondition
            ? starIconSpriteName
            : stoneIconSpriteName;

        countMesh.text = string.Format("{0}/{1}", (int)condition.GetMiniGameCount(gm), (int)condition.power);

        completedSprite.spriteName = condition.IsConditionComplete(gm) ? completedSpriteName : incompletedSpriteName;
        completedSprite.cachedGameObject.SetActive(false);
    }

    public void ShowCompletition()
    {
        completedSprite.cachedGameObject.SetActive(true);
        completitionAnimation.Play();
    }
}
