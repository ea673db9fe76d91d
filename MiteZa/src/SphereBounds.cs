/*
 * Answers overlap queries for a sphere given by Center and a radius, against points, axis-aligned
 * boxes and triangles. The point and box Visit overloads return true on overlap. Both Dispatch
 * overloads instead return the result of IsSeparatedFromTriangle, so they return true when the
 * sphere and triangle are apart. The box tests build six LightBeam planes from the box corners and
 * compare the projection of Center on each plane with the radius.
 */
using System;

/// <summary>
/// Sphere used for hit tests against points, boxes and triangles
/// </summary>
sealed class SphereBounds : VisitableNode
{

    /// <summary>
    /// This is the radius. The point and triangle tests only ever square it, so a negative value
    /// acts like its magnitude there, but not in the plane helpers.
    /// </summary>
    private float distance;

    /// <summary>
    /// The center of the sphere
    /// </summary>
    public Vector32 Center;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="p"></param>
    public SphereBounds(Vector32 p, float dist)
    {
        SetRadius(dist);
        Center = p;
    }

    public float GetRadius()
    {
        return distance;
    }

    public void SetRadius(float value)
    {
        distance = value;
    }

    public SphereBounds Duplicate()
    {
        return (SphereBounds)CloneNode();
    }

    protected new VisitableNode CloneNode()
    {
        SphereBounds copyobj = (SphereBounds)base.Clone();
        copyobj.SetRadius(this.GetRadius());
        copyobj.Center = Center;
        return copyobj;
    }

    public override bool Visit(Vector32 pt)
    {
        // The comparison is strict: with radius 2, a point exactly 2 away gives 4 < 4, which is
        // false, so points on the surface count as outside.
        return (pt - this.Center).LengthSquared() < GetRadius() * GetRadius();
    }

    public override bool Visit(AxisAlignedBox a)
    {
        if (IntersectsBox(a))
            return true;

        return IsContainedInBox(a);
    }

    public override bool Dispatch(SliceLayerData layer)
    {
        Vector32 normal = layer.Bounds;
        // The vertices are shifted by Center so the separation test can treat the sphere as
        // sitting at the origin; Bounds serves as the plane normal.
        Vector32 p0 = layer.Supports[0] - Center;
        Vector32 p1 = layer.Supports[1] - Center;
        Vector32 p2 = layer.Supports[2] - Center;
        return IsSeparatedFromTriangle(normal, p0, p1, p2);
    }

    public override bool Dispatch(RayTriangle triangle)
    {
        Vector32 normal = triangle.Mesh.GetTriangleNormal(triangle.VertexIndex);
        Vector32 p0 = triangle.Mesh.GetFaceVertex(triangle.VertexIndex, 0) - Center;
        Vector32 p1 = triangle.Mesh.GetFaceVertex(triangle.VertexIndex, 1) - Center;
        Vector32 p2 = triangle.Mesh.GetFaceVertex(triangle.VertexIndex, 2) - Center;
        return IsSeparatedFromTriangle(normal, p0, p1, p2);
    }

    /// <summary>
    /// Separating axis test of the sphere against a triangle whose vertices are relative to the center
    /// </summary>
    private bool IsSeparatedFromTriangle(Vector32 n, Vector32 p0, Vector32 p1, Vector32 p2)
    {
        float _distance = GetRadius();
        float _distance2 = _distance * _distance;

        // distance from plane to sphere center
        float disttoplane = Vector32.Dot(p0, n);
        // This is the distance from the center to the plane only when n has unit length. For
        // example, with n = (0,0,1), p0.z = 3 and radius 2, 9 > 4, so the triangle is separated.
        if (disttoplane * disttoplane > _distance2)
        {
            return true;
        }

        float sd0 = Vector32.Dot(p0, p0);
        float d01 = Vector32.Dot(p0, p1);
        float d02 = Vector32.Dot(p0, p2);
        float sd1 = Vector32.Dot(p1, p1);
        float d12 = Vector32.Dot(p1, p2);
        float sd2 = Vector32.Dot(p2, p2);

        // a vertex outside of the radius with the other vertices behind it
        bool v0minedmax = (sd0 > _distance2) && (d01 > sd0) && (d02 > sd0);
        bool v1minedmax = (sd1 > _distance2) && (d01 > sd1) && (d12 > sd1);
        bool v2minedmax = (sd2 > _distance2) && (d02 > sd2) && (d12 > sd2);

        if (v0minedmax || v1minedmax || v2minedmax)
        {
            return true;
        }

        //compute edges
        Vector32 v0v1 = p1 - p0;
        Vector32 v1v2 = p2 - p1;
        Vector32 v2v0 = p0 - p2;

        float v01 = d01 - sd0;
        float v12 = d12 - sd1;
        float v20 = d02 - sd2;

        // squared edge lengths
        float ed0 = Vector32.Dot(v0v1, v0v1);
        float ed1 = Vector32.Dot(v1v2, v1v2);
        float ed2 = Vector32.Dot(v2v0, v2v0);

        // Because v01 = p0·(p1 - p0), pr is ed0 times the point on edge p0p1's line nearest the
        // center; scaling by ed0 avoids a division.
        Vector32 pr = p0 * ed0 - v01 * v0v1;
        Vector32 pr2 = p1 * ed1 - v12 * v1v2;
        Vector32 pr3 = p2 * ed2 - v20 * v2v0;

        // pr0 is the opposite vertex seen from that nearest point, scaled the same way; a positive
        // dot product with pr puts that vertex on the far side too.
        Vector32 pr0 = p2 * ed0 - pr;
        Vector32 pr1 = p0 * ed1 - pr2;
        Vector32 pr20 = p1 * ed2 - pr3;

        // Both sides carry the factor ed0 squared, so this compares the distance to the nearest
        // point with the radius. A zero-length edge makes pr zero, so that edge never reports
        // separation.
        bool pv01 = Vector32.Dot(pr, pr) > _distance2 * ed0 * ed0
            && (Vector32.Dot(pr, pr0) > 0f);
        bool pv12 = Vector32.Dot(pr2, pr2) > _distance2 * ed1 * ed1
            && (Vector32.Dot(pr2, pr1) > 0f);
        bool pv23 = Vector32.Dot(pr3, pr3) > _distance2 * ed2 * ed2
            && (Vector32.Dot(pr3, pr20) > 0f);

        if (pv01 || pv12 || pv23)
        {
            return true;
        }
        // None of the plane, vertex or edge axes separates them, so the sphere touches the
        // triangle.
        return false;
    }

