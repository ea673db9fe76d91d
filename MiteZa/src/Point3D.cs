using System;
using System.Runtime.InteropServices;

/// <summary>
/// 3-D double vector (OpenTK Vector3d: X, Y, Z in sequence). Z is also VectorZ, X and Y
/// also VectorX/VectorY.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential)]
public struct Point3D : IEquatable<Point3D>
{
    /// <summary>
    /// The fields stay in the order X, Y, Z because the layout is sequential, so reordering them
    /// changes the memory layout that interop or raw copies rely on.
    /// </summary>
    public double X;

    public double Y;

    public double Z;

    public Point3D(double value)
    {
        X = value;
        Y = value;
        Z = value;
    }

    public Point3D(double x, double y, double z)
    {
        X = x;
        Y = y;
        Z = z;
    }

    /// <summary>XY from the 2-D vector, Z = 0.</summary>
    public Point3D(Vector2d v)
    {
        X = v.X;
        Y = v.Y;
        Z = 0.0;
    }

    public double VectorX { get => X; set => X = value; }

    public double VectorY { get => Y; set => Y = value; }

    public double VectorZ { get => Z; set => Z = value; }

    public static readonly Point3D Zero = new Point3D(0.0, 0.0, 0.0);

    /// <summary>
    /// Empty is the same value as Zero, so an unset point cannot be told apart from the origin.
    /// </summary>
    public static readonly Point3D Empty = Zero;

    public static readonly Point3D UnitX = new Point3D(1.0, 0.0, 0.0);

    public static readonly Point3D UnitY = new Point3D(0.0, 1.0, 0.0);

    public static readonly Point3D UnitZ = new Point3D(0.0, 0.0, 1.0);

    public double Length() => Math.Sqrt(X * X + Y * Y + Z * Z);

    public double LengthSquared() => X * X + Y * Y + Z * Z;

    public void Normalize()
    {
        // For a zero-length vector the scale is infinity and every component becomes NaN.
        double scale = 1.0 / Length();
        X *= scale;
        Y *= scale;
        Z *= scale;
    }

    public Point3D Normalized()
    {
        // Only the copy is normalized, so the instance this is called on is left unchanged.
        Point3D v = this;
        v.Normalize();
        return v;
    }

    public Vector2d ToPoint2D() => new Vector2d(X, Y);

    public Vector2d ToVector2D() => new Vector2d(X, Y);

    public Vector2d ToVector2d() => new Vector2d(X, Y);

    /// <summary>
    /// Index 0 is X, 1 is Y and 2 is Z, matching the field order. Any other index throws.
    /// </summary>
    public double this[int index]
    {
        get
        {
            switch (index)
            {
                case 0: return X;
                case 1: return Y;
                case 2: return Z;
                default: throw new IndexOutOfRangeException("You tried to access this vector at index: " + index);
            }
        }
        set
        {
            switch (index)
            {
                case 0: X = value; break;
                case 1: Y = value; break;
                case 2: Z = value; break;
                default: throw new IndexOutOfRangeException("You tried to set this vector at index: " + index);
            }
        }
    }

    public static double Dot(Point3D a, Point3D b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;

    public static void Dot(ref Point3D a, ref Point3D b, out double result) => result = a.X * b.X + a.Y * b.Y + a.Z * b.Z;

    public static Point3D Cross(Point3D a, Point3D b)
    {
        // This is the right-handed cross product. For example, UnitX × UnitY = (0*0-0*1, 0*0-1*0,
        // 1*1-0*0) = UnitZ.
        return new Point3D(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
    }

    public static Point3D Min(Point3D a, Point3D b) => new Point3D(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Min(a.Z, b.Z));

    public static Point3D Max(Point3D a, Point3D b) => new Point3D(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y), Math.Max(a.Z, b.Z));

    /// <summary>Rotates the point about the Z axis by the 2-D rotation; Z is kept.</summary>
    public static Point3D Rotate(Point3D v, Rotation2d rotation)
    {
        // With Cos = 0 and Sin = 1, (1, 0, z) becomes (0, 1, z).
        return new Point3D(v.X * rotation.Cos - v.Y * rotation.Sin, v.X * rotation.Sin + v.Y * rotation.Cos, v.Z);
    }

    public static Point3D operator +(Point3D a, Point3D b) => new Point3D(a.X + b.X, a.Y + b.Y, a.Z + b.Z);

    public static Point3D operator -(Point3D a, Point3D b) => new Point3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

    public static Point3D operator -(Point3D v) => new Point3D(-v.X, -v.Y, -v.Z);

    public static Point3D operator *(Point3D v, double s) => new Point3D(v.X * s, v.Y * s, v.Z * s);

    public static Point3D operator *(double s, Point3D v) => new Point3D(v.X * s, v.Y * s, v.Z * s);

    public static Point3D operator /(Point3D v, double s) => new Point3D(v.X / s, v.Y / s, v.Z / s);

    /// <summary>
    /// Components are compared exactly, so values that differ only by rounding are unequal. A point
    /// with a NaN component is never equal to itself.
    /// </summary>
    public static bool operator ==(Point3D a, Point3D b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;

    public static bool operator !=(Point3D a, Point3D b) => !(a == b);

    public bool Equals(Point3D other) => this == other;

    public override bool Equals(object obj) => obj is Point3D other && this == other;

    public override int GetHashCode()
    {
        // Multiplying by 397 before each xor keeps (a, b, c) and (b, a, c) from always hashing
        // alike.
        int hash = X.GetHashCode();
        hash = (hash * 397) ^ Y.GetHashCode();
        return (hash * 397) ^ Z.GetHashCode();
    }

    public override string ToString()
    {
        return string.Format("({0}, {1}, {2})", X, Y, Z);
    }
}
