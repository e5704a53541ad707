/*
 * Controls the destroyer gem's show and hide effects, its create sound, and particles sent from
 * its cell to every destroyed cell. On adding, a queue ticket gates the show animation, whose
 * speed is scaled to the given duration; afterwards the sorting orders are reset and the ticket is
 * released. On unite, a second ticket is taken before the base unite coroutine runs. A particle is
 * then launched toward each destroyed point, and the hide animation plays under that second
 * ticket. Moving-end and teleport-end hooks do nothing, and teleporting shrinks the container to
 * zero, moves the gem to its model cell, and grows it back.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class DestroyerGemViewController : GemViewController
{
    [Header("Destroyer Gem Params")]
    public Animator destroyerGemAnimator;
    public Animation destroyerGemFxAnimation;
    public string showAnimationName;
    public string hideAnimationName;
    public GameObject fxContainer;
    public SpriteRenderer centerRenderer;
    public SpriteRenderer whirpoolRenderer;
    public ParticleSystem destroyOtherParticleSystem;
    public AudioClip destroyerCreateClip;
    public string centerShowSpriteName = "fx_destroyer_create_glow";
    public string WhirpoolShowSpriteName = "fx_destroyer_create";
    public float moveDuration = 0.3f;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void UpdateView()
    {
        // Does not call the base view update; it only sets sprites, and returns early while the
        // model or picker is missing.
        if (model == null || spritePicker == null)
        {
            return;
        }
        spritePicker.SetSpriteByName(centerShowSpriteName, centerRenderer);
        spritePicker.SetSpriteByName(WhirpoolShowSpriteName, whirpoolRenderer);
        // The main renderer gets the regular gem sprite for the model's gem index but starts
        // hidden; within this class only CanEnableGem activates it again.
        _spritePicker.SetSpriteByName(String.Format("Gem_{0}_1", model.GemIndex()), GemMainRenderer);
        GemMainRenderer.gameObject.SetActive(false);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (destroyerGemFxAnimation != null)
        {

            destroyerGemFxAnimation.Stop();
            LinkedList<string> list = new LinkedList<string>();
            foreach (AnimationState item in destroyerGemFxAnimation)
            {
                list.AddLast(item.clip.name);
            }

            foreach (string item in list)
            {
                destroyerGemFxAnimation.RemoveClip(item);
            }
            list.Clear();
        }
    }
    #region Start of life animation

    protected override void OnAddingStarted(float duration)
    {
        // The sound plays at once, while the show animation waits for this ticket's turn.
        int ticket = mEventManager.SubscribeToEventQueue();
        SoundManager.instance.PlayOneShot(aSource, destroyerCreateClip);
        StartCoroutine(OnDestroyerShowing(duration, ticket));
    }
    private void CanEnableGem()
    {
        GemMainRenderer.gameObject.SetActive(true);
        destroyerGemAnimator.SetBool("IsSuperGem", true);
    }

    private IEnumerator OnDestroyerShowing(float duration, int eventTicket)
    {
        while (!mEventManager.CanStart(eventTicket))
        {
            yield return null;
        }
        fxContainer.SetActive(true);
        // Speed is the reciprocal of the duration, so with a duration of 0.5 the clip plays at
        // twice its normal rate.
        destroyerGemFxAnimation[showAnimationName].speed = 1f / duration;
        destroyerGemFxAnimation.Play(showAnimationName);
        while (destroyerGemFxAnimation.IsPlaying(showAnimationName))
        {
            yield return null;
        }

        fxContainer.SetActive(false);

        mEventManager.UnsubscribeFromEventQueue(eventTicket);
        // The sorting orders are restored only after the show effect ends, keeping the add
        // renderer one layer above the main renderer.
        GemMainRenderer.sortingOrder = defaultLayerNumber;
        GemAddRenderer.sortingOrder = defaultLayerNumber + 1;
    }
    #endregion

    #region activation animation
    protected override IEnumerator OnStartingUnite(float duration, int ticket)
    {
        // Taken before the base unite coroutine runs, and released only at the end of OnHidingFX.
        int fxticket = mEventManager.SubscribeToEventQueue();
        yield return StartCoroutine(base.OnStartingUnite(duration, ticket));

        DestroyerGem destGem = model as DestroyerGem;
        if (destGem == null)
        {
            yield break;
        }

        LinkedList<GamePoint> gemsPoint = destGem.allDestroyedPoints;
        if (gemsPoint == null)
        {
            yield break;
        }
        // Each non-null destroyed point gets its own particle, which starts at this gem's cell and
        // moves to that point over moveDuration.
        foreach (GamePoint gp in gemsPoint)
        {
            if (gp == null)
            {
                continue;
            }
            ParticleSystem ps = ((GameObject)Instantiate(destroyOtherParticleSystem.gameObject)).GetComponent<ParticleSystem>();
            ps.GetComponent<Renderer>().sortingOrder = 10;
            // Parenting to this gem's parent puts the particle in the same local space that
            // CalculateGemPosition returns positions for.
            ps.transform.parent = cachedTransform.parent;
            StepParticleController spc = ps.GetComponent<StepParticleController>();
            spc.transform.localScale = Vector3.one;
            spc.transform.localPosition = CalculateGemPosition(model.Point);
            // The target cell's local position is converted through the parent into world space
            // before it is passed to MoveToPoint.
            spc.MoveToPoint(spc.transform.parent.TransformPoint(CalculateGemPosition(gp)), moveDuration, true, null);


        }
        StartCoroutine(OnHidingFX(duration, fxticket));
    }

    private IEnumerator OnHidingFX(float duration, int ticket)
    {
        // Unlike the show effect, this does not wait on CanStart; the ticket only holds later
        // events until the hide clip stops.
        fxContainer.SetActive(true);
        destroyerGemFxAnimation[hideAnimationName].speed = 1f / duration;
        destroyerGemFxAnimation.Play(hideAnimationName);
        while (destroyerGemFxAnimation.IsPlaying(hideAnimationName))
        {
            yield return null;
        }

        fxContainer.SetActive(false);

        mEventManager.UnsubscribeFromEventQueue(ticket);
    }
    #endregion

    protected override void OnMovingIsEnded()
    {
        //do nothing
    }

    protected override IEnumerator OnTeleporting(float duration)
    {
        // Each half of the effect runs at 2 / duration per second: with a duration of 0.4 the
        // speed is 5, so a scale of 1 reaches 0 in about 0.2 s.
        float speed = 2f / duration;
        Vector3 scale = container.localScale;
        // Both axes shrink by the same amount each frame and are clamped at zero; the loop ends
        // once either axis reaches zero.
        while (scale.x > 0 & scale.y > 0)
        {
            float delta = Time.deltaTime * speed;
            scale.x -= delta;
            scale.x = scale.x < 0 ? 0 : scale.x;

            scale.y -= delta;
            scale.y = scale.y < 0 ? 0 : scale.y;

            container.localScale = scale;
            yield return null;
        }
        scale = Vector3.zero;
        container.localScale = scale;

        // The gem is moved to its new cell while it is invisible, so the jump cannot be seen.
        transform.localPosition = CalculateGemPosition(model.Point);
        // Growing stops once either axis reaches 1, and the scale is then set to exactly one.
        while (scale.x < 1 && scale.y < 1)
        {
            float delta = Time.deltaTime * speed;
            scale.x += delta;
            scale.x = scale.x > 1 ? 1 : scale.x;

            scale.y += delta;
            scale.y = scale.y > 1 ? 1 : scale.y;
            container.localScale = scale;
            yield return null;
        }
        container.localScale = Vector3.one;
    }
    protected override void OnTeleportingIsEnded()
    {
        //do nothing
    }
}
