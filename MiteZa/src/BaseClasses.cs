/*
 * Splits line segments into per-cell Cover and Area sums and groups those cells by row, and also
 * declares two menu commands, two icon glyphs and a factory for UI controls. SpanTable reads
 * endpoints in fixed-point units: the cell index is the value shifted right by
 * PixelPacking.bitsPerSample, and the in-cell fraction is the value masked with levelMask.
 * AddSegment walks each segment row by row and RenderHorizontalLine walks each row piece column by
 * column, both adding into a pending cell that is flushed whenever the walk moves on. After Build,
 * GetColumn and GetColumnSize hand out each row's sorted cells. UiElementFactory maps each
 * IServiceFactory request to a new concrete control.
 */
using System;
using System.Collections.Generic;
using SkiaSharp;

#nullable disable

/// <summary>
/// Accumulates Cover and Area per cell for each added segment, then Build groups the cells by row
/// (Y) and sorts each row.
/// </summary>
internal sealed class SpanTable
{
    /// <summary>
    /// Number of stored cells in cells, and the index AddCurrentCell writes the next one to.
    /// </summary>
    private int cellCount;
    /// <summary>
    /// Cells in the order they were flushed; EnsureCellCapacity creates this list, so it stays null
    /// until the first non-empty cell is stored.
    /// </summary>
    private ElementList<Segment> cells;
    /// <summary>
    /// Build's output: cells grouped by row, with each row's run sorted.
    /// </summary>
    private ElementList<Segment> sortedCells;
    /// <summary>
    /// One entry per row from minY to maxY, locating that row's run inside sortedCells.
    /// </summary>
    private ElementList<SpanTable.ColumnRange> columnRanges;
    private SegmentSorter sorter;
    /// <summary>
    /// Cell that contributions are being added to; it reaches cells only when the walk moves to
    /// another cell or Build runs.
    /// </summary>
    private Segment currentCell;
    /// <summary>
    /// Passed to DiffersFrom and copied into each new cell by SetCurrentCell; within this class it
    /// is only ever Reset.
    /// </summary>
    private Segment styleCell;
    /// <summary>
    /// Bounds are in cell units and cover every segment endpoint added since the last Reset; minY
    /// and maxY size columnRanges in Build.
    /// </summary>
    private int minX;
    private int minY;
    private int maxX;
    private int maxY;
    /// <summary>
    /// Set at the end of a Build that found cells; later Build calls return at once until Reset
    /// clears it.
    /// </summary>
    private bool built;
    private int maxSegmentWidth;

    public SpanTable()
    {
      this.sorter = new SegmentSorter();
      this.sortedCells = new ElementList<Segment>();
      this.columnRanges = new ElementList<SpanTable.ColumnRange>();
      this.minX = int.MaxValue;
      this.minY = int.MaxValue;
      // -int.MaxValue is int.MinValue + 1, so any real coordinate replaces it.
      this.maxX = -int.MaxValue;
      this.maxY = -int.MaxValue;
      this.built = false;
      this.styleCell.Reset();
      this.currentCell.Reset();
      // 16384 cells expressed in subpixel units; AddSegment halves any segment whose horizontal
      // span reaches this, which bounds dx before it is multiplied by scale.
      this.maxSegmentWidth = 16384 << PixelPacking.bitsPerSample;
    }

    /// <summary>
    /// Clears bounds, the count and the pending cell, but keeps the cells and sortedCells storage,
    /// so the next shape reuses it.
    /// </summary>
    public void Reset()
    {
      this.cellCount = 0;
      this.currentCell.Reset();
      this.styleCell.Reset();
      this.built = false;
      this.minX = int.MaxValue;
      this.minY = int.MaxValue;
      this.maxX = -int.MaxValue;
      this.maxY = -int.MaxValue;
    }

