/*
 * Supplies SkiaSharp helpers for colour arithmetic, raw pixel buffers, bitmap creation and
 * scaling, text measurement and wrapping, and diagram drawing such as arrows, nodes, edges,
 * labels, isometric blocks, triangle meshes and hexagon tiles. Pixel helpers hand arrays to one
 * another: FlipVertical and FlipHorizontal read Bytes, rearrange the array in place, then install
 * it back through InstallPixelBytes, which pins it until Skia releases it. MeasureWrappedText and
 * DrawWrappedText split text the same way, both through SplitForWrapping when
 * UiTheme.usesCjkFallback is set. Several drawing methods take their colours from
 * PrintSession.GetAppSettings(), and DrawArrowHead briefly changes one of those settings. The
 * static random field is shared by the random colour generators.
 */
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

internal static class SkiaHelpers
{
    /// <summary>
    /// One generator, created once, serves both RandomLightColor and RandomDarkColor.
    /// </summary>
    private static Random random = new Random();
    public static Object lockObject = new Object();

    public static SKColor RandomLightColor()
    {
        // Random.Next excludes its upper bound, so each channel lies in 128..254; the
        // three-argument SKColor constructor leaves alpha at 255.
        return new SKColor((byte)random.Next(128, 255), (byte)random.Next(128, 255), (byte)random.Next(128, 255));
    }

    public static SKColor RandomDarkColor()
    {
        // Each channel lies in 0..127, the lower half of the byte range, with alpha left at 255.
        return new SKColor((byte)random.Next(0, 128), (byte)random.Next(0, 128), (byte)random.Next(0, 128));
    }

    public static SKPoint ToSkPoint(this Vector2 a)
    {
        return new SKPoint(a.VectorX, a.VectorY);
    }

    public static Vector2 ToVector2(this SKPoint a)
    {
        return new Vector2(a.X, a.Y);
    }

    public static void FlipVertical(this SKBitmap a)
    {
        // The array is flipped in place and then installed as the bitmap's pixel memory, so the
        // bitmap shows the flipped rows after this call.
        var bytes = a.Bytes;
        FlipBytesVertically(bytes, a.Width, a.Height);
        a.InstallPixelBytes(bytes);
    }

    public static void FlipHorizontal(this SKBitmap a)
    {
        // Same pattern as FlipVertical, mirroring each row left to right instead of swapping rows.
        var bytes = a.Bytes;
        FlipBytesHorizontally(bytes, a.Width, a.Height);
        a.InstallPixelBytes(bytes);
    }

    /// <summary>
    /// vertical mirroring
    /// </summary>
    /// <param name="bytes">image bytes, mirrored in place</param>
    /// <param name="width"></param>
    /// <param name="height"></param>    
    public static void FlipBytesVertically(byte[] bytes, int width, int height)
    {
        int x2, y2;
        // Dividing the whole buffer by the height gives the byte count of one row, so the loops
        // below swap whole rows. Example: a 4x3 Bgra8888 image has 48 bytes, so this is 16; only
        // row 0 and row 2 are swapped, and the middle row stays put.
        int bytesPerPixel = bytes.Length / height;

        int i2, i3;
        byte temp_byte = 0;
        i2 = 0;
        i3 = 0;

        // Only the top half is walked; each step swaps row x2 with its mirror row, so an odd
        // height leaves the centre row untouched.
        for (x2 = 0; x2 < height / 2; x2++)
        {
            for (y2 = 0; y2 < bytesPerPixel; y2++)
            {
                int newX2 = (height - x2) - 1;
                i2 = x2 * bytesPerPixel + y2;
                i3 = newX2 * bytesPerPixel + y2;

                temp_byte = bytes[i2];
                bytes[i2] = bytes[i3];
                bytes[i3] = temp_byte;
            }
        }
    }

    /// <summary>
    /// horizontal mirroring
    /// </summary>
    /// <param name="bytes">image bytes, mirrored in place</param>
    /// <param name="width"></param>
    /// <param name="height"></param>
    public static void FlipBytesHorizontally(byte[] bytes, int width, int height)
    {
        int x2, y2;
        // Integer division assumes the buffer is exactly width*height*pixel size with no row
        // padding; a 4x2 Bgra8888 buffer of 32 bytes gives 4.
        int bytesPerPixel = bytes.Length / (width * height);

        int i2;
        byte temp_byte = 0;

        int rowbreak;
        int i, j;

        // Rows are taken as tightly packed, so each row starts at a multiple of width *
        // bytesPerPixel.
        rowbreak = width * bytesPerPixel;  // total bytes in a row

        i2 = 0;
        j = 0;
        i = 0;

        for (x2 = 0; x2 < height; x2++)
        {
            i2 = x2 * rowbreak;

            // Only the left half of each row is visited; an odd width leaves the centre column in
            // place.
            for (y2 = 0; y2 < width / 2; y2++)
            {
                int newY2 = (width - y2) - 1;
                // All bytes of a pixel are swapped together, so the channel order inside each
                // pixel is preserved.
                for (int k = 0; k < bytesPerPixel; k++)
                {
                    i = i2 + y2 * bytesPerPixel + k;
                    j = i2 + newY2 * bytesPerPixel + k;

                    temp_byte = bytes[i];

                    bytes[i] = bytes[j];
                    bytes[j] = temp_byte;
                }
            }
        }
    }

    public static byte[] GetPixelBytes(SKBitmap bitmap, bool grayscale)
    {
        // With grayscale set, the result has one byte per pixel; otherwise it is the bitmap's
        // Bytes array as returned.
        var bytes = bitmap.Bytes;
        return grayscale ? TransposeBytes(bitmap.Width, bitmap.Height, bitmap.BytesPerPixel, bytes) : bytes;
    }

    /// <summary>
    /// Copies the first byte of every pixel into a width*height array in the same row-major order,
    /// one byte per pixel. Rows are assumed packed with no padding. Example: width 2 and 4 bytes
    /// per pixel, pixel (w=1, h=1) is read from offset 4 + 8 = 12 and written to index 3.
    /// </summary>
    public static byte[] TransposeBytes(int width, int height, int byesPerPixel, byte[] bytes)
    {
        byte[] bitmapData = new byte[width * height];
        int view = width * byesPerPixel;
        for (int w = 0; w < width; ++w)
        {
            for (int h = 0; h < height; ++h)
            {
                int dataRow = w * byesPerPixel + h * view;
                int index = w + h * width;
                bitmapData[index] = bytes[dataRow];
            }
        }
        return bitmapData;
    }

    public static byte[] ExpandGrayToBgra(byte[] bytes, byte ff)
    {
        // The output is four times as long: each gray byte becomes three copies of itself followed
        // by ff, so [10] with ff 255 becomes [10, 10, 10, 255].
        byte[] data = new byte[bytes.Length * 4];
        for(int i=0;i<bytes.Length;++i)
        {
            var uu = bytes[i];
            data[i*4] = uu;
            data[i*4+1] = uu;
            data[i*4+2] = uu;
            data[i*4+3] = ff;
        }
        return data;
    }

    /// <summary>
    /// Pins the byte array of memory that represents the bitmap image, and
    ///creates and returns a SKBitmap object.
    ///Note:
    ///When pinning memory for performance,
    ///it allows unmanaged code to gain access to the raw bytes of the byte array.
    /// </summary>
    /// <param name="imageData"></param>
    /// <param name="width"></param>
    /// <param name="height"></param>
    /// <param name="SKColorType"></param>
    /// <returns></returns>
    public static SKBitmap CreateBitmapFromBytes(byte[] imageData, int width, int height, SKColorType? SKColorType)
    {
        // The array is pinned so the garbage collector cannot move it while Skia reads from its
        // raw address; the release delegate passed below frees the handle once Skia lets go of the
        // pixels.
        GCHandle pinnedArray = GCHandle.Alloc(imageData, GCHandleType.Pinned);
        SKBitmap bitmap = new SKBitmap();

        // A null colour type falls back to the platform's native 32-bit layout.
        if (SKColorType == null)
            SKColorType = SKImageInfo.PlatformColorType;

        // RowBytes comes from width and the colour type, so imageData must hold at least RowBytes
        // * height bytes, laid out row by row without extra padding.
        SKImageInfo info = new SKImageInfo(width, height, SKColorType.Value, SKAlphaType.Unpremul);
        bitmap.InstallPixels(info, pinnedArray.AddrOfPinnedObject(), info.RowBytes, (address, context) => { pinnedArray.Free(); });

        return bitmap;
    }

    public static bool InstallPixelBytes(this SKBitmap a, byte[] imageData)
    {
        // The array must match the bitmap's current Info in size and layout; it stays pinned until
        // Skia calls the release delegate, and the InstallPixels result is passed back unchanged.
        GCHandle pinnedArray = GCHandle.Alloc(imageData, GCHandleType.Pinned);       
        return a.InstallPixels(a.Info, pinnedArray.AddrOfPinnedObject(), a.Info.RowBytes, (address, context) => { pinnedArray.Free(); });
    }

    public static SKBitmap ToGrayscale(this SKBitmap bmp)
    {
        // The loop reads each pixel as four bytes in blue, green, red, alpha order, matching the
        // Bgra8888 type given to the new bitmap below.
        var pixels = GetPixelBytes(bmp, false);
        for(int i=0; i < pixels.Length/ 4;++i)
        {
            byte bw;
            byte b = pixels[i * 4];
            byte g = pixels[i * 4 + 1];
            byte r = pixels[i * 4 + 2];
            // The weights add up to 1, so the result never exceeds 255; the cast truncates.
            // Example: r 200, g 100, b 50 gives 60 + 59 + 5.5 = 124.5, stored as 124.
            bw = (byte)(.3f * r + .59f * g + .11 * b);
            // The gray value replaces the three colour bytes, and the fourth byte (alpha) is left
            // as it was.
            pixels[i * 4] = bw;
            pixels[i * 4 + 1] = bw;
            pixels[i * 4 + 2] = bw;
        }
        // The returned bitmap wraps the pixels array through a pinned handle rather than copying
        // it into Skia-owned memory.
        return SkiaHelpers.CreateBitmapFromBytes(pixels, bmp.Width, bmp.Height, SKColorType.Bgra8888);
    }

    public static SKColor Lighten(SKColor c, float p)
    {
        // Each channel moves toward 255 by the fraction p; the int cast truncates. Example: Red
        // 100 with p 0.5 gives 100 + 77 = 177. Alpha becomes 255 whatever the input alpha was.
        int r = c.Red + (int)((255 - c.Red) * p),
            g = c.Green + (int)((255 - c.Green) * p),
            b = c.Blue + (int)((255 - c.Blue) * p);
        // Clamping keeps results in byte range when p lies outside 0..1.
        return new SKColor((byte)SkiaHelpers.ClampByte(r), (byte)SkiaHelpers.ClampByte(g), (byte)SkiaHelpers.ClampByte(b));
    }

