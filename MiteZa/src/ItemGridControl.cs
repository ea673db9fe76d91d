/*
 * Shows a horizontal strip of image tiles in equal square cells. Each cell is the resolved flag
 * size plus padding on both sides, and there is a margin at each end of the strip. ResetState
 * draws the background and the hover and selection highlights into a texture, which Refresh
 * rebuilds when NeedsRefresh is set. Refresh then places and draws every visible tile, and stacks
 * an open tile's combo items below it as rows 1 to n. IsInside tracks the hovered cell, MoveBy
 * stores the press point, and TryResize compares the release point with it to fire Clicked.
 * Padding and margin are multiplied by GetScale each time they are used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SkiaSharp;

internal sealed class ItemGridControl : LayoutElement
{
	private BaseGlTexture texture;

	private List<ImageTile> items = new List<ImageTile>();

	private SKColor highlightColor = SKColors.LightGray;

	private bool enabled = true;

	private float padding = 4f;

	private float margin = 6f;

	/// <summary>
	/// -1 means no column is hovered; HitTestCell returns -1 when the point is outside every
	/// column.
	/// </summary>
	private int hoverColumn = -1;

	/// <summary>
	/// Row 0 is the strip itself; rows 1 and up are the combo items listed under an open tile.
	/// </summary>
	private int hoverRow = -1;

	public ItemGridControl(string name, List<ImageTile> values, SceneView FormContext, Anchor ContentAlign)
		: base(FormContext)
	{
		SetKind(name);
		SetAnchor(ContentAlign);
		img = UiTheme.GetBorderShade();
		Foreground = UiTheme.GetSubtleBorderColor();
		highlightColor = UiTheme.GetSubtleBorderColor();
		items.AddRange(values);
		Rank = 1;
		// AttachItems must run before Relayout so that tiles and their combo items point at this
		// control; Relayout does nothing until Container is set.
		AttachItems();
		Relayout();
	}

	public int GetItemCount()
	{
		return items.Count;
	}

	public override bool GetAutoflow()
	{
		return Autoflow;
	}

	public override void SetAutoflow(bool enable)
	{
		// Only a real change marks the control dirty, but the flag is pushed to every tile either
		// way.
		if (enable != Autoflow)
		{
			MarkDirty();
		}
		foreach (ImageTile value in items)
		{
			value.SetAutoflow(enable);
		}
		Autoflow = enable;
	}

	private float ScaledPadding()
	{
		return padding * GetScale();
	}

	private void SetPadding(float a)
	{
		padding = a;
	}

	private float ScaledMargin()
	{
		return margin * GetScale();
	}

	private void SetMargin(float b)
	{
		margin = b;
	}

	private void AttachItems()
	{
		foreach (ImageTile item in items)
		{
			item.Container = base.Container;
			item.host = this;
			foreach (ImageTile subItem in item.GetComboItems())
			{
				subItem.host = this;
				subItem.Container = base.Container;
			}
		}
	}

	public void Relayout()
	{
		if (Container == null)
		{
			return;
		}
		// Example at scale 1 with padding 4, margin 6 and flag size 24: a cell is 32, so three
		// items give Width 3*32+12 = 108 and Height 32.
		float cellSize = 2f * ScaledPadding() + ResolveFlagSize(colWhenOdd: false);
		Width = items.Count * cellSize + 2f * ScaledMargin();
		Height = cellSize;
		Arrange();
		MarkDirty();
	}

	public void CollapseExpanded()
	{
		foreach (ImageTile item in items)
		{
			if (item.comboBoxIsOpen())
			{
				item.setComboBoxClosed();
			}
		}
	}

	/// <summary>
	/// Returns (-1,-1) for misses. Row is not capped, so a point inside an open combo list below
	/// the strip gets row 1 or more. Example with cell 32, margin 6, X=0, Y=0: (70,40) gives offset
	/// 64, column 2, row 1.
	/// </summary>
	public Tuple<int, int> HitTestCell(int x, int y)
	{
		if (!HitTest(x, y))
		{
			return new Tuple<int, int>(-1, -1);
		}
		int offset = (int)(x - X - ScaledMargin());
		// Truncated to int, so the column and row boundaries here can differ slightly from the
		// float layout that Refresh draws.
		int cellSize = (int)(2f * ScaledPadding() + ResolveFlagSize(colWhenOdd: false));
		if (offset < 0)
		{
			return new Tuple<int, int>(-1, -1);
		}
		int column = offset / cellSize;
		if (column > items.Count - 1)
		{
			return new Tuple<int, int>(-1, -1);
		}
		int row = (y - (int)Y) / cellSize;
		return new Tuple<int, int>(column, row);
	}

	/// <summary>
	/// Creates the texture on first use, paints the rounded background, highlights the hovered
	/// column and every selected tile, uploads the bitmap and clears NeedsRefresh.
	/// </summary>
	public override void ResetState()
	{
		if (texture == null)
		{
			texture = new BaseGlTexture(StringPool.GetString(313577095));
		}
		SKBitmap bitmap = SkiaHelpers.CreateBlankBitmap(Width, Height);
		using (SKCanvas canvas = new SKCanvas(bitmap))
		{
			using SKPaint paint = new SKPaint();
			paint.Color = img;
			paint.Style = SKPaintStyle.Fill;
			paint.IsAntialias = true;
			canvas.DrawRoundRect(0f, 0f, bitmap.Width, bitmap.Height, ScaledSpacing(), ScaledSpacing(), paint);
			if (hoverColumn > -1)
			{
				paint.Color = highlightColor;
				float x = ScaledMargin() + hoverColumn * (ResolveFlagSize(colWhenOdd: false) + 2f * ScaledPadding());
				float size = ResolveFlagSize(colWhenOdd: false) + 2f * ScaledPadding();
				canvas.DrawRect(x, 0f, size, size, paint);
			}
			for (int i = 0; i < items.Count; i++)
			{
				if (items[i].isSelected)
				{
					paint.Color = highlightColor;
					float x = ScaledMargin() + i * (ResolveFlagSize(colWhenOdd: false) + 2f * ScaledPadding());
					float size = ResolveFlagSize(colWhenOdd: false) + 2f * ScaledPadding();
					canvas.DrawRect(x, 0f, size, size, paint);
				}
			}
		}
		texture.LoadBitmap(bitmap);
		NeedsRefresh = false;
	}

	public override void Refresh()
	{
		if (NeedsRefresh)
		{
			ResetState();
		}
		// The cached texture is drawn first, so the tiles drawn afterwards at Depth+0.9 sit over
		// the highlights.
		DrawFrame(X, Y, Width, Height, Depth, SKColors.White, texture, true);
		for (int i = 0; i < items.Count; i++)
		{
			if (!items[i].isVisible)
			{
				continue;
			}
			float left = X + ScaledMargin() + ScaledPadding() + i * (ResolveFlagSize(colWhenOdd: false) + 2f * ScaledPadding());
			float top = Y + ScaledPadding();
			items[i].UpdateCanvasSize(left, top, ResolveFlagSize(colWhenOdd: false), ResolveFlagSize(colWhenOdd: false), Depth + 0.9f, Foreground);
			items[i].Refresh();
			if (!items[i].comboBoxIsOpen())
			{
				continue;
			}
			// Combo rows start one padding below the tile, and each row is one cell tall.
			float subLeft = left - ScaledPadding();
			float subTop = top + ResolveFlagSize(colWhenOdd: false) + ScaledPadding();
			for (int j = 0; j < items[i].GetComboItems().Count; j++)
			{
				// hoverRow - 1 turns the control-wide row into a combo index, because row 0 is the
				// strip.
				if (j == hoverRow - 1 || items[i].GetComboItems()[j].isSelected)
				{
					DrawFrame(left - ScaledPadding(), subTop + j * (ResolveFlagSize(colWhenOdd: false) + 2f * ScaledPadding()), ResolveFlagSize(colWhenOdd: false) + 2f * ScaledPadding(), 2f * ScaledPadding() + ResolveFlagSize(colWhenOdd: false), Depth + 0.9f, img, null, false);
				}
				items[i].GetComboItems()[j].UpdateCanvasSize(left, subTop + j * (ResolveFlagSize(colWhenOdd: false) + 2f * ScaledPadding()) + ScaledPadding(), ResolveFlagSize(colWhenOdd: false), ResolveFlagSize(colWhenOdd: false), Depth + 0.9f, Foreground);
				items[i].GetComboItems()[j].Refresh();
				if (j == hoverRow - 1)
				{
					items[i].GetComboItems()[j].GetIconHovered();
					// The hover label sits just right of the combo row and is centred on the row's
					// height.
					float x = subLeft + ScaledPadding() * 2f + ResolveFlagSize(colWhenOdd: false);
					float y = subTop + j * (ResolveFlagSize(colWhenOdd: false) + 2f * ScaledPadding()) + (ScaledPadding() * 2f + ResolveFlagSize(colWhenOdd: false)) / 2f;
					items[i].GetComboItems()[j].RenderAsCombo(x, y);
				}
			}
		}
		// The hover label for the strip shows only while that tile's combo is closed. For top
		// anchors it is placed above the strip's top edge; otherwise it goes below the bottom
		// edge.
		if (hoverColumn > -1 && !items[hoverColumn].comboBoxIsOpen())
		{
			if (GetAnchor() == Anchor.TopMid || GetAnchor() == Anchor.TopLeft || GetAnchor() == Anchor.TopRight)
			{
				float y = Y - ScaledPadding() * 2f;
				float x = X + ScaledMargin() + (0.5f + hoverColumn) * (ScaledPadding() * 2f + ResolveFlagSize(colWhenOdd: false));
				items[hoverColumn].RenderAsComboUp(x, y);
			}
			else
			{
				float y = Y + Height + ScaledPadding() * 2f;
				float x = X + ScaledMargin() + (0.5f + hoverColumn) * (ScaledPadding() * 2f + ResolveFlagSize(colWhenOdd: false));
				items[hoverColumn].RenderAsComboDown(x, y);
			}
		}
	}

	public override void Apply()
	{
		foreach (ImageTile item in items)
		{
			item.Apply();
		}
		texture?.Apply();
	}

	/// <summary>
	/// Matches the strip rectangle with inclusive edges and also the area of any open combo list:
	/// one cell wide, and one cell tall per combo item, below the strip.
	/// </summary>
	public override bool HitTest(int x, int y)
	{
		if (x <= X + Width && x >= X && y <= Y + Height && y >= Y)
		{
			return true;
		}
		for (int i = 0; i < items.Count; i++)
		{
			if (!items[i].comboBoxIsOpen())
			{
				continue;
			}
			float left = X + ScaledMargin() + ScaledPadding() + i * (ResolveFlagSize(colWhenOdd: false) + 2f * ScaledPadding());
			float top = Y + ScaledPadding();
			float subLeft = left - ScaledPadding();
			float subTop = top + ResolveFlagSize(colWhenOdd: false) + ScaledPadding();
			bool insideX = x >= subLeft && x <= subLeft + ScaledPadding() * 2f + ResolveFlagSize(colWhenOdd: false);
			bool insideY = y > subTop && y <= subTop + items[i].GetComboItems().Count * (ScaledPadding() * 2f + ResolveFlagSize(colWhenOdd: false));
			if (insideX && insideY)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Works only when Autoflow is on. Entering or leaving the control updates IsLocked and sets
	/// the container's hover state to 2 inside or 1 outside. Returns true whenever the lock state
	/// or the hovered cell changed, so the caller knows a redraw is due.
	/// </summary>
	public override bool IsInside(int x, int y)
	{
		if (!Autoflow)
		{
			return false;
		}
		bool result = false;
		bool inside = HitTest(x, y);
		Tuple<int, int> cell = HitTestCell(x, y);
		int column = cell.Item1;
		int row = cell.Item2;
		if (inside != IsLocked)
		{
			IsLocked = inside;
			result = true;
			MarkDirty();
			Container.SetHoverState((HoverState)(IsLocked ? 2 : 1));
		}
		if (column != hoverColumn || row != hoverRow)
		{
			result = true;
			hoverColumn = column;
			hoverRow = row;
			MarkDirty();
		}
		return result;
	}

	public override bool Intersects(int x, int y, int BorderVisiblity, bool wasPressed = true)
	{
		return false;
	}

	/// <summary>
	/// The press point is stored in Level and Slot so that TryResize can compare it with the
	/// release point.
	/// </summary>
	public override void MoveBy(int x, int y)
	{
		Level = x;
		Slot = y;
	}

	/// <summary>
	/// A click fires only when press and release fall in the same cell. Row 0 fires the tile's
	/// Clicked. Row n fires the Clicked of combo item n-1 and then closes all combos. It returns
	/// true whenever both points are inside the control, even if no click fired. A release outside
	/// closes all combos and returns false.
	/// </summary>
	public override bool TryResize(int x, int y)
	{
		if (!Autoflow)
		{
			return false;
		}
		if (HitTest(x, y) && HitTest(Level, Slot))
		{
			int column = HitTestCell(x, y).Item1;
			int row = HitTestCell(x, y).Item2;
			int pressedColumn = HitTestCell(Level, Slot).Item1;
			int pressedRow = HitTestCell(Level, Slot).Item2;
			if (column > -1 && pressedColumn > -1 && column == pressedColumn && column < items.Count)
			{
				if (row > 0 && pressedRow > 0 && row == pressedRow)
				{
					ImageTile tile = items[column];
					// A row past the end of the combo list is taken as handled without firing
					// anything.
					if (tile.GetComboItems() == null || row > tile.GetComboItems().Count)
					{
						return true;
					}
					if (row - 1 < tile.GetComboItems().Count)
					{
						tile.GetComboItems()[row - 1].Clicked?.Invoke(this, EventArgs.Empty);
						CollapseExpanded();
					}
				}
				else if (row == 0 && pressedRow == 0)
				{
					items[column].Clicked?.Invoke(this, EventArgs.Empty);
				}
			}
			return true;
		}
		CollapseExpanded();
		return false;
	}

	public override bool HandleKey(MiteZa.fservices.KeyService.FKey k)
	{
		return false;
	}

	/// <summary>
	/// Each tile and its combo items are created here, and then Relayout runs again because it may
	/// have skipped work in the constructor while Container was null.
	/// </summary>
	public override void OnAttached()
	{
		foreach (ImageTile item in items)
		{
			item.Create();
			foreach (ImageTile subItem in item.GetComboItems())
			{
				subItem.Create();
			}
		}
		Relayout();
		MarkDirty();
	}
}
