/*
 * Animates a fall to a lower target with a short upward hop first. x moves at a constant speed and
 * y moves under gravity g, while the scale changes with height. DropTo sets up the motion and
 * enables the component. Update steps the motion each frame; after landing it disables itself and
 * runs the callback once.
 */
using UnityEngine;
using System;

public class Drop : MonoBehaviour {
	public float minScale;
	public float maxScale;

	float scaleA;
	float scaleB;

	Vector3 mStartPoint;
	Vector3 mEndPoint;

	float xPath;
	float xSpeed;
	int xCoeff;

	float ySpeed;
	public float DropTime = 1;
	public float g = 9.81f;

	System.Action mCallback;

	bool mIsLocal;

	public bool isBusy { get; private set; }

	void Update() {
		if(!isBusy) {
			enabled = false;
			if(mCallback != null) {
				mCallback();
			}

			mCallback = null;

			return;
		}

		Vector3 position = mIsLocal ? transform.localPosition : transform.position;
		float x = position.x;

		if(x != mEndPoint.x) {
			x = position.x + xSpeed * Time.deltaTime;
			// Once a step passes the target x, x is pinned to the target. xCoeff flips the
			// comparison for moves to the left.
			x = ((mEndPoint.x - x) * xCoeff) <= 0 ? mEndPoint.x : x;
		}

		float y = position.y + ySpeed * Time.deltaTime;
		ySpeed -= g * Time.deltaTime;

		// scale

		Vector3 localScale = transform.localScale;

		if(y < mStartPoint.y && mStartPoint.y > mEndPoint.y) {
			float scale = scaleA * y + scaleB;
			transform.localScale = new Vector3(scale, scale, localScale.z);
		} else {
			transform.localScale = new Vector3(minScale, minScale, localScale.z);
		}

		// y is clamped at the target, and reaching it with x there too ends the drop.
		y = (y > mEndPoint.y) ? y : mEndPoint.y;

		// main position change

		if(mIsLocal) {
			transform.localPosition = new Vector3(x, y);
		} else {
			transform.position = new Vector3(x, y);
		}

		// finish
		if(y == mEndPoint.y && (x == mEndPoint.x || xSpeed == 0)) {
			isBusy = false;
		}
	}

	public void DropTo(Vector3 position, Action callback = null, bool isLocal = false) {
		mIsLocal = isLocal;
		mCallback = callback;
		Vector3 myPosition = isLocal ? transform.localPosition : transform.position;
		// A target above the start is not animated, and the callback runs at once.
		if(position.y > myPosition.y) {
			if(mCallback != null) {
				mCallback();
			}

			mCallback = null;
			return;
		}

		mStartPoint = myPosition;
		mEndPoint = position;

		// Scale is linear in y: minScale at the start height and maxScale at the target height.
		// Example: falling from y 10 to 0 with min 1 and max 2 gives scaleA -0.1 and scaleB 2, so
		// at y 5 the scale is 1.5.
		scaleA = (minScale - maxScale) / Mathf.Abs(myPosition.y - mEndPoint.y);
		scaleB = minScale - myPosition.y * scaleA;

		if(DropTime == 0) {
			DropTime = float.Epsilon;
		}

		xPath = position.x - myPosition.x;
		xSpeed = xPath / DropTime;
		xCoeff = xSpeed < 0 ? -1 : 1;
		
		// The starting upward speed g * DropTime / 3 produces the hop before the fall.
		ySpeed = g * DropTime / 3;

		isBusy = true;
		enabled = true;
	}
}
