/*
 * Draws the build-platform overlay for the 3D view: the table frame, the dead-zone walls, the
 * millimetre or pixel grid, the build volume box, the inkjet swath and bucket outlines, the axis
 * lines with text labels, and screen-space background and logo quads. Most geometric pieces are
 * static meshes that are built only when HasLayout reports false and are then redrawn from their
 * stored buffers on later calls. Render is the per-frame entry point and draws the pieces in a
 * fixed order. State is shared through static fields and PrintSession, and DrawPixelGrid can clear
 * LabelsBuilt so that the next Render rebuilds the edge labels for a new grid step.
 */
using System;
using System.Collections.Generic;
using MiteZa.fsettings;
using MiteZa.fsettings.public_objects;
using SkiaSharp;

internal sealed class BuildOverlayRenderer
{
    /// <summary>
    /// Set by PauseRendering and read by Render, which calls ReleaseResources and then clears the
    /// flag, so a pause takes effect on the next frame.
    /// </summary>
    private static bool renderPaused;
    /// <summary>
    /// Set only when AxesMesh is built, and then reused to place the axis text labels. The labels
    /// therefore depend on the mesh having been built in this call or an earlier one.
    /// </summary>
    private static float axisLength;
    /// <summary>
    /// When false, the next Render calls BuildLabels. ReleaseResources clears it, and so does
    /// DrawPixelGrid whenever the pixel step changes.
    /// </summary>
    public static bool LabelsBuilt = false;
    /// <summary>
    /// When true, DrawBitmapOverlay re-renders the PageImage texture from the source bitmap and
    /// then clears the flag.
    /// </summary>
    public static bool BitmapDirty = false;
    public static WireframeRenderer AxesMesh = new WireframeRenderer(StringPool.GetString(313615002));
    public static LineMesh GridLines = new LineMesh(StringPool.GetString(313619071));
    public static LineMesh BuildBoxLines = new LineMesh(StringPool.GetString(313619058));
    public static WireframeRenderer InkjetLines = new WireframeRenderer(StringPool.GetString(313619045));
    public static WireframeRenderer BucketLines = new WireframeRenderer(StringPool.GetString(313602267));
    public static BufferedMesh PlatformFrame = new BufferedMesh(0f, StringPool.GetString(313619024));
    public static BufferedMesh ShadowQuads = new BufferedMesh(0f, StringPool.GetString(313619011));
    /// <summary>
    /// Holds the four platform edge labels, added in the order top, right, bottom, left by
    /// BuildLabels.
    /// </summary>
    public static List<PixelGridPreview> Labels = new List<PixelGridPreview>();
    public static MeshRenderer2 BedMesh = new MeshRenderer2(StringPool.GetString(313618994));
    public static QuadRenderer PageImageMesh = new QuadRenderer(StringPool.GetString(313618981));
    public static BaseGlTexture PageImage = null;
    /// <summary>
    /// The list index is used as the vector component in DrawAxes, so entries 0, 1 and 2 must stay
    /// in X, Y, Z order.
    /// </summary>
    public static List<BaseGlTexture> AxisLabels = new List<BaseGlTexture>();
    /// <summary>
    /// The number of pixels between pixel-grid lines: 1, 10 or 100. It is also printed in the edge
    /// labels while the pixel grid is shown.
    /// </summary>
    public static int GridStep = 1;
    /// <summary>
    /// The last scale passed to DrawBitmapOverlay. A different scale discards the logo texture and
    /// its quad.
    /// </summary>
    private static float overlayScale = 1f;

    public static bool IsRenderPaused()
    {
        return renderPaused;
    }

    public static void SetRenderPaused(bool paused)
    {
        renderPaused = paused;
    }

    /// <summary>
    /// Only records the request; Render releases the resources on its next call.
    /// </summary>
    public static void PauseRendering()
    {
        SetRenderPaused(true);
    }

    /// <summary>
    /// Calls Apply on every label, texture and mesh. AxisLabels is emptied so DrawAxes recreates
    /// the textures through its Count == 0 test. Labels is left in place, and BuildLabels clears it
    /// once LabelsBuilt is false.
    /// </summary>
    public static void ReleaseResources()
    {
        foreach (PixelGridPreview label in Labels)
        {
            label.Apply();
        }
        PageImage?.Apply();
        PageImage = null;
        foreach (BaseGlTexture texture in AxisLabels)
        {
            texture.Apply();
        }
        AxisLabels.Clear();
        LabelsBuilt = false;
        AxesMesh.Apply();
        GridLines.Apply();
        BuildBoxLines.Apply();
        PlatformFrame.Apply();
        ShadowQuads.Apply();
        BedMesh.Apply();
        PageImageMesh.Apply();
        InkjetLines.Apply();
        BucketLines.Apply();
    }

    public static void DrawAxesPass()
    {
        DrawAxes();
    }

