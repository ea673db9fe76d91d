/// <summary>
/// Carries either a message or a value of type T0. A non-empty message means the holder carries
/// text.
/// </summary>
internal sealed class ValueHolder<T0>
{
	private string text;

	private T0 value;

	public ValueHolder(string message)
	{
		SetText(message);
	}

	public ValueHolder(T0 item)
	{
		SetValue(item);
	}

	public string GetText()
	{
		return text;
	}

	public void SetText(string message)
	{
		text = message;
	}

	public T0 GetValue()
	{
		return value;
	}

	public void SetValue(T0 item)
	{
		value = item;
	}

	public bool HasText()
	{
		return !string.IsNullOrEmpty(GetText());
	}

	/// <summary>
	/// When text is present, it is shown as an error through the application logger and the method
	/// returns true. When the text is null or empty, nothing is logged and the method returns
	/// false.
	/// </summary>
	public bool LogTextIfPresent()
	{
		if (!HasText())
		{
			return false;
		}
		if (!string.IsNullOrEmpty(GetText()))
		{
			AppBootstrap.GetLogger().ShowError(GetText());
		}
		return true;
	}
}
