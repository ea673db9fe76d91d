/*
 * Raster helpers for single-channel byte images: a midpoint circle plotter that writes into a
 * strided buffer, a circular mask drawn with SkiaSharp, and a max-blend stamp of such a mask into
 * a row-major buffer. Masks are indexed [x, y], the layout OverlayMaxBlend reads.
 */
using SkiaSharp;

sealed class PixelMath
{
	/// <summary>
	/// Midpoint circle: walks one octant from (radius, 0) while x &gt;= y and mirrors each point
	/// into all eight octants. The error starts at 1 - radius; y rises each step and x drops once
	/// the error is positive. Radius 1: (1,0) then (1,1) are plotted, then x falls to 0 and the
	/// loop ends. With fill, the spans out to x are painted too.
	/// </summary>
	public static void DrawCircleOutline(int width, int height, byte[] buffer, int rowWidth, int bytesPerPixel, int centerX, int centerY, int radius, bool fill, byte value)
	{
		int x = radius;
		int y = 0;
		int error = 1 - x;
		while (x >= y)
		{
			SetPixelIfInBounds(width, height, x + centerX, y + centerY, bytesPerPixel, rowWidth, buffer, value);
			SetPixelIfInBounds(width, height, y + centerX, x + centerY, bytesPerPixel, rowWidth, buffer, value);
			SetPixelIfInBounds(width, height, -x + centerX, y + centerY, bytesPerPixel, rowWidth, buffer, value);
			SetPixelIfInBounds(width, height, -y + centerX, x + centerY, bytesPerPixel, rowWidth, buffer, value);
			SetPixelIfInBounds(width, height, -x + centerX, -y + centerY, bytesPerPixel, rowWidth, buffer, value);
			SetPixelIfInBounds(width, height, -y + centerX, -x + centerY, bytesPerPixel, rowWidth, buffer, value);
			SetPixelIfInBounds(width, height, x + centerX, -y + centerY, bytesPerPixel, rowWidth, buffer, value);
			SetPixelIfInBounds(width, height, y + centerX, -x + centerY, bytesPerPixel, rowWidth, buffer, value);
			if (fill)
			{
				int fillX = x;
				while (fillX >= 0)
				{
					SetPixelIfInBounds(width, height, fillX + centerX, y + centerY, bytesPerPixel, rowWidth, buffer, value);
					SetPixelIfInBounds(width, height, y + centerX, fillX + centerY, bytesPerPixel, rowWidth, buffer, value);
					SetPixelIfInBounds(width, height, -fillX + centerX, y + centerY, bytesPerPixel, rowWidth, buffer, value);
					SetPixelIfInBounds(width, height, -y + centerX, fillX + centerY, bytesPerPixel, rowWidth, buffer, value);
					SetPixelIfInBounds(width, height, -fillX + centerX, -y + centerY, bytesPerPixel, rowWidth, buffer, value);
					SetPixelIfInBounds(width, height, -y + centerX, -fillX + centerY, bytesPerPixel, rowWidth, buffer, value);
					SetPixelIfInBounds(width, height, fillX + centerX, -y + centerY, bytesPerPixel, rowWidth, buffer, value);
					SetPixelIfInBounds(width, height, y + centerX, -fillX + centerY, bytesPerPixel, rowWidth, buffer, value);
					fillX--;
				}
			}
			y++;
			if (error <= 0)
			{
				error += 2 * y + 1;
			}
			else
			{
				x--;
				error += 2 * (y - x) + 1;
			}
		}
	}

	public static byte[,] CreateCircleMask(int radius, byte value)
	{
		// A negative radius uses its magnitude; zero gives an empty mask.
		if (radius < 0)
		{
			radius *= -1;
		}
		if (radius == 0)
		{
			return new byte[0, 0];
		}
		// Skia draws a non-antialiased white disc on black, so each non-zero byte becomes value
		// and all others stay 0.
		byte[,] mask = new byte[2 * radius, 2 * radius];
		int maskWidth = 2 * radius;
		int maskHeight = 2 * radius;
		byte[] pixels = null;
		using (SKBitmap skBitmap = new SKBitmap(maskWidth, maskHeight))
		{
			using (SKCanvas sKCanvas = new SKCanvas(skBitmap))
			{
				using SKPaint sKPaint = new SKPaint();
				sKPaint.IsAntialias = false;
				sKCanvas.Clear(SKColors.Black);
				sKPaint.Color = SKColors.White;
				sKCanvas.DrawCircle(radius, radius, radius, sKPaint);
			}
			pixels = SkiaHelpers.GetPixelBytes(skBitmap, true);
		}
		for (int row = 0; row < maskHeight; row++)
		{
			for (int column = 0; column < maskWidth; column++)
			{
				// Reads one byte per pixel in row-major order, as the index column + row * width
				// assumes.
				if (pixels[column + row * maskWidth] > 0)
				{
					mask[column, row] = value;
				}
			}
		}
		return mask;
	}

	public static void OverlayMaxBlend(byte[,] source, byte[] target, int targetWidth, int targetHeight, int offsetX, int offsetY, int sourceWidth, int sourceHeight)
	{
		if (source.Length != 0)
		{
			// Clipping is decided once: a mask lying fully inside skips per-pixel bounds tests,
			// and the >= turns clipping on even when the mask touches the right or bottom edge.
			// Each target byte keeps the larger of its value and the mask's.
			bool needsClipping = false;
			if (offsetX < 0 || offsetX + sourceWidth >= targetWidth)
			{
				needsClipping = true;
			}
			if (offsetY < 0 || offsetY + sourceHeight >= targetHeight)
			{
				needsClipping = true;
			}
			for (int row = 0; row < sourceHeight; row++)
			{
				for (int column = 0; column < sourceWidth; column++)
				{
					int targetX = offsetX + column;
					int targetY = offsetY + row;
					if (!needsClipping || (targetX < targetWidth && targetX >= 0 && targetY < targetHeight && targetY >= 0))
					{
						int index = targetWidth * targetY + targetX;
						if (target[index] < source[column, row])
						{
							target[index] = source[column, row];
						}
					}
				}
			}
		}
	}

	public static void SetPixelIfInBounds(int width, int height, int x, int y, int bytesPerPixel, int rowWidth, byte[] buffer, byte value)
	{
		// Index is bytesPerPixel * (x + rowWidth * y) with rowWidth in pixels; only the pixel's
		// first byte is written, and only inside width and height.
		int index = x * bytesPerPixel + bytesPerPixel * rowWidth * y;
		if (x < width && x >= 0 && y < height && y >= 0)
		{
			buffer[index] = value;
		}
	}
}
