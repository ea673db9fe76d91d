/*
 * Grid container: columns are defined by width, auto-size flag and weight, or by a list of widths,
 * and rows of cells are appended to them. ClearAll empties the grid.
 */
using SkiaSharp;

public interface GridLayout : IItemContainer, INamedObject
{
    void AddColumn(int width, bool autoSize, float weight);

    void AddColumns(params float[] widths);

    void AddRow(params object[] cells);

    bool ScrollEnabled { get; set; }

    SKColor SkBackColor { get; set; }

    /// <summary>
    /// Write-only; the padding cannot be read back through this interface.
    /// </summary>
    int CellPadding { set; }

    int MaxHeight { get; set; }

    int MinHeight { get; set; }

    void ClearAll();
}