    public static void Render()
    {
        // A pending pause is handled here, before anything is drawn: resources are released, the
        // flag is cleared, and the build box corners are copied into the session bound limits.
        if (IsRenderPaused())
        {
            ReleaseResources();
            SetRenderPaused(false);
            BoundingBox3 buildBox = BuildPlatformTools.GetBuildBox(null, null);
            PrintSession.BoundsLowerLimit = buildBox.GetMax();
            PrintSession.BoundsUpperLimit = buildBox.GetMin();
        }
        if (!LabelsBuilt)
        {
            BuildLabels();
        }
        // Set once the platform's STL model is found in ComponentCache. While it is set, the model
        // takes the place of the flat frame and the edge labels.
        bool stlDrawn = false;
        string stlPath;
        if (BuildPlatformTools.TryGetStlPath(out stlPath, null))
        {
            if (PrintSession.ComponentCache.ContainsKey(stlPath))
            {
                // Uses the same non-negative ViewSize.Z test that gates the flat frame below.
                if (PrintSession.ViewSize.Z >= 0f)
                {
                    PrintSession.ComponentCache[stlPath].RelayoutChildren();
                }
                stlDrawn = true;
            }
            else if (!PrintSession.CachedKeys.Contains(stlPath))
            {
                PrintSession.CachedKeys.Add(stlPath);
                BuildPlatformTools.StartStlLoad(PrintSession.GetCurrentBuildPlatform(), PrintSession.GetCurrentMachine());
            }
        }
        if (!stlDrawn && PrintSession.ViewSize.Z >= 0f)
        {
            DrawBorderFrame();
            foreach (PixelGridPreview label in Labels)
            {
                label.Draw();
            }
        }
        // The shadow walls come first, then one of the two grids, then the box, the inkjet
        // outlines and the nest areas.
        DrawShadowWalls();
        // The pixel grid and the millimetre grid are mutually exclusive.
        if (PrintSession.GetAppSettings().ShowPixelGrid)
        {
            DrawPixelGrid();
        }
        else
        {
            DrawGrid();
        }
        DrawBuildBoxArea();
        DrawInkjetLayout();
        DrawInkjetBucket();
        if (PrintSession.GetNestAreas() != null)
        {
            foreach (NestArea area in PrintSession.GetNestAreas())
            {
                NestAreaFactory.DrawNestArea(area, 0.05f);
            }
        }
    }

    public static void DrawBorderFrame()
    {
        // Built once, as two triangles covering the printable rectangle inside the dead zone. For
        // example, SizeX 200 with deadLeft 10 and deadRight 0 gives an X range of -90 to 100.
        if (!PlatformFrame.HasLayout())
        {
            Machine machine = PrintSession.GetCurrentMachine();
            float z = 0f;
            float deadLeft, deadRight, deadBottom, deadTop;
            BuildPlatformTools.GetDeadZone(out deadLeft, out deadRight, out deadBottom, out deadTop, null);
            float minX = -machine.SizeX / 2f + deadLeft;
            float maxX = machine.SizeX / 2f - deadRight;
            float minY = -machine.SizeY / 2f + deadBottom;
            float maxY = machine.SizeY / 2f - deadTop;
            // Vertices 0-2 and 3-5 are two triangles that share the diagonal from (minX,minY) to
            // (maxX,maxY).
            Vector32[] vertices = new Vector32[6];
            vertices[0] = new Vector32(minX, minY, z);
            vertices[1] = new Vector32(maxX, minY, z);
            vertices[2] = new Vector32(maxX, maxY, z);
            vertices[3] = new Vector32(maxX, maxY, z);
            vertices[4] = new Vector32(minX, maxY, z);
            vertices[5] = new Vector32(minX, minY, z);
            PlatformFrame.ComputeNormals(vertices);
        }
        PlatformFrame.RenderAt(Matrix42.Identity, SkiaHelpers.ToHsla(UiTheme.GetBuildTableColor()));
    }

    public static void DrawGrid()
    {
        if (!PrintSession.GetAppSettings().DrawGrid)
        {
            return;
        }
        if (!GridLines.HasLayout())
        {
            Machine machine = PrintSession.GetCurrentMachine();
            // The grid is inset by 1% of SizeX on every side from the printable area.
            float margin = machine.SizeX / 100f;
            float halfX = machine.SizeX / 2f;
            float halfY = machine.SizeY / 2f;
            float deadLeft, deadRight, deadBottom, deadTop;
            BuildPlatformTools.GetDeadZone(out deadLeft, out deadRight, out deadBottom, out deadTop, null);
            float minX = -halfX + deadLeft + margin;
            float maxX = halfX - deadRight - margin;
            float minY = -halfY + deadBottom + margin;
            float maxY = halfY - deadTop - margin;
            // Lifts the grid slightly above the frame, which lies at z = 0. When IsValidValue
            // accepts the session SupportMode, the grid stays at 0 instead.
            float z = 0.001f;
            if (MpExtensions.IsValidValue(PrintSession.SupportMode))
            {
                z = 0f;
            }
            float step = PrintSession.GetAppSettings().GridSizeMm;
            // A step of zero or less would leave x and y unchanged in the loops below and never
            // end them, so 1 mm is used instead.
            if (step <= 0f)
            {
                step = 1f;
            }
            List<DimensionLine> lines = new List<DimensionLine>();
            // Lines are stepped outward from the origin in both directions, so there is always a
            // line through 0. The x > 0 guard keeps the zero line from being added twice. With
            // halfX 100, step 10 and no dead zone, lines go at 0 and at ±10 through ±90, each one
            // kept only if it lies inside the inset bounds.
            for (float x = 0f; x < halfX; x += step)
            {
                if (x < maxX)
                {
                    lines.Add(new DimensionLine(new Vector32(x, minY, z), new Vector32(x, maxY, z)));
                }
                if (-x > minX && x > 0f)
                {
                    lines.Add(new DimensionLine(new Vector32(-x, minY, z), new Vector32(-x, maxY, z)));
                }
            }
            for (float y = 0f; y < halfY; y += step)
            {
                if (y < maxY)
                {
                    lines.Add(new DimensionLine(new Vector32(minX, y, z), new Vector32(maxX, y, z)));
                }
                if (-y > minY && y > 0f)
                {
                    lines.Add(new DimensionLine(new Vector32(minX, -y, z), new Vector32(maxX, -y, z)));
                }
            }
            // These four border lines close the grid at the inset edges, because stepped lines
            // rarely land exactly on them.
            Vector32 bottomLeft = new Vector32(minX, minY, z);
            Vector32 bottomRight = new Vector32(maxX, minY, z);
            Vector32 topRight = new Vector32(maxX, maxY, z);
            Vector32 topLeft = new Vector32(minX, maxY, z);
            lines.Add(new DimensionLine(bottomLeft, bottomRight));
            lines.Add(new DimensionLine(topRight, bottomRight));
            lines.Add(new DimensionLine(topLeft, topRight));
            lines.Add(new DimensionLine(bottomLeft, topLeft));
            GridLines.SetPoints(lines);
        }
        GridLines.DrawSegment(Matrix42.Identity, SkiaHelpers.ToHsla(UiTheme.GetGridColor()));
    }

