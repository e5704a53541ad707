/*
 * Builds and refreshes a row of spell buttons from Manager.instance.GetAllSpells. The first
 * UpdateView with an empty list creates one SpellUIController per spell under the grid, with
 * staggered animation timers, and later calls refresh the existing ones. Each spell button reports
 * clicks to this object, and OnSpellSelected forwards them to reciever.
 */
using System.Collections.Generic;

using UnityEngine;

using System;

public class SpellListUIController
    : MonoBehaviour
{
    #region Fields

    [SerializeField]
    public GameObject reciever;

    [SerializeField]
    public UIGrid grid;

    [SerializeField]
    public LinkedList<SpellUIController> spellsUIC = new LinkedList<SpellUIController>();

    [SerializeField]
    public GameObject prefab;

    [SerializeField]
    public Single spellsAnimationPeriod = 3.0f;

    [SerializeField]
    public Single offsetBetweenAnimation = 0.3f;

    #endregion

        #region PrivateFields

    private Vector3 mDefaultPosition;
    private Boolean mDefaultPositionIsReaded;

    #endregion

    #region Methods

    /// <summary>
    /// The first call stores the panel's world position and every later call moves the panel back
    /// to it. If there are no spells, nothing is created and the next call tries again.
    /// </summary>
    public void UpdateView()
    {
        if (spellsUIC.Count == 0)
            AddSpells();
        else
            foreach(var item in spellsUIC)
                if (item != null)
                    item.UpdateView();

        if (!mDefaultPositionIsReaded)
        {
            mDefaultPosition = transform.position;
            mDefaultPositionIsReaded = true;
        }
        else
            transform.position = mDefaultPosition; 
    }

    #endregion

    #region PrivateMethods

    private void AddSpells()
    {
        Spell[] modelArry = Manager.instance.GetAllSpells();

        if (modelArry.Length == 0)
            return;

        for (int i = 0; i < modelArry.Length; ++i)
        {
            SpellUIController ctrl = (UnityEngine.Object.Instantiate(prefab) as GameObject).GetComponent<SpellUIController>();
            ctrl.transform.parent = grid.transform;
            ctrl.transform.localPosition = Vector3.zero;
            ctrl.transform.localScale = Vector3.one;
            ctrl.model = modelArry[i];
            ctrl.isAnimationEnabled = true;
            ctrl.animationPeriod = spellsAnimationPeriod;
            // Staggers the idle animations: with period 3 and offset 0.3, the third spell (i = 2)
            // gets animationOffset 3.6 and first plays after 6.6 seconds.
            ctrl.animationOffset = spellsAnimationPeriod + offsetBetweenAnimation*i;
            ctrl.timeToNextAnimation = spellsAnimationPeriod + ctrl.animationOffset;

            ctrl.reciever = gameObject;

            ctrl.UpdateView();
            spellsUIC.AddLast(ctrl);
        }

        grid.Reposition();
        Vector3 pos = grid.transform.localPosition;
        // Shifts the grid by minus half the row width plus half a cell: 4 spells with cellWidth
        // 100 give x = -150.
        pos.x = -modelArry.Length*grid.cellWidth*0.5f + grid.cellWidth*0.5f;
        grid.transform.localPosition = pos;
    }

    #endregion

    #region Events

    /// <summary>
    /// Receives the message each SpellUIController sends on click, because AddSpells sets their
    /// reciever to this object.
    /// </summary>
    private void OnSpellSelected(Spell spell)
    {
        if (reciever != null)
            reciever.SendMessage("OnSpellSelected", spell, SendMessageOptions.DontRequireReceiver);
    }

    #endregion
}
