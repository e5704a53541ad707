/*
 * Shows hints repeatedly on a list of registered gems. Play starts a timer that first fires after
 * FIRST_HELP_OFFSET seconds. After that, Update calls EnableHint on each listed gem every
 * HELP_PERIOD seconds until Stop is called.
 */
using UnityEngine;
using System.Collections.Generic;

public class CombinationController : MonoBehaviour
{
    public const float FIRST_HELP_OFFSET = 5f;
    public const float HELP_PERIOD = 3f;

    public int hintCount;
    public float hintTime;
    public LinkedList<GemViewController> mGemControllers = new LinkedList<GemViewController>();

    private bool mHelpIsEnabled = false;
    private float mTimeToNextHelp = 0f;

    public bool isPlaying { get { return mHelpIsEnabled; } }

    void Update()
    {
        if(!mHelpIsEnabled)
        {
            return;
        }

        // The timer counts down by frame time and resets to HELP_PERIOD when it runs out, so with
        // the defaults hints fire 5, 8 and 11 seconds after Play.
        mTimeToNextHelp -= Time.deltaTime;
        if(mTimeToNextHelp > 0f)
        {
            return;
        }

        mTimeToNextHelp = HELP_PERIOD;
        EnableHintOnGems();
    }

    void EnableHintOnGems()
    {
        foreach (GemViewController gemController in mGemControllers)
        {
            // Null entries in the list are skipped.
            if(gemController == null)
                continue;

            gemController.EnableHint(hintCount, hintTime);
        }
    }

    public void AddGem(GemViewController gemController)
    {
        // Null and duplicate gems are ignored, so each gem gets at most one hint call per period.
        if (gemController == null ||
            mGemControllers.Contains(gemController))
        {
            return;
        }

        mGemControllers.AddLast(gemController);
    }

    public void RemoveAllGems()
    {
        mGemControllers.Clear();
    }

    /// <summary>
    /// Start helping
    /// </summary>
    public void Play()
    {
        mHelpIsEnabled = true;
        mTimeToNextHelp = FIRST_HELP_OFFSET;
    }

    /// <summary>
    /// Stop helping
    /// </summary>
    public void Stop()
    {
        // The timer is left as it is, but Play resets it, so after a restart the first hint again
        // waits the full offset.
        mHelpIsEnabled = false;
    }
}
