/*
 * Turns a row-major grid of numeric samples, parsed from delimited text, into a grayscale
 * SkiaSharp bitmap. The constructor stores the grid and image sizes and converts fixed millimetre
 * margins into pixel paddings and offsets. BuildBitmap uses those fields to place each cell
 * between four neighbouring samples and shades it through FillQuad. It then fills the margin
 * strips and corner squares around the grid with FillPanel and FillRect. BuildCacheKey is a
 * separate static helper that joins the app data folder, an id and a name into one string.
 */
using Microsoft.Win32;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing;
using SkiaSharp;

sealed class HeatmapRenderer
{
    int sampleCount;  // columns * rows
    /// <summary>
    /// Row-major: the sample at column c, row r sits at index c + r * columns.
    /// </summary>
    float[] samples;  // sample values
    int minLevel;
    int maxLevel;
    int width;  // image width
    int height;  // image height
    int columns;
    int rows;
    /// <summary>
    /// Pixel space left over beyond the spaced grid; it is subtracted from the image width before
    /// the column step is worked out.
    /// </summary>
    int paddingX;  // 8 mm
    int paddingY;  // 2.5 mm
    /// <summary>
    /// Pixel shift of the grid from the left edge; left-edge panels paint the strip from x = 0 up
    /// to this value.
    /// </summary>
    int offsetX;  // 4 mm
    int offsetY;  // 1.25 mm
    /// <summary>
    /// Times each BuildBitmap call for the debug log.
    /// </summary>
    Stopwatch stopwatch = new Stopwatch();

    public HeatmapRenderer(int width, int height, int columns, int rows, float widthMm, float heightMm, string data)
    { // constructor
        SetMaxLevel(255);
        SetMinLevel(0);
        SetHeight(height);
        SetWidth(width);
        SetColumns(columns);
        SetRows(rows);
        SetSampleCount(GetColumns() * GetRows());  // init array
        SetSamples(new float[GetSampleCount()]);
        // Millimetres become pixels by the image's pixels-per-mm, truncated: width 800 px over 200
        // mm gives paddingX 32 and offsetX 16.
        paddingX = (int)(8f / widthMm * GetWidth());  // make 8 mm
        paddingY = (int)(2.5f / heightMm * GetHeight());  // make 2.5 mm
        offsetX = (int)(4f / widthMm * GetWidth());
        offsetY = (int)(1.25f / heightMm * GetHeight());
        // Empty entries are dropped, so repeated separators do not produce extra samples.
        string[] parts = data.Split(new string[] { StringPool.GetString(313754504) }, StringSplitOptions.RemoveEmptyEntries);
        int index = 0;
        foreach (string part in parts)
        {
            // Parts fill the array in order; if there are fewer parts than sampleCount, the
            // remaining samples stay 0.
            GetSamples()[index] = float.Parse(part);
            index++;
        }
    } // constructor

    public int GetSampleCount()
    {
        HeatmapRenderer self = this;
        return self.sampleCount;
    }

    public void SetSampleCount(int value)
    {
        sampleCount = value;
    }

    public float[] GetSamples()
    {
        HeatmapRenderer self = this;
        return self.samples;
    }

    public void SetSamples(float[] value)
    {
        samples = value;
    }

    public int GetMinLevel()
    {
        HeatmapRenderer self = this;
        return self.minLevel;
    }

    public void SetMinLevel(int value)
    {
        minLevel = value;
    }

    public int GetMaxLevel()
    {
        HeatmapRenderer self = this;
        return self.maxLevel;
    }

    public void SetMaxLevel(int value)
    {
        maxLevel = value;
    }

    public int GetWidth()
    {
        HeatmapRenderer self = this;
        return self.width;
    }

    public void SetWidth(int value)
    {
        width = value;
    }

    public int GetHeight()
    {
        HeatmapRenderer self = this;
        return self.height;
    }

    public void SetHeight(int value)
    {
        height = value;
    }

    public int GetColumns()
    {
        HeatmapRenderer self = this;
        return self.columns;
    }

    public void SetColumns(int value)
    {
        columns = value;
    }

    public int GetRows()
    {
        HeatmapRenderer self = this;
        return self.rows;
    }

    public void SetRows(int value)
    {
        rows = value;
    }

