/*
 * Centres a row of labels and sprites by moving this transform left by half their combined width.
 * That width is the labels' printed widths times their x scales, plus the sprites' x scales, plus
 * addingWidth. It is recomputed when any label text or the sprites' total scale changes, and null
 * entries in either array are skipped.
 */
using UnityEngine;

public class UICenterRatingPanel : MonoBehaviour
{
    public UILabel[] labels;

    public UISprite[] sprites;

    public string[] labelsTexts;

    public float spritesTotalWidth;

    public float addingWidth;

    public Transform cachedTransform;

    void Start()
    {
        if (cachedTransform == null)
        {
            cachedTransform = transform;
        }
        // labelsTexts starts as nulls, so the first Update re-measures every label with non-null
        // text.
        labelsTexts = new string[labels.Length];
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
            if (labels[i].text != labelsTexts[i])
            {
                labelsTexts[i] = labels[i].text;
                isChanged = true;
            }
        }
        float calculateSpritesTotalWidth = 0.0f;
        for (int i = 0; i < sprites.Length; i++)
        {
            if (sprites[i] == null)
            {
                continue;
            }
            calculateSpritesTotalWidth += sprites[i].cachedTransform.localScale.x;
        }
        // spritesTotalWidth is public, but any inspector value is overwritten as soon as it
        // differs from the measured sum.
        if (calculateSpritesTotalWidth != spritesTotalWidth)
        {
            isChanged = true;
            spritesTotalWidth = calculateSpritesTotalWidth;
        }
        if (isChanged)
        {
            float result = spritesTotalWidth + addingWidth;
            for (int i = 0; i < labels.Length; i++)
            {
                if (labels[i] == null)
                {
	                continue;
	            }
	            result += labels[i].font.CalculatePrintedSize(labelsTexts[i], true, UIFont.SymbolStyle.None).x * labels[i].cachedTransform.localScale.x;
	        }

            // Example: sprites 40 + adding 10 + labels 150 = 200, so x becomes -100.
            result *= 0.5f;

            Vector3 scale = this.cachedTransform.localPosition;
            scale.x = -result;
            this.cachedTransform.localPosition = scale;
        }
    }
}