    public static void DrawPixelGrid()
    {
        // The pixel grid is not cached: its lines are drawn directly every call, with a density
        // that follows the zoom.
        Vector2 pitch = MachineHelpers.GetPixelPitch(null);
        Machine machine = PrintSession.GetCurrentMachine();
        Vector32 half = new Vector32(machine.SizeX / 2f, machine.SizeY / 2f, machine.SizeZ / 2f);
        int pixelsX = machine.PixelsX;
        int pixelsY = machine.PixelsY;
        float z = 0.001f;
        float zoom = 1f;
        // Zoom is estimated per view mode: orthographic from machine width, ScaleX and pixel
        // pitch; perspective from the ViewSize length; orbit from ScaleY. For example, SizeX 192,
        // ScaleX 0.1 and pitch 0.05 give 192 * 1.5 * 0.1 / 0.05 = 576, which selects step 10.
        if (PrintSession.SupportMode != ViewMode2.Perspective && PrintSession.SupportMode != ViewMode2.Orbit)
        {
            zoom = machine.SizeX * 1.5f * PrintSession.ScaleX / pitch.X;
        }
        else if (PrintSession.SupportMode == ViewMode2.Perspective)
        {
            zoom = PrintSession.ViewSize.Length() * 10f;
        }
        else
        {
            zoom = machine.SizeX * 2f * PrintSession.ScaleY / pitch.X;
        }
        int step = 1;
        SKColor color = PrintSession.GetAppSettings().PixelGridColor;
        if (zoom < 250f)
        {
            step = 1;
        }
        else if (zoom >= 250f && zoom < 1000f)
        {
            step = 10;
        }
        else if (zoom >= 1000f)
        {
            step = 100;
        }
        // The edge labels show the step, so a change here forces BuildLabels on the next Render.
        if (step != GridStep)
        {
            LabelsBuilt = false;
        }
        GridStep = step;
        // Multisampling is turned off only while the grid lines are drawn, and turned back on
        // afterwards.
        GlHelper.DisableMultisample();
        // The loop includes pixelsX, so both outer edges get a line. Each column maps to column *
        // pitch minus half the machine width.
        for (int column = 0; column <= pixelsX; column += GridStep)
        {
            float x = column * pitch.X - half.X;
            LineMesh.DrawLineBetween(new Vector32(x, -half.Y, z), new Vector32(x, half.Y, z), SkiaHelpers.ToHsla(color));
        }
        for (int row = 0; row <= pixelsY; row += GridStep)
        {
            float y = row * pitch.Y - half.Y;
            LineMesh.DrawLineBetween(new Vector32(-half.X, y, z), new Vector32(half.X, y, z), SkiaHelpers.ToHsla(color));
        }
        GlHelper.EnableMultisample();
    }

    public static void DrawBuildBoxArea()
    {
        if (!PrintSession.GetAppSettings().DrawBuildBoxArea)
        {
            return;
        }
        if (!BuildBoxLines.HasLayout())
        {
            List<DimensionLine> lines = new List<DimensionLine>();
            float halfX = PrintSession.GetCurrentMachine().SizeX / 2f;
            float halfY = PrintSession.GetCurrentMachine().SizeY / 2f;
            float minX = -halfX;
            float maxX = halfX;
            float minY = -halfY;
            float maxY = halfY;
            // The box is shrunk to the dead zone only when ShouldScaleBuildBoxToDeadZone says so;
            // otherwise it spans the full machine footprint.
            if (BuildPlatformTools.ShouldScaleBuildBoxToDeadZone(null))
            {
                float deadLeft, deadRight, deadBottom, deadTop;
                BuildPlatformTools.GetDeadZone(out deadLeft, out deadRight, out deadBottom, out deadTop, null);
                minX += deadLeft;
                maxX -= deadRight;
                minY += deadBottom;
                maxY -= deadTop;
            }
            float z = 0.001f;
            // The box runs from just above the table up to the machine height, and CollectEdges
            // adds its edges to the line list.
            BoundingBox3 box = new BoundingBox3(new Vector32(minX, minY, z), new Vector32(maxX, maxY, z + PrintSession.GetCurrentMachine().SizeZ));
            box.CollectEdges(lines);
            BuildBoxLines.SetPoints(lines);
        }
        // The user's warning setting is switched off while the box is drawn and put back
        // afterwards, so DrawSegment runs with it disabled.
        bool showWarning = PrintSession.GetAppSettings().DrawOutsideBuildTableWarning;
        PrintSession.GetAppSettings().DrawOutsideBuildTableWarning = false;
        BuildBoxLines.DrawSegment(Matrix42.Identity, SkiaHelpers.ToHsla(UiTheme.GetGridColor()));
        PrintSession.GetAppSettings().DrawOutsideBuildTableWarning = showWarning;
    }