    /// <summary>
    /// Adds signed Cover (the y distance covered inside a cell) and Area (that cover weighted by
    /// the sum of the x fractions where the segment enters and leaves the cell) to every cell the
    /// segment crosses. Downward segments add positive cover and upward ones add negative cover.
    /// </summary>
    public void AddSegment(int x1, int y1, int x2, int y2)
    {
      int shift = PixelPacking.bitsPerSample;
      int mask = PixelPacking.levelMask;
      int scale = PixelPacking.levelCount;
      int dx = x2 - x1;
      if (dx >= this.maxSegmentWidth || dx <= -this.maxSegmentWidth)
      {
        // + binds tighter than >>, so this is (x1 + x2) >> 1, an arithmetic shift that rounds
        // toward negative infinity; each half is split again if it is still too wide.
        int midX = x1 + x2 >> 1;
        int midY = y1 + y2 >> 1;
        this.AddSegment(x1, y1, midX, midY);
        this.AddSegment(midX, midY, x2, y2);
        return;
      }
      int dy = y2 - y1;
      int firstColumn = x1 >> shift;
      int lastColumnX = x2 >> shift;
      int row = y1 >> shift;
      int lastRow = y2 >> shift;
      int fracY1 = y1 & mask;
      int fracY2 = y2 & mask;
      // Only the two endpoint cells feed the bounds, because every cell a straight segment crosses
      // lies between them in both axes.
      if (firstColumn < this.minX)
        this.minX = firstColumn;
      if (firstColumn > this.maxX)
        this.maxX = firstColumn;
      if (row < this.minY)
        this.minY = row;
      if (row > this.maxY)
        this.maxY = row;
      if (lastColumnX < this.minX)
        this.minX = lastColumnX;
      if (lastColumnX > this.maxX)
        this.maxX = lastColumnX;
      if (lastRow < this.minY)
        this.minY = lastRow;
      if (lastRow > this.maxY)
        this.maxY = lastRow;
      // The cell holding the start point becomes current before any contribution is added.
      this.SetCurrentCell(firstColumn, row);
      if (row == lastRow)
      {
        this.RenderHorizontalLine(row, x1, fracY1, x2, fracY2);
        return;
      }
      int step = 1;
      int first = scale;
      int delta;
      // A vertical segment stays in one column, so every row gets the same x weight and no
      // horizontal walk is needed.
      if (dx == 0)
      {
        int column = x1 >> shift;
        int twiceFracX = x1 - (column << shift) << 1;
        // Moving up, the segment leaves each row through its top edge (fraction 0) and rows are
        // visited in decreasing order; moving down, it leaves through the bottom edge (scale).
        if (dy < 0)
        {
          first = 0;
          step = -1;
        }
        // With scale 256, fracY1 64 and fracY2 192 across three rows going down, the rows get 256
        // - 64 = 192, then 256 + 256 - 256 = 256, then 192 - 256 + 256 = 192. Going up, the same
        // rows get -64, -256 and -64.
        delta = first - fracY1;
        this.currentCell.Cover += delta;
        this.currentCell.Area += twiceFracX * delta;
        row += step;
        this.SetCurrentCell(column, row);
        // Each middle row is crossed edge to edge, so its cover is +scale or -scale and its area
        // is fixed; both are computed once before the loop.
        delta = first + first - scale;
        int area = twiceFracX * delta;
        while (row != lastRow)
        {
          this.currentCell.Cover = delta;
          this.currentCell.Area = area;
          row += step;
          this.SetCurrentCell(column, row);
        }
        delta = fracY2 - scale + first;
        this.currentCell.Cover += delta;
        this.currentCell.Area += twiceFracX * delta;
        return;
      }
      // The x advance needed to reach the first row boundary is the y distance to that boundary
      // times dx / dy. Moving up, that distance is fracY1, and dy is made positive so the
      // divisions below use one sign convention.
      int product = (scale - fracY1) * dx;
      if (dy < 0)
      {
        product = fracY1 * dx;
        first = 0;
        step = -1;
        dy = -dy;
      }
      // C# division truncates toward zero, so a negative remainder steps the quotient down one and
      // makes the remainder non-negative, which gives floor division. For example, product -5 with
      // dy 2 gives -2 remainder -1, adjusted to -3 remainder 1.
      delta = product / dy;
      int remainder = product % dy;
      if (remainder < 0)
      {
        --delta;
        remainder += dy;
      }
      // fromX is where the segment crosses the row boundary; the first row runs from the start
      // point to that boundary, at y fraction first.
      int fromX = x1 + delta;
      this.RenderHorizontalLine(row, x1, fracY1, fromX, first);
      row += step;
      this.SetCurrentCell(fromX >> shift, row);
      if (row != lastRow)
      {
        // Each full row advances x by scale * dx / dy. lift is the floor of that, and
        // liftRemainder is added to remainder row by row, so the rounding is spread over the rows
        // instead of drifting.
        product = scale * dx;
        int lift = product / dy;
        int liftRemainder = product % dy;
        if (liftRemainder < 0)
        {
          --lift;
          liftRemainder += dy;
        }
        // Biasing remainder by -dy makes remainder >= 0 signal that the leftover has reached a
        // whole unit, which adds one to that row's advance.
        remainder -= dy;
        while (row != lastRow)
        {
          delta = lift;
          remainder += liftRemainder;
          if (remainder >= 0)
          {
            remainder -= dy;
            ++delta;
          }
          int toX = fromX + delta;
          // Each middle row runs from the entry edge (scale - first) to the exit edge (first).
          this.RenderHorizontalLine(row, fromX, scale - first, toX, first);
          fromX = toX;
          row += step;
          this.SetCurrentCell(fromX >> shift, row);
        }
      }
      // The last row runs from the final crossing to the end point.
      this.RenderHorizontalLine(row, fromX, scale - first, x2, fracY2);
    }

