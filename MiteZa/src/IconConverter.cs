using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using SkiaSharp;

/// <summary>
/// The WinForms file store: window icons and cursors from Skia bitmaps, file icons, file listing
/// and deletion. Cursors are built as an in-memory .cur image so the hotspot is kept.
/// </summary>
internal sealed class IconConverter : IFileStore
{
    public static System.Drawing.Icon ToIcon(SKBitmap bitmap)
    {
        if (bitmap == null)
        {
            return null;
        }
        using (MemoryStream stream = new MemoryStream(BuildIconImage(bitmap, 1, 0, 0)))
        {
            return new System.Drawing.Icon(stream);
        }
    }

    /// <summary>
    /// Returns the icon the system shows for the file, or null when the file is missing.
    /// </summary>
    public SKBitmap LoadImage(string path)
    {
        if (string.IsNullOrEmpty(path) || !File.Exists(path))
        {
            return null;
        }
        using (System.Drawing.Icon icon = System.Drawing.Icon.ExtractAssociatedIcon(path))
        {
            return icon.IconToSkBitmap(icon.Width);
        }
    }

    public List<string> ListFiles(string folder)
    {
        if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
        {
            return new List<string>();
        }
        return new List<string>(Directory.GetFiles(folder));
    }

    /// <summary>
    /// The WinForms host can run the external tools beside the program.
    /// </summary>
    public bool Exists()
    {
        return true;
    }

    public void DeleteFile(string path)
    {
        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }

    /// <summary>
    /// Makes a cursor from the bitmap with its hotspot at (x, y).
    /// </summary>
    public object CropImage(SKBitmap image, int x, int y)
    {
        // Mono's cursor reader takes only palette cursors and fails on this 32-bit one: the plain
        // cross cursor stands in there.
        try { return new Cursor(new MemoryStream(BuildIconImage(image, 2, x, y))); }
        catch (IndexOutOfRangeException) { return Cursors.Cross; }
    }

    /// <summary>
    /// Empty when the brand enables the format; otherwise the format's name, which callers show as
    /// a warning.
    /// </summary>
    public string GetFormatName(MiteZa.fsettings.SliceFormat format)
    {
        return UiTheme.sliceFormats.Contains(format) ? string.Empty : format.ToString();
    }

    /// <summary>
    /// One-image .ico (type 1) or .cur (type 2) file with a 32-bit bottom-up bitmap and an empty AND
    /// mask; for a cursor the two entry fields after the colour count hold the hotspot.
    /// </summary>
    private static byte[] BuildIconImage(SKBitmap source, short type, int hotX, int hotY)
    {
        int width = Math.Min(source.Width, 256);
        int height = Math.Min(source.Height, 256);
        int maskStride = ((width + 31) / 32) * 4;
        int imageSize = 40 + width * height * 4 + maskStride * height;
        using (MemoryStream stream = new MemoryStream())
        using (BinaryWriter writer = new BinaryWriter(stream))
        {
            writer.Write((short)0);
            writer.Write(type);
            writer.Write((short)1);
            writer.Write((byte)(width == 256 ? 0 : width));
            writer.Write((byte)(height == 256 ? 0 : height));
            writer.Write((byte)0);
            writer.Write((byte)0);
            writer.Write((short)(type == 2 ? hotX : 1));
            writer.Write((short)(type == 2 ? hotY : 32));
            writer.Write(imageSize);
            writer.Write(6 + 16);
            writer.Write(40);
            writer.Write(width);
            writer.Write(height * 2);
            writer.Write((short)1);
            writer.Write((short)32);
            writer.Write(0);
            writer.Write(width * height * 4 + maskStride * height);
            writer.Write(0);
            writer.Write(0);
            writer.Write(0);
            writer.Write(0);
            for (int row = height - 1; row >= 0; row--)
            {
                for (int column = 0; column < width; column++)
                {
                    SKColor color = source.GetPixel(column, row);
                    writer.Write(color.Blue);
                    writer.Write(color.Green);
                    writer.Write(color.Red);
                    writer.Write(color.Alpha);
                }
            }
            writer.Write(new byte[maskStride * height]);
            writer.Flush();
            return stream.ToArray();
        }
    }
}