    public static void DrawAxes()
    {
        if (!PrintSession.GetAppSettings().DrawAxis)
        {
            return;
        }
        Vector32 origin = MachineHelpers.GetPlatformOrigin(PrintSession.GetCurrentMachine());
        if (!AxesMesh.HasLayout())
        {
            // The axes are a quarter of the shorter table side long. For example, SizeX 200 and
            // SizeY 120 give 30.
            axisLength = Math.Min(PrintSession.GetCurrentMachine().SizeY / 4f, PrintSession.GetCurrentMachine().SizeX / 4f);
            List<DimensionLine> axes = new List<DimensionLine>();
            axes.Add(new DimensionLine(origin, origin + new Vector32(axisLength, 0f, 0f), PrintSession.GetAppSettings().XAxisColor, null, 1f, false, false));
            axes.Add(new DimensionLine(origin, origin + new Vector32(0f, axisLength, 0f), PrintSession.GetAppSettings().YAxisColor, null, 1f, false, false));
            axes.Add(new DimensionLine(origin, origin + new Vector32(0f, 0f, axisLength), PrintSession.GetAppSettings().ZAxisColor, null, 1f, false, false));
            AxesMesh.BuildEdgeMesh(axes);
        }
        AxesMesh.DrawWireframe(Matrix42.Identity, 3f);
        // The X, Y and Z text textures are rendered once at 13 px in the axis colours, and are
        // recreated only after AxisLabels has been emptied.
        if (AxisLabels.Count == 0)
        {
            string[] names = new string[] { StringPool.GetString(313602106), StringPool.GetString(313602098), StringPool.GetString(313602090) };
            SKColor[] colors = new SKColor[] { PrintSession.GetAppSettings().XAxisColor, PrintSession.GetAppSettings().YAxisColor, PrintSession.GetAppSettings().ZAxisColor };
            for (int i = 0; i < names.Length; i++)
            {
                using (SKBitmap bitmap = SkiaHelpers.RenderTextBitmap(names[i], UiTheme.GetFont(names[i]), 13f, SKColors.Transparent, colors[i], 0f, true))
                {
                    AxisLabels.Add(new BaseGlTexture(bitmap, StringPool.GetString(313618968) + names[i]));
                }
            }
        }
        float labelHeight;
        // Label height follows the view. In perspective and orbit it is the camera distance to the
        // origin divided by 70 or 130; otherwise it is 25 times SliceHeight.
        if (PrintSession.SupportMode == ViewMode2.Perspective)
        {
            labelHeight = (Vector32.Zero - PrintSession.SliceTop).Length() / 70f;
        }
        else if (PrintSession.SupportMode == ViewMode2.Orbit)
        {
            labelHeight = (Vector32.Zero - PrintSession.SliceTop).Length() / 130f;
        }
        else
        {
            labelHeight = PrintSession.SliceHeight * 25f;
        }
        for (int axis = 0; axis < AxisLabels.Count; axis++)
        {
            BaseGlTexture label = AxisLabels[axis];
            // Width keeps the texture's aspect ratio. For example, a 20x10 texture at height 4
            // gets width 8.
            float labelWidth = labelHeight * label.GetWidth() / label.GetHeight();
            // Each label sits 10% beyond the end of its axis, raised 0.05 above the origin.
            Vector32 position = new Vector32(0f, 0f, 0.05f);
            position[axis] = axisLength * 1.1f;
            position += origin;
            float tilt = 0f;
            float flip = 0f;
            // The heading turns labels toward the camera in the XY plane. The angle is negated
            // when SliceTop has negative X, so labels turn to either side.
            float heading = MathUtil.AngleBetweenRad(-Vector2.UnitUp, PrintSession.SliceTop.Xy());
            if (PrintSession.SliceTop.X < 0f)
            {
                heading *= -1f;
            }
            // The Z label is tilted 90 degrees about X so it stands upright beside the vertical
            // axis.
            if (axis == 2)
            {
                tilt = 90f;
            }
            // When the camera is below the table, the X and Y labels are flipped 180 degrees about
            // X so they stay readable from underneath.
            if (PrintSession.SliceTop.Z < 0f && axis < 2)
            {
                flip = 180f;
            }
            // Scale comes first so the unit plane takes the label size; then the tilt, flip and
            // heading are applied, then the move to the label position.
            Matrix42 transform = Matrix42.CreateScale(labelWidth, labelHeight, 1f)
                * Matrix42.CreateRotationX(tilt * MathUtil.DegToRad)
                * Matrix42.CreateRotationX(flip * MathUtil.DegToRad)
                * Matrix42.CreateRotationZ(heading)
                * Matrix42.CreateTranslation(position.X, position.Y, position.Z);
            // Each label texture is bound only for the single plane draw that uses it.
            label.Bind(true);
            AppBootstrap.GetMainForm().Canvas.planeRenderer.Draw(transform);
            label.Unbind();
        }
    }

    public static void DrawInkjetLayout()
    {
        Machine machine = PrintSession.GetCurrentMachine();
        if (machine.Type != MachineType.Inkjet)
        {
            return;
        }
        // Outlines are drawn only for inkjet machines. For InkjetType values other than the three
        // handled here, the mesh is built from an empty list.
        if (!InkjetLines.HasLayout())
        {
            List<DimensionLine> lines = new List<DimensionLine>();
            float sizeX = machine.SizeX;
            float sizeY = machine.SizeY;
            // This sits above the grid at 0.001 so the purple lines draw over it.
            float z = 0.002f;
            float startX = -sizeX / 2f;
            float startY = -sizeY / 2f;
            SKColor color = SKColors.Purple;
            // In the rectangular layout, horizontal lines mark the bottom edge, each swath
            // boundary and the top edge. For example, SizeY 100, SwathWidth 20 and 4 swaths give
            // lines at -50, -30, -10, 10, 30 and 50.
            if (machine.InkjetMachineType == InkjetType.Rectangular || machine.InkjetMachineType == InkjetType.None)
            {
                lines.Add(new DimensionLine(new Vector32(startX, startY, z), new Vector32(startX + sizeX, startY, z), color, null, 1f, false, false));
                for (int swath = 1; swath <= machine.NrOfSwaths; swath++)
                {
                    float offset = swath * machine.SwathWidth;
                    lines.Add(new DimensionLine(new Vector32(startX, startY + offset, z), new Vector32(startX + sizeX, startY + offset, z), color, null, 1f, false, false));
                }
                lines.Add(new DimensionLine(new Vector32(startX, startY + sizeY, z), new Vector32(startX + sizeX, startY + sizeY, z), color, null, 1f, false, false));
            }
            else if (machine.InkjetMachineType == InkjetType.Circular)
            {
                // In the circular layout there are NrOfSwaths + 1 rings. They start at the inner
                // radius and step outward by SwathWidth, and each ring is approximated by 100
                // chords.
                int ringCount = 1 + machine.NrOfSwaths;
                int segments = 100;
                double angleStep = 6.283185307179586 / segments;
                for (int ring = 0; ring < ringCount; ring++)
                {
                    float radius = machine.InkjetCircularInnerRadiusMm + ring * machine.SwathWidth;
                    for (int i = 0; i < segments; i++)
                    {
                        float x1 = radius * (float)Math.Cos(angleStep * i);
                        float y1 = radius * (float)Math.Sin(angleStep * i);
                        float x2 = radius * (float)Math.Cos(angleStep * (i + 1));
                        float y2 = radius * (float)Math.Sin(angleStep * (i + 1));
                        lines.Add(new DimensionLine(new Vector32(x1, y1, z), new Vector32(x2, y2, z), color, null, 1f, false, false));
                    }
                }
            }
            InkjetLines.BuildEdgeMesh(lines);
        }
        InkjetLines.DrawWireframe(Matrix42.Identity, 4f);
    }

