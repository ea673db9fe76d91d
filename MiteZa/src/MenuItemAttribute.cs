/*
 * Attribute that attaches menu data to a member: a label, tooltip, command category and sort
 * order, plus an icon and category name that only their property setters assign. Each property
 * only reads or writes its own field.
 */
using System;

internal sealed class MenuItemAttribute : Attribute
{
	private string label;

	private string tooltip;

	private CommandCategory kind;

	private SkiaSharp.SKBitmap icon;

	private string category;

	private int order;

	public MenuItemAttribute(string label, CommandCategory kind, string tooltip, int order = 0)
	{
		Label = label;
		Tooltip = tooltip;
		Kind = kind;
		Order = order;
	}

	/// <summary>
	/// This overload leaves Label null; in both overloads Order is 0 unless given.
	/// </summary>
	public MenuItemAttribute(CommandCategory kind, string tooltip, int order = 0)
	{
		Tooltip = tooltip;
		Kind = kind;
		Order = order;
	}

	public string Label
	{
		get
		{
			return label;
		}
		set
		{
			label = value;
		}
	}

	public string Tooltip
	{
		get
		{
			return tooltip;
		}
		set
		{
			tooltip = value;
		}
	}

	public CommandCategory Kind
	{
		get
		{
			return kind;
		}
		set
		{
			kind = value;
		}
	}

	public SkiaSharp.SKBitmap Icon
	{
		get
		{
			return icon;
		}
		set
		{
			icon = value;
		}
	}

	public string Category
	{
		get
		{
			return category;
		}
		set
		{
			category = value;
		}
	}

	public int Order
	{
		get
		{
			return order;
		}
		set
		{
			order = value;
		}
	}
}
