/*
 * A base for a scalar field: subclasses supply Evaluate and a box given by GetMin and GetMax. The
 * field is drawn in one of two ways. The first is a point cloud sampled on a regular grid in
 * ResetState and rebuilt lazily after Invalidate. The second is a quad textured from a volume
 * texture that samples the field when it is created.
 */
using System;
using System.Collections.Generic;

internal abstract class ImplicitSurface : IResettable
{
    private ColoredMesh pointMesh;
    private VolumeTexture volumeTexture;
    private MeshRenderer2 planeRenderer;
    private RenderMode renderMode;

    public abstract float Evaluate(ref Vector32 p0);
    public abstract Vector32 GetMin();
    public abstract Vector32 GetMax();

    /// <summary>
    /// Starts as true so that the first DrawPoints builds the mesh; Invalidate sets it again and
    /// ResetState clears it.
    /// </summary>
    private bool needsRebuild = true;
    public SkiaSharp.SKColor pointColor = SkiaSharp.SKColors.DarkOliveGreen;
    public ImplicitSurface()
    {
        pointColor = PrintSession.GetAppSettings().NodeLineColor;
    }
    public static float ThresholdValue = 0.07f;
    private static int resolution = 100;

    public virtual bool Contains(ref Vector32 a)
    {
        // Only strictly negative values count as inside here, whereas ResetState keeps points
        // where Evaluate is zero. Boundary samples therefore appear in the mesh but fail Contains.
        return Evaluate(ref a) < 0.0f;
    }
    public Vector32 GetMidpoint()
    {
        return 0.5f * (this.GetMin() + this.GetMax());
    }
    public void ResetState()
    {
        if (pointMesh != null) { pointMesh.Apply(); }
        // Capacity is resolution cubed, which is 1,000,000 vertices at the default of 100.
        pointMesh = new ColoredMesh(resolution * resolution * resolution, StringPool.GetString(313717632));
        var points = new List<Vector32>();
        var p = GetMin() - GetMax();
        var d = p / resolution;
        // Each component of GetMin() minus GetMax() is divided by resolution, and the smallest
        // becomes one step used on all axes; differences of 10, 20 and 30 give a step of 0.1.
        float h = MathUtil.Min3(d.VectorX, d.VectorY, d.Z);
        var p2 = Vector32.Zero;
        // Each axis starts at GetMax's coordinate and rises by h while it stays below GetMin's
        // coordinate.
        for (float x = GetMax().VectorX; x < GetMin().VectorX; x += h)
        {
            p2.VectorX = x;
            for (float y = GetMax().VectorY; y < GetMin().VectorY; y += h)
            {
                p2.VectorY = y;
                for (float z = GetMax().Z; z < GetMin().Z; z += h)
                {
                    p2.Z = z;
                    if (Evaluate(ref p2) <= 0.0f)
                    {
                        points.Add(p2);
                    }
                }
            }
        }

        pointMesh.AddVerticesWithColor(points, pointColor);
        needsRebuild = false;
    }

    public void Invalidate()
    {
        needsRebuild = true;
    }

    public virtual void Draw()
    {
        if (renderMode == RenderMode.Points)
        {
            DrawPoints();
        }
        else
        {
            DrawSurface();
        }
    }

    public void Apply()
    {
        if (pointMesh != null) { this.pointMesh.Apply(); }
        if (volumeTexture != null)
        {
            volumeTexture.Apply();
        }
        if (planeRenderer != null)
        {
            planeRenderer.Apply();
        }
    }

    public void DrawSurface()
    {
        if (planeRenderer == null || !planeRenderer.HasLayout() || volumeTexture == null)
        {
            // The renderer and the volume texture are rebuilt together when either is missing or
            // the renderer has no layout, so the field is resampled only at those times.
            planeRenderer = new MeshRenderer2(StringPool.GetString(313658476));
            var t = new List<ColorValue>();
            t.Add(new ColorValue(0, 1, 0, 1));
            t.Add(new ColorValue(0, 1, 1, 1));
            t.Add(new ColorValue(0, 0, 1, 1));
            t.Add(new ColorValue(1, 1, 0, 1));

            var c = new List<QuadNode>();
            c.Add(new QuadNode(new Vector2(-0.5f, -0.5f), new Vector2(0.5f, 0.5f)));
            planeRenderer.BuildQuadBuffers(c, t, 0f);
            // A fresh GUID gives each texture a distinct name across rebuilds and instances.
            volumeTexture = new VolumeTexture(StringPool.GetString(313658452)
                + Guid.NewGuid().ToString());
            volumeTexture.SampleField(this);
        }
        var w = AppBootstrap.GetMainForm().Viewport.GetWidth();
        var h = AppBootstrap.GetMainForm().Viewport.GetHeight();
        PrintSession.EnableSliceMarkers();
        AppBootstrap.GetDeviceService().Enable(EnableCap.Blend);
        // Read before SaveTransforms so that the placement call receives the transform in force
        // before the orthographic pixel-space base transform replaces it.
        var previousTransform = PrintSession.GetCombinedTransformRef();
        PrintSession.SaveTransforms();
        PrintSession.SetBaseTransform(Matrix42.Orthographic(w, h, -1, 1) * Matrix42.PixelScale(w, h, 1));
        var color = SkiaHelpers.ToHsla(PrintSession.GetAppSettings().NodeLineColor);
        color.A = 0.5f;
        ServiceLocator.GetUpdateManager().ApplyPlacement(Matrix42.Identity, color, previousTransform, volumeTexture);

        planeRenderer.DrawTriangles();
        volumeTexture.Unbind(); ServiceLocator.GetUpdateManager().ResetProgram();

        // Restores state in the reverse order of setup; the bounding box is drawn afterwards under
        // the restored transforms.
        PrintSession.RestoreTransforms();
        PrintSession.DisableSliceMarkers();
        AppBootstrap.GetDeviceService().Disable(EnableCap.Blend);

        var e = new BoundingBox3(GetMax(), GetMin());
        e.Draw(SkiaSharp.SKColors.Blue);
    }

    public void DrawPoints()
    {
        if (needsRebuild) { ResetState(); }
        pointMesh?.DrawTransformed(Matrix42.Identity, 3.0f);
    }

}
