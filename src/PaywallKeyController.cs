/*
 * Shows one paywall key slot as collected or not by switching between two child objects.
 */
using UnityEngine;

public class PaywallKeyController : MonoBehaviour 
{
    [SerializeField]
    private GameObject m_KeyCollectedObject;
    [SerializeField]
    private GameObject m_KeyNotCollectedObject;

    private GameObject m_CachedGameObject;
    private bool m_IsCollected;

    public GameObject CachedGameObject
    {
        get
        {
            if (m_CachedGameObject == null)
                m_CachedGameObject = gameObject;
            return m_CachedGameObject;
        }
    }

    public bool IsCollected
    {
        get
        {
            return m_IsCollected;
        }
        set
        {
            // Every assignment refreshes the objects, even when the value does not change.
            m_IsCollected = value;
            UpdateView();
        }
    }

    private void UpdateView()
    {
        m_KeyCollectedObject.SetActive(IsCollected);
        m_KeyNotCollectedObject.SetActive(!IsCollected);
    }
}
