/*
 * Holds five named SkiaSharp colors as static readonly fields, each taken from the matching
 * SKColors value, for shared use by name.
 */
using SkiaSharp;

internal sealed class ColorPalette {
	public static readonly SKColor Yellow = SKColors.Yellow;

	public static readonly SKColor DeepSkyBlue = SKColors.DeepSkyBlue;

	public static readonly SKColor LawnGreen = SKColors.LawnGreen;

	public static readonly SKColor DarkGreen = SKColors.DarkGreen;

	public static readonly SKColor Purple = SKColors.Purple;
}
