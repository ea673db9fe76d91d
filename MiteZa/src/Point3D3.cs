/*
 * Holds a 3D point as three floats, built from separate values or from a Vector32. Equality allows
 * a small difference on each axis, and the string form joins the axes with a pooled separator.
 */
using System;


internal struct Point3D3 : IEquatable<Point3D3>
{
	public float X;
	
	public float Y;
	
	public float Z;
	
	public Point3D3(float x, float y, float z)
	{
		X = x;
		Y = y;
		Z = z;
	}
	
	public Point3D3(Vector32 vector)
	{
		X = vector.X;
		Y = vector.Y;
		Z = vector.Z;
	}
	
	public static readonly float Tolerance = 1E-05F;
	
	public override int GetHashCode()
	{
		return (((((391 + X.GetHashCode()) * 23) + Y.GetHashCode()) * 23) + Z.GetHashCode());
	}
	
	public bool Equals(Point3D3 other)
	{
		// Each axis must differ by less than 1E-05: X values of 1.0 and 1.000005 match, but 1.0
		// and 1.00002 do not. Any NaN axis makes the points unequal.
		float dx = ((other.X > X) ? (other.X - X) : (X - other.X));
		float dy = ((other.Y > Y) ? (other.Y - Y) : (Y - other.Y));
		float dz = ((other.Z > Z) ? (other.Z - Z) : (Z - other.Z));
		if ((dx < Tolerance) && (dy < Tolerance))
		{
			return (dz < Tolerance);
		}
		return false;
	}
	
	public override string ToString()
	{
		return (((((X.ToString() + StringPool.GetString(313722239)) + Y.ToString()) + StringPool.GetString(313722239)) + Z.ToString()));
	}
}
