using System;
using System.Runtime.InteropServices;

namespace FLanguage;

/// <summary>
/// 2-D double vector (OpenTK Vector2d: X, Y in sequence). The program writes it under several
/// names (Vector2D, Vector2d, Vector64, Point2D, PlanarVector; aliases in
/// MathAliases.cs) and once qualified as FLanguage.Vector2d.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential)]
public struct Vector2d : IEquatable<Vector2d>
{
    public double X;

    public double Y;

    public Vector2d(double value)
    {
        X = value;
        Y = value;
    }

    public Vector2d(double x, double y)
    {
        X = x;
        Y = y;
    }

    public double VectorX { get => X; set => X = value; }

    public double VectorY { get => Y; set => Y = value; }

    public static readonly Vector2d Zero = new Vector2d(0.0, 0.0);

    public static readonly Vector2d UnitX = new Vector2d(1.0, 0.0);

    public static readonly Vector2d UnitY = new Vector2d(0.0, 1.0);

    public double this[int index]
    {
        get
        {
            switch (index)
            {
                case 0: return X;
                case 1: return Y;
                default: throw new IndexOutOfRangeException("You tried to access this vector at index: " + index);
            }
        }
        set
        {
            switch (index)
            {
                case 0: X = value; break;
                case 1: Y = value; break;
                default: throw new IndexOutOfRangeException("You tried to set this vector at index: " + index);
            }
        }
    }

    /// <summary>
    /// Squares are formed directly, so components above about 1.3e154 overflow to infinity.
    /// </summary>
    public double Length() => Math.Sqrt(X * X + Y * Y);

    public double LengthSquared() => X * X + Y * Y;

    public void Normalize()
    {
        // A zero vector becomes (NaN, NaN): 1/0 is infinity, and 0 times infinity is NaN.
        double scale = 1.0 / Length();
        X *= scale;
        Y *= scale;
    }

    public Vector2d Normalized()
    {
        // This works on a copy, so this vector is left unchanged.
        Vector2d v = this;
        v.Normalize();
        return v;
    }

    public static double Dot(Vector2d a, Vector2d b) => a.X * b.X + a.Y * b.Y;

    public static Vector2d ComponentMin(Vector2d a, Vector2d b) => new Vector2d(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y));

    public static Vector2d ComponentMax(Vector2d a, Vector2d b) => new Vector2d(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y));

    public static Vector2d operator +(Vector2d a, Vector2d b) => new Vector2d(a.X + b.X, a.Y + b.Y);

    public static Vector2d operator -(Vector2d a, Vector2d b) => new Vector2d(a.X - b.X, a.Y - b.Y);

    public static Vector2d operator -(Vector2d v) => new Vector2d(-v.X, -v.Y);

    public static Vector2d operator *(Vector2d v, double s) => new Vector2d(v.X * s, v.Y * s);

    public static Vector2d operator *(double s, Vector2d v) => new Vector2d(v.X * s, v.Y * s);

    public static Vector2d operator /(Vector2d v, double s) => new Vector2d(v.X / s, v.Y / s);

    /// <summary>
    /// The conversion is explicit because narrowing to float loses precision and turns magnitudes
    /// past the float range into infinity.
    /// </summary>
    public static explicit operator Vector2(Vector2d v) => new Vector2((float)v.X, (float)v.Y);

    /// <summary>
    /// Widening from float is exact, so converting a Vector2 here and back returns the same vector.
    /// </summary>
    public static explicit operator Vector2d(Vector2 v) => new Vector2d(v.X, v.Y);

    /// <summary>
    /// This is an exact comparison; a NaN component makes the vector unequal even to itself.
    /// </summary>
    public static bool operator ==(Vector2d a, Vector2d b) => a.X == b.X && a.Y == b.Y;

    public static bool operator !=(Vector2d a, Vector2d b) => !(a == b);

    public bool Equals(Vector2d other) => this == other;

    public override bool Equals(object obj) => obj is Vector2d other && this == other;

    /// <summary>
    /// The multiplier spreads X so that (1, 2) and (2, 1) usually hash differently.
    /// </summary>
    public override int GetHashCode() => (X.GetHashCode() * 397) ^ Y.GetHashCode();

    public override string ToString()
    {
        return string.Format("({0}, {1})", X, Y);
    }
}
