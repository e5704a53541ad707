/*
 * Runs the top bar that shows money, lives and the timer to the next life. Show and hide requests
 * from ParentUIController play named clips through coroutines that wait for the clip and then run
 * the callback. The lives display fills liveSprites from PlayerManager state, and
 * GetLastActiveEnergyItem lets a caller take the rightmost full life from it. Buttons forward shop
 * and restore requests to reciever by message.
 */
using System;
using System.Collections;

using UnityEngine;

public class TopPanelUIController
    : ParentUIController
{
    #region Enums

    public enum PanelMode : Byte
    {
        normal = 0,
        moneyOnly = 1,
        energyOny = 2,
    }

    #endregion

    #region Const

    private const String OPEN_RESTORE_PANEL = "OnRestorePanelOpen";
    private const String OPEN_SHOP_PANEL = "OnShopPanelOpen";

    #endregion

    #region Fields

    [SerializeField]
    public TextMesh moneyCount;

    [SerializeField]
    public TextMesh timerMesh;

    [SerializeField]
    public UISprite[] liveSprites;

    [SerializeField]
    public String activeSpriteName;

    [SerializeField]
    public String inactiveSpriteName;

    [SerializeField]
    public String liveEmptySpriteName;

    [SerializeField]
    public String liveFullSpriteName;

    [SerializeField]
    public UISprite liveBackground;

    [SerializeField]
    public Single elementWidth;

    [SerializeField]
    public Single addingBackgroundSize;

    [SerializeField]
    public Transform moneyDropTransform;

    [SerializeField]
    public Transform energyDropTransform;

    [SerializeField, Header("Panels")]
    public GameObject moneyObject;

    [SerializeField]
    public GameObject energyObject;

    [SerializeField, Header("Animations")]
    public String DefaultShowName;

    [SerializeField]
    public String DefaultHideName;
    
    #endregion

    #region PrivateFields

    /// <summary>
    /// Set as soon as a show or hide starts, not when its animation ends.
    /// </summary>
    private Boolean _isShowed;
    private PanelMode _mode;

    #endregion

    #region Properties

    public Boolean isShowed
    {
        get
        {
            return _isShowed;
        }
        private set
        {
            _isShowed = value;
        }
    }

    /// <summary>
    /// Setting the mode immediately shows or hides the money and energy objects.
    /// </summary>
    public PanelMode mode
    {
        get
        {
            return _mode;
        }
        set
        {
            _mode = value;
            ChangeMode();
        }
    }

    #endregion

    #region AnimationSwitchers

    public override void OnSwitchShow(Action callback)
    {
        isShowed = true;
        StartCoroutine(OnSwitchShowing(callback));
    }

    public override void OnDefaultHide(Action callback)
    {
        isShowed = false;
        StartCoroutine(OnSwitchHiding(callback));
    }

    /// <summary>
    /// First waits out any show clip already running so it is not restarted mid-play, then plays it
    /// and waits for it to finish before the callback.
    /// </summary>
    private IEnumerator OnSwitchShowing(Action callback)
    {
        while (cachedAnimation.IsPlaying(DefaultShowName))
            yield return null;

        cachedAnimation.Play(DefaultShowName);

        while (cachedAnimation.IsPlaying(DefaultShowName))
            yield return null;

        if (callback != null)
            callback();
    }

    private IEnumerator OnSwitchHiding(Action callback)
    {
        while (cachedAnimation.IsPlaying(DefaultHideName))
            yield return null;

        cachedAnimation.Play(DefaultHideName);

        while (cachedAnimation.IsPlaying(DefaultHideName))
            yield return null;

        if (callback != null)
            callback();
    }
    #endregion

    #region Methods

    /// <summary>
    /// Only the Map scene moves the bar; for other scene types its position is left as it was.
    /// </summary>
    public void PrepareForScene(Manager.SceneTypeEnum sceneType)
    {
        switch (sceneType)
        {
            case Manager.SceneTypeEnum.Map:
                transform.localPosition = Vector3.zero;
                break;
        }
    }

    private void ChangeMode()
    {
        switch (mode)
        {
            case PanelMode.normal:
                energyObject.SetActive(true);
                moneyObject.SetActive(true);
                break;
            case PanelMode.moneyOnly:
                energyObject.SetActive(false);
                moneyObject.SetActive(true);
                break;
            case PanelMode.energyOny:
                energyObject.SetActive(true);
                moneyObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Finds the highest index whose sprite is the active sprite, which is the last full life
    /// because OnLivesUpdated fills from index 0. Returns null when no life is active. With
    /// needDisable it marks that life empty first, so repeated calls take lives from right to left.
    /// </summary>
    public GameObject GetLastActiveEnergyItem(Boolean needDisable)
    {
        var lastActive = -1;
        for(int i = 0; i < liveSprites.Length; ++i)
        {
            if (liveSprites[i].spriteName.Equals(activeSpriteName))
                lastActive = i;
        }

        if (lastActive < 0)
            return null;

        if (needDisable)
            liveSprites[lastActive].spriteName = inactiveSpriteName;

        return liveSprites[lastActive].cachedGameObject;
    }

    #endregion

    #region Events

    public void OnBuyLivesButtonPressed()
    {
        if (reciever != null)
            reciever.SendMessage(TopPanelUIController.OPEN_RESTORE_PANEL, SendMessageOptions.DontRequireReceiver);
    }

    public void OnBuyMoneyButtonPressed()
    {
        if (reciever != null)
            reciever.SendMessage(TopPanelUIController.OPEN_SHOP_PANEL, SendMessageOptions.DontRequireReceiver);
    }

    public void OnUpdateLiveTime()
    {
        Single timeToLiveAdding = PlayerManager.instance.state.TimeToLiveAdding;
        // A value of -1 means no life is pending and hides the timer.
        if (timeToLiveAdding == -1.0f)
        {
            timerMesh.gameObject.SetActive(false);
            return;
        }
        else
            timerMesh.gameObject.SetActive(true);

        // The cast happens before the division, so whole seconds are split into minutes and
        // seconds, and one is added to round the seconds up: 125.4 gives 2 and 6, shown as 2:06.
        // When that rounding gives 60 it rolls over: 119.5 gives 1 and 60, shown as 2:00.
        Int32 minutes = (Int32)timeToLiveAdding / 60;
        Int32 seconds = (Int32)timeToLiveAdding - minutes*60 + 1;
        minutes += seconds == 60 ? 1 : 0;
        seconds = seconds == 60 ? 0 : seconds;
        timerMesh.text = String.Format("{0,1:0}:{1,2:00}", minutes, seconds);
    }

    public void OnLivesUpdated()
    {
        Int32 lives = PlayerManager.instance.state.Lives;
        Int32 maxLives = PlayerManager.instance.state.MaxLives;

        // Each sprite uses up one of maxLives and one of lives in turn: with 5 max, 3 lives and 6
        // sprites, sprites 0-4 are shown and sprite 5 is hidden, sprites 0-2 are full and 3-5
        // empty.
        foreach(var sprite in liveSprites)
        {
            sprite.cachedGameObject.SetActive(maxLives-- > 0);

            if (lives-- > 0)
                sprite.spriteName = activeSpriteName;
            else
                sprite.spriteName = inactiveSpriteName;
        }

        Vector3 scale = liveBackground.transform.localScale;
        // The background width follows the maximum, not the current, lives: 5 max lives with
        // elementWidth 40 and addingBackgroundSize 20 give scale x 220.
        scale.x = PlayerManager.instance.state.MaxLives*elementWidth + addingBackgroundSize;
        liveBackground.transform.localScale = scale;
    }

    public void OnMoneyUpdated()
    {
        moneyCount.text = PlayerManager.instance.state.Money.ToString();
    }

    /// <summary>
    /// Shows money plus count without changing the stored amount; the next OnMoneyUpdated shows the
    /// real value again.
    /// </summary>
    public void AddFakeMoney(Int32 count)
    {
        moneyCount.text = (PlayerManager.instance.state.Money + count).ToString();
    }
    #endregion
}
