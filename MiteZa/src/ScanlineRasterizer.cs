/*
 * Turns polygon outlines into anti-aliased coverage, one row at a time. MoveTo and LineTo round
 * coordinates to screen units and hand the edges to a LineDrawer, which accumulates cells in a
 * SpanTable. MoveNextSpan closes any open contour and builds the table. RenderSpans then walks the
 * rows from min Y to max Y and passes single cells and runs of equal coverage to an EdgeCursor.
 * Calls must go in this order: build the path, call MoveNextSpan, then call RenderSpans until it
 * returns false. A MoveTo or StrokePolyline made after the build resets the table and starts a new
 * shape.
 */
using System.Collections.Generic;

internal sealed partial class ScanlineRasterizer : MeshEdgeSet
{
    private SpanTable spans;
    private LineDrawer lineDrawer;
    private FillMode fillMode;
    private bool autoClose;
    private int startX;
    private int startY;
    /// <summary>
    /// Tracks the last pen operation so that FlushPending adds a closing edge only after at least
    /// one LineTo.
    /// </summary>
    private PenState penState;
    /// <summary>
    /// Row cursor for RenderSpans; it is set by MoveNextSpan.
    /// </summary>
    private int currentRow;

    public ScanlineRasterizer(LineDrawer drawer, AntiAliasingSamples samples = AntiAliasingSamples.X16)
    {
        // SetMode is called on the PixelPacking type itself, so the sample precision is shared
        // state that every coverage calculation reads.
        PixelPacking.SetMode(samples);
        spans = new SpanTable();
        lineDrawer = drawer;
        fillMode = FillMode.NonZero;
        autoClose = true;
        startX = 0;
        startY = 0;
        penState = PenState.Initial;
    }

    public void Reset()
    {
        spans.Reset();
        penState = PenState.Initial;
    }

    public void DrawRectangle(double x1, double y1, double x2, double y2)
    {
        Reset();
        // Clears the accumulated cells and passes the four rounded corners to SetBounds; no edges
        // are added here.
        lineDrawer.SetBounds(lineDrawer.ToScreenRounded(x1), lineDrawer.ToScreenRounded(y1), lineDrawer.ToScreenRounded(x2), lineDrawer.ToScreenRounded(y2));
    }

    public void MoveTo(double x, double y)
    {
        if (spans.IsBuilt())
        {
            Reset();
        }

        if (autoClose)
        {
            // The previous contour is closed back to its own start before the new start point
            // replaces startX and startY.
            FlushPending();
        }

        int screenX = lineDrawer.ToScreenRounded(x);
        startX = screenX;
        startY = lineDrawer.ToScreenRounded(y);
        lineDrawer.SetPosition(screenX, startY);
        penState = PenState.MoveTo;
    }

    public void LineTo(double x, double y)
    {
        lineDrawer.DrawTo(spans, lineDrawer.ToScreenRounded(x), lineDrawer.ToScreenRounded(y));
        penState = PenState.LineTo;
    }

    public void FlushPending()
    {
        // After a lone MoveTo, or a second flush, nothing is drawn, so no zero-length edge is
        // added.
        if (penState == PenState.LineTo)
        {
            lineDrawer.DrawTo(spans, startX, startY);
            penState = PenState.Closed;
        }
    }

    /// <summary>
    /// Maps centred coordinates into range, flipping Y. Example: size 100x50 with range Start 200
    /// and End 100 maps point (0,0) to (100,50). Fewer than 3 points draw nothing.
    /// </summary>
    public void StrokePolyline(List<PointD> points, Vector2 size, IntRange range)
    {
        if (points.Count < 3)
        {
            return;
        }

        double x = 0.0;
        double y = 0.0;
        double halfWidth = (double)size.VectorX * 0.5;
        double halfHeight = (double)size.VectorY * 0.5;
        double scaleX = range.Start / (double)size.VectorX;
        double scaleY = range.End / (double)size.VectorY;
        if (spans.IsBuilt())
        {
            Reset();
        }

        x = (points[0].VectorX + halfWidth) * scaleX;
        y = (points[0].VectorY * -1.0 + halfHeight) * scaleY;
        MoveTo(x, y);
        // Points are visited from the last one down to index 1, and FlushPending then closes the
        // outline back to points[0], so the outline is traced in reverse order.
        int index = points.Count - 1;
        while (index > 0)
        {
            x = (points[index].VectorX + halfWidth) * scaleX;
            y = (points[index].VectorY * -1.0 + halfHeight) * scaleY;
            LineTo(x, y);
            index--;
        }

        FlushPending();
    }

