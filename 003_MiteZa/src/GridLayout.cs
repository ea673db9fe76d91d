using SkiaSharp;

/// <summary>
/// Grid layout with columns, rows of cells, scrolling and height limits.
/// </summary>
public interface GridLayout : IItemContainer, INamedObject
{
    /// <summary>
    /// Columns can be fixed width or auto-sized, with a weight for sharing space.
    /// </summary>
    void AddColumn(int width, bool autoSize, float weight);

    void AddColumns(float[] widths);

    /// <summary>
    /// Each object in the array is one cell of the row.
    /// </summary>
    void AddRow(object[] cells);

    bool get_ScrollEnabled();
    void set_ScrollEnabled(bool value);

    SKColor get_SkBackColor();
    void set_SkBackColor(SKColor value);

    void SetRowHeight(int height);

    int get_MaxHeight();
    void set_MaxHeight(int value);

    int get_MinHeight();
    void set_MinHeight(int value);

    void Clear();
}
