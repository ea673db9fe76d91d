/*
 * Builds and draws a translucent filled disc for a model, made of sixteen triangle wedges around a
 * center in the plane perpendicular to a given direction. The constructor empties the base mesh
 * and sets radius, scale, selection and gumball flags before calling BuildRing. BuildRing fills
 * the batch, which Draw renders under the combined transform with blending on. Persistence writes
 * only the base mesh data and a depth record with zero properties.
 */
using MiteZa.objects;
using System.Collections.Generic;

[FileType(MiteZa.io.FTypes.FGeometryPlane)]
internal sealed class SupportCircle : FoldableMesh, IPersistable {
    public Vector32 Center;
    public Vector32 Normal;
    public Vector32 Tangent;
    public List<Vector32> Rim;
    public float Radius;
    public StlModel Model;
    /// <summary>
    /// Holds the disc triangles; BuildRing clears and refills it, and Draw and Apply use it.
    /// </summary>
    private QuadBatch _batch = new QuadBatch(16, 0f, StringPool.GetString(313721938), false);

    public SupportCircle() : base(SkiaSharp.SKColors.Orange)
    {
    }

    public SupportCircle(StlModel a, Vector32 d, Vector32 o, float t) : base(SkiaSharp.SKColors.Orange)
    {
        Model = a;
        SetVertices(new Vector32[0]);
        SetTriangles(new Triangle[0]);
        Gumball = new GumballFlags(true, true, false, false);
        // Radius must be set before BuildRing, which scales every rim point by it.
        Radius = t;
        SetScale(0.65f);
        SetSelected(true);
        BuildRing(o, d);
    }

    /// <summary>
    /// Whether the gizmo shows its rotation handles for this plane: the circle's own gumball
    /// flags, set in the constructor.
    /// </summary>
    public bool Rotation => Gumball.ShowRotation;

    public short PropertyCount => 0;

    public new void WriteProperties(DataWriter a)
    {
        // The base mesh data is written only when IsValidating is false; ReadData must use the same
        // condition to keep the stream aligned.
        if (!TypeRegistry.IsValidating)
        {
            base.WriteProperties(a);
        }

        TypeRegistry.ApplyDepth(a, PropertyCount);
    }

    public new void ReadProperties(ISettingsReader a)
    {
        if (!TypeRegistry.IsValidating)
        {
            base.ReadProperties(a);
        }

        TypeRegistry.LoadDepth(a);
    }

    public void BuildRing(Vector32 a, Vector32 d)
    {
        ResetTransforms();
        // cross(d + c, d) equals cross(c, d), which is perpendicular to d and nonzero whenever d
        // is not parallel to the fixed vector c; its normalized form becomes the first rim
        // direction.
        Vector32 offset = d + new Vector32(1.234234f, 2.3453434f, 3.3454354f);
        Vector32 cross = Vector32.Cross(offset, d);
        Tangent = cross.Normalized();
        int segments = 16;
        // Each step turns by 2π/16, which is 22.5 degrees, about d.
        Matrix42 rotation = Matrix42.CreateFromAxisAngle(d, (float)(6.283185307179586 / segments));
        Rim = new List<Vector32>();
        _batch.Clear();
        Vector32 current = Tangent;
        Vector32 next = Vector32.Transform(current, rotation);
        // Each wedge joins the center to current and next, then both advance one step; next starts
        // one step ahead, so the sixteenth wedge ends back at Tangent and closes the disc.
        for (int i = 0; i < segments; i++)
        {
            _batch.AddTriangle(a, a + current * Radius, a + next * Radius);
            current = Vector32.Transform(current, rotation);
            next = Vector32.Transform(next, rotation);
        }

        Center = a;
        Normal = d;
    }

    public override void ResetState()
    {
    }

    public override void Draw(BoundingBox3 a = null, System.Nullable<ImageFilter> d = default, BaseGlTexture o = null)
    {
        AppBootstrap.GetDeviceService().GlEnable(EnableCap.Blend);
        Matrix42 transform = GetCombinedTransform();
        _batch.Draw(transform, SkiaHelpers.ToHsla(new SkiaSharp.SKColor(125, 125, 0, 150)), false);
        AppBootstrap.GetDeviceService().GlDisable(EnableCap.Blend);
    }

    public override void Apply()
    {
        base.Apply();
        _batch.Apply();
    }
}
