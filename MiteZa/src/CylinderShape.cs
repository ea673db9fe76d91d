using System;
using System.Collections.Generic;
using SkiaSharp;

/// <summary>
/// Straight (possibly tapered) cylinder built along the unit Z axis, then stretched, rotated and
/// moved so it spans from position to position_up. Support beams, drainage holes and base nodes
/// use it; the lattice generator writes many unit cylinders straight into one buffer through
/// EmitUnitGeometry.
/// </summary>
[FileType(MiteZa.io.FTypes.FCylinder)]
internal sealed class CylinderShape : ConnectedMesh, IPersistable
{
    /// <summary>
    /// Whether the shared unit ring (cosines and sines for the current mesh detail) is built;
    /// cleared when the editor resets so a changed MeshDetail takes effect.
    /// </summary>
    public static bool UnitMeshReady = false;
    private static Vector32[] unitRing;

    private float _radius_up;
    private float _radius_down;

    /// <summary>
    /// The radius arguments are diameters and are halved before storing. The covers close the top
    /// and bottom ends. extension lengthens the cylinder by that amount past both ends, so joined
    /// beams overlap instead of leaving a slit. The last flag is accepted for the callers' shape of
    /// the call and has no effect on a plain cylinder.
    /// </summary>
    public CylinderShape(SKColor color, Vector32 position, float radius_down, Vector32 position_up, float radius_up, bool _has_cover_up = false, bool _has_cover_down = false, float extension = 0f, bool unused = false) : base(color)
    {
        SetBottomRadius(radius_down / 2f);
        SetTopRadius(radius_up / 2f);

        Vector32 axis = position_up - position;
        Vector32 Down = position;
        Vector32 Up = position_up;
        if (extension != 0f && axis.Length() > 0f)
        {
            Vector32 direction = axis.Normalized();
            Down = position - extension * direction;
            Up = position_up + extension * direction;
        }

        List<Vector32> profile = new List<Vector32>();
        if (_has_cover_down)
        {
            profile.Add(Vector32.Zero);
        }
        profile.Add(new Vector32(GetBottomRadius(), 0f, 0f));
        profile.Add(new Vector32(GetTopRadius(), 0f, 1f));
        if (_has_cover_up)
        {
            profile.Add(Vector32.Up);
        }
        LoadTriangles(StripBuilder.BuildRadialSegments(SegmentCount(), Vector32.Zero, Vector32.Up, profile, null));

        // Scale first while the shape still lies on Z, then rotate Z onto the axis, then move to
        // the base point.
        float height = (Up - Down).Length();
        ApplyTransformState(Matrix42.CreateScale(1f, 1f, height, Vector32.Zero));
        ApplyTransformState(Matrix42.CreateRotationBetween(Vector32.Up, Up - Down, Vector32.Zero));
        ApplyTransformState(Matrix42.CreateTranslation(Down.VectorX, Down.VectorY, Down.Z));

        // Bounds stay in local space, before the transforms above.
        float maxRadius = System.Math.Max(GetBottomRadius(), GetTopRadius());
        SetBounds(new BoundingBox3(new Vector32(-maxRadius, -maxRadius, 0f), new Vector32(maxRadius, maxRadius, 1f)));
    }

    public new short PropertyCount { get { return 2; } }

    /// <summary>
    /// Radii are written top, bottom; ReadProperties reads them in the same order.
    /// </summary>
    public new void WriteProperties(DataWriter writer)
    {
        base.WriteProperties(writer);
        TypeRegistry.ApplyDepth(writer, PropertyCount);
        writer.Write(GetTopRadius());
        writer.Write(GetBottomRadius());
    }

    public new void ReadProperties(ISettingsReader reader)
    {
        base.ReadProperties(reader);
        TypeRegistry.LoadDepth(reader);
        SetTopRadius(reader.GetFloat());
        SetBottomRadius(reader.GetFloat());
    }

    public float GetTopRadius()
    {
        return _radius_up;
    }

    public void SetTopRadius(float value)
    {
        _radius_up = value;
    }

    public float GetBottomRadius()
    {
        return _radius_down;
    }

    public void SetBottomRadius(float value)
    {
        _radius_down = value;
    }

    /// <summary>
    /// Sets the bottom radius to the given value by scaling the ring at local Z 0 about the axis.
    /// </summary>
    public void SetBottomEdgeLength(float radius)
    {
        ScaleRing(radius / GetBottomRadius(), false);
        SetBottomRadius(radius);
    }