    public static SKColor OffsetChannels(SKColor c, int delta)
    {
        // The same delta goes to all three channels and each is clamped to 0..255, so 250 + 20
        // becomes 255 and 10 - 20 becomes 0; alpha is reset to 255.
        int r = c.Red + delta,
            g = c.Green + delta,
            b = c.Blue + delta;
        return new SKColor((byte)SkiaHelpers.ClampByte(r), (byte)SkiaHelpers.ClampByte(g), (byte)SkiaHelpers.ClampByte(b));
    }

    public static SKColor OffsetColor(this SKColor c, int delta)
    {
        // Same arithmetic as OffsetChannels, offered as an extension on SKColor.
        int r = c.Red + delta,
            g = c.Green + delta,
            b = c.Blue + delta;
        return new SKColor((byte)SkiaHelpers.ClampByte(r), (byte)SkiaHelpers.ClampByte(g), (byte)SkiaHelpers.ClampByte(b));
    }

    public static SKColor RedGreenRamp(float x)
    {
        // Green falls as x rises. x 0 gives pure green, 1 gives pure red, 0.5 gives (127, 127, 0);
        // values outside 0..1 saturate at the ends.
        float s = MathUtil.Clamp(255 - (x * 255), 0, 255);
        return new SKColor((byte)MathUtil.Clamp(x * 255, 0, 255), (byte)s, 0, 255);
    }

    public static SKColor LerpColor(float a, SKColor c, SKColor d)
    {
        // a weights c and 1 - a weights d, so a = 1 returns c and a = 0 returns d. Example: a
        // 0.25, c.Red 200, d.Red 100 gives 50 + 75 = 125. The byte casts do not clamp, so results
        // stay in range only for a between 0 and 1.
        float red = a * c.Red + (1 - a) * d.Red;
        float green = a * c.Green + (1 - a) * d.Green;
        float blue = a * c.Blue + (1 - a) * d.Blue;
        return new SKColor((byte)red, (byte)green, (byte)blue, 255);
    }

    public static int ClampByte(int a)
    {
        if (a < 0) { return 0; }
        else if (a > 255) { return 255; }
        else { return a; }
    }

    public static int ToArgb(this SKColor c)
    {
        // Packs the channels as 0xAARRGGBB; (255, 16, 32, 48) gives 0xFF102030, which is negative
        // as an int because alpha fills the top bits.
        return (c.Alpha << 24) | (c.Red << 16) | (c.Green << 8) | c.Blue;
    }

    public static SKColor FromArgb(int a)
    {
        // Reverses ToArgb; each byte cast keeps only the low eight bits, so sign extension from
        // the right shift of a negative value does not reach the channels.
        return new SKColor((byte)(a >> 16), (byte)(a >> 8), (byte)a, (byte)(a >> 24));
    }

    /// <summary>
    /// #eeeeee, #eee
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public static SKColor ParseColor(this string str)
    {
        // A null or empty input is replaced by a pooled default string before parsing.
        if (string.IsNullOrEmpty(str)) { str = StringPool.GetString(313769862); }
        // Only seven-character strings go through the replacement below; shorter forms are parsed
        // as given.
        if (str.Length.Equals(7)) { str = str.Replace(StringPool.GetString(313768056), StringPool.GetString(313768048)); }
        
        SKColor c = SKColors.LightGray;
        // Because c is passed as an out argument, TryParse always assigns it, so the value
        // returned is the one TryParse writes, whether parsing succeeds or not.
        SKColor.TryParse(str, out c);
        return c;
    }

    /// <summary>
    /// soft complement
    /// </summary>
    public static SKColor ToValueColor(SKColor color)
    {
        float x = 0;
        // max and min give HSV value and saturation directly. Example: pure red (255, 0, 0) has
        // hue 0, saturation 1 and value 1, which becomes hue 180 at full saturation and value,
        // that is cyan.
        int max = Math.Max(color.Red, Math.Max(color.Green, color.Blue));
        int min = Math.Min(color.Red, Math.Min(color.Green, color.Blue));
        float hue = color.Hue;
        // The max == 0 guard handles black, where min / max would divide by zero; black keeps
        // saturation 0.
        x = max == 0 ? 0 : 1f - min / (float)max;
        float l = max / 255f;
        // Saturation and value stay as they were, and only the hue is turned half way round the
        // colour wheel.
        return SKColor.FromHsv((hue + 180) % 360, x * 100, l * 100);
    }

    public static SKBitmap CreateBlankBitmap(float width, float height)
    {
        // Negative sizes return null; positive fractional sizes are truncated by the int casts,
        // and callers that pass null on to SKCanvas would fail there.
        if (width < 0 || height < 0)
        {
            return null;
        }
        else
        {
            return new SKBitmap((int)width, (int)height, SKImageInfo.PlatformColorType, SKAlphaType.Unpremul);
        }    
    }

    public static ColorValue ToHsla(this SKColor c)
    {
        // Dividing a byte by 255 already lands in 0..1, so the clamps leave values unchanged.
        // ColorValue receives plain red, green, blue and alpha fractions, with no hue or lightness
        // conversion here.
        float r = MathUtil.Clamp(c.Red / 255f, 0, 1);
        float g = MathUtil.Clamp(c.Green / 255f, 0, 1);
        float b = MathUtil.Clamp(c.Blue / 255f, 0, 1);
        float a = MathUtil.Clamp(c.Alpha / 255f, 0, 1);
        return new ColorValue(r, g, b, a);
    }

    public static ColorValue ToHslaWithAlpha(this SKColor c, float a)
    {
        // Same as ToHsla, but the alpha is taken from the caller as given and is not clamped.
        float r = MathUtil.Clamp(c.Red / 255f, 0, 1);
        float g = MathUtil.Clamp(c.Green / 255f, 0, 1);
        float b = MathUtil.Clamp(c.Blue / 255f, 0, 1);        
        return new ColorValue(r, g, b, a);
    }

    public static Vector32 ToHsv(this SKColor c)
    {
        // Produces the red, green and blue fractions in a Vector32; alpha is dropped.
        float r = MathUtil.Clamp(c.Red / 255f, 0, 1);
        float g = MathUtil.Clamp(c.Green / 255f, 0, 1);
        float b = MathUtil.Clamp(c.Blue / 255f, 0, 1);        
        return new Vector32(r, g, b);
    }

    public static SKRect MeasureTextBounds(SKFont font, string text)
    {
        SKRect rect = new SKRect();
        using (var paint = new SKPaint(font))
        {
            paint.TextAlign = SKTextAlign.Left;
            // Bounds are measured around the text origin on the baseline, so Top is usually
            // negative; callers use y - bounds.MidY to put the visual centre of the glyphs at y.
            paint.MeasureText(text, ref rect);
        }
        return rect;
    }


    /// <summary>
    /// Measuring function allows to measure the size of an area 
    /// that a specific text occupies on the surface, for a given word wrap size. 
    /// </summary>
    /// <param name="font"></param>
    /// <param name="text"></param>
    /// <param name="width"></param>
    /// <returns></returns>
    public static SKSize MeasureWrappedText(SKFont font, string text, float width)
    {
        // Mirrors DrawWrappedText's layout without drawing it. The returned height is the sum of
        // line heights; the returned width is the full wrap width unless the text is one short
        // line.
        float wordWidth = default, cursor = default;

        using (var paint = new SKPaint(font))
        {
            paint.TextAlign = SKTextAlign.Left;

            // The measured width of a pooled string serves as the spacing added after every word.
            float gap = paint.MeasureText(StringPool.GetString(313760837));
            float hdl = 0;

            // The running height starts at TextSize, which is roughly the baseline of the first
            // line, and grows by FontSpacing for each further line.
            float fontSize = paint.TextSize;
            var lineHeight = paint.FontSpacing;
            int lines = 0;

            //split the text along new lines
            var textLinesSplit = text.Split(new[] { StringPool.GetString(313769905), StringPool.GetString(313769894), StringPool.GetString(313758690) }, StringSplitOptions.None);
            //for each of lines, see how much space it takes. If the space is bigger than given width we need to add a new line.
            for (int j = 0; j < textLinesSplit.Length; ++j)
            {
                //split the line in words                
                var words = textLinesSplit[j].Split(' ');
                // In CJK fallback mode, words are broken further, because such text may hold no
                // spaces to wrap on.
                if (UiTheme.usesCjkFallback) words = SplitForWrapping(words, width);
                //for every word in the text line
                foreach (var word in words)
                {
                    //measure the width of the word
                    float width2 = paint.MeasureText(word);
                    //if the accumulated width is bigger than given width...
                    if (width2 > width - wordWidth)
                    {
                        //we can safely increase the line size
                        fontSize += lineHeight;
                        ++lines;
                        hdl = wordWidth;
                        wordWidth = 0;
                    } //...if it still has space we measure again
                    // wordWidth includes the trailing gap, so the final value of hdl covers the
                    // last word plus one gap.
                    wordWidth += width2 + gap ;
                }
                // Every input line, including an empty one, adds one line height after its words.
                fontSize += lineHeight;
                ++lines;
                hdl = wordWidth;
                wordWidth = 0;
            }
            // Half a line height is removed whenever more than one line height has built up.
            // Example: TextSize 12 and FontSpacing 14 for one line give 26, trimmed to 19.
            if (fontSize > lineHeight) fontSize -= lineHeight / 2f;
            cursor = width;
            // For a single-line, single-paragraph text whose width stays 20 below the limit, the
            // width shrinks to the text plus 10. Example: width 200 and hdl 80 give 90.
            if (lines == 1 && textLinesSplit.Length == 1 && hdl < width - 20)
            {
                cursor = hdl + 10;
            }
            //return the accumulated bounding box
            return new SKSize(cursor, fontSize);
        }
    }

    private static string[] SplitForWrapping(string[] ttt, float boundingWidth)
    {
        //breakBoundingWidthByExpression
        if (UiTheme.cjkRenderer != null)
        {           
            // Each token is broken by the CJK renderer and the pieces are flattened back into one
            // array.
            var list = new List<string>();
            foreach (var item in ttt)
            {
                var t2 = UiTheme.cjkRenderer?.SplitTokens(item);
                list.AddRange(t2);
            }
            ttt = list.ToArray();
        }

        //now breakBoundingWidthByLength

        var perline = Math.Max(1, (int)(boundingWidth / UiTheme.cjkFontSize));

        List<string> t = new List<string>();

        foreach (var word in ttt)
        {
            if (word.Length <= perline)
            {
                t.Add(word);
            }
            else
            {
                // Tokens longer than perline are cut into chunks of perline characters, the last
                // one shorter; a 14-character token with perline 6 becomes 6, 6 and 2.
                for (int i = 0; i < word.Length; i += perline)
                {
                    t.Add(word.Substring(i, Math.Min(perline, word.Length - i)));
                }
            }
        }

        return t.ToArray();
        
    }

