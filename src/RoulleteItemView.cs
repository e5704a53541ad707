/*
 * Fills one wheel sector from a RoulleteItem model, where each assignment of model re-runs
 * UpdateView. UpdateView picks the icon sprite and localized name by item type and writes the
 * count. OnTake only plays the take clip.
 */
using UnityEngine;

/// <summary>
/// One sector of the prize wheel. Setting the model draws its prize; a null model leaves the
/// sector empty. The CurveMover flies the prize to where it is collected.
/// </summary>
[RequireComponent(typeof(CurveMover))]
public class RoulleteItemView : MonoBehaviour
{
    private const string MONEY_NAME = "roullete_item_money";
    private const string ENERGY_NAME = "roullete_item_energy";
    /// <summary>
    /// Filled with the numeric value of spell.Kind, so a Kind whose value is 3 gives "spell_3_fg".
    /// </summary>
    private const string SPELL_SPRITE_TEMPLATE = "spell_{0}_fg";

    public GameObject content;
    public UISprite icon;
    public string moneySpriteName;
    public string energySpriteName;
    public TextMesh countMesh;
    public TextMesh nameMesh;

    public Animation takeAnimation;
    public string takeAnimationName;

    private RoulleteItem mModel;

    private CurveMover _curveMover;
    public CurveMover curveMover
    {
        get
        {
            // Fetched once and cached; RequireComponent keeps a CurveMover on this object.
            if (_curveMover == null)
            {
                _curveMover = GetComponent<CurveMover>();
            }
            return _curveMover;
        }
    }

    public RoulleteItem model
    {
        get
        {
            return mModel;
        }
        set
        {
            mModel = value;
            UpdateView();
        }
    }

    /// <summary>
    /// A taken spell is switched off by the wheel, so a new prize switches the sector back on.
    /// </summary>
    private void UpdateView()
    {
        if (mModel == null)
        {
            // Only the content is hidden, and the sector object itself stays active.
            if (content != null)
                content.SetActive(false);
            return;
        }

        gameObject.SetActive(true);
        if (content != null)
            content.SetActive(true);

        string spriteName = null;
        string itemName = null;
        switch (mModel.itemType)
        {
            case RoulleteItem.ItemType.money:
                spriteName = moneySpriteName;
                itemName = LanguageManager.GetLangString(MONEY_NAME);
                break;
            case RoulleteItem.ItemType.energy:
                spriteName = energySpriteName;
                itemName = LanguageManager.GetLangString(ENERGY_NAME);
                break;
            case RoulleteItem.ItemType.spell:
                Spell spell = null;
                // When the spell id is not found, spriteName stays null and itemName stays null,
                // so the icon keeps its previous sprite and the name is shown empty.
                if (Configuration.TryGetSpell(mModel.thingId, out spell) && spell != null)
                {
                    spriteName = string.Format(SPELL_SPRITE_TEMPLATE, (byte)spell.Kind);
                    itemName = LanguageManager.GetLangString(spell.Name);
                }
                break;
        }

        // A null sprite name, from an unknown spell or an unset inspector field, leaves the icon
        // unchanged rather than blanking it.
        if (icon != null && spriteName != null)
            icon.spriteName = spriteName;

        if (countMesh != null)
            countMesh.text = mModel.count.ToString();

        if (nameMesh != null)
            nameMesh.text = itemName ?? string.Empty;
    }

    public void OnTake()
    {
        // With no clip or no clip name set, taking the prize plays nothing.
        if (takeAnimation != null && !string.IsNullOrEmpty(takeAnimationName))
            takeAnimation.Play(takeAnimationName);
    }
}
