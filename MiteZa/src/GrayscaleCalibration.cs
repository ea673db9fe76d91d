/*
 * Builds and applies a 256-entry grayscale lookup table that remaps pixel values. The constructor
 * reads the on/off flag and a space-separated table string from the print profile, and it switches
 * the filter off unless the string parses into exactly 256 bytes. WriteBytes and WriteBytesRange,
 * the byte-writer overrides, both remap a pixel buffer in place through the table.
 * ExportLookupTable produces a table string in the same format by evaluating a formula for each
 * input from 0 to 255. CreateFilteredBitmap renders a 256-step gray ramp and runs its bytes
 * through the same remapping.
 */
using System;
using MiteZa.fsettings;
using SkiaSharp;

internal sealed class GrayscaleCalibration : ByteWriterBase
{
    /// <summary>
    /// Copied from the machine's pixel counts. CreateFilteredBitmap and RenderGrayscaleStrips take
    /// their own width and height parameters, which shadow these fields.
    /// </summary>
    private int width;
    private int height;
    public bool filterActive;
    /// <summary>
    /// Indexed by input gray level, holding the output level. It stays all zeros until a parse
    /// writes it, and a failed parse may leave the entries before the bad token already
    /// overwritten.
    /// </summary>
    public byte[] filterTable = new byte[256];

    public GrayscaleCalibration(PrintProfile printProfile, Machine machine)
      : base(ResourceStrings.ResourceText255(), true)
    {
        this.width = machine.PixelsX;
        this.height = machine.PixelsY;

        filterActive = printProfile.NonLinearGrayScaleFilterActive;

        // A failed parse turns the filter off even when the profile enables it.
        if (!TryParseFilter(printProfile.NonLinearGrayScaleFilter))
        {
            filterActive = false;
            return;
        }
    }

    public string ExportLookupTable(string gradeString)
    {
        NonLinearFilter config = new NonLinearFilter();
        TemplateRenderer configSerializer = new TemplateRenderer(
            new Type[] { typeof(NonLinearFilter) });

        configSerializer.CompileFormula(gradeString);

        string retVal = string.Empty;

        // For each input the formula is evaluated, clamped to 0..255 and then cast, which
        // truncates: 300.7 gives 255, -4 gives 0 and 127.6 gives 127. The 256 results are joined
        // with spaces, which is the format TryParseFilter accepts.
        for (int idx = 0; idx < 256; ++idx)
        {
            config.Input = idx;
            configSerializer.AddSource(config);
            float value = configSerializer.GetLastValue();
            DebugDraw.LogDebugOutput("value = " + value.ToString());
            byte result = (byte)MathUtil.Clamp(value, 0f, 255f);
            retVal = retVal + result.ToString() + " ";
        }

        retVal = retVal.TrimEnd();

        return retVal;
    }

    public SKBitmap CreateFilteredBitmap(int width, int height)
    {
        byte[] pixels = SkiaHelpers.GetPixelBytes(RenderGrayscaleStrips(width, height), false);
        // The WriteBytes override below ignores its length argument and remaps every byte in the
        // array.
        WriteBytes(pixels, 10000);

        // The remapped bytes become a Gray8 bitmap of the same size as the ramp.
        return SkiaHelpers.CreateBitmapFromBytes(pixels, width, height, SKColorType.Gray8);
    }

    public SKBitmap RenderGrayscaleStrips(int width, int height)
    {
        SKBitmap bitmap = new SKBitmap(width, height, SKColorType.Gray8, SKAlphaType.Unpremul);

        using (var canvas = new SKCanvas(bitmap))
        {
            // The background starts black, so any column the strips miss reads as 0.
            canvas.Clear(SKColors.Black);

            using (SKPaint p = new SKPaint())
            {
                p.IsAntialias = false;
                p.Style = SKPaintStyle.Fill;
                // f is the spacing between strips. For a width of 2560, f is 10 and the lines sit
                // at x = 0, 10, ..., 2550. A stroke 1.1 times f makes neighbouring lines overlap,
                // so no column is left unpainted.
                float f = width / 256.0f;
                p.StrokeWidth = 1.1f * f;
                for (int i = 0; i < 256; i++)
                {
                    byte v = (byte)i;
                    p.Color = new SKColor(v, v, v);
                    canvas.DrawLine(i * f, 0.0f, i * f, height, p);
                }
            }
        }

        return bitmap;
    }

    public bool TryParseFilter(string gamma)
    {
        if (string.IsNullOrEmpty(gamma))
        {
            return false;
        }

        // Only Environment.NewLine is removed, with nothing put in its place, so "12" + NewLine +
        // "34" becomes the single token "1234". Empty entries are dropped, so repeated spaces are
        // harmless, but tabs do not separate values.
        string[] split = gamma.Replace(Environment.NewLine, string.Empty).Split(new Char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);

        if (split.Length != 256)
        {
            return false;
        }

        for (int i = 0; i < 256; i++)
        {
            byte value = 0;
            // byte.TryParse accepts only 0..255, so a token such as "256" or "-1" fails the whole
            // parse.
            if (!byte.TryParse(split[i], out value))
            {
                return false;
            }

            filterTable[i] = value;
        }

        return true;
    }


    public override void WriteBytes(byte[] Bitmap, int length)
    {

        ProcessImageGammaCorrect(Bitmap);
    }

    public override void WriteBytesRange(byte[] Bitmap, int width, int height)
    {
        ProcessImageGammaCorrect(Bitmap);
    }

    /// <summary>
    /// Works in place on the caller's array and does nothing while the filter is inactive.
    /// </summary>
    private void ProcessImageGammaCorrect(byte[] bitmap)
    {
        if (!filterActive)
        {
            return;
        }


        for (int i = 0; i < bitmap.Length; i++)
        {
            // Zero pixels stay zero whatever filterTable[0] holds, so black areas are never
            // lifted. With filterTable[128] = 140, a 128 becomes 140 while a 0 stays 0.
            if (bitmap[i] != 0)
            {
                bitmap[i] = filterTable[bitmap[i]];
            }
        }
    }
}
