/*
 * A three-component integer vector with operators and ref-based Add and Subtract overloads; the
 * two-argument overloads overwrite a in place, while the three-argument ones write a new vector to
 * result and leave both inputs unchanged.
 */
using Axtra3D;

/// <summary>
/// A vector with three long elements, X, Y and Z.
/// </summary>
internal struct Vector34
{
	public long X;
	public long Y;
	public long Z;

	public Vector34(long x, long y, long z)
	{
		this.X = x;
		this.Y = y;
		this.Z = z;

	}


	/// <summary>
	/// a is a copy of the caller's value, so changing its fields here does not alter the caller's
	/// operand.
	/// </summary>
	public static Vector34 operator +(Vector34 a, Vector34 b)
	{
		a.X = a.X + b.X;
		a.Y = a.Y + b.Y;
		a.Z = a.Z + b.Z;

		return a;
	}

	public static Vector34 operator -(Vector34 a, Vector34 b)
	{
		a.X = a.X - b.X;
		a.Y = a.Y - b.Y;
		a.Z = a.Z - b.Z;

		return a;
	}


	/// <summary>
	/// Return the Squared Euclidean Length
	/// </summary>
	/// <returns></returns>
	public long LengthSquared()
	{
		// Example: (3,4,12) gives 9+16+144 = 169; a component magnitude above about 1.75 billion
		// can overflow long.
		return X * X + Y * Y + Z * Z;
	}


	/// <summary>
	/// Static version of Squared Euclidean Length
	/// </summary>
	/// <param name="v"></param>
	/// <returns></returns>
	public static long NormSquared(ref Vector34 v)
	{
		return v.X * v.X + v.Y * v.Y + v.Z * v.Z;
	}


	public static void Subtract(ref Vector34 a, ref Vector34 b, out Vector34 result)
	{
		result = new Vector34(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
	}


	public static void Subtract(ref Vector34 a, ref Vector34 b)
	{
		a.X = a.X - b.X;
		a.Y = a.Y - b.Y;
		a.Z = a.Z - b.Z;
	}


	public static void Add(ref Vector34 a, ref Vector34 b, out Vector34 result)
	{
		result = new Vector34(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
	}


	public static void Add(ref Vector34 a, ref Vector34 b)
	{
		a.X = a.X + b.X;
		a.Y = a.Y + b.Y;
		a.Z = a.Z + b.Z;
	}


	public bool IsEqualTo(ref Vector34 other)
	{
		// Compares the components in X, Y, Z order and stops at the first difference.
		if (this.X != other.X) { return false; }
		if (this.Y != other.Y) { return false; }
		return this.Z == other.Z;
	}


	public override string ToString()
	{
		return "[" + this.X.ToString() + "; " + this.Y.ToString() + "; " + this.Z.ToString() + "]";
	}
}
