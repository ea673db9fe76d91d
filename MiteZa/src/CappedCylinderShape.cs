/*
 * Builds a mesh by revolving a three-radius profile of unit height, then places it between two
 * points. The Z axis is scaled to the distance between the points, rotated from Up onto their
 * direction and translated to the lower point. The three radii are stored as halves of the
 * constructor arguments and are persisted as three floats. The Scale methods resize the rings of
 * vertices that lie in a band of local Z.
 */
using System.Collections.Generic;
using SkiaSharp;

[FileType(MiteZa.io.FTypes.FCylinderCapped)]
internal sealed class CappedCylinderShape : ConnectedMesh, IPersistable
{
    private float _radius_up;
    private float _radius_down;
    private float _radius_middle;

    public CappedCylinderShape(SKColor name, Vector32 position, float radius_down, Vector32 position_up, float radius_up, float radius_middle, bool _has_cover_up = false, bool _has_cover_down = false) : base(name)
    {
        // The arguments are halved, so a bottom argument of 10 stores a radius of 5.
        SetBottomRadius(radius_down / 2f);
        SetTopRadius(radius_up / 2f);
        SetMiddleRadius(radius_middle / 2f);

        Vector32 Down = position;
        Vector32 Up = position_up;

        // The profile is built at unit height before any transform, so the Z bands used by the
        // Scale methods stay at 0 to 1.
        BuildProfileMesh(GetBottomRadius(), GetMiddleRadius(), GetTopRadius());

        Vector32 to_pos_up = Up - Down;
        float height_distance = to_pos_up.Length();

        // Stretching Z by the distance makes the unit profile span both points. For example,
        // points (0,0,0) and (0,0,20) give a height of 20. The three transforms are applied in the
        // order scale, rotation, translation.
        Matrix42 matrix = Matrix42.CreateScale(1f, 1f, height_distance, Vector32.Zero);
        Matrix42 matrixB = Matrix42.CreateRotationBetween(Vector32.Up, Up - Down, Vector32.Zero);
        Matrix42 matrixT = Matrix42.CreateTranslation(Down.VectorX, Down.VectorY, Down.Z);
        ApplyTransformState(matrix);
        ApplyTransformState(matrixB);
        ApplyTransformState(matrixT);

        // Bounds stay in local space, before the transforms above.
        float max_radius = System.Math.Max(GetBottomRadius(), System.Math.Max(GetMiddleRadius(), GetTopRadius()));
        // With radii 5, 3 and 4 the box spans ±5 in X and Y and 0 to 1 in Z.
        SetBounds(new BoundingBox3(new Vector32(-max_radius, -max_radius, 0f), new Vector32(max_radius, max_radius, 1f)));
    }

    public short PropertyCount { get { return 3; } }

    /// <summary>
    /// The base data is written only when not validating, followed by the depth and then the
    /// middle, top and bottom radii. `Render` reads them back in that same order.
    /// </summary>
    public new void WriteData(DataWriter writer)
    {
        if (!TypeRegistry.IsValidating) base.WriteData(writer);

        TypeRegistry.ApplyDepth(writer, PropertyCount);

        writer.Write(GetMiddleRadius());
        writer.Write(GetTopRadius());
        writer.Write(GetBottomRadius());
    }

