using System;
using System.Collections.Generic;

internal static class MathUtil
{
    public static float DegToRad = 0.017453292f;
    public static float RadToDeg = 1f / DegToRad;
    public static float PI = 3.1415927f;

    // Check if float is valid (not NaN or infinity)
    public static bool IsFinite(float a)
    {
        if (float.IsInfinity(a)) { return false; }
        return !float.IsNaN(a);
    }

    // Check if vector is valid (not NaN or infinity)
    public static bool IsFinite(Vector32 a)
    {
        if (!IsFinite(a.VectorX)) return false;
        if (!IsFinite(a.VectorY)) return false;
        return IsFinite(a.Z);
    }

    // Return absolute value of float
    public static float Abs(float a)
    {
        if (a < 0) { return -1 * a; }
        return a;
    }

    // Return the fractional portion of a number
    public static float Fraction(float a)
    {
        return a - (float)Math.Floor(a);
    }

    // Determines if two vectors are equal within a specified tolerance
    public static bool AreNear(ref Vector32 a, ref Vector32 b, float tol)
    {
        // Strict comparison, so a difference exactly equal to tol counts as not near; a tol of
        // zero never matches.
        if (Math.Abs(a.VectorX - b.VectorX) < tol &&
            Math.Abs(a.VectorY - b.VectorY) < tol &&
            Math.Abs(a.Z - b.Z) < tol)
        {
            return true;
        }

        return false;
    }

    // Compares the squared dot product of two vectors against the tolerance scaled by their magnitudes
    public static bool IsParallelWithin(ref Vector32 a, ref Vector32 b, float tol)
    {
        float d = Vector32.Dot(ref a, ref b); // Dot product
        float d_mag = a.LengthSquared() * b.LengthSquared();

        // Tests d² < tol²·|a|²|b|², meaning |cos θ| < tol. This is true when the vectors are close
        // to perpendicular, and squaring avoids a square root. Zero-length input always gives
        // false.
        return (d * d) < (tol * tol) * (d_mag);
    }

    // Compares two floats for equality
    public static bool AreNear(float a, float b, float s)
    {
        float result = Math.Abs(a - b);

        if (result < s)
        {
            return true;
        }

        return false;
    }

    // Compares a float for near equality to zero within the given tolerance
    public static bool IsZeroWithin(float a, float s)
    {
        return AreNear(a, 0f, s);
    }

    // Compares a float for near equality to one within the given tolerance
    public static bool IsOneWithin(float a, float s)
    {
        return AreNear(a, 1f, s);
    }

    // Check if two double precision vectors are equal
    public static bool AreEqual(Vector2D a, Vector2D b)
    {
        if (Math.Abs(a.VectorX - b.VectorX) > 0.0000000001)
        {
            return false;
        }

        if (Math.Abs(a.VectorY - b.VectorY) > 0.0000000001)
        {
            return false;
        }

        return true;
    }

    // Check if doubles are equal
    public static bool AreEqual(double a, double b)
    {
        if (Math.Abs(a - b) < 0.0000000001)
        {
            return true;
        }

        return false;
    }

    // Check if an double is zero
    public static bool IsZero(double a)
    {
        return Math.Abs(a) < 0.0000000001;
    }

    // Check if an double is one
    public static bool IsOne(double a)
    {
        return Math.Abs(a - 1.0) < 0.0000000001;
    }

    // Check if an double is in the range of [0,1]
    public static bool IsInUnitRange(double a)
    {
        // Accepts values up to 1e-10 outside [0,1] to absorb rounding.
        return a > -0.0000000001 && a < 1.0000000001;
    }

    // Check if an angle is in the range [-180,180], and wrap appropriately
    public static float WrapAngle180(float a)
    {
        // Ensure A is in the range [-180, 180]
        if (a < (-180.0f)) a += 360.0f;
        if (a > 180.0f) a -= 360.0f;

        return a;
    }

    // Tangent for an angle in degrees
    public static float TanDeg(float a)
    {
        return (float)Math.Tan(a * DegToRad);
    }

