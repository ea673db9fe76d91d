using System;
using System.Globalization;
using System.Runtime.InteropServices;

/// <summary>
/// 3-D float vector (OpenTK Vector3 layout: X, Y, Z in sequence, 12 bytes), uploaded as is to GL
/// vertex buffers. The components are also reached as VectorX/VectorY/VectorZ.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential)]
public struct Vector32 : IEquatable<Vector32>
{
    public float X;

    public float Y;

    public float Z;

    public Vector32(float value)
    {
        X = value;
        Y = value;
        Z = value;
    }

    public Vector32(float x, float y, float z)
    {
        X = x;
        Y = y;
        Z = z;
    }

    /// <summary>X and Y given, Z = 0.</summary>
    public Vector32(float x, float y)
    {
        X = x;
        Y = y;
        Z = 0f;
    }

    /// <summary>X and Y from the 2-D vector, Z = 0.</summary>
    public Vector32(Vector2 v)
    {
        X = v.X;
        Y = v.Y;
        Z = 0f;
    }

    public Vector32(Vector2 v, float z)
    {
        X = v.X;
        Y = v.Y;
        Z = z;
    }

    public Vector32(Vector32 v)
    {
        X = v.X;
        Y = v.Y;
        Z = v.Z;
    }

    /// <summary>XY of the 2-D double vector and a double Z, narrowed to float.</summary>
    public Vector32(Vector2d v, double z)
    {
        // Each value is narrowed to float; magnitudes beyond the float range become infinity.
        X = (float)v.X;
        Y = (float)v.Y;
        Z = (float)z;
    }

    /// <summary>The double vector narrowed to float.</summary>
    public Vector32(Point3D v)
    {
        X = (float)v.X;
        Y = (float)v.Y;
        Z = (float)v.Z;
    }

    public Vector32(ColorValue v)
    {
        X = v.X;
        Y = v.Y;
        Z = v.Z;
    }

    public float VectorX { get => X; set => X = value; }

    public float VectorY { get => Y; set => Y = value; }

    public float VectorZ { get => Z; set => Z = value; }

    public static readonly Vector32 Zero = new Vector32(0f, 0f, 0f);

    public static readonly Vector32 One = new Vector32(1f, 1f, 1f);

    public static readonly Vector32 UnitX = new Vector32(1f, 0f, 0f);

    public static readonly Vector32 UnitY = new Vector32(0f, 1f, 0f);

    public static readonly Vector32 UnitZ = new Vector32(0f, 0f, 1f);

    /// <summary>
    /// Static initializers run in textual order, so these aliases must stay below UnitX, UnitY and
    /// UnitZ or they copy (0, 0, 0). Here Y is front and Z is up.
    /// </summary>
    public static readonly Vector32 Right = UnitX;

    public static readonly Vector32 Front = UnitY;

    public static readonly Vector32 Up = UnitZ;

    /// <summary>
    /// This is 12: three sequential floats.
    /// </summary>
    public static readonly int SizeInBytes = Marshal.SizeOf(typeof(Vector32));

    public float Length()
    {
        // Squares are formed in float, so components above about 1.8e19 overflow and the length
        // becomes infinity.
        return (float)Math.Sqrt(X * X + Y * Y + Z * Z);
    }

    public float LengthSquared()
    {
        return X * X + Y * Y + Z * Z;
    }

    public Vector32 Normalized()
    {
        Vector32 v = this;
        v.Normalize();
        return v;
    }

    /// <summary>Normalises in place and also returns the result (callers use both forms).</summary>
    public Vector32 Normalize()
    {
        // A zero vector gives NaN components: 1/0 is infinity, and 0 times infinity is NaN.
        float scale = 1f / Length();
        X *= scale;
        Y *= scale;
        Z *= scale;
        // This returns a copy taken after the change; later edits to either one do not reach the
        // other.
        return this;
    }

    public Vector32 Abs()
    {
        return new Vector32(Math.Abs(X), Math.Abs(Y), Math.Abs(Z));
    }

    /// <summary>The vector widened to double.</summary>
    public Point3D To64() => new Point3D(X, Y, Z);

    public float this[int index]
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

    public Vector2 ToVector2() => new Vector2(X, Y);

    public Vector2 ToXY() => new Vector2(X, Y);

    public Vector2 Xy() => new Vector2(X, Y);

