/*
 * Draws a small navigation cube with axis lines, axis letters, a shadow and a compass icon in a
 * corner viewport of the 3D view, and turns clicks on it into camera rotations. Render builds the
 * six faces on demand, narrows the viewport, and swaps in its own projection and a pushed-back
 * camera between SaveTransforms and RestoreTransforms. It then either draws or, in picking mode,
 * writes ids. OnFaceClicked maps a picked id back to faces through the id lists set in CreateFaces
 * and rotates the canvas toward their summed directions. ReleaseResources drops the cached faces
 * and sprites so the next Render rebuilds them.
 */
using System;
using System.Collections.Generic;

using SkiaSharp;

internal sealed class ViewCubeController
{
    /// <summary>
    /// The sprites are created on demand: CubeSprite and CompassSprite in DrawCompass, ShadowSprite
    /// in CreateFaces.
    /// </summary>
    public BaseGlTexture CubeSprite;
    public BaseGlTexture CompassSprite;
    public BaseGlTexture ShadowSprite;
    public bool IsInteracting;
    /// <summary>
    /// Side of the corner viewport in pixels before scaling. Render multiplies it by scale, and the
    /// orthographic extent is also derived from it.
    /// </summary>
    private float cubeSize = 150f;
    private float iconSize = 16f;
    /// <summary>
    /// Distance the cube is pushed back along Z in Render. Perspective mode adds another 0.5,
    /// giving -3.5.
    /// </summary>
    private float cameraDistance = 3f;
    private List<ToolbarIcon> faces = new();
    private WireframeRenderer axisRenderer = new(StringPool.GetString(313615002));
    private float axisLength = 1.5f;

    /// <summary>
    /// Ids 11 through 39 form the range checked by IsCubeFaceId. In CreateFaces, faces use 11-16,
    /// edges 19-30 and corners 31-38. compassId 39 matches the literal that DrawCompass writes when
    /// picking.
    /// </summary>
    private uint firstFaceId = 11u;
    private uint compassId = 39u;
    private MiteZa.fsettings.FCulture culture = MiteZa.fsettings.FCulture.en_GB;

    public ViewCubeController()
    {
    }

    /// <summary>
    /// Static, so the axis label textures are shared by every controller instance and are cleared
    /// for all of them by ReleaseResources.
    /// </summary>
    public static List<BaseGlTexture> AxisSprites = new();

