/*
 * Dims the solid area of 8-bit layer images while leaving a rim along every outline unchanged. The
 * constructor turns the dimming percentage into a brightness factor and the wall thickness into a
 * pixel radius with a circle mask, and prebuilds two on/off grid patterns when dithering is on.
 * WriteBytes stamps that mask around each edge pixel into a scratch coverage buffer, then dims the
 * 255-valued pixels no stamp reached, either by scaling or by copying a pattern chosen by layer
 * parity. FadeEdges runs the same two passes with zero as background and no patterns, and
 * RenderMask previews WriteBytes on a drawn oval.
 */
using System;
using SkiaSharp;

internal sealed class DitheredOvalMask : ByteWriterBase
{
	private int edgeRadius;

	/// <summary>
	/// Brightness multiplier for dimmed pixels, e.g. 30% dimming gives 0.7; at 0.9999 or above both
	/// passes return without doing any work.
	/// </summary>
	private float dimFactor;

	private int skipLayers;

	private byte[,] circleMask;

	private int width;

	private int height;

	private bool useDither;

	private byte[] evenPattern;

	private byte[] oddPattern;

	/// <summary>
	/// The print profile's pixel dimming on the machine's panel.
	/// </summary>
	public DitheredOvalMask(MiteZa.fsettings.PrintProfile profile, MiteZa.fsettings.Machine machine)
		: this(machine.PixelsX, machine.PixelsY, machine.SizeX, profile.PixelDimmingPct, profile.PixelDimmingWallThickness, profile.PixelDimmingSkipBottomLayers, profile.PixelDimmingUseGrid)
	{
	}

	public DitheredOvalMask(int imageWidth, int imageHeight, float displayWidth, float dimPercent, float edgeWidth, int layersToSkip, bool dither)
		: base(ResourceStrings.ResourceString313697124(), false)
	{
		width = imageWidth;
		height = imageHeight;
		dimFactor = (100f - dimPercent) / 100f;
		skipLayers = layersToSkip;
		useDither = dither;
		if (edgeWidth > 1E-06f)
		{
			// Physical width of one pixel, used to turn the wall thickness into whole pixels: a
			// 0.5 wall on a 120-wide display of 2560 pixels gives 0.5 / 0.046875 = 10.67,
			// truncated to radius 10.
			float pixelSize = displayWidth / imageWidth;
			edgeRadius = (int)(edgeWidth / pixelSize);
			if (edgeRadius > 0)
			{
				circleMask = PixelMath.CreateCircleMask(edgeRadius, 255);
			}
		}
		if (dither)
		{
			BuildDitherPatterns(dimPercent);
		}
	}

	/// <summary>
	/// Each 30-pixel cell lights bands lineWidth wide along its left and top, leaving a dark square
	/// of side 30 − lineWidth; because lineWidth = 30(1 − √p), that square covers about a fraction
	/// p of the cell, so the lit share follows dimFactor. For 30%: √0.3 ≈ 0.548, lineWidth =
	/// round(13.57) = 14, dark square 16², lit share 1 − 256/900 ≈ 0.72. The odd pattern is the
	/// same grid moved half a period in both axes.
	/// </summary>
	private void BuildDitherPatterns(float dimPercent)
	{
		int period = 30;
		int halfPeriod = period / 2;
		int lineWidth = (int)Math.Round((1.0 - Math.Sqrt(dimPercent / 100.0)) * period);
		evenPattern = new byte[width * height];
		oddPattern = new byte[width * height];
		for (int x = 0; x < width; x++)
		{
			for (int y = 0; y < height; y++)
			{
				int index = y * width + x;
				int cellX = x % period;
				int cellY = y % period;
				if (cellX < lineWidth || cellY < lineWidth)
				{
					evenPattern[index] = byte.MaxValue;
				}
				int shiftedX = (x + halfPeriod) % period;
				cellY = (y + halfPeriod) % period;
				if (shiftedX < lineWidth || cellY < lineWidth)
				{
					oddPattern[index] = byte.MaxValue;
				}
			}
		}
	}

