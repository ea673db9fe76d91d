/// <summary>
/// Plain holder for the automatic support options. Every property is a bare get/set pair over its
/// field, with no validation, defaults or change notification, so range checks and defaults must
/// live in the setting objects themselves or in the code that fills them.
/// </summary>
internal sealed class SupportSettings3
{
	/// <summary>
	/// Starts false, like any unset bool field; nothing in this class sets it otherwise.
	/// </summary>
	private bool _visible;
        
	/// <summary>
	/// Every setting field below stays null until a caller assigns it, so readers must expect null
	/// for any option that was never loaded.
	/// </summary>
	private ParameterDescriptor _supportDensity;

	/// <summary>
	/// Each option field has its own declared type, so a value prepared for one option fits only
	/// the property whose type matches exactly; the compiler rejects any other type at assignment.
	/// </summary>
	private NumericParameter5 _supportLengthMin;
	
	/// <summary>
	/// Shares ControlParameter3 with _maxSnappingAngle, so values can pass between autosupportangle
	/// and maxSnappingAngle with no type error; only the property name keeps the two angles apart.
	/// </summary>
	private ControlParameter3 _autoSupportAngle;
	
	private ScalarParameter _touchTipDistance;
	
	private ParameterDescriptor10 _zLiftHeightInSupportMode;
	
	/// <summary>
	/// ValueSettings here is a different type from the ValueSetting used for the spacing, pillar
	/// length and middle distance fields, even though the names differ by one letter.
	/// </summary>
	private ValueSettings _supportConnMinHeight;
	
	private CrossWidthValue _supportCrossWidth;
	
	private NumericSetting7 _supportHiddenAngle;
	
	/// <summary>
	/// One of three BoolSetting fields, along with _realtimeAddSupport and _supportCrossEnable, so
	/// these three flags accept each other's values. The other on/off options each use a distinct
	/// type.
	/// </summary>
	private BoolSetting _enableSupportModelCenter;
	
	private BooleanSettingInfo _showSupportGuideline;
	
	private BoolSetting _realtimeAddSupport;
	
	private BoolSetting _supportCrossEnable;
	
	private FlagSetting2 _supportInShellEnable;
	
	private SettingItem _supportEnhancedAutomaticEnable;
	
	private BoolSetting3 _supportSlimAttachFlag;
	
	private ValueParameter4 _minimalSupportCrossSpacingZ;
	
	private ControlParameter _maximalSupportCrossSpacingXy;
	
	private ControlParameter2 _supportMarginFromEdge;
	
	/// <summary>
	/// Shares ValueSetting with _supportMaxSmallPillarLength and _middleSupportDistance, so all
	/// three properties accept the same kind of value.
	/// </summary>
	private ValueSetting _supportSpacingFromModel;
	
	private ValueSetting _supportMaxSmallPillarLength;
	
	private ParameterDescriptor3 _supportMaxOffsetFromContact;
	
	private NumericSetting6 _supportCrossDiameter;
	
	/// <summary>
	/// Uses the same ParameterSettings2 type as _diameterOfBossBottom, so boss height and boss
	/// bottom diameter are interchangeable by type.
	/// </summary>
	private ParameterSettings2 _heightOfBoss;
	
	private AlarmRangeSettings _distForkToHornEnd;
	
	private NumericSetting8 _triggerHeightOfLowMidSupDiam;
	
	private ParameterInfo2 _radiusOfAdsorption;
	
	/// <summary>
	/// Uses the same ParameterDescriptor type as _supportDensity, so the overall and model-bottom
	/// densities can be swapped without any type error.
	/// </summary>
	private ParameterDescriptor _modelBottomSupportDensity;
	
	private ParameterSettings2 _diameterOfBossBottom;
	
	private ValueSetting _middleSupportDistance;
	
	private BooleanSetting _autoSupportAvoidHoles;
	
	private ParameterSetting5 _enhancedAutoSupportMode;
	
	private OptionItem _generateBidirectionalCrossStructure;
	
	private BoolOption _autoSnapping;
	
	private ControlParameter3 _maxSnappingAngle;
	
	/// <summary>
	/// Each property below reads and writes only its own field, and no field depends on another.
	/// Assigning options in any order therefore gives the same final state.
	/// </summary>
	private ChoiceSetting2 _boundarySupportAdditionMode;