    /// <summary>
    /// Before any segment is added these still hold the int.MaxValue and -int.MaxValue starting
    /// values.
    /// </summary>
    public int GetMinX() => this.minX;

    public int GetMinY() => this.minY;

    public int GetMaxX() => this.maxX;

    public int GetMaxY() => this.maxY;

    /// <summary>
    /// Counting sort by row: count the cells in each row, turn the counts into start offsets,
    /// scatter the cells into sortedCells, then sort each row's run.
    /// </summary>
    public void Build()
    {
      if (this.built)
        return;
      // Flushes the pending cell, then parks currentCell at int.MaxValue with zero sums, so
      // flushing it again stores nothing.
      this.AddCurrentCell();
      this.currentCell.X = int.MaxValue;
      this.currentCell.Y = int.MaxValue;
      this.currentCell.Cover = 0;
      this.currentCell.Area = 0;
      // With no cells, built stays false, so IsBuilt reports false and a later Build runs again.
      if (this.cellCount == 0)
        return;
      this.sortedCells.Resize(this.cellCount);
      // The first pass below counts into Start, so every range has to begin at zero.
      this.columnRanges.Resize(this.maxY - this.minY + 1);
      this.columnRanges.ClearItems();
      SpanTable.ColumnRange[] ranges = this.columnRanges.Items;
      Segment[] source = this.cells.Items;
      for (int index = 0; index < this.cellCount; ++index)
      {
        // In this pass Start holds the row's cell count, not an offset.
        int rangeIndex = source[index].Y - this.minY;
        ++ranges[rangeIndex].Start;
      }
      // Prefix sum: counts [2, 0, 1] for three rows become starts [0, 2, 2].
      int offset = 0;
      int rangeCount = this.columnRanges.Size();
      for (int index = 0; index < rangeCount; ++index)
      {
        int count = ranges[index].Start;
        ranges[index].Start = offset;
        offset += count;
      }
      Segment[] sorted = this.sortedCells.Items;
      // Length serves as the fill cursor inside the row's run and ends equal to the row's count.
      for (int index = 0; index < this.cellCount; ++index)
      {
        int rangeIndex = source[index].Y - this.minY;
        int start = ranges[rangeIndex].Start;
        int length = ranges[rangeIndex].Length;
        sorted[start + length] = source[index];
        ++ranges[rangeIndex].Length;
      }
      for (int index = 0; index < rangeCount; ++index)
      {
        // The sorter's last argument is an inclusive end index.
        if (ranges[index].Length != 0)
          this.sorter.Sort(sorted, ranges[index].Start, ranges[index].Start + ranges[index].Length - 1);
      }
      this.built = true;
    }