    /// <summary>
    /// Sets the top radius to the given value by scaling the ring at local Z 1 about the axis.
    /// </summary>
    public void SetTopEdgeLength(float radius)
    {
        ScaleRing(radius / GetTopRadius(), true);
        SetTopRadius(radius);
    }

    private void ScaleRing(float scale, bool top)
    {
        Vector32[] points = GetVertices();
        for (int i = 0; i < points.Length; i++)
        {
            if (top ? points[i].Z > 0.5f : points[i].Z < 0.5f)
            {
                points[i].VectorX *= scale;
                points[i].VectorY *= scale;
            }
        }
        volumeDirty = true;
        areaDirty = true;
        Invalidate();
    }

    /// <summary>
    /// Segments around the axis: (MeshDetail + 1) * 8, as for the capped cylinder.
    /// </summary>
    private static int SegmentCount()
    {
        return (PrintSession.GetAppSettings().MeshDetail + 1) * 8;
    }

    private static void BuildUnitRing()
    {
        int segments = SegmentCount();
        unitRing = new Vector32[segments];
        for (int i = 0; i < segments; i++)
        {
            double angle = 2.0 * Math.PI * i / segments;
            unitRing[i] = new Vector32((float)Math.Cos(angle), (float)Math.Sin(angle), 0f);
        }
        UnitMeshReady = true;
    }

    /// <summary>
    /// Triangles of one open unit cylinder: two per segment.
    /// </summary>
    public static int GetUnitFaceCount()
    {
        if (!UnitMeshReady)
        {
            BuildUnitRing();
        }
        return 2 * unitRing.Length;
    }

    /// <summary>
    /// Vertices of one open unit cylinder: a bottom and a top ring.
    /// </summary>
    public static int GetUnitVertexCount()
    {
        if (!UnitMeshReady)
        {
            BuildUnitRing();
        }
        return 2 * unitRing.Length;
    }

    /// <summary>
    /// Appends an open cylinder from bottom (radius radiusBottom) to top (radius radiusTop) to the
    /// caller's buffers, in the same argument order as CanvasSettings.AppendProfile. Vertex indices
    /// move by the vertex offset at entry and neighbour indices by the triangle offset at entry, so
    /// the side faces are linked to each other inside this block; the open ends have no
    /// neighbours.
    /// </summary>
    public static void EmitUnitGeometry(Triangle[] triangles, Vector32[] vertices, ref int vertexOffset, ref int triangleOffset, ref Vector32 bottom, float radiusBottom, float radiusTop, ref Vector32 top)
    {
        if (!UnitMeshReady)
        {
            BuildUnitRing();
        }
        int segments = unitRing.Length;
        Vector32 axis = top - bottom;
        Vector32 direction = axis.Length() > 0f ? axis.Normalized() : Vector32.Up;
        // Two unit vectors perpendicular to the axis span the rings.
        Vector32 helper = Math.Abs(direction.Z) < 0.9f ? Vector32.Up : Vector32.Right;
        Vector32 u = Vector32.Cross(direction, helper).Normalized();
        Vector32 v = Vector32.Cross(direction, u);
        int vertexStart = vertexOffset;
        int triangleStart = triangleOffset;
        for (int i = 0; i < segments; i++)
        {
            Vector32 radial = unitRing[i].VectorX * u + unitRing[i].VectorY * v;
            vertices[vertexStart + i] = bottom + radiusBottom * radial;
            vertices[vertexStart + segments + i] = top + radiusTop * radial;
        }
        vertexOffset += 2 * segments;
        for (int i = 0; i < segments; i++)
        {
            int next = (i + 1) % segments;
            int previous = (i + segments - 1) % segments;
            int b0 = vertexStart + i;
            int b1 = vertexStart + next;
            int t0 = vertexStart + segments + i;
            int t1 = vertexStart + segments + next;
            Vector32 normal = Vector32.Cross(vertices[b1] - vertices[b0], vertices[t0] - vertices[b0]).Normalized();
            // Lower triangle (b0, b1, t1) borders the open bottom, its diagonal partner and the
            // next segment's upper triangle; the upper one (b0, t1, t0) its partner, the open top
            // and the previous segment's lower triangle.
            triangles[triangleStart + 2 * i] = new Triangle(b0, b1, t1, normal, -1, triangleStart + 2 * next + 1, triangleStart + 2 * i + 1);
            triangles[triangleStart + 2 * i + 1] = new Triangle(b0, t1, t0, normal, triangleStart + 2 * i, -1, triangleStart + 2 * previous);
        }
        triangleOffset += 2 * segments;
    }
}