    public int GetMinX()
    {
        return spans.GetMinX();
    }

    public int GetMinY()
    {
        return spans.GetMinY();
    }

    public int GetMaxX()
    {
        return spans.GetMaxX();
    }

    public int GetMaxY()
    {
        return spans.GetMaxY();
    }

    public bool MoveNextSpan()
    {
        if (autoClose)
        {
            FlushPending();
        }

        // HasEdges calls this method too, so calling either one builds the table.
        spans.Build();
        if (spans.GetCellCount() == 0)
        {
            return false;
        }

        currentRow = spans.GetMinY();
        return true;
    }

    public bool RenderSpans(EdgeCursor cursor)
    {
        while (true)
        {
            if (currentRow > spans.GetMaxY())
            {
                return false;
            }

            cursor.ResetSpans();
            int cellCount = spans.GetColumnSize(currentRow);
            spans.GetColumn(currentRow, out var cells, out var cellIndex);
            int cover = 0;
            // A row's cells are read in order. Cells that share an X are merged by summing their
            // area and cover, and cover keeps running across the row as the winding total.
            while (cellCount != 0)
            {
                Segment cell = cells[cellIndex];
                int cellX;
                int x = cellX = cell.X;
                int area = cell.Area;
                cover += cell.Cover;
                while (--cellCount != 0)
                {
                    cellIndex++;
                    cell = cells[cellIndex];
                    if (cell.X != cellX)
                    {
                        break;
                    }

                    area += cell.Area;
                    cover += cell.Cover;
                }

                if (area != 0)
                {
                    // In C#, + binds tighter than <<, so cover is shifted by bitsPerSample+1
                    // before the cell's partial area is subtracted.
                    int alpha = ComputeCoverage((cover << PixelPacking.bitsPerSample + 1) - area);
                    if (alpha != 0)
                    {
                        cursor.AddCell(x, alpha);
                    }

                    x++;
                }

                // The gap between this cell and the next one is fully covered by the running
                // cover, so it is emitted as one span of constant alpha.
                if (cellCount != 0 && cell.X > x)
                {
                    int alpha = ComputeCoverage(cover << PixelPacking.bitsPerSample + 1);
                    if (alpha != 0)
                    {
                        cursor.AddSpan(x, cell.X - x, alpha);
                    }
                }
            }

            // Rows that produce no spans are skipped. The method returns false only after max Y,
            // so a true result always means a finalized, non-empty row.
            if (cursor.GetSpanCount() != 0)
            {
                break;
            }

            currentRow++;
        }

        cursor.FinalizeRow(currentRow);
        currentRow++;
        return true;
    }

    /// <summary>
    /// These aliases map the cursor-style interface onto the methods above. HasEdges is not a pure
    /// query, because it closes the path and builds the table.
    /// </summary>
    public int GetOrigin() => GetMinX();
    public int GetData() => GetMaxX();
    public bool MoveNext(EdgeCursor cursor) => RenderSpans(cursor);
    public bool HasEdges() => MoveNextSpan();

    public int ComputeCoverage(int area)
    {
        // The shift amount, bitsPerSample*2+1-bitsPerSample, simplifies to bitsPerSample+1. The
        // sign is then dropped, so winding direction does not affect alpha.
        int coverage = area >> PixelPacking.bitsPerSample * 2 + 1 - PixelPacking.bitsPerSample;
        if (coverage < 0)
        {
            coverage = -coverage;
        }

        if (fillMode == FillMode.EvenOdd)
        {
            // Under even-odd fill, the value is wrapped by the mask and then mirrored above
            // levelCount, so overlapping areas fade back out instead of adding up.
            coverage &= PixelPacking.doubleLevelMask;
            if (coverage > PixelPacking.levelCount)
            {
                coverage = PixelPacking.doubleLevelCount - coverage;
            }
        }

        if (coverage > PixelPacking.levelMask)
        {
            coverage = PixelPacking.levelMask;
        }

        return coverage;
    }
}