    public int GetCellCount() => this.cellCount;

    /// <summary>
    /// Takes a row (Y) index despite the parameter name, offset by minY; it is only meaningful
    /// after a Build that found cells.
    /// </summary>
    public int GetColumnSize(int column) => this.columnRanges.ToArray()[column - this.minY].Length;

    /// <summary>
    /// segments is the whole sorted array; the row's cells are the GetColumnSize(column) entries
    /// from start onward.
    /// </summary>
    public void GetColumn(int column, out Segment[] segments, out int start)
    {
      segments = this.sortedCells.ToArray();
      start = this.columnRanges[column - this.minY].Start;
    }

    public bool IsBuilt() => this.built;

    /// <summary>
    /// When DiffersFrom reports a change, the pending cell is flushed and a zeroed cell starts at (x, y).
    /// </summary>
    private void SetCurrentCell(int x, int y)
    {
      if (!this.currentCell.DiffersFrom(x, y, this.styleCell))
        return;
      this.AddCurrentCell();
      this.currentCell.SetStyle(this.styleCell);
      this.currentCell.X = x;
      this.currentCell.Y = y;
      this.currentCell.Cover = 0;
      this.currentCell.Area = 0;
    }

    private void AddCurrentCell()
    {
      // Cells with both Cover and Area zero are skipped. Past 0x400000 cells, further cells are
      // dropped.
      if ((this.currentCell.Area | this.currentCell.Cover) == 0 || this.cellCount >= 0x400000)
        return;
      // Storage is grown before the copy so that index cellCount exists.
      this.EnsureCellCapacity();
      this.cells.ToArray()[this.cellCount].CopyFrom(this.currentCell);
      ++this.cellCount;
    }

    /// <summary>
    /// Grows when the list is missing or when one more cell would reach capacity. The new list
    /// holds cellCount + 4096 and receives the old contents, so capacity grows in fixed steps.
    /// </summary>
    private void EnsureCellCapacity()
    {
      if (this.cells != null && this.cellCount + 1 < this.cells.GetCapacity())
        return;
      // Stops growing at 0x400000 cells, the same limit AddCurrentCell enforces.
      if (this.cellCount >= 0x400000)
        return;
      ElementList<Segment> cells = new ElementList<Segment>(this.cellCount + 4096);
      if (this.cells != null)
        cells.CopyFrom(this.cells);
      this.cells = cells;
    }

    /// <summary>
    /// Spreads one row's piece of a segment over the columns it crosses. x1 and x2 are full
    /// subpixel x values, while y1 and y2 are y fractions inside the row, so y2 - y1 is the total
    /// cover this row receives.
    /// </summary>
    private void RenderHorizontalLine(int row, int x1, int y1, int x2, int y2)
    {
      int shift = PixelPacking.bitsPerSample;
      int column = x1 >> shift;
      int lastColumn = x2 >> shift;
      int fracX1 = x1 & PixelPacking.levelMask;
      int fracX2 = x2 & PixelPacking.levelMask;
      // A piece that is flat within the row adds no cover, but the current cell still moves to the
      // end column so later contributions land there.
      if (y1 == y2)
      {
        this.SetCurrentCell(lastColumn, row);
        return;
      }
      int delta;
      // Within a single column, the area weight is the sum of the entry and exit x fractions.
      if (column == lastColumn)
      {
        delta = y2 - y1;
        this.currentCell.Cover += delta;
        this.currentCell.Area += (fracX1 + fracX2) * delta;
        return;
      }
      // The y change up to the first column edge is the x distance to that edge times the total y
      // change / dx, using the same floor-division stepping AddSegment uses for rows. Moving left,
      // the edge is at fraction 0, so the distance is fracX1.
      int product = (PixelPacking.levelCount - fracX1) * (y2 - y1);
      int first = PixelPacking.levelCount;
      int step = 1;
      int dx = x2 - x1;
      if (dx < 0)
      {
        product = fracX1 * (y2 - y1);
        first = 0;
        step = -1;
        dx = -dx;
      }
      delta = product / dx;
      int remainder = product % dx;
      if (remainder < 0)
      {
        --delta;
        remainder += dx;
      }
      this.currentCell.Cover += delta;
      // The first cell is left at x fraction first: scale when moving right, 0 when moving left.
      this.currentCell.Area += (fracX1 + first) * delta;
      column += step;
      this.SetCurrentCell(column, row);
      // y1 now tracks the y fraction at the current column edge, so the last column receives
      // exactly what remains.
      y1 += delta;
      if (column != lastColumn)
      {
        // y1 already includes delta, so y2 - y1 + delta is the y change of the whole piece; lift
        // is the floor of each full column's share of it.
        product = PixelPacking.levelCount * (y2 - y1 + delta);
        int lift = product / dx;
        int liftRemainder = product % dx;
        if (liftRemainder < 0)
        {
          --lift;
          liftRemainder += dx;
        }
        remainder -= dx;
        while (column != lastColumn)
        {
          delta = lift;
          remainder += liftRemainder;
          if (remainder >= 0)
          {
            remainder -= dx;
            ++delta;
          }
          this.currentCell.Cover += delta;
          // A fully crossed column is entered on one edge and left on the other, so its fraction
          // sum is levelCount.
          this.currentCell.Area += PixelPacking.levelCount * delta;
          y1 += delta;
          column += step;
          this.SetCurrentCell(column, row);
        }
      }
      // In the last column the entry fraction is levelCount - first (0 moving right, levelCount
      // moving left), plus the end point's own fraction.
      delta = y2 - y1;
      this.currentCell.Cover += delta;
      this.currentCell.Area += (fracX2 + PixelPacking.levelCount - first) * delta;
    }