    public static void DrawInkjetBucket()
    {
        Machine machine = PrintSession.GetCurrentMachine();
        if (machine.Type != MachineType.Inkjet)
        {
            return;
        }
        // The bucket is drawn only when the machine is inkjet, support is added, support is added
        // in the pixel post-processor, and the bucket is enabled.
        if (!machine.InkjetAddSupport)
        {
            return;
        }
        if (!machine.InkjetAddSupportInPixelPostProcessor)
        {
            return;
        }
        if (!machine.InkjetBucketEnabled)
        {
            return;
        }
        if (!BucketLines.HasLayout())
        {
            List<DimensionLine> lines = new List<DimensionLine>();
            float z = 0.002f;
            SKColor color = SKColors.Purple;
            if (machine.InkjetMachineType == InkjetType.Rectangular || machine.InkjetMachineType == InkjetType.None)
            {
                // The total bucket width is two support walls, plus one model wall, plus the inner
                // bucket width.
                float bucketWidth = machine.InkjetBucketSupportWallWidthMm * 2f + machine.InkjetBucketModelWallWidthMm + machine.InkjetBucketWidthMm;
                // By default the bucket starts at the left table edge plus the X padding. The Y
                // padding is taken off both the bottom and the top.
                float left = -machine.SizeX / 2f + machine.InkjetBucketPaddingXDir;
                float right = -machine.SizeX / 2f + machine.InkjetBucketPaddingXDir + bucketWidth;
                float bottom = -machine.SizeY / 2f + machine.InkjetBucketPaddingYDir;
                float top = machine.SizeY / 2f - machine.InkjetBucketPaddingYDir;
                // The model wall line sits one wall width in from the side facing the table
                // centre; for a right-hand bucket it is measured from the left edge.
                float wallX = right - machine.InkjetBucketModelWallWidthMm;
                if (machine.InkjetBucketOnRight)
                {
                    left = machine.SizeX / 2f - machine.InkjetBucketPaddingXDir - bucketWidth;
                    right = machine.SizeX / 2f - machine.InkjetBucketPaddingXDir;
                    wallX = left + machine.InkjetBucketModelWallWidthMm;
                }
                lines.Add(new DimensionLine(new Vector32(left, bottom, z), new Vector32(right, bottom, z), color, null, 1f, false, false));
                lines.Add(new DimensionLine(new Vector32(left, top, z), new Vector32(right, top, z), color, null, 1f, false, false));
                lines.Add(new DimensionLine(new Vector32(left, bottom, z), new Vector32(left, top, z), color, null, 1f, false, false));
                lines.Add(new DimensionLine(new Vector32(right, bottom, z), new Vector32(right, top, z), color, null, 1f, false, false));
                lines.Add(new DimensionLine(new Vector32(wallX, bottom, z), new Vector32(wallX, top, z), color, null, 1f, false, false));
                // Dividers split the bucket height evenly. The 0.1 mm slack stops rounding in the
                // running sum from adding a divider on the top edge. For example, a height of 100
                // with 4 buckets gives dividers 25, 50 and 75 above the bottom.
                float bucketPitch = (top - bottom) / machine.InkjetBucketCount;
                for (float y = bottom + bucketPitch; y < top - 0.1f; y += bucketPitch)
                {
                    // Dividers run from the model wall to the bucket's outer edge, which is the
                    // right edge when the bucket is on the right and the left edge otherwise.
                    if (machine.InkjetBucketOnRight)
                    {
                        lines.Add(new DimensionLine(new Vector32(wallX, y, z), new Vector32(right, y, z), color, null, 1f, false, false));
                    }
                    else
                    {
                        lines.Add(new DimensionLine(new Vector32(wallX, y, z), new Vector32(left, y, z), color, null, 1f, false, false));
                    }
                }
            }
            BucketLines.BuildEdgeMesh(lines);
        }
        BucketLines.DrawWireframe(Matrix42.Identity, 4f);
    }