    public SKBitmap BuildBitmap()
    {
        SKBitmap bitmap = new SKBitmap(GetWidth(), GetHeight(), SKColorType.Bgra8888, SKAlphaType.Unpremul);
        // Spreads columns - 1 gaps over the width minus padding: 800 px, paddingX 32 and 9 columns
        // give (800 - 32) / 8 = 96 px per cell.
        int columnStep = (int)((GetWidth() - paddingX) / (float)(GetColumns() - 1));  // padding of 8 mm
        int rowStep = (int)((GetHeight() - paddingY) / (float)(GetRows() - 1));  // padding of 2.5 mm
        using var canvas = new SKCanvas(bitmap);
        // Black background under all later drawing.
        canvas.Clear(SKColors.Black);
        stopwatch.Start();
        // Cells stop one short of the last row and column because each cell also reads its right
        // and lower neighbour: a 9 x 5 grid gives 8 x 4 cells.
        for (int row = 0; row < GetRows() - 1; row++)
        {
            for (int column = 0; column < GetColumns() - 1; column++)
            {
                try
                {
                    int top = row * rowStep + offsetY;  // offset 1.25 mm
                    int left = column * columnStep + offsetX;  // offset 4 mm
                    int right = left + columnStep;
                    int bottom = top + rowStep;
                    // With 9 columns, the cell at row 2, column 3 reads samples 21, 22, 30 and 31.
                    int topLeftIndex = column + row * GetColumns();
                    int topRightIndex = topLeftIndex + 1;
                    int bottomLeftIndex = topLeftIndex + GetColumns();
                    int bottomRightIndex = bottomLeftIndex + 1;
                    float topLeftValue = GetSamples()[topLeftIndex];
                    float topRightValue = GetSamples()[topRightIndex];
                    float bottomRightValue = GetSamples()[bottomRightIndex];
                    float bottomLeftValue = GetSamples()[bottomLeftIndex];
                    // Mean of the four corners, clamped to 255: 200, 240, 255 and 300 give 995 / 4
                    // = 248.75, stored as 248.
                    int average = (int)Math.Min((topLeftValue + topRightValue + bottomRightValue + bottomLeftValue) / 4f, 255.0f);
                    SKPointI topLeft = new SKPointI(left, top);
                    SKPointI topRight = new SKPointI(right, top);
                    SKPointI bottomRight = new SKPointI(right, bottom);
                    SKPointI bottomLeft = new SKPointI(left, bottom);
                    // Corner levels are the raw samples cast to byte; only the centre value passes
                    // through the 255 clamp.
                    byte a = (byte)topLeftValue;
                    byte d = (byte)topRightValue;
                    byte o = (byte)bottomRightValue;
                    byte t = (byte)bottomLeftValue;
                    byte center = (byte)average;
                    // Colours follow the same clockwise order as the corners below, because
                    // FillQuad pairs them by index.
                    SKColor[] cornerColors = new SKColor[] { new SKColor(a, a, a), new SKColor(d, d, d), new SKColor(o, o, o), new SKColor(t, t, t) };
                    SKPoint[] corners = new SKPoint[] { topLeft, topRight, bottomRight, bottomLeft };

                    FillQuad(canvas, new SKColor(center, center, center), cornerColors, corners);

                    if (row == 0)
                    {
                        // top edge
                        int topLevel = (a + d) / 2;
                        // Repeating a and d down the strip gives a left-to-right gradient with no
                        // vertical change, from y = 0 down to the grid's top offset.
                        SKColor[] topColors = new SKColor[] { new SKColor(a, a, a), new SKColor(d, d, d), new SKColor(d, d, d), new SKColor(a, a, a) };

                        FillPanel(canvas, topLevel, topColors, new SKPointI(topLeft.X, 0), new SKSizeI(columnStep, offsetY));
                    }

                    if (row == GetRows() - 2)
                    {
                        // bottom edge
                        int bottomLevel = (o + t) / 2;
                        SKColor[] bottomColors = new SKColor[] { new SKColor(t, t, t), new SKColor(o, o, o), new SKColor(o, o, o), new SKColor(t, t, t) };

                        // The bottom strip starts at the cell's lower-left point and is offsetY +
                        // 20 tall, so it runs past the padding to the image edge.
                        FillPanel(canvas, bottomLevel, bottomColors, bottomLeft, new SKSizeI(columnStep, offsetY + 20));
                    }

                    if (column == 0)
                    {
                        // left edge
                        int leftLevel = (a + t) / 2;
                        SKColor[] leftColors = new SKColor[] { new SKColor(a, a, a), new SKColor(a, a, a), new SKColor(t, t, t), new SKColor(t, t, t) };

                        // Covers the left margin from x = 0 up to the grid, shading from a at the
                        // top to t at the bottom.
                        FillPanel(canvas, leftLevel, leftColors, new SKPointI(0, topLeft.Y), new SKSizeI(offsetX, rowStep));
                    }

                    if (column == GetColumns() - 2)
                    {
                        // right edge
                        int rightLevel = (d + o) / 2;
                        SKColor[] rightColors = new SKColor[] { new SKColor(d, d, d), new SKColor(d, d, d), new SKColor(o, o, o), new SKColor(o, o, o) };

                        // Starts at the last column's right edge and is offsetX + 20 wide,
                        // reaching the right image edge.
                        FillPanel(canvas, rightLevel, rightColors, topRight, new SKSizeI(offsetX + 20, rowStep));
                    }

                    // Corner squares take the flat colour of the nearest grid sample.
                    if (column == 0 && row == 0)
                    {
                        // left top corner
                        FillRect(canvas, 0, 0, offsetX, offsetY, a);
                    }

                    if (column == GetColumns() - 2 && row == 0)
                    {
                        // right top corner
                        FillRect(canvas, topRight.X, 0, offsetX + 20, offsetY, d);
                    }

                    if (column == GetColumns() - 2 && row == GetRows() - 2)
                    {
                        // right bottom corner
                        FillRect(canvas, bottomRight.X, bottomRight.Y, offsetX + 20, offsetY + 20, o);
                    }

                    if (column == 0 && row == GetRows() - 2)
                    {
                        // left bottom corner
                        FillRect(canvas, 0, bottomLeft.Y, offsetX, offsetY + 20, t);
                    }
                }
                catch (Exception) { }  // skip any problem - it will be filled by other part of image
            }
        }
        // SkiaHelpers.FlipVertical is applied to the whole image after all cells are drawn.
        SkiaHelpers.FlipVertical(bitmap);
        stopwatch.Stop();
        // Logs the elapsed milliseconds between two pooled text fragments.
        DebugDraw.LogDebugOutput(StringPool.GetString(313732868) + stopwatch.ElapsedMilliseconds.ToString() + StringPool.GetString(313764723));
        return bitmap;
    }

