/*
 * Picks a completed or incompleted sprite depending on whether the manager can start the minigame,
 * keeps it hidden, and reveals it with an animation; isBusy is true while that animation plays.
 */
using UnityEngine;

public class MiniGameConditionResultController : MonoBehaviour
{
    public UISprite                 completedSprite;
    public string                   completedSpriteName;
    public string                   incompletedSpriteName;
    
    public Animation                completitionAnimation;

    public bool isBusy
    {
        get
        {
            return completitionAnimation.isPlaying;
        }
    }

    /// <summary>
    /// A null manager counts as not completed. The sprite is deactivated on every call.
    /// </summary>
    public void UpdateView(MatchThreeManager gm)
    {
        if (gm == null || !gm.CanStartMiniGame)
        {
            completedSprite.spriteName = incompletedSpriteName;
        }
        else
        {
            completedSprite.spriteName = completedSpriteName;
        }

        completedSprite.cachedGameObject.SetActive(false);
    }

    public void ShowCompletition()
    {
        completedSprite.cachedGameObject.SetActive(true);
        completitionAnimation.Play();
    }
}
