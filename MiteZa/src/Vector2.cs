using System;
using System.Globalization;
using System.Runtime.InteropServices;

/// <summary>
/// 2-D float vector (OpenTK Vector2 layout: X, Y in sequence, 8 bytes). Declared in the global
/// namespace so it wins over OpenTK.Vector2 and System.Numerics.Vector2 imported by using
/// directives. Components also as VectorX/VectorY.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential)]
public struct Vector2 : IEquatable<Vector2>
{
    public float X;

    public float Y;

    public Vector2(float value)
    {
        X = value;
        Y = value;
    }

    public Vector2(float x, float y)
    {
        X = x;
        Y = y;
    }

    /// <summary>
    /// Each component is narrowed to float; precision past about seven digits is lost, and
    /// magnitudes beyond the float range become infinity.
    /// </summary>
    public Vector2(double x, double y)
    {
        X = (float)x;
        Y = (float)y;
    }

    public float VectorX { get => X; set => X = value; }

    public float VectorY { get => Y; set => Y = value; }

    public static readonly Vector2 Zero = new Vector2(0f, 0f);

    public static readonly Vector2 One = new Vector2(1f, 1f);

    public static readonly Vector2 UnitX = new Vector2(1f, 0f);

    public static readonly Vector2 UnitY = new Vector2(0f, 1f);

    /// <summary>
    /// Static initializers run in textual order, so these aliases must stay below UnitX and UnitY.
    /// Placed above them, they would copy the default (0, 0).
    /// </summary>
    public static readonly Vector2 UnitRight = UnitX;

    public static readonly Vector2 UnitUp = UnitY;

    /// <summary>
    /// This is 8: two sequential floats.
    /// </summary>
    public static readonly int SizeInBytes = Marshal.SizeOf(typeof(Vector2));

    public float Length()
    {
        return (float)Math.Sqrt(X * X + Y * Y);
    }

    public float LengthSquared()
    {
        return X * X + Y * Y;
    }

    public float this[int index]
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

    public Vector2 Normalized()
    {
        Vector2 v = this;
        v.Normalize();
        return v;
    }

    public void Normalize()
    {
        // A zero vector gives 1/0 = infinity, and 0 times infinity is NaN, so both components
        // become NaN.
        float scale = 1f / Length();
        X *= scale;
        Y *= scale;
    }

    public static Vector2 Multiply(Vector2 v, float scale) => v * scale;

    public static Vector2 ComponentMin(Vector2 a, Vector2 b) => new Vector2(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y));

    public static Vector2 ComponentMax(Vector2 a, Vector2 b) => new Vector2(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y));

    public static Vector2 Min(Vector2 a, Vector2 b) => ComponentMin(a, b);

    public static Vector2 Max(Vector2 a, Vector2 b) => ComponentMax(a, b);

    public static float Dot(Vector2 a, Vector2 b) => a.X * b.X + a.Y * b.Y;

    public static void Dot(ref Vector2 a, ref Vector2 b, out float result) => result = a.X * b.X + a.Y * b.Y;

    /// <summary>Rotates the vector (z = 0) by the quaternion and keeps X, Y.</summary>
    public static Vector2 Transform(Vector2 v, Quaternion2 rotation)
    {
        // Any Z that the rotation produces is dropped, so a tilt out of the plane shortens the
        // result.
        Vector32 r = Vector32.Transform(new Vector32(v, 0f), rotation);
        return new Vector2(r.X, r.Y);
    }

    /// <summary>Transforms (x, y, 0) by the 3x3 matrix and keeps X, Y.</summary>
    public static void Transform(ref Vector2 v, ref Category2 m, out Vector2 result)
    {
        // Row2 is never read because z is 0. Row0 and Row1 weight X and Y as a row vector times
        // the matrix.
        result = new Vector2(v.X * m.Row0.X + v.Y * m.Row1.X, v.X * m.Row0.Y + v.Y * m.Row1.Y);
    }

    /// <summary>Parses "x, y" or "(x; y)" (invariant culture, separators , ; or blanks).</summary>
    public static bool TryParse(string text, out Vector2 result)
    {
        result = Zero;
        if (text == null)
        {
            return false;
        }
        // Whitespace is trimmed before the brackets, and empty entries are dropped, so " ( 1; 2 )
        // " parses. A decimal comma does not: "1,5, 2" splits into three parts and fails.
        string[] parts = text.Trim().Trim('(', ')', '[', ']').Split(new[] { ',', ';', ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length != 2
            || !float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float px)
            || !float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float py))
        {
            return false;
        }
        result = new Vector2(px, py);
        return true;
    }

    public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.X + b.X, a.Y + b.Y);

    public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.X - b.X, a.Y - b.Y);

    public static Vector2 operator -(Vector2 v) => new Vector2(-v.X, -v.Y);

    public static Vector2 operator *(Vector2 v, float s) => new Vector2(v.X * s, v.Y * s);

    public static Vector2 operator *(float s, Vector2 v) => new Vector2(v.X * s, v.Y * s);

    public static Vector2 operator *(Vector2 a, Vector2 b) => new Vector2(a.X * b.X, a.Y * b.Y);

    /// <summary>
    /// Float division by zero gives infinity or NaN and never throws.
    /// </summary>
    public static Vector2 operator /(Vector2 v, float s) => new Vector2(v.X / s, v.Y / s);

    public static Vector2 operator /(Vector2 a, Vector2 b) => new Vector2(a.X / b.X, a.Y / b.Y);

    /// <summary>
    /// This is an exact comparison; a NaN component makes the vector unequal even to itself.
    /// </summary>
    public static bool operator ==(Vector2 a, Vector2 b) => a.X == b.X && a.Y == b.Y;

    public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);

    public bool Equals(Vector2 other) => this == other;

    public override bool Equals(object obj) => obj is Vector2 other && this == other;

    public override int GetHashCode() => (X.GetHashCode() * 397) ^ Y.GetHashCode();

    public override string ToString()
    {
        // This formats with the current culture, while TryParse reads the invariant culture.
        return string.Format("({0}, {1})", X, Y);
    }
}