    public Vector2 ProjectXY() => new Vector2(X, Y);

    /// <summary>
    /// X is dropped; the result holds (Y, Z) in that order.
    /// </summary>
    public Vector2 ProjectYZ() => new Vector2(Y, Z);

    /// <summary>
    /// Y is dropped; the result holds (X, Z).
    /// </summary>
    public Vector2 ProjectXZ() => new Vector2(X, Z);

    public void SetXY(Vector2 value)
    {
        X = value.X;
        Y = value.Y;
    }

    public static Vector32 Add(Vector32 a, Vector32 b) => new Vector32(a.X + b.X, a.Y + b.Y, a.Z + b.Z);

    public static Vector32 Subtract(Vector32 a, Vector32 b) => new Vector32(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

    public static Vector32 ComponentMin(Vector32 a, Vector32 b)
    {
        // Math.Min and Math.Max return NaN when either component is NaN.
        return new Vector32(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Min(a.Z, b.Z));
    }

    public static void ComponentMin(ref Vector32 a, ref Vector32 b, out Vector32 result)
    {
        result = ComponentMin(a, b);
    }

    public static Vector32 ComponentMax(Vector32 a, Vector32 b)
    {
        return new Vector32(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y), Math.Max(a.Z, b.Z));
    }

    public static void ComponentMax(ref Vector32 a, ref Vector32 b, out Vector32 result)
    {
        result = ComponentMax(a, b);
    }

    public static Vector32 Min(Vector32 a, Vector32 b) => ComponentMin(a, b);

    public static void Min(ref Vector32 a, ref Vector32 b, out Vector32 result) => result = ComponentMin(a, b);

    public static Vector32 Max(Vector32 a, Vector32 b) => ComponentMax(a, b);

    public static void Max(ref Vector32 a, ref Vector32 b, out Vector32 result) => result = ComponentMax(a, b);

    public static float Length(ref Vector32 v) => v.Length();

    public static Vector32 Normalize(Vector32 v) => v.Normalized();

    /// <summary>
    /// This is an exact test. -0 also counts, because -0f == 0f, but tiny nonzero values do not.
    /// </summary>
    public static bool IsZero(ref Vector32 v) => v.X == 0f && v.Y == 0f && v.Z == 0f;

