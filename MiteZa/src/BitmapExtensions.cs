/*
 * Converts images and colors between System.Drawing and SkiaSharp, and fills rounded rectangles on
 * a GDI+ Graphics. Going to Skia, an icon is first rendered to a Bitmap at the requested size,
 * then ImageToSkBitmap reads its pixels through BitmapToBytes as a packed byte array with no row
 * padding and hands them to SkiaHelpers.CreateBitmapFromBytes. Going back, the Skia bitmap is
 * encoded to PNG and decoded by GDI+. FillRoundedRect builds its outline with
 * CreateRoundedRectPath, which uses CreateCapsulePath when the corners would meet.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using SkiaSharp;

public static class BitmapExtensions
{
	public static SKBitmap IconToSkBitmap(this System.Drawing.Icon icon, int size)
	{
		// Asks for a size-by-size version of the icon; the temporary Bitmap can be disposed on
		// return because BitmapToBytes has already copied its pixels out.
		using (System.Drawing.Bitmap bitmap = new System.Drawing.Icon(icon, new System.Drawing.Size(size, size)).ToBitmap())
		{
			return ImageToSkBitmap(bitmap, false);
		}
	}

	public static SKBitmap ImageToSkBitmap(this System.Drawing.Image image, bool grayscale)
	{
		if (image == null)
		{
			return null;
		}
		// A 24bpp image has three bytes per pixel, so it is redrawn into a 32bpp ARGB bitmap first
		// to give four bytes per pixel, matching the 32-bit platform color type passed to Skia.
		if (image.PixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb)
		{
			using (System.Drawing.Bitmap converted = new System.Drawing.Bitmap(image.Width, image.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
			{
				using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(converted))
				{
					Rectangle destRect = new Rectangle(0, 0, image.Width, image.Height);
					Rectangle srcRect = new Rectangle(0, 0, image.Width, image.Height);
					graphics.DrawImage(image, destRect, srcRect, GraphicsUnit.Pixel);
				}
				return SkiaHelpers.CreateBitmapFromBytes(BitmapToBytes(converted, false), image.Width, image.Height, new System.Nullable<SKColorType>(SKImageInfo.PlatformColorType));
			}
		}
		// Any other format is read as it is; the cast throws InvalidCastException if the image is
		// not a Bitmap.
		return SkiaHelpers.CreateBitmapFromBytes(BitmapToBytes((System.Drawing.Bitmap)image, false), image.Width, image.Height, new System.Nullable<SKColorType>(SKImageInfo.PlatformColorType));
	}

	public static byte[] BitmapToBytes(System.Drawing.Bitmap bitmap, bool singleChannel)
	{
		int height = bitmap.Height;
		int width = bitmap.Width;
		BitmapData bitmapData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, bitmap.PixelFormat);
		int stride = bitmapData.Stride;
		// Derived from the stride, so rows must not carry padding for this to hold; a 32bpp bitmap
		// 100 pixels wide has stride 400, giving 4.
		int bytesPerPixel = stride / width;
		byte[] pixels = new byte[width * height * bytesPerPixel];
		byte[] row = new byte[width * bytesPerPixel];
		for (int y = 0; y < height; y++)
		{
			// Each row starts stride bytes after the last, but only width times bytesPerPixel
			// bytes are copied, so the result is tightly packed.
			IntPtr source = bitmapData.Scan0 + bitmapData.Stride * y;
			System.Runtime.InteropServices.Marshal.Copy(source, row, 0, row.Length);
			Array.Copy(row, 0, pixels, y * width * bytesPerPixel, row.Length);
		}
		bitmap.UnlockBits(bitmapData);
		// In single-channel mode only the first byte of each pixel is kept, which is blue in a
		// 32bpp ARGB bitmap's memory order.
		if (!singleChannel)
		{
			return pixels;
		}
		byte[] channel = new byte[width * height];
		for (int x = 0; x < width; x++)
		{
			for (int y = 0; y < height; y++)
			{
				// This indexes the packed array with its own row length of width times bytes per
				// pixel.
				int sourceIndex = x * bytesPerPixel + y * width * bytesPerPixel;
				int targetIndex = x + y * width;
				// With width 4 and 4 bytes per pixel, pixel (1,2) reads index 1*4+2*16=36 and
				// writes index 1+2*4=9.
				channel[targetIndex] = pixels[sourceIndex];
			}
		}
		return channel;
	}

	public static System.Drawing.Bitmap SkBitmapToBitmap(this SKBitmap bitmap)
	{
		if (bitmap == null)
		{
			return null;
		}
		using (MemoryStream memoryStream = new MemoryStream())
		{
			bitmap.Encode(memoryStream, SKEncodedImageFormat.Png, 100);
			// Rewinds the stream so decoding starts at the PNG header that Encode just wrote.
			memoryStream.Position = 0L;
			using (System.Drawing.Image decoded = System.Drawing.Image.FromStream(memoryStream))
			{
				// GDI+ needs the source stream open for the life of an image loaded from it, so a
				// copy is returned and both the stream and the decoded image can be disposed.
				return new System.Drawing.Bitmap(decoded);
			}
		}
	}

	public static SKColor ToSkColor(this System.Drawing.Color color)
	{
		return new SKColor(color.R, color.G, color.B, color.A);
	}

	public static System.Drawing.Color ToColor(this SKColor color)
	{
		// FromArgb takes alpha first, while the SKColor constructor above takes it last.
		return System.Drawing.Color.FromArgb(color.Alpha, color.Red, color.Green, color.Blue);
	}

	private static GraphicsPath CreateRoundedRectPath(this System.Drawing.Graphics graphics, RectangleF bounds, float radius)
	{
		GraphicsPath graphicsPath = new GraphicsPath();
		// A zero or negative radius gives square corners.
		if (radius <= 0f)
		{
			graphicsPath.AddRectangle(bounds);
			graphicsPath.CloseFigure();
			return graphicsPath;
		}
		// When the radius reaches half the shorter side the corner arcs would overlap, so a 100 by
		// 40 rectangle with radius 20 becomes a capsule.
		if (radius >= Math.Min(bounds.Width, bounds.Height) / 2.0)
		{
			return CreateCapsulePath(graphics, bounds);
		}
		// Four quarter arcs run clockwise from the top-left corner, the arc box moved to each
		// corner in turn; GDI+ joins consecutive arcs with straight edges.
		float diameter = radius * 2f;
		SizeF size = new SizeF(diameter, diameter);
		RectangleF arc = new RectangleF(bounds.Location, size);
		graphicsPath.AddArc(arc, 180f, 90f);
		arc.X = bounds.Right - diameter;
		graphicsPath.AddArc(arc, 270f, 90f);
		arc.Y = bounds.Bottom - diameter;
		graphicsPath.AddArc(arc, 0f, 90f);
		arc.X = bounds.Left;
		graphicsPath.AddArc(arc, 90f, 90f);
		graphicsPath.CloseFigure();
		return graphicsPath;
	}

	private static GraphicsPath CreateCapsulePath(this System.Drawing.Graphics graphics, RectangleF bounds)
	{
		GraphicsPath graphicsPath = new GraphicsPath();
		try
		{
			// Wider than tall: half circles with diameter equal to the height cap the left and
			// right ends.
			if (bounds.Width > bounds.Height)
			{
				float diameter = bounds.Height;
				RectangleF arc = new RectangleF(bounds.Location, new SizeF(diameter, diameter));
				graphicsPath.AddArc(arc, 90f, 180f);
				arc.X = bounds.Right - diameter;
				graphicsPath.AddArc(arc, 270f, 180f);
			}
			else if (bounds.Width < bounds.Height)
			{
				float diameter = bounds.Width;
				RectangleF arc = new RectangleF(bounds.Location, new SizeF(diameter, diameter));
				graphicsPath.AddArc(arc, 180f, 180f);
				arc.Y = bounds.Bottom - diameter;
				graphicsPath.AddArc(arc, 0f, 180f);
			}
			else
			{
				graphicsPath.AddEllipse(bounds);
			}
		}
		catch
		{
			// If building the arcs throws, an ellipse of the bounds is added instead.
			graphicsPath.AddEllipse(bounds);
		}
		finally
		{
			// Runs whichever branch was taken, so the figure is always closed.
			graphicsPath.CloseFigure();
		}
		return graphicsPath;
	}

	public static void FillRoundedRect(this System.Drawing.Graphics graphics, Brush brush, float x, float y, float width, float height, float radius)
	{
		RectangleF rect = new RectangleF(x, y, width, height);
		using (GraphicsPath graphicsPath = CreateRoundedRectPath(graphics, rect, radius))
		{
			// The caller's smoothing mode is saved and restored after the anti-aliased fill.
			SmoothingMode smoothingMode = graphics.SmoothingMode;
			graphics.SmoothingMode = SmoothingMode.AntiAlias;
			graphics.FillPath(brush, graphicsPath);
			graphics.SmoothingMode = smoothingMode;
		}
	}
}
