/*
 * Localizes its Text whenever the content changes: the current text is used as the lookup key and
 * replaced by the translated string.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class UITextLanguager : MonoBehaviour {
    private Text m_Text = null;

    [SerializeField]
    private bool m_SingleLine = false;

    public Text Text {
        get {
            if(m_Text == null) {
                m_Text = GetComponent<Text>();
            }

            return m_Text;
        }
    }

    private string mSettupedText = null;

    /// <summary>
    /// Awake and Start both localize, so the text is translated before the first frame.
    /// </summary>
    private void Awake() {
        Update();
    }

    private void Start() {
        Update();
    }

    private void Update() {
        // A null last value forces the first lookup; after that, any outside change to the text is
        // translated again.
        if(mSettupedText == null ||  mSettupedText != Text.text) {
            Text.text =LanguageManager.Instance.GetString(Text.text, m_SingleLine);
            mSettupedText = Text.text;
        }
    }
}
