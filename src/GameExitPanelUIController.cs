/*
 * Show localises the message text, then show and hide each wait out a still-running play of their
 * clip, play it once, wait for it to end and call the callback. Accept reaches the game panel
 * through SendMessage on its object, while decline and the back key call its decline handler
 * directly.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// "Leave the level?" dialog over the game panel. Its buttons and the back key are answered by the
/// game panel, which owns the exit logic.
/// </summary>
public class GameExitPanelUIController : ParentUIController
{
    private const string EXIT_MESSAGE = "game_exit_message";
    private const string ACCEPT_EVENT = "OnExitAcceptButtonPressed";

    public TextMesh messageMesh;

    [Header("Animations")]
    public string DefaultShowName;
    public string DefaultHideName;

    public override void OnDefaultShow(Action callback)
    {
        if (messageMesh != null)
            messageMesh.text = LanguageManager.GetLangString(EXIT_MESSAGE);

        StartCoroutine(OnPlaying(DefaultShowName, callback));
    }

    public override void OnDefaultHide(Action callback)
    {
        StartCoroutine(OnPlaying(DefaultHideName, callback));
    }

    private IEnumerator OnPlaying(string clipName, Action callback)
    {
        if (!string.IsNullOrEmpty(clipName))
        {
            // A play of the same clip still running is waited out first, so the new play starts
            // only after it ends.
            while (cachedAnimation.IsPlaying(clipName))
            {
                yield return null;
            }

            cachedAnimation.Play(clipName);

            while (cachedAnimation.IsPlaying(clipName))
            {
                yield return null;
            }
        }

        // The callback also runs when no clip name is set, so showing or hiding still completes.
        if (callback != null)
            callback();
    }

    #region BUTTON CLICKS

    private void OnAcceptButtonPressed()
    {
        // SendMessage reaches a method of that name on any component of the game panel's object,
        // whether public or not.
        GUIManager.instance.Container.gamePanelController.cachedGameObject.SendMessage(ACCEPT_EVENT);
    }

    private void OnDeclineButtonPressed()
    {
        GUIManager.instance.Container.gamePanelController.OnExitDeclineButtonPressed();
    }

    #endregion

    /// <summary>
    /// The back key counts as declining.
    /// </summary>
    public override void OnBackPressed()
    {
        OnDeclineButtonPressed();
    }
}
