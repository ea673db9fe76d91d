/*
 * Draws square icon bitmaps with SkiaSharp. The constructor allocates a size×size bitmap, clears
 * it to transparent and calls the virtual Initialize, where subclasses paint using the protected
 * helpers. Those helpers take positions as fractions of the side, which pixelSize turns into
 * pixels, and most take stroke widths in multiples of strokeUnit. Colours switch on UiTheme's
 * dark-theme flag, and the fill helpers shade through the shared diagonal gradient from
 * CreateGradient. SaveAsPng appends the finished bitmap, Base64-encoded, to a text file.
 */
using System;
using System.IO;
using SkiaSharp;

internal class GlyphRenderer
{
    /// <summary>
    /// Set from the constructor argument; the parameterless constructor passes null.
    /// </summary>
    public string Label;
    /// <summary>
    /// Side length in pixels. Helpers multiply fractional coordinates by it, so 0.5 on a 32-pixel
    /// glyph lands on pixel 16.
    /// </summary>
    private int pixelSize;
    /// <summary>
    /// Five percent of the side: 1.6 px at side 32, so a helper width of 2 strokes 3.2 px.
    /// DrawPolygon's outline, DrawDot's outline, DrawCrosshair and DrawArc's stroke mode use
    /// absolute pixel widths instead.
    /// </summary>
    private float strokeUnit;
    public SKBitmap Bitmap;
    /// <summary>
    /// Assigned inside the constructor's using block and disposed when that block ends, so it can
    /// only be drawn on during Initialize.
    /// </summary>
    protected SKCanvas Canvas;
    public bool IsHighlighted;

    protected string PrimaryKey = "FColor/SolidColor";
    protected string SecondaryKey = "FColor/BorderColor";
    /// <summary>
    /// Read by each helper that builds its own paint, except DrawImage, which turns antialiasing on
    /// unconditionally.
    /// </summary>
    protected bool AntiAlias = true;
    /// <summary>
    /// An absolute width of half a pixel, not scaled by strokeUnit. It is used by DrawDot's
    /// outline, DrawCrosshair and DrawPolygon's default outline.
    /// </summary>
    protected float OutlineWidth = 0.5f;

    /// <summary>
    /// Side length for glyphs that declare no (int size) constructor; IconCache sets it just before
    /// creating one.
    /// </summary>
    [ThreadStatic] internal static int NextSize;

    /// <summary>
    /// NextSize is per-thread and is not reset here, so it stays in force for later parameterless
    /// constructions on the same thread. A zero or negative value falls back to
    /// IconCache.GetIconSize().
    /// </summary>
    protected GlyphRenderer() : this(NextSize > 0 ? NextSize : IconCache.GetIconSize(), null)
    {
    }

    /// <summary>
    /// The fields are set before Initialize because every helper reads pixelSize, strokeUnit or
    /// Canvas. The false argument creates a non-opaque bitmap, so the transparent clear leaves a
    /// see-through background.
    /// </summary>
    public GlyphRenderer(int size, string label)
    {
        Label = label;
        pixelSize = size;
        strokeUnit = 0.05f * size;
        Bitmap = new SKBitmap(size, size, false);
        using (Canvas = new SKCanvas(Bitmap))
        {
            Canvas.Clear(SKColors.Transparent);
            // Initialize is a virtual call from the base constructor. Field initializers of a
            // derived class have already run, but the body of its constructor has not, so values
            // it assigns are not visible while drawing.
            Initialize();
        }
    }

    /// <summary>
    /// Used for DrawDot's outline, so outlines follow the theme's foreground colour.
    /// </summary>
    private SKColor StrokeColor()
    {
        return ForegroundColor();
    }

    private bool IsDarkTheme()
    {
        return UiTheme.darkTheme;
    }

    /// <summary>
    /// Gives white on the dark theme and black on the light one; BackgroundColor is the inverse,
    /// which DrawDotRing uses to punch its centre hole.
    /// </summary>
    protected SKColor ForegroundColor()
    {
        if (IsDarkTheme())
        {
            return SKColors.White;
        }

        return SKColors.Black;
    }

    protected SKColor BackgroundColor()
    {
        if (IsDarkTheme())
        {
            return SKColors.Black;
        }

        return SKColors.White;
    }

    /// <summary>
    /// The theme fill colour is converted in both themes, but on the dark theme that result is
    /// replaced with gray.
    /// </summary>
    protected SKColor BaseColor()
    {
        SKColor backgroundColor = SkiaHelpers.ToValueColor(UiTheme.GetFillColor());
        if (IsDarkTheme())
        {
            backgroundColor = SKColors.Gray;
        }

        return backgroundColor;
    }

    protected SKColor HighlightColor()
    {
        if (IsDarkTheme())
        {
            return UiTheme.GetFillColor();
        }

        return SKColors.Gold;
    }

    /// <summary>
    /// On the dark theme this shifts the fill colour's channels by −30, pairing with
    /// HighlightColor's plain fill colour. On the light theme it pairs Goldenrod with Gold.
    /// </summary>
    protected SKColor ShadowColor()
    {
        if (IsDarkTheme())
        {
            return SkiaHelpers.OffsetChannels(UiTheme.GetFillColor(), -30);
        }

        return SKColors.Goldenrod;
    }

