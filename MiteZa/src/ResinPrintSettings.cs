/// <summary>
/// Holds one set of resin print parameters as plain get/set pairs over private fields. The fields
/// cover bottom-layer and normal-layer variants of exposure, rest, lift, drop and edge-exposure
/// values, plus three visibility flags. No member reads another, so values can be set in any order,
/// and nothing is validated or derived. A new instance holds each field's default value, false for
/// the flags, until it is assigned.
/// </summary>
internal sealed class ResinPrintSettings
{
    /// <summary>
    /// _visible and the two drop-height flags are the only plain booleans. Every other field holds
    /// a value of its own descriptor type, and that type, not this class, decides what the value
    /// means.
    /// </summary>
    private bool _visible;
    private bool _bottomLayerDropHeightVisible;
    private bool _normalLayerDropHeightVisible;
    /// <summary>
    /// The matching model and tips are stored beside the numeric settings, but no member here reads
    /// them.
    /// </summary>
    private ConfigOption _matchingResinModel;
    private SettingRecord _matchingResinTips;
    private ValueDescriptor _layerHeight;
    /// <summary>
    /// The bottom and transition layer counts share the ParameterInfo type, while the transition
    /// type uses ParameterMetadata.
    /// </summary>
    private ParameterInfo _bottomLayerCount;
    /// <summary>
    /// Normal and bottom exposure times share one type, so a value read from one property can be
    /// assigned straight to the other.
    /// </summary>
    private ParameterDescriptor12 _normalExposureTime;
    private ParameterDescriptor12 _bottomLayerExposureTime;
    private ParameterInfo _transitionLayerCount;
    private ParameterMetadata _transitionLayerType;
    private SettingEntry _printWaitMode;
    /// <summary>
    /// Rest times come in normal/bottom pairs. Before-lift and after-lift use a different type for
    /// each variant, while after-retract uses NumericSetting9 for both, so only that pair can be
    /// assigned across directly.
    /// </summary>
    private DisplayParameter _normalRestTimeBeforeLift;
    private BottomRestTimeBeforeLift _bottomRestTimeBeforeLift;
    private NumericSetting9 _normalRestTimeAfterRetract;
    private NumericSetting9 _bottomRestTimeAfterRetract;
    private ValueRangeDescriptor _normalRestTimeAfterLift;
    private ParameterSetting2 _bottomRestTimeAfterLift;
    /// <summary>
    /// Both light-off times share ParameterDescriptor11.
    /// </summary>
    private ParameterDescriptor11 _lightOffTime;
    private ParameterDescriptor11 _bottomLightOffTime;
    /// <summary>
    /// There are two sets of lift heights, the unsuffixed pair and the pair ending in 2, and the
    /// four fields have four distinct types. None of them can be assigned to another without
    /// conversion.
    /// </summary>
    private DoubleSetting _bottomLayerLiftHeight;
    private NumericParameter9 _normalLayerLiftHeight;
    private ParameterDescriptor14 _bottomLayerLiftHeight2;
    private ParameterSettings3 _normalLayerLiftHeight2;
    /// <summary>
    /// The bottom fields also use the NormalLayerLiftSpeed type, so only the field name tells the
    /// bottom lift speeds from the normal ones.
    /// </summary>
    private NormalLayerLiftSpeed _bottomLayerLiftSpeed;
    private NormalLayerLiftSpeed _normalLayerLiftSpeed;
    private NormalLayerLiftSpeed _bottomLayerLiftSpeed2;
    private NormalLayerLiftSpeed _normalLayerLiftSpeed2;
    /// <summary>
    /// Drop speeds also come as an unsuffixed pair and a pair ending in 2. Unlike the lift speeds,
    /// each of the four fields has its own type.
    /// </summary>
    private DoubleRangeSpec _bottomLayerDropSpeed;
    private NormalLayerDropSpeed _normalLayerDropSpeed;
    private ParameterSetting _bottomLayerDropSpeed2;
    private ParameterDescriptor5 _normalLayerDropSpeed2;
    /// <summary>
    /// Both drop heights ending in 2 share ParameterDescription, so either can take the other's
    /// value directly.
    /// </summary>
    private ParameterDescription _normalLayerDropHeight2;
    private ParameterDescription _bottomLayerDropHeight2;
    /// <summary>
    /// Edge exposure in mm uses NumericParameter12 for both layer groups. The edge exposure times
    /// use NumericSetting4 for normal layers and SliderDefinition for bottom layers.
    /// </summary>
    private NumericParameter12 _edgeExposureMm;
    private NumericParameter12 _bottomEdgeExposureMm;
    private NumericSetting4 _edgeExposureTimes;
    private SliderDefinition _bottomEdgeExposureTimes;
    /// <summary>
    /// Holds a ControlState that has no bottom/normal counterpart.
    /// </summary>
    private ControlState _acModeType;