    // Cosine for an angle in degrees
    public static float CosDeg(float a)
    {
        return (float)Math.Cos(a * DegToRad);
    }

    // Sine for an angle in degrees
    public static float SinDeg(float a)
    {
        return (float)Math.Sin(a * DegToRad);
    }

    // Arc cosine in radians, with the input clamped to [-1, 1]
    public static float AcosRad(float a)
    {
        return (float)Math.Acos(Clamp(a, -1.0f, 1.0f));
    }

    // Angle defined by intersecting vectors
    public static float AngleBetween(Vector32 a, Vector32 b)
    {
        a.Normalize();
        b.Normalize();

        // a and b are passed by value, so normalizing them leaves the caller's vectors unchanged.
        // The dot product is clamped in AcosRad, so rounding just past 1 still gives an angle of 0
        // rather than NaN.
        return RadToDeg * (float)AcosRad(Vector32.Dot(a, b));
    }

    /// <summary>
    /// Unlike AngleBetween, this does not normalize, so both vectors must already be unit length or
    /// the angle is wrong.
    /// </summary>
    public static float AngleBetweenRef(ref Vector32 a, ref Vector32 b)
    {
        float dot = Vector32.Dot(ref a, ref b);
        return RadToDeg * AcosRad(dot);
    }

    // Angle defined by intersecting double precision vectors
    public static float AngleBetween(Vector2D a, Vector2D b)
    {
        a.Normalize();
        b.Normalize();

        double dot = Vector2D.Dot(a, b);
        return RadToDeg * AcosRad((float)dot);
    }

    // Angle defined by intersecting unit Vectors
    public static float AngleBetween(Vector2 a, Vector2 b)
    {
        a.Normalize();
        b.Normalize();

        double dot = Vector2.Dot(a, b);

        return RadToDeg * AcosRad((float)dot);
    }

    // Angle defined by intersecting unit vectors (result in radians)
    public static float AngleBetweenRad(Vector2 a, Vector2 b)
    {
        a.Normalize();
        b.Normalize();

        double dot = Vector2.Dot(a, b);
        return AcosRad((float)dot);
    }

    // Perp.dot product of two Vectors
    // there is no built-in concept of perpendicular dot product
    // "perpendicular" just applies point-wise additions/subtractions/multiplications
    //    To find the intersection, we can use the cross product to calculate
    //    the determinant of the matrixc [[dx1, dy1],[dx2, dy2]]
    public static float Cross(Vector2 a, Vector2 b)
    {
        // Returns the z component of the 3D cross product, positive when b lies counterclockwise
        // from a.
        return (a.VectorX * b.VectorY) - (a.VectorY * b.VectorX);
    }

    // Perp.dot product of two double precision vectors
    // there is no built-in concept of perpendicular dot product
    // "perpendicular" just applies point-wise additions/subtractions/multiplications
    //    To find the intersection, we can use the cross product to calculate
    //    the determinant of the matrixc [[dx1, dy1],[dx2, dy2]]
    public static double Cross(Vector2D a, Vector2D b)
    {
        return (a.VectorX * b.VectorY) - (a.VectorY * b.VectorX);
    }

    // Cosine of line angle (in degrees)
    public static float CosDegrees(float a)
    {
        float deg2rad = DegToRad;
        return (float)Math.Cos(deg2rad * a);
    }

    // Convert spherical coordinates (angles in radians) to a 3D vector
    public static Vector32 FromSpherical(float r, double phi, double theta)
    {
        // theta is measured from the +Z axis and phi is measured in the XY plane from +X.
        return new Vector32(r * (float)Math.Sin(theta) * (float)Math.Cos(phi),
                               r * (float)Math.Sin(theta) * (float)Math.Sin(phi),
                               r * (float)Math.Cos(theta));
    }

