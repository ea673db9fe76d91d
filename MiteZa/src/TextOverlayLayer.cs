/*
 * Draws a non-interactive text label over a scene view by rendering the text to a bitmap and then
 * to a texture. The text comes from a template filled with the current print profile and geometry.
 * It is redone on display-flag and overlay-state messages, and each update calls MarkDirty.
 * Refresh rebuilds the texture through ResetState and RenderOverlayBitmap whenever NeedsRefresh is
 * set. The size follows the view scale at 300 by 100 units, and every hit, move, resize and key
 * handler declines input.
 */
using SkiaSharp;

internal sealed class TextOverlayLayer : LayoutElement
{
    private BaseGlTexture texture;
    private string text;

    private TemplateRenderer templateRenderer = new TemplateRenderer(typeof(MiteZa.fsettings.PrintProfile),
                                 typeof(PartGeometry));

    public TextOverlayLayer(string text, SceneView view, SKColor background, SKColor foreground, Anchor anchor) : base(view)
    {
        SetAnchor(anchor);
        this.text = text;
        img = background;
        Foreground = foreground;
        // UpdateText returns early while Joinable is false, so the text passed in is kept as long
        // as it stays false.
        Joinable = false;
        UpdateScale();
        MarkDirty();
        MessageBus.GetInstance().Subscribe<DisplayFlagState>(OnDisplayFlagChanged);
        MessageBus.GetInstance().Subscribe<OverlayStateChangedMessage>(OnStateChanged);
        // The RefreshEvent and AreasChangedArgs handlers do nothing.
        MessageBus.GetInstance().Subscribe<RefreshEvent>(e =>
        {
        });
        MessageBus.GetInstance().Subscribe<AreasChangedArgs>(OnAreasChanged);
    }

    private void OnDisplayFlagChanged(DisplayFlagState state)
    {
        // Only a cleared flag triggers a text update.
        if (state.Flag)
        {
            return;
        }

        UpdateText();
    }

    private void OnStateChanged(OverlayStateChangedMessage e)
    {
        UpdateText();
    }

    private void UpdateText()
    {
        if (!Joinable)
        {
            return;
        }

        string template = PrintSession.GetCurrentMachine().Display3DOverlayText;

        // A blank or whitespace-only machine template falls back to the built-in default.
        if (string.IsNullOrWhiteSpace(template))
        {
            template = GetDefaultTemplate();
        }

        // The renderer is reused, so its previous output is cleared and both data sources are
        // added again each time.
        templateRenderer.ClearOutput();
        templateRenderer.AddSource(PrintSession.GetCurrentPrintProfile());
        templateRenderer.AddSource(PrintSession.Geometry);
        templateRenderer.RenderTemplate(template);
        text = templateRenderer.GetOutput();
        MarkDirty();
    }

    private string GetDefaultTemplate()
    {
        return StringPool.GetString(313577463) + ResourceStrings.ResourceText006() + System.Environment.NewLine +
                ResourceStrings.GetString162() + StringPool.GetString(313577439) + System.Environment.NewLine +
                ResourceStrings.ResourceString313698211() + StringPool.GetString(313577411) + System.Environment.NewLine +
                ResourceStrings.LocalizedString2862() + StringPool.GetString(313577376) + System.Environment.NewLine +
                ResourceStrings.ResourceString313702916() + StringPool.GetString(313575551);
    }

    private void OnAreasChanged(AreasChangedArgs e)
    {
    }

    public void UpdateScale()
    {
        // Skipped until the layer has a container; OnAttached calls this again.
        if (Container == null)
        {
            return;
        }

        // A scale of 1.5 gives 450 by 150.
        float scale = GetScale();
        Width = (300f * scale);
        Height = (100f * scale);
        Arrange(); // recalculate placement
    }

    public override void ResetState()
    {
        // The bitmap is rendered first. An existing texture has Apply called on it before the new
        // texture replaces it, and NeedsRefresh is then cleared.
        SKBitmap bmp = RenderOverlayBitmap();
        if (texture != null) texture.Apply();

        texture = new BaseGlTexture(bmp, StringPool.GetString(313575533));

        NeedsRefresh = false;
    }

    public override void Refresh()
    {
        if (NeedsRefresh)
        {
            ResetState();
        }

        // Drawn at Depth + 0.9 with the foreground colour and the cached texture.
        DrawFrame(X, Y, Width, Height, Depth + 0.9f, Foreground, texture, false);
    }

    public SKBitmap RenderOverlayBitmap()
    {
        const int padding = 4;

        SKBitmap bmp = SkiaHelpers.CreateBlankBitmap(Width, Height);
        float scale = GetScale();
        using SKCanvas textCanvas = new SKCanvas(bmp);

        SKColor color = Foreground;

        var fnt = UiTheme.GetFont(text);
        // The font size is multiplied by the scale for drawing and divided back at the end, so the
        // font object from GetFont is left at its earlier size.
        fnt.Size *= scale;

        using SKPaint textpaint = new SKPaint(fnt);

        textpaint.Color = color;
        textpaint.Style = SKPaintStyle.Fill;
        textpaint.SubpixelText = true;
        textpaint.IsAntialias = true;

        SKRect bounds = new SKRect();
        textpaint.MeasureText(text, ref bounds);
        SKSize size = SkiaHelpers.MeasureWrappedText(fnt, text, Width - (2 * padding));
        // Text sits at the bottom: with Height 100 and a wrapped height of 40, the block starts at
        // 100 - 4 - 40 = 56. It is right-aligned within the 4-unit padding.
        float tyOffset = Height - padding - size.Height;

        SkiaHelpers.DrawWrappedText(textCanvas, fnt, text, new SKRect(padding, tyOffset, Width - padding, Height - padding), Foreground, SKTextAlign.Right);

        fnt.Size /= scale;

        return bmp;
    }

    public override void Apply()
    {
        if (texture != null)
        {
            texture.Apply();
        }
    }

    public override void OnAttached()
    {
        UpdateScale();
        MarkDirty();
    }

    /// <summary>
    /// The overlay takes no pointer or key input and cannot be moved or resized.
    /// </summary>
    public override bool HitTest(int x, int y)
    {
        return false;
    }

    public override bool IsInside(int x, int y)
    {
        return false;
    }

    public override bool Intersects(int x, int y, int size, bool inclusive = true)
    {
        return false;
    }

    public override void MoveBy(int dx, int dy)
    {
    }

    public override bool TryResize(int width, int height)
    {
        return false;
    }

    public override bool HandleKey(MiteZa.fservices.KeyService.FKey key)
    {
        return false;
    }
}
