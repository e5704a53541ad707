using System.Collections;
using UnityEngine;

/// <summary>
/// Full-screen picture behind the board: the island's background during a level, swapped for the
/// mini-game background when a mini-game starts.
/// </summary>
public class GameBackgroundUIController : ParentUIController
{
    public UITexture background;
    public GameObject minigameBackground;

    [Header("Animations")]
    public string MinigameShowName;

    public Texture Texture
    {
        get
        {
            return background.mainTexture;
        }
        set
        {
            background.mainTexture = value;
        }
    }

    /// <summary>
    /// Back to the level look: the island background on, the mini-game one off.
    /// </summary>
    public void ResetPanel()
    {
        background.gameObject.SetActive(true);
        minigameBackground.SetActive(false);
    }

    public void ShowMinigameBackground()
    {
        minigameBackground.SetActive(true);
        StartCoroutine(OnMinigameShowing());
    }

    /// <summary>
    /// The island background goes off only once the mini-game one has fully come in over it.
    /// </summary>
    private IEnumerator OnMinigameShowing()
    {
        if (!string.IsNullOrEmpty(MinigameShowName))
        {
            cachedAnimation.Play(MinigameShowName);

            while (cachedAnimation.IsPlaying(MinigameShowName))
            {
                yield return null;
            }
        }

        if (minigameBackground.activeSelf)
            background.gameObject.SetActive(false);
    }
}
