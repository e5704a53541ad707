using UnityEngine;

/// <summary>
/// Shows only the lower fillAmount part of its sprite. The fill shader works in texture space, so
/// the sprite's place in its atlas is turned into the "_FillMin"/"_FillMax" v range; call
/// RecalculateFillCoefficients after the sprite changes. fillAmount may be animated.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class FillAmountSpriteRenderer : MonoBehaviour
{
    [Range(0, 1)]
    public float fillAmount = 1f;

    private SpriteRenderer mRenderer;
    private float mFillMin;
    private float mFillMax = 1f;
    private float mAppliedFillAmount = -1f;

    void Awake()
    {
        mRenderer = GetComponent<SpriteRenderer>();
    }

    void LateUpdate()
    {
        if (fillAmount != mAppliedFillAmount)
            ApplyFill();
    }

    public void RecalculateFillCoefficients()
    {
        if (mRenderer == null)
            mRenderer = GetComponent<SpriteRenderer>();

        Sprite sprite = mRenderer.sprite;
        // Without a sprite or texture the whole v range is used.
        mFillMin = 0f;
        mFillMax = 1f;
        if (sprite != null && sprite.texture != null && sprite.texture.height > 0)
        {
            Rect rect = sprite.textureRect;
            mFillMin = rect.y / sprite.texture.height;
            mFillMax = (rect.y + rect.height) / sprite.texture.height;
        }

        if (mRenderer.material != null)
        {
            mRenderer.material.SetFloat("_FillMin", mFillMin);
            mRenderer.material.SetFloat("_FillMax", mFillMax);
        }
        ApplyFill();
    }

    private void ApplyFill()
    {
        if (mRenderer == null || mRenderer.material == null)
            return;
        mAppliedFillAmount = fillAmount;
        // The cut line in texture space, e.g. a sprite at v 0.5..0.75 filled to half is cut at 0.625.
        mRenderer.material.SetFloat("_FillLimit", Mathf.Lerp(mFillMin, mFillMax, fillAmount));
    }
}
