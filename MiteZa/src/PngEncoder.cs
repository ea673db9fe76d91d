/*
 * Builds a PNG in memory one row at a time using the Pngcs PngWriter. Callers fill sampleRow with
 * WriteFill and WriteSpan between BeginRow and EndRow. EndRow runs the binary-mode filters,
 * converts the row to the output pixel format and emits it at currentRow. Finish pads the
 * remaining rows and ends the image, after which GetData returns the bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;

internal sealed class PngEncoder : ByteSink
{
	private int width;

	private int height;

	private List<ByteWriterBase> filterList;

	private int filterStep;

	/// <summary>
	/// Holds the row being assembled, one byte per input sample, or three per pixel for interleaved
	/// RGB. Fills, spans and filters all write into it.
	/// </summary>
	private byte[] sampleRow;

	private byte[] outputRow;

	private MemoryStream stream;

	private Hjg.Pngcs.PngWriter pngWriter;

	private bool rgbInput;

	private int currentRow;

	private int bitsPerPixel = 8;

	public int Width()
	{
		return width;
	}

	private void SetWidth(int value)
	{
		width = value;
	}

	public int Height()
	{
		return height;
	}

	private void SetHeight(int value)
	{
		height = value;
	}

	/// <summary>
	/// Aliases: EndRow is FilterRow, Columns and GetRowCount are the width and height, and Entries
	/// and Cursor are the filter list and step.
	/// </summary>
	public List<ByteWriterBase> Entries() => FilterList();
	public void Entries(List<ByteWriterBase> value) => FilterList(value);
	public int Columns() => Width();
	public int GetRowCount() => Height();
	public int Cursor() => FilterStep();
	public void Cursor(int value) => FilterStep(value);
	public void EndRow(int row) => FilterRow(row);

	public bool IsAntialiased()
	{
		return true;
	}

	public List<ByteWriterBase> FilterList()
	{
		return filterList;
	}

	public void FilterList(List<ByteWriterBase> value)
	{
		filterList = value;
	}

	public int FilterStep()
	{
		return filterStep;
	}

	public void FilterStep(int value)
	{
		filterStep = value;
	}

	/// <summary>
	/// Discards anything already in sampleRow and emits blank rows up to, but not including, row.
	/// For example, with currentRow 3, BeginRow(6) emits rows 3, 4 and 5. It then leaves a cleared
	/// buffer for the new row.
	/// </summary>
	public void BeginRow(int row)
	{
		Array.Clear(sampleRow, 0, sampleRow.Length);
		WriteRowsUntil(row);
		Array.Clear(sampleRow, 0, sampleRow.Length);
	}

	private void WriteRowsUntil(int row)
	{
		if (row > currentRow)
		{
			// The loop ends because each FilterRow emits one row and increments currentRow.
			while (currentRow < row)
			{
				Array.Clear(sampleRow, 0, sampleRow.Length);
				FilterRow(currentRow);
			}
		}
	}

	/// <summary>
	/// The row emitted is always the one at currentRow.
	/// </summary>
	public void FilterRow(int row)
	{
		Width();
		ClearOutputRow();
		if (FilterList() != null)
		{
			foreach (ByteWriterBase filter in FilterList())
			{
				if (!filter.isBinaryMode)
				{
					continue;
				}
				filter.WriteBytesRange(sampleRow, currentRow, FilterStep() + 1);
			}
		}
		WriteRow();
	}

	/// <summary>
	/// Pads with blank rows up to Height, then ends the PNG, so GetData afterwards yields a
	/// complete image.
	/// </summary>
	public void Finish()
	{
		WriteRowsUntil(Height());
		pngWriter.End();
	}

	public void Release(SlotPool pool, int progress)
	{
	}

	/// <summary>
	/// 8-bit output copies gray directly. 24-bit output copies interleaved RGB as is, or repeats
	/// each gray byte into R, G and B. 32-bit output repeats gray into RGB and sets alpha to 255.
	/// </summary>
	private void WriteRow()
	{
		if (bitsPerPixel == 8)
		{
			Array.Copy(sampleRow, outputRow, sampleRow.Length);
		}
		else if (bitsPerPixel == 24)
		{
			if (rgbInput)
			{
				Array.Copy(sampleRow, outputRow, sampleRow.Length);
			}
			else
			{
				int offset = 0;
				byte value = 0;
				for (int i = 0; i < sampleRow.Length; i++)
				{
					value = sampleRow[i];
					outputRow[offset] = value;
					outputRow[offset + 1] = value;
					outputRow[offset + 2] = value;
					offset += 3;
				}
			}
		}
		else if (bitsPerPixel == 32)
		{
			int offset = 0;
			byte value = 0;
			for (int i = 0; i < sampleRow.Length; i++)
			{
				value = sampleRow[i];
				outputRow[offset] = value;
				outputRow[offset + 1] = value;
				outputRow[offset + 2] = value;
				outputRow[offset + 3] = byte.MaxValue;
				offset += 4;
			}
		}
		pngWriter.WriteRowByte(outputRow, currentRow);
		currentRow++;
	}

	private void ClearOutputRow()
	{
		// For RGBA, the cleared state is opaque black, not all zero.
		if (bitsPerPixel == 32)
		{
			int offset = 0;
			int i = 0;
			while (i < outputRow.Length / 4)
			{
				outputRow[offset] = 0;
				outputRow[offset + 1] = 0;
				outputRow[offset + 2] = 0;
				outputRow[offset + 3] = byte.MaxValue;
				offset += 4;
				i++;
			}
		}
		else
		{
			Array.Clear(outputRow, 0, outputRow.Length);
		}
	}

	public byte[] GetData()
	{
		byte[] result = stream.ToArray();
		stream.Close();
		return result;
	}

	/// <summary>
	/// Fills startX..endX inclusive, so start 10 and end 12 gives 3 pixels; endX must be at least
	/// startX. Overlay turns any lit value into 127 and writes only into pixels still 0, so earlier
	/// content wins. Each lit pixel adds 1 to pixelCount and adds the sample, which is 127 in
	/// overlay mode, to intensitySum.
	/// </summary>
	public void WriteFill(int startX, int row, int endX, byte value, bool overlay, ref long pixelCount, ref long intensitySum)
	{
		int remaining = endX - startX + 1;
		int x = startX;
		byte sample = PixelPacking.ScaleByte(value);
		long litIncrement = 0L;
		if (sample > 0)
		{
			litIncrement = 1L;
		}
		if (overlay)
		{
			if (sample > 0)
			{
				sample = 127;
			}
			do
			{
				if (sampleRow[x] == 0 && sample == 127)
				{
					sampleRow[x] = sample;
				}
				x++;
				pixelCount += litIncrement;
				intensitySum += sample;
			}
			while (--remaining != 0);
		}
		else
		{
			do
			{
				sampleRow[x] = sample;
				x++;
				pixelCount += litIncrement;
				intensitySum += sample;
			}
			while (--remaining != 0);
		}
	}

	/// <summary>
	/// Copies count scaled samples, and count must be at least one. Unlike WriteFill, overlay mode
	/// here counts the scaled value before reducing it to 127.
	/// </summary>
	public void WriteSpan(int startX, int row, int count, byte[] source, int sourceOffset, bool overlay, ref long pixelCount, ref long intensitySum)
	{
		int x = startX;
		if (overlay)
		{
			do
			{
				byte sample = PixelPacking.ScaleByte(source[sourceOffset]);
				if (sample > 0)
				{
					pixelCount++;
				}
				intensitySum += sample;
				if (sample > 0)
				{
					sample = 127;
				}
				if (sampleRow[x] == 0 && sample == 127)
				{
					sampleRow[x] = sample;
				}
				x++;
				sourceOffset++;
			}
			while (--count != 0);
		}
		else
		{
			do
			{
				byte sample2 = PixelPacking.ScaleByte(source[sourceOffset]);
				if (sample2 > 0)
				{
					pixelCount++;
				}
				intensitySum += sample2;
				sampleRow[x] = sample2;
				x++;
				sourceOffset++;
			}
			while (--count != 0);
		}
	}

	private void ReleaseBuffers()
	{
		if (outputRow != null)
		{
			outputRow = null;
		}
		if (sampleRow != null)
		{
			sampleRow = null;
		}
	}

	public PngEncoder(IntRange size, Vector2 resolution, int pixelBits, bool interleavedRgb)
		: this(size.Start, size.End, resolution.VectorX, resolution.VectorY, pixelBits, interleavedRgb)
	{
	}

	public PngEncoder(int lineWidth, int lineCount, float scaleX, float scaleY, int pixelBits, bool interleavedRgb)
	{
		// sampleRow keeps the raw line length, while width becomes a pixel count. For example, 300
		// interleaved bytes give width 100, and at 24 bits outputRow is 300 bytes, so a straight
		// copy fits.
		sampleRow = new byte[lineWidth];
		if (interleavedRgb)
		{
			lineWidth /= 3;
		}
		SetWidth(lineWidth);
		SetHeight(lineCount);
		rgbInput = interleavedRgb;
		bitsPerPixel = pixelBits;
		outputRow = new byte[pixelBits / 8 * lineWidth];
		stream = new MemoryStream();
		// The flags are alpha, grayscale and indexed. The default is 8-bit grayscale, 24 bits
		// gives RGB and 32 bits gives RGBA, all at 8 bits per channel.
		Hjg.Pngcs.ImageInfo imgInfo = new Hjg.Pngcs.ImageInfo(lineWidth, lineCount, 8, false, true, false);
		if (pixelBits == 24)
		{
			imgInfo = new Hjg.Pngcs.ImageInfo(lineWidth, lineCount, 8, false, false, false);
		}
		else if (pixelBits == 32)
		{
			imgInfo = new Hjg.Pngcs.ImageInfo(lineWidth, lineCount, 8, true, false, false);
		}
		pngWriter = new Hjg.Pngcs.PngWriter(stream, imgInfo);
	}
}