    public static SKSize DrawWrappedText(this SKCanvas canvas, SKFont font, string text, SKRect rect, SKColor color, SKTextAlign align = SKTextAlign.Left)
    {        
        // y is the baseline of the next line, gap the line advance, and final the x reached after
        // the last drawn word, relative to rect.Left.
        float y = default, gap = default, final = default, cursor = default;        
        float width = rect.Width;
        string[] lines;
        using (var paint = new SKPaint(font))
        {
            // Drawing always uses left alignment; the align argument is applied through per-line
            // padding instead.
            paint.TextAlign = SKTextAlign.Left;
            paint.Color = color;

            // off is the spacing drawn between words, measured from a pooled string just as
            // MeasureWrappedText does.
            float off = paint.MeasureText(StringPool.GetString(313760837));
            y = paint.TextSize;
            gap = paint.FontSpacing; //Line height
            int lines2 = 0; 

            // Empty entries are kept, so an empty input line becomes one empty word and still
            // moves y down by one line.
            lines = text.Split(new[] { StringPool.GetString(313769905), StringPool.GetString(313769894), StringPool.GetString(313758690) }, StringSplitOptions.None); //split the text along new lines
            var textLinesSplit = lines;
            for (int j = 0; j < textLinesSplit.Length; ++j) //for each of lines, see how much space it takes. If the space is bigger than given width we need to add a new line.
            {
                var words = textLinesSplit[j].Split(' '); //split the line in words
                if (UiTheme.usesCjkFallback) words = SplitForWrapping(words, rect.Width);

                // Widths are measured once per word and reused both for line breaking and for
                // placing the words.
                var wordsWidth = new float[words.Length];

                for (int i = 0; i < words.Length; ++i) //for every word in the text line
                {
                    wordsWidth[i] = paint.MeasureText(words[i]); //measure the width of the word
                }

                List<TextLine> lines3 = new List<TextLine>();

                TextLine line = new TextLine();
                for (int i = 0; i < words.Length; i++)
                {
                    // A word joins the line when the line is empty or the word still fits with one
                    // spacing. Because an empty line always accepts, an overlong word gets a line
                    // of its own and the loop always moves forward.
                    if (line.Words.Count == 0 || line.Width + wordsWidth[i] + off < width) //if the accumulated width is smaller than given width...
                    {
                        line.Width += wordsWidth[i]; //...it still has space we measure again

                        if(line.Words.Count > 0)
                        {
                            // Spacing is counted only between words, so TextLine.Width excludes a
                            // trailing space and alignment centres the visible words.
                            line.Width += off;
                        }
                        
                        line.Words.Add(words[i]);
                        line.WordWidths.Add(wordsWidth[i]);
                    }
                    else //we can safely increase the line size
                    {
                        lines3.Add(line);

                        line = new TextLine();
                        // The word that did not fit is retried on the fresh line created just
                        // above.
                        --i;                                                
                    }
                }
                if (line.Words.Count > 0)
                {
                    lines3.Add(line);
                }

                //text wrapping
                foreach (var l in lines3)
                {
                    float padding = 0;
                    if (align == SKTextAlign.Right)
                    {
                        // Right and centre alignment shift the line by the unused width; a line
                        // wider than the rect gets a negative shift. Example: width 200 and a
                        // 115-wide line centred get padding 42.5.
                        padding = width - l.Width;                       
                    }
                    else if (align == SKTextAlign.Center)
                    {
                        padding = 0.5f * (width - l.Width);
                    }                                      

                    for (int i2 = 0; i2 < l.Words.Count; i2++)
                    {
                        canvas.DrawText(l.Words[i2], padding + rect.Left, y + rect.Top, paint);
                        // padding moves past each word and one spacing, so after the last word it
                        // holds the line's end x plus a trailing spacing.
                        padding += l.WordWidths[i2] + off;
                    }
                    y += gap;
                    ++lines2;
                    // Only the last line's end position survives, which the single-line width
                    // shortcut below relies on.
                    final = padding;
                    
                }
            }
            if (y > gap)
            {
                y -= gap / 2f;
            }
            cursor = width;
            // Same shortcut as in MeasureWrappedText. Example: one centred line ending at 162.5 in
            // a 200-wide rect is below 180, so the width becomes 172.5.
            if (lines2 == 1 && lines.Length == 1 && final < width - 20)
            {
                cursor = final + 10;
            }
            return new SKSize(cursor, y);
        }        
    }

    public static void DrawTextFitted(this SKCanvas canvas, string text, SKFont font, SKColor color, SKRect rect, int padding = 0, bool antialias = true)
    {
        // The search starts slightly taller than the rect, so that text with small glyph bounds
        // can still fill the height; a 20-high rect starts at size 22.
        float size = rect.Height * 1.1f;
        var localFont = new SKFont(font.Typeface, size);
        // This loop ends once the text fits, or when the size would drop to zero or below, in which
        // case the last positive size is kept.
        while (true)
        {
            var rectT2 = SkiaHelpers.MeasureTextBounds(localFont, text);
            // Width is checked before height, and padding is taken off each axis once.
            if (rectT2.Width <= rect.Width - padding)
            {
                rectT2 = SkiaHelpers.MeasureTextBounds(localFont, text);
                if (rectT2.Height <= rect.Height - padding)
                {
                    break;
                }
            }
            size--;
            if (size <= 0) break;
            localFont.Dispose();
            // Smaller sizes are built from the typeface UiTheme picks for the text, not from the
            // font passed in, which is used only for the first size.
            localFont = new SKFont(UiTheme.GetFont(text).Typeface, size);
        }
        using (var paint = new SKPaint(localFont))
        {
            paint.Color = color;
            paint.IsAntialias = antialias;
            paint.TextAlign = SKTextAlign.Center;
            var rectt = SkiaHelpers.MeasureTextBounds(localFont, text);
            // Centre alignment places the text horizontally at MidX, and subtracting the bounds'
            // MidY centres the glyph box vertically on the rect.
            canvas.DrawText(text, rect.MidX, rect.MidY - rectt.MidY, localFont, paint);
        }
        localFont.Dispose();
    }

    public static void DrawUnderlinedText(this SKCanvas canvas, SKRect rect, string text, SKFont font, SKPaint paint, bool underline)
    {
        var bounds = SkiaHelpers.MeasureTextBounds(font, text);
        // The larger of TextSize and the measured height decides the vertical placement, so short
        // glyphs such as lowercase text do not sit higher than others.
        var height = Math.Max(paint.TextSize, bounds.Height);
        // Horizontal centring uses the measured width and assumes the paint draws text from its
        // left edge.
        var x = rect.Left + (rect.Width - bounds.Width) / 2f;
        // The baseline sits at the bottom minus half the spare height. Example: rect top 0 and
        // height 40 with a text height of 20 give a baseline at y 30.
        var y = rect.Bottom - (rect.Height - height) / 2f;

        canvas.DrawText(text, x, y, font, paint);

        if (underline)
        {
            var position = paint.FontMetrics.UnderlinePosition;
            // A missing underline position counts as 0, and the line is moved 4 pixels further
            // below the baseline.
            var newY = y + position.GetValueOrDefault() + 4;
            var thickness = paint.FontMetrics.UnderlineThickness;
            var radio = thickness.GetValueOrDefault(2);
            // Thickness defaults to 2 and is raised to at least 2 pixels so the underline stays
            // visible.
            if (radio < 2) { radio = 2; }
            using (var underlinePaint = new SKPaint
            {
                Color = paint.Color,
                StrokeWidth = radio > 0 ? radio : 2,
                IsStroke = true,
                IsAntialias = true,
            })
            {
                canvas.DrawLine(x, newY, x + bounds.Width, newY, underlinePaint);
            }
        }
    }

    public static void DrawArrowHead(this SKCanvas canvas, SKRect r, SKColor c, float w, float b, bool i, bool direction)
    {
        using (var p = new SKPaint() { Color = c, Style = SKPaintStyle.Fill, IsAntialias = true })
        {
            var h = r.Height;
            var length = r.Width;
            // The left end is a point at (w + b, h/2) between two corners inset by b; with i false
            // it becomes a flat edge of two points.
            var p2 = new SKPoint[]
            {
                new SKPoint(b, b),
                new SKPoint(w + b, h / 2),
                new SKPoint(b, h - b)
            };

            if (!i) { p2 = new SKPoint[]
            {
                new SKPoint(b, b),
                new SKPoint(b, h - b)
            }; }

            // The right end runs from bottom to top, so the left points (top to bottom) and these
            // together go round the outline once in a single direction.
            var p2c = new SKPoint[]
            {
                new SKPoint(length - w - b, h - b),
                new SKPoint(length - b, h / 2),
                new SKPoint(length - w - b, b)
            };
            if (!direction) { p2c = new SKPoint[]
            {
                new SKPoint(length - b, h - b),
                new SKPoint(length - b, b)
            }; }

            // The arrays are joined and moved by r.Left and r.Top, since all points above are
            // relative to the rect's corner.
            var points = new SKPoint[p2c.Length + p2.Length];

            var e = 0;
            int e2 = 0;
            for (; e2 < p2.Length; e++, e2++)
            {
                points[e].X = p2[e2].X + r.Left;
                points[e].Y = p2[e2].Y + r.Top;
            }
            for(int u=0; u<p2c.Length;++u)
            {
                points[e].X = p2c[u].X + r.Left;
                points[e].Y = p2c[u].Y + r.Top;                
                e++;
            }
            if (b > 0)
            {
                // The offset routine reads its curve style from the global app settings, so the
                // setting is switched to Rounded for this call and the previous value is put back
                // right after.
                var ct = PrintSession.GetAppSettings().CurveOffsetType;
                PrintSession.GetAppSettings().CurveOffsetType = MiteZa.fsettings.CurveOffsetType.Rounded;
                // With b > 0 the outline is offset by b, which rounds the corners of a shape drawn
                // inset by b.
                var newOne = GeometryHelpers.OffsetPolygonOutline(points.Select(rp => new Vector2(rp.X, rp.Y)).ToList(), b);
                PrintSession.GetAppSettings().CurveOffsetType = ct;

                points = newOne.Select(rp => new SKPoint(rp.VectorX, rp.VectorY)).ToArray();
            }

            var path = new SKPath();            
            path.AddPoly(points);

            canvas.DrawPath(path, p);
        }
    }

    
    public static void SaveToFile(this SKBitmap d, string fileName)
    {
        // FileMode.Create overwrites an existing file at that path.
        using (var stream = new FileStream(fileName, FileMode.Create))
        {
            d.EncodeToStream(stream);
        }
    }

    public static void EncodeToStream(this SKBitmap d, Stream fileStream)
    {
        // Encodes as PNG with quality 100 and writes the encoded data straight to the stream.
        d.Encode(SKEncodedImageFormat.Png, 100).SaveTo(fileStream);
    }

    
    public static bool AreContrasting(SKColor c1, SKColor c2, float threshold)
    {
        var ns1 = SkiaHelpers.GetLightness(c1);
        var ns2 = SkiaHelpers.GetLightness(c2);

        // Returns true when the two HSL lightness values differ by at least threshold. Example:
        // white and black differ by 1.0, which passes a threshold of 0.5.
        return Math.Abs(ns1 - ns2) < threshold ? false : true;
    }