	/// <summary>
	/// Property names are all lower case and differ from their field names. They are kept as
	/// written, since serialization or lookup by name may depend on the exact spelling.
	/// </summary>
	public bool visible
    {
        get
        {
            // Returns false until a caller sets it, because the setter is the only writer of this
            // field.
            return _visible;
        }
        set
        {
            // Takes either value with no condition. Setting the same value again changes nothing
            // observable.
            _visible = value;
        }
    }

    public ParameterDescriptor supportdensity
    {
        get
        {
            // Returns whatever was last assigned, including null when the setter was last given
            // null.
            return _supportDensity;
        }
        set
        {
            // Overwrites the previous value with no check, so the last assignment wins.
            _supportDensity = value;
        }
    }

    public NumericParameter5 supportlengthmin
    {
        get
        {
            return _supportLengthMin;
        }
        set
        {
            _supportLengthMin = value;
        }
    }

    public ControlParameter3 autosupportangle
    {
        get
        {
            return _autoSupportAngle;
        }
        set
        {
            // The value lands only in _autoSupportAngle. maxSnappingAngle, which has the same
            // type, is untouched.
            _autoSupportAngle = value;
        }
    }

    public ScalarParameter touchtipdistance
    {
        get
        {
            return _touchTipDistance;
        }
        set
        {
            _touchTipDistance = value;
        }
    }

    public ParameterDescriptor10 zliftheightinsupportmode
    {
        get
        {
            return _zLiftHeightInSupportMode;
        }
        set
        {
            // Stores the value alone; nothing here ties it to the mode kept by SupportModePanel.
            _zLiftHeightInSupportMode = value;
        }
    }

    public ValueSettings supportconnminheight
    {
        get
        {
            return _supportConnMinHeight;
        }
        set
        {
            _supportConnMinHeight = value;
        }
    }

    public CrossWidthValue supportcrosswidth
    {
        get
        {
            return _supportCrossWidth;
        }
        set
        {
            // No range or consistency check links the cross width to supportcrossdiameter; each is
            // stored on its own.
            _supportCrossWidth = value;
        }
    }

    public NumericSetting7 supporthiddenangle
    {
        get
        {
            return _supportHiddenAngle;
        }
        set
        {
            _supportHiddenAngle = value;
        }
    }

    /// <summary>
    /// The leading "b" and "mb" prefixes on this and the next two properties are part of the public
    /// names and must not be tidied away.
    /// </summary>
    public BoolSetting benablesupportmodelcenter
    {
        get
        {
            return _enableSupportModelCenter;
        }
        set
        {
            _enableSupportModelCenter = value;
        }
    }

    public BooleanSettingInfo bshowsupportguideline
    {
        get
        {
            return _showSupportGuideline;
        }
        set
        {
            _showSupportGuideline = value;
        }
    }

    public BoolSetting mbrealtimeaddsup
    {
        get
        {
            return _realtimeAddSupport;
        }
        set
        {
            // Writes only _realtimeAddSupport. The other two BoolSetting properties keep their own
            // values.
            _realtimeAddSupport = value;
        }
    }

    public BoolSetting supportcrossenable
    {
        get
        {
            return _supportCrossEnable;
        }
        set
        {
            _supportCrossEnable = value;
        }
    }

    public FlagSetting2 supportinshellenable
    {
        get
        {
            return _supportInShellEnable;
        }
        set
        {
            _supportInShellEnable = value;
        }
    }

    public SettingItem supportEnhancedAutomaticEnable
    {
        get
        {
            return _supportEnhancedAutomaticEnable;
        }
        set
        {
            // Declared as SettingItem, a type unlike the flag types used by the neighbouring
            // enable options, so values for those options cannot be assigned here.
            _supportEnhancedAutomaticEnable = value;
        }
    }

    public BoolSetting3 supportslimattachflag
    {
        get
        {
            return _supportSlimAttachFlag;
        }
        set
        {
            _supportSlimAttachFlag = value;
        }
    }

    public ValueParameter4 minimalsupportcrossspacingz
    {
        get
        {
            return _minimalSupportCrossSpacingZ;
        }
        set
        {
            // The minimal Z spacing and the maximal XY spacing use different types and are stored
            // independently; nothing here checks that one stays below the other.
            _minimalSupportCrossSpacingZ = value;
        }
    }

    public ControlParameter maximalsupportcrossspacingxy
    {
        get
        {
            return _maximalSupportCrossSpacingXy;
        }
        set
        {
            _maximalSupportCrossSpacingXy = value;
        }
    }

    public ControlParameter2 supportmarginfromedge
    {
        get
        {
            return _supportMarginFromEdge;
        }
        set
        {
            _supportMarginFromEdge = value;
        }
    }

