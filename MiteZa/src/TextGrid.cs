/*
 * Parses space-separated text into one TextGrid per line, with that line's cells held in the
 * grid's rows list, and formats grids back into text. ParseTable takes the cell count from the
 * first non-blank line and pads or truncates every later line to it through ResizeRows.
 * FormatTables writes one grid per line, skipping any grid whose joined text is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class TextGrid
{
    private List<string> rows = new List<string>();

    public List<string> GetRows()
    {
        // Returns the live list, so changes the caller makes alter this grid.
        return rows;
    }

    public void SetRows(List<string> value)
    {
        rows = value;
    }

    public override string ToString()
    {
        return string.Join(StringPool.GetString(313760837), GetRows());
    }

    public TextGrid Clone()
    {
        TextGrid copy = new TextGrid();
        // ToList builds a new list, so edits to the copy's rows do not reach this grid.
        copy.SetRows(GetRows().ToList());
        return copy;
    }

    public void ResizeRows(int count)
    {
        if (GetRows().Count > count)
        {
            SetRows(GetRows().Take(count).ToList());
            return;
        }
        while (GetRows().Count < count)
        {
            GetRows().Add(StringPool.GetString(313727191));
        }
    }

    public static List<TextGrid> ParseTable(string text)
    {
        List<TextGrid> grids = new List<TextGrid>();
        if (string.IsNullOrEmpty(text))
        {
            return grids;
        }
        // A value of -1 means no line has been kept yet. Example: the lines "a b c", "d e" and "f
        // g h i" give 3 columns; "d e" is padded to 3 cells and the last line is cut to "f g h".
        int columnCount = -1;
        string[] lineSeparators = new string[] { StringPool.GetString(313769905), StringPool.GetString(313758690), StringPool.GetString(313769894) };
        foreach (string line in text.Split(lineSeparators, StringSplitOptions.RemoveEmptyEntries))
        {
            string[] cells = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // A line made only of spaces splits to nothing and is skipped, so it cannot set the
            // column count.
            if (cells.Length == 0)
            {
                continue;
            }
            TextGrid grid = new TextGrid();
            grid.SetRows(cells.ToList());
            if (columnCount == -1)
            {
                columnCount = cells.Length;
            }
            else
            {
                grid.ResizeRows(columnCount);
            }
            grids.Add(grid);
        }
        return grids;
    }

    public static string FormatTables(List<TextGrid> grids)
    {
        string result = string.Empty;
        foreach (TextGrid grid in grids)
        {
            if (string.IsNullOrEmpty(grid.ToString()))
            {
                continue;
            }
            result = result + grid.ToString() + Environment.NewLine;
        }
        return result;
    }
}