	public override void WriteBytes(byte[] pixels, int layerIndex)
	{
		if (edgeRadius <= 0)
		{
			return;
		}
		if (dimFactor >= 0.9999f)
		{
			return;
		}
		if (layerIndex <= skipLayers)
		{
			return;
		}
		System.Diagnostics.Stopwatch stopwatch = StartTimer();
		int radius = edgeRadius;
		int left = 0;
		int top = 0;
		int x;
		int y;
		byte[] covered = new byte[width * height];
		// The scan skips the one-pixel border so the four neighbour reads stay inside the buffer;
		// a pixel must be exactly 255 to count, and only the first differing neighbour, tested
		// left, right, up, down, triggers a stamp.
		for (y = 1; y < height - 1; y++)
		{
			for (x = 1; x < width - 1; x++)
			{
				int index = x + width * y;
				if (pixels[index] != byte.MaxValue)
				{
					continue;
				}
				if (pixels[index - 1] != byte.MaxValue)
				{
					// A window starting at x − r spans x − r to x + r − 1 and is centred on the
					// boundary between x − 1 and x; the right and lower cases start one pixel
					// later so their window is centred on the boundary on that side.
					left = x - radius;
					top = y - radius;
					PixelMath.OverlayMaxBlend(circleMask, covered, width, height, left, top, 2 * radius, 2 * radius);
				}
				else if (pixels[index + 1] != byte.MaxValue)
				{
					left = x - radius + 1;
					top = y - radius + 1;
					PixelMath.OverlayMaxBlend(circleMask, covered, width, height, left, top, 2 * radius, 2 * radius);
				}
				else if (pixels[index - width] != byte.MaxValue)
				{
					left = x - radius;
					top = y - radius;
					PixelMath.OverlayMaxBlend(circleMask, covered, width, height, left, top, 2 * radius, 2 * radius);
				}
				else if (pixels[index + width] != byte.MaxValue)
				{
					left = x - radius + 1;
					top = y - radius + 1;
					PixelMath.OverlayMaxBlend(circleMask, covered, width, height, left, top, 2 * radius, 2 * radius);
				}
			}
		}
		// pixels must be width × height long, since covered is indexed by the same i; only pixels
		// still at 255 outside every stamp are dimmed, and grey pixels keep their value.
		for (int i = 0; i < pixels.Length; i++)
		{
			if (covered[i] == 0 && pixels[i] == byte.MaxValue)
			{
				if (useDither)
				{
					if (layerIndex % 2 == 0)
					{
						pixels[i] = evenPattern[i];
					}
					else
					{
						pixels[i] = oddPattern[i];
					}
				}
				else
				{
					pixels[i] = (byte)(dimFactor * pixels[i]);
				}
			}
		}
		StopTimer(stopwatch);
	}

	/// <summary>
	/// Same two passes as WriteBytes, but any nonzero pixel counts as solid, a zero neighbour marks
	/// the outline, and dimming is always the dimFactor scale with no patterns.
	/// </summary>
	public void FadeEdges(byte[] pixels, int layerIndex)
	{
		if (edgeRadius <= 0)
		{
			return;
		}
		if (dimFactor >= 0.9999f)
		{
			return;
		}
		if (layerIndex <= skipLayers)
		{
			return;
		}
		System.Diagnostics.Stopwatch stopwatch = StartTimer();
		int radius = edgeRadius;
		int left = 0;
		int top = 0;
		int x;
		int y;
		byte[] covered = new byte[width * height];
		for (y = 1; y < height - 1; y++)
		{
			for (x = 1; x < width - 1; x++)
			{
				int index = x + width * y;
				if (pixels[index] == 0)
				{
					continue;
				}
				if (pixels[index - 1] == 0)
				{
					left = x - radius;
					top = y - radius;
					PixelMath.OverlayMaxBlend(circleMask, covered, width, height, left, top, 2 * radius, 2 * radius);
				}
				else if (pixels[index + 1] == 0)
				{
					left = x - radius + 1;
					top = y - radius + 1;
					PixelMath.OverlayMaxBlend(circleMask, covered, width, height, left, top, 2 * radius, 2 * radius);
				}
				else if (pixels[index - width] == 0)
				{
					left = x - radius;
					top = y - radius;
					PixelMath.OverlayMaxBlend(circleMask, covered, width, height, left, top, 2 * radius, 2 * radius);
				}
				else if (pixels[index + width] == 0)
				{
					left = x - radius + 1;
					top = y - radius + 1;
					PixelMath.OverlayMaxBlend(circleMask, covered, width, height, left, top, 2 * radius, 2 * radius);
				}
			}
		}
		for (int i = 0; i < pixels.Length; i++)
		{
			if (covered[i] == 0)
			{
				if (pixels[i] != 0)
				{
					pixels[i] = (byte)(dimFactor * pixels[i]);
				}
			}
			else
			{
				covered[i] = 0;
			}
		}
		StopTimer(stopwatch);
	}

	/// <summary>
	/// Draws a white oval inset 5 pixels on black without antialiasing, so every pixel is exactly 0
	/// or 255 as WriteBytes requires, then applies WriteBytes as layer 10000, an even index above
	/// any smaller skip count, and returns the result as a new Gray8 bitmap.
	/// </summary>
	public SKBitmap RenderMask()
	{
		SKBitmap bitmap = new SKBitmap(width, height, SKColorType.Gray8, SKAlphaType.Unpremul);
		using (SKCanvas canvas = new SKCanvas(bitmap))
		{
			canvas.Clear(SKColors.Black);
			using SKPaint paint = new SKPaint();

				paint.IsAntialias = false;
				paint.Color = SKColors.White;
				paint.Style = SKPaintStyle.Fill;
				canvas.DrawOval(width / 2, height / 2, width / 2 - 5, height / 2 - 5, paint);
		}

		byte[] pixelData = SkiaHelpers.GetPixelBytes(bitmap, false);
		WriteBytes(pixelData, 10000);
		return SkiaHelpers.CreateBitmapFromBytes(pixelData, width, height, SKColorType.Gray8);
	}

	public override void WriteBytesRange(byte[] pixels, int offset, int count)
	{
	}
}
