/*
 * Lays out a vertical stack of elements and renders it to a bitmap, with padding, spacing and a
 * border drawn when its width is above zero. SetContent or SetText replaces the elements and
 * restores the starting width. MeasureSize sums element heights and may shrink the working width
 * to fit the widest element. Render measures first, then draws each element into a row of the
 * resulting width. Elements receive the builder itself while measuring and drawing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;

internal sealed class LegendBuilder
{
	private SKColor color;

	private float margin = 10f;

	private bool showBorder = true;

	private float borderWidth = 1f;

	private float padding = 10f;

	private float spacing = 10f;

	private int minWidth = 350;

	/// <summary>
	/// Holds the starting width apart from minWidth, which MeasureSize can overwrite; ResetLayout
	/// copies this value back.
	/// </summary>
	private int initialWidth = 350;

	private int selectedIndex;

	public List<Element> elements = new List<Element>();

	private long timestamp;

	public static bool DebugEnabled;

	public LegendBuilder(int width, SKColor color, float borderWidth = 1f, float margin = 10f)
	{
		SetMinWidth(width);
		SetInitialWidth(width);
		SetColor(color);
		SetBorderWidth(borderWidth);
		SetMargin(margin);
		SetShowBorder(true);
	}

	public SKColor GetTextColor()
	{
		if (UiTheme.acyb)
		{
			return SKColors.Black;
		}
		return SKColors.White;
	}

	public SKColor GetAlternateTextColor()
	{
		if (UiTheme.acyb)
		{
			return SKColors.White;
		}
		return SKColors.Black;
	}

	public SKColor GetColor()
	{
		return color;
	}

	public void SetColor(SKColor value)
	{
		color = value;
	}

	public float GetMargin()
	{
		return margin;
	}

	public void SetMargin(float value)
	{
		margin = value;
	}

	public bool GetShowBorder()
	{
		return showBorder;
	}

	public void SetShowBorder(bool value)
	{
		showBorder = value;
	}

	public float GetBorderWidth()
	{
		return borderWidth;
	}

	public void SetBorderWidth(float value)
	{
		borderWidth = value;
	}

	public float GetPadding()
	{
		return padding;
	}

	public void SetPadding(float value)
	{
		padding = value;
	}

	public float GetSpacing()
	{
		return spacing;
	}

	public void SetSpacing(float value)
	{
		spacing = value;
	}

	public int GetMinWidth()
	{
		return minWidth;
	}

	public void SetMinWidth(int value)
	{
		minWidth = value;
	}

	private int GetInitialWidth()
	{
		return initialWidth;
	}

	private void SetInitialWidth(int value)
	{
		initialWidth = value;
	}

	public int GetSelectedIndex()
	{
		return selectedIndex;
	}

	public void SetSelectedIndex(int value)
	{
		selectedIndex = value;
	}

	public void SetContent(string text, SKBitmap icon, string subText, SKBitmap image)
	{
		elements.Clear();
		ResetLayout();
		elements.Add(new BitmapTextItem(text, icon));
		if (subText != null)
		{
			elements.Add(new TextLabel3(subText));
		}
		if (image != null)
		{
			elements.Add(new BitmapElement(image));
		}
	}

	public void SetText(string text)
	{
		elements.Clear();
		ResetLayout();
		if (!string.IsNullOrEmpty(text))
		{
			elements.Add(new TextLabel3(text));
		}
	}

	private void ResetLayout()
	{
		SetMinWidth(GetInitialWidth());
		foreach (Element item in elements)
		{
			item.DesiredSize = SKSize.Empty;
		}
	}

	public SKSizeI MeasureSize()
	{
		// Example with padding 10, spacing 10, minWidth 350 and elements of 100x20 and 200x30: the
		// height is 20 + 30 + 40 - 10 = 80. Since 200 < 340, the width becomes 220, giving 220x80.
		// With no elements the height is 2 * padding - spacing, here 10.
		float height = 2f * GetPadding();
		// With no elements this stays at zero, so the width check below shrinks the minimum
		// width to the padding alone.
		float maxWidth = 0f;
		foreach (Element item in elements)
		{
			SKSize size = item.Measure(this);
			height += size.Height + GetSpacing();
			maxWidth = Math.Max(maxWidth, size.Width);
		}
		height -= GetSpacing();
		if (maxWidth < GetMinWidth() - 10)
		{
			SetMinWidth((int)(maxWidth + 2f * GetPadding()));
		}
		return new SKSizeI(GetMinWidth(), (int)height);
	}

	public float GetInnerWidth()
	{
		return GetMinWidth() - 2f * GetPadding();
	}

	public float GetInnerContentWidth()
	{
		return GetInitialWidth() - 2f * GetPadding();
	}

	public SKBitmap Render()
	{
		// MeasureSize runs first because it may shrink minWidth, which GetInnerWidth below reads
		// to size each row.
		SKSizeI size = MeasureSize();
		SKBitmap bitmap = new SKBitmap(size.Width, size.Height, false);
		using (SKCanvas canvas = new SKCanvas(bitmap))
		{
			// The background takes GetTextColor, which is black or white depending on the theme
			// flag.
			canvas.Clear(GetTextColor());
			if (GetBorderWidth() > 0f)
			{
				using (SKPaint paint = new SKPaint())
				{
					paint.IsAntialias = false;
					paint.Style = SKPaintStyle.Stroke;
					paint.Color = GetColor();
					paint.StrokeWidth = GetBorderWidth();
					// The stroke straddles its path, so insetting by half the width keeps it
					// inside the bitmap: a width of 1 draws from 0.5 with the size reduced by 1.
					float halfStroke = GetBorderWidth() / 2f;
					canvas.DrawRect(halfStroke, halfStroke, size.Width - 2f * halfStroke, size.Height - 2f * halfStroke, paint);
				}
			}
			float top = GetPadding();
			float left = GetPadding();
			float itemHeight = 0f;
			float innerWidth = GetInnerWidth();
			foreach (Element item in elements)
			{
				itemHeight = item.Measure(this).Height;
				// Each row spans from the left padding to minWidth minus padding, for example 10
				// to 210 for a width of 220, and its height is the element's measured height.
				SKRect itemRect = new SKRect(left, top, innerWidth + GetPadding(), top + itemHeight);
				item.Draw(this, canvas, itemRect);
				top += GetSpacing() + itemHeight;
			}
		}
		return bitmap;
	}
}