    void FillRect(SKCanvas canvas, int x, int y, int rectWidth, int rectHeight, byte level)
    {
        using var paint = new SKPaint();
        paint.Style = SKPaintStyle.Fill;
        paint.Color = new SKColor(level, level, level);
        // This DrawRect overload takes x, y, width and height, not two corner points.
        canvas.DrawRect(x, y, rectWidth, rectHeight, paint);
    }

    /// <summary>
    /// Builds an axis-aligned rectangle from origin and size, with corners in the order top-left,
    /// top-right, bottom-right, bottom-left, and shades it like a cell, using level as its centre
    /// colour.
    /// </summary>
    void FillPanel(SKCanvas canvas, int level, SKColor[] colors, SKPointI origin, SKSizeI size)
    {
        SKPointI topLeft = new SKPointI(origin.X, origin.Y);
        SKPointI topRight = new SKPointI(origin.X + size.Width, origin.Y);
        SKPointI bottomRight = new SKPointI(origin.X + size.Width, origin.Y + size.Height);
        SKPointI bottomLeft = new SKPointI(origin.X, origin.Y + size.Height);
        SKPoint[] corners = new SKPoint[] { topLeft, topRight, bottomRight, bottomLeft };

        // Levels passed here are means of two bytes, so they stay within 0–255 before the cast.
        FillQuad(canvas, new SKColor((byte)level, (byte)level, (byte)level), colors, corners);
    }

    /// <summary>
    /// Fans the quad into four triangles that meet at its centroid, with colours blended across
    /// each triangle. Giving the centre its own colour lets the middle show the mean of the
    /// corners.
    /// </summary>
    void FillQuad(SKCanvas canvas, SKColor centerColor, SKColor[] cornerColors, SKPoint[] corners)
    {
        using var paint = new SKPaint();
        float sumX = 0f, sumY = 0f;
        for (int i = 0; i < corners.Length; i++)
        {
            sumX += corners[i].X;
            sumY += corners[i].Y;
        }
        // Centroid of the corners: (0,0), (96,0), (96,60) and (0,60) give (48,30).
        SKPoint center = new SKPoint(sumX * 0.25f, sumY * 0.25f);
        for (int i = 0; i < 4; i++)
        {
            // Index 3 wraps to 0, so the last triangle closes the fan between the bottom-left and
            // top-left corners.
            int next = i == 3 ? 0 : i + 1;
            canvas.DrawVertices(SKVertexMode.Triangles,
                new SKPoint[] { corners[i], corners[next], center },
                new SKColor[] { cornerColors[i], cornerColors[next], centerColor },
                paint);
        }
    }

    /// <summary>
    /// Parts are joined as they are, so no separator is added between the folder and the id text.
    /// </summary>
    public static string BuildCacheKey(string name, Guid id)
    {
        string folder = AppBootstrap.GetAppDataFolder();
        string idText = id.ToString();
        string separator = StringPool.GetString(313733094);
        string suffix = name;
        return folder + idText + separator + suffix;
    }
}
