/*
 * Row and column of a grid cell, each cell built with the constructor getting a random light
 * color.
 */
using SkiaSharp;

public struct GridCell2
{
	public int Row;

	public int Column;

	public SKColor Color = SkiaHelpers.RandomLightColor();

	public GridCell2(int row, int column)
	{
		Row = row;
		Column = column;
	}
}
