/*
 * Builds a table of controls row by row: columns are set up first with AddColumn or AddColumns,
 * then each AddRow places cells in the row at rowIndex and records them in Items. An item's state
 * code serves as its column span and its kind as its left padding. rowIndex is the shared cursor
 * that AddRow advances and AddBlankCells reuses.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SkiaSharp;

public sealed class ColumnPanel : TableLayoutPanel, GridLayout, IItemContainer, INamedObject {
	private List<INamedObject> items;
	private int rowIndex;
	private string note;
	private int stateCode;
	private int kind;

	/// <summary>
	/// A fresh GUID becomes the name, and a null list is replaced by an empty one, so Items is not
	/// null after construction.
	/// </summary>
	public ColumnPanel(List<INamedObject> items = null) {
		this.SetName(Guid.NewGuid().ToString());
		if (items != null) {
			this.Items = items;
		} else {
			this.Items = new List<INamedObject>();
		}
		this.Dock = DockStyle.Fill;
		this.AutoSize = true;
		this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
		this.BackColor = Color.Transparent;
	}

	public List<INamedObject> Items {
		get {
			return this.items;
		}
		set {
			this.items = value;
		}
	}
	public System.Collections.Generic.List<INamedObject> GetChildren() => Items;
	public void SetChildren(System.Collections.Generic.List<INamedObject> children) => Items = children;

	/// <summary>
	/// Each call sets ColumnCount to columnCount but appends only one style; absolute sizes are not
	/// range-checked.
	/// </summary>
	public void AddColumn(int columnCount, bool absolute, float size) {
		base.ColumnCount = columnCount;
		if (absolute) {
			base.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, size));
			return;
		}
		if (size > 100f || size < 0f) {
			throw new ArgumentOutOfRangeException();
		}
		base.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, size));
	}

	/// <summary>
	/// A percent outside 0 to 100 throws partway through, after the earlier styles are already
	/// appended.
	/// </summary>
	public void AddColumns(params float[] percents) {
		base.ColumnCount = percents.Length;
		foreach (float percent in percents) {
			if (percent > 100f || percent < 0f) {
				throw new ArgumentOutOfRangeException();
			}
			base.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, percent));
		}
	}

	/// <summary>
	/// A null cell leaves its column empty, a string becomes a TextLabel2, and any other cell must
	/// be an INamedObject that is also a Control. A state code of 0 becomes a span of 1. The last
	/// cell stretches over the leftover columns: with ColumnCount 3 and cells {"A", x}, "A" spans
	/// column 0, then x gets 3 - 2 + 1 = 2 and spans columns 1 and 2.
	/// </summary>
	public void AddRow(params object[] cells) {
		INamedObject item;
		Control control;
		int column = 0;
		int spanned = 0;
		foreach (object cell in cells) {
			item = null;
			if (cell == null) {
				column++;
			} else {
				if (cell is string) {
					item = new TextLabel2((string)cell);
				} else {
					item = (INamedObject)cell;
				}
				if (item.GetStateCode() == 0) {
					item.SetStateCode(1);
				}
				// The last-cell test compares references, and spanned holds only the spans of
				// earlier cells.
				if (cell == cells[cells.Length - 1] && spanned < base.ColumnCount - 1) {
					item.SetStateCode(base.ColumnCount - cells.Length + 1);
				}
				this.Items.Add(item);
				control = (Control)item;
				// A column style must exist at every index a cell reaches, or this indexer throws.
				if (base.ColumnStyles[column].SizeType != SizeType.Absolute) {
					control.Dock = DockStyle.Fill;
				}
				base.Controls.Add(control, column, this.rowIndex);
				column++;
				spanned += item.GetStateCode();
				if (item.GetStateCode() > 1) {
					base.SetColumnSpan(control, item.GetStateCode());
					TextLabel2 label = control as TextLabel2;
					if (label != null) {
						label.AutoEllipsis = true;
					}
				}
				if (item.GetKind() > 0) {
					control.Padding = new Padding(item.GetKind(), control.Padding.Top, control.Padding.Right, control.Padding.Bottom);
				}
			}
		}
		base.RowStyles.Add(new RowStyle(SizeType.AutoSize));
		this.rowIndex++;
	}

	/// <summary>
	/// Fills each column of the current row without adding a row style or advancing rowIndex, so a
	/// later AddRow targets that same row.
	/// </summary>
	public void AddBlankCells() {
		for (int column = 0; column < base.ColumnCount; column++) {
			TextLabel2 label = new TextLabel2(StringPool.GetString(313760837));
			base.Controls.Add(label, column, this.rowIndex);
		}
	}

	public SKColor SkBackColor {
		get {
			return BitmapExtensions.ToSkColor(this.BackColor);
		}
		set {
			this.BackColor = BitmapExtensions.ToColor(value);
		}
	}

	public int CellPadding {
		set {
			base.Padding = new Padding(value);
		}
	}

	public bool ScrollEnabled {
		get {
			return this.AutoScroll;
		}
		// Turning AutoScroll off before hiding the horizontal bar, then on again, leaves only
		// vertical scrolling; the assigned value is not read.
		set {
			this.AutoScroll = false;
			base.HorizontalScroll.Visible = false;
			base.HorizontalScroll.Enabled = false;
			this.AutoScroll = true;
		}
	}

	public int MaxHeight {
		get {
			return this.MaximumSize.Height;
		}
		set {
			this.MaximumSize = new Size(this.MaximumSize.Width, value);
		}
	}

	public int MinHeight {
		get {
			return this.MinimumSize.Height;
		}
		set {
			this.MinimumSize = new Size(this.MinimumSize.Width, value);
		}
	}

	/// <summary>
	/// With the column styles emptied, columns must be set up again before AddRow, whose style
	/// lookup would otherwise throw.
	/// </summary>
	public void ClearAll() {
		this.Items.Clear();
		base.Controls.Clear();
		base.RowStyles.Clear();
		base.ColumnStyles.Clear();
	}

	public string GetName() {
		return base.Name;
	}

	public void SetName(string name) {
		base.Name = name;
	}

	public string GetNote() {
		return this.note;
	}

	public void SetNote(string note) {
		this.note = note;
	}

	public bool GetIsVisible() {
		return base.Enabled;
	}

	public void SetIsVisible(bool value) {
		base.Enabled = value;
	}

	public int GetOrder() {
		return base.Height;
	}

	public void SetOrder(int value) {
		base.Height = value;
	}

	public int GetDepth() {
		return base.Width;
	}

	public void SetDepth(int value) {
		base.Width = value;
	}

	public bool GetIsLocked() {
		return base.Visible;
	}

	public void SetIsLocked(bool value) {
		base.Visible = value;
	}

	public int GetParentId() {
		return base.Location.Y;
	}

	public void SetParentId(int value) {
		base.Location = new Point(base.Location.X, value);
	}

	public int GetGroupId() {
		return base.Location.X;
	}

	public void SetGroupId(int value) {
		base.Location = new Point(value, base.Location.Y);
	}

	/// <summary>
	/// AddRow reads this as the column span when this panel is itself a cell in another
	/// ColumnPanel.
	/// </summary>
	public int GetStateCode() {
		return this.stateCode;
	}

	public void SetStateCode(int value) {
		this.stateCode = value;
	}

	public object GetTag() {
		return base.Tag;
	}

	public void SetTag(object value) {
		base.Tag = value;
	}

	public int GetKind() {
		return this.kind;
	}

	public void SetKind(int value) {
		this.kind = value;
	}
}
