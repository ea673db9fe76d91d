/*
 * A pair of doubles with component-wise Min and Max, where each component is chosen on its own, so
 * a result can mix both inputs.
 */
using Axtra3D;
using Quaternion = OpenTK.Quaternion;

public struct DoublePair
{
	public double First;
	public double Second;

	public DoublePair(double x, double y)
	{
		this.First = x;
		this.Second = y;
	}

	public DoublePair(double v)
	{
		this.First = v;
		this.Second = v;
	}

	/// <summary>
	/// Example: Min((1,5),(3,2)) gives (1,2); on a tie or NaN b's component wins.
	/// </summary>
	public static DoublePair Min(DoublePair a, DoublePair b)
	{
		if (a.Second < b.Second) { a.Second = a.Second; } else { a.Second = b.Second; }
		if (a.First < b.First) { a.First = a.First; } else { a.First = b.First; }
		return a;
	}


	public static DoublePair Max(DoublePair a, DoublePair b)
	{
		if (a.Second > b.Second) { a.Second = a.Second; } else { a.Second = b.Second; }
		if (a.First > b.First) { a.First = a.First; } else { a.First = b.First; }
		return a;
	}
}
