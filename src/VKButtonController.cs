/*
 * Keeps this button only on devices whose system language is in m_EnableButtonLanguages, and
 * otherwise deactivates it.
 */
using UnityEngine;
using Com.Drasara.DwarfRush.Model.VkPlatform;

public class VKButtonController : MonoBehaviour
{
    [SerializeField]
    // Языки: Русский
    private SystemLanguage[] m_EnableButtonLanguages = { SystemLanguage.Russian };
	
	void Awake()
    {
        SystemLanguage language = Application.systemLanguage;
        foreach (SystemLanguage l in m_EnableButtonLanguages)
        {
            if (language == l)
                return;
        }

        // Reached only when no listed language matched.
        gameObject.SetActive(false);
	}
    
    private void OnOpenVKRequest()
    {
        VkPlatformManager.Instance.Show();
    }
}
