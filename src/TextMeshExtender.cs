/*
 * Keeps a TextMesh's text in step with the Text field, can wrap it to containerWidth, and measures
 * its Width and Height in local units. Awake, Start and Update each call CheckTextMesh, which
 * picks up a new or changed TextMesh. They then call CheckText, which syncs the text, lays it out
 * and measures it again. Update also draws debug lines showing the measured size. Because of
 * ExecuteInEditMode, all of this runs in the editor too.
 */
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
[ExecuteInEditMode]
public class TextMeshExtender : MonoBehaviour {
	TextMesh _textMesh;
	public TextMesh TextMesh;

	string _text;
	public string Text;

    public bool singleLineMode = true;
    /// <summary>
    /// Holds the last applied mode, so a change to singleLineMode triggers a new layout.
    /// </summary>
    bool mSingleLineMode = true;

	public float Width { get; private set; }
    public float Height { get; private set; }

	/// <summary>
	/// Set whenever the text or the mesh changes, so the next CheckText redoes the layout.
	/// </summary>
	bool needContainerUpdate = false;
	public float containerWidth = 0;

    private float mHalfHeight;

    protected virtual void Awake() {
		CheckTextMesh();
		CheckText();
	}

	protected virtual void Start() {
		CheckTextMesh();
		CheckText();
	}

	protected virtual void Update() {
		CheckTextMesh();
		CheckText();

        Debug.DrawLine(transform.position, transform.TransformPoint(new Vector3(Width, 0)));
        // The height line starts at the anchor point and follows the direction the text extends:
        // up for lower anchors, both ways for middle anchors, down for upper anchors.
        switch(TextMesh.anchor) {
            case TextAnchor.LowerCenter:
            case TextAnchor.LowerLeft:
            case TextAnchor.LowerRight:
                Debug.DrawLine(transform.position, transform.TransformPoint(new Vector3(0, Height)));
                break;
            
            case TextAnchor.MiddleCenter:
            case TextAnchor.MiddleLeft:
            case TextAnchor.MiddleRight:
                Debug.DrawLine(transform.position, transform.TransformPoint(new Vector3(0, mHalfHeight)));
                Debug.DrawLine(transform.position, transform.TransformPoint(new Vector3(0, -mHalfHeight)));
                break;

            case TextAnchor.UpperCenter:
            case TextAnchor.UpperLeft:
            case TextAnchor.UpperRight:
                Debug.DrawLine(transform.position, transform.TransformPoint(new Vector3(0, -Height)));
                break;
        }
	}
	
	void CheckTextMesh() {
		if(TextMesh == null) {
			// _textMesh is not set in this branch, so the next call also takes the branch below
			// and reads the text again.
			TextMesh = gameObject.GetComponent<TextMesh>();
			
			Text = TextMesh.text;
			_text = Text;
			
			CalculateTextWidth();
			
			needContainerUpdate = true;
		} else if(TextMesh != _textMesh) {
			_textMesh = TextMesh;
			
			_text = _textMesh.text;
			Text = _text;
			
			CalculateTextWidth();
			
			needContainerUpdate = true;
		}
	}
	
	void CheckText() {
		if(TextMesh != null) {
			// When the mesh text and the field differ, the mesh's text is copied into the field.
			if(TextMesh.text != Text) {
				Text = TextMesh.text;
				needContainerUpdate = true;
			}
		}
		
		if(Text != _text) {
			_text = Text;
			TextMesh.text = Text;
			
			CalculateTextWidth();
			
			needContainerUpdate = true;
		}
		
		if(mSingleLineMode != singleLineMode || needContainerUpdate) {
			mSingleLineMode = singleLineMode;
			
			needContainerUpdate = false;
            if (singleLineMode) {
                // Single-line mode turns every newline into a space.
                TextMesh.text = TextMesh.text.Replace('\n', ' ');
            } else {
			    // A negative width is used as its magnitude, and a width of zero falls back to
			    // 100.
			    if (containerWidth < 0) {
				    containerWidth *= -1;
			    }

			    if (containerWidth == 0) {
				    containerWidth = 100;
			    }
			
			    GUIStyle style = new GUIStyle();
			    style.font = TextMesh.font;
			    style.fontSize = TextMesh.fontSize;
			    style.fontStyle = TextMesh.fontStyle;
			
			    GUIContent content = new GUIContent();
			
			    // The test size.x*characterSize > containerWidth*10 is the same as comparing a
			    // Width-style measure (0.1*size.x*characterSize) with containerWidth.
			    float maxWidth = containerWidth * 10f;
			
			    // Greedy word wrap: words are added to the current line until the next one would
			    // overflow, and then the line is closed with a newline. A single word wider than
			    // the limit stays on its own line.
			    var TEXTS = TextMesh.text.Split(' ');
			    Vector2 size;
			
			    string tempText = string.Empty;
			    string resultText = tempText;
			
			    foreach(string text in TEXTS) {
				    // tempText starts empty, so the first line begins with a space.
				    string next = tempText + " " + text;
				
				    content.text = next;
				
				    size = style.CalcSize(content);
				
				    size.x *= TextMesh.characterSize;
				
				    if(size.x > maxWidth) {
					    resultText = resultText + tempText + "\n";
					    tempText = text;
				    } else {
					    tempText = next;
				    }
			    }
			
			    resultText += tempText;
			    resultText = resultText.Substring(1, resultText.Length - 1);	// remove first " "
			
			    TextMesh.text = resultText;
            }
			
			// Stored as last-seen and as Text, so the wrapped text is not taken for a new edit
			// next frame; the sizes are measured again on the wrapped text.
			_text = TextMesh.text;
			Text = TextMesh.text;
			CalculateTextWidth();
		}
	}
	
	public void CalculateTextWidth() {
		if(TextMesh == null) {
			Width = 0;
			return;
		}
		
		GUIStyle style = new GUIStyle();
		style.font = TextMesh.font;
		style.fontSize = TextMesh.fontSize;
		style.fontStyle = TextMesh.fontStyle;
		
		Vector2 size = style.CalcSize(new GUIContent(TextMesh.text));

		// GUI pixel sizes become local units through a factor of 0.1*characterSize. For example,
		// 200 by 20 pixels at characterSize 1 gives Width 20 and Height 2.
		Width = size.x * 0.1f * TextMesh.characterSize;
        Height = size.y * 0.1f * TextMesh.characterSize;

        mHalfHeight = Height / 2;
	}
}
