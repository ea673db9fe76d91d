/*
 * Rewrites the raw slice levels 0, 255 and 127 in place to the machine's background, model and
 * support colors. This happens only when those colors differ from the defaults and the slice
 * format is none of the four Tiff1 or Bmp1 variants.
 */
using System;
using MiteZa.fsettings;

internal sealed class ByteColorFilter : ByteWriterBase
{
	private byte backgroundColor;

	public bool HasColorOverride;

	private byte modelColor = byte.MaxValue;

	private byte supportColor = 127;

	public ByteColorFilter(PrintProfile profile, Machine machine)
		: base(ResourceStrings.ResourceText255(), true)
	{
		backgroundColor = (byte)Math.Min(Math.Max((int)(byte)machine.InkjetBgColor, 0), 255);
		modelColor = (byte)Math.Min(Math.Max((int)(byte)machine.InkjetModelColor, 0), 255);
		supportColor = (byte)Math.Min(Math.Max((int)(byte)machine.InkjetSupportColor, 0), 255);
		// Example: background 0, support 127 and model 255 give false, so buffers are left as they
		// are; model 200 alone gives true.
		HasColorOverride = (backgroundColor != 0 || supportColor != 127 || modelColor != 255);
		if (machine.SliceFormatId == SliceFormat.Tiff1 || machine.SliceFormatId == SliceFormat.Tiff1_Reversed || machine.SliceFormatId == SliceFormat.Bmp1 || machine.SliceFormatId == SliceFormat.Bmp1_Reversed)
		{
			HasColorOverride = false;
		}
	}

	private void RemapColors(byte[] buffer)
	{
		// Each byte is tested once before being overwritten, so a mapped value is never mapped
		// again; a background color of 255 stays 255 rather than becoming the model color. Values
		// other than 0, 255 and 127 are left as they are.
		for (int i = 0; i < buffer.Length; i++)
		{
			byte b = buffer[i];
			if (b == 0)
			{
				buffer[i] = backgroundColor;
			}
			else if (b == byte.MaxValue)
			{
				buffer[i] = modelColor;
			}
			else if (b == 127)
			{
				buffer[i] = supportColor;
			}
		}
	}

	public override void WriteBytes(byte[] buffer, int length)
	{
		if (HasColorOverride)
		{
			RemapColors(buffer);
		}
	}

	public override void WriteBytesRange(byte[] buffer, int offset, int count)
	{
		if (HasColorOverride)
		{
			RemapColors(buffer);
		}
	}
}