    /// <summary>
    /// Draws the cube, or writes ids for hit testing when picking is true. The shadow, axes and
    /// labels appear only in the drawing pass. Nothing happens unless the navigator setting is
    /// ViewCube.
    /// </summary>
    public void Render(int width, int height, float scale, bool picking)
    {
        if (PrintSession.GetAppSettings().NavigatorType
            != MiteZa.fsettings.NavigatorType.ViewCube)
            return;

        // Faces are built on first use, and again after ReleaseResources empties the list.
        if (faces.Count == 0)
            CreateFaces();

        // Example: scale 2 gives a 300 pixel square, and with a 1920x1080 target the viewport
        // starts at (1610, 770), 10 pixels in from the maximum-x, maximum-y corner.
        int size = (int)(cubeSize * scale);
        AppBootstrap.GetDeviceService().GlViewport(width - 10 - size, height - 10 - size, size, size);
        AppBootstrap.GetDeviceService().GlEnable(EnableCap.DepthTest);
        float distance, orthoScale;
        Matrix42 baseTransform = PrintSession.GetBaseTransform();
        PrintSession.GetAuxTransform();
        // The transforms are saved before being overwritten below. RestoreTransforms must run
        // before DrawCompass and before the full-size viewport comes back, or later drawing would
        // use the cube's camera.
        PrintSession.SaveTransforms();

        distance = -cameraDistance;

        if (MpExtensions.IsValidValue(PrintSession.SupportMode) || PrintSession.SupportMode == ViewMode2.Top)
        {
            // The orthographic extent is 0.0175 * 150 = 2.625 units on each side.
            orthoScale = 0.0175f;
            PrintSession.SetAuxTransform(Matrix42.CreateOrthographic(
                orthoScale * cubeSize,
                orthoScale * cubeSize,
                -100f,
                10000f));
        }
        else
        {
            // Perspective uses a 45 degree field of view (0.7853982 rad) with a square aspect and
            // sits 0.5 further back.
            distance -= 0.5f;
            PrintSession.SetAuxTransform(Matrix42.CreatePerspectiveFieldOfView(0.7853982f, 1f, 0.1f, 10f));
        }

        // Keeps the scene's current base transform and appends the translation, so the cube takes
        // on the main view's orientation at a fixed distance.
        PrintSession.SetBaseTransform(new Matrix42(new Category2(baseTransform)) *
            Matrix42.CreateTranslation(0f, 0f, distance));

        foreach (ToolbarIcon face in faces)
        {
            if (picking)
                face.AssignIds();
            else
                face.Draw();
        }

        if (!picking)
        {
            // The shadow is drawn only when it exists and SliceTop lies above MinPoint in Z. It is
            // a quad scaled by 1.4 and moved to -0.6, just past the bottom face placed at -0.5.
            if (ShadowSprite != null && PrintSession.SliceTop.Z
                - PrintSession.MinPoint.Z > 0f)
            {
                ShadowSprite.Bind(true);
                AppBootstrap.GetMainForm().Canvas.planeRenderer.Draw(Matrix42.CreateScale(1.4f) * Matrix42.CreateTranslation(0f, 0f, -0.6f));
                ShadowSprite.Unbind();
            }

            DrawAxes();
            DrawAxisLabels();
        }

        PrintSession.RestoreTransforms();

        DrawCompass(size, scale, picking);

        // Restores the full-window viewport for whatever renders next.
        AppBootstrap.GetDeviceService().GlViewport(0, 0, width, height);
    }

    private void DrawCompass(int size, float scale, bool picking)
    {
        SceneView.BeginOverlay(size, size);

        // Each icon texture is built once. Its name carries a fresh Guid so every name is
        // distinct, and it is clamped at the edges so the quad borders do not sample wrapped
        // pixels.
        if (CubeSprite == null)
        {
            CubeSprite = new BaseGlTexture(
                IconCache.GetIcon(typeof(SupportDefaults), null),
                StringPool.GetString(313614993) + Guid.NewGuid().ToString());
            CubeSprite.WrapMode = TextureWrapMode.ClampToEdge;
        }

        if (CompassSprite == null)
        {
            CompassSprite = new BaseGlTexture(
                IconCache.GetIcon(typeof(TimedRangeCommand), null),
                StringPool.GetString(313614993) + Guid.NewGuid().ToString());
            CompassSprite.WrapMode = TextureWrapMode.ClampToEdge;
        }

        float icon = iconSize * scale;
        // These are quad centres within the size-by-size overlay. With scale 1, size 150 and icon
        // 16, x = 150 - 16 - 1 + 8 = 141 and y = 2 * 134 / 3 + 8 ≈ 97.3.
        float x = size - icon - 1f + (icon / 2f);
        float y = (2f * (size - icon) / 3f) + (icon / 2f);
        float z = 0f;

        if (picking)
        {
            Matrix42 transform = Matrix42.CreateScale(icon, icon, 1f) * Matrix42.CreateTranslation(x, y, z);
            // In picking mode the icon quad is written with id 39, the same value as compassId, so
            // OnFaceClicked recognises it.
            AppBootstrap.GetMainForm().Canvas.planeRenderer.DrawSelected(transform, 39u);
        }
        else if (PrintSession.SupportMode == ViewMode2.Normal)
        {
            // Normal support mode draws the cube icon, and every other mode falls through to the
            // compass icon below.
            CubeSprite.Bind(true);
            AppBootstrap.GetMainForm().Canvas.planeRenderer.Draw(icon, icon, x, y, z);
            CubeSprite.Unbind();
        }
        else
        {
            CompassSprite.Bind(true);
            AppBootstrap.GetMainForm().Canvas.planeRenderer.Draw(icon, icon, x, y, z);
            CompassSprite.Unbind();
        }

        SceneView.FinishFrame();
    }