    public new void Render(ISettingsReader reader)
    {
        if (!TypeRegistry.IsValidating) base.Render(reader);

        TypeRegistry.LoadDepth(reader);

        SetMiddleRadius(reader.GetFloat());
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

    public float GetMiddleRadius()
    {
        return _radius_middle;
    }

    public void SetMiddleRadius(float value)
    {
        _radius_middle = value;
    }

    public CappedCylinderShape CloneShape()         {            return (CappedCylinderShape)CloneCore();         }

    protected override FoldableMesh CloneCore()         {            return (CappedCylinderShape)base.CloneCore();         }

    /// <summary>
    /// The profile runs from the axis at Z 0, holds the bottom radius up to 0.1, ramps to the
    /// middle radius between 0.3 and 0.7, reaches the top radius from 0.9 to 1 and closes at the
    /// axis. The segment count is (MeshDetail+1)*8, for example 24 for detail 2.
    /// </summary>
    public void BuildProfileMesh(float radius_down, float radius_middle, float radius_up)
    {
        int nTriangles = (PrintSession.GetAppSettings().MeshDetail + 1) * 8;

        List<Vector32> vertices = new List<Vector32>();
        vertices.Add(Vector32.Zero);
        vertices.Add(new Vector32(radius_down, 0f, 0f));
        vertices.Add(new Vector32(radius_down, 0f, 0.1f));
        vertices.Add(new Vector32(radius_middle, 0f, 0.3f));
        vertices.Add(new Vector32(radius_middle, 0f, 0.7f));
        vertices.Add(new Vector32(radius_up, 0f, 0.9f));
        vertices.Add(new Vector32(radius_up, 0f, 1f));
        vertices.Add(Vector32.Up);
        List<Triangle2> tri = StripBuilder.BuildRadialSegments(nTriangles, Vector32.Zero, Vector32.Up, vertices, null);
        LoadTriangles(tri);
    }

    /// <summary>
    /// The scale is the target divided by the current radius, so the stored radius becomes the
    /// target. Current 5 and target 7.5 give a factor of 1.5 on the X and Y of every vertex below Z
    /// 0.25.
    /// </summary>
    public void ScaleBottomRadius(float trans_and_rotate)
    {
        float scale = trans_and_rotate / GetBottomRadius();
        SetBottomRadius(scale * GetBottomRadius());
        for (int i = 0; i < GetVertices().Length; ++i)
        {
            if (GetVertices()[i].Z < 0.25f)
            {
                GetVertices()[i].VectorX = GetVertices()[i].VectorX * scale;
                GetVertices()[i].VectorY = GetVertices()[i].VectorY * scale;
            }
        }
        Invalidate();
    }

    /// <summary>
    /// This mirrors the bottom case for vertices above Z 0.75.
    /// </summary>
    public void ScaleTopRadius(float trans_and_rotate)
    {
        float scale = trans_and_rotate / GetTopRadius();
        SetTopRadius(scale * GetTopRadius());
        for (int i = 0; i < GetVertices().Length; ++i)
        {
            if (GetVertices()[i].Z > 0.75f)
            {
                GetVertices()[i].VectorX = GetVertices()[i].VectorX * scale;
                GetVertices()[i].VectorY = GetVertices()[i].VectorY * scale;
            }
        }
        Invalidate();
    }

    /// <summary>
    /// The factor divides by twice the radius, so the argument acts as a diameter. Radius 3 with
    /// argument 9 gives 1.5, and the new radius is 4.5. Only vertices strictly between Z 0.25 and
    /// 0.75 move.
    /// </summary>
    public void ScaleMiddleRadius(float trans_and_rotate)
    {
        float scale = trans_and_rotate / (GetMiddleRadius() * 2f);
        SetMiddleRadius(scale * GetMiddleRadius());
        for (int i = 0; i < GetVertices().Length; ++i)
        {
            if (GetVertices()[i].Z > 0.25f && GetVertices()[i].Z < 0.75f)
            {
                GetVertices()[i].VectorX = GetVertices()[i].VectorX * scale;
                GetVertices()[i].VectorY = GetVertices()[i].VectorY * scale;
            }
        }
        Invalidate();
    }

    /// <summary>
    /// The height is measured in world space between the transformed local origin and Up, so it
    /// reflects the Z scale.
    /// </summary>
    public float GetHeight()
    {
        Vector32 v2 = TransformToWorld(Vector32.Zero);
        return (TransformToWorld(Vector32.Up) - v2).Length();
    }
}