    public static void DrawShadowWalls()
    {
        // Nothing is drawn unless the dead zone is to be shown and ViewSize.Z is strictly
        // positive.
        if (!BuildPlatformTools.ShouldShowDeadZone())
        {
            return;
        }
        if (PrintSession.ViewSize.Z <= 0f)
        {
            return;
        }
        if (!ShadowQuads.HasLayout())
        {
            Machine machine = PrintSession.GetCurrentMachine();
            float height = 0.03f;
            float halfX = machine.SizeX / 2f;
            float halfY = machine.SizeY / 2f;
            float sizeX = machine.SizeX;
            float sizeY = machine.SizeY;
            float deadLeft, deadRight, deadBottom, deadTop;
            BuildPlatformTools.GetDeadZone(out deadLeft, out deadRight, out deadBottom, out deadTop, null);
            List<QuadNode> quads = new List<QuadNode>();
            // Each dead side gets one strip, and its length leaves out the corners. A corner
            // square is added only where both of its sides are dead, so strips and corners cover
            // the dead zone without overlap. For example, with deadLeft 10 and deadBottom 5, the
            // left strip starts 5 above the bottom edge, and a 10x5 corner fills the gap.
            if (deadLeft > 0f)
            {
                quads.Add(new QuadNode(-halfX, -halfY + deadBottom, deadLeft, sizeY - deadBottom - deadTop));
            }
            if (deadRight > 0f)
            {
                quads.Add(new QuadNode(halfX - deadRight, -halfY + deadBottom, deadRight, sizeY - deadBottom - deadTop));
            }
            if (deadBottom > 0f)
            {
                quads.Add(new QuadNode(-halfX + deadLeft, -halfY, sizeX - deadLeft - deadRight, deadBottom));
            }
            if (deadTop > 0f)
            {
                quads.Add(new QuadNode(-halfX + deadLeft, halfY - deadTop, sizeX - deadLeft - deadRight, deadTop));
            }
            if (deadLeft > 0f && deadBottom > 0f)
            {
                quads.Add(new QuadNode(-halfX, -halfY, deadLeft, deadBottom));
            }
            if (deadLeft > 0f && deadTop > 0f)
            {
                quads.Add(new QuadNode(-halfX, halfY - deadTop, deadLeft, deadTop));
            }
            if (deadRight > 0f && deadBottom > 0f)
            {
                quads.Add(new QuadNode(halfX - deadRight, -halfY, deadRight, deadBottom));
            }
            if (deadRight > 0f && deadTop > 0f)
            {
                quads.Add(new QuadNode(halfX - deadRight, halfY - deadTop, deadRight, deadTop));
            }
            // The quads are extruded to the 0.03 height given above.
            ShadowQuads.BuildFromSegments(quads, height);
        }
        ShadowQuads.RenderAt(Matrix42.Identity, SkiaHelpers.ToHsla(UiTheme.GetGridColor()));
    }

    public static void BuildLabels()
    {
        Machine machine = PrintSession.GetCurrentMachine();
        string separator = StringPool.GetString(313618950);
        // The top and right labels start as the machine size and pixel count along X and Y; the
        // bottom and left use localized text.
        string topText = machine.SizeX.ToString() + separator + machine.PixelsX.ToString() + StringPool.GetString(313619197);
        string bottomText = ResourceStrings.LocalizedString034();
        string rightText = machine.SizeY.ToString() + separator + machine.PixelsY.ToString() + StringPool.GetString(313619197);
        string leftText = ResourceStrings.ResourceText013();
        float deadLeft, deadRight, deadBottom, deadTop;
        BuildPlatformTools.GetDeadZone(out deadLeft, out deadRight, out deadBottom, out deadTop, null);
        // Each side with a positive dead zone gets the dead-zone width appended to its text,
        // formatted with the shared number format.
        if (deadLeft > 0f)
        {
            leftText = leftText + StringPool.GetString(313760844) + deadLeft.ToString(StringPool.GetString(313765072)) + StringPool.GetString(313618926) + ResourceStrings.ResourceString070() + StringPool.GetString(313757229);
        }
        if (deadRight > 0f)
        {
            rightText = rightText + StringPool.GetString(313760844) + deadRight.ToString(StringPool.GetString(313765072)) + StringPool.GetString(313618926) + ResourceStrings.ResourceString070() + StringPool.GetString(313757229);
        }
        if (deadBottom > 0f)
        {
            bottomText = bottomText + StringPool.GetString(313760844) + deadBottom.ToString(StringPool.GetString(313765072)) + StringPool.GetString(313618926) + ResourceStrings.ResourceString070() + StringPool.GetString(313757229);
        }
        if (deadTop > 0f)
        {
            topText = topText + StringPool.GetString(313760844) + deadTop.ToString(StringPool.GetString(313765072)) + StringPool.GetString(313618926) + ResourceStrings.ResourceString070() + StringPool.GetString(313757229);
        }
        // Custom labels replace all four texts, including any dead-zone suffix. Top and bottom
        // take the Y max and min labels; right and left take the X max and min labels.
        if (machine.PlatformUseCustomLabels)
        {
            topText = CoreExtensions.ToStringOrEmpty(machine.PlatformLabelYmax);
            bottomText = CoreExtensions.ToStringOrEmpty(machine.PlatformLabelYmin);
            rightText = CoreExtensions.ToStringOrEmpty(machine.PlatformLabelXmax);
            leftText = CoreExtensions.ToStringOrEmpty(machine.PlatformLabelXmin);
        }
        // While the pixel grid is shown, the top and right labels show the current GridStep. A
        // different unit string is used when the step is 1.
        if (PrintSession.GetAppSettings().ShowPixelGrid)
        {
            string unit = StringPool.GetString(313605800);
            if (GridStep == 1)
            {
                unit = StringPool.GetString(313619180);
            }
            topText = StringPool.GetString(313619169) + GridStep.ToString() + unit;
            rightText = StringPool.GetString(313619169) + GridStep.ToString() + unit;
        }
        // The old label objects have Apply called on them and are dropped before the new set is
        // created.
        foreach (PixelGridPreview label in Labels)
        {
            label.Apply();
        }
        Labels.Clear();
        float topY = machine.SizeY / 2f;
        float bottomY = -machine.SizeY / 2f;
        float rightX = machine.SizeX / 2f;
        float leftX = -machine.SizeX / 2f;
        // When the dead zone is hidden, the labels move inward to the printable boundary instead
        // of sitting at the machine edge.
        if (!BuildPlatformTools.ShouldShowDeadZone())
        {
            topY -= deadTop;
            bottomY += deadBottom;
            rightX -= deadRight;
            leftX += deadLeft;
        }
        // The rotations of 0, 180, -90 and 90 degrees turn each label to face outward along its
        // edge.
        PixelGridPreview topLabel = new PixelGridPreview(true, topText, new Vector32(0f, topY, 0f), 0f, true);
        PixelGridPreview bottomLabel = new PixelGridPreview(true, bottomText, new Vector32(0f, bottomY, 0f), 180f, true);
        PixelGridPreview rightLabel = new PixelGridPreview(true, rightText, new Vector32(rightX, 0f, 0f), -90f, true);
        PixelGridPreview leftLabel = new PixelGridPreview(true, leftText, new Vector32(leftX, 0f, 0f), 90f, true);
        Labels.Add(topLabel);
        Labels.Add(rightLabel);
        Labels.Add(bottomLabel);
        Labels.Add(leftLabel);
        LabelsBuilt = true;
    }

