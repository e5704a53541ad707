/*
 * Evaluates a cubic Bezier path over time from 0 to endTime, and can run it backwards when
 * isReverse is set. GetValue returns p0 at or before the start and p3 at or after endTime. For
 * times in between it passes t = time / endTime to GetBezierValue.
 */
using UnityEngine;

public class CubicBezierCurve {
	public Vector2 p0;
	public Vector2 p1;
	public Vector2 p2;
	public Vector2 p3;
	public float endTime;
	public bool isReverse;
	
	public CubicBezierCurve(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3, float endTime, bool isReverse) {
		this.p0 = p0;
		this.p1 = p1;
		this.p2 = p2;
		this.p3 = p3;
		this.endTime = endTime;
		this.isReverse = isReverse;
	}
	
	public Vector2 GetValue(float time) {
		if(isReverse) {
			time = endTime - time;
		}
		
		if(time <= 0) {
			return p0;
		}
		
		if(time >= endTime) {
			return p3;
		}
		
		float t = time / endTime;
		
		Vector2 bezier = GetBezierValue(t);
		
		return bezier;
	}
	
	/// <summary>
	/// Computes the cubic Bernstein sum with p1 and p2 as control points and the end points fixed
	/// at the origin and (1,1).
	/// </summary>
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
