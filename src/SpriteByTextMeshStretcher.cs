/*
 * Stretches a transform's x scale to the width a TextMeshExtender reports, plus padding and never
 * below a minimum. It recomputes only when the text differs from the last text it handled.
 */
using System;
using UnityEngine;

public class SpriteByTextMeshStretcher : MonoBehaviour
{
    [SerializeField] private TextMeshExtender m_TextMeshExtender;
    [SerializeField] private float m_AddingWidth;
    [SerializeField] private float m_MinimalWidth;

    private string cachedText;
    [SerializeField] private Transform m_ScaleTransform;

    void Start()
    {
        if (m_ScaleTransform == null)
        {
            m_ScaleTransform = transform;
        }
    }
    void Update()
    {
        if (!string.Equals(cachedText, m_TextMeshExtender.Text))
        {
            float result = m_TextMeshExtender.Width;

            result += m_AddingWidth;
            // Example: a text width of 80 plus 20 padding is 100, which a minimum of 150 raises to
            // 150.
            if (result < m_MinimalWidth)
            {
                result = m_MinimalWidth;
            }

            Vector3 scale = m_ScaleTransform.localScale;
            scale.x = result;
            m_ScaleTransform.localScale = scale;

            cachedText = m_TextMeshExtender.Text;
        }
    }
}
