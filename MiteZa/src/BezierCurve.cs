/// <summary>
/// Cubic Bezier curve over four public points that gives a point, the unit tangent and an
/// approximate arc length; ArcLength is built on PointAt.
/// </summary>
internal sealed class BezierCurve
{
	public Vector32 StartPoint;
	public Vector32 Control1;
	public Vector32 Control2;
	public Vector32 EndPoint;

	public BezierCurve(Vector32 startPoint, Vector32 control1, Vector32 control2, Vector32 endPoint)
	{
		StartPoint = startPoint;
		Control1 = control1;
		Control2 = control2;
		EndPoint = endPoint;
	}

	/// <summary>
	/// Weights the four points by the cubic Bernstein terms, which sum to 1; at t = 0.5 they are
	/// 0.125, 0.375, 0.375 and 0.125.
	/// </summary>
	public Vector32 PointAt(float t)
	{
		float u = 1f - t;
		float b0 = u * u * u;
		float b1 = 3f * u * u * t;
		float b2 = 3f * u * t * t;
		float b3 = t * t * t;
		return b0 * StartPoint + b1 * Control1 + b2 * Control2 + b3 * EndPoint;
	}

	/// <summary>
	/// First derivative of the curve, scaled to unit length so it gives direction only.
	/// </summary>
	public Vector32 TangentAt(float t)
	{
		float u = 1f - t;
		float d0 = 3f * u * u;
		float d1 = 6f * u * t;
		float d2 = 3f * t * t;
		return (d0 * (Control1 - StartPoint) + d1 * (Control2 - Control1) + d2 * (EndPoint - Control2)).Normalized();
	}

	/// <summary>
	/// Adds up the chord lengths between segments + 1 evenly spaced samples, so more segments bring
	/// the sum closer to the true length from below.
	/// </summary>
	public float ArcLength(int segments)
	{
		float length = 0f;
		float step = 1f / segments;
		Vector32 previous = StartPoint;
		for (int i = 1; i <= segments; i++)
		{
			Vector32 current = PointAt(i * step);
			length += (current - previous).Length();
			previous = current;
		}
		return length;
	}
}
