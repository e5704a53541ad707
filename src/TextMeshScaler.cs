/*
 * Stretches this object's x scale to the text width plus addedWidth, never below minWidth, and
 * recomputes only when the width changes.
 */
using UnityEngine;

public class TextMeshScaler : MonoBehaviour {
	Transform mTransform;
	
	public float addedWidth;
	public float minWidth;
	
	public TextMeshExtender textMeshExtended;
	
	float mPrevWidth;
	
	void Awake() {
		mTransform = transform;
	}
	
	void Update() {
		if(textMeshExtended.Width == mPrevWidth) {
			return;
		}

		mPrevWidth = textMeshExtended.Width;
		
		float realWidth = mPrevWidth + addedWidth;
		
		// Example: width 3, addedWidth 1 and minWidth 5 give a scale of 5; width 6 gives 7.
		realWidth = realWidth < minWidth ? minWidth : realWidth;
		
		mTransform.localScale = new Vector3(realWidth, mTransform.localScale.y, mTransform.localScale.z);
	}
}
