/*
 * Offer panel for when moves or time run out, with up to two options: one paid, one by watching an
 * ad. Callers set CanBuySteps and CanBuyStepsByAds, then UpdateView shows or hides each option. It
 * fills each option's text from a quantity template for steps or time mode and gives the button
 * slots their pixel offsets. When the ad option is shown, it takes slot 0. Switch and default
 * transitions play the same two clips.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.Serialization;

public class MovesEndPanelUIController : ParentUIController
{
    /// <summary>
    /// Localization keys looked up together with the amount being offered.
    /// </summary>
    public const string ADD_STEP_TEMPLATE = "step_add_quantity";
    public const string ADD_TIME_TEMPLATE = "time_add_quantity";

    /// <summary>
    /// Pixel offsets for the two button slots: index 0 for the recommended button, index 1 for the
    /// other.
    /// </summary>
    [SerializeField]
    private Vector2[] m_ButtonsAnchorPositions;

    [SerializeField]
    [Header("Buy step default")]
    private GameObject  m_BuyStepDefaultContainer;

    [SerializeField]
    [FormerlySerializedAs("addStepMesh")]
    private TextMesh    m_AddStepTextMesh;

    [SerializeField]
    [FormerlySerializedAs("priceMesh")]
    private TextMesh    m_PriceTextMesh;

    [SerializeField]
    private UIAnchor    m_BuyStepDefaulAnchor;

    [SerializeField]
    [Header("Buy step by ads")]
    private GameObject  m_BuyStepByAdsContainer;

    [SerializeField]
    private TextMesh    m_AddStepByAdsTextMesh;

    [SerializeField]
    private TextMesh    m_PriceByAdsTextMesh;

    [SerializeField]
    private UIAnchor    m_BuyStepByAdsAnchor;

    [SerializeField]
    [Header("Animations")]
    [FormerlySerializedAs("DefaultShowName")]
    private string      m_DefaultShowName;

    [SerializeField]
    [FormerlySerializedAs("DefaultHideName")]
    private string      m_DefaultHideName;

    public bool CanBuySteps 
    {
        get;
        set;
    }

    public bool CanBuyStepsByAds 
    {
        get;
        set;
    }

    #region Proto ParentUIController
    public override void OnDefaultShow(System.Action callback)
    {
        StartCoroutine(OnDefaultShowing(callback));
    }

    public override void OnDefaultHide(System.Action callback)
    {
        StartCoroutine(OnDefaultHiding(callback));
    }

    /// <summary>
    /// Switch transitions reuse the default show and hide clips.
    /// </summary>
    public override void OnSwitchShow(System.Action callback)
    {
        StartCoroutine(OnDefaultShowing(callback));
    }

    public override void OnSwitchHide(System.Action callback)
    {
        StartCoroutine(OnDefaultHiding(callback));
    }

    /// <summary>
    /// Called when panel is Showing assync
    /// </summary>
    /// <returns>The default showing.</returns>
    private IEnumerator OnDefaultShowing(System.Action callback)
    {
        while (cachedAnimation.IsPlaying(m_DefaultShowName))
        {
            yield return null;
        }

        cachedAnimation.Play(m_DefaultShowName);

        while (cachedAnimation.IsPlaying(m_DefaultShowName))
        {
            yield return null;
        }

        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Called when panel is Hiding assync
    /// </summary>
    /// <returns>The default hiding.</returns>
    private IEnumerator OnDefaultHiding(System.Action callback)
    {
        while (cachedAnimation.IsPlaying(m_DefaultHideName))
        {
            yield return null;
        }

        cachedAnimation.Play(m_DefaultHideName);

        while (cachedAnimation.IsPlaying(m_DefaultHideName))
        {
            yield return null;
        }

        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Builds a two-slot anchor array; a slot with no shown option stays null and is left
    /// untouched.
    /// </summary>
    public override void UpdateView()
    {
        // 0 - recomended button, 1 - not recomended button
        UIAnchor[] buttonsAnchors = new UIAnchor[2];

        if (CanBuySteps)
        {
            buttonsAnchors[0] = m_BuyStepDefaulAnchor;

            m_BuyStepDefaultContainer.SetActive(true);

            if(Manager.instance.GameManager.IsStepsEnabled)
            {
                // The template is looked up with the move count, then formatted with the same
                // count.
                m_AddStepTextMesh.text = string.Format(LanguageManager.GetLangQuantityString(ADD_STEP_TEMPLATE, Configuration.ADD_MOVES_COUNT), Configuration.ADD_MOVES_COUNT);
            }
            else if(Manager.instance.GameManager.IsTimeEnabled)
            {
                // The time count is cast to int only for the template lookup; the value formatted
                // into the text is the uncast one.
                m_AddStepTextMesh.text = string.Format(LanguageManager.GetLangQuantityString(ADD_TIME_TEMPLATE, (int)Configuration.ADD_TIME_COUNT), Configuration.ADD_TIME_COUNT);
            }
            else
            {
                // In neither steps nor time mode the paid option is hidden, although its anchor
                // stays in slot 0.
                m_BuyStepDefaultContainer.SetActive(false);
            }

            // The price is written whenever CanBuySteps is true, even if the container was just
            // hidden.
            m_PriceTextMesh.text = Configuration.ADD_IN_GAME_COST.ToString();
        }
        else
        {
            m_BuyStepDefaultContainer.SetActive(false);
        }

        // The ad option moves whatever is in slot 0 down to slot 1. With both flags true, slot 0
        // is the ad anchor and slot 1 the paid anchor. With only the paid flag, slot 0 is the paid
        // anchor and slot 1 is null.
        if (CanBuyStepsByAds)
        {
            buttonsAnchors[1] = buttonsAnchors[0];
            buttonsAnchors[0] = m_BuyStepByAdsAnchor;

            m_BuyStepByAdsContainer.SetActive(true);

            if(Manager.instance.GameManager.IsStepsEnabled)
            {
                m_AddStepByAdsTextMesh.text = string.Format(LanguageManager.GetLangQuantityString(ADD_STEP_TEMPLATE, Configuration.ADD_MOVES_BY_ADS_COUNT), Configuration.ADD_MOVES_BY_ADS_COUNT);
            }
            else if(Manager.instance.GameManager.IsTimeEnabled)
            {
                m_AddStepByAdsTextMesh.text = string.Format(LanguageManager.GetLangQuantityString(ADD_TIME_TEMPLATE, (int)Configuration.ADD_BY_ADS_TIME_COUNT), Configuration.ADD_BY_ADS_TIME_COUNT);
            }
            else
            {
                m_BuyStepByAdsContainer.SetActive(false);
            }
        }
        else
        {
            m_BuyStepByAdsContainer.SetActive(false);
        }

        // Skips empty slots and any slot with no matching entry in m_ButtonsAnchorPositions.
        for(int i = 0; i < buttonsAnchors.Length; ++i)
        {
            if(buttonsAnchors[i] == null || m_ButtonsAnchorPositions.Length <= i)
            {
                continue;
            }

            buttonsAnchors[i].pixelOffset = m_ButtonsAnchorPositions[i];
        }
    }
    #endregion
}
