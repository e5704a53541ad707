/*
 * Centres a row of labels by moving a transform left by half their total printed width, less
 * rightOffset, each time any label text changes. Start runs Update immediately, so the layout
 * applies before the first frame.
 */
using UnityEngine;

public class UICenterItemsController : MonoBehaviour
{
    public UILabel[] labels;

    public string[] texts;

    public float rightOffset;

    public Transform centerTransform;

	void Start()
	{
	    if (centerTransform == null)
	    {
	        centerTransform = transform;
	    }
        totalWidth = -1;
        Update();
	}

	void Update()
	{
	    // The cache is recreated when the label count changes; its null entries force a
	    // re-measure.
	    if (labels.Length != texts.Length)
	    {
	        texts = new string[labels.Length];
	    }
        bool isChanged = false;
	    for (int i = 0; i < labels.Length; i++)
	    {
	        if (texts[i] == labels[i].text)
	        {
	            continue;
	        }
	        texts[i] = labels[i].text;
	        isChanged = true;
	    }

        if (isChanged)
        {
            float result = 0.0f;
            for (int i = 0; i < labels.Length; i++)
            {
                float width = labels[i].font.CalculatePrintedSize(texts[i], true, UIFont.SymbolStyle.None).x * labels[i].cachedTransform.localScale.x;
                result += width;
            }
            result *= 0.5f;
            // Example: widths 100 and 60 halve to 80, and rightOffset 10 leaves 70, so x becomes
            // -70.
            result -= rightOffset;

            centerTransform.localPosition = new Vector3(-result, 0, 0);
        }
    }

    public float totalWidth;
}
