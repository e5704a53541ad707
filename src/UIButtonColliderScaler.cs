/*
 * Resizes a BoxCollider's width to the combined printed widths of several labels plus a fixed
 * margin whenever any label's text changes. The collider centre is shifted by half the width, so
 * from the object's origin the collider extends right for `left` and left for `right`.
 */
using UnityEngine;

public class UIButtonColliderScaler : MonoBehaviour
{
    public SideEnum side;
    public enum SideEnum : byte
    {
        left,
        right
    }

    public BoxCollider cachedCollider;

    public UILabel[] labels;
    public string[] texts;

    public float addedWidth;

    void Start()
    {
        if (cachedCollider == null)
        {
            cachedCollider = GetComponent<Collider>() as BoxCollider;
        }
        if (cachedCollider == null)
        {
            Destroy(this);
        }

        // texts starts as nulls, so the first Update treats every non-null label with non-null
        // text as changed.
        texts = new string[labels.Length];
    }

    void Update()
    {
        bool isChanged = false;
        for (int i = 0; i < labels.Length; i++)
        {
            if (labels[i] == null)
            {
                continue;
            }
            if (labels[i].text == texts[i])
            {
                continue;
            }
            texts[i] = labels[i].text;
            isChanged = true;
        }
        if (!isChanged)
            return;

        float result = addedWidth;
        for (int i = 0; i < labels.Length; i++)
        {
            if (labels[i] == null)
            {
                continue;
            }
            // Null labels are skipped here just as in the change check.
            result += labels[i].font.CalculatePrintedSize(texts[i], true, UIFont.SymbolStyle.None).x * labels[i].cachedTransform.localScale.x;
        }

        Vector3 size = cachedCollider.size;
        size.x = result;
        cachedCollider.size = size;

        size = cachedCollider.center;
        switch (side)
        {
            case SideEnum.left:
                // With `left`, the centre at +w/2 makes the collider span 0..w; `right` mirrors
                // this to -w..0.
                size.x = result * 0.5f;
                break;
            case SideEnum.right:
                size.x = -result * 0.5f;
                break;
        }
        cachedCollider.center = size;
    }
}