    // Merge pairs of points whose Z-coordinates are within the given distance
    public static List<Vector32> MergeClosePoints(List<Vector32> a, float b)
    {
        // Merges at most one pair per pass, then recurses on the same list, so it repeats until no
        // two points lie within b in Z. Runs in O(n^2) per pass with recursion depth up to the
        // number of merges. The input list is modified in place and returned.
        bool success = false;
        for (int i = 0; i < a.Count; i++)
        {
            for (int j = 0; j < a.Count; j++)
            {
                if ((i != j) && Math.Abs(a[i].Z - a[j].Z) < b)
                {
                    Vector32 p0 = a[i];
                    Vector32 p1 = a[j];
                    // The merged point keeps the X and Y of a[i] and takes the mean Z, e.g. Z of
                    // 1.0 and 1.2 gives 1.1.
                    Vector32 p2 = new Vector32(a[i].VectorX, a[i].VectorY, (a[i].Z + a[j].Z) / 2.0f);

                    // Remove drops the first element equal to the value, which may be an earlier
                    // duplicate rather than the one at index i.
                    a.Remove(p0);
                    a.Remove(p1);
                    a.Add(p2);

                    success = true;
                    // Indexes are stale after the removals and the append, so the scan stops and
                    // restarts from the beginning.
                    break;
                }
            }

            if (success)
                break;
        }
        if (success)
            return MergeClosePoints(a, b);

        return a;
    }

    // Thins out a list of points - that is, removes every other point from a list
    // that is within the given distance (Z-coordinate)
    // NOTE - this fxn assumes sorted input
    public static List<Vector32> DedupeClose(List<Vector32> a, float dist)
    {
        // Lists of zero or one point are returned as the same instance, not a copy; longer input
        // always yields a new list.
        if (a.Count < 2)
            return a;

        bool include_end = false;

        List<Vector32> pts = new List<Vector32>();
        for (int i = 0; i < a.Count - 1; i++)
        {
            int j = i + 1;
            // For a close pair only the later point is kept and the loop skips past it. Z values
            // 0, 0.1, 0.2 with dist 0.15 give 0.1, 0.2: the pair (0, 0.1) keeps 0.1, then 0.2 is
            // kept as the last point.
            if (Math.Abs(a[i].Z - a[j].Z) < dist)
            {
                pts.Add(a[j]);
                i++; // dont iterate past the skipped point

                // When the kept point is the last one, the final append would add it a second
                // time, so it is flagged here.
                if (j == a.Count - 1)
                {
                    include_end = true;
                }
            }
            else
            {
                pts.Add(a[i]);
            }
        }
        // The loop never adds the last point on its own, so it is appended unless the close pair
        // already supplied it.
        if (!include_end)
        {
            pts.Add(a[a.Count - 1]);
        }

        return pts;
    }

    /// <summary>
    /// Compares only Z. Returns the first point with the smallest Z distance, or Vector32.Zero
    /// when the list is empty or every distance is NaN.
    /// </summary>
    public static Vector32 NearestTo(List<Vector32> a, Vector32 b)
    {
        // result.
        Vector32 c = Vector32.Zero;
        float min_dist = float.MaxValue;
        for (int i = 0; i < a.Count; i++)
        {
            float dist = System.Math.Abs(b.Z - a[i].Z);
            if (dist < min_dist)
            {
                c = a[i];
                min_dist = dist;
            }
        }
        return c;
    }

    public static double Min3(double a, double b, double c)
    {
        return Math.Min(a, Math.Min(b, c));
    }

    public static float Min3(float a, float b, float c)
    {
        return Math.Min(a, Math.Min(b, c));
    }

    public static int Min3(int a, int b, int c)
    {
        return Math.Min(a, Math.Min(b, c));
    }

    public static double Max3(double a, double b, double c)
    {
        return Math.Max(a, Math.Max(b, c));
    }

    public static float Max3(float a, float b, float c)
    {
        return Math.Max(a, Math.Max(b, c));
    }

    public static float Max4(float a, float b, float c, float d)
    {
        return Math.Max(Math.Max(a, Math.Max(b, c)), d);
    }

    public static float Min4(float a, float b, float c, float d)
    {
        return Math.Min(Math.Min(a, Math.Min(b, c)), d);
    }