    protected SKColor LinkColor()
    {
        if (IsDarkTheme())
        {
            return UiTheme.GetFillColor();
        }

        return SKColors.DarkBlue;
    }

    protected virtual void Initialize()
    {
    }

    /// <summary>
    /// Despite its name, this writes no image file. It appends three lines to FTree.txt in the
    /// application base directory: a blank line, the runtime type name, and a line of C# source
    /// that rebuilds the image from an embedded Base64 PNG. FileMode.Append creates the file if it
    /// does not exist.
    /// </summary>
    public void SaveAsPng()
    {
        using (FileStream fileStream = new FileStream(AppDomain.CurrentDomain.BaseDirectory + "FTree.txt",
                   FileMode.Append))
        {
            string text;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                // The PNG is encoded completely into memory first, so the text line can be written
                // in one call.
                Bitmap.Encode(SKEncodedImageFormat.Png, 100).SaveTo(memoryStream);
                text = Convert.ToBase64String(memoryStream.ToArray());
            }

            using (StreamWriter streamWriter = new StreamWriter(fileStream))
            {
                streamWriter.WriteLine(string.Empty);
                streamWriter.WriteLine(GetType().Name);
                streamWriter.WriteLine("Image.FromStream(new MemoryStream( Convert.FromBase64String(\"" + text +
                                       "\")))");
            }
        }
    }

    /// <summary>
    /// The gradient runs along the diagonal from (−half, half) to (half, −half), anchored at the
    /// canvas origin. At side 32 a pixel's position along it is t = (x − y + 32) / 64. The
    /// bottom-left corner (0,32) gets t = 0, which is the given colour. The top-right corner (32,0)
    /// gets t = 1, which is OffsetColor(color, 50). The opposite diagonal sits at 0.5. Repeat mode
    /// starts the blend over outside that range.
    /// </summary>
    private SKShader CreateGradient(SKColor color)
    {
        // pixelSize / 2 is integer division, so a side of 33 gives ±16 and the gradient no longer
        // meets the corners exactly.
        float left = -pixelSize / 2;
        float top = pixelSize / 2;
        SKRect skRect = new SKRect(left, top, pixelSize / 2, -pixelSize / 2);
        SKShader result = SKShader.CreateLinearGradient(new SKPoint(skRect.Left, skRect.Top),
            new SKPoint(skRect.Right, skRect.Bottom), new[]
            {
                color,
                SkiaHelpers.OffsetColor(color, 50)
            }, new[]
            {
                0f,
                1f
            }, SKShaderTileMode.Repeat);
        return result;
    }

    /// <summary>
    /// Stretches the whole source image into the full glyph rectangle, whatever its own size.
    /// </summary>
    protected void DrawImage(SKBitmap image)
    {
        using (SKPaint skPaint = new SKPaint())
        {
            skPaint.IsAntialias = true;
            Canvas.DrawBitmap(image, new SKRect(0f, 0f, Bitmap.Width, Bitmap.Height), skPaint);
        }
    }

    /// <summary>
    /// The offsets shift the shape in fractions of the side. The black 3-unit stroke is drawn
    /// first, then the white triangle with its outline, then a shorter white 2-unit stroke. This
    /// leaves a black rim along the diagonal and a black tip between 0.95 and 1.
    /// </summary>
    protected void DrawCheckmark(float offsetX, float offsetY)
    {
        SKPoint[] array = new[]
        {
            new SKPoint(0.4f + offsetX, 0.4f + offsetY),
            new SKPoint(0.9f + offsetX, 0.6f + offsetY),
            new SKPoint(0.6f + offsetX, 0.9f + offsetY)
        };
        DrawLine(0.7f + offsetX, 0.7f + offsetY, 1f + offsetX, 1f + offsetY, SKColors.Black, 3f);
        // Each call builds a fresh array, so DrawPolygon's in-place scaling of the points cannot
        // compound.
        DrawPolygon(array, SKColors.White, true, "FColor/BorderColor");
        DrawLine(0.7f + offsetX, 0.7f + offsetY, 0.95f + offsetX, 0.95f + offsetY, SKColors.White, 2f);
    }

    /// <summary>
    /// Draws a single point at the scaled position with no paint settings, so AntiAlias has no
    /// effect here.
    /// </summary>
    protected void DrawPixel(float x, float y, SKColor color)
    {
        Canvas.DrawPoint(x * pixelSize, y * pixelSize, color);
    }

    protected void DrawCross(float x, float y, SKColor color, float width)
    {
        // Gives each arm a total length of 0.5 of the side, centred on (x, y); width is in
        // strokeUnit multiples.
        float halfLength = 0.5f / 2f;
        DrawLine(x, y - halfLength, x, y + halfLength, color, width);
        DrawLine(x - halfLength, y, x + halfLength, y, color, width);
    }

    /// <summary>
    /// Draws two filled foreground shapes without outline: a small triangle in the bottom-left
    /// corner and a four-sided band rising toward the top-right. The key argument is unused because
    /// outline is false.
    /// </summary>
    protected void DrawSlashes()
    {
        SKPoint[] array = new SKPoint[]
        {
            new SKPoint(0f, 1f),
            new SKPoint(0.05f, 0.75f),
            new SKPoint(0.25f, 0.95f)
        };
        DrawPolygon(array, ForegroundColor(), false, "FColor/BorderColor");

        SKPoint[] array2 = new SKPoint[]
        {
            new SKPoint(0.15f, 0.65f),
            new SKPoint(0.35f, 0.85f),
            new SKPoint(0.95f, 0.25f),
            new SKPoint(0.75f, 0.05f)
        };
        DrawPolygon(array2, ForegroundColor(), false, "FColor/BorderColor");
    }

    /// <summary>
    /// The center and diameter parameters are value copies, so scaling them to pixels leaves the
    /// caller's values fractional.
    /// </summary>
    protected void DrawDot(SKPoint center, float diameter, SKColor color, bool outline)
    {
        diameter *= pixelSize;
        center.X *= pixelSize;
        center.Y *= pixelSize;
        using (SKPaint skPaint = new SKPaint())
        {
            skPaint.Style = SKPaintStyle.Fill;
            skPaint.Color = color;
            skPaint.IsAntialias = AntiAlias;
            // Painting a transparent dot uses the Clear blend mode, which erases a disc back to
            // transparency instead of drawing nothing.
            if (color == SKColors.Transparent)
            {
                skPaint.BlendMode = SKBlendMode.Clear;
            }
            else
            {
                skPaint.Shader = CreateGradient(color);
            }

            Canvas.DrawCircle(center, diameter / 2f, skPaint);
        }

        if (!outline)
        {
            return;
        }

        // The optional outline reuses the already-scaled center and diameter and strokes
        // OutlineWidth pixels in the foreground colour.
        SKPaint skPaint2 = new SKPaint();
        try
        {
            skPaint2.Style = SKPaintStyle.Stroke;
            skPaint2.Color = StrokeColor();
            skPaint2.StrokeWidth = OutlineWidth;
            skPaint2.IsAntialias = AntiAlias;
            Canvas.DrawCircle(center, diameter / 2f, skPaint2);
        }
        finally
        {
            if (skPaint2 != null)
            {
                skPaint2.Dispose();
            }
        }
    }

    protected void DrawSpokes(SKPoint center, float length, int count, SKColor color, float width)
    {
        SKPaint skPaint;
        int i;
        // length acts as a diameter: 0.5 at side 32 gives spokes of 8 px.
        float radius = pixelSize * length / 2f;
        // The spokes are evenly spaced around a full turn. With count 4 they point at 0, π/2, π
        // and 3π/2, which on the y-down canvas is right, down, left and up. A count of 0 or less
        // draws none.
        double step = 6.2831853071795862 / count;
        double startAngle = 0.0;
        center.X *= pixelSize;
        center.Y *= pixelSize;
        using (skPaint = new SKPaint())
        {
            skPaint.Style = SKPaintStyle.Fill;
            skPaint.Color = color;
            skPaint.StrokeWidth = strokeUnit * width;
            skPaint.IsAntialias = AntiAlias;
            for (i = 0; i < count; i++)
            {
                float dx = radius * (float)Math.Cos(startAngle + i * step);
                float dy = radius * (float)Math.Sin(startAngle + i * step);
                Canvas.DrawLine(center.X, center.Y, center.X + dx, center.Y + dy, skPaint);
            }
        }
    }

    /// <summary>
    /// Strokes a circle outline whose diameter is a fraction of the side, with the ring thickness
    /// in strokeUnit multiples.
    /// </summary>
    protected void DrawRing(SKPoint center, float diameter, SKColor color, float width)
    {
        diameter *= pixelSize;
        center.X *= pixelSize;
        center.Y *= pixelSize;
        SKPaint skPaint = new SKPaint();
        try
        {
            skPaint.Style = SKPaintStyle.Stroke;
            skPaint.Color = color;
            skPaint.StrokeWidth = strokeUnit * width;
            skPaint.IsAntialias = AntiAlias;
            Canvas.DrawCircle(center, diameter / 2f, skPaint);
        }
        finally
        {
            if (skPaint != null)
            {
                skPaint.Dispose();
            }
        }
    }

    /// <summary>
    /// Builds a closed four-sided shape that is fromWidth wide at from and toWidth wide at to, so a
    /// line can taper. Widths are fractions of the side, so 0.2 at side 32 is 6.4 px.
    /// </summary>
    protected void DrawThickLine(SKColor fillColor, SKColor capColor, SKPoint from, SKPoint to, float fromWidth, float toWidth)
    {
        SKPath skPath = new SKPath();
        try
        {
            SKPoint start = new SKPoint(from.X * pixelSize, from.Y * pixelSize);
            SKPoint end = new SKPoint(to.X * pixelSize, to.Y * pixelSize);
            fromWidth *= pixelSize;
            toWidth *= pixelSize;
            // The angle comes from the line direction. The half-width offsets are rotated by it so
            // the shape's ends lie across the line.
            float angle = -(float)Math.Atan2(end.X - start.X, end.Y - start.Y);
            Quaternion2 rotation = Quaternion2.FromAxisAngle(Vector32.Up, angle);
            Vector2 startLeft = Vector2
                .Transform(new Vector2(-fromWidth / 2f, 0f), rotation);
            Vector2 startRight = Vector2
                .Transform(new Vector2(fromWidth / 2f, 0f), rotation);
            Vector2 endRight = Vector2
                .Transform(new Vector2(toWidth / 2f, 0f), rotation);
            Vector2 endLeft = Vector2
                .Transform(new Vector2(-toWidth / 2f, 0f), rotation);
            SKPoint corner1 = new SKPoint(start.X + startLeft.X, start.Y + startLeft.Y);
            SKPoint corner2 = new SKPoint(start.X + startRight.X, start.Y + startRight.Y);
            SKPoint corner3 = new SKPoint(end.X + endRight.X, end.Y + endRight.Y);
            SKPoint corner4 = new SKPoint(end.X + endLeft.X, end.Y + endLeft.Y);
            SKPoint[] points = new[]
            {
                corner1,
                corner2,
                corner3,
                corner4
            };
            float capOffset = 0.03f;
            // The round caps sit 0.03 of the side up and left of each endpoint. Their diameters
            // are the end widths turned back into fractions, because DrawDot rescales them.
            SKPoint startCap = new SKPoint(from.X - capOffset, from.Y - capOffset);
            SKPoint endCap = new SKPoint(to.X - capOffset, to.Y - capOffset);
            // The caps are drawn before the body, so the flat-filled body covers their inner
            // halves. Only the caps get DrawDot's gradient.
            DrawDot(startCap, fromWidth / pixelSize, capColor, false);
            DrawDot(endCap, toWidth / pixelSize, capColor, false);
            using (SKPaint skPaint = new SKPaint())
            {
                skPaint.Style = SKPaintStyle.Fill;
                skPaint.Color = fillColor;
                skPaint.IsAntialias = AntiAlias;
                skPath.AddPoly(points, true);
                Canvas.DrawPath(skPath, skPaint);
            }
        }
        finally
        {
            if (skPath != null)
            {
                skPath.Dispose();
            }
        }
    }

    /// <summary>
    /// Draws a circle with a # pattern inside: two vertical and two horizontal lines at ±0.33 of
    /// the radius from the centre.
    /// </summary>
    protected void DrawCrosshair(SKPoint center, float diameter, SKColor color)
    {
        diameter *= pixelSize;
        center.X *= pixelSize;
        center.Y *= pixelSize;
        SKPaint skPaint = new SKPaint();
        try
        {
            skPaint.Style = SKPaintStyle.Stroke;
            skPaint.Color = color;
            skPaint.StrokeWidth = OutlineWidth;
            skPaint.IsAntialias = AntiAlias;
            Canvas.DrawCircle(center, diameter / 2f, skPaint);
            float inner = 0.33f * diameter / 2f;
            // The lines reach 0.89 of the radius. A chord at 0.33r is about 0.944r long on each
            // side, so the lines stop just short of the circle. For a diameter of 0.5 at side 32,
            // inner is 2.64 px and outer is 7.12 px.
            float outer = 0.89f * diameter / 2f;
            Canvas.DrawLine(center.X + inner, center.Y - outer, center.X + inner, center.Y + outer, skPaint);
            Canvas.DrawLine(center.X - inner, center.Y - outer, center.X - inner, center.Y + outer, skPaint);
            Canvas.DrawLine(center.X + outer, center.Y + inner, center.X - outer, center.Y + inner, skPaint);
            Canvas.DrawLine(center.X + outer, center.Y - inner, center.X - outer, center.Y - inner, skPaint);
        }
        finally
        {
            if (skPaint != null)
            {
                skPaint.Dispose();
            }
        }
    }

    protected void DrawSquareGrid(SKColor color, float width)
    {
        using SKPaint skPaint = new SKPaint();
        skPaint.Style = SKPaintStyle.Stroke;
        skPaint.Color = color;
        skPaint.StrokeWidth = strokeUnit * width;
        skPaint.IsAntialias = AntiAlias;
        // The coordinates add up as floats: 0, 0.33, 0.66. The loops stop before 0.99, so this
        // draws a 3x3 grid of 0.27-wide squares.
        for (float x = 0f; x < 0.9f; x += 0.33f)
        {
            for (float y = 0f; y < 0.9f; y += 0.33f)
            {
                // This DrawRect overload takes width and height, not right and bottom edges, so
                // each square is 0.27 of the side wide from its corner.
                Canvas.DrawRect(x * pixelSize, y * pixelSize, 0.27f * pixelSize, 0.27f * pixelSize, skPaint);
            }
        }
    }

    /// <summary>
    /// The points array is scaled to pixels in place, so the caller's array is changed. Passing the
    /// same array twice scales it twice. outlineKey must not be null when outline is true, because
    /// Replace is called on it.
    /// </summary>
    protected void DrawPolygon(SKPoint[] points, SKColor color, bool outline = false, string outlineKey = null, float outlineWidth = 1f)
    {
        for (int i = 0; i < points.Length; i++)
        {
            points[i].X *= pixelSize;
            points[i].Y *= pixelSize;
        }

        using (SKPaint sKPaint = new SKPaint())
        {
            sKPaint.Style = SKPaintStyle.Fill;
            sKPaint.Color = color;
            // The fill colour is overridden by the diagonal gradient starting at that colour.
            sKPaint.Shader = CreateGradient(color);
            sKPaint.IsAntialias = AntiAlias;
            using SKPath sKPath = new SKPath();
            sKPath.AddPoly(points);
            Canvas.DrawPath(sKPath, sKPaint);
        }

        if (!outline)
        {
            return;
        }

        using SKPaint sKPaint2 = new SKPaint();
        sKPaint2.Style = SKPaintStyle.Stroke;
        // The outline colour comes from parsing outlineKey with the "FColor/" prefix removed. A key
        // that is no colour text (a theme key such as BorderColor, or a pooled string, which the
        // string stand-in leaves unreadable) draws in the theme's border colour.
        sKPaint2.Color = SKColor.TryParse(outlineKey.Replace("FColor/", string.Empty), out SKColor outlineColor) ? outlineColor : UiTheme.GetBorderColor();
        sKPaint2.IsAntialias = AntiAlias;
        sKPaint2.StrokeWidth = OutlineWidth;
        // The outline width is in absolute pixels. The default of 1 means OutlineWidth (0.5 px);
        // any other value, such as 2, strokes exactly 2 px.
        if (outlineWidth != 1f)
        {
            sKPaint2.StrokeWidth = outlineWidth;
        }

        using SKPath path = new SKPath();
        path.AddPoly(points);
        Canvas.DrawPath(path, sKPaint2);
    }

    /// <summary>
    /// Strokes a closed polygon without filling it. As in DrawPolygon, the caller's points are
    /// scaled in place, and the width is in strokeUnit multiples.
    /// </summary>
    protected void DrawOutlinePolygon(SKPoint[] points, SKColor color, float width)
    {
        for (int i = 0; i < points.Length; i++)
        {
            points[i].X *= pixelSize;
            points[i].Y *= pixelSize;
        }

        SKPaint sKPaint = new SKPaint();
        try
        {
            sKPaint.Style = SKPaintStyle.Stroke;
            sKPaint.Color = color;
            sKPaint.IsAntialias = AntiAlias;
            sKPaint.StrokeWidth = strokeUnit * width;
            SKPath sKPath = new SKPath();
            try
            {
                sKPath.AddPoly(points);
                Canvas.DrawPath(sKPath, sKPaint);
            }
            finally
            {
                if (sKPath != null)
                {
                    sKPath.Dispose();
                }
            }
        }
        finally
        {
            if (sKPaint != null)
            {
                sKPaint.Dispose();
            }
        }
    }

    /// <summary>
    /// Draws a solid dot of diameter 0.4 at (0.3, 0.3), then dots of diameter 0.25 a quarter-turn
    /// apart on a radius of 0.15 around it. A background-coloured dot of 0.2 in the middle then
    /// cuts out a hole. The result spans roughly 0.025 to 0.575 of the side.
    /// </summary>
    protected void DrawDotRing()
    {
        DrawDot(new SKPoint(0.3f, 0.3f), 0.4f, ForegroundColor(), false);
        for (double angle = 0.0; angle < 6.2831853071795862; angle += 0.78539816339744828)
        {
            double x = 0.15000000596046448 * Math.Cos(angle) + 0.30000001192092896;
            double y = 0.15000000596046448 * Math.Sin(angle) + 0.30000001192092896;
            DrawDot(new SKPoint((float)x, (float)y), 0.25f, ForegroundColor(), false);
        }

        DrawDot(new SKPoint(0.3f, 0.3f), 0.2f, BackgroundColor(), false);
    }

    /// <summary>
    /// In outline mode the stroke width is in strokeUnit multiples. In fill mode the rectangle is
    /// shaded with the gradient. x, y, width and height are all fractions of the side.
    /// </summary>
    protected void DrawRectangle(float x, float y, float width, float height, SKColor color, bool outline, float strokeWidth)
    {
        using SKPaint skPaint = new SKPaint();
        if (outline)
        {
            skPaint.Style = SKPaintStyle.Stroke;
            skPaint.Color = color;
            skPaint.StrokeWidth = strokeUnit * strokeWidth;
            skPaint.IsAntialias = AntiAlias;
        }
        else
        {
            skPaint.Style = SKPaintStyle.Fill;
            skPaint.Color = color;
            skPaint.Shader = CreateGradient(color);
            skPaint.IsAntialias = AntiAlias;
        }

        Canvas.DrawRect(x * pixelSize, y * pixelSize, width * pixelSize, height * pixelSize, skPaint);
    }

    protected void DrawRoundedRect(float x, float y, float width, float height, float radius, SKColor color)
    {
        SKPaint skPaint = new SKPaint();
        try
        {
            skPaint.Style = SKPaintStyle.Fill;
            skPaint.Color = color;
            skPaint.Shader = CreateGradient(color);
            skPaint.IsAntialias = AntiAlias;
            // The rectangle is built from its edges, x to x + width and y to y + height. The
            // corner radius is also a fraction of the side: 0.1 at side 32 rounds by 3.2 px.
            SKRoundRect roundedRect = new SKRoundRect(new SKRect(x * pixelSize, y * pixelSize, pixelSize * (x + width), pixelSize * (y + height)),
                pixelSize * radius);
            Canvas.DrawRoundRect(roundedRect, skPaint);
        }
        finally
        {
            if (skPaint != null)
            {
                skPaint.Dispose();
            }
        }
    }

    /// <summary>
    /// Paints three flat faces of an isometric cube filling the glyph: a top rhombus, then the
    /// right face, then the left. Later faces cover the earlier ones along shared edges.
    /// </summary>
    protected void DrawCubeFaces(SKColor top, SKColor left, SKColor right)
    {
        SKPoint[] array = new[]
        {
            new SKPoint(0.5f, 0f),
            new SKPoint(1f, 0.2f),
            new SKPoint(0.5f, 0.4f),
            new SKPoint(0f, 0.2f)
        };
        SKPoint[] array2 = new[]
        {
            new SKPoint(0.5f, 0.4f),
            new SKPoint(1f, 0.2f),
            new SKPoint(1f, 0.8f),
            new SKPoint(0.5f, 1f)
        };
        SKPoint[] array3 = new[]
        {
            new SKPoint(0.5f, 0.4f),
            new SKPoint(0f, 0.2f),
            new SKPoint(0f, 0.8f),
            new SKPoint(0.5f, 1f)
        };
        DrawPolygon(array, top, false, "FColor/BorderColor");
        DrawPolygon(array2, right, false, "FColor/BorderColor");
        DrawPolygon(array3, left, false, "FColor/BorderColor");
    }

    /// <summary>
    /// The front face is painted first and the top and side faces over it. The parameter names
    /// decide which colour goes to which face.
    /// </summary>
    protected void DrawPrismFaces(SKColor top, SKColor front, SKColor side)
    {
        SKPoint[] array = new[]
        {
            new SKPoint(0.05f, 0.4f),
            new SKPoint(0.6f, 0.4f),
            new SKPoint(0.6f, 0.95f),
            new SKPoint(0.05f, 0.95f)
        };
        SKPoint[] array2 = new[]
        {
            new SKPoint(0.05f, 0.4f),
            new SKPoint(0.6f, 0.4f),
            new SKPoint(0.95f, 0.05f),
            new SKPoint(0.6f, 0.05f)
        };
        SKPoint[] array3 = new[]
        {
            new SKPoint(0.6f, 0.4f),
            new SKPoint(0.6f, 0.95f),
            new SKPoint(0.95f, 0.4f),
            new SKPoint(0.95f, 0.05f)
        };
        DrawPolygon(array, front, false, "FColor/BorderColor");
        DrawPolygon(array2, top, false, "FColor/BorderColor");
        DrawPolygon(array3, side, false, "FColor/BorderColor");
    }

    protected void DrawBlockCube(SKColor color, float width)
    {
        // The cube spans 0.1 to 0.9 on both axes. For example, top is (0.5, 0.1), middle is (0.5,
        // 0.42), leftTop is (0.1, 0.26) and rightBottom is (0.9, 0.74).
        float scale = 0.8f;
        float centerX = 0.5f;
        float centerY = 0.5f;
        SKPoint middle = new SKPoint(centerX, centerY - 0.1f * scale);
        SKPoint top = new SKPoint(centerX, centerY - 0.5f * scale);
        SKPoint bottom = new SKPoint(centerX, centerY + 0.5f * scale);
        SKPoint leftTop = new SKPoint(centerX - 0.5f * scale, centerY - 0.3f * scale);
        SKPoint leftBottom = new SKPoint(centerX - 0.5f * scale, centerY + 0.3f * scale);
        SKPoint rightTop = new SKPoint(centerX + 0.5f * scale, centerY - 0.3f * scale);
        SKPoint rightBottom = new SKPoint(centerX + 0.5f * scale, centerY + 0.3f * scale);
        // Each new array copies the SKPoint values, so vertices shared between faces are scaled
        // once per array and never compound.
        DrawOutlinePolygon(new[]
        {
            top,
            leftTop,
            middle,
            rightTop
        }, color, width);
        DrawOutlinePolygon(new[]
        {
            leftTop,
            leftBottom,
            bottom,
            middle
        }, color, width);
        DrawOutlinePolygon(new[]
        {
            rightTop,
            middle,
            bottom,
            rightBottom
        }, color, width);
    }

    /// <summary>
    /// Mirrors DrawCubeFaces vertically, with each y replaced by 1 − y, so the rhombus sits at the
    /// bottom and the side faces reach up to the top.
    /// </summary>
    protected void DrawDiamondFaces(SKColor bottom, SKColor left, SKColor right)
    {
        SKPoint[] array = new[]
        {
            new SKPoint(0.5f, 1f),
            new SKPoint(1f, 0.8f),
            new SKPoint(0.5f, 0.6f),
            new SKPoint(0f, 0.8f)
        };
        SKPoint[] array2 = new[]
        {
            new SKPoint(0.5f, 0.6f),
            new SKPoint(1f, 0.8f),
            new SKPoint(1f, 0.2f),
            new SKPoint(0.5f, 0f)
        };
        SKPoint[] array3 = new[]
        {
            new SKPoint(0.5f, 0.6f),
            new SKPoint(0f, 0.8f),
            new SKPoint(0f, 0.2f),
            new SKPoint(0.5f, 0f)
        };
        DrawPolygon(array, bottom, false, "FColor/BorderColor");
        DrawPolygon(array2, right, false, "FColor/BorderColor");
        DrawPolygon(array3, left, false, "FColor/BorderColor");
    }

    /// <summary>
    /// Fills the whole glyph with the gradient, then writes the number centred near the top in the
    /// foreground colour at 1.4 times the normal text size.
    /// </summary>
    protected void DrawNumberBadge(int number, SKColor color)
    {
        DrawRectangle(0f, 0f, 1f, 1f, color, false, 1f);
        DrawCenteredText(ForegroundColor(), number.ToString(), 0.04f, 1.4f, true);
    }

    protected void DrawCenteredText(SKColor color, string text, float top, float scale, bool bold)
    {
        float scaleFactor = 1.4f;
        float lineFactor = 1f;
        // At side 32 and scale 1.4, the text size is 1.4 × 1.4 × 7 × 32 / 18 ≈ 24.39 px.
        float textSize = scaleFactor * scale * 7f * pixelSize / 18f;
        using SKPaint skPaint = new SKPaint();
        skPaint.TextSize = textSize;
        skPaint.Color = color;
        skPaint.FakeBoldText = bold;
        skPaint.TextAlign = SKTextAlign.Left;
        skPaint.IsAntialias = AntiAlias;
        SKRect bounds = default;
        // Width and height are measured with the paint's own typeface, while the text is drawn
        // with the font from UiTheme.GetFont.
        skPaint.MeasureText(text, ref bounds);
        // A negative bounds top means the text rises above the baseline, so the baseline is pushed
        // down by 1.1 times the measured height.
        if (bounds.Top < 0f)
        {
            lineFactor = 1.1f;
        }

        float width = bounds.Width;
        // pixelSize / 2 is integer division, so on odd sides the centring point is half a pixel
        // left of the true middle.
        float x = pixelSize / 2 - width / 2f;
        using SKFont font = new SKFont(UiTheme.GetFont(text).Typeface, 12f, 1f, 0f);
        font.Size = textSize;
        // The baseline is the fractional top plus the scaled text height. For example, a measured
        // height of 10 at side 32 and top 0.04 gives 1.28 + 11 = 12.28 px.
        Canvas.DrawText(text, x, top * pixelSize + bounds.Height * lineFactor, font, skPaint);
    }

    /// <summary>
    /// Sizes text the same way as DrawCenteredText, but places its left edge at x and its top near
    /// y, both fractions of the side.
    /// </summary>
    protected void DrawTextAt(SKColor color, string text, float x, float y, float scale, bool bold)
    {
        float scaleFactor = 1.4f;
        float lineFactor = 1f;
        float textSize = scaleFactor * scale * 7f * pixelSize / 18f;
        using SKPaint skPaint = new SKPaint();
        skPaint.TextSize = textSize;
        skPaint.Color = color;
        skPaint.FakeBoldText = bold;
        skPaint.TextAlign = SKTextAlign.Left;
        skPaint.IsAntialias = AntiAlias;
        SKRect bounds = default;
        skPaint.MeasureText(text, ref bounds);
        if (bounds.Top < 0f)
        {
            lineFactor = 1.1f;
        }

        using SKFont font = new SKFont(UiTheme.GetFont(text).Typeface, 12f, 1f, 0f);
        font.Size = textSize;
        Canvas.DrawText(text, x * pixelSize, y * pixelSize + bounds.Height * lineFactor, font, skPaint);
    }

    /// <summary>
    /// Angles are in degrees, clockwise from three o'clock. The arc is an open stroke with its
    /// width in strokeUnit multiples.
    /// </summary>
    protected void DrawArcStroke(SKColor color, float x, float y, float width, float height, float startAngle, float sweepAngle, float strokeWidth)
    {
        SKPaint skPaint = new SKPaint();
        try
        {
            skPaint.Style = SKPaintStyle.Stroke;
            skPaint.Color = color;
            skPaint.StrokeWidth = strokeUnit * strokeWidth;
            skPaint.IsAntialias = AntiAlias;
            SKRect rect = new SKRect(x * pixelSize, y * pixelSize, (x + width) * pixelSize, (y + height) * pixelSize);
            Canvas.DrawArc(rect, startAngle, sweepAngle, false, skPaint);
        }
        finally
        {
            if (skPaint != null)
            {
                skPaint.Dispose();
            }
        }
    }

    /// <summary>
    /// In fill mode the arc becomes a gradient-shaded wedge closed through the oval's centre. In
    /// stroke mode it is an open arc whose width is in absolute pixels: 2 gives 2 px here, but 3.2
    /// px in DrawArcStroke at side 32.
    /// </summary>
    protected void DrawArc(SKColor color, float x, float y, float width, float height, float startAngle, float sweepAngle, bool stroke, float strokeWidth)
    {
        bool useCenter = true;
        SKPaint skPaint = new SKPaint();
        try
        {
            if (stroke)
            {
                skPaint.Style = SKPaintStyle.Stroke;
                useCenter = false;
                skPaint.StrokeWidth = strokeWidth;
            }
            else
            {
                skPaint.Style = SKPaintStyle.Fill;
                skPaint.Shader = CreateGradient(color);
            }

            skPaint.Color = color;
            skPaint.IsAntialias = AntiAlias;
            SKRect rect = new SKRect(x * pixelSize, y * pixelSize, (x + width) * pixelSize, (y + height) * pixelSize);
            Canvas.DrawArc(rect, startAngle, sweepAngle, useCenter, skPaint);
        }
        finally
        {
            if (skPaint != null)
            {
                skPaint.Dispose();
            }
        }
    }

    /// <summary>
    /// Fills the oval inscribed in the fractional rectangle, shaded with the gradient.
    /// </summary>
    protected void DrawFilledOval(SKColor color, float x, float y, float width, float height)
    {
        SKPaint skPaint = new SKPaint();
        try
        {
            skPaint.Style = SKPaintStyle.Fill;
            skPaint.Color = color;
            skPaint.Shader = CreateGradient(color);
            skPaint.IsAntialias = AntiAlias;
            SKRect rect = new SKRect(x * pixelSize, y * pixelSize, (x + width) * pixelSize, (y + height) * pixelSize);
            Canvas.DrawOval(rect, skPaint);
        }
        finally
        {
            if (skPaint != null)
            {
                skPaint.Dispose();
            }
        }
    }

    /// <summary>
    /// Strokes the oval inscribed in the fractional rectangle, with its width in strokeUnit
    /// multiples.
    /// </summary>
    protected void DrawOvalOutline(SKColor color, float x, float y, float width, float height, float strokeWidth)
    {
        SKPaint skPaint = new SKPaint();
        try
        {
            skPaint.Style = SKPaintStyle.Stroke;
            skPaint.Color = color;
            skPaint.StrokeWidth = strokeWidth * strokeUnit;
            skPaint.IsAntialias = AntiAlias;
            SKRect rect = new SKRect(x * pixelSize, y * pixelSize, (x + width) * pixelSize, (y + height) * pixelSize);
            Canvas.DrawOval(rect, skPaint);
        }
        finally
        {
            if (skPaint != null)
            {
                skPaint.Dispose();
            }
        }
    }

    protected void DrawLine(float x1, float y1, float x2, float y2, SKColor color, float width)
    {
        SKPaint skPaint = new SKPaint();
        try
        {
            skPaint.Style = SKPaintStyle.Stroke;
            // A transparent colour uses the Clear blend mode, so the line erases pixels instead of
            // drawing nothing.
            if (color == SKColors.Transparent)
            {
                skPaint.BlendMode = SKBlendMode.Clear;
                skPaint.Color = color;
            }
            else
            {
                skPaint.Color = color;
            }

            skPaint.StrokeWidth = width * strokeUnit;
            skPaint.IsAntialias = AntiAlias;
            Canvas.DrawLine(x1 * pixelSize, y1 * pixelSize, x2 * pixelSize, y2 * pixelSize, skPaint);
        }
        finally
        {
            if (skPaint != null)
            {
                skPaint.Dispose();
            }
        }
    }

    /// <summary>
    /// Dashes and gaps are each three stroke widths long. At side 32 a width of 1 gives a 1.6 px
    /// stroke with 4.8 px dashes and 4.8 px gaps.
    /// </summary>
    protected void DrawDashedLine(float x1, float y1, float x2, float y2, SKColor color, float width)
    {
        float strokeWidth = width * strokeUnit;
        SKPaint skPaint = new SKPaint();
        try
        {
            skPaint.Style = SKPaintStyle.Stroke;
            skPaint.Color = color;
            skPaint.StrokeWidth = strokeWidth;
            skPaint.IsAntialias = AntiAlias;
            skPaint.PathEffect = SKPathEffect.CreateDash(new[]
            {
                3f * strokeWidth,
                3f * strokeWidth
            }, 0f);
            Canvas.DrawLine(x1 * pixelSize, y1 * pixelSize, x2 * pixelSize, y2 * pixelSize, skPaint);
        }
        finally
        {
            if (skPaint != null)
            {
                skPaint.Dispose();
            }
        }
    }
}
