/*
 * Shows one spell as a button with sprites chosen by the spell's kind, a count badge, a
 * periodically replayed animation and a click message. SpellListUIController sets model and the
 * animation timing fields before calling UpdateView. Update counts timeToNextAnimation down and
 * replays the clip every animationPeriod seconds.
 */
using System;

using UnityEngine;

public class SpellUIController
    : MonoBehaviour
{
    #region Const

    private const String FOREGROUND_SPRITE_TEMPLATE = "spell_{0}_fg";
    private const String BACKGROUND_SPRITE_TEMPLATE = "spell_{0}_bg";

    #endregion

    #region Fields

    [SerializeField]
    public GameObject reciever;

    [SerializeField]
    public UISprite background;

    [SerializeField]
    public UISprite foreground;

    [SerializeField]
    public GameObject countContainer;

    [SerializeField]
    public TextMesh countMesh;

    [SerializeField]
    public Spell model;

    [SerializeField]
    public Animation spellAnimation;

    [SerializeField]
    public Boolean isAnimationEnabled;

    [SerializeField]
    public Single animationOffset;

    [SerializeField]
    public Single animationPeriod;

    [SerializeField]
    public Single timeToNextAnimation;

    #endregion

    #region MonoBehaviour

    protected void Update()
    {
        if (!isAnimationEnabled)
            return;

        if (spellAnimation == null)
            return;

        // The countdown pauses while the clip plays, so the period runs from the end of one play
        // to the start of the next.
        if (spellAnimation.isPlaying)
            return;

        if (timeToNextAnimation > 0.0f)
        {
            timeToNextAnimation -= Time.deltaTime;
            return;
        }

        // With period 3, the clip plays, and the timer counts 3 seconds after it stops before the
        // next play.
        timeToNextAnimation = animationPeriod;
        spellAnimation.Play();
    }

    /// <summary>
    /// Re-enabling starts again with the longer first delay, keeping the buttons out of step with
    /// each other.
    /// </summary>
    public void OnDisable()
    {
        timeToNextAnimation = animationPeriod + animationOffset;
    }

    #endregion

    #region PublicMethods

    public void UpdateView()
    {
        if (model == null)
        {
            gameObject.SetActive(false);
            return;
        }
        else
            gameObject.SetActive(true);

        // The kind is formatted as its numeric value, so kind 3 selects spell_3_bg and spell_3_fg.
        background.spriteName = String.Format(BACKGROUND_SPRITE_TEMPLATE, (Byte)model.Kind);
        foreground.spriteName = String.Format(FOREGROUND_SPRITE_TEMPLATE, (Byte)model.Kind);
        foreground.MakePixelPerfect();

        // The badge is hidden when no count is known or the count is zero or less.
        if (model.spellDescription == null || model.spellDescription.count <= 0)
            countContainer.SetActive(false);
        else
        {
            countMesh.text = model.spellDescription.count.ToString();
            countContainer.SetActive(true);
        }
    }

    #endregion

    #region Events

    private void OnClick()
    {
        if (reciever != null)
            reciever.SendMessage("OnSpellSelected", model, SendMessageOptions.DontRequireReceiver);
    }

    #endregion
}
