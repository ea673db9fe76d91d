/// <summary>
/// Plain column/row pair; the constructor's first argument becomes Column and the second becomes
/// Row.
/// </summary>
internal struct GridCell3
{
	public int Column;

	public int Row;

	public GridCell3(int escHold, int simpleClick)
	{
		Column = escHold;
		Row = simpleClick;
	}
}