    /// <summary>
    /// a copy from the bitmap pad
    /// </summary>
    /// <param name="text"></param>
    /// <param name="font"></param>
    /// <param name="size"></param>
    /// <param name="padColor"></param>
    /// <param name="textColor"></param>
    /// <param name="squareBorder"></param>
    /// <param name="antialiasing"></param>
    /// <returns></returns>
    public static SKBitmap RenderTextBitmap(string text, SKFont font, float size, SKColor padColor, SKColor textColor,
        float squareBorder, bool antialiasing)
    {

        // The caller's font size is changed for the duration of the call and put back at the end,
        // so the same SKFont must not be in use elsewhere meanwhile.
        float oldFontSize = font.Size;
        font.Size = size;

        SKRect txt_size = SkiaHelpers.MeasureTextBounds(font, text);
        // The bitmap is 20 pixels wider and 10 pixels taller than the text bounds, which leaves
        // room around the text.
        int w = (int)txt_size.Width + 20;
        int t = (int)txt_size.Height + 10;
        
        SKBitmap bt = SkiaHelpers.CreateBlankBitmap(w, t);
        using (SKCanvas g = new SKCanvas(bt))
        {
            g.Clear(padColor);

            using (var pn = new SKPaint(font))
            {
                pn.IsAntialias = antialiasing;
                pn.TextAlign = SKTextAlign.Center;
                pn.Color = textColor;
                // Centre alignment at w/2 plus the MidY correction centres the glyph box in the
                // bitmap.
                g.DrawText(text, w / 2, t / 2 - txt_size.MidY, pn);
            }

            if (squareBorder > 0)
            {
                using (var pn = new SKPaint())
                {
                    pn.IsAntialias = antialiasing;
                    pn.StrokeWidth = squareBorder; 
                    pn.Color = textColor;
                    pn.Style = SKPaintStyle.Stroke;
                    // The border is stroked inside the bitmap's last pixel row and column.
                    g.DrawRect(0, 0, bt.Width - 1, bt.Height - 1, pn);
                }
            }
        }
        font.Size = oldFontSize;

        return bt;
    }

    public static void DrawLabelBox(this SKCanvas c, string text, float minx, float y, float padding, SKFont font, SKColor textcolor, SKColor padcolor)
    {
        {
            var bounds = SkiaHelpers.MeasureTextBounds(font, text);
            float offset = 4;

            // The pad starts at minx, is centred vertically on y and extends 4 pixels beyond the
            // text on every side.
            var pr = new SKRect(minx, y - bounds.Height / 2 - offset, minx + bounds.Width + 2 * offset, y + bounds.Height / 2 + offset);
            // The corner radius is capped at half the text height so the rounded ends cannot
            // exceed the box.
            var rr = Math.Min(padding, bounds.Height / 2);

            using (var paint = new SKPaint(font))
            {
                paint.IsAntialias = true;
                paint.Color = padcolor;
                paint.Style = SKPaintStyle.Fill;
                c.DrawRoundRect(pr, rr, rr, paint);
            }

            using (var paint = new SKPaint(font))
            {
                paint.IsAntialias = true;
                paint.Color = textcolor;                
                paint.TextAlign = SKTextAlign.Left;
                // The text starts 4 pixels inside the pad, and y - MidY puts its visual centre on
                // y.
                c.DrawText(text, minx + offset, y - bounds.MidY, paint);
            }
        }
    }

    public static void DrawLabelBoxCentered(this SKCanvas c, string text, float x, float y, float padding, SKFont font, SKColor textcolor, SKColor padcolor, float offset)
    {
        var bounds = SkiaHelpers.MeasureTextBounds(font, text);
        // Any offset of 0 or below falls back to a 4-pixel margin.
        if (offset > 0) offset = offset;
        else offset = 4;

        // The pad is centred on (x, y), with offset added around the text bounds on all sides.
        var pr = new SKRect(x - bounds.Width / 2 - offset, y - bounds.Height / 2 - offset, x + bounds.Width / 2 + offset, y + bounds.Height / 2 + offset);
        var rr = Math.Min(padding, bounds.Height / 2);

        using (var paint = new SKPaint(font))
        {
            paint.IsAntialias = true;
            paint.IsAntialias = true;
            paint.Color = padcolor;
            paint.Style = SKPaintStyle.Fill;
            c.DrawRoundRect(pr, rr, rr, paint);
        }

        using (var paint = new SKPaint(font))
        {
            paint.Color = textcolor;
            paint.TextAlign = SKTextAlign.Center;
            // Centre alignment puts the text's horizontal middle at x, and the MidY correction
            // centres it on y.
            c.DrawText(text, x, y - bounds.MidY, paint);
        }
    }

    public static void DrawRoundedBorder(this SKCanvas canvas, SKColor color, float padding)
    {
        // The size comes from the canvas's current local clip, so the shape follows whatever clip
        // the caller has set.
        var rect = canvas.LocalClipBounds;
        var r = Math.Min(padding, rect.Height / 2);

        using (var p = new SKPaint() { IsAntialias = true, Color = color, Style = SKPaintStyle.Fill })
        {
            // Fills a rounded rectangle starting at (1, 1) whose width and height are the clip
            // size minus 3, with corners capped at half the height.
            canvas.DrawRoundRect(1, 1, rect.Width - 3, rect.Height - 3, r, r, p);
        }
    }

    public static SKBitmap ResizeBitmap(SKBitmap original, int width, int height)
    {
        // original bitmap pixels
        SKRect originalData = new SKRect(0, 0, original.Width, original.Height);
        // snapshot of the original bitmap - pasted and streched by dimensions
        SKRect snapshot = new SKRect(0, 0, width, height);
        // destination bitmap with new dimensions
        SKBitmap bt_scale = SkiaHelpers.CreateBlankBitmap(width, height);
        using (SKCanvas g = new SKCanvas(bt_scale))
        using (SKPaint p = new SKPaint())
        {
            p.IsAntialias = true;
            p.FilterQuality = SKFilterQuality.High;
            // The whole source is stretched into the new size without keeping its aspect ratio;
            // high filter quality smooths the scaling, and the original bitmap is only read.
            g.DrawBitmap(original, originalData, snapshot, p);
        }

        return bt_scale;
    }

    /// <summary>
    /// Resizes the bitmap to the given width and height.
    /// </summary>
    /// <param name="a">SKBitmap original</param>
    /// <param name="width">target width in pixels</param>
    /// <param name="height">target height in pixels</param>
    public static SKBitmap Resize(this SKBitmap a, int width, int height)
    {
        return SkiaHelpers.ResizeBitmap(a, width, height);
    }

    /// <summary>
    /// Resizing by pixels the target bitmap with max size. From this size could be the bitmap resized
    /// </summary>
    /// <param name="original">SKBitmap original</param>
    /// <param name="thumbnail_size">dimension size by pixels</param>
    public static SKBitmap ScaleToFit(this SKBitmap original, float thumbnail_size, bool dispose)
    {
        // When the bitmap already fits, the same instance comes back and dispose is ignored, so
        // callers must not dispose the original after using this result.
        if(original.Height <= thumbnail_size && original.Width <= thumbnail_size)
        {
            return original;
        }
        // The scale comes from the longer side. Example: 400x200 with size 100 gives 0.25 and
        // 100x50, while 200x400 also gives 0.25 and 50x100; a square uses the width.
        float scaleSizeFactor = thumbnail_size / original.Width;
        if (original.Height > original.Width)
            scaleSizeFactor = thumbnail_size / original.Height;

        SKBitmap result =  SkiaHelpers.Resize(original,
            (int)(original.Width * scaleSizeFactor), (int)(original.Height * scaleSizeFactor));

        // The original is released only when a new bitmap has replaced it.
        if (dispose)
        {
            original.Dispose();
        }
        return result;
    }

    public static SKBitmap ResizeToWidth(SKBitmap original, int width)
    {
        // The height keeps the aspect ratio; for example, 400x300 resized to width 200 gives
        // height 150, and CreateBlankBitmap truncates any fraction.
        float height = original.Height * width / (float)original.Width;

        // original bitmap pixels
        SKRect originalData = new SKRect(0, 0, original.Width, original.Height);
        // snapshot of the original bitmap - pasted and streched by dimensions
        SKRect snapshot = new SKRect(0, 0, width, (float)height);
        // destination bitmap with new dimensions
        SKBitmap bt_scale = SkiaHelpers.CreateBlankBitmap(width, height);
        using (SKCanvas g = new SKCanvas(bt_scale))
        using (SKPaint p = new SKPaint())
        {
            p.IsAntialias = true;
            p.FilterQuality = SKFilterQuality.High;
            g.DrawBitmap(original, originalData, snapshot, p);
        }
        return bt_scale;
    }

    public static SKBitmap CropToFill(SKBitmap a, int width, int height)
    {
        SKBitmap target = SkiaHelpers.CreateBlankBitmap(width, height);

        float w = a.Width, sx = width, h = a.Height, sy = height;

        using (SKCanvas g = new SKCanvas(target))
        using (SKPaint p = new SKPaint())
        {
            p.IsAntialias = true;
            p.FilterQuality = SKFilterQuality.High;

            SKRect dr = new SKRect();

            // Scales the source to cover the whole target without distortion and centres it, so
            // the overflowing part is cut off. Example: 400x200 into 100x100 has ratio 2 > 1, so
            // it is drawn 200x100 at dx = -50, in the rect (-50, 0, 150, 100).
            if (w / h > sx / sy)
            {
                w = sy / h * w;
                h = sy;
                float dx = sx / 2 - w / 2;
                dr = new SKRect(dx, 0, dx + w, h);
            }
            else
            {
                // A source taller than the target ratio is fitted to the width and cut off at the
                // top and bottom instead.
                h = sx / w * h;
                w = sx;
                float dy = sy / 2 - h / 2;
                dr = new SKRect(0, dy, w, dy + h);
            }
            g.DrawBitmap(a, dr, p);
        }
        return target;
    }


    private static void GetMinMax(out int min, out int max, int first_val, int second_val, int third_val)
    {
        // The first two values settle max and min; a third value above max cannot be a new min,
        // which is why the method can return early there.
        if (first_val > second_val)
        {
            max = first_val;
            min = second_val;
        }
        else
        {
            max = second_val;
            min = first_val;
        }
        if (third_val > max)
        {
            max = third_val;
            return;
        }
        if (third_val < min)
        {
            min = third_val;
        }
    }

    /// <summary>
    /// HSL lightness of the colour, from 0 to 1
    /// </summary>
    public static float GetLightness(SKColor color)
    {
        int nmin, nmax;
        SkiaHelpers.GetMinMax(out nmin, out nmax, color.Red, color.Blue, color.Green);
        // (max + min) / 510 is the HSL lightness (max + min) / 2 scaled to 0..1; pure red gives
        // 255 / 510 = 0.5. The order of the channels passed in does not matter.
        return (float)(nmax + nmin) / 510;
    }