    public void BeginInteraction()
    {
        IsInteracting = true;
    }

    public void EndInteraction()
    {
        IsInteracting = false;
    }

    private void DrawAxes()
    {
        // The axis mesh is built once and cached in axisRenderer, and the axis colours are read
        // from settings only at that moment.
        if (!axisRenderer.HasLayout())
        {
            // All three axes start at the origin built from -0.5f and run axisLength (1.5) along
            // X, Y and Z.
            Vector32 origin = new(-0.5f);
            var lines = new List<DimensionLine>
            {
                new (origin, origin + new Vector32(axisLength, 0f, 0f)
                    , PrintSession.GetAppSettings().XAxisColor, null, 1f, false, false),
                new (origin, origin + new Vector32(0f, axisLength, 0f)
                    , PrintSession.GetAppSettings().YAxisColor, null, 1f, false, false),
                new (origin, origin + new Vector32(0f, 0f, axisLength)
                    , PrintSession.GetAppSettings().ZAxisColor, null, 1f, false, false)
            };

            axisRenderer.BuildEdgeMesh(lines);
        }

        // Drawn with the identity model matrix and a width of 10, under the cube camera that
        // Render set up.
        axisRenderer.DrawWireframe(Matrix42.Identity, 10f);
    }

    private void DrawAxisLabels()
    {
        // The label textures are rendered once with SkiaSharp at size 13 on a transparent
        // background, each in its axis colour, and cached in the static list. Each bitmap is
        // disposed after its texture is made.
        if (AxisSprites.Count == 0)
        {
            string[] labels = new string[]
            {
                StringPool.GetString(313602106),
                StringPool.GetString(313602098),
                StringPool.GetString(313602090)
            };
            SKColor[] colors = new SKColor[]
            {
                    PrintSession.GetAppSettings().XAxisColor,
                    PrintSession.GetAppSettings().YAxisColor,
                    PrintSession.GetAppSettings().ZAxisColor,
            };
            for (int i = 0; i < labels.Length; i++)
            {
                using SKBitmap bitmap = SkiaHelpers.RenderTextBitmap(labels[i],
                                  UiTheme.GetFont(labels[i]),
                                  13f,
                                  SKColors.Transparent,
                                  colors[i],
                                  0f,
                                  true);
                AxisSprites.Add(new BaseGlTexture(
                        bitmap,
                        StringPool.GetString(313614977) + labels[i]));
            }
        }

        float labelHeight = 0.3f;
        Vector32 origin = new(-0.5f);
        for (int i = 0; i < AxisSprites.Count; i++)
        {
            BaseGlTexture sprite = AxisSprites[i];
            // Keeps the bitmap's aspect ratio at a fixed height of 0.3, so a 26x13 pixel label
            // becomes 0.6 wide.
            float labelWidth = labelHeight * sprite.GetWidth() / sprite.GetHeight();
            Vector32 position = new(0f, 0f, 0.05f);
            // Index i selects the axis component. The label sits at 1.1 * 1.5 = 1.65 along its own
            // axis and at 0.05 in Z otherwise, before the origin is added.
            position[i] = axisLength * 1.1f;
            position += origin;
            // The turn about Z is the angle between -UnitUp and the XY part of SliceTop -
            // MinPoint, negated when SliceTop.X is negative.
            float angle = MathUtil.AngleBetweenRad(
                                             -Vector2.UnitUp,
                                             (PrintSession.SliceTop - PrintSession.MinPoint).Xy());
            if (PrintSession.SliceTop.X < 0f)
            {
                angle *= -1f;
            }

            // Scales to the label size, stands the quad up with a 90 degree X rotation, turns it
            // by angle about Z, then moves it to the axis end.
            Matrix42 transform = Matrix42.CreateScale(labelWidth, labelHeight, 1f)
                * Matrix42.CreateRotationX(90f * MathUtil.DegToRad)
                * Matrix42.CreateRotationZ(angle)
                * Matrix42.CreateTranslation(position.X, position.Y, position.Z);
            sprite.Bind(true);
            AppBootstrap.GetMainForm().Canvas.planeRenderer.Draw(transform);
            sprite.Unbind();
        }
    }