    /// <summary>
    /// Locates one row's run in sortedCells; during Build, Start briefly holds a count and Length
    /// serves as a fill cursor.
    /// </summary>
    private struct ColumnRange
    {
      internal int Start;
      internal int Length;
    }
}

/// <summary>
/// Menu command whose OnChanged lets the user pick a file, loads it with a ProgramLoadTask and adds
/// the result as a PrintJob. Apart from the base call, nothing happens while UiTheme.fontFamilies
/// is empty.
/// </summary>
[MenuItem("Import slice job", CommandCategory.Job, "Import a slice job file into the software to view.\r\nSupported formats are all available formats for export.", 0)]
internal sealed class ImportSliceCommand : DocumentBase
{
    public ImportSliceCommand() : base(StringPool.GetString(313596783))
    {
        this.SetTag(StringPool.GetString(313749731));
        this.SetDescription(StringPool.GetString(313749731));
        this.SetFrozen(false);
        this.SetLocked(true);
        this.SetItemType(typeof (GridPainter));
        this.SetCategory(ResourceStrings.ResourceText319());
        // SetPrintable(false) is reached only when UiTheme.fontFamilies is empty.
        if (UiTheme.fontFamilies.Count != 0)
            return;
        this.SetPrintable(false);
    }

    public override string GetToolName() => ResourceStrings.LocalizedString177();

    public override string GetToolDescription() => ResourceStrings.LocalizedString177();

    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
        // The same list is passed to the dialog's Show below.
        if (UiTheme.fontFamilies.Count == 0)
            return;
        using FileDialog dialog = AppBootstrap.ResourceProvider.GetPathProvider();
        if (!dialog.Show(UiTheme.fontFamilies, true, false, ResourceStrings.LocalizedString177(), -1))
            return;
        SessionView sessionView = new SessionView(AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313597622), true), ResourceStrings.LocalizedString177());
        // The load task reads the path chosen in the dialog, and reports back through
        // sessionView's ScheduleValueUpdate and ScheduleTrackUpdate.
        IReportSession session = new ProgramLoadTask(new CompletionCallback(sessionView.ScheduleValueUpdate), new ProgressCallback(sessionView.ScheduleTrackUpdate), dialog.GetFileName(), false);
        sessionView.AttachSession(session);
        // pendingValue is checked right after AttachSession; a non-null value is cast to PrintJob.
        if (sessionView.pendingValue != null)
        {
            PrintJob job = (PrintJob) sessionView.pendingValue;
            // Every existing marker is disabled before the new job is added; then the slice state
            // is refreshed and a ViewResetMessage is published.
            foreach (PrintJob marker in PrintSession.Markers)
                marker.SetIsEnabled(false);
            PrintSession.Markers.Add(job);
            PrintSession.RefreshSliceState();
            MessageBus.GetInstance().Publish<ViewResetMessage>(new ViewResetMessage());
        }
        // Reached whether or not a job was loaded; the dialog itself is disposed by its using
        // declaration when the method exits.
        sessionView.Dispose();
    }
}

