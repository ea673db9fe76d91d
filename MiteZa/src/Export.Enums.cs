/*
 * Renders the build platform's models and linked copies to SkiaSharp bitmaps through a
 * SoftwareRenderer, and when the menu command fires it saves a labelled top view as a PNG file
 * chosen in a dialog. Each render method creates its own renderer at the requested pixel size and
 * sets a camera. It then fills the background, draws the models before the linked copies, copies
 * the pixels out with ToBitmap and disposes the renderer in a finally block. OnChanged uses
 * RenderTopViewImage, while the other render methods take their size, view and background from
 * their callers. CrossMarkDrawer paints a two-tone cross glyph.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MiteZa.fobject;
using MiteZa.objects;
using SkiaSharp;

[MenuItem("Top view", CommandCategory.File, "Export your build platform as a topview (.png) with part names. Can be used in post production", 0)]
internal sealed class TopViewExporter : DocumentBase
{
    /// <summary>
    /// Registers the command's name, tag, description, item type, frozen flag and category with the
    /// base class; the values come from the string pool and resource strings.
    /// </summary>
    public TopViewExporter() : base(StringPool.GetString(313776047))
    {
        SetTag(StringPool.GetString(313748385));
        SetDescription(StringPool.GetString(313748358));
        SetItemType(typeof(TriangleDemo2));
        SetFrozen(true);
        SetCategory(ResourceStrings.ResourceString242());
    }

    public override string GetToolName() => ResourceStrings.ResourceString278();

    public override string GetToolDescription() => ResourceStrings.ResourceString279();

    /// <summary>
    /// Runs the export after the base handling. The image is rendered before the dialog opens, so a
    /// cancelled dialog still costs one full render.
    /// </summary>
    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);

        var b2d = RenderTopViewImage();
        // A null bitmap means there is nothing to save, so no dialog is shown.
        if (b2d == null) return;

        // The dialog object comes from the resource provider and is disposed by the using block,
        // even if writing the file throws.
        using (DialogBase dialog = AppBootstrap.ResourceProvider.GetLogger())
        {
            dialog.SetFilter(StringPool.GetString(313754229), StringPool.GetString(313600509));
            dialog.SetTitle(StringPool.GetString(313641496));
            if (dialog.ShowDialog())
            {
                // FileMode.Create replaces any existing file of that name. The success message is
                // shown only after the encoded PNG has been written to the stream.
                using (var stream = new FileStream(dialog.GetFileName(), FileMode.Create))
                {
                    b2d.Encode(SKEncodedImageFormat.Png, 100)
                        .SaveTo(stream);
                    AppBootstrap.GetLogger().ShowMessage(ResourceStrings.ResourceString313701222() + StringPool.GetString(313760777) + dialog.GetFileName());
                }
            }
        }
    }

    /// <summary>
    /// Renders what the main viewport currently shows, at the viewport's pixel size, using the
    /// session's own camera settings rather than a fitted camera.
    /// </summary>
    public SKBitmap RenderFullPage()
    {
        int width = AppBootstrap.GetMainForm().Viewport.GetWidth();
        int height = AppBootstrap.GetMainForm().Viewport.GetHeight();

        SKBitmap bitmap = null;
        var skia = new SoftwareRenderer(width, height, true);
        try
        {
            // The camera distance is scaled by ScaleX by default and by ScaleY in isometric mode.
            // For example, a CameraDistance of 500 with a ScaleY of 2 gives 1000 in isometric
            // mode.
            float distance = PrintSession.CameraDistance * PrintSession.ScaleX;
            if (PrintSession.SupportMode == ViewMode2.Isometric)
            {
                distance = PrintSession.CameraDistance * PrintSession.ScaleY;
            }

            skia.SetCamera(PrintSession.SliceTop, PrintSession.MinPoint, PrintSession.SupportMode, distance);
            skia.FillColor(SKColors.White, true, null);
            foreach (StlModel f in PrintSession.GetSliceableModels(true))
            {
                skia.DrawStl(f, true, true);
            }

            foreach (FLinkedCopy fa in PrintSession.GetSliceableLinkedCopies())
            {
                skia.DrawLinkedCopy(fa);
            }

            // The bitmap is copied out before the finally block disposes the renderer. If drawing
            // throws, the exception propagates and nothing is returned.
            bitmap = skia.ToBitmap();
        }
        finally
        {
            skia.Dispose();
        }

        return bitmap;
    }

    /// <summary>
    /// Renders the whole machine from directly above, labelling each model and linked copy with a
    /// running number and its name. The longer side of the image is 1920 pixels.
    /// </summary>
    public SKBitmap RenderTopViewImage()
    {
        SoftwareRenderer skia = null;

        int textureSize = 1920;

        // The image keeps the machine's aspect ratio. For a 200 by 100 machine, textureSizeY =
        // 1920 * 100 / 200 = 960. For a 100 by 200 machine the first result is 3840, so Y is
        // capped at 1920 and X becomes 1920 * 100 / 200 = 960.
        int textureSizeY = (int)(1920f * PrintSession.GetCurrentMachine().SizeY /
                                 PrintSession.GetCurrentMachine().SizeX);
        if (textureSizeY > textureSize)
        {
            textureSizeY = 1920;
            textureSize = (int)(1920f * PrintSession.GetCurrentMachine().SizeX / PrintSession.GetCurrentMachine().SizeY);
        }

        int textFontSize = 36;

        SKBitmap bitmap = null;
        skia = new SoftwareRenderer(textureSize, textureSizeY, true);

        try
        {
            // The camera looks down on the origin from a height of 10000 with the top view mode,
            // and the machine's X size is passed as the last argument, so the framing depends on
            // the machine rather than on the parts.
            skia.SetCamera(new Vector32(0f, 0f, 10000f), Vector32.Zero, ViewMode2.Top,
                PrintSession.GetCurrentMachine().SizeX);
            skia.FillColor(SKColors.White, false, null);
            // The counter is not reset between the two loops, so the numbering is continuous. With
            // three models and two copies, the models get 0 to 2 and the copies get 3 and 4.
            int i = 0;
            foreach (StlModel item in PrintSession.GetSliceableModels(true))
            {
                skia.DrawStl(item, true, true);
                // Each label bitmap is disposed right after it is drawn, so only one label is held
                // at a time.
                using (var topImage = SkiaHelpers.CreateLabelBitmap(textFontSize, i.ToString() + StringPool.GetString(313600494) + item.Name))
                {
                    skia.DrawSprite(item.GetBoundingBox().Center(), topImage, true);
                }

                i++;
            }

            foreach (FLinkedCopy item in PrintSession.GetSliceableLinkedCopies())
            {
                skia.DrawLinkedCopy(item);
                using (var topImage = SkiaHelpers.CreateLabelBitmap(textFontSize, i.ToString() + StringPool.GetString(313600494) + item.Name))
                {
                    // Linked copies are labelled at the centre of their outline, while models use
                    // the centre of their bounding box.
                    skia.DrawSprite(item.CreateOutline(false).Center(), topImage, true);
                }

                i++;
            }

            bitmap = skia.ToBitmap();
        }
        finally { skia.Dispose(); }

        return bitmap;
    }

    /// <summary>
    /// Renders the parts from one of six axis views, framed so that the combined bounds fit inside
    /// the image with a 5 percent margin. It can optionally mark the thumbnail corner afterwards.
    /// </summary>
    public SKBitmap RenderView(int textureSize, int textureSizeY, ViewMode2 view, bool clearBackground,
        SKColor backColor, bool drawCorner, bool useMachineBounds)
    {
        SKBitmap bitmap = null;
        // The bounds cover all models and linked copies, unless useMachineBounds replaces them
        // with the machine's bounds below.
        var bounds = new BoundingBox3(PrintSession.Models, true);
        var linkedBounds = new BoundingBox3(PrintSession.LinkedCopies, true);
        bounds.Union(linkedBounds);
        // The eye is placed this far from the centre along the view axis, so the view is close to
        // parallel.
        float distance = 1e+07f;
        if (useMachineBounds)
        {
            bounds = BuildPlatformTools.GetMachineBounds();
        }

        var skia = new SoftwareRenderer(textureSize, textureSizeY, true);
        try
        {
            // These defaults, the X by Z size with the eye at height 10000 above the origin, apply
            // to any view mode that none of the branches below matches.
            float viewWidth = bounds.Size().VectorX;
            float viewHeight = bounds.Size().Z;
            var eye = new Vector32(0f, 0f, 10000f);
            Vector32 target = Vector32.Zero;

            if (view == ViewMode2.Top || view == ViewMode2.Bottom)
            {
                viewWidth = bounds.Size().VectorX;
                viewHeight = bounds.Size().VectorY;
                if (view == ViewMode2.Top)
                {
                    eye = new Vector32(bounds.Center().Xy(), distance);
                    target = new Vector32(bounds.Center().Xy(), 0f);
                }
                else
                {
                    eye = new Vector32(bounds.Center().Xy(), -distance);
                    target = new Vector32(bounds.Center().Xy(), 0f);
                }
            }
            else if (view == ViewMode2.Left || view == ViewMode2.Right)
            {
                viewWidth = bounds.Size().VectorY;
                viewHeight = bounds.Size().Z;
                if (view == ViewMode2.Left)
                {
                    eye = new Vector32(-distance, bounds.Center().VectorY, bounds.Center().Z);
                    target = new Vector32(0f, bounds.Center().VectorY, bounds.Center().Z);
                }
                else
                {
                    eye = new Vector32(distance, bounds.Center().VectorY, bounds.Center().Z);
                    target = new Vector32(0f, bounds.Center().VectorY, bounds.Center().Z);
                }
            }
            else if (view == ViewMode2.Front || view == ViewMode2.Back)
            {
                viewWidth = bounds.Size().VectorX;
                viewHeight = bounds.Size().Z;
                if (view == ViewMode2.Front)
                {
                    eye = new Vector32(bounds.Center().VectorX, -distance, bounds.Center().Z);
                    target = new Vector32(bounds.Center().VectorX, 0f, bounds.Center().Z);
                }
                else
                {
                    eye = new Vector32(bounds.Center().VectorX, distance, bounds.Center().Z);
                    target = new Vector32(bounds.Center().VectorX, 0f, bounds.Center().Z);
                }
            }

            // The view width is widened until the bounds' height also fits the image. For example,
            // a 400 by 200 image with bounds 100 wide and 80 high shows only 100 * 200 / 400 = 50
            // units of height. 50 is less than 80, so the width becomes 80 / 50 * 100 = 160, which
            // shows exactly 80 units of height.
            float visibleHeight = viewWidth * textureSizeY / textureSize;
            if (visibleHeight < viewHeight)
            {
                viewWidth = viewHeight / visibleHeight * viewWidth;
            }

            // The factor of 1.05 leaves a small border around the parts.
            skia.SetCamera(eye, target, view, viewWidth * 1.05f);
            skia.FillColor(backColor, clearBackground, null);
            foreach (StlModel f in PrintSession.GetSliceableModels(true))
            {
                skia.DrawStl(f, true, true);
            }

            foreach (FLinkedCopy fv in PrintSession.GetSliceableLinkedCopies())
            {
                skia.DrawLinkedCopy(fv);
            }

            bitmap = skia.ToBitmap();
        }
        finally { skia.Dispose(); }

        // The corner is drawn on the copied bitmap after the renderer has been disposed.
        if (drawCorner)
        {
            SkiaHelpers.DrawThumbnailCorner(bitmap);
        }

        return bitmap;
    }

    /// <summary>
    /// Renders either every part or only the given model, fitting the view to that part's clip box
    /// and then centring the drawn content.
    /// </summary>
    public SKBitmap RenderSelection(int textureSize, int textureSizeY, bool clearBackground, SKColor backColor,
        bool drawCorner, StlModel selected)
    {
        // These bounds come from PrintSession.Models and LinkedCopies directly, not from the
        // sliceable lists that the other render methods use.
        var bounds = new BoundingBox3(PrintSession.Models, true);
        var linkedBounds = new BoundingBox3(PrintSession.LinkedCopies, true);
        bounds.Union(linkedBounds);
        if (selected != null)
        {
            // A selected model replaces the bounds with its own clip box, so the view fits that
            // one part.
            bounds = new BoundingBox3(selected.GetClipBox().GetMin(), selected.GetClipBox().GetMax());
        }

        SKBitmap bitmap = null;
        var skia = new SoftwareRenderer(textureSize, textureSizeY, true);
        try
        {
            skia.FitViewToBounds(bounds);
            skia.FillColor(backColor, clearBackground, null);
            // The model list is copied with ToList and then swapped for a one-item list when a
            // model is selected.
            List<StlModel> models = PrintSession.Models.ToList();
            if (selected != null)
            {
                models = new List<StlModel> { selected };
            }

            foreach (StlModel f in models)
            {
                skia.DrawStl(f, true, true);
            }

            // Linked copies are drawn only when nothing is selected.
            if (selected == null)
            {
                foreach (FLinkedCopy fv in PrintSession.LinkedCopies)
                {
                    skia.DrawLinkedCopy(fv);
                }
            }

            // Centring runs after all drawing, so it works on the finished pixels, using the same
            // background colour and clear flag that the fill used.
            skia.CenterContent(backColor, clearBackground);
            bitmap = skia.ToBitmap();
        }
        finally { skia.Dispose(); }

        if (drawCorner)
        {
            SkiaHelpers.DrawThumbnailCorner(bitmap);
        }

        return bitmap;
    }
}

/// <summary>
/// Paints a cross from (0.15, 0.15) to (0.85, 0.85) in relative glyph coordinates. Each diagonal is
/// drawn twice: first 5 wide in the foreground colour, then 3 wide in red on top. The result is a
/// red cross with a foreground-coloured edge, so the wide lines must be drawn first.
/// </summary>
internal sealed class CrossMarkDrawer : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawLine(0.15f, 0.15f, 0.85f, 0.85f, ForegroundColor(), 5f);
        DrawLine(0.85f, 0.15f, 0.15f, 0.85f, ForegroundColor(), 5f);
        DrawLine(0.15f, 0.15f, 0.85f, 0.85f, SKColors.Red, 3f);
        DrawLine(0.85f, 0.15f, 0.15f, 0.85f, SKColors.Red, 3f);
    }
}
