using UnityEngine;

/// <summary>
/// Cubic Bezier curve through four points, measured along its length: the curve is split into
/// short straight segments once, and lengths and points by length come from those.
/// </summary>
public class Bezier
{
	private const int SEGMENTS = 100;

	private Vector2[] points;

	/// <summary>
	/// Length of the curve from its start to each segment's end; lengths[0] is 0.
	/// </summary>
	private float[] lengths;

	public Bezier(Vector2[] points)
	{
		this.points = points;

		lengths = new float[SEGMENTS + 1];
		Vector2 prevPoint = GetPoint(0);
		for (int i = 1; i <= SEGMENTS; i++)
		{
			Vector2 point = GetPoint((float)i / SEGMENTS);
			lengths[i] = lengths[i - 1] + Vector2.Distance(prevPoint, point);
			prevPoint = point;
		}
	}

	public float GetLength()
	{
		return lengths[SEGMENTS];
	}

	/// <summary>
	/// Lengths below 0 give the start and lengths past the end give the end.
	/// </summary>
	public Vector2 GetPointByLength(float length)
	{
		if (length <= 0)
		{
			return points[0];
		}
		if (length >= lengths[SEGMENTS])
		{
			return points[3];
		}

		int i = 1;
		while (lengths[i] < length)
		{
			i++;
		}

		// Within a segment the curve's parameter is taken to grow in step with the length.
		float part = (length - lengths[i - 1]) / (lengths[i] - lengths[i - 1]);
		return GetPoint((i - 1 + part) / SEGMENTS);
	}

	private Vector2 GetPoint(float t)
	{
		float u = 1 - t;
		return u * u * u * points[0] + 3 * u * u * t * points[1] + 3 * u * t * t * points[2] + t * t * t * points[3];
	}
}
