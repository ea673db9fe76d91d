/// <summary>
/// Writes edge runs row by row into a sink, merging two edge sets in ascending row order.
/// </summary>
internal sealed class SurfaceStitcher
{
    public int BlockCount;
    public long TotalBits;
    private long pixelCount;
    private long intensitySum;

    public void LinkEdges(ByteSink sink, MeshEdgeSet first, EdgeCursor firstCursor, MeshEdgeSet second, EdgeCursor secondCursor, int layerIndex)
    {
        // Merge mode needs both second and its cursor; otherwise only the first set is written.
        if (second != null && secondCursor != null)
        {
            var secondHasEdges = second.HasEdges();
            var firstHasEdges = first.HasEdges();
            firstCursor.Reset(first.GetOrigin(), first.GetData());
            secondCursor.Reset(second.GetOrigin(), second.GetData());
            // A row of -1 marks a set as exhausted; the loop stops once both are -1.
            var firstRow = -1;
            var secondRow = -1;
            if (firstHasEdges)
            {
                if (first.MoveNext(firstCursor))
                {
                    firstRow = firstCursor.GetRow();
                }
            }
            if (secondHasEdges && second.MoveNext(secondCursor))
            {
                secondRow = secondCursor.GetRow();
            }

            for (var row = 0; row < sink.GetRowCount(); row++)
            {
                if (firstRow < 0 && secondRow < 0)
                    break;

                // Rows absent from both sets get no BeginRow/EndRow pair.
                if (firstRow == row || secondRow == row)
                {
                    sink.BeginRow(row);
                    // The second set is written before the first within a row, so the first set's
                    // runs are applied last.
                    if (secondRow == row & secondHasEdges)
                    {
                        WriteRuns(secondRow, sink, secondCursor, true);
                        if (second.MoveNext(secondCursor))
                            secondRow = secondCursor.GetRow();
                        else
                            secondRow = -1;
                    }
                    if (firstRow == row & firstHasEdges)
                    {
                        WriteRuns(firstRow, sink, firstCursor, false);
                        if (first.MoveNext(firstCursor))
                            firstRow = firstCursor.GetRow();
                        else
                            firstRow = -1;
                    }
                    sink.EndRow(row);
                }
            }
            return;
        }

        if (first.HasEdges())
        {
            WriteAll(first, sink, firstCursor);
        }
    }

    private void WriteAll(MeshEdgeSet edges, ByteSink sink, EdgeCursor cursor)
    {
        cursor.Reset(edges.GetOrigin(), edges.GetData());
        while (edges.MoveNext(cursor))
        {
            var row = cursor.GetRow();
            sink.BeginRow(row);
            WriteRuns(row, sink, cursor, false);
            sink.EndRow(row);
        }
    }

    public void WriteRuns(int row, ByteSink sink, EdgeCursor cursor, bool secondary)
    {
        var remaining = cursor.GetRunCount();
        MatchEntry entry = cursor.GetCurrent();
        var data = cursor.GetData();
        while (true)
        {
            var start = entry.startCount;
            if (entry.setCount > 0)
            {
                sink.WriteSpan(start, row, entry.setCount, data, entry.start, secondary, ref pixelCount, ref intensitySum);
            }
            else
            {
                // A non-positive length encodes a fill: length -k gives end = start + k - 1, e.g.
                // start 10, length -3 spans 10..12 with one data byte.
                var end = start - entry.setCount - 1;
                sink.WriteFill(start, row, end, data[entry.start], secondary, ref pixelCount, ref intensitySum);
            }

            // The cursor must hold at least one run; a run count of zero would loop past the end.
            if (--remaining == 0)
                break;

            entry = cursor.MoveNext();
        }

        // Totals accumulate across all calls; BlockCount is the intensity sum in whole multiples
        // of 255.
        BlockCount = (int)(intensitySum / 255d);
        TotalBits = intensitySum;
    }
}
