/// <summary>
/// Groups the settings that describe one resin: a visibility flag plus setting objects for type,
/// density, cost, unit, cost measure, mass unit, color, transparency and name. Each property only
/// reads or replaces its backing field, so the setting objects are shared with whoever assigned
/// them and stay null until set. Density and cost share one setting type. Each other entry uses its
/// own type.
/// </summary>
internal sealed class ResinMaterial
{
	/// <summary>
	/// This is the only plain value here; every other member holds a setting object.
	/// </summary>
	private bool isVisible;

	private TextSetting resinType;

	private NumericParameter6 resinDensity;

	private NumericParameter6 resinCost;

	private SettingItem2 resinUnit;

	private NumericSetting2 resinCostMeasure;

	private ChoiceSetting resinMassUnit;

	private IntegerSetting colorSetting;

	private BoolSetting isTransparent;

	private TextSettings nameSetting;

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

	public TextSetting resintype
	{
		get
		{
			return resinType;
		}
		set
		{
			resinType = value;
		}
	}

	public NumericParameter6 resindensity
	{
		get
		{
			return resinDensity;
		}
		set
		{
			resinDensity = value;
		}
	}

	public NumericParameter6 resincost
	{
		get
		{
			return resinCost;
		}
		set
		{
			resinCost = value;
		}
	}

	public SettingItem2 resinunit
	{
		get
		{
			return resinUnit;
		}
		set
		{
			resinUnit = value;
		}
	}

	public NumericSetting2 resincostmeasure
	{
		get
		{
			return resinCostMeasure;
		}
		set
		{
			resinCostMeasure = value;
		}
	}

	public ChoiceSetting resinmassunit
	{
		get
		{
			return resinMassUnit;
		}
		set
		{
			resinMassUnit = value;
		}
	}

	public IntegerSetting color
	{
		get
		{
			return colorSetting;
		}
		set
		{
			colorSetting = value;
		}
	}

	public BoolSetting is_transparent
	{
		get
		{
			return isTransparent;
		}
		set
		{
			isTransparent = value;
		}
	}

	public TextSettings Name
	{
		get
		{
			return nameSetting;
		}
		set
		{
			nameSetting = value;
		}
	}
}
