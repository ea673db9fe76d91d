/*
 * Shows a text label and a progress bar as one overlay. It is drawn with SkiaSharp into a bitmap
 * that becomes a texture and is drawn as a frame. SetProgress stores new values and invalidates
 * the badge. Refresh rebuilds the texture through ResetState when NeedsRefresh is set, then
 * arranges and draws it. Size follows the container width and UI scale. Hovering shifts the
 * background shade, and the badge refuses resizing, keys and intersection.
 */
using System;
using MiteZa.fservices;
using SkiaSharp;

sealed class ProgressBadge : LayoutElement
{
    private BaseGlTexture _texture;
    private EventHandler terminateEvent;
    public string Text;
    public int Value;
    /// <summary>
    /// Denominator of the bar fraction; Value is the numerator.
    /// </summary>
    private int max;

    #region Constructors
    public ProgressBadge(EventHandler terminateEvent,
        SceneView view, SKColor back, SKColor fore,
        Anchor anchor
        ) : base(view)
    {
        SetAnchor(anchor);
        Background = back;
        Foreground = fore;
        this.terminateEvent = terminateEvent;

        // While Joinable is false, Refresh and IsInside return immediately.
        Joinable = false;

        UpdateLayout();
        Invalidate();
    }
    #endregion

    public void UpdateLayout()
    {
        // With no container yet, layout waits until OnAttached calls this again.
        if (Container == null) return;

        // One third of the container width, but at least 400 scaled units. A 900-wide container at
        // scale 1 gives 400.
        this.Width = Math.Max(Container.GetWidth() / 3, 400 * GetScale());
        this.Height = 40 * GetScale();
        Arrange();
    }

    #region Необходимо 

    /// <summary>
    /// Renders a fresh bitmap, replaces the texture, and clears NeedsRefresh so that Refresh skips
    /// this until the next invalidation.
    /// </summary>
    public override void ResetState()
    {
        var bitmap = RenderBitmap();

        if (_texture != null) _texture.Apply();
        _texture = new BaseGlTexture(bitmap, StringPool.GetString(313577244));

        NeedsRefresh = false;
    }

    public void SetProgress(string obj, int a, int b)
    {
        Text = obj;
        Value = a;
        max = b;

        Invalidate();
    }

    public override void Refresh()
    {
        if (Joinable == false) return;

        if (NeedsRefresh)
            ResetState();

        Arrange();
        DrawFrame(X, Y, Width, Height, Depth + 0.9f, Foreground, _texture, true);
    }

    public SKBitmap RenderBitmap()
    {
        float cop;
        SKColor fore = Foreground;
        var font = UiTheme.GetFont(Text);
        var md = GetScale();

        // The font size is multiplied by the scale for drawing and divided back before returning.
        font.Size *= md;

        var bitmap = SkiaHelpers.CreateBlankBitmap(Width, Height);
        using (var surface = new SKCanvas(bitmap))
        {
            cop = ScaledSpacing();

            // Fill background
            using (var paint = new SKPaint())
            {
                paint.Color = Background;
                paint.Style = SKPaintStyle.Fill;
                paint.IsAntialias = true;

                surface.DrawRoundRect(0, 0, bitmap.Width, bitmap.Height, cop, cop, paint);
            }
            // Draw text
            if (Text != null)
            {
                using (var fore_paint = new SKPaint(font))
                {
                    fore_paint.Color = fore;
                    fore_paint.TextAlign = SKTextAlign.Left;

                    var tb = default(SKRect);
                    fore_paint.MeasureText(Text, ref tb);
                    // Shifts the baseline by the measured text's vertical midpoint so the text
                    // sits near the top band, inset by the corner radius.
                    surface.DrawText(Text, cop, cop + font.Size / 2 - tb.MidY + 3, fore_paint);
                }
            }

            var w = 6 * md;
            var h = 2 * md;
            // Track width leaves a 6-unit scaled margin on each side.
            var hit = bitmap.Width - 2 * w;

            var hip = 4 * md;
            // Centers a track 4 scaled units tall at three quarters of the height.
            var yof = 0.75f * Height - hip / 2;

            var xopd = w;

            using (var paint = new SKPaint())
            {
                paint.Color = SkiaHelpers.OffsetChannels(Background, 40);
                paint.Style = SKPaintStyle.Fill;
                paint.IsAntialias = true;

                surface.DrawRoundRect(xopd, yof, hit, hip, h, h, paint);
            }
            // Progress indicator
            var progress = MathUtil.Clamp(hit * Value / max, 1, hit);

            using (var paint = new SKPaint())
            {
                paint.Color = SKColors.White;
                paint.Style = SKPaintStyle.Fill;
                paint.IsAntialias = true;
                surface.DrawRoundRect(xopd, yof, progress, hip, h, h, paint);
            }
        }

        font.Size /= md;
        return bitmap;
    }
    #endregion

    public override void Apply()
    {
        if (_texture != null)
            _texture.Apply();
    }

    public override bool HitTest(int a, int c)
    {
        // Bounds are inclusive on all four edges.
        if (a < X || a > X + Width) return false;
        return c <= Y + Height && c >= Y;
    }

    /// <summary>
    /// Returns true only when the hover state changes. Entering shifts the background by +15 and
    /// leaving by -15, then the badge re-renders and the container's hover state is updated.
    /// </summary>
    public override bool IsInside(int a, int c)
    {
        if (!Joinable) return false;

        bool num = false;

        bool num2 = HitTest(a, c);
        if (num2 != IsLocked)
        {
            IsLocked = num2;
            num = true;

            Background = SkiaHelpers.OffsetChannels(Background, IsLocked ? 15 : -15);
            Invalidate();
            Container.SetHoverState(IsLocked ? HoverState.Hover : HoverState.Normal);
        }

        return num;
    }

    #region styles
    /// <summary>
    /// Always reports no intersection, whatever the arguments.
    /// </summary>
    public override bool Intersects(int a, int b, int c, bool ee = true)
    {
        return false;
    }

    public override void MoveBy(int a, int b)
    {
        Level = a;
        Slot = b;
    }
    #endregion

    #region Events

    public override bool TryResize(int a, int b) { return false; }

    public override bool HandleKey(KeyService.FKey a)
    {
        return false;
    }

    public override void OnAttached()
    {
        UpdateLayout();
        Invalidate();
    }
    #endregion
}
