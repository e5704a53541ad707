/*
 * Watches a UILabel and re-enables its MeshRenderer, if disabled, whenever the label text differs
 * from the last value seen. Awake runs the check if a label is already assigned, and Start first
 * falls back to a UILabel on the same object.
 */
using UnityEngine;

public class UILabelLocalizator : MonoBehaviour
{
    public UILabel label;
    public bool singleLine;

    string mSettupedText;

    void Awake()
    {
        if (label != null)
        {
            Update();
        }
    }

    void Start()
    {
        if (label == null)
        {
            label = GetComponent<UILabel>();
        }

        Update();
    }

    void Update()
    {
        if (label == null)
        {
            // The cached text is cleared so that a label assigned later triggers the check again.
            if (mSettupedText != null)
            {
                mSettupedText = null;
            }
            return;
        }
        if (label != null)
        {
            if (mSettupedText == null || mSettupedText != label.text)
            {
                mSettupedText = label.text;

                MeshRenderer r = label.gameObject.GetComponent<MeshRenderer>();
                if (r != null && !r.enabled)
                {
                    r.enabled = true;
                }
            }
        }
    }
}
