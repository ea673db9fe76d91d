/*
 * Wraps a row-major grayscale byte grid and samples it bilinearly at normalized coordinates, with
 * Y flipped. MoveAlongField samples that grid on three axis planes of a repeating cell around a
 * point. It blends the samples by the ray's direction and advances the ray by a density-scaled
 * step. SaveTestImage draws and saves a simple test pattern.
 */
using System;
using SkiaSharp;

internal sealed class DensityMap
{
    private byte[] _grayValues;

    private int _w;

    private int _h;

    private float _xScale;

    private float _yScale;

    private float _offsetX;

    private float _offsetY;

    public DensityMap(byte[] grayValues, int sampleCount, int imageWidth, int imageHeight)
    {
        _grayValues = grayValues;
        _w = imageWidth;
        _h = imageHeight;
        // Width of one texel in normalized units; the offset below is half of it, so whole values
        // fall on texel centers.
        _xScale = 1f / imageWidth;
        _yScale = 1f / imageHeight;
        _offsetX = 0.5f * _xScale;
        _offsetY = 0.5f * _yScale;
    }

    public float SampleBilinear(float inputX, float inputY)
    {
        // Inputs are clamped to 0..1, and Y is inverted so that input 1 maps to row 0.
        inputY = Math.Min(Math.Max(1f - inputY, 0f), 1f);
        inputX = Math.Min(Math.Max(inputX, 0f), 1f);
        // Example: width 4 gives scale 0.25 and offset 0.125; x = 0.5 gives (0.375)/0.25 = 1.5, so
        // texels 1 and 2, and a weight of 0.125/0.25 = 0.5, halfway.
        int num = (int)((inputX - _offsetX) / _xScale);
        int num2 = num + 1;
        int num3 = (int)((inputY - _offsetY) / _yScale);
        int num4 = num3 + 1;
        if (num < 0)
        {
            num = 0;
        }
        // At x = 1 the index is 3 and its neighbour 4 is clamped to 3, so both sides read the last
        // texel.
        if (num2 > _w - 1)
        {
            num2 = _w - 1;
        }
        if (num3 < 0)
        {
            num3 = 0;
        }
        if (num4 > _h - 1)
        {
            num4 = _h - 1;
        }
        float num5 = (inputX - _offsetX) % _xScale / _xScale;
        // Inside the first half-texel the remainder is negative; setting the weight to 0 returns
        // the first texel unblended.
        if (num5 < 0f)
        {
            num5 = 0f;
        }
        float num6 = (inputY - _offsetY) % _yScale / _yScale;
        if (num6 < 0f)
        {
            num6 = 0f;
        }
        float num7 = _grayValues[num3 * _w + num];
        float num8 = _grayValues[num3 * _w + num2];
        float num9 = (1f - num5) * num7 + num5 * num8;
        float num10 = _grayValues[num4 * _w + num];
        float num11 = _grayValues[num4 * _w + num2];
        float num12 = (1f - num5) * num10 + num5 * num11;
        // Dividing by 255 maps byte values to 0..1.
        return ((1f - num6) * num9 + num6 * num12) / 255f;
    }

    public void MoveAlongField(ref Vector32 ray, ref Vector32 reflectedRay, float speedUpDistance, float extraStepDistance, float random, ref Vector32 collidedPosition)
    {
        // Each coordinate becomes its position within a repeating cell of size speedUpDistance,
        // measured from collidedPosition; negative offsets give negative values that
        // SampleBilinear clamps to 0.
        float num = (ray.X - collidedPosition.X) % speedUpDistance / speedUpDistance;
        float num2 = (ray.Y - collidedPosition.Y) % speedUpDistance / speedUpDistance;
        float num3 = (ray.Z - collidedPosition.Z) % speedUpDistance / speedUpDistance;
        float num4 = Math.Abs(reflectedRay.X);
        float num5 = Math.Abs(reflectedRay.Y);
        float num6 = Math.Abs(reflectedRay.Z);
        float num7 = num4 + num5 + num6;
        // Each plane sample is weighted by the absolute ray component along the axis normal to
        // that plane, and the sum is normalized; reflectedRay must be nonzero or num7 is zero.
        float num8 = SampleBilinear(num2, num3);
        float num9 = SampleBilinear(num, num3);
        float num10 = SampleBilinear(num, num2);
        float num11 = (num8 * num4 + num9 * num5 + num10 * num6) / num7;
        // The step is multiplied by reflectedRay's own components, so its length also scales with
        // that vector's magnitude.
        float num12 = extraStepDistance * num11 + random;
        ray.X += reflectedRay.X * num12;
        ray.Y += reflectedRay.Y * num12;
        ray.Z += reflectedRay.Z * num12;
    }

    public static void SaveTestImage(int width, int height, string saveFullPathFile)
    {
        using SKBitmap sKBitmap = new SKBitmap(width, height, isOpaque: false);
        using (SKCanvas sKCanvas = new SKCanvas(sKBitmap))
        {
            sKCanvas.Clear(SKColors.Black);
            // width / 2 is integer division, so an odd width puts the line half a pixel left of
            // centre.
            float x = width / 2;
            float thickness = width / 25f;
            using SKPaint sKPaint = new SKPaint();
            sKPaint.Color = SKColors.White;
            sKPaint.StrokeWidth = thickness;
            sKCanvas.DrawLine(x, 0f, x, height, sKPaint);
            float cx = 0.75f * width;
            float cy = 0.25f * height;
            float num = 0.5f * width;
            // Example: width 500 and height 400 give a 20-pixel line at x 250 and a circle of
            // radius 125 centered at (375, 100).
            sKCanvas.DrawCircle(cx, cy, num / 2f, sKPaint);
        }
        // Saving comes after the canvas using block closes, so all drawing is finished first.
        SkiaHelpers.SaveToFile(sKBitmap, saveFullPathFile);
    }
}
