using System;
using System.Runtime.InteropServices;

/// <summary>
/// 4-D float vector (OpenTK Vector4 layout: X, Y, Z, W in sequence, 16 bytes). Used as an RGBA
/// colour (R, G, B, A), as a matrix row (Matrix42.Row0-3) and as an (xyz, w) record: a ray hit
/// with its distance, a curve sample with its parameter (Weight), a tip with its Radius, an axis
/// with its angle.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential)]
public struct ColorValue : IEquatable<ColorValue>
{
    public float X;

    public float Y;

    public float Z;

    public float W;

    public ColorValue(float value)
    {
        X = value;
        Y = value;
        Z = value;
        W = value;
    }

    public ColorValue(float x, float y, float z, float w)
    {
        X = x;
        Y = y;
        Z = z;
        W = w;
    }

    public ColorValue(Vector32 xyz, float w)
    {
        X = xyz.X;
        Y = xyz.Y;
        Z = xyz.Z;
        W = w;
    }

    public float VectorX { get => X; set => X = value; }

    public float VectorY { get => Y; set => Y = value; }

    /// <summary>
    /// VectorW, A, Distance, Weight and Radius all share W, so setting one changes the others.
    /// </summary>
    public float VectorW { get => W; set => W = value; }

    public float R { get => X; set => X = value; }

    public float G { get => Y; set => Y = value; }

    public float B { get => Z; set => Z = value; }

    public float A { get => W; set => W = value; }

    public float Distance { get => W; set => W = value; }

    public float Weight { get => W; set => W = value; }

    public float Radius { get => W; set => W = value; }

    public static readonly ColorValue Zero = new ColorValue(0f, 0f, 0f, 0f);

    public static readonly ColorValue Default = Zero;

    public static readonly ColorValue One = new ColorValue(1f, 1f, 1f, 1f);

    /// <summary>
    /// Taken from the marshalled layout: four floats, 16 bytes.
    /// </summary>
    public static readonly int SizeInBytes = Marshal.SizeOf(typeof(ColorValue));

    public float this[int index]
    {
        get
        {
            switch (index)
            {
                case 0: return X;
                case 1: return Y;
                case 2: return Z;
                case 3: return W;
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
                case 3: W = value; break;
                default: throw new IndexOutOfRangeException("You tried to set this vector at index: " + index);
            }
        }
    }

    public Vector32 GetXyz() => new Vector32(X, Y, Z);

    public void SetXyz(Vector32 value)
    {
        X = value.X;
        Y = value.Y;
        Z = value.Z;
    }

    public Vector32 GetPosition() => GetXyz();

    public Vector32 GetPoint() => GetXyz();

    public Vector32 GetCenter() => GetXyz();

    public Vector32 ToVector32() => GetXyz();

    public Vector32 ToVector3() => GetXyz();

    /// <summary>Row vector times matrix (OpenTK Vector4.Transform).</summary>
    public static ColorValue Transform(ColorValue v, Matrix42 m)
    {
        // With the translation in Row3, a point (W = 1) is moved and a direction (W = 0) is not;
        // (1, 2, 3, 0) ignores Row3 entirely.
        return new ColorValue(
            v.X * m.Row0.X + v.Y * m.Row1.X + v.Z * m.Row2.X + v.W * m.Row3.X,
            v.X * m.Row0.Y + v.Y * m.Row1.Y + v.Z * m.Row2.Y + v.W * m.Row3.Y,
            v.X * m.Row0.Z + v.Y * m.Row1.Z + v.Z * m.Row2.Z + v.W * m.Row3.Z,
            v.X * m.Row0.W + v.Y * m.Row1.W + v.Z * m.Row2.W + v.W * m.Row3.W);
    }

    /// <summary>
    /// Includes W, so this is the full 4-D dot product, not the xyz one.
    /// </summary>
    public static float Dot(ColorValue a, ColorValue b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z + a.W * b.W;

    public static ColorValue operator +(ColorValue a, ColorValue b) => new ColorValue(a.X + b.X, a.Y + b.Y, a.Z + b.Z, a.W + b.W);

    public static ColorValue operator -(ColorValue a, ColorValue b) => new ColorValue(a.X - b.X, a.Y - b.Y, a.Z - b.Z, a.W - b.W);

    public static ColorValue operator -(ColorValue v) => new ColorValue(-v.X, -v.Y, -v.Z, -v.W);

    public static ColorValue operator *(ColorValue v, float s) => new ColorValue(v.X * s, v.Y * s, v.Z * s, v.W * s);

    public static ColorValue operator *(float s, ColorValue v) => new ColorValue(v.X * s, v.Y * s, v.Z * s, v.W * s);

    /// <summary>
    /// Dividing by zero gives infinities or NaN, not an exception.
    /// </summary>
    public static ColorValue operator /(ColorValue v, float s) => new ColorValue(v.X / s, v.Y / s, v.Z / s, v.W / s);

    /// <summary>
    /// Exact float compare. A value holding NaN never equals itself, so Equals and hash lookups
    /// miss it.
    /// </summary>
    public static bool operator ==(ColorValue a, ColorValue b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z && a.W == b.W;

    public static bool operator !=(ColorValue a, ColorValue b) => !(a == b);

    public bool Equals(ColorValue other) => this == other;

    public override bool Equals(object obj) => obj is ColorValue other && this == other;

    public override int GetHashCode()
    {
        // Multiply-by-397 then XOR depends on component order, so (1, 2, 0, 0) and (2, 1, 0, 0)
        // generally hash differently.
        int hash = X.GetHashCode();
        hash = (hash * 397) ^ Y.GetHashCode();
        hash = (hash * 397) ^ Z.GetHashCode();
        return (hash * 397) ^ W.GetHashCode();
    }

    public override string ToString()
    {
        return string.Format("({0}, {1}, {2}, {3})", X, Y, Z, W);
    }
}