    /// <summary>
    /// Property names are lowercase, some with underscores, and differ from their camel-case
    /// fields. Renaming a property changes the member name every caller uses, even though the field
    /// behind it stays the same.
    /// </summary>
    public bool visible
    {
        get
        {
            return _visible;
        }
        set
        {
            _visible = value;
        }
    }
    /// <summary>
    /// The two drop-height flags are independent of each other and of visible. Setting one leaves
    /// the others as they were.
    /// </summary>
    public bool bottom_layer_drop_height_visible
    {
        get
        {
            return _bottomLayerDropHeightVisible;
        }
        set
        {
            _bottomLayerDropHeightVisible = value;
        }
    }
    public bool normal_layer_drop_height_visible
    {
        get
        {
            return _normalLayerDropHeightVisible;
        }
        set
        {
            _normalLayerDropHeightVisible = value;
        }
    }
    /// <summary>
    /// Returns whatever ConfigOption was last assigned, or the type's default if it was never set.
    /// </summary>
    public ConfigOption matchingresinmodel
    {
        get
        {
            return _matchingResinModel;
        }
        set
        {
            _matchingResinModel = value;
        }
    }
    public SettingRecord matchingresintips
    {
        get
        {
            return _matchingResinTips;
        }
        set
        {
            _matchingResinTips = value;
        }
    }
    /// <summary>
    /// Layer height has a single value shared by all layers, with no bottom variant.
    /// </summary>
    public ValueDescriptor layerheight
    {
        get
        {
            return _layerHeight;
        }
        set
        {
            _layerHeight = value;
        }
    }
    public ParameterInfo bottomlayercount
    {
        get
        {
            return _bottomLayerCount;
        }
        set
        {
            _bottomLayerCount = value;
        }
    }
    public ParameterDescriptor12 normalexposuretime
    {
        get
        {
            return _normalExposureTime;
        }
        set
        {
            _normalExposureTime = value;
        }
    }
    public ParameterDescriptor12 bottomlayerexposuretime
    {
        get
        {
            return _bottomLayerExposureTime;
        }
        set
        {
            _bottomLayerExposureTime = value;
        }
    }
    public ParameterInfo transitionlayercount
    {
        get
        {
            return _transitionLayerCount;
        }
        set
        {
            _transitionLayerCount = value;
        }
    }
    public ParameterMetadata transitionlayertype
    {
        get
        {
            return _transitionLayerType;
        }
        set
        {
            _transitionLayerType = value;
        }
    }
    /// <summary>
    /// Print wait mode is stored as a SettingEntry and is not tied to any of the rest-time members.
    /// </summary>
    public SettingEntry printwaitmode
    {
        get
        {
            return _printWaitMode;
        }
        set
        {
            _printWaitMode = value;
        }
    }
    public DisplayParameter normalresttimebeforelift
    {
        get
        {
            return _normalRestTimeBeforeLift;
        }
        set
        {
            _normalRestTimeBeforeLift = value;
        }
    }
    public BottomRestTimeBeforeLift bottomresttimebeforelift
    {
        get
        {
            return _bottomRestTimeBeforeLift;
        }
        set
        {
            _bottomRestTimeBeforeLift = value;
        }
    }
    public NumericSetting9 normalresttimeafterretract
    {
        get
        {
            return _normalRestTimeAfterRetract;
        }
        set
        {
            _normalRestTimeAfterRetract = value;
        }
    }
    public NumericSetting9 bottomresttimeafterretract
    {
        get
        {
            return _bottomRestTimeAfterRetract;
        }
        set
        {
            _bottomRestTimeAfterRetract = value;
        }
    }
    public ValueRangeDescriptor normalresttimeafterlift
    {
        get
        {
            return _normalRestTimeAfterLift;
        }
        set
        {
            _normalRestTimeAfterLift = value;
        }
    }
    public ParameterSetting2 bottomresttimeafterlift
    {
        get
        {
            return _bottomRestTimeAfterLift;
        }
        set
        {
            _bottomRestTimeAfterLift = value;
        }
    }
    public ParameterDescriptor11 lightofftime
    {
        get
        {
            return _lightOffTime;
        }
        set
        {
            _lightOffTime = value;
        }
    }
    public ParameterDescriptor11 bottomlightofftime
    {
        get
        {
            return _bottomLightOffTime;
        }
        set
        {
            _bottomLightOffTime = value;
        }
    }
    /// <summary>
    /// bottomlayerliftheight and bottomlayerliftheight2 have separate backing fields, so writing
    /// one leaves the other unchanged.
    /// </summary>
    public DoubleSetting bottomlayerliftheight
    {
        get
        {
            return _bottomLayerLiftHeight;
        }
        set
        {
            _bottomLayerLiftHeight = value;
        }
    }
    public NumericParameter9 normallayerliftheight
    {
        get
        {
            return _normalLayerLiftHeight;
        }
        set
        {
            _normalLayerLiftHeight = value;
        }
    }
    public ParameterDescriptor14 bottomlayerliftheight2
    {
        get
        {
            return _bottomLayerLiftHeight2;
        }
        set
        {
            _bottomLayerLiftHeight2 = value;
        }
    }
    public ParameterSettings3 normallayerliftheight2
    {
        get
        {
            return _normalLayerLiftHeight2;
        }
        set
        {
            _normalLayerLiftHeight2 = value;
        }
    }
    /// <summary>
    /// Each lift-speed setter writes only its own field, even though all four fields share one
    /// type.
    /// </summary>
    public NormalLayerLiftSpeed bottomlayerliftspeed
    {
        get
        {
            return _bottomLayerLiftSpeed;
        }
        set
        {
            _bottomLayerLiftSpeed = value;
        }
    }
    public NormalLayerLiftSpeed normallayerliftspeed
    {
        get
        {
            return _normalLayerLiftSpeed;
        }
        set
        {
            _normalLayerLiftSpeed = value;
        }
    }
    public NormalLayerLiftSpeed bottomlayerliftspeed2
    {
        get
        {
            return _bottomLayerLiftSpeed2;
        }
        set
        {
            _bottomLayerLiftSpeed2 = value;
        }
    }
    public NormalLayerLiftSpeed normallayerliftspeed2
    {
        get
        {
            return _normalLayerLiftSpeed2;
        }
        set
        {
            _normalLayerLiftSpeed2 = value;
        }
    }
    public DoubleRangeSpec bottomlayerdropspeed
    {
        get
        {
            return _bottomLayerDropSpeed;
        }
        set
        {
            _bottomLayerDropSpeed = value;
        }
    }
    public NormalLayerDropSpeed normallayerdropspeed
    {
        get
        {
            return _normalLayerDropSpeed;
        }
        set
        {
            _normalLayerDropSpeed = value;
        }
    }
    /// <summary>
    /// bottomlayerdropspeed2 is independent of bottomlayerdropspeed. Updating one does not touch
    /// the other.
    /// </summary>
    public ParameterSetting bottomlayerdropspeed2
    {
        get
        {
            return _bottomLayerDropSpeed2;
        }
        set
        {
            _bottomLayerDropSpeed2 = value;
        }
    }
    public ParameterDescriptor5 normallayerdropspeed2
    {
        get
        {
            return _normalLayerDropSpeed2;
        }
        set
        {
            _normalLayerDropSpeed2 = value;
        }
    }
    public ParameterDescription normallayerdropheight2
    {
        get
        {
            return _normalLayerDropHeight2;
        }
        set
        {
            _normalLayerDropHeight2 = value;
        }
    }
    public ParameterDescription bottomlayerdropheight2
    {
        get
        {
            return _bottomLayerDropHeight2;
        }
        set
        {
            _bottomLayerDropHeight2 = value;
        }
    }
    /// <summary>
    /// Edge exposure mm for normal and bottom layers are stored separately despite their shared
    /// type.
    /// </summary>
    public NumericParameter12 edgeexposuremm
    {
        get
        {
            return _edgeExposureMm;
        }
        set
        {
            _edgeExposureMm = value;
        }
    }
    public NumericParameter12 bottomedgeexposuremm
    {
        get
        {
            return _bottomEdgeExposureMm;
        }
        set
        {
            _bottomEdgeExposureMm = value;
        }
    }
    public NumericSetting4 edgeexposuretimes
    {
        get
        {
            return _edgeExposureTimes;
        }
        set
        {
            _edgeExposureTimes = value;
        }
    }
    /// <summary>
    /// The bottom edge exposure times use SliderDefinition, while the normal ones use
    /// NumericSetting4, so a value cannot be copied across without conversion.
    /// </summary>
    public SliderDefinition bottomedgeexposuretimes
    {
        get
        {
            return _bottomEdgeExposureTimes;
        }
        set
        {
            _bottomEdgeExposureTimes = value;
        }
    }
    /// <summary>
    /// Returns the last ControlState assigned, or the type's default if it was never set.
    /// </summary>
    public ControlState ac_mode_type
    {
        get
        {
            return _acModeType;
        }
        set
        {
            _acModeType = value;
        }
    }
}