    /// <summary>
    /// Inclusive range test: 11 and 39 both return true, while 10 and 40 return false.
    /// </summary>
    public bool IsCubeFaceId(uint id)
    {
        return id >= firstFaceId && id <= compassId;
    }

    /// <summary>
    /// Ignored unless the navigator is ViewCube, matching Render.
    /// </summary>
    public void OnFaceClicked(uint id)
    {
        if (PrintSession.GetAppSettings().NavigatorType
            != MiteZa.fsettings.NavigatorType.ViewCube)
            return;

        // The compass acts by mode: in Normal mode it applies the isometric view, otherwise it
        // resets to the default view.
        if (id == compassId)
        {
            if (PrintSession.SupportMode == ViewMode2.Normal)
            {
                ToolbarCommands.IsometricView.ApplyViewSettings(null, null);
                return;
            }

            ToolbarCommands.DefaultView.ResetCamera(null, null);
            return;
        }

        // Every face that lists the id as its own, an edge or a corner adds its direction. So a
        // face id gives one axis, an edge the sum of two and a corner the sum of three. Example:
        // id 31 appears in the Up, -UnitX and Front lists, and their sum is normalised before
        // RotateToAxis.
        Vector32 direction = Vector32.Zero;

        foreach (ToolbarIcon face in faces)
        {
            if (face.selectedId == id)
            {
                direction += face.position;
            }
            else if (face.primaryIds.Contains(id))
            {
                direction += face.position;
            }
            else if (face.secondaryIds.Contains(id))
            {
                direction += face.position;
            }
        }
        direction.Normalize();

        // When MpExtensions.IsValidValue holds for the support mode, the isometric view is applied
        // before the rotation.
        if (MpExtensions.IsValidValue(PrintSession.SupportMode))
        {
            ToolbarCommands.IsometricView.ApplyViewSettings(null, null);
        }
        AppBootstrap.GetMainForm().Canvas.RotateToAxis(direction);
    }

