/*
 * Carries one numeric setting with its range, alarm bounds, step, decimal-place count, tooltip,
 * display name, unit and two flags, and exposes each private field through a public property of
 * the same type. The setters store values without checks and no method compares them, so nothing
 * keeps currentvalue between minvalue and maxvalue; any such check has to happen where these
 * properties are read.
 */
using System;

sealed class NormalLayerLiftSpeed
{
	/// <summary>
	/// Without a constructor, the strings start as null, the doubles as 0, decimalPlaces as 0 and
	/// both flags as false until they are assigned.
	/// </summary>
	string type;
	double currentValue;
	double defaultValue;
	double maxValue;
	double minValue;
	double maxAlarmValue;
	double minAlarmValue;
	double stepValue;
	int decimalPlaces;
	string toolTip;
	string showName;
	string unit;
	bool isVisible;
	bool isEnabled;

	public string Type
	{
		get
		{
			return type;
		}
		set
		{
			type = value;
		}
	}
	public double currentvalue
	{
		get
		{
			return currentValue;
		}
		set
		{
			currentValue = value;
		}
	}
	public double defaultvalue
	{
		get
		{
			return defaultValue;
		}
		set
		{
			defaultValue = value;
		}
	}
	public double maxvalue
	{
		get
		{
			return maxValue;
		}
		set
		{
			maxValue = value;
		}
	}
	public double minvalue
	{
		get
		{
			return minValue;
		}
		set
		{
			minValue = value;
		}
	}
	public double maxalarmvalue
	{
		get
		{
			return maxAlarmValue;
		}
		set
		{
			maxAlarmValue = value;
		}
	}
	public double minalarmvalue
	{
		get
		{
			return minAlarmValue;
		}
		set
		{
			minAlarmValue = value;
		}
	}
	public double stepvalue
	{
		get
		{
			return stepValue;
		}
		set
		{
			stepValue = value;
		}
	}
	/// <summary>
	/// The property is named with @ because decimal is a reserved word; its backing value is an int
	/// count of places.
	/// </summary>
	public int @decimal
	{
		get
		{
			return decimalPlaces;
		}
		set
		{
			decimalPlaces = value;
		}
	}
	public string tooltip
	{
		get
		{
			return toolTip;
		}
		set
		{
			toolTip = value;
		}
	}
	public string showname
	{
		get
		{
			return showName;
		}
		set
		{
			showName = value;
		}
	}
	public string Unit
	{
		get
		{
			return unit;
		}
		set
		{
			unit = value;
		}
	}
	public bool visible
	{
		get
		{
			return isVisible;
		}
		set
		{
			isVisible = value;
		}
	}
	public bool enable
	{
		get
		{
			return isEnabled;
		}
		set
		{
			isEnabled = value;
		}
	}
}
