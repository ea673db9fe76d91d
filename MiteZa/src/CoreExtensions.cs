/*
 * Extension helpers for lists, sequences, vectors, matrices and numbers: in-place shuffling with
 * one shared random generator, component-wise clamping, float/double vector conversion, NaN and
 * tolerance checks, degree-based 2D rotation and three-decimal text formatting. Each method stands
 * alone and keeps no state apart from that generator.
 */
using System;
using System.Collections.Generic;

internal static class CoreExtensions
{
    private static Random random = new Random();

    /// <summary>
    /// Shuffles the element order of the specified list.
    /// </summary>
    public static void Shuffle<T>(this IList<T> a)
    {
        // Fisher–Yates from the end: each slot num is swapped with a random index in 0..num, so
        // for Count 3 slot 2 draws from 0..2, then slot 1 draws from 0..1. A list with 0 or 1
        // elements is left unchanged.
        int num = a.Count;
        while (num > 1)
        {
            num--;
            int index = random.Next(num + 1);
            T value = a[index];
            a[index] = a[num];
            a[num] = value;
        }
    }

    public static void AddIfMissing<T>(this IList<T> a, T b)
    {
        // Contains uses the element type's default equality and scans the whole list.
        if (!a.Contains(b))
            a.Add(b);
    }

    /// <summary>
    /// (x > y) ? x : y
    /// </summary>
    public static Vector2d Min(this Vector2d a, Vector2d b)
    {
        // Keeps the larger of each component: (1,5) and (3,2) give (3,5).
        a.X = a.X > b.X ? a.X : b.X;
        a.Y = a.Y > b.Y ? a.Y : b.Y;
        return a;
    }

    /// <summary>
    /// (x < y) ? x : y
    /// </summary>
    public static Vector2d Max(this Vector2d a, Vector2d b)
    {
        // Keeps the smaller of each component: (1,5) and (3,2) give (1,2).
        a.X = a.X < b.X ? a.X : b.X;
        a.Y = a.Y < b.Y ? a.Y : b.Y;
        return a;
    }

    /// <summary>
    /// (x > y) ? x : y
    /// </summary>
    public static Vector2 Min(this Vector2 a, Vector2 b)
    {
        a.X = a.X > b.X ? a.X : b.X;
        a.Y = a.Y > b.Y ? a.Y : b.Y;
        return a;
    }

    /// <summary>
    /// (x < y) ? x : y
    /// </summary>
    public static Vector2 Max(this Vector2 a, Vector2 b)
    {
        a.X = a.X < b.X ? a.X : b.X;
        a.Y = a.Y < b.Y ? a.Y : b.Y;
        return a;
    }

    public static string ToFormattedString(this Vector32 a, string b)
    {
        // Joins X, Y and Z with commas, each formatted by b.
        return a.X.ToString(b) + "," + a.Y.ToString(b) + "," + a.Z.ToString(b);
    }

    public static Vector32 ToFloat(this Point3D a)
    {
        // Narrowing to float drops precision beyond single precision.
        return new Vector32((float)a.X, (float)a.Y, (float)a.Z);
    }
    public static Point3D ToDouble(this Vector32 a)
    {
        return new Point3D(a.X, a.Y, a.Z);
    }
    /// <summary>
    /// Double-precision 2D vector to Vector2
    /// </summary>
    public static Vector2 ToFloat(this Vector2d a)
    {
        return new Vector2((float)a.X, (float)a.Y);
    }
    /// <summary>
    /// Vector2 to double-precision 2D vector
    /// </summary>
    public static Vector2d ToDouble(this Vector2 a)
    {
        return new Vector2d(a.X, a.Y);
    }

    public static bool HasNegativeDeterminant(this Matrix42 a)
    {
        // Only the sign of the product of the three diagonal entries is tested; it is negative
        // when one or three of them are negative.
        return a.M11() * a.M22() * a.M33() < 0;
    }

    public static bool IsApproximately(this float a, float b, float c)
    {
        // Strict comparison, so a difference exactly equal to c is not approximate.
        return Math.Abs(a - b) < c;
    }

