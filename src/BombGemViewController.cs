/*
 * Adds bomb visuals and sounds on top of the shared gem view. After the base view update it
 * assigns the bomb sprites and sets the glow overlay. The create sound plays when adding starts.
 * When adding ends, the bomb animation plays and a coroutine waits for its event-queue turn before
 * switching the glow animator to its created state. Activation and uniting both raise an explode
 * flag and fire the explode trigger, picking the big variant when the model's explode diameter
 * exceeds 3. When uniting ends, a queue ticket is held until OnExplodeEnd, the only code that
 * clears the flag.
 */
using UnityEngine;
using System.Collections;

public class BombGemViewController : GemViewController
{
    [Header("BombGem Parameters")]
    public SpriteRenderer bombShow;
    public Animation bombAnimation;
    public Animator bombGlowAnimator;
    public SpriteRenderer glowRenderer;
    public AudioClip bombCreateClip;
    private static string GEM_BOMB_SPRITE_NAME = "Gem_Bomb";
    private static string BOMB_SHOW_SPRITE_NAME = "Bomb_create";
    private static string GLOW_ANIMATOR_KEY = "IsCreated";
    private static string EXPLODE_IS_BIG_ANIMATOR_KEY = "IsBigExplodeEnabled";
    private static string EXPLODE_ANIMATOR_KEY = "OnExplode";

    /// <summary>
    /// True from the start of activation or uniting until OnExplodeEnd runs; while it stays true,
    /// WaitForExplodeEnd keeps its event ticket and later queued events wait.
    /// </summary>
    private bool mIsOnExplode;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void UpdateView()
    {
        base.UpdateView();

        spritePicker.SetSpriteByName(BOMB_SHOW_SPRITE_NAME, bombShow);
        spritePicker.SetSpriteByName(GEM_BOMB_SPRITE_NAME, GemAddRenderer);
        glowRenderer.material.SetFloat("_OverlayCoefficient", 1f);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (bombAnimation != null)
        {

            bombAnimation.Stop();
            System.Collections.Generic.LinkedList<string> list = new System.Collections.Generic.LinkedList<string>();
            // Clip names are gathered first and removed in a second pass, so RemoveClip only runs
            // after the enumeration of animation states has finished.
            foreach (AnimationState item in bombAnimation)
            {
                list.AddLast(item.clip.name);
            }

            foreach (string item in list)
            {
                bombAnimation.RemoveClip(item);
            }
            list.Clear();
        }
        bombGlowAnimator.enabled = false;
    }

    protected override void OnAddingStarted(float duration)
    {
        base.OnAddingStarted(duration);

        SoundManager.instance.PlayOneShot(aSource, bombCreateClip);
    }

    protected override void OnAddingIsEnded()
    {
        bombAnimation.Play();
        // The ticket makes the glow switch wait its turn behind earlier queued events;
        // OnBombShowing releases it right after setting the flag.
        int ticket = mEventManager.SubscribeToEventQueue();
        StartCoroutine(OnBombShowing(ticket));
    }

    private IEnumerator OnBombShowing(int eventTicket)
    {
        // Polls once per frame until the event queue lets this ticket start.
        while (!mEventManager.CanStart(eventTicket))
        {
            yield return null;
        }
        bombGlowAnimator.SetBool(GLOW_ANIMATOR_KEY, true);

        mEventManager.UnsubscribeFromEventQueue(eventTicket);
    }

    protected override void OnMovingIsEnded()
    {
        bombAnimation.Play();
    }

    protected override void OnTeleportingIsEnded()
    {
        bombAnimation.Play();
    }

    public override void StartActivateAnimation(float duration)
    {
        mIsOnExplode = true;
        TryToPlayUniteSound();

        BombGem model = this.model as BombGem;
        if (model != null)
        {
            // A diameter above 3 selects the big explosion: diameter 5 sets the flag true,
            // diameter 3 sets it false.
            bombGlowAnimator.SetBool(EXPLODE_IS_BIG_ANIMATOR_KEY, model.ExplodeDiameter > 3);
        }
        bombGlowAnimator.SetTrigger(EXPLODE_ANIMATOR_KEY);
    }

    protected override void OnUnitingIsStarted()
    {
        // Unlike activation, uniting first turns the created glow off before triggering the
        // explosion.
        bombGlowAnimator.SetBool(GLOW_ANIMATOR_KEY, false);
        mIsOnExplode = true;
        BombGem model = this.model as BombGem;
        if (model != null)
        {
            bombGlowAnimator.SetBool(EXPLODE_IS_BIG_ANIMATOR_KEY, model.ExplodeDiameter > 3);
        }
        bombGlowAnimator.SetTrigger(EXPLODE_ANIMATOR_KEY);
    }

    private void OnExplodeEnd()
    {
        mIsOnExplode = false;
    }

    protected override void OnUnitingIsEnded()
    {
        // The ticket stays subscribed until the explode flag drops, so events queued after it wait
        // for the explosion to finish.
        int ticketNumber = mEventManager.SubscribeToEventQueue();
        StartCoroutine(WaitForExplodeEnd(ticketNumber));
    }

    private IEnumerator WaitForExplodeEnd(int ticketNumber)
    {
        while (mIsOnExplode)
        {
            yield return null;
        }


        mEventManager.UnsubscribeFromEventQueue(ticketNumber);
    }

}