    public static void DrawBed(int width, int height)
    {
        // The background gradient is built once, so its colours are fixed when the mesh is first
        // built. The first two vertices get the background lightened by 40 per channel, capped at
        // 255; for example, 30 becomes 70 and 230 becomes 255. The other two get the plain
        // background.
        if (!BedMesh.HasLayout())
        {
            SKColor background = UiTheme.GetBackgroundColor();
            SKColor lighter = new SKColor((byte)Math.Min(background.Red + 40, 255), (byte)Math.Min(background.Green + 40, 255), (byte)Math.Min(background.Blue + 40, 255));
            List<ColorValue> colors = new List<ColorValue>() { SkiaHelpers.ToHsla(lighter), SkiaHelpers.ToHsla(lighter), SkiaHelpers.ToHsla(background), SkiaHelpers.ToHsla(background) };
            // Cross-platform builds instead blend from the background colour to the primary text
            // colour.
            if (AppBootstrap.IsCrossPlatform)
            {
                colors = new List<ColorValue>() { SkiaHelpers.ToHsla(background), SkiaHelpers.ToHsla(background), SkiaHelpers.ToHsla(UiTheme.GetPrimaryTextColor()), SkiaHelpers.ToHsla(UiTheme.GetPrimaryTextColor()) };
            }
            List<QuadNode> quads = new List<QuadNode>() { new QuadNode(new Vector2(-0.5f, -0.5f), new Vector2(0.5f, 0.5f)) };
            BedMesh.BuildQuadBuffers(quads, colors, 0f);
        }
        PrintSession.SaveTransforms();
        // The unit quad centred on the origin is scaled to the viewport, then mapped through an
        // orthographic projection of the same size, so it fills the screen.
        PrintSession.SetBaseTransform(Matrix42.CreateOrthographic(width, height, -1f, 1f) * Matrix42.CreateScale(width, height, 1f));
        // With depth testing off, OpenGL also writes no depth, so the bed does not hide scene
        // geometry drawn afterwards.
        AppBootstrap.GetDeviceService().Disable(EnableCap.DepthTest);
        BedMesh.ApplyTransform(Matrix42.Identity);
        AppBootstrap.GetDeviceService().Enable(EnableCap.DepthTest);
        // The saved transforms are restored so later 3D passes are unaffected by the screen-space
        // projection.
        PrintSession.RestoreTransforms();
    }

    public static void DrawLabelText(float x, float y, float rotation, float width, float height)
    {
        SKColor color;
        float offsetY = 7f;
        float padding = 3f;
        // The backing plate is mid grey: 90 on the dark theme and 120 on the light theme.
        if (UiTheme.darkTheme)
        {
            color = new SKColor(90, 90, 90);
        }
        else
        {
            color = new SKColor(120, 120, 120);
        }
        AppBootstrap.GetDeviceService().Enable(EnableCap.Blend);
        // Colour is alpha-blended. The Zero and One alpha factors leave the destination alpha
        // unchanged.
        AppBootstrap.GetDeviceService().GlBlendFuncSeparate(BlendFactor.SrcAlpha, BlendFactor.OneMinusSrcAlpha, BlendFactor.Zero, BlendFactor.One);
        // The plate is centred on the label box, moved 3 units right and 7 units down.
        AppBootstrap.GetMainForm().Canvas.planeRenderer.Draw(width, height, x + width / 2f + padding, y + height / 2f + -offsetY, rotation, SkiaHelpers.ToHsla(color), DrawLayer.Overlay);
        AppBootstrap.GetDeviceService().Disable(EnableCap.Blend);
    }

