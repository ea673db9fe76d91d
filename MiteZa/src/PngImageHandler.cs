/*
 * Keeps each layer slice as PNG bytes and converts between them and a one-byte-per-pixel buffer.
 * WriteTo stores the bytes read from a stream, and ReadFrom writes the stored bytes out to a
 * stream. DecodeLayer encodes a pixel buffer as a grayscale, RGB or RGBA PNG, chosen by the
 * exporter's slice format. EncodeLayer reads the stored PNG back into a pixel buffer.
 * GetSlicePlacement reads the PNG header and sets the exporter's slice format to the image's bits
 * per pixel, so later conversions follow the stored image's layout.
 */
using Hjg.Pngcs;
using System;
using System.IO;

internal class PngImageHandler : SliceDataBase
{
    public PngImageHandler(int layerNr, float zMm, float tMm, string name = null) : base(layerNr, zMm, tMm, name)
    {
    }

    public override string ExpandPlaceholders(string text, PrintJob job)
    {
        // Appends a fixed pooled string to the base expansion.
        return base.ExpandPlaceholders(text, job) + StringPool.GetString(313759914);
    }
    protected override ByteSink CreateLayerSlice(SliceRendererBase renderer, SlotPool pool)
    {
        // The cast through object throws InvalidCastException when the renderer is not a
        // SliceExporter; the other methods cast the same way.
        SliceExporter exporter = (SliceExporter)(object)renderer;
        return new PngEncoder(renderer.GetSliceSize(), renderer.GetPixelDensity(), exporter.GetSliceFormat(), exporter.IsMonoScreenXDir());
    }
    public override void WriteTo(Stream stream, SliceRendererBase renderer)
    {
        MemoryStream memoryStream = new MemoryStream();
        try
        {
            // Copies from the stream's current position to its end, so that whole remainder
            // becomes the slice data.
            stream.CopyTo(memoryStream);
            byte[] buffer = memoryStream.ToArray();
            SetSliceData(buffer);
        }
        finally
        {
            memoryStream.Dispose();
        }
    }
    public override void ReadFrom(Stream stream, SliceRendererBase renderer)
    {
        byte[] array = GetSliceData();
        stream.Write(array, 0, GetSliceData().Length);
    }
    public override byte[] EncodeLayer(SliceRendererBase renderer, byte[] pixels = null)
    {
        SliceExporter exporter = (SliceExporter)(object)renderer;
        MemoryStream memoryStream = new MemoryStream(GetSliceData());
        try
        {
            PngReader pngReader = new PngReader(memoryStream);
            ImageInfo imgInfo = pngReader.ImgInfo;
            int cols = imgInfo.Cols;
            int rows = imgInfo.Rows;
            if (pixels == null)
            {
                // Sized Start times End of the slice size, so 1440 by 2560 gives 3,686,400 bytes;
                // a buffer passed in is used as given.
                pixels = new byte[exporter.GetSliceSize().Start * exporter.GetSliceSize().End];
            }
            // Bytes per PNG row are the slice format divided by 8, times the columns: 24 bits and
            // 1280 columns give 3840.
            byte[] rowBuffer = new byte[exporter.GetSliceFormat() / 8 * cols];
            for (int row = 0; row < rows; row++)
            {
                pngReader.ReadRowByte(rowBuffer, row);
                if (exporter.GetSliceFormat() == 8)
                {
                    Array.Copy(rowBuffer, 0, pixels, row * cols, rowBuffer.Length);
                }
                else if (exporter.GetSliceFormat() == 24)
                {
                    // In this mode every colour byte is a separate pixel. The whole RGB row is
                    // copied at row times Start, so a 1280-column PNG fills 3840 pixels per row,
                    // matching DecodeLayer, which divides Start by 3.
                    if (exporter.IsMonoScreenXDir())
                    {
                        Array.Copy(rowBuffer, 0, pixels, row * exporter.GetSliceSize().Start, rowBuffer.Length);
                    }
                    else
                    {
                        // Otherwise only the first byte of each three-byte pixel is kept, one
                        // output pixel per PNG column.
                        int column = 0;
                        for (int i = 0; i < rowBuffer.Length; i += 3)
                        {
                            pixels[row * cols + column] = rowBuffer[i];
                            column++;
                        }
                    }
                }
                else if (exporter.GetSliceFormat() == 32)
                {
                    // Only the first byte of each four-byte pixel is kept; the other three are
                    // dropped.
                    int column = 0;
                    for (int j = 0; j < rowBuffer.Length; j += 4)
                    {
                        pixels[row * cols + column] = rowBuffer[j];
                        column++;
                    }
                }
            }
            pngReader.End();
            return pixels;
        }
        finally
        {
            memoryStream.Dispose();
        }
    }
    public override void DecodeLayer(byte[] pixels, SliceRendererBase renderer)
    {
        ImageInfo imageInfo;
        byte[] buffer;
        int row;
        SliceExporter exporter = (SliceExporter)(object)renderer;
        int cols = exporter.GetSliceSize().Start;
        // In mono-screen mode three pixel bytes make one RGB column, so a Start of 3840 gives a
        // 1280-column PNG.
        if (exporter.IsMonoScreenXDir())
        {
            cols /= 3;
        }
        int rows;
        rows = exporter.GetSliceSize().End;
        int num2, num3, num4;
        int num5;
        byte b;
        byte b2;
        MemoryStream memoryStream = new MemoryStream();
        try
        {
            // The arguments are bit depth, alpha, grayscale and indexed: 8-bit gray by default,
            // RGB for 24 and RGBA for 32.
            imageInfo = new ImageInfo(cols, rows, 8, false, true, false);
            if (exporter.GetSliceFormat() == 24)
            {
                imageInfo = new ImageInfo(cols, rows, 8, false, false, false);
            }
            else if (exporter.GetSliceFormat() == 32)
            {
                imageInfo = new ImageInfo(cols, rows, 8, true, false, false);
            }
            PngWriter pngWriter = new PngWriter(memoryStream, imageInfo);
            buffer = new byte[exporter.GetSliceFormat() / 8 * cols];
            row = 0;
            
            while (row < rows)
            {
                if (exporter.GetSliceFormat() == 8)
                {
                    Array.Copy(pixels, row * cols, buffer, 0, buffer.Length);
                }
                else if (exporter.GetSliceFormat() == 24)
                {
                    if (exporter.IsMonoScreenXDir())
                    {
                        Array.Copy(pixels, row * exporter.GetSliceSize().Start, buffer, 0, buffer.Length);
                    }
                    else
                    {
                        b = 0;
                        num4 = 0;
                        num2 = 0;
                        while (num2 < cols)
                        {
                            
                            // The gray byte is repeated into red, green and blue, so the RGB image
                            // shows the same value.
                            b = pixels[row * cols + num2];
                            buffer[num4] = b;
                            buffer[num4 + 1] = b;
                            buffer[num4 + 2] = b;
                            num4 += 3;
                            num2++;
                        }
                    }
                }
                else if (exporter.GetSliceFormat() == 32)
                {
                    b2 = 0;
                    num5 = 0;
                    num3 = 0;
                    while (num3 < cols)
                    {
                        b2 = pixels[row * cols + num3];
                        buffer[num5] = b2;
                        buffer[num5 + 1] = b2;
                        buffer[num5 + 2] = b2;
                        // Alpha is set to 255, so every written pixel is fully opaque.
                        buffer[num5 + 3] = byte.MaxValue;
                        num5 += 4;
                        num3++;
                    }
                }
                pngWriter.WriteRowByte(buffer, row);
                row++;
            }
            // End finishes the image before the bytes are taken, so the stored data holds the
            // complete PNG.
            pngWriter.End();
            SetSliceData(memoryStream.ToArray());
        }
        finally
        {
            memoryStream.Dispose();
        }
    }
    public override Tuple<Vector2, IntRange> GetSlicePlacement(SliceRendererBase renderer)
    {
        SliceExporter exporter = (SliceExporter)(object)renderer;
        MemoryStream memoryStream = new MemoryStream(GetSliceData());
        try
        {
            ImageInfo imageInfo = new PngReader(memoryStream).ImgInfo;
            int cols = imageInfo.Cols;
            int rows = imageInfo.Rows;
            IntRange item = new IntRange(cols, rows);
            // Returns the machine's X and Y size together with the PNG's columns and rows; no
            // pixel rows are read.
            Vector2 item2 = new Vector2(PrintSession.GetCurrentMachine().SizeX, PrintSession.GetCurrentMachine().SizeY);
            // Later calls then use the stored image's bits per pixel: 8 for gray, 24 for RGB and
            // 32 for RGBA at 8-bit depth.
            exporter.SetSliceFormat(imageInfo.BitspPixel);
            return new Tuple<Vector2, IntRange>(item2, item);
        }
        finally
        {
            memoryStream.Dispose();
        }
    }
}
