/*
 * Fades a sprite's color through the colors array in a loop, at a rate set by timeCoefficient.
 * Start picks the target index and takes the sprite's current color as the start of the fade.
 * Update advances the blend and, once it passes 1, moves to the next index and calls Start again.
 */
using UnityEngine;

public class ColorSmoothChanger : MonoBehaviour {
	public UISprite sprite;
	public Color[] colors;

	float mColorTimer;
	int mCurrentColorNumber;
	Color mCurrentColor;
	Color mPreviousColor;

	public float timeCoefficient = 0.3f;

	// Use this for initialization
	void Start() {
		if(colors == null || colors.Length == 0) {
			mCurrentColorNumber = -1;
			return;
		}

		// An index past the end wraps back to 0, so after the last color the fade returns to the
		// first.
		mCurrentColorNumber = mCurrentColorNumber < 0 ? 0 : mCurrentColorNumber;
		mCurrentColorNumber = mCurrentColorNumber >= colors.Length ? 0 : mCurrentColorNumber;

		mPreviousColor = sprite.color;
		mCurrentColor = colors[mCurrentColorNumber];
	}

	void Update() {
		if(mCurrentColorNumber < 0) {
			Start();
		}

		if(mCurrentColorNumber < 0) {
			return;
		}

		// The blend runs from 0 to 1, so with timeCoefficient 0.3 each fade takes about 3.3
		// seconds.
		mColorTimer += Time.deltaTime * timeCoefficient;

		Color color = Color.Lerp(mPreviousColor, mCurrentColor, mColorTimer);
		sprite.color = color;

		if(mColorTimer > 1) {
			mColorTimer = 0;
			mCurrentColorNumber++;
			Start();
		}
	}
}