    public static byte ToByteClamped(this int a)
    {
        if (a > 255)
            return 255;
        if (a < 0)
            return 0;
        return (byte)a;
    }

    public static byte ToByteClamped(this float a)
    {
        if (a > 255)
            return 255;
        if (a < 0)
            return 0;
        // Above 255 gives 255 and below zero gives 0; in-range floats are truncated toward zero,
        // so 12.9 gives 12.
        return (byte)a;
    }

    public static string ToFormattedString(this ValueRange a, string c)
    {
        return "Origin: " + a.origin.ToFormattedString(c) + ", Direction: " + a.step.ToFormattedString(c);
    }

    public static bool IsApproximately(this Vector32 a, Vector32 b)
    {
        const float num = 0.0001f;

        return Math.Abs(a.X - b.X) < num && Math.Abs(a.Y - b.Y) < num && Math.Abs(a.Z - b.Z) < num;
    }

    public static bool HasNaN(this Vector32 a)
    {
        if (!float.IsNaN(a.X) && !float.IsNaN(a.Y))
        {
            return float.IsNaN(a.Z);
        }

        return true;
    }

    public static bool HasNaN(this Matrix42 a)
    {
        for (int i = 0; i < 4; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                if (float.IsNaN(a[i, j]))
                {
                    return true;
                }
            }
        }
        return false;
    }

    public static Vector2d Rotate(this Vector2d a, double howMuch)
    {
        // howMuch is in degrees and the rotation is counterclockwise, so (1,0) by 90 gives about
        // (0,1).
        double num = MathUtil.DegToRad * howMuch;
        Vector2d result = Vector2d.Zero;
        result.X = a.X * Math.Cos(num) - a.Y * Math.Sin(num);
        result.Y = a.X * Math.Sin(num) + a.Y * Math.Cos(num);
        return result;
    }
    public static ClipperLib.IntPoint Rotate(this ClipperLib.IntPoint a, double howMuch)
    {
        double num = MathUtil.DegToRad * howMuch;
        // The long casts truncate toward zero: (10,0) by 45 degrees gives (7,7).
        var re = new ClipperLib.IntPoint()
        {
            X = (long)(a.X * Math.Cos(num) - a.Y * Math.Sin(num)),
            Y = (long)(a.X * Math.Sin(num) + a.Y * Math.Cos(num))
        };
        return re;
    }
    public static Vector2 Rotate(this Vector2 a, double howMuch)
    {
        double num = MathUtil.DegToRad * howMuch;
        Vector2 result = Vector2.Zero;
        result.X = (float)(a.X * Math.Cos(num) - a.Y * Math.Sin(num));
        result.Y = (float)(a.X * Math.Sin(num) + a.Y * Math.Cos(num));
        return result;
    }
    public static string ToDecimalString(this double a)
    {
        // Formats the magnitude, then re-adds the sign, truncating to three decimals without
        // rounding: -3.14159 gives "-3.141".
        bool isNegative = false;
        if (a < 0)
        {
            a = -a;
            isNegative = true;
        }
        var d = Math.Floor(a);
        int b = (int)d;
        int c = (int)Math.Floor((a - d) * 1000);
        if (isNegative) return "-" + b.ToString() + "." + c.ToString("000");
        return b.ToString() + "." + c.ToString("000");
    }
    public static string ToDecimalString(this long a)
    {
        // D4 pads to at least four digits so a dot fits before the last three: 5 gives "0.005",
        // 12345 gives "12.345", -5 gives "-0.005".
        var s = a.ToString("D4");
        return s.Insert(s.Length - 3, ".");
    }

    public static string ToStringOrEmpty(this object a)
    {
        // A null value yields an empty string.
        return (a ?? string.Empty).ToString();
    }

    public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
    {
        // Lazy: the first element per key is yielded, since HashSet.Add returns false for keys
        // already seen; keySelector runs only during enumeration.
        HashSet<TKey> knownKeys = [];
        foreach (TSource element in source)
        {
            if (knownKeys.Add(keySelector(element)))
            {
                yield return element;
            }
        }
    }
}