    public static int Max3(int a, int b, int c)
    {
        return Math.Max(a, Math.Max(b, c));
    }

    /// <summary>
    /// Math.Sign(float) and Math.Sign(double) throw on NaN. Zero only matches zero.
    /// </summary>
    public static bool SameSign(double a, double b, double c)
    {
        int sign = Math.Sign(a);

        if (sign != Math.Sign(b))
        {
            return false;
        }

        if (sign != Math.Sign(c))
        {
            return false;
        }

        return true;
    }

    public static bool SameSign(float a, float b, float c)
    {
        int sign = Math.Sign(a);

        if (sign != Math.Sign(b))
        {
            return false;
        }

        if (sign != Math.Sign(c))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Assumes b &lt;= c; otherwise values below b return b, even though b is above c.
    /// </summary>
    public static int Clamp(int a, int b, int c)
    {
        if (a < b)
        {
            return b;
        }

        if (a > c)
        {
            return c;
        }

        return a;
    }

    /// <summary>
    /// Values at or above b give 100 before any division. When b is 0, a positive a always lands
    /// here, so division by zero cannot happen. The float math keeps 100*a from overflowing int,
    /// e.g. a=1, b=3 gives 33.
    /// </summary>
    public static int Percent(int a, int b)
    {
        if (a <= 0)
        {
            return 0;
        }

        if (a >= b)
        {
            return 100;
        }

        return Clamp((int)(100.0f * a / b), 0, 100);
    }

    public static int Percent(long a, long b)
    {
        if (a <= 0)
        {
            return 0;
        }

        if (a >= b)
        {
            return 100;
        }

        // float has a 24-bit mantissa, so very large long values lose precision before the
        // division.
        return Clamp((int)(100.0f * a / b), 0, 100);
    }

    public static float Clamp(float a, float b, float c)
    {
        if (a < b)
        {
            return b;
        }

        if (a > c)
        {
            return c;
        }

        return a;
    }

    public static float Sqrt(float a)
    {
        return (float)Math.Sqrt(a);
    }

    // Rotate a 2D point, p, by a 2D Rotation Matrix, r
    public static Vector2 Transform(this Vector2 p, Matrix2x2 r)
    {
        float x = r.GetM11() * p.VectorX + r.GetM21() * p.VectorY;
        float y = r.GetM12() * p.VectorX + r.GetM22() * p.VectorY;
        return new Vector2(x, y);
    }
}

internal sealed class ShapeGroup : ConnectionBase
{
    public List<SceneObject> Items;

    public ShapeGroup(List<SceneObject> a)
    {
        Items = a;
    }
}

internal sealed class TriangleLayout : GlyphRenderer
{
    protected override void Initialize()
    {
        // Coordinates are in unit space, 0 to 1. The vertical centre line at x=0.5 separates the
        // two triangles, with a gap of 0.1 on each side.
        DrawLine(0.5f, 0f, 0.5f, 0.95f, ForegroundColor(), (1f));

        SkiaSharp.SKPoint[] vertices = new[]
        {
            new SkiaSharp.SKPoint(0.4f, 0),
            new SkiaSharp.SKPoint(0.4f, 0.95f),
            new SkiaSharp.SKPoint(0, 0.95f)
        };
        SkiaSharp.SKColor color = UiTheme.GetShadowColor();
        bool is_line = false;
        string pattern = StringPool.GetString(313769862);
        float opacity = (1f);
        DrawPolygon(vertices, color, is_line, pattern, opacity);

        SkiaSharp.SKPoint[] vertices2 = new[]
        {
            new SkiaSharp.SKPoint(0.6f, 0),
            new SkiaSharp.SKPoint(0.6f, 0.95f),
            new SkiaSharp.SKPoint(0.95f, 0.95f)
        };
        SkiaSharp.SKColor color2 = UiTheme.GetShadowColor();
        bool is_line2 = false;
        string pattern2 = StringPool.GetString(313769862);
        float opacity2 = (1f);
        DrawPolygon(vertices2, color2, is_line2, pattern2, opacity2);
    }
}
