/*
 * Bomb explosion effect: it places itself at the start cell, plays its animation and ends when the
 * animation stops. Held gems are released one frame after the start rather than at the end.
 */
using System.Collections;

using UnityEngine;

public class BigBombExplodeFx : AbstractGemFx
{
    public string spriteName;
    public SpriteRenderer draw;

    public Animation fxAnim;

    [Range(0,1)]
    public float overlayCoefficient;
    protected override void Setup(SpritePicker picker)
    {
        // The overlay value is pushed to the material only on the first Setup, because base.Setup
        // sets the flag afterwards.
        if (!mIsFirstSettuped)
        {
            draw.material.SetFloat("_OverlayCoefficient", overlayCoefficient);
        }
        base.Setup(picker);
        if (picker == null)
        {
            return;
        }
        picker.SetSpriteByName(spriteName, draw);
    }

    protected override void Launching()
    {
        Vector3 pos = positionFromPoint(mStartPoint);
        cachedTransform.localPosition = pos;
        StartCoroutine(OnRunningFx());
    }

    private IEnumerator OnRunningFx()
    {
        fxAnim.Play();
        bool firstTick = true;
        while (fxAnim.isPlaying)
        {
            yield return null;
            // After the first frame, held gems may start merging while the explosion still plays;
            // End sets the flag again on whatever is still listed.
            if (firstTick)
            {
                firstTick = false;
                foreach (GemViewController gvc in mWaitingGems)
                {
                    if (gvc == null)
                    {
                        continue;
                    }
                    gvc.isUniteEnabled = true;
                }
            }
        }
        End();
    }

    protected override void End()
    {
        // Cleared so the object carries no sprite until the next Setup assigns one.
        draw.sprite = null;
        base.End();
    }
}
