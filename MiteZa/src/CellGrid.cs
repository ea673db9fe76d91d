/*
 * Lays a padded rectangle out as a uniform grid of RegionFilter cells and maps X and Y coordinates
 * to cell indices, so AreInSameCell can test whether two points share a cell. When splitting is
 * off, the whole padded area is a single cell whose four edge flags are all true.
 */
using System.Collections.Generic;

internal sealed class CellGrid
{
    /// <summary>最小包围盒点</summary>
    public float minX;
    public float minY;

    public float width;
    public float height;

    public bool isSplit;
    public int columns;
    public int rows;

    public float cellWidth;
    public float cellHeight;

    public List<RegionFilter> cells = new List<RegionFilter>();
    public CellGrid(bool IsSubOverlap, int subRowCount, int subColumnCount,
        ref Vector32 SmallArgument, ref Vector32 BigPlus)
    {
        isSplit = IsSubOverlap;
        columns = subRowCount;
        rows = subColumnCount;
        float fe = 0.1f;
        minX = SmallArgument.X - fe;
        minY = SmallArgument.Y - fe;

        // BigPlus is used as an extent, not a far corner: SmallArgument.X 0 and BigPlus.X 10 give
        // minX -0.1 and width 10.2, a 0.1 margin on each side.
        width = BigPlus.X + 2 * fe;
        height = BigPlus.Y + 2 * fe;
        if (!IsSubOverlap)
        {
            columns = 1;
            rows = 1;
            RegionFilter SData = new RegionFilter(minX, minY,
                width, height, true, true, true, true);
            cells.Add(SData);
            return;
        }

        cellWidth = width / subRowCount;
        cellHeight = height / subColumnCount;

        // i steps along X across subRowCount cells and j along Y, so cell (i, j) sits at list
        // index i * subColumnCount + j. Its flags mark the first and last column and the first and
        // last row.
        for (int i = 0; i < subRowCount; i++)
        {
            for (int j = 0; j < subColumnCount; j++)
            {
                float Xtent = cellWidth * i + minX;
                float Ytent = cellHeight * j + minY;
                RegionFilter SData = new RegionFilter(Xtent, Ytent,
                    cellWidth, cellHeight, i == 0, i == subRowCount - 1, j == 0, j == subColumnCount - 1);
                cells.Add(SData);
            }
        }
    }
    public int GetColumn(float fx)
    {
        // The result is not clamped, so a point beyond the right edge gives an index past the last
        // column.
        return (int)((fx - minX) / cellWidth);
    }

    public int GetRow(float fy)
    {
        return (int)((fy - minY) / cellHeight);
    }

    public bool AreInSameCell(ref Vector2 fPoint, ref Vector2 sPoint)
    {
        if (GetColumn(fPoint.X) != GetColumn(sPoint.X))
        {
            return false;
        }

        if (GetRow(fPoint.Y) != GetRow(sPoint.Y))
        {
            return false;
        }

        return true;
    }
}
