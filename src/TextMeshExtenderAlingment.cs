/*
 * Places this object to the right of a TextMeshExtender's text, starting from defaultPosition. The
 * shift is the text width plus additionalWidth for Left, or half of that for Center. It
 * repositions only when the width changes, and it also runs in the editor. Start calls Update so
 * the object is placed before the first frame.
 */
using UnityEngine;

[ExecuteInEditMode]

public class TextMeshExtenderAlingment : MonoBehaviour {

	public enum Alignment {
		Center,
		Left
	}
	
	public Alignment alignment;
	public TextMeshExtender textMeshExtender;
	
	public float additionalWidth;
	
	float mPreviousWidth;
	
	public Vector3 defaultPosition;
	
	void Start() {
		Update();
	}

	void Update () {
		if(textMeshExtender == null) {
			return;
		}
		
		// mPreviousWidth starts at 0, so a width of zero never triggers placement.
		if(mPreviousWidth != textMeshExtender.Width) {
			switch(alignment) {
			    	case Alignment.Center:
			  		mPreviousWidth = textMeshExtender.Width;
			    		
			    		float w = mPreviousWidth + additionalWidth;
			    		transform.localPosition = defaultPosition + new Vector3(w / 2, 0, 0);
			    		break;
			    	case Alignment.Left:
			    		mPreviousWidth = textMeshExtender.Width;
			    		
			    		w = mPreviousWidth + additionalWidth;
			    		transform.localPosition = defaultPosition + new Vector3(w, 0, 0);
			    		break;
			}
		}
	}
}
