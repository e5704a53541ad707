/*
 * Stone gem view that plays a sound when added and, in place of any merge animation, moves down
 * and off the board.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StoneGemViewController : GemViewController
{
    [Header("Stone Gem Parameters")]
    public AudioClip stoneShowClip;
    public AudioClip stoneHideClip;

    protected override void OnAddingStarted(float duration)
    {
        if (stoneShowClip == null || aSource == null)
        {
            return;
        }
        SoundManager.instance.PlayOneShot(aSource, stoneShowClip);
    }

    protected override IEnumerator OnStartingUnite(float duration, int ticket)
    {
        SoundManager.instance.PlayOneShot(aSource, stoneHideClip);
        // The target row is ten past the field height, giving local y -14 for any height. The
        // merge ticket is released when the move ends, and isUniteEnabled is not waited for.
        StartCoroutine(OnMoveAnimation(duration, new GamePoint(model.Point.x, Manager.instance.GameManager.State.Field.Height + 10), ticket));
        yield break;
    }
}
