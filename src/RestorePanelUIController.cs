/*
 * Panel for restoring lives. It shows restore and extend prices from Configuration, a header
 * picked by whether a level is selected, and a countdown with fill to the next life. UpdateView
 * shows the restore part only when lives are below the maximum and the upgrade part only until the
 * maximum is upgraded. It then moves the container to the offset matching what is visible. Button
 * presses go to the receiver as named messages, and back acts as close. Show and hide clips wait
 * for any running play, play, wait again and then call the callback.
 */
using System;
using System.Collections;
using UnityEngine;

public class RestorePanelUIController : ParentUIController
{
    /// <summary>
    /// Format for the slot text's language key; an extend count of 3 gives "3_slot".
    /// </summary>
    public static string RESTORE_SLOT_TEXT = "{0}_slot";

    public TextMesh RestoreLivePriceMesh;
    public TextMesh RestoreExtendLivePriceMesh;
    public TextMesh RestoreExtendCountMesh;
    public TextMesh RestoreExtendSlotMesh;
    public UISprite energyTimerFillSprite;
    public TextMesh energyTimer;
    public GameObject headerPlayerOpen;
    public GameObject headerGameOpen;
    public Transform panelsContainer;
    public GameObject restorePanel;
    public GameObject upgradePanel;
    public float bothPanelsOffset;
    public float restoreOffset;
    public float upgradeOffset;

    /// <summary>
    /// 0 picks headerPlayerOpen, any other value headerGameOpen.
    /// </summary>
    public int selectedLevelId { get; set; }
    [Header("Animations")]
    public string DefaultShowName;
    public string DefaultHideName;
    public string SwitchShowName;
    public string SwitchHideName;

    public override void OnDefaultShow(Action callback)
    {
        StartCoroutine(OnDefaultShowing(callback));
    }

    public override void OnDefaultHide(Action callback)
    {
        StartCoroutine(OnDefaultHiding(callback));
    }

    public override void OnSwitchShow(Action callback)
    {
        StartCoroutine(OnSwitchingShow(callback));
    }

    public override void OnSwitchHide(Action callback)
    {
        StartCoroutine(OnSwitchingHide(callback));
    }

    private IEnumerator OnDefaultShowing(Action callback)
    {
        while (cachedAnimation.IsPlaying(DefaultShowName))
        {
            yield return 0;
        }

        cachedAnimation.Play(DefaultShowName);

        while (cachedAnimation.IsPlaying(DefaultShowName))
        {
            yield return 0;
        }
        if (callback != null)
            callback();
    }

    private IEnumerator OnDefaultHiding(Action callback)
    {
        while (cachedAnimation.IsPlaying(DefaultHideName))
        {
            yield return 0;
        }

        cachedAnimation.Play(DefaultHideName);

        while (cachedAnimation.IsPlaying(DefaultHideName))
        {
            yield return 0;
        }

        if (callback != null)
            callback();
    }

    private IEnumerator OnSwitchingShow(Action callback)
    {
        while (cachedAnimation.IsPlaying(SwitchShowName))
        {
            yield return 0;
        }
        cachedAnimation.Play(SwitchShowName);

        while (cachedAnimation.IsPlaying(SwitchShowName))
        {
            yield return 0;
        }
        if (callback != null)
            callback();
    }

    private IEnumerator OnSwitchingHide(Action callback)
    {
        while (cachedAnimation.IsPlaying(SwitchHideName))
        {
            yield return 0;
        }

        cachedAnimation.Play(SwitchHideName);

        while (cachedAnimation.IsPlaying(SwitchHideName))
        {
            yield return 0;
        }

        if (callback != null)
            callback();
    }

    public void OnUpdateLiveTime()
    {
        float timeToLiveAdding = PlayerManager.instance.state.TimeToLiveAdding;
        // -1 means no life is being added: the timer is hidden and the fill shows full.
        if (timeToLiveAdding == -1)
        {
            energyTimer.gameObject.SetActive(false);
            energyTimerFillSprite.fillAmount = 1;
            return;
        }

        energyTimer.gameObject.SetActive(true);
        // Seconds get 1 added so the display rounds up. Example: 125.4 gives 2 minutes and 6
        // seconds, "2:06"; 59.5 gives 0 and 60, which carries to "1:00".
        int minutes = (int)timeToLiveAdding / 60;
        int seconds = (int)timeToLiveAdding - minutes * 60 + 1;
        minutes += seconds == 60 ? 1 : 0;
        seconds = seconds == 60 ? 0 : seconds;
        // Minutes take at least one digit and seconds always two.
        energyTimer.text = string.Format("{0,1:0}:{1,2:00}", minutes, seconds);
        energyTimerFillSprite.fillAmount = PlayerManager.instance.state.TimeToLiveAddingAmount;
    }

    public void OnLivesUpdated()
    {
    }

    public void UpdateView(int selectedLevelId)
    {
        this.selectedLevelId = selectedLevelId;

        if (selectedLevelId == 0)
        {
            headerPlayerOpen.SetActive(true);
            headerGameOpen.SetActive(false);
        }
        else
        {
            headerPlayerOpen.SetActive(false);
            headerGameOpen.SetActive(true);
        }

        RestoreLivePriceMesh.text = Configuration.LIVE_RESTORE_COST.ToString();
        RestoreExtendLivePriceMesh.text = Configuration.LIVE_RESTORE_EXTEND_COST.ToString();
        RestoreExtendCountMesh.text = string.Format("{0} + {1}", Configuration.MAX_LIVES, Configuration.LIVE_EXTEND_COUNT);
        RestoreExtendSlotMesh.text = LanguageManager.GetLangString(string.Format(RESTORE_SLOT_TEXT, Configuration.LIVE_EXTEND_COUNT), false);

        // The restore part needs lives below the maximum; the upgrade part shows only while max
        // lives are not yet upgraded.
        restorePanel.SetActive(PlayerManager.instance.state.Lives < PlayerManager.instance.state.MaxLives);
        upgradePanel.SetActive(!PlayerManager.instance.state.MaxLivesIsUpdated);

        // With neither part visible, y keeps its previous value.
        Vector3 position = panelsContainer.localPosition;
        if (restorePanel.activeSelf && upgradePanel.activeSelf)
        {
            position.y = bothPanelsOffset;
        }
        else if (restorePanel.activeSelf)
        {
            position.y = restoreOffset;
        }
        else if (upgradePanel.activeSelf)
        {
            position.y = upgradeOffset;
        }

        panelsContainer.localPosition = position;
    }

    private void OnRestoreButtonPressed()
    {
        if (reciever != null)
        {
            // DontRequireReceiver means no error is logged if the receiver lacks the method.
            reciever.SendMessage("OnRestoreLives", SendMessageOptions.DontRequireReceiver);
        }
    }

    private void OnRestoreExtendButtonPressed()
    {
        if (reciever != null)
        {
            reciever.SendMessage("OnRestoreExtendLives", SendMessageOptions.DontRequireReceiver);
        }
    }

    private void OnCloseButtonPressed()
    {
        if (reciever != null)
        {
            reciever.SendMessage("OnCloseRestorePanel", SendMessageOptions.DontRequireReceiver);
        }
    }

    public override void OnBackPressed()
    {
        OnCloseButtonPressed();
    }
}