    private void CreateFaces()
    {
        // The culture setting is captured each time the faces are built.
        culture = PrintSession.GetAppSettings().fculture;

        // Each face gets its direction, a label, its own id, four edge ids, four corner ids and a
        // transform that places the face quad 0.5 from the centre. Each edge id appears in exactly
        // two faces' lists and each corner id in three.
        faces.Add(new ToolbarIcon(Vector32.Up,
                                ResourceStrings.GetString058(),
                                11u, new List<uint>() { 30, 29, 28, 27 },
                                new List<uint>() { 31, 32, 33, 34 },
                                Matrix42.CreateTranslation(0f, 0f, 0.5f)));

        faces.Add(new ToolbarIcon(-Vector32.Up,
                                ResourceStrings.GetText186(),
                                12u,
                                new List<uint>() { 22, 19, 20, 21 },
                                new List<uint>() { 38, 37, 36, 35 },
                                Matrix42.CreateRotationX(180f * MathUtil.DegToRad)
                                * Matrix42.CreateTranslation(0f, 0f, -0.5f)));

        faces.Add(new ToolbarIcon(-Vector32.UnitX,
                                ResourceStrings.ResourceText013(),
                                13u,
                                new List<uint>() { 26, 30, 23, 22 },
                                new List<uint>() { 31, 34, 38, 35 },
                                Matrix42.CreateRotationX(90f * MathUtil.DegToRad)
                                * Matrix42.CreateRotationZ(-90f * MathUtil.DegToRad)
                                * Matrix42.CreateTranslation(-0.5f, 0f, 0f)));

        faces.Add(new ToolbarIcon(Vector32.UnitX,
                                ResourceStrings.ResourceString313700550(),
                                14u,
                                new List<uint>() { 24, 28, 25, 20 },
                                new List<uint>() { 33, 32, 36, 37 },
                                Matrix42.CreateRotationX(90f * MathUtil.DegToRad)
                                * Matrix42.CreateRotationZ(90f * MathUtil.DegToRad)
                                * Matrix42.CreateTranslation(0.5f, 0f, 0f)));

        faces.Add(new ToolbarIcon(-Vector32.Front,
                                ResourceStrings.LocalizedString034(),
                                15u,
                                new List<uint>() { 23, 27, 24, 19 },
                                new List<uint>() { 34, 33, 37, 38 },
                                Matrix42.CreateRotationX(90f * MathUtil.DegToRad)
                                * Matrix42.CreateTranslation(0f, -0.5f, 0f)));

        faces.Add(new ToolbarIcon(Vector32.Front,
                                ResourceStrings.GetText157(),
                                16u,
                                new List<uint>() { 25, 29, 26, 21 },
                                new List<uint>() { 32, 31, 35, 36 },
                                Matrix42.CreateRotationX(90f * MathUtil.DegToRad)
                                * Matrix42.CreateRotationZ(180f * MathUtil.DegToRad)
                                * Matrix42.CreateTranslation(0f, 0.5f, 0f)));

        // The shadow is rebuilt together with the faces, so emptying faces in ReleaseResources
        // also yields a fresh shadow on the next Render.
        ShadowSprite = CreateShadow(50);
    }

    private BaseGlTexture CreateShadow(int size)
    {
        // On the 50 pixel bitmap, the 10 pixel margin leaves a rectangle from 10 to 40, blurred
        // with sigma 5. It is light grey when UiTheme.acyb is set and dark grey otherwise.
        float margin = 10f;
        using SKBitmap bitmap = SkiaHelpers.CreateBlankBitmap(size, size);
        using (SKCanvas canvas = new SKCanvas(bitmap))
        using (SKPaint paint = new SKPaint
        {
            IsAntialias = true,
            Color = UiTheme.acyb ? new SKColor(200, 200, 200) : new SKColor(50, 50, 50),
            Style = SKPaintStyle.Fill,
            MaskFilter = SKMaskFilter.CreateBlur(SKBlurStyle.Normal, margin / 2f)
        })
        {
            canvas.DrawRoundRect(new SKRoundRect(new SKRect(margin, margin, size - margin, size - margin)), paint);
        }
        // The texture is created before the using declaration disposes the bitmap at the end of
        // the method.
        return new BaseGlTexture(bitmap, StringPool.GetString(313614993) + Guid.NewGuid().ToString());
    }

    /// <summary>
    /// Clears faces and AxisSprites so the next Render rebuilds them; the cube and compass sprites
    /// are cleared after Apply so they are recreated.
    /// </summary>
    public void ReleaseResources()
    {
        foreach (ToolbarIcon face in faces)
        {
            face.ReleaseImage();
        }
        faces.Clear();

        // The axis mesh and label textures are released here. Because AxisSprites is static, other
        // instances lose their labels too, and the next DrawAxisLabels recreates them.
        axisRenderer?.Apply();

        foreach (BaseGlTexture sprite in AxisSprites)
        {
            sprite.Apply();
        }
        AxisSprites.Clear();

        CompassSprite?.Apply();
        CompassSprite = null;

        CubeSprite?.Apply();
        CubeSprite = null;
    }
}