    /// <summary>
    /// Draws a shaded isometric block; the faces are filled when objectsVisible is set, otherwise outlined.
    /// </summary>
    public static void DrawIsometricBlock(this SKCanvas canvas, SKColor color, float x1, float y1, float width, float length, float startOfLength, bool objectsVisible)
    {
        // The block is drawn isometrically with a 2:1 slope: width runs down-left and length
        // down-right from (x1, y1), and startOfLength is the height, lifting the top corners
        // upward.
        SKPoint p1 = new SKPoint(x1 - width, y1 - 0.5f * width);
        SKPoint p2 = new SKPoint(x1 - width, y1 - 0.5f * width - startOfLength);
        SKPoint p3 = new SKPoint(x1 + length, y1 - 0.5f * length);
        SKPoint p4 = new SKPoint(x1 + length, y1 - 0.5f * length - startOfLength);
        SKPoint p5 = new SKPoint(x1, y1);
        SKPoint p6 = new SKPoint(x1, y1 - startOfLength);
        SKPoint p7 = new SKPoint(x1 - width + length, y1 - startOfLength - 0.5f * (length + width));

        // sp1 is the left face, sp2 the right face and sp3 the top face; the points are chosen so
        // that each polygon is a four-sided face.
        SKPath sp1 = new SKPath();
        sp1.AddPoly(new SKPoint[] { p2, p6, p5, p1 }, true);

        SKPath sp2 = new SKPath();
        sp2.AddPoly(new SKPoint[] { p5, p6, p4, p3 }, true);

        SKPath sp3 = new SKPath();
        sp3.AddPoly(new SKPoint[] { p6, p2, p7, p4 }, true);

        if (objectsVisible)
        {
            SKColor baseColor = color;
            // The left face gets 20 added to each channel and the top face 20 taken away, which
            // gives the shaded look.
            SKColor addCl = SkiaHelpers.OffsetChannels(baseColor, 20);
            SKColor subCl = SkiaHelpers.OffsetChannels(baseColor, -20);
            using (var p = new SKPaint())
            {
                p.IsAntialias = true;
                p.Style = SKPaintStyle.Fill;
                p.Color = addCl;
                canvas.DrawPath(sp1, p);
                p.Color = baseColor;
                canvas.DrawPath(sp2, p);
                p.Color = subCl;
                canvas.DrawPath(sp3, p);
            }
        }
        else
        {
            using (var p = new SKPaint())
            {
                p.Color = color;
                p.IsAntialias = true;
                p.Style = SKPaintStyle.Stroke;
                canvas.DrawPath(sp1, p);
                canvas.DrawPath(sp2, p);
                canvas.DrawPath(sp3, p);
            }
        }

        sp3.Dispose();
        sp1.Dispose();
        sp2.Dispose();
    }

    /// <summary>
    /// Draws the triangles of the mesh, each coloured with its index.
    /// </summary>
    public static void DrawGradientMesh(this SKCanvas canvas, Vector32[] vertices, List<int> colors, FoldableMesh border, Vector32 minView,
        Vector32 maxView, float ViewX, float ViewY)
    {
        // Each entry of colors is an index into border.GetTriangles(), and the entry's position i
        // is what gets encoded as the triangle's colour.
        var pointsList2 = new SKPoint[colors.Count * 3];
        var color_array = new SKColor[pointsList2.Length];
        int i;
        int j;

        // Vertices are mapped from the world rectangle between minView and maxView onto a ViewX by
        // ViewY pixel area.
        Vector32 viewSize = maxView - minView;
        for (i = 0; i < colors.Count; i++)
        {
            var poly = border.GetTriangles()[colors[i]];
            // Position i is spread over red (low byte), green and blue, so up to 2^24 triangles
            // each get a distinct colour. Example: i 300 gives red 44, green 1, blue 0.
            byte red = (byte)i, green = (byte)(i >> 8), blue = (byte)(i >> 16);
            for (j = 0; j < 3; j++)
            {
                pointsList2[i * 3 + j].X = ((vertices[poly.Vertices[j]].VectorX - minView.VectorX) / viewSize.VectorX) * ViewX;
                pointsList2[i * 3 + j].Y = ((vertices[poly.Vertices[j]].VectorY - minView.VectorY) / viewSize.VectorY) * ViewY;
                // All three corners get the same colour, so each triangle is one flat colour.
                color_array[i * 3 + j] = new SKColor(red, green, blue);
            }
        }

        using (var p = new SKPaint())
        {
            // Antialiasing is off, so edge pixels are not blended and each drawn pixel keeps
            // exactly one triangle's colour.
            p.IsAntialias = false;
            p.Color = SKColors.White;
            p.Style = SKPaintStyle.Fill;
            
            canvas.DrawVertices(SKVertexMode.Triangles, pointsList2, color_array, p);
        }
    }

    /// <summary>
    /// For frame lines and filled points. Enclosed points.
    /// </summary>
    public static void DrawPolygon(this SKCanvas canvas, SKPoint[] points, SKColor color, bool isStroke, bool doAntialias)
    {

        using (var linesView = new SKPaint())
        {
            if (isStroke)
            {
                linesView.Style = SKPaintStyle.Fill;
            }
            else
            {
                linesView.Style = SKPaintStyle.Stroke;
            }
            linesView.IsAntialias = doAntialias;
            linesView.Color = color;
            linesView.Style = SKPaintStyle.StrokeAndFill;

            // With a fully transparent colour, Src blending writes the transparency into the
            // pixels, clearing the polygon's area instead of leaving it unchanged.
            if (color == SKColors.Transparent)
            {
                linesView.BlendMode = SKBlendMode.Src;
            }

            using (var path = new SKPath())
            {
                path.AddPoly(points);
                canvas.DrawPath(path, linesView);
            }
        }
    }

    /// <summary>
    /// Draw a shape, node or relationship from arrays of points
    /// </summary>
    public static void DrawNodeShape(this SKCanvas canvas, SKPoint[] points, bool isSelected, bool isSubElement, bool selectedNode)
    {
        using (var fillView = new SKPaint())
        {
            fillView.Style = SKPaintStyle.Fill;
            fillView.IsAntialias = true;

            // Priority runs default, then isSelected, then selectedNode, which overrides both;
            // isSubElement then lightens whichever colour was chosen by 40.
            var drawColor = PrintSession.GetAppSettings().ObjectDefaultColor;

            if (isSelected)
            {
                drawColor = PrintSession.GetAppSettings().NodeColor;                
            }

            if (selectedNode)
            {
                drawColor = PrintSession.GetAppSettings().NodeLineColor;                
            }

            if (isSubElement)
            {
                drawColor = drawColor.OffsetColor(40);
            }

            // The gradient runs diagonally across the points' bounding box from the base colour to
            // a slightly lighter one; Min and Max throw on an empty points array.
            fillView.Shader = SKShader.CreateLinearGradient(
                            new SKPoint(points.Min(p => p.X), points.Min(p => p.Y)),
                            new SKPoint(points.Max(p => p.X), points.Max(p => p.Y)),
                            new SKColor[] { drawColor, SkiaHelpers.OffsetChannels(drawColor, 10) },
                            new float[] { 0, 1 },
                            SKShaderTileMode.Repeat);

            using (var path = new SKPath())
            {
                path.AddPoly(points);
                canvas.DrawPath(path, fillView);
            }
        }

        // A light gray outline is stroked over the fill along the same polygon.
        using (var paint = new SKPaint())
        {
            paint.IsAntialias = true;
            paint.Style = SKPaintStyle.Stroke;
            paint.Color = SKColors.LightGray;

            using (var path = new SKPath())
            {
                path.AddPoly(points);
                canvas.DrawPath(path, paint);
            }
        }
    }

    public static void DrawArrow(SKCanvas canvas, float x1, float y1, float x2, float y2, float sizeOfNode, float distanceToNode)
    {
        DrawArrowBetween(canvas, new SKPoint(x1, y1), new SKPoint(x2, y2), sizeOfNode, distanceToNode);
    }

    public static void DrawArrowBetween(SKCanvas canvas, SKPoint a, SKPoint b, float sizeOfNode, float distanceToNode)
    {
        // The angle is built from the segment between a and b; the half-widths below are laid
        // along x and turned by it through Quaternion2 and Vector2.Transform.
        float angle = -(float)Math.Atan2(b.X - a.X, b.Y - a.Y);

        Quaternion2 rot = Quaternion2.FromAxisAngle(Vector32.Up, (angle));

        //vertices from the top of line

        Vector2 topRight = Vector2.Transform
            (new Vector2(-sizeOfNode / 2, 0), rot);
        Vector2 topLeft = Vector2.Transform
            (new Vector2(+sizeOfNode / 2, 0), rot);
        Vector2 bottomRight = Vector2.Transform
            (new Vector2(+distanceToNode / 2, 0), rot);
        Vector2 bottomLeft = Vector2.Transform
            (new Vector2(-distanceToNode / 2, 0), rot);

        // The four corners make a tapered band, sizeOfNode wide at a and distanceToNode wide at b,
        // with coordinates truncated to whole pixels.
        SKPoint pt1 = new SKPoint((int)(a.X + topRight.VectorX), (int)(a.Y + topRight.VectorY));
        SKPoint pt2 = new SKPoint((int)(a.X + topLeft.VectorX), (int)(a.Y + topLeft.VectorY));
        SKPoint pt3 = new SKPoint((int)(b.X + bottomRight.VectorX), (int)(b.Y + bottomRight.VectorY));
        SKPoint pt4 = new SKPoint((int)(b.X + bottomLeft.VectorX), (int)(b.Y + bottomLeft.VectorY));

        SKPoint[] parr = new SKPoint[] { pt1, pt2, pt3, pt4 };

        using (var paint = new SKPaint())
        {
            paint.Style = SKPaintStyle.Fill;
            paint.IsAntialias = true;
            var col = PrintSession.GetAppSettings().NodeLineColor;

            float x1d = MathUtil.Min4(pt1.X, pt2.X, pt3.X, pt4.X);
            float y1d = MathUtil.Min4(pt1.Y, pt2.Y, pt3.Y, pt4.Y);
            float x2d = MathUtil.Max4(pt1.X, pt2.X, pt3.X, pt4.X);

            // The gradient runs horizontally over the band's bounding box, from NodeLineColor to a
            // version 50 lighter.
            paint.Shader = SKShader.CreateLinearGradient(
                             new SKPoint(x1d, y1d),
                             new SKPoint(x2d, y1d),
                             new SKColor[] { col, SkiaHelpers.OffsetChannels(col, 50) },
                             new float[] { 0, 1 },
                             SKShaderTileMode.Repeat);
            using (var path = new SKPath())
            {
                path.AddPoly(parr);
                canvas.DrawPath(path, paint);
            }
        }
        using (var paint = new SKPaint())
        {
            paint.IsAntialias = true;
            paint.Style = SKPaintStyle.Stroke;
            paint.Color = SKColors.LightGray;

            using (var path = new SKPath())
            {
                path.AddPoly(parr);
                canvas.DrawPath(path, paint);
            }
        }
    }