/// <summary>
/// Menu command whose OnChanged, after the base handling, passes the current machine's
/// BuildTableDistanceHigh to ApplyScaleToVisible.
/// </summary>
[MenuItem(CommandCategory.Move, "This button allows you to quickly move your object to a fixed height from the build platform. You can use absolute translation if you need another specific amount.", 0)]
internal sealed class MoveToHeightCommand : ObjectAdjustAction
{
    public MoveToHeightCommand() : base(StringPool.GetString(313774887))
    {
        this.SetTag(StringPool.GetString(313692289));
        this.SetDescription(StringPool.GetString(313692289));
        this.SetItemType(typeof (ExposureCurvePage));
        this.SetCategory(ResourceStrings.ResourceText191());
    }

    public override string GetToolName() => ResourceStrings.ResourceText196();

    public override string GetToolDescription() => ResourceStrings.ResourceText196();

    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
        this.ApplyScaleToVisible(PrintSession.GetCurrentMachine().BuildTableDistanceHigh);
    }
}

/// <summary>
/// Icon made of two overlapping filled shapes in 0..1 coordinates: a triangle in the fill color
/// offset by 30, then a quadrilateral offset by -60 drawn over it.
/// </summary>
internal sealed class IntersectingFacesIcon : GlyphRenderer
{
    protected override void Initialize()
    {
        this.DrawPolygon(new SKPoint[3]
        {
            new SKPoint(0.4f, 0.0f),
            new SKPoint(1f, 0.5f),
            new SKPoint(0.4f, 1f)
        }, SkiaHelpers.OffsetChannels(UiTheme.GetFillColor(), 30), true, StringPool.GetString(313722708), 1f);
        this.DrawPolygon(new SKPoint[4]
        {
            new SKPoint(0.0f, 1f),
            new SKPoint(0.8f, 0.5f),
            new SKPoint(0.4f, 0.5f),
            new SKPoint(0.4f, 0.2f)
        }, SkiaHelpers.OffsetChannels(UiTheme.GetFillColor(), -60), true, StringPool.GetString(313722708), 1f);
        // The red line follows the quadrilateral's edge from (0.8, 0.5) to (0.4, 0.5), which lies
        // inside the triangle.
        this.DrawLine(0.8f, 0.5f, 0.4f, 0.5f, SKColors.Red, 2f);
    }
}

/// <summary>
/// Icon made of a 2-wide line in the shadow color across y = 0.9, with a filled rectangle in the
/// fill color drawn over it.
/// </summary>
internal sealed class GridIcon3 : GlyphRenderer
{
    protected override void Initialize()
    {
        this.DrawLine(0.1f, 0.9f, 0.9f, 0.9f, UiTheme.GetShadowColor(), 2f);
        this.DrawRectangle(0.25f, 0.25f, 0.5f, 0.5f, UiTheme.GetFillColor(), true, 2f);
    }
}

/// <summary>
/// Implements IServiceFactory by returning a new concrete control for each request, passing every
/// argument through unchanged.
/// </summary>
public sealed class UiElementFactory : IServiceFactory
{
    public IFileEntry CreateFileEntry(EventHandler onClick, string text = "", SKBitmap image = null, string toolTip = null) => new ImageButton(onClick, text, image, toolTip);

    public IRenderJob<T> CreateRenderJob<T>(int size) => new DataListView<T>(size);

    public IPropertyEditor CreatePropertyItem(string name, string propertyName) => new PropertyEditorView(name, propertyName);

    public IPropertyEditor CreatePropertyItem(Type type) => new PropertyEditorView(type);

