/*
 * Holds the print settings of one profile, tied to a machine through PMachineId, and turns them
 * into what other code consumes: template text through ApplyPlaceholders, named variables through
 * GetVariables, a layer builder through CreateLayerModeHandler, time estimates, short warning
 * lists and SkiaSharp bitmaps. Per-machine custom values live in customvalues and are matched to
 * the machine's own list by SyncCustomValues. Both the machine constructor and CloneForMachine
 * call SyncCustomValues before returning. Profiles are written as XML with XmlSerializer, which
 * builds instances through the parameterless constructor. NormalizeSettings turns escaped line
 * breaks in the SLA offset strings into real ones, which BuildSlicePositions then splits on. The
 * static render helpers share no state with instances and draw only from their arguments.
 */
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace MiteZa.fsettings
{
    /// <summary>
    /// Every field is a value type, a string, a nullable Guid or the custom value list. The
    /// MemberwiseClone in CloneForMachine therefore copies all settings by value except that list,
    /// and CloneForMachine builds a new list for the copy. The public read/write properties are
    /// what XmlSerializer emits in WriteXml.
    /// </summary>
    [Serializable()]
    [LocalizedText("PrintProfiles")]
    public sealed class PrintProfile : IVariableProvider, PlatformBase
    {
        /// <summary>
        /// Both constructors start with an empty list from this initializer. SyncCustomValues
        /// assigns a new list through the property instead of editing this one in place, so a
        /// reference taken earlier keeps the old contents.
        /// </summary>
        private List<PrintProfileCustomValues> _customValues = new List<PrintProfileCustomValues>();
        /// <summary>
        /// Read by GetName, which appends a suffix, and by RenderPreview, which draws a star only
        /// when the bitmap is larger than 48 pixels. CloneForMachine always clears it on the copy,
        /// so a cloned profile never inherits the flag.
        /// </summary>
        private bool _default;
        private Guid _pId;
        private Guid _pMachineId;
        private string _pName;
        private string _pUniqueKey;
        private AlnoTorProfileType _pType;
        private string _pBadge;
        private string _pBadgeBgColor;
        private string _pBadgeTextColor;
        private Guid? _supportProfileIdPreferred;
        private string _supportProfileUniqueKeyPreferred;
        private bool _pArchived;
        private bool _pLocked;
        /// <summary>
        /// When false, GetGeometryWarnings, GetQualityWarnings and GetPrintWarnings return the
        /// fixed TextUtils result instead of setting values, and RenderPreview draws an extra icon
        /// in the top-left corner. The machine constructor sets it true, and CloneForMachine sets
        /// it true when its flag is set.
        /// </summary>
        private bool _pCanEdit;
        private bool _pCanCopy;
        private bool _pCanExport;
        private bool _pCanDelete;
        /// <summary>
        /// Cost and density are only formatted into template text here: Cost with two decimals and
        /// Density with up to three, through ApplyPlaceholders.
        /// </summary>
        private float _cost;
        private float _density;
        private string _costCurrency;
        private string _priceFormula;
        private bool _overridePrice;
        private string _color;
        /// <summary>
        /// Every consumer in this class divides this value by 1000: GetVariables, ApplyPlaceholders
        /// and GetLayerThicknessMm. The machine constructor's 50 therefore becomes 0.05.
        /// </summary>
        private float _layerThickness;
        /// <summary>
        /// These bounds and the adaptive exposure values below get their defaults from field
        /// initializers, so they hold for both constructors. They also remain for an XML document
        /// that has no elements for them, because the deserializer starts from the parameterless
        /// constructor.
        /// </summary>
        private float _adaptiveLayerThicknessMin = 10f;
        private float _adaptiveLayerThicknessMax = 100f;
        private bool _adaptiveLayerThicknessSkipBottomLayers = true;
        /// <summary>
        /// Not read anywhere in this class. Its Linear default comes from the initializer rather
        /// than from the machine constructor.
        /// </summary>
        private AdaptiveLayerExposureType _adaptiveLayerExposureType = MiteZa.fsettings.AdaptiveLayerExposureType.Linear;
        private int _adaptiveLayerExposureMin = 2000;
        private int _adaptiveLayerExposureMax = 6000;
        /// <summary>
        /// The three formula strings start empty, not null, for both constructors. Code that checks
        /// them for emptiness does not also need a null test unless a caller or the XML sets null.
        /// </summary>
        private string _exposureTimeFormula = string.Empty;
        private string _layerThicknessFormula = string.Empty;
        private FLayerMode _layerMode;
        private string _layerThicknessData;
        /// <summary>
        /// Treated as milliseconds in the time code. CalculateTotalTimeMs and CalculatePrintSeconds
        /// add it to millisecond totals, and GetVariables divides it by 1000 for the seconds
        /// variable.
        /// </summary>
        private int _exposureTime;
        private int _exposureTimeBottom;
        /// <summary>
        /// Decides which layers count as bottom layers in CalculateTotalTimeMs and
        /// CalculatePrintSeconds, where index i is bottom while i is below this count. It is also
        /// the count GetBottomLayerCount returns for machine types other than SLA and DLPSLA.
        /// </summary>
        private int _exposureNrOfBottomLayers;
        private int _exposureOffTimeBetweenLayers;
        private int _exposureOffTimeBetweenLayersBottom;
        private int _restTimeBeforeLift;
        private int _restTimeBeforeLiftBottom;
        private int _restTimeAfterLift;
        private int _restTimeAfterLiftBottom;
        private bool _averageLayerTimeAsOverridePrintTime;
        private int _transitionLayers;
        /// <summary>
        /// Used directly as the per-layer milliseconds in CalculatePrintSeconds whenever the
        /// override flag is set or the machine is not DLP. GetVariables and ApplyPlaceholders also
        /// export it divided by 1000.
        /// </summary>
        private int _averageLayerTime;
        private bool _twoStageLifting;
        private float _zLiftDistance;
        private float _zLiftDistanceFast;
        private float _zLiftDistanceRetractSlow;
        private float _zLiftDistanceRetractFast;
        private float _zLiftDistanceBottom;
        private float _zLiftDistanceFastBottom;
        private float _zLiftDistanceRetractSlowBottom;
        private float _zLiftDistanceRetractFastBottom;
        private float _zLiftSpeed;
        private float _zLiftSpeedFast;
        private float _zLiftSpeedBottom;
        private float _zLiftSpeedFastBottom;
        private float _zLiftSpeedRetract;
        private float _zLiftSpeedRetractFast;
        /// <summary>
        /// A zero here makes both time calculations fall back to _zLiftSpeedRetract. A value of 1
        /// or less is replaced by that speed in NormalizeSettings.
        /// </summary>
        private float _zLiftSpeedRetractBottom;
        private float _zLiftSpeedRetractFastBottom;
        private float _pixelDimmingWallThickness;
        private float _pixelDimmingPct;
        private int _pixelDimmingSkipBottomLayers;
        private bool _pixelDimmingUseGrid;
        private float _xyCompensation;
        private float _xyCompensationBottom;
        private bool _xyCompensationUseInside;
        private float _xyCompensationInside;
        private float _xyCompensationBottomInside;
        private bool _xyCompensationTransitionLayers;
        private bool _xyCompensationSkipSupports;
        private string _xyCompensationFormula = string.Empty;
        /// <summary>
        /// Stored as the enum. GetSampleCount maps it to 1, 2, 4 or 8, and GetAntiAliasingName maps
        /// it to display text.
        /// </summary>
        private AntiAliasing _antiAliasing;
        private bool _antiAliasing3d;
        private float _curveReductionEpsilon;
        private string _nonLinearGrayScaleFilter;
        private bool _nonLinearGrayScaleFilterActive;
        private string _nonLinearGrayScaleFilterFormula;
        private float _slaSpotSize;
        private float _slaInnerWallLineWidth;
        private float _slaWallThickness;
        private bool _slaOutputOriginalMeshContour;
        private bool _slaUseCustomOffsets;
        /// <summary>
        /// Holds one offset per line. NormalizeSettings rewrites literal backslash-n pairs to
        /// Environment.NewLine, and BuildSlicePositions splits on Environment.NewLine, so the two
        /// must agree for multi-line input.
        /// </summary>
        private string _slaCustomOffsets;
        private string _slaCustomOffsetsSupports;
        private bool _slaSkipSupports;
        private float _slaWallOverlap;
        private bool _slaCornerSmoothing;
        private bool _slaHatchSmoothing;
        private bool _slaInfill;
        private float _slaInfillPct;
        private float _slaInfillPctTopBottomSkin;
        private float _slaSpeedBottom;
        private float _slaSpeedNormal;
        /// <summary>
        /// The initializers and the machine constructor both give the minimum 120 and the maximum
        /// 40.
        /// </summary>
        private float _slaSpeedAdaptiveLayersMin = 120f;
        private float _slaSpeedAdaptiveLayersMax = 40f;
        private float _slaSpeedTravel;
        /// <summary>
        /// Used by GetBottomLayerCount instead of _exposureNrOfBottomLayers when the machine type
        /// is SLA or DLPSLA.
        /// </summary>
        private int _slaNrOfBottomLayers;
        private bool _slaRandomNextPoint;
        private bool _slaWallsStartFromInside;
        private bool _shrinkageScaleCorrection;
        private float _shrinkageScaleX;
        private float _shrinkageScaleY;
        private float _shrinkageScaleZ;
        private float _zBleedCorrection;
        private bool _zBleedIgnoreBottom;
        /// <summary>
        /// These three z-bleed tuning values have initializer defaults and are not set by the
        /// machine constructor. They are not read elsewhere in this class.
        /// </summary>
        private float _zBleedBottomVerticesMargin = 0.001f;
        private float _zBleedMaxZNormal = -0.01f;
        private float _zBleedMinSurface = 1f;
        /// <summary>
        /// Five key/value pairs. ApplyPlaceholders fills a pair's tokens only when its key is
        /// non-empty; otherwise the tokens stay in the text unchanged.
        /// </summary>
        private string _customSetting1Key;
        private float _customSetting1;
        private string _customSetting2Key;
        private float _customSetting2;
        private string _customSetting3Key;
        private float _customSetting3;
        private string _customSetting4Key;
        private float _customSetting4;
        private string _customSetting5Key;
        private float _customSetting5;
        /// <summary>
        /// The machine constructor gives these 230, 80, 0 and 10. Nothing else in this class reads
        /// them.
        /// </summary>
        private float _exposureCriticalDose;
        private float _exposurePenetrationDepth;
        private float _exposureOverCurePercentage;
        private float _exposureEnergyMachine;
        private bool _filterWaxSupport;
        private int _filterWaxSupportCocoonSizePixels;
        private int _interlaceFactor;
        private float _inkjetSupportScaleFactor;
        private int _inkjetDiamondWallWidthPx;
        private int _inkjetDiamondWallSpacingPx;
        /// <summary>
        /// Each Rights value is handed to RightsHelper.CanEdit by the warning methods to decide
        /// whether a line appears. CloneForMachine writes 1 to _rightsGeneralProperties when its
        /// flag is set.
        /// </summary>
        private int _rightsGeneralProperties;
        private int _rightsLayerThickness;
        private int _rightsOtherPrintParameters;
        private int _rightsDlp;
        private int _rightsSla;
        private int _rightsZBleedCorrection;
        private int _rightsShrinkageCorrection;
        private int _rightsAntiAliasing;
        private int _rightsXYCorrection;
        private int _rightsCurveReduction;
        private int _rightsPixelDimming;
        private int _rightsAntiAliasing3D;
        private int _rightsNonLinearFilter;
        private int _rightsCustomSettings;
        private Guid? _pMachineMessageId;

        /// <summary>
        /// Chooses the builder from LayerMode alone, in order: AdaptiveOnSurfaceAngle gives
        /// AdaptiveLayerPlanner, Formula gives LayerPreviewBuilder and DataTable gives
        /// LayerProfileLoader. Every other mode falls through to LayerBuilder. Each call creates a
        /// new instance, so callers never share a builder through the profile.
        /// </summary>
        public ILayerBuilder CreateLayerModeHandler()
        {
            if (LayerMode == FLayerMode.AdaptiveOnSurfaceAngle)
            {
                return new AdaptiveLayerPlanner();
            }
            if (LayerMode == FLayerMode.Formula)
            {
                return new LayerPreviewBuilder();
            }
            if (LayerMode == FLayerMode.DataTable)
            {
                return new LayerProfileLoader();
            }

            return new LayerBuilder();
        }

        /// <summary>
        /// Builds a new profile for machine pm from hard-coded starting values. pm must be non-null
        /// because its custom values and Id are read straight away.
        /// </summary>
        public PrintProfile(Machine pm)
        {
            // The list is emptied before syncing, so the first pass of SyncCustomValues keeps
            // nothing. The second pass then adds one entry per distinct machine custom value id,
            // each holding that value's default.
            customvalues = [];
            SyncCustomValues(pm);
            PName = "Default";
            PMachineId = pm.Id;
            // Each new profile gets a fresh PId. PUniqueKey is left null.
            PId = Guid.NewGuid();
            // The chained assignment sets all four permissions to true. PLocked is not assigned
            // and keeps false.
            PCanEdit = PCanExport = PCanDelete = PCanCopy = true;

            LayerThickness = 50;
            Cost = 50;
            Density = 1.0f;
            CostCurrency = "€";
            // With the lift values set below, CalculatePrintSeconds on a DLP machine gives a
            // bottom layer 10000 + 1000 + 6000 + 6000 = 23000 ms and a normal layer 4000 + 1000 +
            // 6000 + 6000 = 17000 ms. Each 6000 is 5 / 50 * 60000.
            ExposureTime = 4000;
            ExposureNrOfBottomLayers = 3;
            ExposureOffTimeBetweenLayers = 1000;
            ExposureOffTimeBetweenLayersBottom = 1000;
            ExposureTimeBottom = 10000;
            AverageLayerTime = 14000;
            // The Fast and RetractSlow lift distances and speeds are not assigned here and stay 0,
            // and TwoStageLifting stays false.
            ZLiftSpeed = 50;
            ZLiftSpeedBottom = 50;
            ZLiftSpeedRetract = 50;
            ZLiftSpeedRetractBottom = 50;
            ZLiftDistance = 5;
            ZLiftDistanceBottom = 5;
            PixelDimmingWallThickness = 0.2f;
            PixelDimmingSkipBottomLayers = 3;


            // Zero dimming, XY compensation and z-bleed correction mean these settings start with
            // no effect on the model.
            PixelDimmingPct = 0;
            XYCompensation = 0;
            ZBleedCorrection = 0;
            // With four, GetSampleCount returns 4 for a new profile.
            AntiAliasing = AntiAliasing.four;
            ShrinkageScaleCorrection = false;

            // All scale factors are 1.0 and the correction flag is off, so turning the flag on
            // without editing the factors scales nothing.
            ShrinkageScaleX = 1.0f;
            ShrinkageScaleY = 1.0f;
            ShrinkageScaleZ = 1.0f;

            CurveReductionEpsilon = 0.005f;
            SLASpotSize = 0.067f;
            SLAWallThickness = 0.469f;
            // SLAInfill itself is not set and stays false. The infill percentages are prepared
            // values that have no effect while infill is off.
            SLAInfillPct = 70;
            SLAWallOverlap = 0.022f;
            SLAInfillPctTopBottomSkin = 100;
            SLACornerSmoothing = false;
            SLAHatchSmoothing = false;
            SLANrOfBottomLayers = 2;
            SLASpeedBottom = 5;
            SLASpeedNormal = 85;
            SLASpeedTravel = 120;
            // These two lines assign the same 120 and 40 that the field initializers already hold.
            SLASpeedAdaptiveLayersMin = 120;
            SLASpeedAdaptiveLayersMax = 40;

            ExposureCriticalDose = 230;
            ExposurePenetrationDepth = 80;
            ExposureOverCurePercentage = 0;
            ExposureEnergyMachine = 10;


            PrintProfileRules.CopyRightsFromMachine(this, pm);

            Color = "Gray";
        }

        /// <summary>
        /// Used when XmlSerializer creates a profile. Only these two values are set, and every
        /// other field keeps its initializer or type default unless the XML supplies it.
        /// </summary>
        public PrintProfile()
        {
            ExposureOffTimeBetweenLayersBottom = 1000;
            ZLiftDistanceBottom = 5;
        }

        /// <summary>
        /// Builds the variable list in a fixed order: seven built-in values, then one entry per
        /// machine custom value that resolves and parses, then the two slice profile entries. All
        /// times and the layer thickness are divided by 1000; for example, ExposureTime 4000
        /// becomes 4.0.
        /// </summary>
        public List<ConfigEntry> GetVariables()
        {
            List<ConfigEntry> ret = [];
            ret.Add(new QuantityItem("pp_layer_count_burn_in", ExposureNrOfBottomLayers));
            // The stored millisecond counts become float seconds; for example, 10000 becomes 10.0.
            ret.Add(new ScalarParameter2("pp_exposure_time_burn_in", ExposureTimeBottom / 1000.0f));
            ret.Add(new ScalarParameter2("pp_exposure_time", ExposureTime / 1000.0f));
            ret.Add(new ScalarParameter2("pp_rest_time_bottom_layers", ExposureOffTimeBetweenLayersBottom / 1000.0f));
            ret.Add(new ScalarParameter2("pp_rest_time_normal_layers", ExposureOffTimeBetweenLayers / 1000.0f));
            ret.Add(new ScalarParameter2("pp_average_layer_time", AverageLayerTime / 1000.0f));
            // With the constructor default of 50, the variable pp_layer_thickness receives 0.05.
            ret.Add(new ScalarParameter2("pp_layer_thickness", LayerThickness / 1000.0f));


            // Looks up this profile's machine in the app settings by PMachineId through
            // IsProfileMachine. If none matches, no custom value variables are added at all.
            var pm = PrintSession.GetAppSettings().Machines2.FirstOrDefault(IsProfileMachine);
            if (pm != null)
            {
                // The loop runs over the machine's list rather than the profile's. Profile entries
                // that the machine no longer defines are therefore never exported, and the
                // machine's VVariableName is the exported name.
                foreach (var mv in pm.customvalues)
                {
                    // Matching is by id first, then by variable name, the same order
                    // SyncCustomValues uses. A profile entry is therefore still found after its id
                    // changed, as long as its name did not.
                    var cv = customvalues.FirstOrDefault(x => x.PVCustomValueId.Equals(mv.VId));
                    if (cv == null)
                    {
                        cv = customvalues.FirstOrDefault(x => x.PVVariableName != null && x.PVVariableName.Equals(mv.VVariableName));
                    }
                    if (cv != null)
                    {
                        if (mv.GetKind() == CustomValueKind.ANumberType)
                        {
                            // With VDecimals 0 the value is exported as a QuantityItem. Any other
                            // decimal count gives a ScalarParameter2 float.
                            if (mv.VDecimals == 0)
                            {
                                int outValue = -1;
                                // AllowDecimalPoint lets "3.0" parse as 3, but "3.5", "-2" and an
                                // empty or null string fail. A failed parse adds nothing, and the
                                // -1 initial value is never used.
                                if (int.TryParse(cv.PVValue, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out outValue))
                                {
                                    ret.Add(new QuantityItem(mv.VVariableName, outValue));
                                }
                            }
                            else
                            {
                                float fOutValue = -1;
                                // The invariant culture makes "." the only decimal separator.
                                // Strings such as "2,5", "-1.5" or "1e3" fail, because the style
                                // has no sign, thousands or exponent flags, and the variable is
                                // skipped.
                                if (float.TryParse(cv.PVValue, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out fOutValue))
                                {
                                    ret.Add(new ScalarParameter2(mv.VVariableName, fOutValue));
                                }
                            }
                        }
                        else if (mv.GetKind() == CustomValueKind.ATextType)
                        {
                            // Text values are passed through unparsed, so a null PVValue reaches
                            // TextValueNode as null.
                            ret.Add(new TextValueNode(mv.VVariableName, cv.PVValue));
                        }
                    }
                }
            }

            // The slice profile name and key come from the session's
            // PrintSession.MaterialPrintProfile, not from this instance.
            if (PrintSession.MaterialPrintProfile != null)
            {
                ret.Add(new TextValueNode("slice_profile_name", PrintSession.MaterialPrintProfile.PName));
                ret.Add(new TextValueNode("slice_profile_guid", PrintSession.MaterialPrintProfile.PUniqueKey));
            }
            else
            {
                // Both keys are always present: empty strings stand for an absent profile,
                // matching CreateEmptySettingEntries.
                ret.Add(new TextValueNode("slice_profile_name", string.Empty));
                ret.Add(new TextValueNode("slice_profile_guid", string.Empty));
            }
            return ret;
        }

        /// <summary>
        /// Returns only the two slice profile keys with empty values, the same tail GetVariables
        /// adds when PrintSession.MaterialPrintProfile is null.
        /// </summary>
        public static List<ConfigEntry> CreateEmptySettingEntries()
        {
            return new List<ConfigEntry> { new TextValueNode("slice_profile_name", string.Empty), new TextValueNode("slice_profile_guid", string.Empty) };
        }

        /// <summary>
        /// The setter replaces the list reference; SyncCustomValues relies on it to install the
        /// filtered list. XmlSerializer reads and writes the entries through this property.
        /// </summary>
        public List<PrintProfileCustomValues> customvalues
        {
            get => this._customValues;
            set => _customValues = value;
        }

        public bool Default
        {
            get => this._default;
            set => _default = value;
        }
        public Guid PId
        {
            get => this._pId;
            set => _pId = value;
        }
        public Guid PMachineId
        {
            get => this._pMachineId;
            set => _pMachineId = value;
        }

        /// <summary>
        /// Read by GetName, ApplyPlaceholders and GetSafeFileName. CloneForMachine appends its
        /// suffix to it.
        /// </summary>
        [LocalizedKey]
        public string PName
        {
            get => this._pName;
            set => this._pName = value;
        }

        /// <summary>
        /// GetVariables exports this value as slice_profile_guid, taken from
        /// PrintSession.MaterialPrintProfile.
        /// </summary>
        [LocalizedKey]
        public string PUniqueKey
        {
            get => this._pUniqueKey;
            set => this._pUniqueKey = value;
        }

        public AlnoTorProfileType PType
        {
            get => this._pType;
            set => this._pType = value;
        }
        /// <summary>
        /// A non-empty badge makes RenderPreview cover the bottom quarter with a band in the badge
        /// colors and draw the trimmed text in it.
        /// </summary>
        public string PBadge
        {
            get => this._pBadge;
            set => this._pBadge = value;
        }

        /// <summary>
        /// The two badge color strings are parsed with SkiaHelpers.ParseColor only when PBadge is
        /// non-empty.
        /// </summary>
        public string PBadgeBgColor
        {
            get => this._pBadgeBgColor;
            set => this._pBadgeBgColor = value;
        }

        public string PBadgeTextColor
        {
            get => this._pBadgeTextColor;
            set => this._pBadgeTextColor = value;
        }

        public Guid? SupportProfileIdPreferred
        {
            get => this._supportProfileIdPreferred;
            set => _supportProfileIdPreferred = value;
        }

        public string SupportProfileUniqueKeyPreferred
        {
            get => this._supportProfileUniqueKeyPreferred;
            set => _supportProfileUniqueKeyPreferred = value;
        }

        public bool PArchived
        {
            get => this._pArchived;
            set => this._pArchived = value;
        }

        /// <summary>
        /// Only CloneForMachine writes it, setting false when its flag is set; nothing else in this
        /// class reads it.
        /// </summary>
        public bool PLocked
        {
            get => this._pLocked;
            set => this._pLocked = value;
        }
        public bool PCanEdit
        {
            get => this._pCanEdit;
            set => this._pCanEdit = value;
        }

        public bool PCanCopy
        {
            get => this._pCanCopy;
            set => this._pCanCopy = value;
        }

        public bool PCanExport
        {
            get => this._pCanExport;
            set => this._pCanExport = value;
        }
        public bool PCanDelete
        {
            get => this._pCanDelete;
            set => this._pCanDelete = value;
        }

        [LocalizedKey]
        public float Cost
        {
            get => this._cost;
            set => this._cost = value;
        }

        [LocalizedKey]
        public float Density
        {
            get => this._density;
            set => this._density = value;
        }

        /// <summary>
        /// The machine constructor default is the euro sign. ApplyPlaceholders inserts it unchanged
        /// as {!Currency}.
        /// </summary>
        [LocalizedKey]
        public string CostCurrency
        {
            get => this._costCurrency;
            set => this._costCurrency = value;
        }

        [LocalizedKey]
        public string PriceFormula
        {
            get => this._priceFormula;
            set => this._priceFormula = value;
        }

        [LocalizedKey]
        public bool OverridePrice
        {
            get => this._overridePrice;
            set => this._overridePrice = value;
        }

        /// <summary>
        /// A color string passed to SkiaHelpers.ParseColor by GetSkiaColor and by RenderPreview.
        /// The machine constructor sets "Gray".
        /// </summary>
        [LocalizedKey]
        public string Color
        {
            get => this._color;
            set => _color = value;
        }

        /// <summary>
        /// Every use in this class divides it by 1000 except the {!LayerThicknessMicron} token and
        /// the preview text, which show it as stored.
        /// </summary>
        [LocalizedKey]
        [MenuItem("Layer thickness", CommandCategory.MachinePrintProfilesAdaptiveLayerHeight, "The layer thickness of your print in micron's", 0)]
        public float LayerThickness
        {
            get => this._layerThickness;
            set => _layerThickness = value;
        }

        /// <summary>
        /// The adaptive bounds are read here only by RenderPreview, which prints both rounded to
        /// whole numbers when LayerMode is AdaptiveOnSurfaceAngle.
        /// </summary>
        [LocalizedKey]
        [MenuItem("Adaptive layer thickness", CommandCategory.MachinePrintProfilesAdaptiveLayerHeight, "Using adaptive layer thickness these values set the bounds for the layer thickness. With adaptive layer thickness turned on the software will vary the layer thickness according to the surface normal of your model. On very shallow parts it will create thinner layers then on steep parts. This possibly reduce stair stepping on your model and at the same time speed up the print in non-important area's like supports. Depending on your printers hardware/software configuration this might or might not work. Use with caution. If you are not sure, do a dry run first.", 1)]
        public float AdaptiveLayerThicknessMin
        {
            get => this._adaptiveLayerThicknessMin;
            set => _adaptiveLayerThicknessMin = value;
        }

        [LocalizedKey]
        public float AdaptiveLayerThicknessMax
        {
            get => this._adaptiveLayerThicknessMax;
            set => _adaptiveLayerThicknessMax = value;
        }


        [LocalizedKey]
        [MenuItem("Skip bottom layers", CommandCategory.MachinePrintProfilesAdaptiveLayerHeight, "Skip variable layer height in the bottom layers set in your print profile. This will use the default layer thickness and exposure time set for bottom layers for the amount of bottom layers defined.", 3)]
        public bool AdaptiveLayerThicknessSkipBottomLayers
        {
            get => this._adaptiveLayerThicknessSkipBottomLayers;
            set => _adaptiveLayerThicknessSkipBottomLayers = value;
        }

        [LocalizedKey]
        [MenuItem("Exposure calculation", CommandCategory.MachinePrintProfilesAdaptiveLayerHeight, "There are 3 ways to calculate the exposure when using adaptive layer height. Which one to use depends on your usage scenario. <br><br>1. None: the default exposure setting is taken for each of the layers<br>2. Linear: a linear interpolation is done between the min/max values set below this setting in the interface. The thinnest layer will get min exposure, the thickest will get max exposure<br>3. Exponential: an exact calculation is done based under the saved settings under 'calculate exposure' in the exposure tab. This requiresknowing a lot of technical details about your machine and is usually only suited for industrial users.", 4)]
        public AdaptiveLayerExposureType AdaptiveLayerExposureType
        {
            get => this._adaptiveLayerExposureType;
            set => this._adaptiveLayerExposureType = value;
        }

        [LocalizedKey]
        [MenuItem("Other notes about adaptive layer thickness", CommandCategory.MachinePrintProfilesAdaptiveLayerHeight, "<ol><li>With adaptive layer thickness on the image of the print profile indicates the min/max value.</li><li>When switching to a profile with adaptive layer thickness the 3d view automatically calculates. Any other part manipulation requires the user to click the 'refresh' icon on top of the slice trackbar. </li><li>Before slicing the adaptive layer calculation is repeated, to make sure slices correspond with part/support state.</ol>", 5)]
        public int AdaptiveLayerExposureMin
        {
            get => this._adaptiveLayerExposureMin;
            set => _adaptiveLayerExposureMin = value;
        }

        [LocalizedKey]
        public int AdaptiveLayerExposureMax
        {
            get => this._adaptiveLayerExposureMax;
            set => this._adaptiveLayerExposureMax = value;
        }

        public string ExposureTimeFormula
        {
            get => this._exposureTimeFormula;
            set => _exposureTimeFormula = value;
        }

        public string LayerThicknessFormula
        {
            get => this._layerThicknessFormula;
            set => _layerThicknessFormula = value;
        }

        /// <summary>
        /// Chooses the builder in CreateLayerModeHandler and the text layout and stripe colors in
        /// RenderPreview.
        /// </summary>
        public FLayerMode LayerMode
        {
            get => this._layerMode;
            set => this._layerMode = value;
        }

        public string LayerThicknessData
        {
            get => this._layerThicknessData;
            set => this._layerThicknessData = value;
        }

        /// <summary>
        /// Added as is to millisecond totals for normal layers in both time calculations.
        /// </summary>
        [LocalizedKey]
        [MenuItem("Exposure time", CommandCategory.MachinePrintProfilesDLP, "This is the default exposure time for each layer. If you know your materials parameters you can calculate it with the calculate button", 0)]
        public int ExposureTime
        {
            get => this._exposureTime;
            set => this._exposureTime = value;
        }

        [LocalizedKey]
        [MenuItem("Exposure time bottom", CommandCategory.MachinePrintProfilesDLP, "This the bottom layers exposure time.", 0)]
        public int ExposureTimeBottom
        {
            get => this._exposureTimeBottom;
            set => this._exposureTimeBottom = value;
        }

        /// <summary>
        /// Also emitted as {!BottomLayerCount} and the pp_layer_count_burn_in variable.
        /// GetBottomLayerCount replaces it with SLANrOfBottomLayers on SLA machine types.
        /// </summary>
        [LocalizedKey]
        [MenuItem("Bottom layers count", CommandCategory.MachinePrintProfilesDLP, "The amount of layers that carry the bottom exposure time", 0)]
        public int ExposureNrOfBottomLayers
        {
            get => this._exposureNrOfBottomLayers;
            set => this._exposureNrOfBottomLayers = value;
        }


        /// <summary>
        /// The off times are added once per layer in CalculatePrintSeconds, but
        /// CalculateTotalTimeMs does not include them.
        /// </summary>
        [LocalizedKey]
        [MenuItem("Rest time after retract / off time ", CommandCategory.MachinePrintProfilesDLP, "This is an extra value that can be used to let the resin settle before exposure.", 0)]
        public int ExposureOffTimeBetweenLayers
        {
            get => this._exposureOffTimeBetweenLayers;
            set => this._exposureOffTimeBetweenLayers = value;
        }

        [LocalizedKey]
        public int ExposureOffTimeBetweenLayersBottom
        {
            get => this._exposureOffTimeBetweenLayersBottom;
            set => this._exposureOffTimeBetweenLayersBottom = value;
        }

        [LocalizedKey]
        [MenuItem("Rest time before lift ", CommandCategory.MachinePrintProfilesDLP, "This is an extra value that can be used in some machines to let the resin settle before exposure.", 0)]
        public int RestTimeBeforeLift
        {
            get => this._restTimeBeforeLift;
            set => this._restTimeBeforeLift = value;
        }

        [LocalizedKey]
        public int RestTimeBeforeLiftBottom
        {
            get => this._restTimeBeforeLiftBottom;
            set => this._restTimeBeforeLiftBottom = value;
        }

        [LocalizedKey]
        [MenuItem("Rest time after lift layers ", CommandCategory.MachinePrintProfilesDLP, "This is a variable that can be inserted to pause during the movement. (after lift). This can for example reduce jerk in machines that don't have proper acceleration/jerk management.", 0)]
        public int RestTimeAfterLift
        {
            get => this._restTimeAfterLift;
            set => this._restTimeAfterLift = value;
        }

        [LocalizedKey]
        public int RestTimeAfterLiftBottom
        {
            get => this._restTimeAfterLiftBottom;
            set => this._restTimeAfterLiftBottom = value;
        }


        /// <summary>
        /// When true, CalculatePrintSeconds uses count * AverageLayerTime for every machine type
        /// and ignores exposure and lift values.
        /// </summary>
        [LocalizedKey]
        [MenuItem("Override print time estimate", CommandCategory.MachinePrintProfilesDLP, "By default the print time will be estimated based on slice output type. With this setting you can override the time calculation to be based on a constant time per layer.", 0)]
        public bool AverageLayerTimeAsOverridePrintTime
        {
            get => this._averageLayerTimeAsOverridePrintTime;
            set => this._averageLayerTimeAsOverridePrintTime = value;
        }

        [LocalizedKey]
        [MenuItem("Transition layers", CommandCategory.MachinePrintProfilesDLP, "Amount of layers after the bottom (burn in) layers over which the exposure time per layer is slowly decreased to the normal exposure time.", 0)]
        public int TransitionLayers
        {
            get => this._transitionLayers;
            set => this._transitionLayers = value;
        }

        /// <summary>
        /// CalculatePrintSeconds uses this for non-DLP machines and when the override flag is set.
        /// The constructor's 14000 gives 14 seconds per layer.
        /// </summary>
        [LocalizedKey]
        [MenuItem("Average layer build time", CommandCategory.MachinePrintProfilesDLP, "This value is just for display purposes only. It is used in calculating the print job time estimation.", 0)]
        public int AverageLayerTime
        {
            get => this._averageLayerTime;
            set => this._averageLayerTime = value;
        }

        [LocalizedKey]
        public bool TwoStageLifting
        {
            get => this._twoStageLifting;
            set => this._twoStageLifting = value;
        }

        /// <summary>
        /// CalculatePrintSeconds applies this distance to normal layers. CalculateTotalTimeMs uses
        /// it for every layer, bottom ones included.
        /// </summary>
        [LocalizedKey]
        [MenuItem("Z Lift distance", CommandCategory.MachinePrintProfilesDLP, "use this variable to tell your machine how far it should move in Z direction each retraction", 0)]
        public float ZLiftDistance
        {
            get => this._zLiftDistance;
            set => this._zLiftDistance = value;
        }

        [LocalizedKey]
        public float ZLiftDistanceFast
        {
            get => this._zLiftDistanceFast;
            set => _zLiftDistanceFast = value;
        }

        [LocalizedKey]
        public float ZLiftDistanceRetractSlow
        {
            get => this._zLiftDistanceRetractSlow;
            set => _zLiftDistanceRetractSlow = value;
        }

        [LocalizedKey]
        public float ZLiftDistanceRetractFast
        {
            get => this._zLiftDistanceRetractFast;
            set => _zLiftDistanceRetractFast = value;
        }

        /// <summary>
        /// Used by CalculatePrintSeconds for both the lift and the retract of bottom layers.
        /// </summary>
        [LocalizedKey]
        [MenuItem("Z Lift distance bottom", CommandCategory.MachinePrintProfilesDLP, "use this variable to tell your machine how far it should move in Z direction each retraction (bottom layers)", 0)]
        public float ZLiftDistanceBottom
        {
            get => this._zLiftDistanceBottom;
            set => _zLiftDistanceBottom = value;
        }

        [LocalizedKey]
        public float ZLiftDistanceFastBottom
        {
            get => this._zLiftDistanceFastBottom;
            set => _zLiftDistanceFastBottom = value;
        }

        [LocalizedKey]
        public float ZLiftDistanceRetractSlowBottom
        {
            get => this._zLiftDistanceRetractSlowBottom;
            set => _zLiftDistanceRetractSlowBottom = value;
        }

        [LocalizedKey]
        public float ZLiftDistanceRetractFastBottom
        {
            get => this._zLiftDistanceRetractFastBottom;
            set => _zLiftDistanceRetractFastBottom = value;
        }

        /// <summary>
        /// Divided into distances in the time calculations, so a zero value makes those divisions
        /// infinite.
        /// </summary>
        [LocalizedKey]
        [MenuItem("Z Lift speed", CommandCategory.MachinePrintProfilesDLP, "The speed of your primary axis", 0)]
        public float ZLiftSpeed
        {
            get => this._zLiftSpeed;
            set => _zLiftSpeed = value;
        }

        [LocalizedKey]
        public float ZLiftSpeedFast
        {
            get => this._zLiftSpeedFast;
            set => _zLiftSpeedFast = value;
        }

        [LocalizedKey]
        [MenuItem("Z Lift speed bottom layers", CommandCategory.MachinePrintProfilesDLP, "The speed of your primary axis", 0)]
        public float ZLiftSpeedBottom
        {
            get => this._zLiftSpeedBottom;
            set => _zLiftSpeedBottom = value;
        }

        [LocalizedKey]
        public float ZLiftSpeedFastBottom
        {
            get => this._zLiftSpeedFastBottom;
            set => _zLiftSpeedFastBottom = value;
        }

        [LocalizedKey]
        [MenuItem("Z Retract speed", CommandCategory.MachinePrintProfilesDLP, "Z Lift speed during retraction", 0)]
        public float ZLiftSpeedRetract
        {
            get => this._zLiftSpeedRetract;
            set => _zLiftSpeedRetract = value;
        }

        [LocalizedKey]
        public float ZLiftSpeedRetractFast
        {
            get => this._zLiftSpeedRetractFast;
            set => _zLiftSpeedRetractFast = value;
        }

        /// <summary>
        /// A zero here makes the time code use ZLiftSpeedRetract instead. NormalizeSettings copies
        /// that speed in whenever this is 1 or less.
        /// </summary>
        [LocalizedKey]
        [MenuItem("Z Retract speed bottom layers", CommandCategory.MachinePrintProfilesDLP, "Z Lift speed during retraction at the bottom layers", 0)]
        public float ZLiftSpeedRetractBottom
        {
            get => this._zLiftSpeedRetractBottom;
            set => _zLiftSpeedRetractBottom = value;
        }

        [LocalizedKey]
        public float ZLiftSpeedRetractFastBottom
        {
            get => this._zLiftSpeedRetractFastBottom;
            set => _zLiftSpeedRetractFastBottom = value;
        }


        /// <summary>
        /// The dimming values are exported only through ApplyPlaceholders here. GetQualityWarnings
        /// shows PixelDimmingPct rounded to a whole percent.
        /// </summary>
        [LocalizedKey]
        [MenuItem("Pixel dimming", CommandCategory.MachinePrintProfilesPostProcessing, "When you have large crosssectional area's you might risk overexposure and dimmensional inaccuracy. To prevent this you can dim the exposure on the inside of larger surfaces.", 0)]
        public float PixelDimmingWallThickness
        {
            get => this._pixelDimmingWallThickness;
            set => _pixelDimmingWallThickness = value;
        }

        [LocalizedKey]
        public float PixelDimmingPct
        {
            get => this._pixelDimmingPct;
            set => _pixelDimmingPct = value;
        }

        [LocalizedKey]
        public int PixelDimmingSkipBottomLayers
        {
            get => this._pixelDimmingSkipBottomLayers;
            set => _pixelDimmingSkipBottomLayers = value;
        }

        [LocalizedKey]
        public bool PixelDimmingUseGrid
        {
            get => _pixelDimmingUseGrid;
            set => _pixelDimmingUseGrid = value;
        }

        /// <summary>
        /// Converted to whole pixels by GetXYCompensationPixels using the machine's X pixel pitch.
        /// The Bottom variant has its own converter.
        /// </summary>
        [LocalizedKey]
        [MenuItem("XY Compensation", CommandCategory.MachinePrintProfilesPostProcessing, "This is a correction that applies a fixed amount of growth or shrinkage to the edges of your model. It's a rolling ball offset. For the configured number of bottom layers you can define a seperate value. You can choose to not apply it to supports to prevent tips getting to small or to big. Bottom layers will always get the offset. If you use 'transition layers' in your print you may choose to use a linear shift from the XY offset at the bottom layers to the normal layers. Similar as the exposure time the change will be evenly distributed. ", 0)]
        public float XYCompensation
        {
            get => this._xyCompensation;
            set => _xyCompensation = value;
        }

        [LocalizedKey]
        public float XYCompensationBottom
        {
            get => this._xyCompensationBottom;
            set => _xyCompensationBottom = value;
        }

        [LocalizedKey]
        public bool XYCompensationUseInside
        {
            get => _xyCompensationUseInside;
            set => _xyCompensationUseInside = value;
        }

        [LocalizedKey]
        public float XYCompensationInside
        {
            get => this._xyCompensationInside;
            set => _xyCompensationInside = value;
        }

        [LocalizedKey]
        public float XYCompensationBottomInside
        {
            get => this._xyCompensationBottomInside;
            set => _xyCompensationBottomInside = value;
        }

        [LocalizedKey]
        public bool XYCompensationTransitionLayers
        {
            get => this._xyCompensationTransitionLayers;
            set => _xyCompensationTransitionLayers = value;
        }

        [LocalizedKey]
        public bool XYCompensationSkipSupports
        {
            get => this._xyCompensationSkipSupports;
            set => _xyCompensationSkipSupports = value;
        }

        public string XYCompensationFormula
        {
            get => this._xyCompensationFormula;
            set => _xyCompensationFormula = value;
        }


        /// <summary>
        /// GetSampleCount maps it to 1, 2, 4 or 8 samples, and ApplyPlaceholders writes the enum
        /// member name.
        /// </summary>
        [LocalizedKey]
        [MenuItem("Anti aliasing", CommandCategory.MachinePrintProfilesPostProcessing, "Pixel based machines profit greatly from anti aliasing capabilities of modern day GPU's. This prevents jagged edges by using various shades of gray instead of just black and white.", 0)]
        public AntiAliasing AntiAliasing
        {
            get => this._antiAliasing;
            set => _antiAliasing = value;
        }

        [LocalizedKey]
        [MenuItem("3D Anti aliasing", CommandCategory.MachinePrintProfilesPostProcessing, "3D Anti aliasing means the vector curves of your model will also be analysed over the Y and Z axis in order to achieve a better interpolation in images. This attempts to better smooth the vertical layer lines that can be seen on surfaces under a slight angle. 3D anti aliasing is a computationally expensive technique and will result in slower slicing operation. ", 0)]
        public bool AntiAliasing3d
        {
            get => this._antiAliasing3d;
            set => _antiAliasing3d = value;
        }

        /// <summary>
        /// A value of 0 makes GetQualityWarnings use a fixed suffix from the string pool instead of
        /// a millimetre figure.
        /// </summary>
        [LocalizedKey]
        [MenuItem("Curve reduction", CommandCategory.MachinePrintProfilesPostProcessing, "When you are exporting vector based slices you can reduce curves. This parameter sets the maximum deviation you would like from the existing curve.", 0)]
        public float CurveReductionEpsilon
        {
            get => this._curveReductionEpsilon;
            set => _curveReductionEpsilon = value;
        }

        /// <summary>
        /// Stored as a string; this class does not parse it.
        /// </summary>
        [MenuItem("Non Linear Gray Scale Filter", CommandCategory.MachinePrintProfilesPostProcessing, "Applies a (custom) non-lineair grayscale output filter to all pixels outputted. This allows you to set a map of 256 values for each value of a pixel to convert to. The first value is for a black pixel, the last value of a white pixel. 0-255. ", 0)]
        public string NonLinearGrayScaleFilter
        {
            get => this._nonLinearGrayScaleFilter;
            set => _nonLinearGrayScaleFilter = value;
        }

        public bool NonLinearGrayScaleFilterActive
        {
            get => _nonLinearGrayScaleFilterActive;
            set => _nonLinearGrayScaleFilterActive = value;
        }
        public string NonLinearGrayScaleFilterFormula
        {
            get => this._nonLinearGrayScaleFilterFormula;
            set => _nonLinearGrayScaleFilterFormula = value;
        }



        [LocalizedKey]
        [MenuItem("Outer wall line width (Spot size)", CommandCategory.MachinePrintProfilesSLA, "this is usually your laser's spot size.", 0)]
        public float SLASpotSize
        {
            get => this._slaSpotSize;
            set => _slaSpotSize = value;
        }

        [LocalizedKey]
        [MenuItem("Inner wall line width (Spot size)", CommandCategory.MachinePrintProfilesSLA, "this is usually your laser's spot size. Inner lines will be seperated by this distance", 0)]
        public float SLAInnerWallLineWidth
        {
            get => this._slaInnerWallLineWidth;
            set => _slaInnerWallLineWidth = value;
        }

        [LocalizedKey]
        [MenuItem("Wall thickness", CommandCategory.MachinePrintProfilesSLA, "this is the amount of offsets will be drawn before the infill starts", 0)]
        public float SLAWallThickness
        {
            get => this._slaWallThickness;
            set => _slaWallThickness = value;
        }

        [LocalizedKey]
        [MenuItem("Original mesh slice contour", CommandCategory.MachinePrintProfilesSLA, "This settings allows you to include the original slice contour as extra coordinates in your gcode.", 0)]
        public bool SLAOutputOriginalMeshContour
        {
            get => this._slaOutputOriginalMeshContour;
            set => _slaOutputOriginalMeshContour = value;
        }

        [LocalizedKey]
        [MenuItem("Advanced custom offsets", CommandCategory.MachinePrintProfilesSLA, "With this settings you can gain 100% control over how offsets are generated. Enter each offsets in distance from the mesh contour.", 0)]
        public bool SLAUseCustomOffsets
        {
            get => this._slaUseCustomOffsets;
            set => _slaUseCustomOffsets = value;
        }

        /// <summary>
        /// Parsed by BuildSlicePositions when custom offsets are on. Each line is one offset, and a
        /// trailing "mm" or a comma decimal separator is tolerated.
        /// </summary>
        [LocalizedKey]

        public string SLACustomOffsets
        {
            get => this._slaCustomOffsets;
            set => _slaCustomOffsets = value;
        }

        [LocalizedKey]

        public string SLACustomOffsetsSupports
        {
            get => this._slaCustomOffsetsSupports;
            set => _slaCustomOffsetsSupports = value;
        }

        [LocalizedKey]
        public bool SLASkipSupports
        {
            get => this._slaSkipSupports;
            set => _slaSkipSupports = value;
        }

        [LocalizedKey]
        [MenuItem("Infill-wall overlap", CommandCategory.MachinePrintProfilesSLA, "this is the amount of overlap between the walls and infill of a model.", 0)]
        public float SLAWallOverlap
        {
            get => this._slaWallOverlap;
            set => _slaWallOverlap = value;
        }

        [LocalizedKey]
        [MenuItem("Smooth arches between sharp corners", CommandCategory.MachinePrintProfilesSLA, " this increases print time but also increases edge sharpness.", 0)]
        public bool SLACornerSmoothing
        {
            get => this._slaCornerSmoothing;
            set => _slaCornerSmoothing = value;
        }

        [LocalizedKey]
        [MenuItem("Smooth connection between infill lines", CommandCategory.MachinePrintProfilesSLA, "this draws nice bows between hatches. This can reduce machine vibration and increase accuracy", 0)]
        public bool SLAHatchSmoothing
        {
            get => this._slaHatchSmoothing;
            set => _slaHatchSmoothing = value;
        }

        [LocalizedKey]
        [MenuItem("Infills activated", CommandCategory.MachinePrintProfilesSLA, "determines wether the infill/skin/top bottom is added or not.", 0)]
        public bool SLAInfill
        {
            get => this._slaInfill;
            set => _slaInfill = value;
        }

        [LocalizedKey]
        [MenuItem("Infill percentage interior", CommandCategory.MachinePrintProfilesSLA, "determines the density of the infill", 0)]
        public float SLAInfillPct
        {
            get => this._slaInfillPct;
            set => _slaInfillPct = value;
        }


        [LocalizedKey]
        [MenuItem("Infill percentage top/bottom", CommandCategory.MachinePrintProfilesSLA, "these are outer skins and can require a more dense infill", 0)]
        public float SLAInfillPctTopBottomSkin
        {
            get => this._slaInfillPctTopBottomSkin;
            set => _slaInfillPctTopBottomSkin = value;
        }

        [LocalizedKey]
        [MenuItem("Bottom speed", CommandCategory.MachinePrintProfilesSLA, "Speed at bottom layers printing", 0)]
        public float SLASpeedBottom
        {
            get => this._slaSpeedBottom;
            set => _slaSpeedBottom = value;
        }

        [LocalizedKey]
        [MenuItem("Normal speed", CommandCategory.MachinePrintProfilesSLA, "Speed at normal layers printing", 0)]
        public float SLASpeedNormal
        {
            get => this._slaSpeedNormal;
            set => _slaSpeedNormal = value;
        }

        [LocalizedKey]
        [MenuItem("Normal speed minimum (adaptive)", CommandCategory.MachinePrintProfilesSLA, "Speed minimum for when using adaptive layer height.", 0)]
        public float SLASpeedAdaptiveLayersMin
        {
            get => this._slaSpeedAdaptiveLayersMin;
            set => _slaSpeedAdaptiveLayersMin = value;
        }

        [LocalizedKey]
        [MenuItem("Normal speed maximum (adaptive)", CommandCategory.MachinePrintProfilesSLA, "Speed maximum for when using adaptive layer height.", 0)]
        public float SLASpeedAdaptiveLayersMax
        {
            get => this._slaSpeedAdaptiveLayersMax;
            set => _slaSpeedAdaptiveLayersMax = value;
        }


        [LocalizedKey]
        [MenuItem("Travel speed", CommandCategory.MachinePrintProfilesSLA, "Travel speed of the laser when not printing", 0)]
        public float SLASpeedTravel
        {
            get => this._slaSpeedTravel;
            set => _slaSpeedTravel = value;
        }

        /// <summary>
        /// Returned by GetBottomLayerCount for SLA and DLPSLA machines instead of
        /// ExposureNrOfBottomLayers.
        /// </summary>
        [LocalizedKey]
        [MenuItem("Bottom layer count", CommandCategory.MachinePrintProfilesSLA, "Number of bottom layers with different speed.", 0)]
        public int SLANrOfBottomLayers
        {
            get => this._slaNrOfBottomLayers;
            set => this._slaNrOfBottomLayers = value;
        }

        [LocalizedKey]
        [MenuItem("Random segment start point", CommandCategory.MachinePrintProfilesSLA, "Each curve is connected to the next by a G0 move. With this option activated the next point is picked at random. Otherwise the closes point will be picked.", 0)]
        public bool SLARandomNextPoint
        {
            get => this._slaRandomNextPoint;
            set => _slaRandomNextPoint = value;
        }

        [LocalizedKey]
        [MenuItem("Start walls from the inside", CommandCategory.MachinePrintProfilesSLA, "By default the wall contours are walked inside out. This option reverses the list and starts with the inner wall first.", 0)]
        public bool SLAWallsStartFromInside
        {
            get => this._slaWallsStartFromInside;
            set => _slaWallsStartFromInside = value;
        }


        /// <summary>
        /// The flag and the three factors are only shown by GetGeometryWarnings and
        /// ApplyPlaceholders here. A factor of 1.0 leaves that axis unchanged.
        /// </summary>
        [LocalizedKey]
        [MenuItem("Shrinkage correction", CommandCategory.MachinePrintProfilePreProcessing, "The shrinkage correction is a percentage correction in 1, 2 or 3 directions of your model. If your resin shrinks or expands during solidification this might be a way to correct that effect.", 0)]
        public bool ShrinkageScaleCorrection
        {
            get => _shrinkageScaleCorrection;
            set => _shrinkageScaleCorrection = value;
        }

        [LocalizedKey]
        public float ShrinkageScaleX
        {
            get => this._shrinkageScaleX;
            set => _shrinkageScaleX = value;
        }

        [LocalizedKey]
        public float ShrinkageScaleY
        {
            get => this._shrinkageScaleY;
            set => _shrinkageScaleY = value;
        }

        [LocalizedKey]
        public float ShrinkageScaleZ
        {
            get => this._shrinkageScaleZ;
            set => _shrinkageScaleZ = value;
        }


        /// <summary>
        /// Shown in millimetres by GetGeometryWarnings when the z-bleed rights allow editing.
        /// </summary>
        [LocalizedKey]
        [MenuItem("Z Bleed correction", CommandCategory.MachinePrintProfilePreProcessing, "If you notice in arches of your printed models you have to much material there is a change that you experience 'z bleed'. The light penetrates to deep into the resin thereby exposing extra material in other layers than the current projected layer.You can try to reduce this over exposure by applying a little correction.<br /><br />This setting or command applies a correction to prevent over exposure of downward facing surfaces. It compresses the mesh in vertical direction depending on face angle. A full downward face gets the full correction. A partially downward face only <br /><br />Make sure when using this function as a command in the editor that it is not enabled as a setting in the print profile. This would result in double correction.", 0)]
        public float ZBleedCorrection
        {
            get => this._zBleedCorrection;
            set => _zBleedCorrection = value;
        }

        [LocalizedKey]
        public bool ZBleedIgnoreBottom
        {
            get => this._zBleedIgnoreBottom;
            set => _zBleedIgnoreBottom = value;
        }

        public float ZBleedBottomVerticesMargin
        {
            get => this._zBleedBottomVerticesMargin;
            set => this._zBleedBottomVerticesMargin = value;
        }

        public float ZBleedMaxZNormal
        {
            get => this._zBleedMaxZNormal;
            set => _zBleedMaxZNormal = value;
        }

        public float ZBleedMinSurface
        {
            get => this._zBleedMinSurface;
            set => _zBleedMinSurface = value;
        }


        /// <summary>
        /// A pair's tokens in ApplyPlaceholders are replaced only if its key is non-empty. The same
        /// rule holds for all five pairs.
        /// </summary>
        [LocalizedKey]
        public string CustomSetting1Key
        {
            get => this._customSetting1Key;
            set => _customSetting1Key = value;
        }

        [LocalizedKey]
        public float CustomSetting1
        {
            get => this._customSetting1;
            set => _customSetting1 = value;
        }

        [LocalizedKey]
        public string CustomSetting2Key
        {
            get => this._customSetting2Key;
            set => _customSetting2Key = value;
        }

        [LocalizedKey]
        public float CustomSetting2
        {
            get => this._customSetting2;
            set => _customSetting2 = value;
        }

        [LocalizedKey]
        public string CustomSetting3Key
        {
            get => this._customSetting3Key;
            set => _customSetting3Key = value;
        }

        [LocalizedKey]
        public float CustomSetting3
        {
            get => this._customSetting3;
            set => _customSetting3 = value;
        }

        [LocalizedKey]
        public string CustomSetting4Key
        {
            get => this._customSetting4Key;
            set => _customSetting4Key = value;
        }

        [LocalizedKey]
        public float CustomSetting4
        {
            get => this._customSetting4;
            set => _customSetting4 = value;
        }

        [LocalizedKey]
        public string CustomSetting5Key
        {
            get => this._customSetting5Key;
            set => _customSetting5Key = value;
        }

        [LocalizedKey]
        public float CustomSetting5
        {
            get => this._customSetting5;
            set => _customSetting5 = value;
        }

        [LocalizedKey]
        public float ExposureCriticalDose
        {
            get => this._exposureCriticalDose;
            set => _exposureCriticalDose = value;
        }

        [LocalizedKey]
        public float ExposurePenetrationDepth
        {
            get => this._exposurePenetrationDepth;
            set => _exposurePenetrationDepth = value;
        }

        [LocalizedKey]
        public float ExposureOverCurePercentage
        {
            get => this._exposureOverCurePercentage;
            set => _exposureOverCurePercentage = value;
        }

        [LocalizedKey]
        public float ExposureEnergyMachine
        {
            get => this._exposureEnergyMachine;
            set => _exposureEnergyMachine = value;
        }
        public bool FilterWaxSupport
        {
            get => this._filterWaxSupport;
            set => _filterWaxSupport = value;
        }

        public int FilterWaxSupportCocoonSizePixels
        {
            get => this._filterWaxSupportCocoonSizePixels;
            set => _filterWaxSupportCocoonSizePixels = value;
        }

        public int InterlaceFactor
        {
            get => _interlaceFactor;
            set => _interlaceFactor = value;
        }

        public float InkjetSupportScaleFactor
        {
            get => this._inkjetSupportScaleFactor;
            set => _inkjetSupportScaleFactor = value;
        }

        public int InkjetDiamondWallWidthPx
        {
            get => this._inkjetDiamondWallWidthPx;
            set => _inkjetDiamondWallWidthPx = value;
        }

        public int InkjetDiamondWallSpacingPx
        {
            get => this._inkjetDiamondWallSpacingPx;
            set => _inkjetDiamondWallSpacingPx = value;
        }

        /// <summary>
        /// Only RightsGeneralProperties is written in this class, set to 1 by CloneForMachine. The
        /// others are read through RightsHelper.CanEdit by the warning methods.
        /// </summary>
        public int RightsGeneralProperties
        {
            get => this._rightsGeneralProperties;
            set => _rightsGeneralProperties = value;
        }

        public int RightsLayerThickness
        {
            get => this._rightsLayerThickness;
            set => _rightsLayerThickness = value;
        }

        public int RightsOtherPrintParameters
        {
            get => this._rightsOtherPrintParameters;
            set => this._rightsOtherPrintParameters = value;
        }

        public int RightsDlp
        {
            get => this._rightsDlp;
            set => _rightsDlp = value;
        }

        public int RightsSla
        {
            get => this._rightsSla;
            set => _rightsSla = value;
        }

        public int RightsZBleedCorrection
        {
            get => this._rightsZBleedCorrection;
            set => _rightsZBleedCorrection = value;
        }

        public int RightsShrinkageCorrection
        {
            get => this._rightsShrinkageCorrection;
            set => _rightsShrinkageCorrection = value;
        }

        public int RightsAntiAliasing
        {
            get => this._rightsAntiAliasing;
            set => _rightsAntiAliasing = value;
        }

        public int RightsXYCorrection
        {
            get => this._rightsXYCorrection;
            set => _rightsXYCorrection = value;
        }

        public int RightsCurveReduction
        {
            get => this._rightsCurveReduction;
            set => _rightsCurveReduction = value;
        }

        public int RightsPixelDimming
        {
            get => this._rightsPixelDimming;
            set => this._rightsPixelDimming = value;
        }

        public int RightsAntiAliasing3D
        {
            get => this._rightsAntiAliasing3D;
            set => _rightsAntiAliasing3D = value;
        }

        public int RightsNonLinearFilter
        {
            get => this._rightsNonLinearFilter;
            set => _rightsNonLinearFilter = value;
        }

        public int RightsCustomSettings
        {
            get => this._rightsCustomSettings;
            set => _rightsCustomSettings = value;
        }

        public Guid? PMachineMessageId
        {
            get => this._pMachineMessageId;
            set => this._pMachineMessageId = value;
        }

        /// <summary>
        /// Returns PName plus " (default)" for the default profile. The PId text is used only when
        /// the result is null or empty. Because the suffix is appended first, a default profile
        /// with a null name returns " (default)" rather than the id.
        /// </summary>
        public string GetName()
        {
            var ret = PName;
            if (Default)
            {
                ret += " (default)";
            }
            if (String.IsNullOrEmpty(ret))
            {
                ret = PId.ToString();
            }
            return ret;
        }
        public string GetId()
        {
            return PId.ToString();
        }

        /// <summary>
        /// Replaces each fixed token in Input with a formatted value and returns the new string.
        /// Input must be non-null. Tokens that match no setting stay in the text.
        /// </summary>
        public string ApplyPlaceholders(string Input)
        {
            // string.Replace removes the token when the new value is null, so a null PName or
            // CostCurrency deletes the placeholder instead of failing.
            Input = Input.Replace("{!PrintProfileName}", PName);
            // These ToString formats use the current culture, so the decimal separator follows the
            // machine's settings. For example, 50 microns becomes "0.05" or "0,05".
            Input = Input.Replace("{!LayerThicknessMM}", (LayerThickness / 1000.0f).ToString("0.###"));
            Input = Input.Replace("{!LayerThicknessMicron}", (LayerThickness).ToString("0.###"));
            Input = Input.Replace("{!Currency}", CostCurrency);
            Input = Input.Replace("{!CostAmount}", Cost.ToString("0.00"));
            Input = Input.Replace("{!UVResinDensity}", Density.ToString("0.###"));
            Input = Input.Replace("{!BottomLayerExposureTime}", (ExposureTimeBottom / 1000.0f).ToString("0.###"));
            Input = Input.Replace("{!NormalLayerExposureTime}", (ExposureTime / 1000.0f).ToString("0.###"));
            Input = Input.Replace("{!BottomLayerOffTime}", (ExposureOffTimeBetweenLayersBottom / 1000.0f).ToString("0.###"));
            Input = Input.Replace("{!NormalLayerOffTime}", (ExposureOffTimeBetweenLayers / 1000.0f).ToString("0.###"));
            Input = Input.Replace("{!AverageLayerBuildTime}", (AverageLayerTime / 1000.0f).ToString("0.###"));
            // The MSec tokens carry the raw stored numbers, while the matching tokens without the
            // suffix carry the same values divided by 1000.
            Input = Input.Replace("{!BottomLayerExposureTimeMSec}", ExposureTimeBottom.ToString());
            Input = Input.Replace("{!NormalLayerExposureTimeMSec}", ExposureTime.ToString());
            Input = Input.Replace("{!BottomLayerOffTimeMSec}", ExposureOffTimeBetweenLayersBottom.ToString());
            Input = Input.Replace("{!NormalLayerOffTimeMSec}", ExposureOffTimeBetweenLayers.ToString());
            Input = Input.Replace("{!AverageLayerBuildTimeMSec}", AverageLayerTime.ToString());
            Input = Input.Replace("{!BottomLayerCount}", ExposureNrOfBottomLayers.ToString());
            Input = Input.Replace("{!BottomLayerZLiftDistance}", ZLiftDistanceBottom.ToString("0.###"));
            Input = Input.Replace("{!NormalLayerZLiftDistance}", ZLiftDistance.ToString("0.###"));
            Input = Input.Replace("{!BottomLayerZLiftSpeed}", ZLiftSpeedBottom.ToString("0.###"));
            Input = Input.Replace("{!BottomLayerZRetractSpeed}", ZLiftSpeedRetractBottom.ToString("0.###"));
            Input = Input.Replace("{!NormalLayerZRetractSpeed}", ZLiftSpeedRetract.ToString("0.###"));
            Input = Input.Replace("{!NormalLayerZLiftSpeed}", ZLiftSpeed.ToString("0.###"));
            Input = Input.Replace("{!PixelDimmingWallThickness}", PixelDimmingWallThickness.ToString("0.###"));
            Input = Input.Replace("{!PixelDimmingPct}", PixelDimmingPct.ToString("0.###"));
            Input = Input.Replace("{!PixelDimmingSkipBottomLayers}", PixelDimmingSkipBottomLayers.ToString());
            Input = Input.Replace("{!XYCompensationBottom}", XYCompensationBottom.ToString("0.###"));
            Input = Input.Replace("{!XYCompensation}", XYCompensation.ToString("0.###"));
            Input = Input.Replace("{!ZBleedCorrection}", ZBleedCorrection.ToString("0.###"));
            // Enum and bool values print as their .NET names, for example "four" or "True".
            Input = Input.Replace("{!AntiAliasing}", AntiAliasing.ToString());
            Input = Input.Replace("{!SLASpotSize}", SLASpotSize.ToString("0.###"));
            Input = Input.Replace("{!SLAWallThickness}", SLAWallThickness.ToString("0.###"));
            Input = Input.Replace("{!SLAWallOverlap}", SLAWallOverlap.ToString("0.###"));
            Input = Input.Replace("{!SLACornerSmoothing}", SLACornerSmoothing.ToString());
            Input = Input.Replace("{!SLAHatchSmoothing}", SLAHatchSmoothing.ToString());
            Input = Input.Replace("{!SLAInfillPctTopBottomSkin}", SLAInfillPctTopBottomSkin.ToString("0.###"));
            Input = Input.Replace("{!SLAInfillPct}", SLAInfillPct.ToString("0.###"));
            Input = Input.Replace("{!SLASpeedBottom}", SLASpeedBottom.ToString("0.###"));
            Input = Input.Replace("{!SLASpeedNormal}", SLASpeedNormal.ToString("0.###"));
            Input = Input.Replace("{!SLANrOfBottomLayers}", SLANrOfBottomLayers.ToString());
            Input = Input.Replace("{!ShrinkageScaleCorrection}", ShrinkageScaleCorrection.ToString());
            Input = Input.Replace("{!ShrinkageScaleX}", ShrinkageScaleX.ToString("0.###"));
            Input = Input.Replace("{!ShrinkageScaleY}", ShrinkageScaleY.ToString("0.###"));
            Input = Input.Replace("{!ShrinkageScaleZ}", ShrinkageScaleZ.ToString("0.###"));
            Input = Input.Replace("{!CurveReductionEpsilon}", CurveReductionEpsilon.ToString("0.###"));
            Input = Input.Replace("{!Color}", Color);
            // CustomSettingNInt rounds with the "0" format, so 2.6 gives "3", while CustomSettingN
            // keeps up to three decimals. Each token ends with a closing brace, so the shorter
            // token never matches inside the longer one.
            if (!String.IsNullOrEmpty(CustomSetting1Key))
            {
                Input = Input.Replace("{!CustomSetting1Key}", CustomSetting1Key);
                Input = Input.Replace("{!CustomSetting1Int}", CustomSetting1.ToString("0"));
                Input = Input.Replace("{!CustomSetting1}", CustomSetting1.ToString("0.###"));
            }
            if (!String.IsNullOrEmpty(CustomSetting2Key))
            {
                Input = Input.Replace("{!CustomSetting2Key}", CustomSetting2Key);
                Input = Input.Replace("{!CustomSetting2Int}", CustomSetting2.ToString("0"));
                Input = Input.Replace("{!CustomSetting2}", CustomSetting2.ToString("0.###"));
            }
            if (!String.IsNullOrEmpty(CustomSetting3Key))
            {
                Input = Input.Replace("{!CustomSetting3Key}", CustomSetting3Key);
                Input = Input.Replace("{!CustomSetting3Int}", CustomSetting3.ToString("0"));
                Input = Input.Replace("{!CustomSetting3}", CustomSetting3.ToString("0.###"));
            }
            if (!String.IsNullOrEmpty(CustomSetting4Key))
            {
                Input = Input.Replace("{!CustomSetting4Key}", CustomSetting4Key);
                Input = Input.Replace("{!CustomSetting4Int}", CustomSetting4.ToString("0"));
                Input = Input.Replace("{!CustomSetting4}", CustomSetting4.ToString("0.###"));
            }
            if (!String.IsNullOrEmpty(CustomSetting5Key))
            {
                Input = Input.Replace("{!CustomSetting5Key}", CustomSetting5Key);
                Input = Input.Replace("{!CustomSetting5Int}", CustomSetting5.ToString("0"));
                Input = Input.Replace("{!CustomSetting5}", CustomSetting5.ToString("0.###"));
            }


            return Input;
        }

        /// <summary>
        /// Adjusts stored values in place. It can be called more than once with the same result,
        /// because after a first run the retract speed is no longer 1 or less unless
        /// ZLiftSpeedRetract is, and no literal "\n" pairs remain.
        /// </summary>
        public void NormalizeSettings()
        {
            // A bottom retract speed of 0 or 1 falls back to the normal retract speed. For
            // example, 0 becomes 50 with the constructor defaults.
            if (ZLiftSpeedRetractBottom <= 1)
            {
                ZLiftSpeedRetractBottom = ZLiftSpeedRetract;
            }
            if (SLACustomOffsets != null)
            {
                // Converts the two-character escape backslash-n into real line breaks, which
                // BuildSlicePositions needs in order to split the text into one offset per line.
                SLACustomOffsets = SLACustomOffsets.Replace("\\n", System.Environment.NewLine);
            }
            if (SLACustomOffsetsSupports != null)
            {
                SLACustomOffsetsSupports = SLACustomOffsetsSupports.Replace("\\n", System.Environment.NewLine);
            }
        }
        /// <summary>
        /// Copies this profile for target machine t, giving the copy a new id, the appended suffix
        /// app and no default flag. The custom values are re-matched to t. When b is true the copy
        /// also becomes editable and deletable. s is the machine this profile's custom values are
        /// first synced against.
        /// </summary>
        public PrintProfile CloneForMachine(Machine s, Machine t, bool b, string app)
        {
            // A shallow copy is enough for every field except customvalues, which is replaced
            // below.
            PrintProfile ret = (PrintProfile)MemberwiseClone();
            ret.PId = Guid.NewGuid();
            ret.Default = false;
            ret.PName = ret.PName + app;
            ret.PMachineId = t.Id;

            // Runs on this instance, not on the copy, so the source profile's own custom value
            // list is re-filtered against s as a side effect.
            SyncCustomValues(s);

            ret.customvalues = [];

            foreach (var cv in customvalues)
            {
                // Each entry goes through CloneForPrintProfile(Guid.Empty) before it is added, so the copy does
                // not hold the original's entry objects.
                ret.customvalues.Add(cv.CloneForPrintProfile(Guid.Empty));
            }

            // The copied entries are filtered to what t defines and topped up with t's defaults.
            // Entries that match by id or name keep their copied values.
            ret.SyncCustomValues(t);

            // Only these four settings change; the other rights values and PCanCopy/PCanExport
            // keep whatever the source had.
            if (b)
            {
                ret.PCanDelete = true;
                ret.PCanEdit = true;
                ret.PLocked = false;
                ret.RightsGeneralProperties = 1;
            }

            return ret;
        }

        /// <summary>
        /// Makes customvalues mirror m's custom values in two passes. The first keeps each profile
        /// entry that matches a machine value by id, or by name when the id fails, and rewrites its
        /// id and name from the machine. The second adds a default-valued entry for every machine
        /// value still missing by id.
        /// </summary>
        public void SyncCustomValues(Machine m)
        {
            var v = new List<PrintProfileCustomValues>();

            // search for existing active printprofilecustomvalues 
            foreach (var pcustomv in customvalues)
            {
                // search existing
                var mcustomv = m.customvalues.FirstOrDefault(a => a.VId.Equals(pcustomv.PVCustomValueId));
                // The name fallback runs only for non-empty profile names, so an entry with
                // neither a matching id nor a name is dropped.
                if (mcustomv == null)
                {
                    if (!String.IsNullOrEmpty(pcustomv.PVVariableName))
                    {
                        mcustomv = m.customvalues.FirstOrDefault(a => a.VVariableName.Equals(pcustomv.PVVariableName));
                    }
                }
                // Copying the machine's id and name onto the entry means a renamed machine
                // variable or a changed id is picked up the next time the value is looked up.
                if (mcustomv != null)
                {
                    pcustomv.PVCustomValueId = mcustomv.VId;
                    pcustomv.PVVariableName = mcustomv.VVariableName;
                    v.Add(pcustomv);
                }
            }

            // The filtered list replaces the old one before the second pass, so that pass searches
            // only surviving entries.
            customvalues = v;

            // search for existing machinecustomvalues without printprofilecustomvalues
            foreach (var mcustomv in m.customvalues)
            {
                // Matching here is by id only, which works because the first pass already rewrote
                // every kept entry's id to its machine value's id.
                var pcustomv = customvalues.FirstOrDefault(a => a.PVCustomValueId.Equals(mcustomv.VId));
                if (pcustomv == null)
                {
                    // A missing value starts from the machine's VDefaultValue, which is the value
                    // GetVariables exports until the user changes it.
                    pcustomv = new PrintProfileCustomValues
                    {
                        PVCustomValueId = mcustomv.VId,
                        PVValue = mcustomv.VDefaultValue,
                        PVVariableName = mcustomv.VVariableName
                    };
                    customvalues.Add(pcustomv);
                }
            }
        }

        /// <summary>
        /// Maps eight, four and two to 8, 4 and 2. Every other member, off included, gives 1.
        /// </summary>
        public static int GetSampleCount(AntiAliasing a)
        {

            if (a == AntiAliasing.eight)
                return 8;
            if (a == AntiAliasing.four)
                return 4;
            if (a == AntiAliasing.two)
                return 2;

            return 1;
        }

        /// <summary>
        /// Picks the display text from the string pool for eight, four and two. Any other member
        /// gets the remaining entry.
        /// </summary>
        public static string GetAntiAliasingName(AntiAliasing a)
        {

            if (a == AntiAliasing.eight)
                return StringPool.GetString(313752105);
            if (a == AntiAliasing.four)
                return StringPool.GetString(313743943);
            if (a == AntiAliasing.two)
                return StringPool.GetString(313689071);

            return StringPool.GetString(313699893);
        }


        /// <summary>
        /// SLA and DLPSLA machines use the SLA bottom count; every other type uses the exposure
        /// bottom count.
        /// </summary>
        public int GetBottomLayerCount(MachineType mt)
        {
            if (mt == MachineType.SLA || mt == MachineType.DLPSLA)
            {
                return SLANrOfBottomLayers;
            }

            return ExposureNrOfBottomLayers;
        }

        /// <summary>
        /// Maps 0, 2 and 4 to off, two and four; any other count, such as 8 or 3, falls through to
        /// eight.
        /// </summary>
        public static AntiAliasing FromSampleCount(int a)
        {

            if (a == 0)
                return AntiAliasing.off;
            if (a == 2)
                return AntiAliasing.two;
            if (a == 4)
                return AntiAliasing.four;

            return AntiAliasing.eight;
        }

        /// <summary>
        /// Divides microns by 1000; for example, 50 gives 0.05.
        /// </summary>
        public float GetLayerThicknessMm()
        {
            return LayerThickness / 1000.0f;
        }

        /// <summary>
        /// Builds up to two lines, z-bleed and shrinkage, each included only when its rights value
        /// passes RightsHelper.CanEdit. The parameter m is not read.
        /// </summary>
        public List<string> GetGeometryWarnings(Machine m)
        {
            // A non-editable profile returns the TextUtils.RepeatCharList result built from fixed
            // arguments, so no setting values are revealed. The same guard opens the other two
            // warning methods.
            if (!PCanEdit)
            {
                return TextUtils.RepeatCharList(3, 7, 25, '*');
            }

            var ret = new List<string>();
            if (RightsHelper.CanEdit(RightsZBleedCorrection))
            {
                ret.Add($"{ResourceStrings.GetString234()} {ZBleedCorrection.ToString("0.###")}mm");
            }
            if (RightsHelper.CanEdit(RightsShrinkageCorrection))
            {
                ret.Add($"{ResourceStrings.LocalizedString0712()} {ShrinkageScaleX.ToString("0.###")} {ShrinkageScaleY.ToString("0.###")} {ShrinkageScaleZ.ToString("0.###")}");
            }
            return ret;
        }

        /// <summary>
        /// Collects up to four candidate lines: anti-aliasing, pixel dimming, XY compensation and
        /// curve reduction, each gated by its own rights value. At most three are returned.
        /// </summary>
        public List<string> GetQualityWarnings(Machine m)
        {
            if (!PCanEdit)
            {
                return TextUtils.RepeatCharList(3, 7, 25, '*');
            }

            var ret = new List<string>();
            if (RightsHelper.CanEdit(RightsAntiAliasing))
            {
                ret.Add($"{ResourceStrings.GetText092()} {GetAntiAliasingName(AntiAliasing)}");
            }
            if (RightsHelper.CanEdit(RightsPixelDimming))
            {
                ret.Add($"{ResourceStrings.ResourceString313697124()} {PixelDimmingPct.ToString("0")}%");
            }
            if (RightsHelper.CanEdit(RightsXYCorrection))
            {
                ret.Add($"{ResourceStrings.GetString217()} {XYCompensation.ToString("0.###")}mm");
            }
            if (RightsHelper.CanEdit(RightsCurveReduction))
            {
                if (CurveReductionEpsilon == 0)
                {
                    ret.Add(ResourceStrings.ResourceString053() + StringPool.GetString(313639306));
                }
                else
                {
                    ret.Add($"{ResourceStrings.ResourceString053()} {CurveReductionEpsilon.ToString("0.###")}mm");
                }
            }

            // Take(3) keeps the first three in insertion order, so when all four rights allow
            // editing the curve reduction line is the one left out.
            if (ret.Count > 3)
            {
                ret = ret.Take(3).ToList();
            }
            return ret;
        }

        /// <summary>
        /// Chooses the lines by machine type. SLA and DLPSLA report SLA values, DLP reports
        /// exposure and retract values, and any other type gets an empty list. Each branch returns
        /// empty early if its rights value does not allow editing.
        /// </summary>
        public List<string> GetPrintWarnings(Machine m)
        {
            if (!PCanEdit)
            {
                return TextUtils.RepeatCharList(3, 7, 25, '*');
            }

            var ret = new List<string>();
            if (m.Type == MachineType.SLA || m.Type == MachineType.DLPSLA)
            {
                if (!RightsHelper.CanEdit(RightsSla))
                {
                    return ret;
                }
                ret.Add($"{ResourceStrings.LocalizedString1172()} {SLASpotSize.ToString("0.###")}mm");
                ret.Add($"{ResourceStrings.LocalizedString1222()} {SLAWallThickness.ToString("0.###")}mm");
                ret.Add($"{ResourceStrings.LocalizedString1142()} {SLASpeedNormal.ToString("0")} mm/S");
                ret.Add($"{ResourceStrings.LocalizedString1132()} {SLASpeedBottom.ToString("0")} mm/S");
            }
            else if (m.Type == MachineType.DLP)
            {
                if (!RightsHelper.CanEdit(RightsDlp))
                {
                    return ret;
                }
                ret.Add($"{ResourceStrings.ResourceString284()} {ExposureTime.ToString("0")}ms");
                ret.Add($"{ResourceStrings.ResourceString285()} {ExposureTimeBottom.ToString("0")}ms");
                ret.Add($"{ResourceStrings.ResourceText276()} {ExposureNrOfBottomLayers.ToString("0")}");
                ret.Add($"{ResourceStrings.GetString257()} {ZLiftSpeedRetract.ToString("0")} mm/S");
            }
            // Each branch adds four lines, so after truncation the SLA list omits the bottom speed
            // and the DLP list omits the retract speed.
            if (ret.Count > 3)
            {
                ret = ret.Take(3).ToList();
            }
            return ret;
        }

        /// <summary>
        /// Converts XYCompensation from millimetres to pixels using only the X pixel pitch. For
        /// example, 0.1 with a pitch of 0.05 gives 2.
        /// </summary>
        public int GetXYCompensationPixels(Machine m)
        {
            var pixelPitch = MachineHelpers.GetPixelPitch(m);

            // Math.Round uses round-half-to-even by default, so 2.5 pixels becomes 2 and 3.5
            // becomes 4.
            return (int)Math.Round(XYCompensation / pixelPitch.X);
        }
        public int GetXYCompensationBottomPixels(Machine m)
        {
            var pixelPitch = MachineHelpers.GetPixelPitch(m);

            return (int)Math.Round(XYCompensationBottom / pixelPitch.X);
        }

        /// <summary>
        /// Counts how many steps of size val span b1 to b2, plus one, and caps the result at 20.
        /// For example, b2 = 0.5, b1 = 0.1 and val = 0.05 gives round(8) + 1 = 9.
        /// </summary>
        public static int CountAdaptiveLayers(float b2, float b1, float val)
        {
            // A reversed range or a zero step returns a single layer instead of dividing.
            if (b2 < b1 || val == 0)
                return 1;

            // Half-way ratios round to even, and a ratio of 50 still yields 20 because of the cap.
            return Math.Min((int)Math.Round(((b2 - b1) / val)) + 1, 20);
        }

        /// <summary>
        /// Returns offsets as negative distances. With Custom on, each parsed line is negated; with
        /// Custom off, the offsets come from Delta, pad and Size through CountAdaptiveLayers.
        /// Custom with empty text returns an empty list.
        /// </summary>
        public static List<float> BuildSlicePositions(float Delta, float pad, float Size, bool Custom, string Offsets)
        {
            List<float> ret = [];

            if (Custom)
            {
                if (String.IsNullOrEmpty(Offsets))
                {
                    return ret;
                }
                // Splits on Environment.NewLine only and drops empty lines, so text still holding
                // escaped "\n" pairs arrives as a single line.
                foreach (string Val in Offsets.Split(new[] { System.Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // A trailing "mm" and a comma used as decimal separator are tolerated. The
                    // result is then parsed with the invariant culture, so a line like "0,05mm"
                    // becomes "0.05" before parsing.
                    string Val2 = Val.Replace("mm", String.Empty).Replace(',', '.').Trim();
                    float OutVal = -1;
                    if (float.TryParse(Val2, NumberStyles.Float, CultureInfo.InvariantCulture, out OutVal))
                    {
                        // Lines that fail to parse are skipped silently, so the list can be
                        // shorter than the number of lines.
                        ret.Add(-OutVal);
                    }
                }
            }
            else
            {
                // pad is passed as the upper bound and Delta as the lower one. For example, Delta
                // 0.1, pad 0.5 and Size 0.05 give 9 offsets.
                var layers = CountAdaptiveLayers(pad, Delta, Size);
                for (int i = 0; i < layers; i++)
                {
                    // With that example the list is -0.05 (half of Delta), then -(0.05 + 0.025) =
                    // -0.075, then -0.05 for each of the remaining seven.
                    if (i == 0)
                        ret.Add(-Delta / 2f);
                    else if (i == 1)
                        ret.Add(-(Delta / 2f + Size / 2f));
                    else
                        ret.Add(-Size);
                }
            }
            return ret;
        }


        /// <summary>
        /// Draws a horizontal scale from the offsets of BuildSlicePositions. The origin is at x =
        /// Height, and the offsets are spread so their running total ends at Width - Height. Each
        /// segment gets a marker line, a connecting edge and a millimetre label.
        /// </summary>
        public static SKBitmap RenderMeasurementScale(int Width, int Height, float Delta, float pad, float Size, bool ShowCenter, bool Custom, string Offsets)
        {
            SKBitmap bt = SkiaHelpers.CreateBlankBitmap(Width, Height);

            List<float> Offsets2 = BuildSlicePositions(Delta, pad, Size, Custom, Offsets);

            using (SKCanvas g = new(bt))
            {
                using (SKPaint b = new())
                {
                    b.Style = SKPaintStyle.Fill;
                    b.Color = new SKColor(230, 230, 230);
                    // SKCanvas.DrawRect takes x, y, width and height, so this fills a light band
                    // starting at x = Height.
                    g.DrawRect(Height, 0, Width, Height, b);

                    b.Color = new SKColor(200, 200, 200);
                    // The same text is drawn three times in pale gray, at one quarter, one half
                    // and three quarters of the width, all at a quarter of the height.
                    SkiaHelpers.DrawCenteredText(g, b, new SKPoint(Width / 2, Height / 4), ResourceStrings.ResourceString313698211());
                    SkiaHelpers.DrawCenteredText(g, b, new SKPoint(Width / 4, Height / 4), ResourceStrings.ResourceString313698211());
                    SkiaHelpers.DrawCenteredText(g, b, new SKPoint(3 * Width / 4, Height / 4), ResourceStrings.ResourceString313698211());
                }

                using (SKPaint b = new())
                {
                    b.Style = SKPaintStyle.Stroke;

                    if (ShowCenter)
                    {
                        b.Color = SKColors.SkyBlue;
                        b.StrokeWidth = 4.0f;

                        g.DrawLine(Height, 0, Height, Height, b);
                    }

                    if (Offsets2.Count > 0)
                    {
                        List<float> Offsets3 = [];

                        // Builds running totals of the positive offset sizes. For example, offsets
                        // -0.05, -0.1 and -0.1 give 0.05, 0.15 and 0.25.
                        float sum = 0;
                        for (int i = 0; i < Offsets2.Count; i++)
                        {
                            sum = sum + (Offsets2[i] * -1f);
                            Offsets3.Add(sum);
                        }

                        // Pixels per millimetre chosen so the last total lands at Width - Height.
                        // For example, Width 400 and Height 50 give 300 / 0.25 = 1200, placing
                        // markers at x = 110, 230 and 350.
                        var m = (Width - Height - Height) / Offsets3[Offsets2.Count - 1];

                        float prev = Height;
                        for (int i = 0; i < Offsets2.Count; i++)
                        {
                            var x1 = Height + (Offsets3[i] * m);
                            // The first offset's marker is red and later ones are orange.
                            b.Color = i == 0 ? SKColors.Red : SKColors.Orange;
                            b.StrokeWidth = 4.0f;
                            g.DrawLine(x1, 0, x1, Height, b);

                            b.StrokeWidth = 1f;

                            b.Color = SKColors.Black;
                            SkiaHelpers.DrawEdge(g, new SKPoint(prev, Height / 2), new SKPoint(x1, Height / 2), null);

                            b.StrokeWidth = 1f;

                            // Each label sits midway between the previous marker and this one and
                            // shows the offset as a positive value with up to three decimals.
                            SkiaHelpers.DrawCenteredText(g, b, new SKPoint((prev + x1) * 0.5f, 0.75f * Height), (-1f * Offsets2[i]).ToString("0.###") + "mm");

                            prev = x1;
                        }
                    }
                }
            }
            return bt;
        }

        /// <summary>
        /// FileMode.Create overwrites an existing file. The stream is closed by the using block
        /// before the path is returned.
        /// </summary>
        public string SaveToFile(string path)
        {
            using (FileStream stream = new FileStream(path, FileMode.Create))
            {
                WriteXml(stream);
            }
            return path;
        }

        /// <summary>
        /// Serializes this instance with a new XmlSerializer and the writer settings from
        /// TextUtilities.CreateWriterSettings. The caller owns the stream.
        /// </summary>
        public void WriteXml(Stream stream)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(PrintProfile));
            using (XmlWriter writer = XmlWriter.Create(stream, TextUtilities.CreateWriterSettings()))
            {
                serializer.Serialize(writer, this);
            }
        }

        /// <summary>
        /// Replaces each character that Path.GetInvalidFileNameChars reports for the current
        /// platform with '-'. PName must be non-null.
        /// </summary>
        public string GetSafeFileName()
        {
            string ret = PName;
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                ret = ret.Replace(c, '-');
            }
            return ret;
        }

        /// <summary>
        /// Renders with this profile's own color, thickness, mode and adaptive bounds. The badge,
        /// default star and edit icon still come from the instance inside the full overload.
        /// </summary>
        public SKBitmap RenderPreview(int size)
        {
            return RenderPreview(size, Color, LayerThickness, LayerMode, AdaptiveLayerThicknessMin, AdaptiveLayerThicknessMax);
        }

        public SKColor GetSkiaColor()
        {
            return SkiaHelpers.ParseColor(Color);
        }

        /// <summary>
        /// Draws a circle icon from Color through GetSkiaColor.
        /// </summary>
        public SKBitmap GetIcon(int size)
        {
            return SkiaHelpers.CreateCircleIcon(GetSkiaColor(), size, size, false);
        }

        /// <summary>
        /// Draws a square card of the given size in layers: background gradient, footer text,
        /// mode-specific text, a colored stripe for non-standard modes, an optional badge band,
        /// then the star and edit icons. Later layers cover earlier ones, so a badge hides the
        /// footer.
        /// </summary>
        public SKBitmap RenderPreview(int size, string color, float layerThickness, FLayerMode layerMode, float thicknessMin, float thicknessMax)
        {
            SKBitmap bitmap = SkiaHelpers.CreateBlankBitmap(size, size);
            using (SKCanvas canvas = new(bitmap))
            {
                SKColor background = SkiaHelpers.ParseColor(color);
                // Colors with every channel below 10 are lifted by 40 first, so the dark text
                // colors derived below still differ from the background.
                if (background.Red < 10 && background.Green < 10 && background.Blue < 10)
                {
                    background = SkiaHelpers.OffsetColor(background, 40);
                }
                canvas.Clear(background);

                using (SKPaint gradient = new())
                {
                    // The diagonal gradient runs from the background to a copy offset by +40. The
                    // rectangle is one pixel larger than the bitmap so the edges are fully
                    // covered.
                    gradient.Shader = SKShader.CreateLinearGradient(new SKPoint(0, 0), new SKPoint(size, size), new SKColor[] { background, SkiaHelpers.OffsetChannels(background, 40) }, new float[] { 0f, 1f }, SKShaderTileMode.Repeat);
                    canvas.DrawRect(0, 0, size + 1, size + 1, gradient);
                }

                // Integer division: a size of 64 gives a margin of 6.
                int margin = size / 10;
                string footer = StringPool.GetString(313639299);
                // The footer fills the bottom quarter. The mode text below uses the top three
                // quarters, split into two three-eighths bands for two-line layouts.
                SkiaHelpers.DrawTextFitted(canvas, footer, UiTheme.GetFont(footer), SkiaHelpers.OffsetChannels(background, -20), new SKRect(0, size * 3 / 4, size, size), margin, true);
                SKColor textColor = SkiaHelpers.OffsetChannels(background, -40);

                // Adaptive mode shows the min and max thickness rounded to whole numbers, Formula
                // shows a label over the thickness, DataTable shows two fixed strings, and the
                // standard mode shows the thickness alone.
                if (layerMode == FLayerMode.AdaptiveOnSurfaceAngle)
                {
                    string minText = thicknessMin.ToString("0");
                    string maxText = thicknessMax.ToString("0");
                    SkiaHelpers.DrawTextFitted(canvas, minText, UiTheme.GetFont(minText), textColor, new SKRect(0, 0, size, size * 3 / 8), margin, true);
                    SkiaHelpers.DrawTextFitted(canvas, maxText, UiTheme.GetFont(maxText), textColor, new SKRect(0, size * 3 / 8, size, size * 6 / 8), margin, true);
                }
                else if (layerMode == FLayerMode.Formula)
                {
                    string thicknessText = layerThickness.ToString("0");
                    string label = StringPool.GetString(313639540);
                    SkiaHelpers.DrawTextFitted(canvas, label, UiTheme.GetFont(label), textColor, new SKRect(0, 0, size, size * 3 / 8), margin, true);
                    SkiaHelpers.DrawTextFitted(canvas, thicknessText, UiTheme.GetFont(thicknessText), textColor, new SKRect(0, size * 3 / 8, size, size * 6 / 8), margin, true);
                }
                else if (layerMode == FLayerMode.DataTable)
                {
                    string lowerText = StringPool.GetString(313639528);
                    string upperText = StringPool.GetString(313756753);
                    SkiaHelpers.DrawTextFitted(canvas, upperText, UiTheme.GetFont(upperText), textColor, new SKRect(0, 0, size, size * 3 / 8), margin, true);
                    SkiaHelpers.DrawTextFitted(canvas, lowerText, UiTheme.GetFont(lowerText), textColor, new SKRect(0, size * 3 / 8, size, size * 6 / 8), margin, true);
                }
                else
                {
                    string thicknessText = layerThickness.ToString("0");
                    SkiaHelpers.DrawTextFitted(canvas, thicknessText, UiTheme.GetFont(thicknessText), textColor, new SKRect(0, 0, size, size * 3 / 4), margin, true);
                }

                // Transparent serves as the no-stripe marker; only the three non-standard modes
                // assign real colors.
                SKColor stripeTop = SKColors.Transparent;
                SKColor stripeBottom = SKColors.Transparent;
                if (layerMode == FLayerMode.AdaptiveOnSurfaceAngle)
                {
                    stripeTop = SKColors.LawnGreen;
                    stripeBottom = SKColors.Red;
                }
                else if (layerMode == FLayerMode.Formula)
                {
                    stripeTop = SKColors.SkyBlue;
                    stripeBottom = SKColors.DeepSkyBlue;
                }
                else if (layerMode == FLayerMode.DataTable)
                {
                    stripeTop = SKColors.Yellow;
                    stripeBottom = SKColors.YellowGreen;
                }

                if (stripeTop != SKColors.Transparent)
                {
                    // The stripe is a tenth of the size but never narrower than 5 pixels: size 64
                    // gives 6, and size 32 gives 5.
                    int stripeWidth = Math.Max(5, size / 10);
                    using (SKPaint stripe = new())
                    {
                        stripe.Style = SKPaintStyle.Fill;
                        stripe.Shader = SKShader.CreateLinearGradient(new SKPoint(0, 0), new SKPoint(0, size), new SKColor[] { stripeTop, stripeBottom }, new float[] { 0f, 1f }, SKShaderTileMode.Repeat);
                        canvas.DrawRect(size - stripeWidth, 0, stripeWidth, size, stripe);
                    }
                    using (SKPaint line = new())
                    {
                        line.Color = SKColors.Black;
                        line.IsAntialias = true;
                        canvas.DrawLine(size - stripeWidth, 0, size - stripeWidth, size, line);
                    }
                }

                if (!string.IsNullOrEmpty(PBadge))
                {
                    SKColor badgeBackground = SkiaHelpers.ParseColor(PBadgeBgColor);
                    SKColor badgeTextColor = SkiaHelpers.ParseColor(PBadgeTextColor);
                    string badge = PBadge.Trim();
                    SKRect badgeRect = new SKRect(0, size * 3 / 4, size, size);
                    using (SKPaint fill = new())
                    {
                        fill.Style = SKPaintStyle.Fill;
                        fill.Color = badgeBackground;
                        canvas.DrawRect(badgeRect, fill);
                    }
                    using (SKPaint line = new())
                    {
                        line.Color = SKColors.Black;
                        line.IsAntialias = true;
                        canvas.DrawLine(0, size * 3 / 4, size, size * 3 / 4, line);
                    }
                    SkiaHelpers.DrawTextFitted(canvas, badge, UiTheme.GetFont(badge), badgeTextColor, badgeRect, margin, true);
                }

                // The star needs a preview larger than 48 pixels and is placed 3 pixels from the
                // top-right corner using the icon's own size.
                if (Default && size > 48)
                {
                    SKBitmap star = IconCache.GetIcon(typeof(StarIcon), null);
                    canvas.DrawBitmap(star, new SKRect(size - star.Width - 3, 3, size - 3, 3 + star.Height));
                }

                // A non-editable profile gets an icon 3 pixels from the top-left corner.
                if (!PCanEdit)
                {
                    SKBitmap locked = IconCache.GetIcon(typeof(CircleGeometryScene), null);
                    canvas.DrawBitmap(locked, new SKRect(3, 3, locked.Width + 3, 3 + locked.Height));
                }
            }
            return bitmap;
        }

        /// <summary>
        /// Draws a fixed-layout support diagram: a lattice column with fixed pixel sizes, polygons
        /// for the plate, tip and base, dashed guides, and dimension lines at x = width / 2 + 30.
        /// Only the dimension lines use the distance and mark arguments.
        /// </summary>
        public static SKBitmap RenderSupportDiagram(int width, int height, SKColor modelColor, SKColor supportColor, bool split, float distanceA, float distanceB, float distanceC, float distanceD, float markA, float markB, float markC, float markD, bool compact)
        {
            SKBitmap bitmap = SkiaHelpers.CreateBlankBitmap(width, height);
            using (SKCanvas canvas = new(bitmap))
            {
                canvas.Clear(SKColors.White);
                int top = 15;
                int columnWidth = 60;
                int plate = 10;
                int cell;
                int right;
                int last;
                int bottom;

                using (SKPaint lattice = new())
                {
                    lattice.Style = SKPaintStyle.Stroke;
                    lattice.IsAntialias = true;
                    lattice.StrokeWidth = 4f;
                    lattice.Color = supportColor;
                    // A 60-pixel column gives 20-pixel cells, so the two lattice rails stand at x
                    // = 20 and x = 40.
                    cell = columnWidth / 3;
                    right = 2 * cell;
                    last = 0;
                    bottom = bitmap.Height / 2;
                    if (compact)
                    {
                        bottom /= 2;
                    }
                    // Cross pairs start at y = 15 and step by 20 while y is below half the height,
                    // or a quarter when compact. For example, height 200 draws crosses at 15, 35,
                    // 55, 75 and 95, leaving last = 115.
                    for (int y = top; y < bottom; y += cell)
                    {
                        canvas.DrawLine(cell, y, right, y + cell, lattice);
                        canvas.DrawLine(right, y, cell, y + cell, lattice);
                        last = y + cell;
                    }
                    // The rails extend 5 pixels past the last cross. If the loop never runs, last
                    // stays 0 and the rails run upward from 15 to 5.
                    canvas.DrawLine(cell, top, cell, last + 5, lattice);
                    canvas.DrawLine(right, top, right, last + 5, lattice);
                }

                // The plate is a strip two to one plate heights above the bottom, as wide as the
                // column.
                SKPoint[] platePoints = new SKPoint[]
                {
                    new SKPoint(0, bitmap.Height - 2 * plate),
                    new SKPoint(0, bitmap.Height - plate),
                    new SKPoint(columnWidth, bitmap.Height - plate),
                    new SKPoint(columnWidth, bitmap.Height - 2 * plate)
                };
                SkiaHelpers.DrawPolygon(canvas, platePoints, supportColor, true, true);

                // The tip polygon covers the top band down to y = top and narrows to the column's
                // centre.
                SKPoint[] tipPoints = new SKPoint[]
                {
                    new SKPoint(0, 0),
                    new SKPoint(0, top),
                    new SKPoint(columnWidth, top),
                    new SKPoint(columnWidth / 2, top / 2),
                    new SKPoint(columnWidth / 2, 0)
                };
                SkiaHelpers.DrawPolygon(canvas, tipPoints, modelColor, true, true);

                // The base polygon fills the bottom plate height and steps up three plate heights
                // just beyond the column.
                SKPoint[] basePoints = new SKPoint[]
                {
                    new SKPoint(0, bitmap.Height - plate),
                    new SKPoint(0, bitmap.Height),
                    new SKPoint(columnWidth + plate, bitmap.Height),
                    new SKPoint(columnWidth + plate, bitmap.Height - 3 * plate),
                    new SKPoint(columnWidth, bitmap.Height - 3 * plate),
                    new SKPoint(columnWidth, bitmap.Height - plate)
                };
                SkiaHelpers.DrawPolygon(canvas, basePoints, modelColor, true, true);

                // Both dimension end points share one x, so every dimension line is vertical
                // between the plate top and y = top.
                SKPoint bottomPoint = new SKPoint(bitmap.Width / 2 + columnWidth / 2, bitmap.Height - plate);
                SKPoint topPoint = new SKPoint(bitmap.Width / 2 + columnWidth / 2, top);
                SKColor headerColor = UiTheme.GetHeaderColor();
                SKColor headerLight = SkiaHelpers.OffsetChannels(headerColor, 40);
                SKColor tipColorLower = SKColors.OrangeRed;
                SKColor tipColorUpper = SKColors.Orange;

                using (SKPaint guide = new())
                {
                    guide.Style = SKPaintStyle.Stroke;
                    guide.StrokeWidth = 1f;
                    guide.Color = SKColors.DarkGray;
                    guide.IsAntialias = true;
                    // The dashed guides run from the column to just short of the dimension column,
                    // at the plate top and at the model top.
                    guide.PathEffect = SKPathEffect.CreateDash(new float[] { 3f, 3f }, 0f);
                    int gap = plate / 2;
                    canvas.DrawLine(columnWidth + gap + plate, bitmap.Height - plate, topPoint.X - 2 * gap, bitmap.Height - plate, guide);
                    canvas.DrawLine(columnWidth + gap, top, topPoint.X - 2 * gap, top, guide);
                }

                if (split)
                {
                    float total = distanceB + distanceA;
                    // The split point divides the vertical span by distance share. With height 200
                    // the span is 175; A = 3 and B = 1 give 0.25 * 175 = 43.75, truncated to 43,
                    // so the split sits at y = 58.
                    SKPoint middle = new SKPoint(bitmap.Width / 2 + columnWidth / 2, top + (int)(distanceB / total * (bitmap.Height - plate - top)));
                    SkiaHelpers.DrawDimensionLine(canvas, bottomPoint, middle, headerLight, markA, distanceA, false);
                    SkiaHelpers.DrawDimensionLine(canvas, middle, topPoint, headerColor, markB, distanceB, false);
                    float tipTotal = distanceD + distanceC;
                    // The tip pair is split the same way using distanceD over distanceD +
                    // distanceC.
                    SKPoint tipMiddle = new SKPoint(bitmap.Width / 2 + columnWidth / 2, top + (int)(distanceD / tipTotal * (bitmap.Height - plate - top)));
                    SkiaHelpers.DrawDimensionLine(canvas, topPoint, tipMiddle, tipColorUpper, markD, distanceD, true);
                    SkiaHelpers.DrawDimensionLine(canvas, tipMiddle, bottomPoint, tipColorLower, markC, distanceC, true);
                }
                else
                {
                    // In the unsplit case distanceB, distanceD, markB and markD are not read, and
                    // both lines carry distanceA as their value.
                    SkiaHelpers.DrawDimensionLine(canvas, bottomPoint, topPoint, headerLight, markA, distanceA, false);
                    SkiaHelpers.DrawDimensionLine(canvas, topPoint, bottomPoint, tipColorUpper, markC, distanceA, true);
                }
            }
            return bitmap;
        }


        /// <summary>
        /// Fills the bitmap black and draws a white oval with antialiasing on for every setting
        /// except off.
        /// </summary>
        public static SKBitmap RenderAntiAliasingSample(AntiAliasing aa, int Width, int Height)
        {
            var btmap = SkiaHelpers.CreateBlankBitmap(Width, Height);
            using (var g = new SKCanvas(btmap))
            {
                g.Clear(SKColors.Black);

                using (SKPaint b = new())
                {
                    b.IsAntialias = aa != AntiAliasing.off;
                    b.Color = SKColors.White;
                    b.Style = SKPaintStyle.Fill;

                    // SKCanvas.DrawOval takes a centre and two radii, so the oval is centred on
                    // the bottom-right corner and only its upper-left quarter lands inside the
                    // bitmap.
                    g.DrawOval(Width, Height, Width, Height, b);
                }
            }
            return btmap;
        }

        /// <summary>
        /// Draws three black segments through four fixed points, a green chord from the first point
        /// to the last, a red perpendicular from the second point to that chord, and a fixed text
        /// label.
        /// </summary>
        public static SKBitmap RenderAngleGuide(int Width, int Height)
        {
            var btmap = SkiaHelpers.CreateBlankBitmap(Width, Height);
            using (var g = new SKCanvas(btmap))
            {
                g.Clear(SKColors.White);

                using (SKPaint b = new())
                {
                    b.IsAntialias = true;
                    b.Color = SKColors.White;
                    b.Style = SKPaintStyle.Fill;

                    var r1 = new SKPoint(3, Height - 3);
                    var r2 = new SKPoint(Width / 3, 3);
                    var r3 = new SKPoint(Width * 4 / 5, Height - 5);
                    var r4 = new SKPoint(Width - 3, Height / 2);

                    List<SKPoint> g1 =
                    [
                        r1,
                        r2,
                        r3,
                        r4
                    ];
                    for (int i = 0; i < g1.Count - 1; i++)
                    {
                        b.StrokeWidth = 1;
                        b.Color = SKColors.Black;
                        g.DrawLine(g1[i], g1[i + 1], b);
                    }
                    b.Color = SKColors.Green;
                    b.StrokeWidth = 3;
                    g.DrawLine(r1, r4, b);
                    b.Color = SKColors.Red;
                    b.StrokeWidth = 2;
                    // ClosestPointOnSegment gives the foot of the perpendicular from r2 onto the
                    // r1–r4 chord, which is where the red line ends.
                    var t = GeometryHelpers.ClosestPointOnSegment(new Vector2(r1.X, r1.Y), new Vector2(r4.X, r4.Y), new Vector2(r2.X, r2.Y));
                    var m = new SKPoint(t.X, t.Y);
                    g.DrawLine(r2, m, b);

                    var p = new SKPoint(r2.X + 5, r2.Y + 10);

                    g.DrawText("log(2)", p, b);
                }
            }
            return btmap;
        }

        /// <summary>
        /// Draws a half-ellipse hanging from the top edge in the accent color with a black outline.
        /// When Scale is non-zero, a red outline 5 pixels taller is added. Only whether Scale is
        /// zero matters.
        /// </summary>
        public static SKBitmap RenderCircleGuide(float Scale, int Width, int Height)
        {
            int offset = 5;

            // A zero scale removes the gap, so the filled shape reaches Height - 5 and no red
            // outline is drawn.
            if (Scale == 0)
                offset = 0;

            var btmap = SkiaHelpers.CreateBlankBitmap(Width, Height);
            using (var g = new SKCanvas(btmap))
            {
                g.Clear(SKColors.White);

                using (SKPaint b = new())
                {
                    b.IsAntialias = true;
                    b.Color = UiTheme.GetAccentColor();
                    b.Style = SKPaintStyle.Fill;

                    // Centred at the top middle with a horizontal radius of half the width, so
                    // only the lower half of the ellipse is visible.
                    g.DrawOval(Width / 2, 0, Width / 2, Height - 5 - offset, b);

                    b.Style = SKPaintStyle.Stroke;
                    b.Color = SKColors.Black;
                    b.StrokeWidth = 1;
                    g.DrawOval(Width / 2, 0, Width / 2, Height - 5 - offset, b);

                    if (offset > 0)
                    {
                        b.Color = SKColors.Red;
                        b.StrokeWidth = 1;
                        g.DrawOval(Width / 2, 0, Width / 2, Height - 5, b);
                    }
                }
            }
            return btmap;
        }

        /// <summary>
        /// Draws an isometric block. When any tilt value differs from 1, each differing value
        /// shifts one block dimension by 3 pixels in the direction of its sign, and a red outline
        /// of the unshifted block is drawn for comparison.
        /// </summary>
        public static SKBitmap RenderShapeGuide(int Width, int Height, float MachineTiltN1, float MachineTiltN2, float MachineTiltN3)
        {
            var btmap = SkiaHelpers.CreateBlankBitmap(Width, Height);
            using (var g = new SKCanvas(btmap))
            {
                g.Clear(SKColors.White);

                var center = Width / 2f;
                var middle = Height - 2f;
                var diff = Height / 3f;
                var by = Height / 2f;
                var bz = Height / 2f;

                var cx = Width / 2f;
                var cy = Height - 2f;
                var cdiff = Height / 3f;
                var cby = Height / 2f;
                var cbz = Height / 2f;

                // N2 moves by, N1 moves bz and N3 moves diff. For example, N1 = 1.02 raises bz
                // from Height / 2 to Height / 2 + 3, and 0.98 lowers it by 3.
                if (MachineTiltN1 != 1 || MachineTiltN2 != 1 || MachineTiltN3 != 1)
                {
                    if (MachineTiltN2 != 1)
                    {
                        if (MachineTiltN2 > 1)
                        {
                            by = by + 3;
                        }
                        else
                        {
                            by = by - 3;
                        }
                    }
                    if (MachineTiltN1 != 1)
                    {
                        if (MachineTiltN1 > 1)
                        {
                            bz = bz + 3;
                        }
                        else
                        {
                            bz = bz - 3;
                        }
                    }
                    if (MachineTiltN3 != 1)
                    {
                        if (MachineTiltN3 > 1)
                        {
                            diff = diff + 3;
                        }
                        else
                        {
                            diff = diff - 3;
                        }
                    }

                    // Filled accent first, then a black outline of the same shifted block, then
                    // the red outline of the reference block, which uses the unshifted c-values.
                    SkiaHelpers.DrawIsometricBlock(g, UiTheme.GetAccentColor(), center, middle, by, bz, diff, true);
                    SkiaHelpers.DrawIsometricBlock(g, SKColors.Black, center, middle, by, bz, diff, false);
                    SkiaHelpers.DrawIsometricBlock(g, SKColors.Red, cx, cy, cby, cbz, cdiff, false);
                }
                else
                {
                    SkiaHelpers.DrawIsometricBlock(g, UiTheme.GetAccentColor(), center, middle, by, bz, diff, true);
                    SkiaHelpers.DrawIsometricBlock(g, SKColors.Black, center, middle, by, bz, diff, false);
                }
            }
            return btmap;
        }


        /// <summary>
        /// Sums a per-layer time in milliseconds for Count layers, using lift time = 1000 *
        /// distance / (speed / 60) for both lift and retract. With the constructor defaults a
        /// bottom layer is 6000 + 10000 + 6000 = 22000 and a normal layer 6000 + 4000 + 6000 =
        /// 16000, so 10 layers give 178000. The int total covers about 596 hours.
        /// </summary>
        public int CalculateTotalTimeMs(int Count)
        {
            int inseconds = 0;
            for (int i = 0; i < Count; i++)
            {
                if (i < ExposureNrOfBottomLayers)
                {
                    // Bottom layers use the bottom lift speed but ZLiftDistance for distance. Each
                    // term is truncated to int before it is added.
                    inseconds = inseconds + (int)((1000 * ZLiftDistance / (ZLiftSpeedBottom / 60.0)));
                    inseconds = inseconds + ExposureTimeBottom;
                    // A zero bottom retract speed falls back to the normal retract speed, as in
                    // CalculatePrintSeconds.
                    var speed = ZLiftSpeedRetractBottom == 0 ? ZLiftSpeedRetract : ZLiftSpeedRetractBottom;
                    inseconds = inseconds + (int)((1000 * ZLiftDistance / (speed / 60.0)));
                }
                else
                {
                    inseconds = inseconds + (int)((1000 * ZLiftDistance / (ZLiftSpeed / 60.0)));
                    inseconds = inseconds + ExposureTime;
                    inseconds = inseconds + (int)((1000 * ZLiftDistance / (ZLiftSpeedRetract / 60.0)));
                }
            }
            return inseconds;
        }

        /// <summary>
        /// Splits the seconds from CalculatePrintSeconds into hours and minutes. The result shows
        /// hours and minutes when there is at least one hour, minutes alone when there is at least
        /// one minute, and seconds otherwise. For example, 3725 seconds gives 1 hour and 2 minutes,
        /// dropping the 5 seconds.
        /// </summary>
        public string FormatPrintTime(Machine m, int count)
        {
            var total = CalculatePrintSeconds(m, count);

            var minutes = total / 60;
            var seconds = total % 60;

            var hours = minutes / 60;
            minutes = minutes % 60;

            if (hours > 0)
            {
                return StringPool.GetString(313639506) + hours + " " + ResourceStrings.LocalizedString134() + " " + minutes + " " + ResourceStrings.ResourceText152();
            }
            else if (hours <= 0 && minutes > 0)
            {
                return minutes + " " + ResourceStrings.ResourceText152();
            }
            else
            {
                // Under one minute the seconds are shown with a pooled suffix; a count of 0 shows
                // 0.
                return seconds + StringPool.GetString(313639499);
            }
        }

        /// <summary>
        /// Formats hours and minutes as "HH:mm" and drops the seconds: 3725 seconds gives "01:02"
        /// and 59 seconds "00:00". The "00" format pads but does not cap, so 125 hours prints as
        /// "125".
        /// </summary>
        public string FormatTimeMinutes(Machine m, int count)
        {
            var total = CalculatePrintSeconds(m, count);

            var minutes = total / 60;

            string ret = (minutes / 60).ToString("00") + ":" + (minutes % 60).ToString("00");

            return ret;

        }

        /// <summary>
        /// Returns whole seconds for count layers. The override flag and non-DLP machines both use
        /// count * AverageLayerTime; DLP machines add exposure, off time, lift and retract per
        /// layer. For example, 10 layers with the defaults give 14000 * 10 / 1000 = 140 on the
        /// average path.
        /// </summary>
        public int CalculatePrintSeconds(Machine m, int count)
        {
            int total = 0;
            if (AverageLayerTimeAsOverridePrintTime)
            {
                total = count * AverageLayerTime;
            }
            else if (m.Type == MachineType.DLP)
            {
                for (int i = 0; i < count; i++)
                {
                    if (i < ExposureNrOfBottomLayers)
                    {
                        total = total + ExposureTimeBottom;
                        total = total + ExposureOffTimeBetweenLayersBottom;
                        // Lift time in milliseconds is distance / speed * 60000: 5 / 50 * 60000 =
                        // 6000. Bottom layers use the bottom distance for both lift and retract.
                        var temp1 = (int)(ZLiftDistanceBottom / ZLiftSpeedBottom * 60000.0f);
                        var speed = ZLiftSpeedRetractBottom == 0 ? ZLiftSpeedRetract : ZLiftSpeedRetractBottom;
                        var temp2 = (int)(ZLiftDistanceBottom / speed * 60000.0f);
                        total = total + temp1;
                        total = total + temp2;
                    }
                    else
                    {
                        total = total + ExposureTime;
                        total = total + ExposureOffTimeBetweenLayers;
                        var temp1 = (int)(ZLiftDistance / ZLiftSpeed * 60000.0f);
                        var temp2 = (int)(ZLiftDistance / ZLiftSpeedRetract * 60000.0f);
                        total = total + temp1;
                        total = total + temp2;
                    }
                }
            }
            else
            {
                // Any machine type other than DLP, SLA included, uses the average layer time.
                total = count * AverageLayerTime;
            }
            // Integer division truncates; the DLP default example of 188000 ms, from 3 * 23000 + 7
            // * 17000, returns 188.
            return total / 1000;
        }


        /// <summary>
        /// Predicate for GetVariables that matches the machine whose Id equals this profile's
        /// PMachineId.
        /// </summary>
        private bool IsProfileMachine(Machine v)
        {
            return v.Id.Equals(PMachineId);
        }
    }
}
