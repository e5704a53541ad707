/*
 * Draws a lava cell with main, back, shadow and glow sprites. It plays a create animation when
 * shown, then a glow at random intervals. On destroy it plays a sound, an animation and a particle
 * burst that outlives the cell. Show and destroy each wait their turn in the view's event queue.
 */
using System.Collections;

using UnityEngine;

public class LavaViewController : CellViewController
{
    [Header("Lava View Controller Params")]
    public AudioClip createClip;
    public AudioClip destroyClip;

    public ParticleSystem destroyParticleSystem;
    public string particlesLayerName;

    public SpriteRenderer MainDraw;
    public FillAmountSpriteRenderer mainFillAmount;
    public SpriteRenderer BackDraw;

    public SpriteRenderer CreateShadowDraw;
    public SpriteRenderer glowDraw;

    public string createAnimationName;
    public string destroyAnimationName;

    public Animation glowAnimation;

    private static string CREATE_SHADOW_SPRITE_NAME = "fx_lava_create";
    private static string GLOW_SPRITE_NAME = "fx_lava_glow";

    public float pauseBeforeDestroy = 0.4f;
    public float glowMinValue = 3f;
    public float glowMaxValue = 7f;

    private bool mSpritesIsSettuped;

    private bool mCellIsShowed;
    private float mTimeToGlow;

    private void Awake()
    {
        pregameShowNumber = 2; //Lava is showing after 2 step in pregame
        isNeedShowOnPregame = true;
        // Set in Awake so the destroy burst draws on the configured sorting layer.
        destroyParticleSystem.GetComponent<Renderer>().sortingLayerName = particlesLayerName;
    }

    private void Update()
    {
        // Glows only after the create animation finishes and never during a running glow;
        // mTimeToGlow starts at 0, so the first glow plays right after showing.
        if (!mCellIsShowed || glowAnimation.isPlaying) return;
        if (mTimeToGlow > 0f)
        {
            mTimeToGlow -= Time.deltaTime;
            return;
        }

        // Next excludes its upper bound: the defaults give Next(300, 700) * 0.01, which is 3.00 to
        // 6.99 seconds between glows.
        mTimeToGlow = _RAND.Next((int)(glowMinValue * 100f), (int)(glowMaxValue * 100f)) * 0.01f;
        glowAnimation.Play();
    }

    protected override void UpdateView(bool withEffects, float duration = 0)
    {
        base.UpdateView(withEffects, duration);

        if (model == null || picker == null) return;

        CheckSprites();

        // The sound plays on an effect update only while the cell is not yet active in the
        // hierarchy.
        if (withEffects && !cachedGameObject.activeInHierarchy) SoundManager.instance.Play(aSource);
    }

    private void CheckSprites()
    {
        if (mSpritesIsSettuped) return;
        mSpritesIsSettuped = true;

        picker.SetSpriteByName(string.Format("Cell_{0}", model.cellIndex), MainDraw);
        // Example: cellIndex 7 gives "Cell_7" for the main sprite and "Cell_8" for the back; fill
        // coefficients are recomputed after the main sprite is set.
        picker.SetSpriteByName(string.Format("Cell_{0}", model.cellIndex + 1), BackDraw);
        picker.SetSpriteByName(CREATE_SHADOW_SPRITE_NAME, CreateShadowDraw);
        picker.SetSpriteByName(GLOW_SPRITE_NAME, glowDraw);
        mainFillAmount.RecalculateFillCoefficients();
    }

    protected override void OnShowCellEvent(bool onPregame, int eventTicket)
    {
        // The create sound is skipped during pregame.
        if (!onPregame) SoundManager.instance.PlayOneShot(aSource, createClip);
        cachedGameObject.SetActive(true);
        StartCoroutine(OnShowingCell(eventTicket));
    }

    private IEnumerator OnShowingCell(int ticket)
    {
        while (!localEventManager.CanStart(ticket)) yield return null;

        cachedAnimation.Play(createAnimationName);

        while (cachedAnimation.IsPlaying(createAnimationName)) yield return null;

        // Enabling the glow and setting mCellIsShowed here lets Update start the random glow.
        glowDraw.gameObject.SetActive(true);

        mCellIsShowed = true;

        localEventManager.UnsubscribeFromEventQueue(ticket);
    }

    protected override void OnDestroyCellEvent(float duration, int eventTicket)
    {
        StartCoroutine(OnLavaDestroying(eventTicket));
    }

    #region Timed Stub
    private IEnumerator OnLavaDestroying(int eventTicket)
    {
        while (!localEventManager.CanStart(eventTicket)) yield return null;

        yield return new WaitForSeconds(pauseBeforeDestroy);
        aSource.clip = destroyClip;
        SoundManager.instance.Play(aSource);
        cachedAnimation.Play(destroyAnimationName);

        // Moved to the cell's parent so it keeps playing after the cell is destroyed; it is
        // destroyed separately 2 seconds later.
        destroyParticleSystem.transform.parent = cachedTransform.parent;
        destroyParticleSystem.Play();

        Destroy(destroyParticleSystem.gameObject, 2f);

        while (cachedAnimation.IsPlaying(destroyAnimationName)) yield return null;
        while (aSource.isPlaying) yield return null;

        // Runs only after both the destroy animation and the destroy clip have ended.
        Destroy(cachedGameObject);
    }
    #endregion
}
