/*
 * Plots pixels over a grid of unit coordinates stepped by 0.05. A pixel is drawn where an
 * expression built from the sines and cosines of both scaled coordinates lands near zero.
 */
using System;
using System.Numerics;
using SkiaSharp;

internal sealed class WavePatternSample : GlyphRenderer
{
	protected override void Initialize()
	{
		SKColor inkColor = UiTheme.GetFillColor();
		float resolution = 0.05f;
		// period is about 7.85, so coordinates from 0 to 1 sweep about one and a quarter turns.
		float period = (float)Math.PI * 2f / 0.8f;
		// sin(0) is 0 and cos(0) is 1, so dot reduces to (sin x · cos y + sin y) / period.
		float sin1 = (float)Math.Sin(0f);
		float cos1 = (float)Math.Cos(0f);
		using SKPaint skPaint = new SKPaint();
		skPaint.IsAntialias = false;
		Vector2 v2 = Vector2.Zero;
		for (float lat = 0f; lat < 1f; lat += resolution)
		{
			v2.X = lat * period;
			float sin3 = (float)Math.Sin(v2.X);
			float cos3 = (float)Math.Cos(v2.X);
			for (float lon = 0f; lon < 1f; lon += resolution)
			{
				v2.Y = lon * period;
				float sin5 = (float)Math.Sin(v2.Y);
				float cos5 = (float)Math.Cos(v2.Y);
				float dot = (sin3 * cos5 + sin5 * cos1 + sin1 * cos3) / period;
				// Because dot is divided by period, the 0.1 limit keeps points where the undivided
				// sum is below about 0.785.
				if (Math.Abs(dot) < 0.1f)
				{
					DrawPixel(lat, lon, inkColor);
				}
			}
		}
	}
}
