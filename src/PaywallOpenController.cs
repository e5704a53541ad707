/*
 * Fills the paywall panel for the current island. Setting Island rebuilds the view, and changes to
 * the player's key count redraw only the key slots. The panel is hidden unless the island is a
 * paywall whose key has not been given.
 */
using UnityEngine;
using UnityEngine.UI;

public class PaywallOpenController : MonoBehaviour 
{
    [SerializeField]
    private GameObject m_Container;
    [SerializeField]
    private Text m_DescriptionText;
    [SerializeField]
    private string m_OpenDescriptionTextKey;
    [SerializeField]
    private string m_NotOpenDescriptionTextKey;
    [SerializeField]
    private PaywallKeyController[] m_PaywallKeys;
    [SerializeField]
    private GameObject[] m_OpenIslandObjects;
    [SerializeField]
    private Text m_PaywallCost;

    private Island m_Island;
    public Island Island
    {
        get
        {
            return m_Island;
        }
        set
        {
            m_Island = value;
            UpdateView();
        }
    }

    private void OnSetIslandEvent(Island island)
    {
        Island = island;
    }

    private void Start()
    {
        // Paired with OnDestroy, so key changes stop calling into a destroyed panel.
        PlayerManager.instance.state.OnKeysValueChanged += UpdateKeys;
    }

    private void OnDestroy()
    {
        PlayerManager.instance.state.OnKeysValueChanged -= UpdateKeys;
    }

    private void UpdateView()
    {
        if (Island == null || Island.type != Island.IslandType.Paywall || Island.keyIsGiven)
        {
            m_Container.SetActive(false);
            return;
        }

        m_Container.SetActive(true);

        m_DescriptionText.text = LanguageManager.Instance.GetString(Island.isOpen ? m_OpenDescriptionTextKey : m_NotOpenDescriptionTextKey);

        for (int i = 0; i < m_OpenIslandObjects.Length; i++)
        {
            m_OpenIslandObjects[i].SetActive(Island.isOpen);
        }

        // Reads the current key count directly, since no change event may come.
        UpdateKeys(PlayerManager.instance.state.Keys);

        m_PaywallCost.text = Configuration.PAYWALL_BUY_PRICE.ToString();
    }

    private void UpdateKeys(int keys)
    {
        // A key change before an island is assigned shows nothing; UpdateView shows the keys
        // once the island is set.
        if (Island == null)
            return;
        for (int i = 0; i < m_PaywallKeys.Length; i++)
        {
            // The first valueCount slots are shown and the first keys of them are marked
            // collected. For example, 5 slots, valueCount 3 and keys 2 give slots 0–1 collected,
            // slot 2 empty, and slots 3–4 hidden.
            bool isVisible = i < Island.valueCount;
            m_PaywallKeys[i].CachedGameObject.SetActive(isVisible);
            if (!isVisible)
                continue;
            m_PaywallKeys[i].IsCollected = (i < keys);
        }
    }

    private void OnBuyPaywall()
    {
        // Reads Island.id, so this needs an island to be set.
        GUIManager.instance.OnBuyPaywall(Island.id);
    }
}
