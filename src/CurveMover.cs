/*
 * Moves the object to a target along a quadratic Bezier, in world space or in its parent's space.
 * The control point is the start position shifted sideways on x by a random amount. MoveTo
 * activates the object if it is inactive and chooses the space. The Global and Local variants
 * build the curve and start a coroutine. The coroutine sets the position each frame until
 * moveDuration has passed, then snaps to the target, clears onMoving and runs the callback.
 */
using UnityEngine;
using System.Collections;
using System;

public class CurveMover : MonoBehaviour {
	static System.Random RANDOM = new System.Random();

	Transform _cachedTransform;
	public Transform cachedTransform {
		get {
			if(_cachedTransform == null) {
				_cachedTransform = transform;
			}
			return _cachedTransform;
		}
	}

	public bool onMoving { get; private set; }
	public float maxDeviation;

	public void MoveTo(Vector2 pos, float moveDuration, Action callback = null, bool moveInGlobal = false) {
		if(!gameObject.activeSelf) {
			gameObject.SetActive(true);
		}
		
		if(moveInGlobal) {
			GlobalMoveTo(pos, moveDuration, callback);
		} else {
			LocalMoveTo(pos, moveDuration, callback);
		}
	}
	
	private void GlobalMoveTo(Vector2 pos, float moveDuration, Action callback) {
		// With maxDeviation 1, Next(200) gives 0 to 199, so dev lies between -1 and 0.99 in steps
		// of 0.01. With maxDeviation 0, Next(0) returns 0, so the control point stays on the
		// start.
		float dev = RANDOM.Next((int)(maxDeviation * 200)) * 0.01f - maxDeviation;
		
		Vector3 cp1 = new Vector3(cachedTransform.position.x + dev, cachedTransform.position.y, cachedTransform.position.z);
		QuadraticBezierCurve bcurve = new QuadraticBezierCurve(cachedTransform.position, cp1, pos, moveDuration, false);
		
		StartCoroutine(OnGlobalMoving(pos, moveDuration, bcurve, callback));
	}
	
	IEnumerator OnGlobalMoving(Vector2 pos, float moveDuration, QuadraticBezierCurve bezierCurve, Action callback) {
		onMoving = true;
		float timer = 0;
		while(timer < moveDuration) {
			// The curve is two-dimensional, so every position assigned while moving has z 0.
			cachedTransform.position = bezierCurve.GetValue(timer);
			
			timer += Time.deltaTime;
			yield return null;
		}
		
		cachedTransform.position = pos;
		onMoving = false;
		
		if(callback != null) {
			callback();
		}
	}
	
	private void LocalMoveTo(Vector2 pos, float moveDuration, Action callback) {
		// The target comes in world space and is converted into the parent's space. With no
		// parent, the two spaces are the same.
		pos = cachedTransform.parent == null ? pos : (Vector2)cachedTransform.parent.InverseTransformPoint(pos);
		
		float dev = RANDOM.Next((int)(maxDeviation * 200)) * 0.01f - maxDeviation;
		
		Vector3 cp1 = new Vector3(cachedTransform.localPosition.x + dev, cachedTransform.localPosition.y, cachedTransform.localPosition.z);
		QuadraticBezierCurve bcurve = new QuadraticBezierCurve(cachedTransform.localPosition, cp1, pos, moveDuration, false);
		
		StartCoroutine(OnLocalMoving(pos, moveDuration, bcurve, callback));
	}
	
	IEnumerator OnLocalMoving(Vector2 pos, float moveDuration, QuadraticBezierCurve bezierCurve, Action callback) {
		onMoving = true;
		float timer = 0;
		while(timer < moveDuration) {
			cachedTransform.localPosition = bezierCurve.GetValue(timer);
			
			timer += Time.deltaTime;
			yield return null;
		}
		
		cachedTransform.localPosition = pos;
		onMoving = false;
		
		if(callback != null) {
			callback();
		}
	}
}
