/*
 * Drives a panel where the player posts to VK and Facebook for a reward whose amount is shown in
 * priceCountText. A press puts that button in a waiting state and hands a callback to
 * Manager.instance.SocialPost. On success the callback removes that button, slides the other
 * button and the price toward single-network positions and recalculates the price from the two
 * posted flags. Once postedCount reaches socialNetworkCount the price drops away and
 * allNetworkIsPostedEvent is sent to eventReciever. ResetView, also run in Start, returns every
 * piece to its start state.
 */
using System;
using UnityEngine;

using SocialNetwork;

public class SocialPostingPanelUIController
	: MonoBehaviour
{
    #region Fields

    [SerializeField]
    public PostingType postingType;

    [SerializeField, Header("Events")]
    public GameObject eventReciever;

    [SerializeField]
    public String allNetworkIsPostedEvent;

    [SerializeField, Header("StartPositions")]
    public Vector3 startMoneyPosition;

    [SerializeField]
    public Vector3 startFacebookPosition;

    [SerializeField]
    public Vector3 startVkPosition;

    [SerializeField, Header("EndPositions")]
    public Vector3 oneNetworkMoneyPosition;

    [SerializeField]
    public Vector3 oneNetworkButtonPosition;

    [SerializeField, Header("Items objects")]
    public GameObject moneyButtonObject;

    [SerializeField]
    public SocialButtonUIController facebookButtonController;

    [SerializeField]
    public SocialButtonUIController vkButtonController;

    [SerializeField, Header("Other")]
    public Mover priceMover;

    [SerializeField]
    public Drop priceDrop;

    [SerializeField]
    public Vector3 priceDropPosition;

    [SerializeField]
    public TextMesh priceCountText;

    /// <summary>
    /// Number of successful posts that completes the panel; with 2, the first success only
    /// refreshes the price and the second triggers the drop and the event.
    /// </summary>
    [SerializeField]
    public int socialNetworkCount;

    #endregion

    /// <summary>
    /// Successful posts since the last ResetView; compared with socialNetworkCount after each
    /// success.
    /// </summary>
    private int postedCount;
    /// <summary>
    /// Set in OnDestroy so post callbacks that arrive after the panel is gone do nothing.
    /// </summary>
    private bool mIsDestroyed;

    /// <summary>
    /// Posted flags passed to GetPostiongPrice, so the shown price depends on which networks are
    /// already done.
    /// </summary>
    private bool mVKIsPosted;
    private bool mFBIsPosted;

    #region MonoBehaviour

    protected void Start()
    {
        ResetView();
    }

    protected void OnDestroy()
    {
        mIsDestroyed = true;
    }

    #endregion

    #region Public

    /// <summary>
    /// Can be called again to reuse the panel: positions, button states, movers, drops, the counter
    /// and the flags all return to their start values before the price is read for the
    /// nothing-posted case.
    /// </summary>
    public void ResetView()
    {
        moneyButtonObject.transform.localPosition = startMoneyPosition;
        priceDrop.enabled = false;
        priceMover.enabled = false;
        postedCount = 0;

        facebookButtonController.transform.localPosition = startFacebookPosition;
        facebookButtonController.buttonState = SocialButtonUIController.SocialButtonState.normalState;
        facebookButtonController.drop.enabled = false;
        facebookButtonController.mover.enabled = false;

        vkButtonController.transform.localPosition = startVkPosition;
        vkButtonController.buttonState = SocialButtonUIController.SocialButtonState.normalState;
        vkButtonController.drop.enabled = false;
        vkButtonController.mover.enabled = false;

        mVKIsPosted = false;
        mFBIsPosted = false;

        priceCountText.text = SocialManager.instance.GetPostiongPrice(postingType, mVKIsPosted, mFBIsPosted).ToString();
    }

    #endregion

    #region Events

    /// <summary>
    /// Only VK and Facebook are handled; any other network type leaves the panel unchanged. The
    /// waiting state holds until the matching post-ended callback runs.
    /// </summary>
    private void OnSocialPostPressed(SocialNetworkType networkType)
    {
        switch (networkType)
        {
            case SocialNetworkType.VK:
                vkButtonController.buttonState = SocialButtonUIController.SocialButtonState.waitingState;
                Manager.instance.SocialPost(postingType, networkType, OnVKPostEnded);
                break;
            case SocialNetworkType.Facebook:
                facebookButtonController.buttonState = SocialButtonUIController.SocialButtonState.waitingState;
                Manager.instance.SocialPost(postingType, networkType, OnFBPostEnded);
                break;
        }
    }

    private void OnVKPostEnded(Boolean success)
    {
        // SocialPost may call back after the panel is destroyed; touching its components then
        // would fail.
        if (mIsDestroyed)
            return;

        if (success)
        {
            mVKIsPosted = true;
            postedCount += 1;
            vkButtonController.RemoveButton();

            // The remaining Facebook button and the price slide to the positions laid out for one
            // network left.
            facebookButtonController.mover.movePosition = oneNetworkButtonPosition;
            facebookButtonController.mover.enabled = true;

            priceMover.movePosition = oneNetworkMoneyPosition;
            priceMover.enabled = true;

            // The price mover is switched off so it does not fight the drop, and the price text is
            // not refreshed because the price leaves the screen.
            if (postedCount >= socialNetworkCount)
            {
                priceMover.enabled = false;
                priceDrop.DropTo(priceDropPosition, null, true);

                if (eventReciever != null)
                    eventReciever.SendMessage(allNetworkIsPostedEvent);
            }
            else
                priceCountText.text = SocialManager.instance.GetPostiongPrice(postingType, mVKIsPosted, mFBIsPosted).ToString();
        }
        else
        {
            // A failed post returns the button to normal so it can be pressed again; the counter
            // and flags stay as they were.
            vkButtonController.buttonState = SocialButtonUIController.SocialButtonState.normalState;
        }
    }

    /// <summary>
    /// Mirror of OnVKPostEnded with the networks swapped; a change to one should be made to both.
    /// </summary>
    private void OnFBPostEnded(Boolean success)
    {
        if (mIsDestroyed)
            return;

        if (success)
        {
            mFBIsPosted = true;
            postedCount += 1;
            facebookButtonController.RemoveButton();

            vkButtonController.mover.movePosition = oneNetworkButtonPosition;
            vkButtonController.mover.enabled = true;

            priceMover.movePosition = oneNetworkMoneyPosition;
            priceMover.enabled = true;

            if (postedCount >= socialNetworkCount)
            {
                priceMover.enabled = false;
                priceDrop.DropTo(priceDropPosition, null, true);

                if (eventReciever != null)
                    eventReciever.SendMessage(allNetworkIsPostedEvent);
            }
            else
                priceCountText.text = SocialManager.instance.GetPostiongPrice(postingType, mVKIsPosted, mFBIsPosted).ToString();
        }
        else
        {
            facebookButtonController.buttonState = SocialButtonUIController.SocialButtonState.normalState;
        }
    }

    #endregion
}
