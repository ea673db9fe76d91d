/*
 * Static intersection and projection helpers built from dot products: segment against circle in
 * double precision, and ray against line, point onto segment and segment against triangle in
 * float. The shared Epsilon decides when a direction counts as parallel.
 */
using System;

internal sealed class GeometryMath
{
    public static float Epsilon = 0.0000001f; // precision for intersection detection

    /// <summary>
    /// Index counts the hits on segment p1-p2 (0 to 2), with the nearer one in Start. Example: r=1,
    /// center at the origin, p1=(-2,0), p2=(2,0) gives t=1, t1=1 and t2=3 within L=4, so
    /// Start=(-1,0) and End=(1,0).
    /// </summary>
    public static IndexedSegment SegmentCircleIntersect(double r, Vector64 p1, Vector64 p2, Vector64 center)
    {
        double distance;
        double t;
        Vector64 direction = (p2 - p1).Normalized();
        Vector64 offset = p1 - center;
        double a = Vector64.Dot(offset, offset) - r * r;
        distance = Vector64.Dot(direction, offset);
        t = distance * distance - a;
        if (t < 0.0) // no intersection
            return new IndexedSegment(0);
        IndexedSegment result = new IndexedSegment(0);
        if (t == 0)
        {
            double lineMariginAtT;
            lineMariginAtT = -distance;
            double l = (p2 - p1).Length();
            if (lineMariginAtT >= 0 && lineMariginAtT <= l) // line actually lies within bounds
            {
                return new IndexedSegment(1, p1 + lineMariginAtT * direction);
            }
            else
                return new IndexedSegment(0);
        }
        double tSqrt = Math.Sqrt(t);
        // Direction is unit length, so t1 and t2 are distances from p1 and are checked against L
        // rather than against 1.
        double t1 = -distance - tSqrt; // menos
        double t2 = -distance + tSqrt;

        double L = (p2 - p1).Length();

        bool twoIntersect = false;
        if (t1 >= 0.0 && t1 <= L) //t1 and t2 are scaling factors | t > 0 = ray | t >= 0 and t <= 1 = Line segment | t >= 0 and t <= f = Line (f is length of line segment) 
        {
            twoIntersect = true;
            result.Index++;
            result.Start = p1 + t1 * direction;
        }

        if (t2 >= 0 && t2 <= L)
        {
            result.Index++;
            if (twoIntersect == true)
            {
                result.End = p1 + t2 * direction;
            }
            else
            {
                result.Start = p1 + t2 * direction;
            }
        }
        return result;
    }

    /// <summary>
    /// factor is not clamped, so the hit may lie behind origin. Example: origin (0,0), step (1,0),
    /// normal (1,0) and point (3,0) give factor 3 and the result (3,0).
    /// </summary>
    public static Vector32 RayLineIntersection(ValueRange ray, Vector32 normal, Vector32 point)
    {
        float originDot = Vector32.Dot(ray.origin, normal);
        float stepDot = Vector32.Dot(ray.step, normal);
        float offset = -1f * Vector32.Dot(normal, point);
        // A step that is nearly parallel to the target returns default(Vector32) rather than
        // dividing by almost zero.
        if (Math.Abs(stepDot) < Epsilon)
        {
            return default(Vector32);
        }
        float factor = -(originDot + offset) / stepDot;
        return ray.origin + factor * ray.step;
    }

    /// <summary>
    /// Finds intersection of line segment ab and normal projection of point c on this segment
    /// </summary>
    public static Vector32 ClosestPointOnSegment(Vector32 a, Vector32 b, Vector32 c)
    {
        var ab = new Vector32(b - a);    // edge vector 
        // n is the projection parameter of c, 0 at a and 1 at b; a=(0,0), b=(2,0), c=(1,5) gives
        // n=0.5 and the point (1,0).
        var n = -Vector32.Dot(a - c, b - a) / ab.LengthSquared();
        if (n > 1.0f)
            return b;                       // source clamp   
        else if (n < 0.0f)
            return a;                       // destination clamp

        return a + ((b - a) * n);
    }

    /// <summary>
    /// Tests segment a-b against triangle d-o-t with p as the plane normal: m locates the plane hit
    /// on the segment, then barycentric weights place that hit in the triangle.
    /// </summary>
    public static bool SegmentsIntersect(Vector32 a, Vector32 b, Vector32 d, Vector32 o, Vector32 t, Vector32 p)
    {
        Vector32 CD = o - d;
        Vector32 CT = t - d;
        Vector32 y = b - a;
        Vector32 v = a - d;

        float i = Vector32.Dot(p, y);

        if (Math.Abs(i) < Epsilon)
        {
            return false;
        }

        float m = -Vector32.Dot(v, p) / i;

        if (m > 1 || m < 0)
        {
            return false;
        }

        var gap = a + (y * m);
        var w = gap - d;

        var d0 = Vector32.Dot(CD, CD); // aka len_sqr
        var d1 = Vector32.Dot(CT, CD); // aka dot_projection
        var d2 = Vector32.Dot(CT, CT);

        var d3 = Vector32.Dot(w, CD);
        var d4 = Vector32.Dot(w, CT);

        // The denominator and the numerators are all negated Gram forms, so gamma weights d-o and
        // murgh weights d-t; the point is inside when both are non-negative and their sum is at
        // most 1.
        var denom = (d1 * d1) - (d0 * d2);

        var gamma = ((d1 * d4) - (d2 * d3)) / denom;

        var murgh = ((d1 * d3) - (d0 * d4)) / denom;

        if (gamma < 0 || gamma > 1f)
        {
            return false;
        }
        if (murgh < 0 || (gamma + murgh) > 1f)
        {
            return false;
        }

        return true;
    }
}