    /// <summary>
    /// With radius 2, a projection of 5 makes only IsSeparatedPositive true, -5 only this method,
    /// and 1 only IsWithinPlane; with a non-negative radius exactly one of the three holds.
    /// </summary>
    public bool IsSeparatedNegative(LightBeam ray)
    {
        var pointdistz = -ray.GetProjection(Center);
        var _fz = (pointdistz > GetRadius());
        return _fz;
    }
    public bool IsSeparatedPositive(LightBeam ray)
    {
        var pointdistz = ray.GetProjection(Center);
        var _fz = (pointdistz > GetRadius());
        return _fz;
    }
    public bool IsWithinPlane(LightBeam ray)
    {
        var pointdistz = Math.Abs(ray.GetProjection(Center));
        var _fz = (pointdistz <= GetRadius());
        return _fz;
    }

    public bool IsContainedInBox(AxisAlignedBox aabb)
    {
        var ppx = -1f * Vector32.Front;

        // The beams at BoxMin point along the negated axes and the beams at BoxMax along the
        // positive ones; all six checks must pass, in any order.
        var ry0 = new LightBeam(ppx, aabb.BoxMin);
        var ry1 = new LightBeam(Vector32.Front, aabb.BoxMax);

        var ppy = -1f * Vector32.Right;
        var ry2 = new LightBeam(ppy, aabb.BoxMin);
        var ry3 = new LightBeam(Vector32.Right, aabb.BoxMax);

        var ppz = -1f * Vector32.Up;
        var ry4 = new LightBeam(ppz, aabb.BoxMin);
        var ry5 = new LightBeam(Vector32.Up, aabb.BoxMax);

        if (!IsSeparatedNegative(ry0))
            return false;
        if (!IsSeparatedNegative(ry1))
            return false;
        if (!IsSeparatedNegative(ry5))
            return false;
        if (!IsSeparatedNegative(ry4))
            return false;
        if (!IsSeparatedNegative(ry2))
            return false;
        if (!IsSeparatedNegative(ry3))
            return false;
        return true;
    }

    /// <summary>
    /// A bounding box overlapping with the sphere
    /// </summary>
    /// <param name="aabb"></param>
    /// <returns></returns>
    public bool IntersectsBox(AxisAlignedBox aabb)
    {
        var r0 = new LightBeam(-1f * Vector32.Front, aabb.BoxMin);
        var r1 = new LightBeam(Vector32.Front, aabb.BoxMax);
        var r2 = new LightBeam(-1f * Vector32.Right, aabb.BoxMin);
        var r3 = new LightBeam(Vector32.Right, aabb.BoxMax);
        var r4 = new LightBeam(-1f * Vector32.Up, aabb.BoxMin);
        var r5 = new LightBeam(Vector32.Up, aabb.BoxMax);

        // Each flag is true when the sphere is not entirely on the positive side of that face's
        // beam.
        bool bl2 = !IsSeparatedPositive(r2);
        bool bl3 = !IsSeparatedPositive(r3);
        bool bl0 = !IsSeparatedPositive(r0);
        bool bl1 = !IsSeparatedPositive(r1);
        bool bl5 = !IsSeparatedPositive(r5);
        bool bl4 = !IsSeparatedPositive(r4);
        // z rays
        if (IsWithinPlane(r5) && bl2 && bl3 && bl0 && bl1)
            return true;
        // A straddled face plane counts only when the sphere is not beyond any of the four faces
        // perpendicular to it; for the Up faces, these are the Front and Right pairs.
        if (IsWithinPlane(r4) && bl2 && bl3 && bl0 && bl1)
            return true;
        // y rays
        if (IsWithinPlane(r2) && bl5 && bl4 && bl0 && bl1)
            return true;
        if (IsWithinPlane(r3) && bl5 && bl4 && bl0 && bl1)
            return true;
        // x rays
        if (IsWithinPlane(r0) && bl5 && bl4 && bl2 && bl3)
            return true;
        if (IsWithinPlane(r1) && bl5 && bl4 && bl2 && bl3)
            return true;

        return false;
    }
}
