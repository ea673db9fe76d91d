/*
 * Fits a circle through three 3D points, samples points around a circle or along a spiral arc, and
 * measures triangles. Both samplers step with one fixed rotation matrix about an axis through the
 * center. The area helpers share no state with the rest.
 */
using System;
using System.Collections.Generic;
using Axtra3D.Bridge.SDK;
using Global;

internal sealed class ArcGeometry
{
    /// <summary>
    /// Solves the circle in a 2D frame: axisX runs along the chord and axisY lies in the points'
    /// plane, square to the chord. The center sits on the chord's perpendicular bisector, so only
    /// its Y must be solved.
    /// </summary>
    public static Keyframe ComputeArcCenter(Vector32 start, Vector32 end, Vector32 through)
    {
        Vector32 offset = end - start;
        Vector32 axisX = offset.Normalized();
        offset = Vector32.Cross(through - start, axisX);
        Vector32 normal = offset.Normalized();
        offset = Vector32.Cross(normal, axisX);
        Vector32 axisY = offset.Normalized();
        Vector2 chord = new Vector2(Vector32.Dot(axisX, end - start), 0f);
        Vector2 local = new Vector2(Vector32.Dot(axisX, through - start), Vector32.Dot(axisY, through - start));
        float dx = local.VectorX - 0.5f * chord.VectorX;
        float halfChord = chord.VectorX * 0.5f;
        // Equating squared distances from (halfChord, centerY) to the local origin and to the
        // local through point gives this linear equation. Example: chord 2 and local through (1,
        // 1) give dx 0, halfChord 1 and centerY (0 + 1 - 1) / 2 = 0, so the center is the chord
        // midpoint and the radius is 1.
        float centerY = (dx * dx + local.VectorY * local.VectorY - halfChord * halfChord) / (2f * local.VectorY);
        Vector32 center = start + 0.5f * chord.VectorX * axisX + centerY * axisY;
        offset = center - start;
        float radius = offset.Length();
        return new Keyframe(center, normal, radius);
    }

    public List<Vector32> SampleArc(Keyframe keyframe, int count)
    {
        // Passes OutHandle as the axis, InHandle as the center and Weight as the radius.
        return SampleArc(keyframe.OutHandle, keyframe.InHandle, keyframe.Weight, count);
    }

    public static List<Vector32> SampleArc(Vector32 axis, Vector32 center, float radius, int count)
    {
        Vector32 point = default(Vector32);
        List<Vector32> list = new List<Vector32>();
        Vector32 helper = new Vector32(4f + axis[0], 4f + axis[0] + axis[1], 4f + axis[0] + axis[1] + axis[2]);
        Matrix42 rotation = Matrix42.CreateRotationAbout(axis, (float)(Math.PI * 2.0 / count), center);
        Vector32 origin = center;
        float distance = radius;
        // The first point's direction is perpendicular to the axis only while helper is not
        // parallel to it.
        Vector32 perpendicular = Vector32.Cross(helper, axis);
        point = origin + distance * perpendicular.Normalized();
        for (int i = 0; i < count; i++)
        {
            list.Add(point);
            point = Vector32.Transform(point, rotation);
        }

        return list;
    }

    public static List<Vector32> SampleSpiral(Vector32 axis, Vector32 center, Vector32 start, Vector32 middle, Vector32 end, float scale, int segments)
    {
        List<Vector32> list = new List<Vector32>();
        Matrix42 rotation = Matrix42.CreateRotationAbout(axis, (float)(Math.PI * 2.0 / segments), center);
        Matrix42 probe = Matrix42.CreateRotationAbout(axis, 0.0006283185f, center);
        Vector32 point = start;
        Vector32 probed = Vector32.Transform(point, probe) - middle;
        // If a tiny trial rotation moves the start away from middle, the step is reversed so the
        // walk heads toward middle.
        if (probed.LengthSquared() > (point - middle).LengthSquared())
        {
            rotation = Matrix42.CreateRotationAbout(axis, -(float)(Math.PI * 2.0 / segments), center);
        }

        float firstAngle = scale * MathUtil.AngleBetween(start - center, middle - center) * MathUtil.DegToRad;
        float totalAngle = scale * MathUtil.AngleBetween(middle - center, end - center) * MathUtil.DegToRad + firstAngle;
        float angleStep = 6.2831855f * scale / segments;
        list.Add(start);
        // Scale multiplies both the step and the total, so it cancels out of the step count.
        // Example: 60° then 40° with 8 segments steps at 0°, 45° and 90°, giving start, three
        // rotated points and end.
        for (float angle = 0f; angle < totalAngle; angle += angleStep)
        {
            point = Vector32.Transform(point, rotation);
            list.Add(point);
        }

        list.Add(end);
        return list;
    }

    public static float TriangleArea(ref Vector32 a, ref Vector32 b, ref Vector32 c)
    {
        Vector32 edge1 = b - a;
        Vector32 edge2 = c - a;
        Vector32.Cross(ref edge1, ref edge2, out var result);
        return 0.5f * result.Length();
    }

    /// <summary>
    /// Returns the full cross-product length, twice the triangle's area, and hands both edges and
    /// the cross vector back through ref.
    /// </summary>
    public static float ComputeArea(ref Vector32 a, ref Vector32 b, ref Vector32 c, ref Vector32 edge1, ref Vector32 edge2, ref Vector32 cross)
    {
        edge1 = b - a;
        edge2 = c - a;
        Vector32.Cross(ref edge1, ref edge2, out cross);
        return cross.Length();
    }
}
