// Setting entries of the resin printer JSON profiles that the program types under a second name:
// each has the same JSON shape (type, currentvalue, defaultvalue, limits, tooltip, showname, unit,
// visible, enable) as the entry of its counterpart setting, named on the right.

// ResinPrintSettings: bottom/normal and first/second-lift counterparts.
global using BottomLayerCount = ParameterInfo;                   // transitionlayercount
global using NormalExposureTime = ParameterDescriptor12;         // bottomlayerexposuretime
global using BottomRestTimeAfterRetract = NumericSetting9;       // normalresttimeafterretract
global using BottomLightOffTime = ParameterDescriptor11;         // lightofftime
global using BottomLayerLiftSpeed = NormalLayerLiftSpeed;        // normallayerliftspeed
global using BottomLayerLiftSpeed2 = NormalLayerLiftSpeed;       // normallayerliftspeed
global using NormalLayerLiftSpeed2 = NormalLayerLiftSpeed;       // normallayerliftspeed
global using NormalLayerDropHeight2 = ParameterDescription;      // bottomlayerdropheight2
global using EdgeExposureMm = NumericParameter12;                // bottomedgeexposuremm

// ExposureSettings.
global using ShowModeSetting = NumericRange;                     // normallightintensitypwmshowmode
global using ParameterDescriptor13 = ParameterDescriptor9;       // bottomlightintensitypwm
global using OffsetSetting = ValueConfig;                        // outtercircleoffset
global using MinuteSetting = ParameterDescriptor16;              // actualprintingtimeminute
global using SecondSetting = IntParameter;                       // actualprintingtimesecond
global using ObscureSetting = FlagParameter;                     // enable_scale_compensation
global using CenterOffsetSetting = NumericParameter10;           // centerOffsetY
global using CountSetting = IntSetting;                          // matrixYCount
global using ValueParameter3 = ValueParameter2;                  // same family (maskgrayscaleunit)

// PrinterProfile: the bottom display-correction corners as the top ones, Y/width as X/depth.
global using ResolutionY = IntValueParameter;                    // resolutionx
global using MachineWidth = ParameterDescriptor15;               // machinedepth
global using DisplayCorrectLeftBottomX = DoubleParameter;        // displaycorrectlefttopx
global using DisplayCorrectLeftBottomY = DisplayCorrectLeftTopY; // displaycorrectlefttopy
global using DisplayCorrectRightBottomX = DisplayCorrectRightTopX; // displaycorrectrighttopx
global using SpinnerParameter = SliderSetting;                   // displaycorrectrighttopy

// Support settings: bottom tail as the top tip, switches and lengths as their neighbours.
global using SupportDiameter = SupportThickness;                 // supportbottomthickness
global using TouchTailShape = SettingDescriptor4;                // supporttouchtipshape
global using TouchTailDiameter = NumericSetting;                 // supporttouchtipdiameter
global using TouchTailPoint = NumericSetting;                    // supporttouchtipdiameter
global using RealtimeAddSupportSwitch = BoolSetting;             // autoSupportAvoidHoles-style switch
global using CrossEnableSwitch = BoolSetting;
global using MaxSmallPillarLengthValue = ValueSetting;           // supportspacingfrommodel
global using MiddleSupportDistanceValue = ValueSetting;
global using BossHeightValue = ParameterSettings2;               // diameterofbossbottom
global using LabelParameter = ParameterDescriptor;               // supportdensity
global using SnappingAngleValue = ControlParameter3;             // autosupportangle

// Resin and G-code (RaftSettings.raftheight is typed as its raftthickness counterpart in place).
global using CostSetting = NumericParameter6;                    // resindensity
global using aao = SettingDefinition;                            // layergcode
