/*
 * Shows the usage text for the spell whose id is in spellID, reading the localized string keyed by
 * the spell's name plus "_using"; an unknown id leaves the text unchanged.
 */
using System;

using UnityEngine;

public class SpellUsageDescUIController
    : MonoBehaviour
{
    [SerializeField]
    public TextMesh spellDescriptionMesh;

    public Int32 spellID
    {
        get;
        set;
    }

    #region PublicMethod

    public void UpdateView()
    {
        Spell model = null;
        if (!Configuration.TryGetSpell(spellID, out model) || model == null)
            return;

        spellDescriptionMesh.text = LanguageManager.GetLangString(model.Name + "_using", false);
    }

    #endregion
}
