/*
 * Evaluates a quadratic Bezier from p0 through control point p1 to p2 over time from 0 to endTime,
 * optionally reversed. GetValue returns p0 or p2 outside that span and otherwise uses t = time /
 * endTime.
 */
using UnityEngine;

public class QuadraticBezierCurve {
	public Vector2 p0;
	public Vector2 p1;
	public Vector2 p2;
	public float endTime;
	public bool isReverse;

	public QuadraticBezierCurve(Vector2 p0, Vector2 p1, Vector2 p2, float endTime, bool isReverse) {
		this.p0 = p0;
		this.p1 = p1;
		this.p2 = p2;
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
			return p2;
		}

		float t = time / endTime;

		Vector2 bezier = GetBezierValue(t);

		return bezier;
	}
	
	/// <summary>
	/// In Bernstein form, t = 0.5 gives 0.25*p0 + 0.5*p1 + 0.25*p2.
	/// </summary>
	public Vector2 GetBezierValue(float t) {
		float f = 1f - t;
		float f2 = f * f;
		float f3 = t * t;

		Vector2 result = p0 * f2;
        result += 2f * t * f * p1;
        result += f3 * p2;

		return result;
	}
}
