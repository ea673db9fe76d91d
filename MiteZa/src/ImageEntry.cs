/*
 * Formats an image's scale divided by 1000 and its value-to-scale ratio as display text; a NaN
 * ratio, as from 0/0, gets fixed pooled text instead.
 */
using SkiaSharp;

internal sealed class ImageEntry {
	public string Name;
	public string ScaleText;
	public string RatioText;
	public SKBitmap Bitmap;

	public ImageEntry(string name, float scale, float value, SKBitmap bitmap) {
		var ratio = value / scale;

		this.Bitmap = bitmap;
		this.Name = name;
		this.ScaleText = (scale / 1000).ToString(StringPool.GetString(313640000));
		if (float.IsNaN(ratio)) {
			this.RatioText = StringPool.GetString(313600848);
		} else {
			this.RatioText = ratio.ToString(StringPool.GetString(313764334));
		}
	}
}