    public ValueSetting supportspacingfrommodel
    {
        get
        {
            return _supportSpacingFromModel;
        }
        set
        {
            // Shares its field type with two other properties, so check the property name before
            // assigning.
            _supportSpacingFromModel = value;
        }
    }

    public ValueSetting supportmaxsmallpillarlength
    {
        get
        {
            return _supportMaxSmallPillarLength;
        }
        set
        {
            _supportMaxSmallPillarLength = value;
        }
    }

    public ParameterDescriptor3 supportmaxoffsetfromcontact
    {
        get
        {
            return _supportMaxOffsetFromContact;
        }
        set
        {
            _supportMaxOffsetFromContact = value;
        }
    }

    public NumericSetting6 supportcrossdiameter
    {
        get
        {
            return _supportCrossDiameter;
        }
        set
        {
            _supportCrossDiameter = value;
        }
    }

    public ParameterSettings2 heightofboss
    {
        get
        {
            return _heightOfBoss;
        }
        set
        {
            // Stored independently of diameterofbossbottom, even though both use
            // ParameterSettings2.
            _heightOfBoss = value;
        }
    }

    public AlarmRangeSettings distforktohornend
    {
        get
        {
            return _distForkToHornEnd;
        }
        set
        {
            _distForkToHornEnd = value;
        }
    }

    /// <summary>
    /// The mixed case in this name ("Lowmid") is part of the public name; renaming it breaks any
    /// code that binds by name.
    /// </summary>
    public NumericSetting8 triggerheightofLowmidsupdiam
    {
        get
        {
            return _triggerHeightOfLowMidSupDiam;
        }
        set
        {
            // The getter and setter use the field _triggerHeightOfLowMidSupDiam, whose
            // capitalisation differs from the property name.
            _triggerHeightOfLowMidSupDiam = value;
        }
    }

    public ParameterInfo2 radiusofadsorption
    {
        get
        {
            return _radiusOfAdsorption;
        }
        set
        {
            _radiusOfAdsorption = value;
        }
    }

    public ParameterDescriptor modelbottomsupportdensity
    {
        get
        {
            return _modelBottomSupportDensity;
        }
        set
        {
            // Keeps its own field, separate from supportdensity, so setting one density leaves the
            // other as it was, including null if it was never assigned.
            _modelBottomSupportDensity = value;
        }
    }

    public ParameterSettings2 diameterofbossbottom
    {
        get
        {
            return _diameterOfBossBottom;
        }
        set
        {
            _diameterOfBossBottom = value;
        }
    }

    public ValueSetting middlesupportdistance
    {
        get
        {
            return _middleSupportDistance;
        }
        set
        {
            _middleSupportDistance = value;
        }
    }

    /// <summary>
    /// These last properties use camel case, unlike the lower-case names above; keep each spelling
    /// as it stands.
    /// </summary>
    public BooleanSetting autoSupportAvoidHoles
    {
        get
        {
            return _autoSupportAvoidHoles;
        }
        set
        {
            // Accepts null like every other setting property; callers reading it must handle an
            // option that was never loaded.
            _autoSupportAvoidHoles = value;
        }
    }

    public ParameterSetting5 enhancedAutoSupportMode
    {
        get
        {
            return _enhancedAutoSupportMode;
        }
        set
        {
            // Stores the mode value without checking supportEnhancedAutomaticEnable, so the two
            // can be set in either order.
            _enhancedAutoSupportMode = value;
        }
    }

    public OptionItem generateBidirectionalCrossStructure
    {
        get
        {
            return _generateBidirectionalCrossStructure;
        }
        set
        {
            _generateBidirectionalCrossStructure = value;
        }
    }

    public BoolOption autoSnapping
    {
        get
        {
            return _autoSnapping;
        }
        set
        {
            // Snapping on/off and maxSnappingAngle are separate fields; reading the angle does not
            // depend on this flag.
            _autoSnapping = value;
        }
    }

    public ControlParameter3 maxSnappingAngle
    {
        get
        {
            return _maxSnappingAngle;
        }
        set
        {
            // Writes only _maxSnappingAngle, never _autoSupportAngle, even though the type is the
            // same.
            _maxSnappingAngle = value;
        }
    }

    public ChoiceSetting2 boundarySupportAdditionMode
    {
        get
        {
            return _boundarySupportAdditionMode;
        }
        set
        {
            // The last setter in the class. Like all the others, it stores the value as given and
            // raises no event.
            _boundarySupportAdditionMode = value;
        }
    }
}
