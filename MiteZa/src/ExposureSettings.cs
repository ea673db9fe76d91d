/*
 * Holds the values grouped under exposure settings: a visible flag plus fields for light intensity
 * PWM, anti-aliasing and blur, grey levels, circle offsets, image mask, surface roughness,
 * printing times, obscuring, scale compensation and center and matrix layout. Each public property
 * passes straight through to its private field, with no checks, conversion or change notification,
 * so the object stores only what callers assign. Public names are mostly lowercase and often
 * differ from the field names, so trace outside use by the property name.
 */
using System.Runtime.CompilerServices;    
using MiteZa.fservices.KeyService;

internal sealed class ExposureSettings
{
    /// <summary>
    /// Reads false until a caller sets visible; nothing here derives it from the other fields.
    /// </summary>
    private bool _visible;

    /// <summary>
    /// Bottom and normal PWM share the type ParameterDescriptor9, and their show-mode fields share
    /// NumericRange, so within each pair one value can be assigned to the other without a
    /// conversion.
    /// </summary>
    private ParameterDescriptor9 _bottomLightIntensityPwm;

    private NumericRange _bottomLightIntensityPwmShowMode;

    private ParameterDescriptor9 _normalLightIntensityPwm;

    private NumericRange _normalLightIntensityPwmShowMode;

    /// <summary>
    /// Exposed as bantialiasing. Six other fields below also get b-prefixed public names, while the
    /// obscure and scale-compensation flags use enable_ names instead.
    /// </summary>
    private OptionItem2 _antiAliasingEnabled;

    private SettingItem8 _edgeBlurType;

    private ChoiceConfig _antiAliasLevel;

    /// <summary>
    /// The three grey levels each have a different declared type (ParameterDescriptor7,
    /// ParameterDescriptor4, NumericSetting5), and nothing here checks that the min, mid and max
    /// levels are in order.
    /// </summary>
    private ParameterDescriptor7 _midGreyLevel;

    private ParameterDescriptor4 _minGreyLevel;

    private NumericSetting5 _maxGreyLevel;

    private ToggleSetting2 _imageBlurEnabled;

    private SettingItem3 _imageBlurPixel;

    /// <summary>
    /// Stored apart from the offset values it goes with; the offsets keep whatever they hold
    /// whichever way this toggle is set.
    /// </summary>
    private ToggleSetting _innerOuterCircleOffsetEnabled;

    private ItemOptions _printTimeCompensationEnabled;

    /// <summary>
    /// Inner and outer offsets share ValueConfig, but their bottom counterparts are declared as
    /// RangeSettings and DoubleRangeInfo, which differ from each other as well.
    /// </summary>
    private ValueConfig _innerCircleOffset;

    private ValueConfig _outerCircleOffset;

    private ValueSetting2 _circleParityDifference;

    private SettingDescriptor3 _bottomInnerOuterCircleOffsetEnabled;

    private RangeSettings _bottomInnerCircleOffset;

    private DoubleRangeInfo _bottomOuterCircleOffset;

    private FlagSetting _imageMaskEnabled;

    /// <summary>
    /// Set independently of _imageMaskEnabled; nothing here requires a file when the mask is on or
    /// clears it when the mask is off.
    /// </summary>
    private SettingItem4 _imageMaskFile;

    private SwitchSetting _surfaceRoughEditable;

    private IntegerRangeSpec _surfaceRoughLevel;

    /// <summary>
    /// Shares the type ValueParameter2 with _centerRadius.
    /// </summary>
    private ValueParameter2 _maskGrayscaleUnit;

    private ScaledAnalogSetting _modelSupportTimeSub;

    /// <summary>
    /// Software and actual printing times are each split into hour, minute and second fields. The
    /// minute fields share ParameterDescriptor16 and the second fields share IntParameter, while
    /// the two hour fields have different types. Nothing combines the parts into one duration or
    /// carries minutes or seconds over into the next unit.
    /// </summary>
    private NumericItemDescriptor _softwarePrintingTimeHour;

    private ParameterDescriptor16 _softwarePrintingTimeMinute;

    private IntParameter _softwarePrintingTimeSecond;

    private ParameterDescriptor6 _actualPrintingTimeHour;

