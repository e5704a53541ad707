/*
 * Eases a number from leftPoint to rightPoint over endTime, and can run backwards when isReverse
 * is set. The easing shape is a cubic Bezier from (0,0) to (1,1) with control points p1 and p2.
 * Outside the time span GetValue returns the end values.
 */
using UnityEngine;

public class CubicBezierTimeCurve {
	public Vector2 p1;
	public Vector2 p2;
	public float endTime;
	public bool isReverse;
	public float leftPoint;
	public float rightPoint;
	
	public CubicBezierTimeCurve(Vector2 p1, Vector2 p2, float endTime, bool isReverse, float leftPoint, float rightPoint) {
		this.p1 = p1;
		this.p2 = p2;
		this.endTime = endTime;
		this.isReverse = isReverse;
		this.leftPoint = leftPoint;
		this.rightPoint = rightPoint;
	}
	
	public float GetValue(float time) {
		if(isReverse) {
			time = endTime - time;
		}
		
		if(time <= 0) {
			return leftPoint;
		}
		
		if(time >= endTime) {
			return rightPoint;
		}
		
		float t = time / endTime;
		
		Vector2 bezier = GetBezierValue(t);
		// The curve parameter t is used directly and only y is read. For example, if y is 0.5 with
		// leftPoint 2 and rightPoint 6, the result is 0.5*4 + 2 = 4.
		bezier *= rightPoint - leftPoint;
		float res = bezier.y;
		
		return res + leftPoint;
	}
	
	public Vector2 GetBezierValue(float t) {
		float f = 1f - t;
		float f2 = f * f;
		float f3 = f2 * f;
		float f4 = t * t;
		float f5 = f4 * t;
		
		Vector2 result = Vector2.zero * f3;
		result += 3f * t * f2 * p1;
		result += 3f * f4 * f * p2;
		result += f5 * Vector2.one;
		
		return result;
	}
}
