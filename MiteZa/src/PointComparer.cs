/*
 * Treats two Vector32 points as equal when their coordinates round to the same integer grid cell,
 * for use as a set or dictionary comparer. ToGridKey scales each axis and rounds, and both Equals
 * and GetHashCode go through it, so equal points always hash alike.
 */
using System;
using System.Collections.Generic;

internal sealed class PointComparer : IEqualityComparer<Vector32> 
{
	private float precision = 0.0001f;

	private int scale = 10000;

	public PointComparer(float tolerance = 0.0001f) {
		precision = tolerance;
		scale = (int)Math.Round(1f / tolerance, 0);
	}

	public bool Equals(Vector32 first, Vector32 second) {
		IntTriple key = ToGridKey(first);
		IntTriple key2 = ToGridKey(second);
		if (key.First == key2.First && key.Second == key2.Second) {
			return key.Third == key2.Third;
		}
		return false;
	}

	public int GetHashCode(Vector32 argument) {
		IntTriple key = ToGridKey(argument);
		return key.First.GetHashCode() ^ key.Second.GetHashCode() ^ key.Third.GetHashCode();
	}

	public IntTriple ToGridKey(Vector32 point) {
		// Rounds away from zero, so a scaled value of 2.5 becomes 3 and -2.5 becomes -3.
		int x = (int)Math.Round((decimal)(point.X*scale), MidpointRounding.AwayFromZero);
		int y = (int)Math.Round((decimal)(point.Y*scale), MidpointRounding.AwayFromZero);
		int z = (int)Math.Round((decimal)(point.Z*scale), MidpointRounding.AwayFromZero);
		IntTriple result = new IntTriple(x, y, z);
		return result;
	}
}
