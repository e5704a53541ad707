using System.Collections;
using UnityEngine;

/// <summary>
/// View of one memory card at a fixed grid place (viewPosition). The card flips by squeezing its
/// width to 0, changing the sprite and widening back; a tap goes to the memory panel's
/// OnCardSelected. With no model bound the card is hidden.
/// </summary>
public class MemoryCardViewController : MonoBehaviour
{
    /// <summary>
    /// Grid place of the card; the panel truncates it to a GamePoint.
    /// </summary>
    public Vector2 viewPosition;

    public UISprite cardSprite;
    public string backSpriteName = "memory_card_back";
    /// <summary>
    /// Formatted with MemoryGameCard.cardIndex: 0 is the black mark, pairs start at 1.
    /// </summary>
    public string faceSpriteTemplate = "memory_card_{0}";

    private MemoryGameCard mModel;
    private Transform mCachedTransform;
    private Vector3 mBaseScale = Vector3.one;
    /// <summary>
    /// Raised by every flip and reset, so a running flip sees it is out of date and stops.
    /// </summary>
    private int mFlipTicket;

    private Transform cachedTransform
    {
        get
        {
            if (mCachedTransform == null)
                mCachedTransform = transform;
            return mCachedTransform;
        }
    }

    public MemoryGameCard model
    {
        get { return mModel; }
        set
        {
            mModel = value;
            UpdateView();
        }
    }

    void Awake()
    {
        mBaseScale = cachedTransform.localScale;
    }

    public void ShowCardFace(float time)
    {
        Flip(FaceSpriteName(), time);
    }

    public void ShowCardBack(float time)
    {
        Flip(backSpriteName, time);
    }

    /// <summary>
    /// A matched pair leaves the table: the card is hidden until a model is bound again.
    /// </summary>
    public void OnCardRemove()
    {
        mFlipTicket++;
        cachedTransform.localScale = mBaseScale;
        gameObject.SetActive(false);
    }

    private void UpdateView()
    {
        mFlipTicket++;
        if (mModel == null)
        {
            gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(true);
        cachedTransform.localScale = mBaseScale;
        cardSprite.spriteName = mModel.isFaceDown ? backSpriteName : FaceSpriteName();
    }

    private string FaceSpriteName()
    {
        return string.Format(faceSpriteTemplate, mModel == null ? 0 : mModel.cardIndex);
    }

    private void Flip(string spriteName, float time)
    {
        if (!gameObject.activeInHierarchy)
        {
            cardSprite.spriteName = spriteName;
            return;
        }
        StartCoroutine(OnFlipping(spriteName, time, ++mFlipTicket));
    }

    private IEnumerator OnFlipping(string spriteName, float time, int ticket)
    {
        float half = time * 0.5f;
        float timer = 0f;
        while (timer < half)
        {
            if (ticket != mFlipTicket)
                yield break;
            SetWidth(1f - timer / half);
            timer += Time.deltaTime;
            yield return null;
        }

        if (ticket != mFlipTicket)
            yield break;
        cardSprite.spriteName = spriteName;

        timer = 0f;
        while (timer < half)
        {
            if (ticket != mFlipTicket)
                yield break;
            SetWidth(timer / half);
            timer += Time.deltaTime;
            yield return null;
        }

        if (ticket == mFlipTicket)
            cachedTransform.localScale = mBaseScale;
    }

    private void SetWidth(float coefficient)
    {
        cachedTransform.localScale = new Vector3(mBaseScale.x * coefficient, mBaseScale.y, mBaseScale.z);
    }

    /// <summary>
    /// NGUI tap. The handler is private on the panel, so it is reached by SendMessage on the first
    /// parent holding a MemoryPanelUIController.
    /// </summary>
    private void OnClick()
    {
        Transform parent = cachedTransform.parent;
        while (parent != null && parent.GetComponent<MemoryPanelUIController>() == null)
        {
            parent = parent.parent;
        }
        if (parent != null)
        {
            parent.gameObject.SendMessage("OnCardSelected", this, SendMessageOptions.DontRequireReceiver);
        }
    }
}