    public IPreviewItem CreatePreviewItem(
      string text,
      string description,
      bool value = false,
      string tag = "")
    {
      return new HoverCheckBox(text, description, value, tag);
    }

    public StatusLabel CreateFolderItem(string text = "") => new TextLabel2(text);

    public ColorField CreateColorItem(
      string label,
      SKColor color,
      bool option = false)
    {
      return new ColorPickerButton(label, color, option);
    }

    public TextBox2 CreateTextItem(string label, string value = "") => new KeyEventTextBox(label, value);

    /// <summary>
    /// The defaults give a range of 0 to 5 in steps of 0.1 with unit "-".
    /// </summary>
    public NumericInput CreateBoxItem(
      string label,
      float value = 1f,
      float minimum = 0.0f,
      float maximum = 5f,
      float increment = 0.1f,
      string unit = "-",
      string toolTip = "")
    {
      return new LabeledNumericUpDown(label, value, minimum, maximum, increment, unit, toolTip);
    }

    public IntEditor CreateRangeItem(
      string label,
      int value = 1,
      int minimum = 0,
      int maximum = 5,
      int increment = 1,
      string unit = "-",
      string toolTip = "")
    {
      return new IntInputField(label, value, minimum, maximum, increment, unit, toolTip);
    }

    /// <summary>
    /// Unlike CreateRangeItem, the default unit here is "%", and option is also forwarded to the
    /// ValueSlider.
    /// </summary>
    public IValueControl CreateRangeToggleItem(
      string label,
      int value = 1,
      int minimum = 0,
      int maximum = 5,
      int increment = 1,
      string unit = "%",
      bool option = false,
      string toolTip = "")
    {
      return new ValueSlider(label, value, minimum, maximum, increment, unit, option, toolTip);
    }

    public ISelectableList<T> CreateObjectItem<T>(string label, string toolTip = "") where T : PlatformBase => new ObjectComboBox<T>(label, toolTip);

    public ComboControl CreateComboItem(
      string label,
      List<string> items,
      List<SKBitmap> images = null)
    {
      return new ImageComboField(label, items, images);
    }

    public Label2 CreateGroupItem(string title, List<INamedObject> items = null) => new PartGroupBox(title, items);

    public GridLayout CreateMultiGroupItem(List<INamedObject> items = null) => new ColumnPanel(items);

    public IColorHolder CreateColorHolder(
      SKColor color,
      int size = 1)
    {
      return new SeparatorLine(color, size);
    }

    public ProgressBar CreateSeparatorItem() => new NamedProgressBar();

    public ImageView CreateImageItem(
      int width = 16,
      int height = 16,
      SKBitmap image = null,
      EventHandler onClick = null,
      object tag = null)
    {
      return new SkiaPictureBox(width, height, image, onClick, tag);
    }

    public ITagged CreateTagItem() => new ObjectInspector();

    public ITreeNodeHost CreateTreeNodeHost(string title, int width, int height) => new TreeListPanel(title, width, height);

    public ChartSeries CreateLayoutItem() => new SkiaPanel();

    public IPanelHost CreateListBoxItem(int size) => new ScrollPanel(size);

    public IScene CreateScene() => new DockedTabControl();

    /// <summary>
    /// CreateEnumItem and CreateEnumListItem are explicit interface implementations, so they can be
    /// called only through an IServiceFactory reference.
    /// </summary>
    EnumSelector<T> IServiceFactory.CreateEnumItem<T>(string label, string toolTip) => new EnumComboBox<T>(label, toolTip);

    ISelectionGroup<T> IServiceFactory.CreateEnumListItem<T>(string label) => new EnumRadioGroup<T>(label);

    public IEditorView CreateEditorView(string[] lines) => new ScriptEditor(lines);

    public IMessageBox CreateMessageBox(int kind) => new ThumbnailListView(kind);

    public TreeControl CreateNullItem() => new FolderTreeView();

    public ExportSink CreatePathItem(string label, string path) => new PathTextField(label, path);

    public IItemList<T> CreateItemList<T>(string label, string toolTip) => new ItemCountButton<T>(label, toolTip);
}