    private ParameterDescriptor16 _actualPrintingTimeMinute;

    private IntParameter _actualPrintingTimeSecond;

    private IntValueSettings _printingLayer;

    private ValueParameter _layerPrintTime;

    /// <summary>
    /// Obscure and scale-compensation enables share FlagParameter. Each flag is stored apart from
    /// the values it relates to (obscure_level and compensation_x, y and z), and those values stay
    /// as they are whatever the flag holds.
    /// </summary>
    private FlagParameter _enableObscure;

    private ControlItem _obscureLevel;

    private FlagParameter _enableScaleCompensation;

    /// <summary>
    /// Each compensation axis has its own declared type: NumericParameter8, NumericSetting3 and
    /// ParameterSettings.
    /// </summary>
    private NumericParameter8 _compensationX;

    private NumericSetting3 _compensationY;

    private ParameterSettings _compensationZ;

    private NumericParameter10 _centerOffsetX;

    private NumericParameter10 _centerOffsetY;

    /// <summary>
    /// Shares IntSetting with _matrixYCount, while _matrixXCount is declared as
    /// ParameterDescriptor2, so the two matrix counts differ in type.
    /// </summary>
    private IntSetting _centerCount;

    private ValueParameter2 _centerRadius;

    private ParameterDescriptor2 _matrixXCount;

    private IntSetting _matrixYCount;

    public bool visible
    {
        get => _visible;

        set => _visible = value;
    }

    public ParameterDescriptor9 bottomlightintensitypwm
    {
        get => _bottomLightIntensityPwm;

        set => _bottomLightIntensityPwm = value;
    }

    public NumericRange bottomlightintensitypwmshowmode
    {
        get => _bottomLightIntensityPwmShowMode;

        set => _bottomLightIntensityPwmShowMode = value;
    }

    public ParameterDescriptor9 normallightintensitypwm
    {
        get => _normalLightIntensityPwm;

        set => _normalLightIntensityPwm = value;
    }

    public NumericRange normallightintensitypwmshowmode
    {
        get => _normalLightIntensityPwmShowMode;

        set => _normalLightIntensityPwmShowMode = value;
    }

    public OptionItem2 bantialiasing
    {
        get => _antiAliasingEnabled;

        set => _antiAliasingEnabled = value;
    }

    public SettingItem8 edgeblurtype
    {
        get => _edgeBlurType;

        set => _edgeBlurType = value;
    }

    public ChoiceConfig antialiaslevel
    {
        get => _antiAliasLevel;

        set => _antiAliasLevel = value;
    }

    public ParameterDescriptor7 midgreylevel
    {
        get => _midGreyLevel;

        set => _midGreyLevel = value;
    }

    public ParameterDescriptor4 mingreylevel
    {
        get => _minGreyLevel;

        set => _minGreyLevel = value;
    }

    public NumericSetting5 maxgreylevel
    {
        get => _maxGreyLevel;

        set => _maxGreyLevel = value;
    }

    public ToggleSetting2 bimageblur
    {
        get => _imageBlurEnabled;

        set => _imageBlurEnabled = value;
    }

    public SettingItem3 imageblurpixel
    {
        get => _imageBlurPixel;

        set => _imageBlurPixel = value;
    }

    public ToggleSetting binnerouttercircleoffsetenable
    {
        get => _innerOuterCircleOffsetEnabled;

        set => _innerOuterCircleOffsetEnabled = value;
    }

    public ItemOptions bprinttimecompensationenable
    {
        get => _printTimeCompensationEnabled;

        set => _printTimeCompensationEnabled = value;
    }

    public ValueConfig innercircleoffset
    {
        get => _innerCircleOffset;

        set => _innerCircleOffset = value;
    }

    /// <summary>
    /// The public name is spelled outtercircleoffset, unlike the field, and outside code must use
    /// that spelling.
    /// </summary>
    public ValueConfig outtercircleoffset
    {
        get => _outerCircleOffset;

        set => _outerCircleOffset = value;
    }

    public ValueSetting2 circleparitydifference
    {
        get => _circleParityDifference;

        set => _circleParityDifference = value;
    }

