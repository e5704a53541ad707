/*
 * Sets this object's x from a TextMeshExtender's width, relative to the local position it had at
 * Start plus xOffset. The anchor says which point of the text sits at that default, and the
 * alignment says which side the object goes to. The object moves only when the width changes, and
 * it returns to the default while the text object is inactive.
 */
using UnityEngine;

public class TextMeshExtenderAnchor : MonoBehaviour {
	
	public enum Alignment {
		Left,
		Right
	}
	
	public enum Anchor {
		Left,
		Center,
		Right
	}
	
	public Transform objectTransform;
	public TextMeshExtender textMeshExtender;
	
	public Alignment alignment;
	public Anchor anchor;
	
	public float xOffset;
	
	float mPreviousTextMeshWidth;
	
	public Vector3 defaultPosition;
	
	void Start() {
		// Both fields are overwritten here from this object's own transform, replacing any values
		// set before Start.
		objectTransform = transform;
		defaultPosition = objectTransform.localPosition;
	}

	void Update () {
		if(textMeshExtender == null) {
			return;
		}
		
		if(textMeshExtender.gameObject.activeInHierarchy == false) {
			objectTransform.localPosition = defaultPosition;
			
			// Zeroing the stored width means the next frame the text is active repositions the
			// object, unless its width is 0.
			mPreviousTextMeshWidth = 0;
			
			return;
		}
		
		if(mPreviousTextMeshWidth == textMeshExtender.Width) {
			return;
		}
		
		mPreviousTextMeshWidth = textMeshExtender.Width;
		
		float posX = defaultPosition.x + xOffset;
		
		// Example: Center anchor with Left alignment, width 4, default x 1 and offset 0 gives x =
		// 1 - 2 = -1. Left anchor with Left alignment, or Right anchor with Right alignment,
		// leaves x at the default plus the offset.
		switch(anchor) {
		    	case Anchor.Left:
		    		if(alignment == Alignment.Right) {
		    			posX = posX + mPreviousTextMeshWidth;
		    		}
		    		break;
		    	case Anchor.Center:
		    		if(alignment == Alignment.Right) {
		    			posX = posX + mPreviousTextMeshWidth * 0.5f;
		    		}
		    		
		    		if(alignment == Alignment.Left) {
		    			posX = posX - mPreviousTextMeshWidth * 0.5f;
		    		}
		    		break;
		    	case Anchor.Right:
		    		if(alignment == Alignment.Left) {
		    			posX = posX - mPreviousTextMeshWidth;
		    		}
		    		break;
		}
		
		objectTransform.localPosition = new Vector3(posX, defaultPosition.y, defaultPosition.z);
	}
}
