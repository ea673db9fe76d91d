/// <summary>
/// Connection entry that records a source, an interval, a count, a limit and a target range, all
/// set by the constructor through the setters. The accessors only read or replace their fields, and
/// nothing here keeps count within limit or checks the interval.
/// </summary>
internal sealed class ScheduledEntry : ConnectionBase
{
	private EntrySource source;

	private int interval;

	private int count;

	private int limit;

	public ValueRange Target;

	public ScheduledEntry(EntrySource source, int interval, int count, int limit, ValueRange target)
	{
		SetSource(source);
		SetInterval(interval);
		SetCount(count);
		SetLimit(limit);
		Target = target;
	}

	public EntrySource GetSource()
	{
		return source;
	}

	public void SetSource(EntrySource value)
	{
		source = value;
	}

	public int GetInterval()
	{
		return interval;
	}

	public void SetInterval(int value)
	{
		interval = value;
	}

	public int GetCount()
	{
		return count;
	}

	public void SetCount(int value)
	{
		count = value;
	}

	public int GetLimit()
	{
		return limit;
	}

	public void SetLimit(int value)
	{
		limit = value;
	}
}