    public SettingDescriptor3 bbottominnerouttercircleoffsetenable
    {
        get => _bottomInnerOuterCircleOffsetEnabled;

        set => _bottomInnerOuterCircleOffsetEnabled = value;
    }

    public RangeSettings bottominnercircleoffset
    {
        get => _bottomInnerCircleOffset;

        set => _bottomInnerCircleOffset = value;
    }

    public DoubleRangeInfo bottomouttercircleoffset
    {
        get => _bottomOuterCircleOffset;

        set => _bottomOuterCircleOffset = value;
    }

    public FlagSetting bimagemask
    {
        get => _imageMaskEnabled;

        set => _imageMaskEnabled = value;
    }

    public SettingItem4 imagemaskfile
    {
        get => _imageMaskFile;

        set => _imageMaskFile = value;
    }

    public SwitchSetting bsurfacerougheditable
    {
        get => _surfaceRoughEditable;

        set => _surfaceRoughEditable = value;
    }

    public IntegerRangeSpec surfaceroughlevel
    {
        get => _surfaceRoughLevel;

        set => _surfaceRoughLevel = value;
    }

    public ValueParameter2 maskgrayscaleunit
    {
        get => _maskGrayscaleUnit;

        set => _maskGrayscaleUnit = value;
    }

    public ScaledAnalogSetting modelsupporttimesub
    {
        get => _modelSupportTimeSub;

        set => _modelSupportTimeSub = value;
    }

    public NumericItemDescriptor softwareprintingtimehour
    {
        get => _softwarePrintingTimeHour;

        set => _softwarePrintingTimeHour = value;
    }

    public ParameterDescriptor16 softwareprintingtimeminute
    {
        get => _softwarePrintingTimeMinute;

        set => _softwarePrintingTimeMinute = value;
    }

    public IntParameter softwareprintingtimesecond
    {
        get => _softwarePrintingTimeSecond;

        set => _softwarePrintingTimeSecond = value;
    }

    public ParameterDescriptor6 actualprintingtimehour
    {
        get => _actualPrintingTimeHour;

        set => _actualPrintingTimeHour = value;
    }

    public ParameterDescriptor16 actualprintingtimeminute
    {
        get => _actualPrintingTimeMinute;

        set => _actualPrintingTimeMinute = value;
    }

    public IntParameter actualprintingtimesecond
    {
        get => _actualPrintingTimeSecond;

        set => _actualPrintingTimeSecond = value;
    }

    public IntValueSettings printinglayer
    {
        get => _printingLayer;

        set => _printingLayer = value;
    }

    public ValueParameter layerprinttime
    {
        get => _layerPrintTime;

        set => _layerPrintTime = value;
    }

    /// <summary>
    /// These use snake_case public names, and the center and matrix properties further down use
    /// camelCase, unlike the lowercase names above.
    /// </summary>
    public FlagParameter enable_obscure
    {
        get => _enableObscure;

        set => _enableObscure = value;
    }

    public ControlItem obscure_level
    {
        get => _obscureLevel;

        set => _obscureLevel = value;
    }

    public FlagParameter enable_scale_compensation
    {
        get => _enableScaleCompensation;

        set => _enableScaleCompensation = value;
    }

    public NumericParameter8 compensation_x
    {
        get => _compensationX;

        set => _compensationX = value;
    }

    public NumericSetting3 compensation_y
    {
        get => _compensationY;

        set => _compensationY = value;
    }

    public ParameterSettings compensation_z
    {
        get => _compensationZ;

        set => _compensationZ = value;
    }

    public NumericParameter10 centerOffsetX
    {
        get => _centerOffsetX;

        set => _centerOffsetX = value;
    }

    public NumericParameter10 centerOffsetY
    {
        get => _centerOffsetY;

        set => _centerOffsetY = value;
    }

    public IntSetting centerCount
    {
        get => _centerCount;

        set => _centerCount = value;
    }

    public ValueParameter2 centerRadius
    {
        get => _centerRadius;

        set => _centerRadius = value;
    }

    public ParameterDescriptor2 matrixXCount
    {
        get => _matrixXCount;

        set => _matrixXCount = value;
    }

    public IntSetting matrixYCount
    {
        get => _matrixYCount;

        set => _matrixYCount = value;
    }
}