    public static void DrawNodeDot(SKCanvas canvas, SKPoint a, float size)
    {
        // Uses the app's NodeColor for the fill.
        DrawColoredNodeDot(canvas, a, size, PrintSession.GetAppSettings().NodeColor);
    }

    public static void DrawColoredNodeDot(SKCanvas canvas, SKPoint a, float size, SKColor baseColor)
    {
        using (var paint = new SKPaint())
        {
            paint.IsAntialias = true;
            paint.Style = SKPaintStyle.Fill;
            paint.Color = baseColor;
            // The dot has diameter size; a light gray ring is stroked over the fill.
            canvas.DrawCircle(a, size / 2, paint);
        }
        using (var paint = new SKPaint())
        {
            paint.IsAntialias = true;
            paint.Style = SKPaintStyle.Stroke;
            paint.Color = SKColors.LightGray;
            canvas.DrawCircle(a, size / 2, paint);
        }
    }

    /// <summary>
    /// For relationship labels -  Relationship. Unoriented.
    /// </summary>
    public static void DrawEdge(SKCanvas canvas, SKPoint a, SKPoint b, string text)
    {
        // Two arrows run from the midpoint out to each end, so both ends get arrowheads.
        SKPoint c = new SKPoint(0.5f * (a.X + b.X), 0.5f * (a.Y + b.Y));
        DrawArrowLine(canvas, c, a, SKColors.Black, 1);
        DrawArrowLine(canvas, c, b, SKColors.Black, 1);

        if (!string.IsNullOrEmpty(text))
        {
            using (var paint = new SKPaint())
            {
                paint.IsAntialias = true;
                paint.Color = SKColors.Black;

                float Horizontal = 0;
                float Vertical = 0;

                // A non-vertical edge moves the label 10 down and a non-horizontal one moves it 10
                // right. Example: (0,0) to (100,0) puts the label at (50, 10).
                if (a.X != b.X)
                    Vertical = 10;
                if (a.Y != b.Y)
                    Horizontal = 10;

                SKPoint d = new SKPoint(0.5f * (a.X + b.X) + Horizontal, 0.5f * (a.Y + b.Y) + Vertical);
                DrawCenteredText(canvas, paint, d, text);
            }
        }
    }

    /// <summary>
    /// A line with rotated arrow - oriented relationship .
    /// </summary>
    public static void DrawArrowTip(SKColor color, SKCanvas canvas, SKPoint a, SKPoint b, SKPoint v, float width)
    {
        using (var linesView = new SKPaint())
        {
            linesView.Style = SKPaintStyle.Stroke;
            linesView.StrokeWidth = width;
            linesView.Color = color;
            linesView.IsAntialias = true;
            // Draws a to b and v to b, then a crossbar joining the points 5 × width from b along
            // each of those two lines.
            canvas.DrawLine(a, b, linesView);
            canvas.DrawLine(v, b, linesView);
            Vector2 c1 = SkiaHelpers.ToVector2(b);
            Vector2 distance = (SkiaHelpers.ToVector2(a) - c1);

            Vector2 left = (SkiaHelpers.ToVector2(v) - c1);

            Vector2 destination = c1 + distance.Normalized() * width * 5f;

            Vector2 left2 = c1 + left.Normalized() * width * 5f;

            canvas.DrawLine(SkiaHelpers.ToSkPoint(left2), SkiaHelpers.ToSkPoint(destination), linesView);
        }

    }

    /// <summary>
    /// For relationship labels -  Relationship. Oriented. Type
    /// </summary>
    public static void DrawColoredEdge(SKColor color, SKCanvas canvas, SKPoint a, SKPoint b, string text)
    {
        SKPoint c = new SKPoint(0.5f * (a.X + b.X), 0.5f * (a.Y + b.Y));

        // Any colour other than black is drawn 2 pixels wide so typed edges stand out; the label
        // text stays black.
        float w = 1;
        if(!color.Equals(SKColors.Black))
        {
            w = 2;
        }

        DrawArrowLine(canvas, c, a, color, w);
        DrawArrowLine(canvas, c, b, color, w);

        if (!string.IsNullOrEmpty(text))
        {
            using (var paint = new SKPaint())
            {
                paint.IsAntialias = true;
                paint.Color = SKColors.Black;

                float Horizontal = 0;
                float Vertical = 0;

                if (a.X != b.X)
                    Vertical = 10;
                if (a.Y != b.Y)
                    Horizontal = 10;

                SKPoint c2 = new SKPoint(0.5f * (a.X + b.X) + Horizontal, 0.5f * (a.Y + b.Y) + Vertical);
                DrawCenteredText(canvas, paint, c2, text);
            }
        }

    }

    /// <summary>
    /// For relation labels - relationship lines
    /// </summary>
    public static void DrawArrowLine(this SKCanvas canvas, SKPoint start, SKPoint end, SKColor color, float lineWidth)
    {
        Vector2 distance = new Vector2(start.X, start.Y);
        Vector2 distance2 = new Vector2(end.X, end.Y);
        // (int) applies to lineWidth before the multiplication. Example: lineWidth 1 gives a head
        // 6 long and 2 wide on each side; lineWidth 5 gives 14 and 6.
        int triangleLength = 4 + (int)lineWidth * 2;
        int halfTriangleWidth = (triangleLength - 2) / 2;

        // distance3 is the base of the head, triangleLength back from end; the shaft stops there
        // so its stroke does not show through the tip.
        Vector2 distance3 = distance2 + ((distance - distance2).Normalized() * triangleLength);
        Vector2 distance4 = distance2 - distance;
        Vector2 distance5 = distance4.Normalized() * halfTriangleWidth;
        // The two base corners sit at distance3, moved sideways by the line direction turned 90
        // degrees in each direction.
        Vector2 distance6 = distance3 + new Vector2(-distance5.VectorY, distance5.VectorX);
        Vector2 distance7 = distance3 + new Vector2(distance5.VectorY, -distance5.VectorX);

        using (var paint = new SKPaint())
        {
            paint.Style = SKPaintStyle.Stroke;
            paint.StrokeWidth = lineWidth;
            paint.Color = color;
            paint.IsAntialias = true;
            canvas.DrawLine(start, new SKPoint(distance3.VectorX, distance3.VectorY), paint);
        }

        SKPoint[] points = new SKPoint[] { end, new SKPoint(distance6.VectorX, distance6.VectorY),
            new SKPoint(distance7.VectorX, distance7.VectorY)};
        canvas.DrawPolygon(points, color, true, true);

    }

    public static void DrawDimensionLine(this SKCanvas canvas, SKPoint start, SKPoint end, SKColor color, float distance, float distanceLabel, bool upper)
    {
        // A label value of zero or below skips the whole dimension line.
        if (distanceLabel <= 0) return;

        // The line moves 5 pixels right for upper and 5 left otherwise, so two dimensions on the
        // same span do not overlap.
        float shiftDown = 0;
        if (upper) shiftDown = 5;
        else shiftDown = -5;

        DrawArrowLine(canvas, new SKPoint(start.X + shiftDown, start.Y), new SKPoint(end.X + shiftDown, end.Y), color, 5);

        using (var paint = new SKPaint())
        {
            paint.Style = SKPaintStyle.Stroke;
            paint.StrokeWidth = 5;
            paint.Color = color;
        }

        // The label joins both numbers, formatted with a pooled format string, and two pooled
        // separator strings.
        var text = distanceLabel.ToString(StringPool.GetString(313763359)) + StringPool.GetString(313768038) + distance.ToString(StringPool.GetString(313763359)) + StringPool.GetString(313768029);
        var bounds = SkiaHelpers.MeasureTextBounds(UiTheme.GetFont(text), text);

        var y = (start.Y + end.Y) / 2;

        // The label sits 20 pixels beyond start.X on the chosen side, centred between the two end
        // heights.
        float x = start.X + 20 + (int)bounds.Width / 2;

        if (!upper) { x = start.X - 20 - (int)bounds.Width / 2; }

        // Passing offset 0 selects DrawLabelBoxCentered's 4-pixel default margin.
        DrawLabelBoxCentered(canvas, text, x, y, 4, UiTheme.GetFont(text), UiTheme.PickContrastColor(.3f), color, 0);
    }

    public static void DrawCenteredText(this SKCanvas canvas, SKPaint paint, SKPoint p, string text)
    {
        // The font comes from UiTheme for this text, so the paint passed in supplies colour and
        // antialiasing but not the typeface.
        var font = UiTheme.GetFont(text);
        var bounds = SkiaHelpers.MeasureTextBounds(font, text);

        var y = p.Y - bounds.MidY;
        // Centring subtracts half the measured width, which works with a paint that draws from its
        // left edge, as SKPaint does by default.
        var x = p.X - bounds.Width / 2;
        canvas.DrawText(text, x, y, font, paint);
    }

    public static string ToHexString(this SKColor a)
    {
        // SKColor.Empty maps to a pooled string; other colours become a pooled prefix followed by
        // red, green and blue, each formatted with a pooled format. Alpha is not included.
        if (a.Equals(SKColor.Empty)) { return StringPool.GetString(313769862); }
        var value = StringPool.GetString(313768056);
        byte b = a.Red;
        value += b.ToString(StringPool.GetString(313768014));
        b = a.Green;
        value += b.ToString(StringPool.GetString(313768014));
        b = a.Blue;
        value +=  b.ToString(StringPool.GetString(313768014));
        return value;
    }

    /// <summary>
    /// Horizontal bars, one per value, scaled to the largest value; the result is flipped vertically
    /// </summary>
    public static SKBitmap DrawBarChart(int width, int height, int[] _colors, SKColor barColor)
    {
        SKBitmap target = CreateBlankBitmap(width, height);
        // With no values the blank bitmap is returned as it is.
        if (_colors.Length == 0) { return target; }
        // Every value gets an equal band of the height. Example: height 100 and four values give
        // bands 25 tall; a value of 5 against a max of 10 in a 200-wide bitmap is 100 wide.
        float rw = height / (float)_colors.Length;
        float max = Enumerable.Max(_colors);
        using (SKCanvas g = new SKCanvas(target))
        {
            for (int i = 0; i < _colors.Length; i++)
            {
                float y = 0;
                float w = (float)(_colors[i] / (float)max) * width;
                float h = i * rw;

                using (SKPaint p = new SKPaint())
                {
                    p.Style = SKPaintStyle.Fill;
                    p.Color = barColor;
                    // The first argument is the x position (always 0) and the second the band's
                    // top, so bars grow from the left edge.
                    g.DrawRect(y, h, w, rw, p);
                }
            }
        }
        // Flipping the raw bytes puts index 0 at the bottom of the bitmap.
        target.FlipVertical();
        return target;
    }

