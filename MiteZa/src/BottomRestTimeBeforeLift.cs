/*
 * Holds one numeric setting along with its minimum and maximum, its alarm thresholds, a step size,
 * a decimal-place count, a tooltip, a display name, a unit, and visible and enabled flags, each
 * kept in a private field behind a public get/set property. No setter checks or links these
 * values, so it is up to the callers to keep minvalue at or below currentvalue, and currentvalue
 * at or below maxvalue, or to move by stepvalue.
 */
using System;

sealed class BottomRestTimeBeforeLift
{
	/// <summary>
	/// No constructor sets these fields, so until a setter runs the strings are null, the doubles
	/// are 0, decimalPlaces is 0 and both flags are false.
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
	/// The @ prefix lets the C# keyword decimal be used as the property name; the property holds an
	/// int count of places, not a decimal value.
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
