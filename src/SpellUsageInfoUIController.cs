/*
 * Shows a spell's description and either its price or a use option, and reports a decline press to
 * reciever. The shown model supplies the id and the owned count, while the text and price come
 * from the Configuration entry with that id.
 */
using System;

using UnityEngine;

public class SpellUsageInfoUIController
    : MonoBehaviour
{
    #region Fields

    [SerializeField]
    public GameObject reciever;

    [SerializeField]
    public TextMesh spellDescriptionMesh;

    [SerializeField]
    public TextMesh priceMesh;

    [SerializeField]
    public GameObject priceRoot;

    [SerializeField]
    public GameObject useRoot;

    [SerializeField]
    public Single showedHeight;

    [SerializeField]
    public Single hidedHeight;

    [SerializeField]
    public Spell model;

    #endregion

    #region PublicMethods

    public void UpdateView()
    {
        // Without a model or a matching Configuration entry the panel keeps whatever it last
        // showed.
        if (model == null)
            return;

        Spell sampleModel = null;
        if (!Configuration.TryGetSpell(model.id, out sampleModel) || sampleModel == null)
            return;

        spellDescriptionMesh.text = LanguageManager.GetLangString(sampleModel.Description, false);
        priceMesh.text = sampleModel.Price.ToString();

        // Exactly one of price and use is shown: price when none are owned (or no count is known).
        priceRoot.SetActive(model.spellDescription == null || model.spellDescription.count <= 0);
        useRoot.SetActive(model.spellDescription != null && model.spellDescription.count > 0);
    }

    #endregion

    #region Events

    private void OnDeclineButtonPressed()
    {
        if (reciever != null)
            reciever.SendMessage("OnSpellUsageDelcined");
    }

    #endregion
}
