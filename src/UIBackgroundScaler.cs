/*
 * Sizes a background's x scale to the printed width of a UILabel's text, times the label's x
 * scale, plus padding and never below a minimum. It recomputes whenever the label text differs
 * from the last measured text.
 */
using UnityEngine;

public class UIBackgroundScaler : MonoBehaviour
{
    public UILabel label;
    public float addingWidth;

    public float minimalWidth;

    public string CalculatedText;

    public Transform scaleTransform;

    void Start()
    {
        if (scaleTransform == null)
        {
            scaleTransform = transform;
        }
    }
    void Update()
    {
        if (CalculatedText != label.text)
        {
            CalculatedText = label.text;

            float result = label.font.CalculatePrintedSize(CalculatedText, true, UIFont.SymbolStyle.None).x;
            // The font measures in its own units, and the label's x scale converts that to local
            // width: 10 units at scale 24 gives 240.
            result *= label.cachedTransform.localScale.x;

            result += addingWidth;
            if (result < minimalWidth)
            {
                result = minimalWidth;
            }

            Vector3 scale = scaleTransform.localScale;
            scale.x = result;
            scaleTransform.localScale = scale;
        }
    }
}
