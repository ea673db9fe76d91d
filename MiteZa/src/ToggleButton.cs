using System;
using SkiaSharp;

/// <summary>
/// Captioned overlay button of fixed pixel size, used in radio groups (ItemGroupControl,
/// TileGridView): the group finds the button under the press and release and invokes Click; the
/// checked button is drawn in the header colour, the others in the border shade.
/// </summary>
internal sealed class ToggleButton : LayoutElement
{
    public EventHandler Click;
    public string Caption;
    public bool HasTopBorder;
    public bool HasBottomBorder;
    private bool isChecked;
    private BaseGlTexture texture;

    public ToggleButton(EventHandler click, SceneView parent, string caption, Anchor anchor, int width, int height) : base(parent)
    {
        Click = click;
        Caption = caption;
        SetKind(caption);
        SetAnchor(anchor);
        Width = width;
        Height = height;
        NeedsRefresh = true;
    }

    public bool IsChecked()
    {
        return isChecked;
    }

    public void SetChecked(bool value)
    {
        // Only a real change marks the button for re-rendering. Setting the same state again costs
        // nothing.
        if (value != isChecked)
        {
            isChecked = value;
            NeedsRefresh = true;
        }
    }

    public void SetPosition(float x, float y)
    {
        X = x;
        Y = y;
    }

    /// <summary>
    /// Renders the caption centred on a box of the button's size; top and bottom borders are
    /// one-pixel lines in the foreground colour.
    /// </summary>
    public override void ResetState()
    {
        // The previous texture gets Apply before it is replaced, as in Apply() below.
        texture?.Apply();
        // The bitmap is kept at least 1×1 even when the size or scale rounds to zero.
        int w = Math.Max(1, (int)(Width * GetScale()));
        int h = Math.Max(1, (int)(Height * GetScale()));
        SKColor fill = isChecked ? UiTheme.GetHeaderColor() : UiTheme.GetBorderShade();
        using (SKBitmap bitmap = SkiaHelpers.CreateBlankBitmap(w, h))
        {
            using (SKCanvas canvas = new SKCanvas(bitmap))
            {
                canvas.Clear(fill);
                using (SKPaint line = new SKPaint { Color = Foreground, StrokeWidth = 1f })
                {
                    if (HasTopBorder)
                    {
                        // The half-pixel offset centres the 1-px stroke on the edge row, so it
                        // fills exactly one row instead of blending over two.
                        canvas.DrawLine(0f, 0.5f, w, 0.5f, line);
                    }
                    if (HasBottomBorder)
                    {
                        canvas.DrawLine(0f, h - 0.5f, w, h - 0.5f, line);
                    }
                }
                if (!string.IsNullOrEmpty(Caption))
                {
                    SKFont font = UiTheme.GetFont(Caption);
                    float size = font.Size;
                    // The font from GetFont is scaled only for this draw and restored afterwards,
                    // so its stored size stays unscaled.
                    font.Size = size * GetScale();
                    SkiaHelpers.DrawLabelBoxCentered(canvas, Caption, w / 2f, h / 2f, ScaledSpacing(), font, UiTheme.PickContrastColor(0.3f), fill, 0f);
                    font.Size = size;
                }
            }
            texture = new BaseGlTexture(bitmap, Caption + GetKind());
        }
        NeedsRefresh = false;
    }

    public override void Refresh()
    {
        // The texture is rebuilt when it is flagged or was never built.
        if (NeedsRefresh || texture == null)
        {
            ResetState();
        }
        DrawFrame(X, Y, Width, Height, Depth, Autoflow ? SKColors.White : SKColors.Gray, texture, false);
    }

    public override bool HitTest(int x, int y)
    {
        // Bounds are inclusive. With X 10 and Width 40, x from 10 to 50 hits.
        return x >= X && x <= X + Width && y >= Y && y <= Y + Height;
    }

    public override bool IsInside(int x, int y)
    {
        // The button counts as inside only while Autoflow is set.
        return Autoflow && HitTest(x, y);
    }

    /// <summary>
    /// Presses are never handled here; the owning group routes clicks to Click.
    /// </summary>
    public override bool Intersects(int x, int y, int button, bool press = true)
    {
        return false;
    }

    public override void MoveBy(int x, int y)
    {
    }

    public override bool TryResize(int x, int y)
    {
        return false;
    }

    public override bool HandleKey(MiteZa.fservices.KeyService.FKey key)
    {
        return false;
    }

    public override void OnAttached()
    {
    }

    public override void Apply()
    {
        texture?.Apply();
        // Dropping the texture and flagging a refresh makes the next Refresh render it again.
        texture = null;
        NeedsRefresh = true;
    }
}