    public static SKBitmap CreateHslGradient(int hm)
    {
        int a = hm;
        double m = 1f / (double)a;

        SKBitmap target;

        double s_value = 1f;

        target = CreateBlankBitmap(a, a);

        for (int a1 = 0; a1 < a; a1++)
        {
            // Lightness falls from 100% at the left column toward 0 at the right, and hue rises
            // from 0 to 360 down each column.
            double var = 1f - (a1 * m);

            for (int a2 = 0; a2 < a; a2++)
            {
                // Example: hm 100 gives m 0.01; column 50 and row 25 get lightness 50 and hue 90,
                // with full saturation.
                SKColor curCol = SKColor.FromHsl((float)(a2 * m) * 360, (float)(s_value) * 100, (float)(var) * 100, 255);
                target.SetPixel(a1, a2, curCol);
            }
        }
        return target;
    }


    /// <summary>
    /// Supported colors
    /// </summary>
    /// <param name="hm">size of the square bitmap</param>
    /// <returns></returns>
    public static SKBitmap CreateColorSwatches(int hm)
    {
        SKBitmap target = CreateBlankBitmap(hm, hm);
        // Reflection lists the public fields of SKColors, and each field's value is read as an
        // SKColor.
        var allColors = typeof(SKColors).GetFields();
        // Boxes are a tenth of the size wide and a fourteenth tall, laid out left to right and
        // wrapping to the next row.
        float start_x = 0, start_y = 0, box_width = hm / 10f, box_height = hm / 14f;
        using (SKCanvas col_bit = new SKCanvas(target))
        {
            using (var fill = new SKPaint())
            {
                foreach (var c in allColors)
                {
                    fill.Color = (SKColor)c.GetValue(null);
                    fill.Style = SKPaintStyle.Fill;
                    if (fill.Color == SKColors.Empty) { continue; }
                    col_bit.DrawRect(start_x, start_y, box_width, box_height, fill);
                    start_x = start_x + box_width;
                    // The wrap test runs after advancing: with hm 100, start_x is 90 after nine
                    // boxes (below 95) and 100 after ten, so rows hold ten boxes.
                    if (start_x >= hm - box_width / 2)
                    {
                        start_x = 0;
                        start_y = start_y + box_height;
                    }
                }
            }
        }
        return target;
    }

    public static SKBitmap CreateCircleIcon(SKColor SKColorsbg, int w, int h, bool rect)
    {
        // The third argument asks for a bitmap that is not opaque, so areas outside the shape can
        // keep alpha.
        SKBitmap target = new SKBitmap(w, h, false);
        using (SKCanvas col_bit = new SKCanvas(target))
        {
            float strokeWidth = 1;
            using (SKPaint col_fill = new SKPaint())
            {
                col_fill.Color = SKColorsbg;
                col_fill.Style = SKPaintStyle.Fill;
                col_fill.IsAntialias = true;

                int cpos_x = w / 2;
                int cpos_y = h / 2;
                // The radius comes from the width alone, so a non-square icon gets a circle sized
                // to its width; both shapes are inset by the 1-pixel stroke.
                float cpos_r = cpos_x - strokeWidth;
                if (rect)
                {
                    col_bit.DrawRect(strokeWidth, strokeWidth, w - 2 * strokeWidth, h - 2 * strokeWidth, col_fill);
                }
                else
                {
                    col_bit.DrawCircle(cpos_x, cpos_y, cpos_r, col_fill);
                }
                // The same paint is switched to a 1-pixel black stroke to outline the fill.
                col_fill.Style = SKPaintStyle.Stroke;
                col_fill.StrokeWidth = 1;
                col_fill.Color = SKColors.Black;
                if (rect)
                {
                    col_bit.DrawRect(strokeWidth, strokeWidth, w - 2 * strokeWidth, h - 2 * strokeWidth, col_fill);
                }
                else
                {
                    col_bit.DrawCircle(cpos_x, cpos_y, cpos_r, col_fill);
                }

            }
        }
        return target;
    }

    /// <summary>
    /// Draws the application icon into the bottom right corner of the bitmap
    /// </summary>
    /// <param name="a"></param>
    public static void DrawThumbnailCorner(SKBitmap a)
    {
        using (SKCanvas g = new SKCanvas(a))
        {
            using (SKBitmap target2 = SkiaHelpers.ResizeBitmap(UiTheme.GetIconBitmap(), 128, 128))
            {
                // The icon side is the smaller of an eighth of the target width and the icon's 128
                // pixels. Example: width 800 gives 100, so it is drawn at x 695, 5 pixels in from
                // the right edge.
                int maxindex = a.Width / 8;
                int sx = a.Width - 5 - (maxindex < target2.Width ? maxindex : target2.Width);
                int sy = a.Height - 5 - (maxindex < target2.Width ? maxindex : target2.Width);

                var dr = new SKRect(sx, sy, sx + (maxindex < target2.Width ? maxindex : target2.Width), sy + (maxindex < target2.Width ? maxindex : target2.Width));
                using (SKPaint p = new SKPaint())
                {
                    p.IsAntialias = true;
                    p.FilterQuality = SKFilterQuality.High;
                    g.DrawBitmap(target2, dr, p);
                }
            }
        }
    }

    /// <summary>
    /// White random dots on black; returns the pixel bytes, as grayscale when yy is set
    /// </summary>
    public static byte[] CreateSpeckledBytes(int width, int height, bool AntiAliasing, bool yy)
    {
        SKBitmap noise = SkiaHelpers.CreateBlankBitmap(width, height);
        using (var g = new SKCanvas(noise))
        {
            g.Clear(SKColors.Black);
            // Fifty white circles go on a black background, with radii between a thirtieth and a
            // seventeenth of the width, as returned by RandomUtil.RandomBetween.
            for(int i=0;i<50;++i)
            {                
                int noise_power = RandomUtil.RandomBetween(width / 30, width / 17);
                int noise_x = RandomUtil.RandomBetween(0, width);
                int noise_y = RandomUtil.RandomBetween(0, height);
                SKColor noise_col =SKColors.White;
                using (var p = new SKPaint())
                {
                    p.IsAntialias = AntiAliasing;
                    p.Style = SKPaintStyle.Fill;
                    p.Color = noise_col;
                    g.DrawCircle(noise_x, noise_y, noise_power, p);
                }
            }
         }
        // With yy set, the bytes are reduced to one per pixel through GetPixelBytes; otherwise the
        // full pixel bytes are returned.
        var noisepixel = SkiaHelpers.GetPixelBytes(noise, yy);
        return noisepixel;
    }



    public static SKBitmap CreateRandomDots(int width, int height)
    {
        SKBitmap noise = new SKBitmap(width, height, false);
        using (var g = new SKCanvas(noise))
        {
            g.Clear(SKColors.Black);
            for (int i = 0; i < 50; ++i)
            {
                int noise_power = RandomUtil.RandomBetween(width / 30, width / 17);
                int noise_x = RandomUtil.RandomBetween(0, width);
                int noise_y = RandomUtil.RandomBetween(0, height);
                // Same pattern as CreateSpeckledBytes, but each dot gets a random light colour and
                // the bitmap itself is returned.
                SKColor noise_col = RandomLightColor();
                using (var p = new SKPaint())
                {
                    p.Style = SKPaintStyle.Fill;
                    p.Color = noise_col;
                    p.IsAntialias = true;
                    g.DrawCircle(noise_x, noise_y, noise_power, p);
                }
            }
        }
        return noise;
    }

    /// <summary>
    /// Draws an arrow shape from half an outline, mirrored, scaled to the distance and rotated along the line
    /// </summary>
    public static void DrawArrowPath(SKCanvas a, SKPoint startPoint, SKPoint endPoint, List<Vector2> arrow)
    {
        // The arrow list is half an outline in unit space: x runs along the line and is scaled to
        // its length, while y stays in pixels.
        float angle = (float)Math.Atan2(endPoint.Y - startPoint.Y, endPoint.X - startPoint.X);
        Quaternion2 rot = Quaternion2.FromAxisAngle(Vector32.Up, (angle));

        Vector2 b = new Vector2(startPoint.X, startPoint.Y);
        Vector2 c = new Vector2(endPoint.X, endPoint.Y);

        //BOTH SIDES

        List<Vector2> dut = new List<Vector2>();

        foreach (Vector2 v in arrow)
        {
            dut.Add(v);
        }

        // The half is walked again in reverse with y negated, so the mirrored half carries on the
        // outline to close the shape.
        foreach (Vector2 v in Enumerable.Reverse(arrow))
        {
            dut.Add(new Vector2(v.VectorX, -v.VectorY));
        }

        // Example: the half outline [(0,2), (1,2)] with a distance of 100 becomes (0,2), (100,2),
        // (100,-2), (0,-2) after mirroring and scaling.
        float fu = ((c - b).Length() / 1f);


        for (int i = 0; i < dut.Count; ++i)
        {
            dut[i] = new Vector2(dut[i].VectorX * fu, dut[i].VectorY);
        }

        for (int i = 0; i < dut.Count; i++)
        {
            // Points are rotated by the line angle, moved to startPoint and truncated to whole
            // pixels.
            dut[i] = Vector2.Transform(dut[i], rot);
        }

        for (int i = 0; i < dut.Count; i++)
        {
            dut[i] = new Vector2(dut[i].VectorX + b.VectorX, dut[i].VectorY + b.VectorY);
        }

        SKPoint[] poi = new SKPoint[dut.Count];

        for (int i = 0; i < dut.Count; i++)
        {
            poi[i] = new SKPoint((int)dut[i].VectorX, (int)dut[i].VectorY);
        }

        // selectedNode set to true fills the arrow with the app's NodeLineColor.
        a.DrawNodeShape(poi, false, false, true);
    }

    public static SKBitmap CreateLabelBitmap(int minCanvasWidth, string number)
    {
        using (var paint = new SKPaint(UiTheme.GetFont(number)))
        {
            paint.TextAlign = SKTextAlign.Center;
            // TextSize is set after building the paint from the font, so the text is measured and
            // drawn at 20.
            paint.TextSize = 20;
            SKRect bounds = new SKRect();
            paint.MeasureText(number, ref bounds);

            // The bitmap is 40 pixels wider than the text and minCanvasWidth tall.
            SKBitmap target = SkiaHelpers.CreateBlankBitmap((int)bounds.Width + 40, minCanvasWidth);

            using (var canvas = new SKCanvas(target))
            {
                using (var brush = new SKPaint())
                {
                    brush.IsAntialias = true;
                    brush.Style = SKPaintStyle.Fill;
                    brush.Color = SKColors.LightGray;

                    // A corner radius of half the height makes the box a pill; it is filled light
                    // gray, then outlined in black.
                    var di = target.Height / 2;
                    canvas.DrawRoundRect(1, 1, target.Width - 2, target.Height - 2, di, di, brush);

                    brush.Style = SKPaintStyle.Stroke;
                    brush.Color = SKColors.Black;
                    canvas.DrawRoundRect(1, 1, target.Width - 2, target.Height - 2, di, di, brush);
                }

                canvas.DrawText(number, target.Width / 2, target.Height / 2 - bounds.MidY, paint);
            }
            return target;
        }
    }