    public static void DrawBitmapOverlay(int width, int height, float scale)
    {
        // The overlay is drawn only when a thumbnail bitmap exists and theme defaults are in use.
        if (UiTheme.thumbnailBitmap == null)
        {
            return;
        }
        if (!UiTheme.useDefaults)
        {
            return;
        }
        // A new scale changes the image size, so both the texture and the quad are discarded. The
        // quad is then rebuilt below at the new size.
        if (scale != overlayScale)
        {
            overlayScale = scale;
            if (PageImage != null)
            {
                PageImage.Apply();
                PageImage = null;
                PageImageMesh.Apply();
                PageImageMesh = new QuadRenderer(StringPool.GetString(313618981));
            }
        }
        PrintSession.SaveTransforms();
        AppBootstrap.GetDeviceService().Disable(EnableCap.DepthTest);
        if (PageImage == null || BitmapDirty)
        {
            BitmapDirty = false;
            SKBitmap source = UiTheme.thumbnailBitmap;
            // The splash bitmap replaces the thumbnail only when it exists and the session has the
            // Industrial feature.
            if (UiTheme.splashBitmap != null)
            {
                if (AppBootstrap.GetAppSession().HasFeature(FeatureKind.Industrial))
                {
                    source = UiTheme.splashBitmap;
                }
            }
            // Target width is transparencyFactor * 130 * scale * 10 pixels, capped at the source
            // width so the image is never enlarged. Height keeps the aspect ratio. For example,
            // factor 0.1 and scale 1 give 130 px, so a 400x200 source becomes 130x65.
            float maxWidth = 130f * overlayScale;
            int imageWidth = (int)(UiTheme.transparencyFactor * maxWidth * 10f);
            if (source.Width < imageWidth)
            {
                imageWidth = source.Width;
            }
            int margin = 15;
            int imageHeight = (int)((float)source.Height / source.Width * imageWidth);
            SKBitmap scaled = SkiaHelpers.CreateBlankBitmap(imageWidth, imageHeight);
            using (SKCanvas canvas = new SKCanvas(scaled))
            {
                using (SKPaint paint = new SKPaint())
                {
                    paint.IsAntialias = true;
                    paint.FilterQuality = SKFilterQuality.High;
                    SKRect target = new SKRect(0f, 0f, imageWidth, imageHeight);
                    SKRect sourceRect = new SKRect(0f, 0f, source.Width, source.Height);
                    canvas.DrawImage(SKImage.FromBitmap(source), sourceRect, target, paint);
                }
            }
            PageImage = new BaseGlTexture(scaled, StringPool.GetString(313619151));
            // The quad is built only when the mesh has no layout, so a dirty-flag refresh at the
            // same scale reuses the existing quad size.
            if (!PageImageMesh.HasLayout())
            {
                float z = 1f;
                float uvInset = 0.001f;
                Vector32[] vertices = new Vector32[6];
                // Two triangles place the image 15 px in from the lower-left corner of the
                // off-centre orthographic projection set up below.
                vertices[0] = new Vector32(margin, margin, z);
                vertices[1] = new Vector32(margin + imageWidth, margin, z);
                vertices[2] = new Vector32(margin + imageWidth, imageHeight + margin, z);
                vertices[3] = new Vector32(margin, margin, z);
                vertices[4] = new Vector32(margin + imageWidth, imageHeight + margin, z);
                vertices[5] = new Vector32(margin, imageHeight + margin, z);
                Vector2[] uvs = new Vector2[6];
                // A small horizontal inset in U keeps sampling away from the texture's side edges.
                uvs[0] = new Vector2(uvInset, 0f);
                uvs[1] = new Vector2(1f - uvInset, 0f);
                uvs[2] = new Vector2(1f - uvInset, 1f);
                uvs[3] = new Vector2(uvInset, 0f);
                uvs[4] = new Vector2(1f - uvInset, 1f);
                uvs[5] = new Vector2(uvInset, 1f);
                PageImageMesh.SetBuffers(vertices, uvs);
            }
        }
        PrintSession.SetBaseTransform(Matrix42.CreateOrthographicOffCenter(0f, width, 0f, height, -1f, 1f));
        PageImage.Bind(true);
        PageImageMesh.Draw(Matrix42.Identity);
        PageImage.Unbind();
        AppBootstrap.GetDeviceService().Enable(EnableCap.DepthTest);
        PrintSession.RestoreTransforms();
    }

    public static List<Triangle2> BuildArrow(Vector32 from, Vector32 to, SKColor color)
    {
        List<Triangle2> triangles = new List<Triangle2>();
        // The arrowhead size follows the camera distance in perspective and SliceHeight in other
        // modes. The triangles are returned, not drawn.
        float size = (from - PrintSession.SliceTop).Length() / 20f;
        if (PrintSession.SupportMode != ViewMode2.Perspective)
        {
            size = PrintSession.SliceHeight * 75f;
        }
        Vector32 direction = to - from;
        int segments = 16;
        // Each of the 16 steps rotates the rim point by 2π/16 about the arrow direction.
        Matrix42 rotation = Matrix42.CreateFromAxisAngle(direction, (float)(6.283185307179586 / segments));
        // Crossing the direction with a vector derived from it gives a point perpendicular to the
        // shaft. The point is set to a rim radius of 11/120 of the size, and the tip lies 5/12 of
        // the size beyond `to`.
        Vector32 current = Vector32.Cross(direction, new Vector32(direction.X * 2f + 1f, direction.Y * 3f + 2f, direction.Y * 3f + 3f)).Normalized() * 0.09166667f * size;
        Vector32 next = Vector32.Transform(current, rotation);
        Vector32 tip = to + direction.Normalized() * 0.41666666f * size;
        // Each step adds one side triangle up to the tip and one cap triangle to the base centre
        // at `to`, for 32 triangles in all.
        for (int i = 0; i < segments; i++)
        {
            if (i > 0)
            {
                current = next;
                next = Vector32.Transform(current, rotation);
            }
            Vector32 coneStart = new Vector32(current.X + to.X, current.Y + to.Y, current.Z + to.Z);
            Vector32 coneEnd = new Vector32(next.X + to.X, next.Y + to.Y, next.Z + to.Z);
            Vector32 coneTip = new Vector32(tip);
            Vector32 baseStart = new Vector32(current.X + to.X, current.Y + to.Y, current.Z + to.Z);
            Vector32 baseCenter = new Vector32(to);
            Vector32 baseEnd = new Vector32(next.X + to.X, next.Y + to.Y, next.Z + to.Z);
            Triangle2 side = new Triangle2(coneStart, coneEnd, coneTip, color, Guid.Empty, 0);
            Triangle2 cap = new Triangle2(baseStart, baseCenter, baseEnd, color, Guid.Empty, 0);
            triangles.Add(side);
            triangles.Add(cap);
        }
        return triangles;
    }
}
