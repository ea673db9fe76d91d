/// <summary>
/// Plain connection record pairing an EntrySource with a row, column and slot number; the
/// constructor stores all four through the setters, and nothing here checks or derives them.
/// </summary>
internal sealed class ItemBinding : ConnectionBase
{
	private EntrySource _Source;

	private int _Row;

	private int _Column;

	private int _Slot;

	public ItemBinding(EntrySource source, int row, int column, int slot)
	{
		SetSource(source);
		SetRow(row);
		SetColumn(column);
		SetSlot(slot);
	}

	public EntrySource GetSource()
	{
		return _Source;
	}

	public void SetSource(EntrySource value)
	{
		_Source = value;
	}

	public int GetRow()
	{
		return _Row;
	}

	public void SetRow(int value)
	{
		_Row = value;
	}

	public int GetColumn()
	{
		return _Column;
	}

	public void SetColumn(int value)
	{
		_Column = value;
	}

	public int GetSlot()
	{
		return _Slot;
	}

	public void SetSlot(int value)
	{
		_Slot = value;
	}
}