    public static SKBitmap CreateBadgeIcon(SKColor c1, SKColor c2, SKColor c3, string text, int width)
    {

        using (SKPaint brush = new SKPaint())
        {
            brush.IsAntialias = true;
            // A sweep gradient around the centre runs through the three colours.
            brush.Shader = SKShader.CreateSweepGradient(new SKPoint(width / 2, width / 2), new SKColor[] { c1, c2, c3 });

            var target = SkiaHelpers.CreateBlankBitmap(width, width);

            using (var canvas = new SKCanvas(target))
            {
                // The radius is 1.1 times half the width, so the disc spreads past the middle of
                // each edge and is clipped there by the bitmap.
                canvas.DrawCircle(width / 2, width / 2, width / 2 * 1.1f, brush);

                using (var paint = new SKPaint())
                {
                    paint.IsAntialias = true;
                    paint.Color = SKColors.Black;
                    {
                        // The black square is inset by a seventh of the width on each side.
                        // Example: width 70 gives the rect (10, 10, 60, 60), and the uppercase
                        // text is fitted inside it with 4 pixels of padding.
                        int borderWidth = width / 7;
                        var rect = new SKRect(borderWidth, borderWidth, width - borderWidth, width - borderWidth);
                        canvas.DrawRect(rect, paint);

                        canvas.DrawTextFitted(text.ToUpper(), UiTheme.GetFont(text.ToUpper()), SKColors.White, rect, 4, true);
                    }
                }
            }
            return target;
        }

    }

    /// <summary>
    /// Wide button with text in centre. Width, height
    /// </summary>
    public static SKBitmap CreateGradientBadge(SKColor c1, SKColor c2, SKColor c3, string text, int width, int height)
    {
        using (var brush = new SKPaint())
        {
            brush.IsAntialias = true;
            // The background gradient runs diagonally from the top-left corner to the
            // bottom-right, from c1 to c2.
            brush.Shader = SKShader.CreateLinearGradient(
                new SKPoint(0, 0),
                new SKPoint(width, height),
                new SKColor[] { c1, c2 },
                SKShaderTileMode.Repeat);

            SKBitmap target = SkiaHelpers.CreateBlankBitmap(width, height);
            using (var canvas = new SKCanvas(target))
            {
                canvas.DrawRect(0, 0, width, height, brush);

                using (var sp = new SKPaint())
                {
                    sp.IsAntialias = true;
                    sp.Color = c1;
                    {
                        var bor = 20;
                        var ore = 50;
                        // A bar 50 pixels tall, 20 pixels in from each side and centred
                        // vertically, holds the text, which is fitted in white.
                        var rect = new SKRect(bor, height / 2 - ore / 2, width - bor, height / 2 + ore / 2);
                        canvas.DrawRect(rect, sp);
                        canvas.DrawTextFitted(text, UiTheme.GetFont(text), SKColors.White, rect, 4, true);
                    }
                }
            }
            return target;


        }

    }

    public static List<string> GetFontFamilies()
    {
        List<string> allFonts = SKFontManager.Default.FontFamilies.ToList();
        // 获得字体数组，然后再添加我们自己的字体名称
        if (allFonts.IndexOf(StringPool.GetString(313757701)) == -1) { allFonts.Add(StringPool.GetString(313757701)); }
        // The list is returned in the default string sort order.
        return allFonts.OrderBy(a => a).ToList();
    }

    public static byte[] RenderHexGridBytes(int hs2, int hs)
    {
        // hd is the tile unit: the tile is 2*hd wide and 3*hd/√3 = √3*hd tall, truncated. Example:
        // hs2 8 and hs 2 give hd 10, a width of 20 and a height of 17.
        var hd = hs2 + hs;
        var width = 2 * hd;
        var height = (int)(3 * hd / Math.Sqrt(3));
        using (var bi = new SKBitmap(width, height, SKColorType.Gray8, SKAlphaType.Unpremul))
        {
            using (var canvas = new SKCanvas(bi))
            {
                // main lines
                float x1 = 0;
                float x2 = 0.25f * width, x3 = 0.5f * width, x4 = 0.75f * width, x5 = width;
                // y1 is a sixth of the full height, so the lines below sit at sixths of the tile:
                // y0, y1, y2, y3, y4 and y5 at 0, 1, 2, 4, 5 and 6 sixths.
                float y0 = 0, y1 = hd / (2 * (float)Math.Sqrt(3)), y2 = 2 * y1, y3 = 4 * y1, y4 = 5 * y1, y5 = 6 * y1;

                using (var paint = new SKPaint())
                {
                    paint.Style = SKPaintStyle.Stroke;
                    paint.Color = SKColors.White;
                    // White lines of width hs are drawn without antialiasing, so the Gray8 bytes
                    // stay two-level.
                    paint.StrokeWidth = hs;
                    paint.IsAntialias = false;

                    // Short verticals at the top and bottom edges and two mid-height verticals,
                    // joined by the zigzag diagonals below, trace a repeating hexagon pattern.
                    canvas.DrawLine(x1, y0, x1, y1, paint);
                    canvas.DrawLine(x3, y0, x3, y1, paint);
                    canvas.DrawLine(x5, y0, x5, y1, paint);

                    canvas.DrawLine(x1, y4, x1, y5, paint);
                    canvas.DrawLine(x3, y4, x3, y5, paint);
                    canvas.DrawLine(x5, y4, x5, y5, paint);

                    canvas.DrawLine(x2, y2, x2, y3, paint);
                    canvas.DrawLine(x4, y2, x4, y3, paint);

                    canvas.DrawLine(x1, y1, x2, y2, paint);
                    canvas.DrawLine(x2, y2, x3, y1, paint);
                    canvas.DrawLine(x3, y1, x4, y2, paint);
                    canvas.DrawLine(x4, y2, x5, y1, paint);

                    canvas.DrawLine(x1, y4, x2, y3, paint);
                    canvas.DrawLine(x2, y3, x3, y4, paint);
                    canvas.DrawLine(x3, y4, x4, y3, paint);
                    canvas.DrawLine(x4, y3, x5, y4, paint);

                }
            }
            // Gray8 stores one byte per pixel, so the array is width by height in row order.
            return bi.Bytes;
        }
    }

    public static byte[] RenderHexGrid(int hs2, int hs, out int width, out int height, byte colorBackgroundByte, byte colorEdgeByte)
    {
        int hd = hs2 + hs;
        // This tile is half as wide as RenderHexGridBytes's, hd instead of 2*hd, and the sizes are
        // handed back through the out parameters.
        width = hd;
        height = (int)(3 * hd / Math.Sqrt(3));

        using (SKBitmap bm = new SKBitmap(width, height, SKColorType.Gray8, SKAlphaType.Unpremul))
        {
            using (SKCanvas g = new SKCanvas(bm))
            {
                // The tile is first cleared to the background gray, then the edges are drawn in
                // the edge gray.
                g.Clear(new SKColor(colorBackgroundByte, colorBackgroundByte, colorBackgroundByte));
                // main lines
                float x1 = 0.0f, x3 = 0.5f * width, x5 = width;
                float y0 = 0, y1 = hd / (2 * (float)Math.Sqrt(3)), y2 = 2 * y1, y3 = 4 * y1, y4 = 5 * y1, y5 = 6 * y1;

                using (var p = new SKPaint())
                {
                    p.Style = SKPaintStyle.Stroke;
                    p.Color = new SKColor(colorEdgeByte, colorEdgeByte, colorEdgeByte);
                    p.StrokeWidth = hs;
                    p.IsAntialias = false;

                    // Outer verticals at the top and bottom, one central vertical and four
                    // diagonals form one hexagon period across the tile.
                    g.DrawLine(x1, y0, x1, y1, p);
                    g.DrawLine(x5, y0, x5, y1, p);
                    g.DrawLine(x1, y4, x1, y5, p);
                    g.DrawLine(x5, y4, x5, y5, p);

                    g.DrawLine(x3, y2, x3, y3, p);

                    g.DrawLine(x1, y1, x3, y2, p);
                    g.DrawLine(x3, y2, x5, y1, p);

                    g.DrawLine(x1, y4, x3, y3, p);
                    g.DrawLine(x3, y3, x5, y4, p);
                }
            }
            return bm.Bytes;
        }
    }


    public static byte[] ApplyGaussianBlur(byte[] tri, int width, int height)
    {
        // The input holds one byte per pixel in rows of width; border pixels are never written, so
        // they stay 0 in the output.
        byte[] edgesColor = new byte[tri.Length];
        //for a 3x3 matrix of a pixel in the original image
        for (int x = 1; x < width - 1; x++)
        {
            for (int y = 1; y < height - 1; y++)
            {
                int sum = 0;
                // The 3x3 weights 1-2-1 / 2-4-2 / 1-2-1 add up to 16, so dividing by 16 keeps
                // brightness. Example: a uniform 100 area gives 1600 / 16 = 100.
                sum += tri[((y - 1) * width) + (x - 1)];
                sum += tri[((y - 1) * width) + (x - 0)] * 2;
                sum += tri[((y - 1) * width) + (x + 1)];
                sum += tri[((y - 0) * width) + (x - 1)] * 2;
                sum += tri[((y - 0) * width) + (x - 0)] * 4;
                sum += tri[((y - 0) * width) + (x + 1)] * 2;
                sum += tri[((y + 1) * width) + (x - 1)];
                sum += tri[((y + 1) * width) + (x - 0)] * 2;
                sum += tri[((y + 1) * width) + (x + 1)];
                edgesColor[y * width + x] = (byte)(sum / 16f);
            }
        }
        return edgesColor;
    }

    public static bool IsEdgeEmpty(byte[] bm, int width, int height)
    {
        //check first and last rows
        for (int i = 0; i < width; ++i)
        {
            // The last row is read from the end of the array, which assumes the buffer is exactly
            // width*height bytes.
            if (bm[i] > 0) return false;
            if (bm[bm.Length - 1 - i] > 0) return false;
        }

        //check first and last columns
        for (int j = 0; j < height; ++j)
        {
            // Any nonzero byte on the four borders makes the result false; true means the whole
            // frame is 0.
            if (bm[width * j] > 0) return false;
            if (bm[width * j + width - 1] > 0) return false;
        }
        return true;
    }

    private sealed class TextLine
    {
        /// <summary>
        /// Width is the sum of the word widths plus one word spacing between each pair of words,
        /// and Words and WordWidths are parallel lists kept in the same order.
        /// </summary>
        public float Width;
        public List<string> Words = new List<string>();
        public List<float> WordWidths = new List<float>();
    }
}
