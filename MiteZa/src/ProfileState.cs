/// <summary>
/// Holds state for one profile: a byte level, an active flag, priority, retry count and timeout
/// integers, lists of ProfileItem and Vector2 values, and a LongPoint array. Every getter and
/// setter pair only reads or replaces its field, so callers share the very list and array instances
/// they pass in, and each starts as null until set.
/// </summary>
internal sealed class ProfileState
{
	private byte level;

	private bool isActive;

	private int priority;

	private int retryCount;

	private int timeout;

	private System.Collections.Generic.List<ProfileItem> items;

	private System.Collections.Generic.List<Vector2> records;

	private LongPoint[] buffers;

	public byte GetLevel()
	{
		return level;
	}

	public void SetLevel(byte value)
	{
		level = value;
	}

	public bool GetIsActive()
	{
		return isActive;
	}

	public void SetIsActive(bool value)
	{
		isActive = value;
	}

	public int GetPriority()
	{
		return priority;
	}

	public void SetPriority(int value)
	{
		priority = value;
	}

	public int GetRetryCount()
	{
		return retryCount;
	}

	public void SetRetryCount(int value)
	{
		retryCount = value;
	}

	public int GetTimeout()
	{
		return timeout;
	}

	public void SetTimeout(int value)
	{
		timeout = value;
	}

	public System.Collections.Generic.List<ProfileItem> GetItems()
	{
		return items;
	}

	public void SetItems(System.Collections.Generic.List<ProfileItem> value)
	{
		items = value;
	}

	public System.Collections.Generic.List<Vector2> GetRecords()
	{
		return records;
	}

	public void SetRecords(System.Collections.Generic.List<Vector2> value)
	{
		records = value;
	}

	public LongPoint[] GetBuffers()
	{
		return buffers;
	}

	public void SetBuffers(LongPoint[] value)
	{
		buffers = value;
	}
}
