/*
 * Line gem view that adds an extra sprite and two line-hint renderers. It plays a show animation
 * once after the gem is added, queued behind its other animations by a fresh ticket. After that,
 * Update replays the animation at random intervals between minTimeBetweenHelp and
 * maxTimeBetweenHelp until merging starts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LineGemViewController : GemViewController
{
    [Header("Vertical Gem Config")]
    public string addictiveElementSpriteName;
    public SpriteRenderer firstLineHelpRenderer;
    public SpriteRenderer secondLineHelpRenderer;

    public Animation gemShowAnimation;

    private static string LINE_SHOW_SPRITE_NAME = "fx_line_create";

    private float mTimeToHelpShow;
    private bool mCanShowHelp;
    private bool mIsUniting;

    public float minTimeBetweenHelp = 3f;
    public float maxTimeBetweenHelp = 10f;

    protected override void Awake()
    {
        base.Awake();
        // Next works in hundredths of a second, so the defaults give 3.00 to 9.99 seconds, since
        // the upper bound is exclusive.
        mTimeToHelpShow = _RANDOM.Next((int)(minTimeBetweenHelp * 100), (int)(maxTimeBetweenHelp * 100)) * .01f;
    }

    protected override void Update()
    {
        if (!mCanShowHelp)
        {
            return;
        }
        // The countdown pauses while the show clip plays.
        if (gemShowAnimation.isPlaying)
        {
            return;
        }
        if (mTimeToHelpShow > 0)
        {
            mTimeToHelpShow -= Time.deltaTime;
            return;
        }
        else
        {
            gemShowAnimation.Play();
            // The next wait is drawn the same way as in Awake.
            mTimeToHelpShow = _RANDOM.Next((int)(minTimeBetweenHelp * 100), (int)(maxTimeBetweenHelp * 100)) * .01f;
        }
    }

    protected override void UpdateView()
    {
        // The base refresh runs first and may hide the gem; the extra sprites are set either way.
        base.UpdateView();
        spritePicker.SetSpriteByName(addictiveElementSpriteName, GemAddRenderer);
        spritePicker.SetSpriteByName(LINE_SHOW_SPRITE_NAME, firstLineHelpRenderer);
        spritePicker.SetSpriteByName(LINE_SHOW_SPRITE_NAME, secondLineHelpRenderer);
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        if (gemShowAnimation != null)
        {
            gemShowAnimation.Stop();
            LinkedList<string> clipsNames = new LinkedList<string>();
            // Names are collected before removal, for the same reason as in the base class.
            foreach (AnimationState state in gemShowAnimation)
            {
                clipsNames.AddLast(state.clip.name);
            }
            foreach (string name in clipsNames)
            {
                gemShowAnimation.RemoveClip(name);
            }
            clipsNames.Clear();
        }
    }

    protected override void OnAddingIsEnded()
    {
        // The ticket is taken while the adding ticket is still held, since the base coroutine
        // calls this hook before releasing its own.
        int eventTicket = mEventManager.SubscribeToEventQueue();
        StartCoroutine(OnHelpFirstShowing(eventTicket));
    }

    protected override void OnUnitingIsStarted()
    {
        // Stops random replays at once and keeps the first show from enabling them later.
        mIsUniting = true;
        mCanShowHelp = false;
    }

    private IEnumerator OnHelpFirstShowing(int eventTicket)
    {
        while (!mEventManager.CanStart(eventTicket))
        {
            yield return null;
        }
        gemShowAnimation.Play();
        while (gemShowAnimation.isPlaying)
        {
            yield return null;
        }
        // Random replays in Update begin only after the first show has finished, unless the piece
        // is already merging.
        mCanShowHelp = !mIsUniting;
        mEventManager.UnsubscribeFromEventQueue(eventTicket);
    }
}