    public static float Dot(Vector32 a, Vector32 b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;

    public static float Dot(ref Vector32 a, ref Vector32 b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;

    public static void Dot(ref Vector32 a, ref Vector32 b, out float result) => result = a.X * b.X + a.Y * b.Y + a.Z * b.Z;

    public static Vector32 Cross(Vector32 a, Vector32 b)
    {
        // The cross product is right-handed: Cross(UnitX, UnitY) is UnitZ, and swapping the
        // arguments negates the result.
        return new Vector32(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
    }

    public static void Cross(ref Vector32 a, ref Vector32 b, out Vector32 result) => result = Cross(a, b);

    /// <summary>Face normal from two edges: their cross product, normalised.</summary>
    public static Vector32 CalculateNormals(Vector32 edge1, Vector32 edge2) => Cross(edge1, edge2).Normalized();

    /// <summary>Position transform (w = 1, translation included), row vector times matrix.</summary>
    public static Vector32 Transform(Vector32 v, Matrix42 m)
    {
        // Example: (1, 2, 3) with identity rows and Row3 = (10, 0, 0) gives (11, 2, 3), while
        // TransformVector gives (1, 2, 3).
        return new Vector32(
            v.X * m.Row0.X + v.Y * m.Row1.X + v.Z * m.Row2.X + m.Row3.X,
            v.X * m.Row0.Y + v.Y * m.Row1.Y + v.Z * m.Row2.Y + m.Row3.Y,
            v.X * m.Row0.Z + v.Y * m.Row1.Z + v.Z * m.Row2.Z + m.Row3.Z);
    }

    public static void Transform(ref Vector32 v, ref Matrix42 m, out Vector32 result) => result = Transform(v, m);

    public static Vector32 Transform(Vector32 v, Quaternion2 q)
    {
        Vector32 xyz = q.GetVectorPart();
        // This rotates by q using its vector part and w; lengths are kept only when q has unit
        // length. Example: w = 0.7071 and vector part (0, 0, 0.7071) turn UnitX into about UnitY.
        Vector32 t = 2f * Cross(xyz, v);
        return v + q.GetW() * t + Cross(xyz, t);
    }

    public static Vector32 TransformPoint(Vector32 v, Matrix42 m) => Transform(v, m);

    public static Vector32 TransformPosition(Vector32 v, Matrix42 m) => Transform(v, m);

    /// <summary>Direction transform (w = 0): the translation row is left out.</summary>
    public static Vector32 TransformVector(Vector32 v, Matrix42 m)
    {
        // Row3 is left out, so translating the matrix changes no direction.
        return new Vector32(
            v.X * m.Row0.X + v.Y * m.Row1.X + v.Z * m.Row2.X,
            v.X * m.Row0.Y + v.Y * m.Row1.Y + v.Z * m.Row2.Y,
            v.X * m.Row0.Z + v.Y * m.Row1.Z + v.Z * m.Row2.Z);
    }

    /// <summary>Normal transform given the inverse of the matrix: normal times the transposed
    /// upper 3x3 of the inverse.</summary>
    public static Vector32 TransformNormalInverse(Vector32 n, Matrix42 inverse)
    {
        // Rows of the inverse are read as columns. With a uniform scale of 2 the inverse holds
        // 0.5, so (0, 0, 1) becomes (0, 0, 0.5). Normalise afterwards if unit length is needed.
        return new Vector32(
            n.X * inverse.Row0.X + n.Y * inverse.Row0.Y + n.Z * inverse.Row0.Z,
            n.X * inverse.Row1.X + n.Y * inverse.Row1.Y + n.Z * inverse.Row1.Z,
            n.X * inverse.Row2.X + n.Y * inverse.Row2.Y + n.Z * inverse.Row2.Z);
    }

    public static void TransformNormalInverse(ref Vector32 n, ref Matrix42 inverse, out Vector32 result) => result = TransformNormalInverse(n, inverse);

    /// <summary>Parses "x, y, z" or "(x; y; z)" (invariant culture, separators , ; or blanks).</summary>
    public static bool TryParse(string text, out Vector32 result)
    {
        result = Zero;
        if (text == null)
        {
            return false;
        }
        // The parsing rules match Vector2.TryParse, but exactly three parts are required, so "1,
        // 2" fails here.
        string[] parts = text.Trim().Trim('(', ')', '[', ']').Split(new[] { ',', ';', ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length != 3
            || !float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float px)
            || !float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float py)
            || !float.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float pz))
        {
            return false;
        }
        result = new Vector32(px, py, pz);
        return true;
    }

    public static Vector32 operator +(Vector32 a, Vector32 b) => new Vector32(a.X + b.X, a.Y + b.Y, a.Z + b.Z);

    public static Vector32 operator -(Vector32 a, Vector32 b) => new Vector32(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

    public static Vector32 operator -(Vector32 v) => new Vector32(-v.X, -v.Y, -v.Z);

    public static Vector32 operator *(Vector32 v, float s) => new Vector32(v.X * s, v.Y * s, v.Z * s);

    public static Vector32 operator *(float s, Vector32 v) => new Vector32(v.X * s, v.Y * s, v.Z * s);

    public static Vector32 operator *(Vector32 a, Vector32 b) => new Vector32(a.X * b.X, a.Y * b.Y, a.Z * b.Z);

    public static Vector32 operator /(Vector32 v, float s) => new Vector32(v.X / s, v.Y / s, v.Z / s);

    public static Vector32 operator /(Vector32 a, Vector32 b) => new Vector32(a.X / b.X, a.Y / b.Y, a.Z / b.Z);

    /// <summary>
    /// This is an exact comparison; a NaN component makes the vector unequal even to itself.
    /// </summary>
    public static bool operator ==(Vector32 a, Vector32 b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;

    public static bool operator !=(Vector32 a, Vector32 b) => !(a == b);

    public bool Equals(Vector32 other) => this == other;

    public override bool Equals(object obj) => obj is Vector32 other && this == other;

    public override int GetHashCode()
    {
        int hash = X.GetHashCode();
        hash = (hash * 397) ^ Y.GetHashCode();
        return (hash * 397) ^ Z.GetHashCode();
    }

    public override string ToString()
    {
        // This formats with the current culture, while TryParse reads the invariant culture.
        return string.Format("({0}, {1}, {2})", X, Y, Z);
    }
}
