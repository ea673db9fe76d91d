/*
 * Integer 2D vector value type with arithmetic operators, dot and cross products, component-wise
 * equality and a step through the eight compass directions. Each operator changes only its
 * by-value parameter copy and returns it, so the caller's operands stay unchanged.
 */
using System;

internal struct IntVector2
{
	public int X;

	public int Y;

	public IntVector2(int x, int y)
	{
		X = x;
		Y = y;
	}

	public static readonly IntVector2 Right = new IntVector2(1, 0);

	public static readonly IntVector2 Up = new IntVector2(0, 1);

	public static readonly IntVector2 Zero = new IntVector2(0, 0);

	public static readonly IntVector2 One = new IntVector2(1, 1);

	/// <summary>
	/// Read once, when the type is initialised, from the current culture. ToString gives "(3, 4)"
	/// with a "," separator and "(3; 4)" with ";".
	/// </summary>
	private static string listSeparator = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator;

	public float Length()
	{
		// The squares are summed in int before the square root, so (3,4) gives 5. Very large
		// components can overflow the int sum first.
		return (float)Math.Sqrt(X * X + Y * Y);
	}

	public float LengthSquared()
	{
		return X * X + Y * Y;
	}

	public static int Dot(IntVector2 left, IntVector2 right)
	{
		return left.X * right.X + left.Y * right.Y;
	}

	public FLanguage.Vector2d ToDoubleVector2()
	{
		return new FLanguage.Vector2d(X, Y);
	}

	public int SumComponents()
	{
		return X + Y;
	}

	/// <summary>
	/// This is the z part of the 3D cross product, and it is positive when right lies
	/// counterclockwise from left. For example, Cross(Right, Up) = 1*1 - 0*0 = 1.
	/// </summary>
	public static int Cross(IntVector2 left, IntVector2 right)
	{
		return left.X * right.Y - left.Y * right.X;
	}

	public static IntVector2 operator +(IntVector2 left, IntVector2 right)
	{
		left.X += right.X;
		left.Y += right.Y;
		return left;
	}

	public static IntVector2 operator -(IntVector2 left, IntVector2 right)
	{
		left.X -= right.X;
		left.Y -= right.Y;
		return left;
	}

	public static IntVector2 operator -(IntVector2 vector)
	{
		vector.X = -vector.X;
		vector.Y = -vector.Y;
		return vector;
	}

	public static IntVector2 operator *(IntVector2 vector, int factor)
	{
		vector.X *= factor;
		vector.Y *= factor;
		return vector;
	}

	public static IntVector2 operator *(int factor, IntVector2 vector)
	{
		vector.X *= factor;
		vector.Y *= factor;
		return vector;
	}

	/// <summary>
	/// Integer division truncates toward zero, so (-3,5)/2 gives (-1,2). A divisor of zero throws
	/// DivideByZeroException.
	/// </summary>
	public static IntVector2 operator /(IntVector2 vector, int divisor)
	{
		vector.X /= divisor;
		vector.Y /= divisor;
		return vector;
	}

	public static bool operator ==(IntVector2 left, IntVector2 right)
	{
		return left.IsEqualTo(right);
	}

	public static bool operator !=(IntVector2 left, IntVector2 right)
	{
		return !left.IsEqualTo(right);
	}

	public override bool Equals(object obj)
	{
		if (!(obj is IntVector2 other))
		{
			return false;
		}
		return IsEqualTo(other);
	}

	public bool IsEqualTo(IntVector2 other)
	{
		if (X != other.X)
		{
			return false;
		}
		return Y == other.Y;
	}

	public override int GetHashCode()
	{
		return (X.GetHashCode() * 397) ^ Y.GetHashCode();
	}

	public override string ToString()
	{
		return string.Format("({0}{2} {1})", X, Y, listSeparator);
	}

	/// <summary>
	/// Turns a unit compass direction 45 degrees clockwise, so (1,0) becomes (1,-1), (0,1) becomes
	/// (1,1), and eight calls return to the start.
	/// </summary>
	public IntVector2 NextDirection()
	{
		if (X == 1 && Y == 0)
		{
			return new IntVector2(1, -1);
		}
		if (X == 1 && Y == 1)
		{
			return new IntVector2(1, 0);
		}
		if (X == 0 && Y == 1)
		{
			return new IntVector2(1, 1);
		}
		if (X == -1 && Y == 1)
		{
			return new IntVector2(0, 1);
		}
		if (X == -1 && Y == 0)
		{
			return new IntVector2(-1, 1);
		}
		if (X == -1 && Y == -1)
		{
			return new IntVector2(-1, 0);
		}
		if (X == 0 && Y == -1)
		{
			return new IntVector2(-1, -1);
		}
		if (X == 1 && Y == -1)
		{
			return new IntVector2(0, -1);
		}
		// Zero, non-unit vectors such as (2,0), and any other input fall through to Zero.
		return Zero;
	}
}
