/*
 * Writes an image as a single-strip, LZW-compressed TIFF into memory, one row at a time. Each row
 * is built as one byte per pixel in rowPixelsVirtual by WriteFill, WriteSpan and binary-mode scan
 * runs. WriteRow then converts it to a scanline that is either packed one bit per pixel or kept
 * one byte per pixel, and may be inverted. currentTIFFLine counts the rows written so far.
 * BeginRow and Finish pad the gaps with blank rows. Finish must run before GetData, because
 * disposing the Tiff is what completes the stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BitMiracle.LibTiff.Classic;

sealed class TiffBitmapWriter : ByteSink
{
    private int width;

    private int height;

    private List<ByteWriterBase> scanRuns;

    private int rowLeft;

    /// <summary>
    /// Holds one byte of coverage per pixel for the row being built; it is cleared between rows.
    /// </summary>
    private byte[] rowPixelsVirtual;

    /// <summary>
    /// The encoded scanline passed to LibTiff, sized (width + 7) / 8 bytes when packing bits (10
    /// pixels give 2 bytes) and width bytes otherwise.
    /// </summary>
    private byte[] rowBits;

    private bool isNegative;

    private MemoryStream memStream;

    private Tiff tiff;

    /// <summary>
    /// Passed as BITSPERSAMPLE; a value of 1 selects packed bilevel rows, and any other value
    /// writes one byte per pixel.
    /// </summary>
    private int pixelByteDepth;

    private int currentTIFFLine;

    private byte binaryPixelThreshold = 127;

    private byte binaryPixelColor = 255;

    public TiffBitmapWriter(int width, int height, float resX, float resY, int pixelByteDepth)
    {
        this.pixelByteDepth = pixelByteDepth;
        SetWidth(width);
        SetHeight(height);
        rowPixelsVirtual = new byte[width];
        if (pixelByteDepth == 1)
        {
            rowBits = new byte[(width + 7) / 8];
        }
        else
        {
            rowBits = new byte[width];
        }
        memStream = new MemoryStream();
        tiff = Tiff.ClientOpen(StringPool.GetString(313769038), "w", memStream, new TiffStream());
        tiff.SetField(TiffTag.IMAGEWIDTH, ImageWidth);
        tiff.SetField(TiffTag.IMAGELENGTH, ImageHeight);
        tiff.SetField(TiffTag.COMPRESSION, Compression.LZW);
        tiff.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISBLACK);
        // Setting rows-per-strip to the full height stores the whole image as one strip.
        tiff.SetField(TiffTag.ROWSPERSTRIP, ImageHeight);
        tiff.SetField(TiffTag.XRESOLUTION, resX);
        tiff.SetField(TiffTag.YRESOLUTION, resY);
        tiff.SetField(TiffTag.SUBFILETYPE, 0);
        tiff.SetField(TiffTag.BITSPERSAMPLE, pixelByteDepth);
        tiff.SetField(TiffTag.FILLORDER, FillOrder.MSB2LSB);
        tiff.SetField(TiffTag.ORIENTATION, BitMiracle.LibTiff.Classic.Orientation.TOPLEFT);
        tiff.SetField(TiffTag.SAMPLESPERPIXEL, 1);
        tiff.SetField(TiffTag.GROUP4OPTIONS, 0);
        tiff.SetField(TiffTag.RESOLUTIONUNIT, ResUnit.INCH);
        tiff.SetField(TiffTag.PLANARCONFIG, PlanarConfig.CONTIG);
    }

    /// <summary>
    /// The Start of the size range is used as the width and its End as the height.
    /// </summary>
    public TiffBitmapWriter(IntRange size, Vector2 resolution, bool negative, int resultPixelByteDepth) : this(size.Start, size.End, resolution.VectorX, resolution.VectorY, resultPixelByteDepth)
    {
        isNegative = negative;
        if (isNegative)
        {
            binaryPixelThreshold = 127;
            binaryPixelColor = 0;
        }
        else
        {
            binaryPixelThreshold = 127;
            binaryPixelColor = 255;
        }
    }

    public int ImageWidth
    {
        get
        {
            return width;
        }
    }

    private void SetWidth(int width_)
    {
        width = width_;
    }

    public int ImageHeight
    {
        get
        {
            return height;
        }
    }

    private void SetHeight(int height_)
    {
        height = height_;
    }

    public List<ByteWriterBase> Entries() => ScanRuns;
    public void Entries(List<ByteWriterBase> value) => ScanRuns = value;
    public bool IsAntialiased() => CanWrite;
    public int Columns() => ImageWidth;
    public int GetRowCount() => ImageHeight;
    public int Cursor() => RowIndex;
    public void Cursor(int value) => RowIndex = value;
    /// <summary>
    /// EndRow forwards to WriteRow; the row number actually written comes from currentTIFFLine, not
    /// from the argument.
    /// </summary>
    public void EndRow(int rowIndex) => WriteRow(rowIndex);

    public bool CanWrite
    {
        get
        {
            return true;
        }
    }

    public List<ByteWriterBase> ScanRuns
    {
        get
        {
            return scanRuns;
        }
        set
        {
            scanRuns = value;
        }
    }

    public int RowIndex
    {
        get
        {
            return rowLeft;
        }
        set
        {
            rowLeft = value;
        }
    }

    public void BeginRow(int rowIndex)
    {
        // The row is cleared again after padding, because the padding rows run scan runs that
        // write into the same buffer.
        Array.Clear(rowPixelsVirtual, 0, rowPixelsVirtual.Length);
        FillEmptyLines(rowIndex);
        Array.Clear(rowPixelsVirtual, 0, rowPixelsVirtual.Length);
    }

    public void WriteRow(int rowIndex)
    {
        int imageWidth = ImageWidth;
        // Starts the scanline from the background value: all bits set in negative mode and all
        // clear otherwise.
        ResetRowBits();
        if (ScanRuns != null)
        {
            foreach (ByteWriterBase scanRun in ScanRuns)
            {
                if (scanRun.isBinaryMode)
                {
                    // Binary-mode scan runs draw into the shared row buffer before it is encoded,
                    // using currentTIFFLine and RowIndex + 1 as their range.
                    scanRun.WriteBytesRange(rowPixelsVirtual, currentTIFFLine, RowIndex + 1);
                }
            }
        }
        if (pixelByteDepth == 1)
        {
            if (isNegative)
            {
                for (int i = 0; i < imageWidth; i++)
                {
                    // Bits are packed most significant first, matching FillOrder MSB2LSB; for
                    // example, pixel 9 uses byte 1 with mask 0x40.
                    byte mask = (byte)(128 >> i % 8);
                    // A pixel of 127 or more counts as set; in negative mode that clears its bit
                    // on the all-ones background.
                    if (rowPixelsVirtual[i] >= 127)
                    {
                        rowBits[i / 8] &= (byte)~mask;
                    }
                }
            }
            else
            {
                for (int i = 0; i < imageWidth; i++)
                {
                    if (rowPixelsVirtual[i] >= 127)
                    {
                        rowBits[i / 8] |= (byte)(128 >> i % 8);
                    }
                }
            }
        }
        else if (isNegative)
        {
            for (int i = 0; i < imageWidth; i++)
            {
                // Inverts every byte in negative mode; for example, a coverage value of 200 is
                // written as 55.
                rowBits[i] = (byte)~rowPixelsVirtual[i];
            }
        }
        else
        {
            Array.Copy(rowPixelsVirtual, rowBits, rowPixelsVirtual.Length);
        }
        tiff.WriteScanline(rowBits, currentTIFFLine);
        currentTIFFLine++;
    }

    public void Finish()
    {
        // Pads the remaining rows up to the image height before disposing, which flushes the TIFF
        // into memStream.
        FillEmptyLines(ImageHeight);
        tiff.Dispose();
    }

    private void FillEmptyLines(int rowIndex)
    {
        if (rowIndex > currentTIFFLine)
        {
            ResetRowBits();
            // The loop ends because each WriteRow advances currentTIFFLine.
            while (currentTIFFLine < rowIndex)
            {
                Array.Clear(rowPixelsVirtual, 0, rowPixelsVirtual.Length);
                WriteRow(currentTIFFLine);
            }
        }
    }

    private void ResetRowBits()
    {
        byte b = (byte)(isNegative ? 255 : 0);
        for (int i = 0; i < rowBits.Length; i++)
        {
            rowBits[i] = b;
        }
    }

    public byte[] GetData()
    {
        byte[] result = memStream.ToArray();
        memStream.Close();
        return result;
    }

    /// <summary>
    /// Covers pixels from left to right inclusive; for example, 3 to 5 gives 3 pixels. Right must
    /// be at least left for the do-while count to reach zero. totalOreness gains 1 per pixel when
    /// the scaled value is nonzero, and totalPixels gains the value itself.
    /// </summary>
    public void WriteFill(int leftTiffX, int rowIndex, int rightTiffX, byte oreness, bool sampleMyOwnPixels, ref long totalOreness, ref long totalPixels)
    {
        int num = rightTiffX - leftTiffX + 1;
        int num2 = leftTiffX;
        byte b = PixelPacking.ScaleByte(oreness);
        long num3 = 0L;
        if (b > 0)
        {
            num3 = 1L;
        }
        // In this mode any nonzero value becomes 127 and is written only into pixels that are
        // still 0, so earlier writes are kept; the totals use 127 per pixel.
        if (sampleMyOwnPixels)
        {
            if (b > 0)
            {
                b = 127;
            }
            do
            {
                if (rowPixelsVirtual[num2] == 0 && b == 127)
                {
                    rowPixelsVirtual[num2] = b;
                }
                num2++;
                totalOreness += num3;
                totalPixels += b;
            }
            while (--num != 0);
        }
        else
        {
            do
            {
                rowPixelsVirtual[num2] = b;
                totalOreness += num3;
                totalPixels += b;
                num2++;
            }
            while (--num != 0);
        }
    }

    /// <summary>
    /// Reads count source bytes starting at row[start]; count must be at least 1.
    /// </summary>
    public void WriteSpan(int leftTiffX, int rowIndex, int count, byte[] row, int start, bool sampleMyOwnPixels, ref long totalOreness, ref long totalPixels)
    {
        int num = count;
        int num2 = leftTiffX;
        if (sampleMyOwnPixels)
        {
            do
            {
                byte b = PixelPacking.ScaleByte(row[start]);
                if (b > 0)
                {
                    totalOreness++;
                }
                // Here the totals use the scaled value before it is clamped to 127, unlike
                // WriteFill, which adds the clamped value.
                totalPixels += b;
                if (b > 0)
                {
                    b = 127;
                }
                if (rowPixelsVirtual[num2] == 0 && b == 127)
                {
                    rowPixelsVirtual[num2] = b;
                }
                num2++;
                start++;
            }
            while (--num != 0);
            return;
        }
        do
        {
            byte b2 = PixelPacking.ScaleByte(row[start]);
            rowPixelsVirtual[num2] = b2;
            if (b2 > 0)
            {
                totalOreness++;
            }
            totalPixels += b2;
            num2++;
            start++;
        }
        while (--num != 0);
    }

    /// <summary>
    /// Has no effect for this writer.
    /// </summary>
    public void Release(SlotPool slotPool, int index)
    {
    }
}
