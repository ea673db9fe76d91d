/*
 * Holds the program's look and branding as static state shared by every caller: colors, bitmaps,
 * fonts, brand strings, option lists and callback slots. Start-up is expected to call
 * ApplyDefaults first and InitializeLists second. ApplyDefaults fills the colors, fonts and format
 * lists. InitializeLists derives the shadow, outline and fill colors from those defaults and then
 * builds or loads the images that use them. Theme-dependent getters pick between a light and a
 * dark value from the public darkTheme flag, and several of them prefer colors from PrintSession's
 * app settings when those exist. GetFont checks the settings' culture once and may swap the base
 * font for one that covers that script.
 */
using MiteZa;
using MiteZa.fsettings;
using SkiaSharp;
using System;
using System.Collections.Generic;

namespace FWinForms;

/// <summary>
/// Every member is static, so a value changed through any setter or alias is seen at once by all
/// readers in the process; nothing here locks, so changes from other threads are not coordinated.
/// </summary>
internal static class UiTheme
{
	/// <summary>
	/// Only GetWhiteLabel and SetWhiteLabel touch this field. InitializeLists compares it to
	/// default(WhiteLabel) to decide whether to add the two exposure layer options.
	/// </summary>
	private static WhiteLabel whiteLabel;

	/// <summary>
	/// Created during type initialization, so GetSession returns an instance even if SetSession is
	/// never called.
	/// </summary>
	private static AvailabilityCheck session = new AvailabilityCheck();

	private static string previewText;

	private static string productName;

	private static string watermarkPath;

	private static string supportUrl;

	private static string headerText;

	private static string footerText;

	private static string titleText;

	private static string licenseText;

	private static string vendorName;

	private static string productCode;

	private static string displayLabel;

	private static string contactLink;

	private static string brandName;

	/// <summary>
	/// Resolved once from StringPool when the type is first initialized; SetAppIdentifier can
	/// replace it later.
	/// </summary>
	private static string appIdentifier = StringPool.GetString(313759268);

	private static bool isBusy = false;

	/// <summary>
	/// Ten literal entries, each beginning with a semicolon. Nothing in this class reads them.
	/// </summary>
	public static string[] resourceKeys = new string[10] { ";Anycubic Photon", ";Wanhao Duplicator 7/10", ";Photocentric Peopoly Moai 130/200", ";Creation Workshop Sparkle Prime DLP", ";Rock3D Rocksolid1/2 ", ";CreateBotics RapidLite", ";THE FUTURE: Hunic THREE", ";THE FUTURE: HUNIC X (Prototype)", ";THE FUTURE: Hunic Pro", ";KNOX VPS" };

	/// <summary>
	/// Public and mutable, and also reachable through the acwe alias; both names refer to the same
	/// list instance.
	/// </summary>
	public static List<string> pendingMessages = new List<string>();

	public static List<string> pendingWarnings = new List<string>();

	/// <summary>
	/// SKColor fields declared without an initializer start as the zero struct, which is
	/// transparent black, and keep that value until ApplyDefaults or a setter assigns them.
	/// </summary>
	private static SKColor screenBackColor;

	/// <summary>
	/// Colors given here as literals are the values callers see before ApplyDefaults runs;
	/// ApplyDefaults does not touch this one.
	/// </summary>
	private static SKColor darkTextColor = new SKColor((byte)60, (byte)60, (byte)60);

	private static SKColor defaultGridColor;

	private static SKColor lightBackColor = new SKColor((byte)240, (byte)240, (byte)240);

	private static SKColor errorColor;

	private static SKColor successColor;

	private static SKColor infoColor;

	private static SKColor alertColor;

	private static SKColor okColor;

	private static SKColor selectionColor;

	private static SKColor highlightColor;

	private static SKColor accentColor;

	private static SKColor markerColor;

	private static SKColor primaryShadeColor;

	private static SKColor secondaryShadeColor;

	private static SKColor tertiaryShadeColor;

	private static SKColor skyColor;

	private static SKColor modeWarmColor;

	private static SKColor modeCriticalColor;

	private static SKColor modeOkColor;

	private static SKColor modeDefaultColor;

	private static SKColor chartWarnColor;

	private static SKColor chartErrorColor;

	private static SKColor chartCautionColor;

	private static SKColor chartAccentColor;

	private static SKColor chartDarkColor;

	private static SKColor chartPurpleColor;

	private static SKColor chartSteelColor;

	private static SKColor chartRedColor;

	/// <summary>
	/// ApplyDefaults writes 3 here again, so the value stays 3 unless a caller changes it.
	/// </summary>
	private static int digitCount = 3;

	/// <summary>
	/// These five start fully transparent (alpha 0). ApplyDefaults replaces them with opaque greys,
	/// because the three-byte SKColor constructor sets alpha to 255.
	/// </summary>
	private static SKColor transparentFill = new SKColor((byte)0, (byte)0, (byte)0, (byte)0);

	private static SKColor transparentStroke = new SKColor((byte)0, (byte)0, (byte)0, (byte)0);

	private static SKColor transparentText = new SKColor((byte)0, (byte)0, (byte)0, (byte)0);

	private static SKColor transparentHover = new SKColor((byte)0, (byte)0, (byte)0, (byte)0);

	private static SKColor transparentPressed = new SKColor((byte)0, (byte)0, (byte)0, (byte)0);

	private static bool isHighlighted = false;

	/// <summary>
	/// The same field is read by GetHeaderColor and PickContrastColor. ApplyDefaults sets it to
	/// (47,153,190), so the header color and the accent color begin equal.
	/// </summary>
	private static SKColor emptyColor = new SKColor((byte)0, (byte)0, (byte)0, (byte)0);

	private static SKColor lightThemeTextColor = SKColors.Black;

	private static SKColor darkThemeTextColor = SKColors.White;

	private static SKColor contrastColor = SKColors.White;

	private static SKColor bodyTextColor = new SKColor((byte)30, (byte)30, (byte)30);

	private static SKColor defaultBackColor;

	private static SKColor headingTextColor = new SKColor((byte)30, (byte)30, (byte)30);

	private static SKColor mutedTextColor = new SKColor((byte)70, (byte)70, (byte)70);

	/// <summary>
	/// Computed once at type initialization by passing LightGray and 15 to SkiaHelpers.OffsetColor.
	/// It is not recomputed if the theme changes.
	/// </summary>
	private static SKColor borderColor = SkiaHelpers.OffsetColor(SKColors.LightGray, 15);

	private static bool isPreviewReady = false;

	private static string statusMessage = string.Empty;

	/// <summary>
	/// The switch read by every light/dark getter below. The flatButtons and acyb aliases read the
	/// same field, and flatButtons can also write it.
	/// </summary>
	public static bool darkTheme = false;

	public static bool auxiliaryFlag1 = false;

	public static bool auxiliaryFlag2 = false;

	private static SKColor emphasisColor;

	private static SKBitmap iconBitmap;

	private static SKBitmap sidePanelBitmap;

	public static SKBitmap largeSplashBitmap = null;

	public static SKBitmap thumbnailBitmap = null;

	public static SKBitmap splashBitmap = null;

	/// <summary>
	/// Starts at 0.2, but ApplyDefaults overwrites it with 0.1. The logoScale property reads and
	/// writes this field.
	/// </summary>
	public static float transparencyFactor = 0.2f;

	/// <summary>
	/// Exposed as compactMode as well; nothing in this class branches on it.
	/// </summary>
	public static bool useDefaults = true;

	public static int iconSize = 16;

	public static List<KeyValuePair<string, string>> linkEntries = new List<KeyValuePair<string, string>>();

	public static List<string> extraItems = new List<string>();

	/// <summary>
	/// Filled by ApplyDefaults with Add, so calling ApplyDefaults twice lists every format twice;
	/// the same holds for connectorTypes and fontFamilies.
	/// </summary>
	public static List<SliceFormat> sliceFormats = new List<SliceFormat>();

	public static List<FDeviceConnectorType> connectorTypes = new List<FDeviceConnectorType>();

	public static List<TypeKey> fontFamilies = new List<TypeKey>();

	public static List<TypeKey> layerOptions = new List<TypeKey>();

	/// <summary>
	/// Starts with a single entry, and nothing in this class adds to it.
	/// </summary>
	public static List<TypeKey> uploadMethods = new List<TypeKey>
	{
		new TypeKey("HTTP Post", "")
	};

	public static List<SupportStructureType> structureTypes = new List<SupportStructureType>();

	private static SKColor shadowColor;

	private static SKColor outlineColor;

	private static SKColor fillColor;

	private static bool isUsingFallbackFont = false;

	private static SKFont baseFont;

	private static bool fontResolved = false;

	/// <summary>
	/// Set to true by GetFont only for the zh_CN, zh_TW and ja_JP cultures. It is never reset to
	/// false here.
	/// </summary>
	public static bool usesCjkFallback = false;

	public static float cjkFontSize = 11f;

	/// <summary>
	/// Stays null unless GetFont handles the ja_JP culture, which stores a new LineParser here.
	/// </summary>
	public static TokenSplitter cjkRenderer = null;

	private static bool showLegend = true;

	private static float fontSize = 12f;

	private static bool isLocked = false;

	private static bool isCollapsed = false;

	private static string selectedTab = string.Empty;

	private static bool isSelected = false;

	private static bool isEnabled = true;

	private static bool isHidden = false;

	private static bool isReadOnly = false;

	/// <summary>
	/// The callback slots below are plain delegate fields. Assigning through their property
	/// replaces whatever handler was stored before; to keep several handlers, combine them into one
	/// delegate before assigning. Nothing in this class invokes them.
	/// </summary>
	private static Action<string> statusChanged;

	private static Action<string> errorRaised;

	private static Action refreshed;

	private static Action<PrintProfile> printProfileSaved;

	private static Action<PrintProfile> printProfileDeleted;

	private static Action<PrintProfile> printProfileSelected;

	private static Action<SupportProfile> supportProfileSaved;

	private static Action<SupportProfile> supportProfileDeleted;

	private static Action<SupportProfile> supportProfileSelected;

	private static Func<PrintProfile, PrintProfile> printProfileConverter;

	private static string customTitle = string.Empty;

	private static string customSubtitle = string.Empty;

	private static bool showSplash = true;

	private static bool autoSave = true;

	private static bool debugMode = false;

	// Other names callers use for the fields above: the brand setup and the readers name the same
	// state differently.
	public static float logoScale { get => transparencyFactor; set => transparencyFactor = value; }

	/// <summary>
	/// Alias of useDefaults; reading or writing it is the same as using the field directly.
	/// </summary>
	public static bool compactMode { get => useDefaults; set => useDefaults = value; }

	/// <summary>
	/// Writes darkTheme. Setting flatButtons to true therefore switches every getter below to its
	/// dark-theme branch.
	/// </summary>
	public static bool flatButtons { get => darkTheme; set => darkTheme = value; }

	public static bool customLayout { get => auxiliaryFlag2; set => auxiliaryFlag2 = value; }

	/// <summary>
	/// Returns the fontFamilies list itself, not a copy, so items added through typeKeys or acyr
	/// appear in fontFamilies.
	/// </summary>
	public static List<TypeKey> typeKeys => fontFamilies;

	public static List<TypeKey> acyr => fontFamilies;

	public static List<KeyValuePair<string, string>> extraLinks => linkEntries;

	public static List<string> hiddenFeatures => extraItems;

	public static List<string> acwe => pendingMessages;

	/// <summary>
	/// Read-only views of darkTheme and auxiliaryFlag2; unlike flatButtons and customLayout they
	/// have no setter.
	/// </summary>
	public static bool acyb => darkTheme;

	public static bool acyd => auxiliaryFlag2;

	/// <summary>
	/// The Get/Set pairs that follow read and write one backing field each and do no checks. Null
	/// strings and any color or number are stored as given.
	/// </summary>
	public static WhiteLabel GetWhiteLabel()
	{
		return UiTheme.whiteLabel;
	}

	public static void SetWhiteLabel(WhiteLabel value)
	{
		UiTheme.whiteLabel = value;
	}

	public static AvailabilityCheck GetSession()
	{
		return UiTheme.session;
	}

	public static void SetSession(AvailabilityCheck value)
	{
		UiTheme.session = value;
	}

	public static string GetPreviewText()
	{
		return UiTheme.previewText;
	}

	public static void SetPreviewText(string value)
	{
		UiTheme.previewText = value;
	}

	/// <summary>
	/// Unlike its neighbours this value is a property rather than a Get/Set pair, and ApplyDefaults
	/// does not assign it, so it stays null until a caller sets it.
	/// </summary>
	public static string ProductName
	{
		get
		{
			return UiTheme.productName;
		}
		set
		{
			UiTheme.productName = value;
		}
	}

	public static string GetWatermarkPath()
	{
		return UiTheme.watermarkPath;
	}

	public static void SetWatermarkPath(string value)
	{
		UiTheme.watermarkPath = value;
	}

	public static string GetSupportUrl()
	{
		return UiTheme.supportUrl;
	}

	public static void SetSupportUrl(string value)
	{
		UiTheme.supportUrl = value;
	}

	public static string GetHeaderText()
	{
		return UiTheme.headerText;
	}

	public static void SetHeaderText(string value)
	{
		UiTheme.headerText = value;
	}

	public static string GetFooterText()
	{
		return UiTheme.footerText;
	}

	public static void SetFooterText(string value)
	{
		UiTheme.footerText = value;
	}

	public static string GetTitleText()
	{
		return UiTheme.titleText;
	}

	public static void SetTitleText(string value)
	{
		UiTheme.titleText = value;
	}

	public static string GetLicenseText()
	{
		return UiTheme.licenseText;
	}

	public static void SetLicenseText(string value)
	{
		UiTheme.licenseText = value;
	}

	public static string GetVendorName()
	{
		return UiTheme.vendorName;
	}

	public static void SetVendorName(string value)
	{
		UiTheme.vendorName = value;
	}

	public static string GetProductCode()
	{
		return UiTheme.productCode;
	}

	public static void SetProductCode(string value)
	{
		UiTheme.productCode = value;
	}

	public static string GetDisplayLabel()
	{
		return UiTheme.displayLabel;
	}

	public static void SetDisplayLabel(string value)
	{
		UiTheme.displayLabel = value;
	}

	public static string GetContactLink()
	{
		return UiTheme.contactLink;
	}

	public static void SetContactLink(string value)
	{
		UiTheme.contactLink = value;
	}

	public static string GetBrandName()
	{
		return UiTheme.brandName;
	}

	public static void SetBrandName(string value)
	{
		UiTheme.brandName = value;
	}

	/// <summary>
	/// Returns the StringPool value resolved at type initialization, unless SetAppIdentifier has
	/// replaced it.
	/// </summary>
	public static string GetAppIdentifier()
	{
		return UiTheme.appIdentifier;
	}

	public static void SetAppIdentifier(string value)
	{
		UiTheme.appIdentifier = value;
	}

	public static bool GetIsBusy()
	{
		return UiTheme.isBusy;
	}

	public static void SetIsBusy(bool value)
	{
		UiTheme.isBusy = value;
	}

	/// <summary>
	/// GetBuildTableColor falls back to this color when no app settings are loaded; ApplyDefaults
	/// sets it to white.
	/// </summary>
	public static SKColor GetScreenBackColor()
	{
		return UiTheme.screenBackColor;
	}

	public static void SetScreenBackColor(SKColor value)
	{
		UiTheme.screenBackColor = value;
	}

	public static SKColor GetDarkTextColor()
	{
		return UiTheme.darkTextColor;
	}

	public static void SetDarkTextColor(SKColor value)
	{
		UiTheme.darkTextColor = value;
	}

	public static SKColor GetDefaultGridColor()
	{
		return UiTheme.defaultGridColor;
	}

	public static void SetDefaultGridColor(SKColor value)
	{
		UiTheme.defaultGridColor = value;
	}

	public static SKColor GetLightBackColor()
	{
		return UiTheme.lightBackColor;
	}

	public static void SetLightBackColor(SKColor value)
	{
		UiTheme.lightBackColor = value;
	}

	public static SKColor GetErrorColor()
	{
		return UiTheme.errorColor;
	}

	public static void SetErrorColor(SKColor value)
	{
		UiTheme.errorColor = value;
	}

	public static SKColor GetSuccessColor()
	{
		return UiTheme.successColor;
	}

	public static void SetSuccessColor(SKColor value)
	{
		UiTheme.successColor = value;
	}

	public static SKColor GetInfoColor()
	{
		return UiTheme.infoColor;
	}

	public static void SetInfoColor(SKColor value)
	{
		UiTheme.infoColor = value;
	}

	public static SKColor GetAlertColor()
	{
		return UiTheme.alertColor;
	}

	public static void SetAlertColor(SKColor value)
	{
		UiTheme.alertColor = value;
	}

	public static SKColor GetOkColor()
	{
		return UiTheme.okColor;
	}

	public static void SetOkColor(SKColor value)
	{
		UiTheme.okColor = value;
	}

	public static SKColor GetSelectionColor()
	{
		return UiTheme.selectionColor;
	}

	public static void SetSelectionColor(SKColor value)
	{
		UiTheme.selectionColor = value;
	}

	public static SKColor GetHighlightColor()
	{
		return UiTheme.highlightColor;
	}

	public static void SetHighlightColor(SKColor value)
	{
		UiTheme.highlightColor = value;
	}

	public static SKColor GetAccentColor()
	{
		return UiTheme.accentColor;
	}

	public static void SetAccentColor(SKColor value)
	{
		UiTheme.accentColor = value;
	}

	public static SKColor GetMarkerColor()
	{
		return UiTheme.markerColor;
	}

	public static void SetMarkerColor(SKColor value)
	{
		UiTheme.markerColor = value;
	}

	public static SKColor GetPrimaryShadeColor()
	{
		return UiTheme.primaryShadeColor;
	}

	public static void SetPrimaryShadeColor(SKColor value)
	{
		UiTheme.primaryShadeColor = value;
	}

	public static SKColor GetSecondaryShadeColor()
	{
		return UiTheme.secondaryShadeColor;
	}

	public static void SetSecondaryShadeColor(SKColor value)
	{
		UiTheme.secondaryShadeColor = value;
	}

	public static SKColor GetTertiaryShadeColor()
	{
		return UiTheme.tertiaryShadeColor;
	}

	public static void SetTertiaryShadeColor(SKColor value)
	{
		UiTheme.tertiaryShadeColor = value;
	}

	public static SKColor GetSkyColor()
	{
		return UiTheme.skyColor;
	}

	public static void SetSkyColor(SKColor value)
	{
		UiTheme.skyColor = value;
	}

	public static SKColor GetModeWarmColor()
	{
		return UiTheme.modeWarmColor;
	}

	public static void SetModeWarmColor(SKColor value)
	{
		UiTheme.modeWarmColor = value;
	}

	public static SKColor GetModeCriticalColor()
	{
		return UiTheme.modeCriticalColor;
	}

	public static void SetModeCriticalColor(SKColor value)
	{
		UiTheme.modeCriticalColor = value;
	}

	public static SKColor GetModeOkColor()
	{
		return UiTheme.modeOkColor;
	}

	public static void SetModeOkColor(SKColor value)
	{
		UiTheme.modeOkColor = value;
	}

	public static SKColor GetModeDefaultColor()
	{
		return UiTheme.modeDefaultColor;
	}

	public static void SetModeDefaultColor(SKColor value)
	{
		UiTheme.modeDefaultColor = value;
	}

	public static SKColor GetChartWarnColor()
	{
		return UiTheme.chartWarnColor;
	}

	public static void SetChartWarnColor(SKColor value)
	{
		UiTheme.chartWarnColor = value;
	}

	public static SKColor GetChartErrorColor()
	{
		return UiTheme.chartErrorColor;
	}

	public static void SetChartErrorColor(SKColor value)
	{
		UiTheme.chartErrorColor = value;
	}

	public static SKColor GetChartCautionColor()
	{
		return UiTheme.chartCautionColor;
	}

	public static void SetChartCautionColor(SKColor value)
	{
		UiTheme.chartCautionColor = value;
	}

	public static SKColor GetChartAccentColor()
	{
		return UiTheme.chartAccentColor;
	}

	public static void SetChartAccentColor(SKColor value)
	{
		UiTheme.chartAccentColor = value;
	}

	public static SKColor GetChartDarkColor()
	{
		return UiTheme.chartDarkColor;
	}

	public static void SetChartDarkColor(SKColor value)
	{
		UiTheme.chartDarkColor = value;
	}

	public static SKColor GetChartPurpleColor()
	{
		return UiTheme.chartPurpleColor;
	}

	public static void SetChartPurpleColor(SKColor value)
	{
		UiTheme.chartPurpleColor = value;
	}

	public static SKColor GetChartSteelColor()
	{
		return UiTheme.chartSteelColor;
	}

	public static void SetChartSteelColor(SKColor value)
	{
		UiTheme.chartSteelColor = value;
	}

	public static SKColor GetChartRedColor()
	{
		return UiTheme.chartRedColor;
	}

	public static void SetChartRedColor(SKColor value)
	{
		UiTheme.chartRedColor = value;
	}

	/// <summary>
	/// Stores any int, including zero or negative values, without a range check.
	/// </summary>
	public static int GetDigitCount()
	{
		return UiTheme.digitCount;
	}

	public static void SetDigitCount(int value)
	{
		UiTheme.digitCount = value;
	}

	public static SKColor GetTransparentFill()
	{
		return UiTheme.transparentFill;
	}

	public static void SetTransparentFill(SKColor value)
	{
		UiTheme.transparentFill = value;
	}

	public static SKColor GetTransparentStroke()
	{
		return UiTheme.transparentStroke;
	}

	public static void SetTransparentStroke(SKColor value)
	{
		UiTheme.transparentStroke = value;
	}

	public static SKColor GetTransparentText()
	{
		return UiTheme.transparentText;
	}

	public static void SetTransparentText(SKColor value)
	{
		UiTheme.transparentText = value;
	}

	public static SKColor GetTransparentHover()
	{
		return UiTheme.transparentHover;
	}

	public static void SetTransparentHover(SKColor value)
	{
		UiTheme.transparentHover = value;
	}

	public static SKColor GetTransparentPressed()
	{
		return UiTheme.transparentPressed;
	}

	public static void SetTransparentPressed(SKColor value)
	{
		UiTheme.transparentPressed = value;
	}

	public static bool GetIsHighlighted()
	{
		return UiTheme.isHighlighted;
	}

	public static void SetIsHighlighted(bool value)
	{
		UiTheme.isHighlighted = value;
	}

	public static SKColor GetEmptyColor()
	{
		return UiTheme.emptyColor;
	}

	public static void SetEmptyColor(SKColor value)
	{
		UiTheme.emptyColor = value;
	}

	/// <summary>
	/// Private: the public way to read these two colors is GetFallbackTextColor, which picks
	/// between them by theme.
	/// </summary>
	private static SKColor GetLightThemeTextColor()
	{
		return UiTheme.lightThemeTextColor;
	}

	private static void SetLightThemeTextColor(SKColor value)
	{
		UiTheme.lightThemeTextColor = value;
	}

	private static SKColor GetDarkThemeTextColor()
	{
		return UiTheme.darkThemeTextColor;
	}

	private static void SetDarkThemeTextColor(SKColor value)
	{
		UiTheme.darkThemeTextColor = value;
	}

	public static SKColor GetContrastColor()
	{
		return UiTheme.contrastColor;
	}

	public static void SetContrastColor(SKColor value)
	{
		UiTheme.contrastColor = value;
	}

	public static SKColor GetBodyTextColor()
	{
		return UiTheme.bodyTextColor;
	}

	public static void SetBodyTextColor(SKColor value)
	{
		UiTheme.bodyTextColor = value;
	}

	public static SKColor GetDefaultBackColor()
	{
		return UiTheme.defaultBackColor;
	}

	public static void SetDefaultBackColor(SKColor value)
	{
		UiTheme.defaultBackColor = value;
	}

	public static SKColor GetHeadingTextColor()
	{
		return UiTheme.headingTextColor;
	}

	public static void SetHeadingTextColor(SKColor value)
	{
		UiTheme.headingTextColor = value;
	}

	public static SKColor GetMutedTextColor()
	{
		return UiTheme.mutedTextColor;
	}

	public static void SetMutedTextColor(SKColor value)
	{
		UiTheme.mutedTextColor = value;
	}

	public static SKColor GetBorderColor()
	{
		return UiTheme.borderColor;
	}

	public static void SetBorderColor(SKColor value)
	{
		UiTheme.borderColor = value;
	}

	public static bool GetIsPreviewReady()
	{
		return UiTheme.isPreviewReady;
	}

	public static void SetIsPreviewReady(bool value)
	{
		UiTheme.isPreviewReady = value;
	}

	public static string GetStatusMessage()
	{
		return UiTheme.statusMessage;
	}

	public static void SetStatusMessage(string value)
	{
		UiTheme.statusMessage = value;
	}

	/// <summary>
	/// In dark theme this returns bodyTextColor, which is (30,30,30) unless changed. In light theme
	/// it returns contrastColor, which is white unless changed. Both are the initial values of
	/// their fields; ApplyDefaults sets neither.
	/// </summary>
	public static SKColor GetPrimaryTextColor()
	{
		if (UiTheme.darkTheme)
		{
			return UiTheme.GetBodyTextColor();
		}
		return UiTheme.GetContrastColor();
	}

	/// <summary>
	/// Dark theme returns darkThemeTextColor (white by default), light theme returns
	/// lightThemeTextColor (black by default). Only the private setters can change them.
	/// </summary>
	public static SKColor GetFallbackTextColor()
	{
		if (UiTheme.darkTheme)
		{
			return UiTheme.GetDarkThemeTextColor();
		}
		return UiTheme.GetLightThemeTextColor();
	}

	/// <summary>
	/// Both results are fixed literals, (30,30,30) for dark and white for light, so no setter in
	/// this class affects this method.
	/// </summary>
	public static SKColor GetInvertedTextColor()
	{
		if (UiTheme.darkTheme)
		{
			return new SKColor((byte)30, (byte)30, (byte)30);
		}
		return SKColors.White;
	}

	/// <summary>
	/// GetAppSettings is called up to three times: once for the null check and again for the chosen
	/// property. When it returns null, the method returns defaultBackColor, which ApplyDefaults
	/// sets to (228,250,255).
	/// </summary>
	public static SKColor GetBackgroundColor()
	{
		if (PrintSession.GetAppSettings() == null)
		{
			return UiTheme.GetDefaultBackColor();
		}
		if (UiTheme.darkTheme)
		{
			return PrintSession.GetAppSettings().BackgroundColorDarkTheme;
		}
		return PrintSession.GetAppSettings().BackgroundColor;
	}

	/// <summary>
	/// Follows the same pattern as GetBackgroundColor. Without app settings it returns
	/// defaultGridColor, which is LightGray after ApplyDefaults. With settings it returns
	/// GridColorDarkTheme or GridColor, depending on darkTheme.
	/// </summary>
	public static SKColor GetGridColor()
	{
		if (PrintSession.GetAppSettings() == null)
		{
			return UiTheme.GetDefaultGridColor();
		}
		if (UiTheme.darkTheme)
		{
			return PrintSession.GetAppSettings().GridColorDarkTheme;
		}
		return PrintSession.GetAppSettings().GridColor;
	}

	/// <summary>
	/// Without app settings this returns screenBackColor (white after ApplyDefaults). It does not
	/// use a separate default build-table field.
	/// </summary>
	public static SKColor GetBuildTableColor()
	{
		if (PrintSession.GetAppSettings() == null)
		{
			return UiTheme.GetScreenBackColor();
		}
		if (UiTheme.darkTheme)
		{
			return PrintSession.GetAppSettings().BuildTableColorDarkTheme;
		}
		return PrintSession.GetAppSettings().BuildTableColor;
	}

	public static SKColor GetEmphasisColor()
	{
		return UiTheme.emphasisColor;
	}

	public static void SetEmphasisColor(SKColor value)
	{
		UiTheme.emphasisColor = value;
	}

	public static SKBitmap GetIconBitmap()
	{
		return UiTheme.iconBitmap;
	}

	public static void SetIconBitmap(SKBitmap value)
	{
		UiTheme.iconBitmap = value;
	}

	public static SKBitmap GetSidePanelBitmap()
	{
		return UiTheme.sidePanelBitmap;
	}

	public static void SetSidePanelBitmap(SKBitmap value)
	{
		UiTheme.sidePanelBitmap = value;
	}

	public static SKColor GetShadowColor()
	{
		return UiTheme.shadowColor;
	}

	public static void SetShadowColor(SKColor value)
	{
		UiTheme.shadowColor = value;
	}

	public static SKColor GetOutlineColor()
	{
		return UiTheme.outlineColor;
	}

	public static void SetOutlineColor(SKColor value)
	{
		UiTheme.outlineColor = value;
	}

	public static SKColor GetFillColor()
	{
		return UiTheme.fillColor;
	}

	public static void SetFillColor(SKColor value)
	{
		UiTheme.fillColor = value;
	}

	public static bool GetIsUsingFallbackFont()
	{
		return UiTheme.isUsingFallbackFont;
	}

	public static void SetIsUsingFallbackFont(bool value)
	{
		UiTheme.isUsingFallbackFont = value;
	}

	/// <summary>
	/// Private: callers get the font through GetFont, which may replace this value.
	/// </summary>
	private static SKFont GetBaseFont()
	{
		return UiTheme.baseFont;
	}

	private static void SetBaseFont(SKFont value)
	{
		UiTheme.baseFont = value;
	}

	/// <summary>
	/// Returns the shared base font and, on the first call with non-empty text while settings are
	/// loaded, may replace it with a font matched to the culture's script. Take ja_JP as an
	/// example. The LineParser is stored, cjkFontSize becomes 11, usesCjkFallback becomes true, and
	/// a typeface matching the probe character replaces the base font. fontResolved then makes
	/// every later call return that font at once. For cultures outside the five listed,
	/// fontResolved stays false, and each call repeats the checks before returning the unchanged
	/// base font.
	/// </summary>
	public static SKFont GetFont(string text)
	{
		// Once resolved, the text argument is ignored entirely.
		if (UiTheme.fontResolved)
		{
			return UiTheme.GetBaseFont();
		}
		// Null or empty text does not trigger resolution, so the culture check waits for the first
		// call that passes real text.
		if (string.IsNullOrEmpty(text))
		{
			return UiTheme.GetBaseFont();
		}
		// Before ApplyDefaults has set a base font, each call builds and returns a new 12-point
		// default-typeface font that is not cached, and resolution does not happen.
		if (UiTheme.GetBaseFont() == null)
		{
			return new SKFont(SKTypeface.Default, 12f);
		}
		// Read once into a local so the repeated culture comparisons all use the same settings
		// object.
		var settings = PrintSession.GetAppSettings();
		if (settings == null)
		{
			return UiTheme.GetBaseFont();
		}
		// Only these five cultures are handled. Any other culture, including the default, skips to
		// the final return without setting fontResolved.
		if (settings.fculture == FCulture.ko_KR || settings.fculture == FCulture.zh_CN || settings.fculture == FCulture.ja_JP || settings.fculture == FCulture.ru_RU || settings.fculture == FCulture.zh_TW)
		{
			// The starting value is replaced in each of the five branches below, so the character
			// actually probed always depends on the culture.
			char probeChar = 'A';
			if (settings.fculture == FCulture.ko_KR)
			{
				probeChar = '\uad6d';
			}
			else if (settings.fculture == FCulture.zh_CN)
			{
				probeChar = '\u8bb8';
				UiTheme.cjkFontSize = 12f;
			}
			else if (settings.fculture == FCulture.zh_TW)
			{
				probeChar = '\u500b';
				UiTheme.cjkFontSize = 12f;
			}
			else if (settings.fculture == FCulture.ja_JP)
			{
				// Only the Japanese branch installs a renderer. The Chinese branches change only
				// the size, and the Korean and Russian branches change neither.
				UiTheme.cjkRenderer = new LineParser();
				probeChar = '\u3042';
				UiTheme.cjkFontSize = 11f;
			}
			else if (settings.fculture == FCulture.ru_RU)
			{
				probeChar = '\u0431';
			}
			// Korean and Russian still get a matched typeface below, but they do not turn on
			// usesCjkFallback.
			if (settings.fculture != FCulture.ru_RU && settings.fculture != FCulture.ko_KR)
			{
				UiTheme.usesCjkFallback = true;
			}
			// MatchCharacter asks the system font manager for a typeface that contains the probe
			// character. It can return null, for example when no installed font covers the script.
			SKTypeface typeface = SKFontManager.Default.MatchCharacter(probeChar);
			if (typeface != null)
			{
				// The old base font is disposed before it is replaced, so an SKFont that a caller
				// got from an earlier GetFont call must not be used after resolution.
				if (UiTheme.GetBaseFont() != null)
				{
					UiTheme.GetBaseFont().Dispose();
				}
				UiTheme.SetBaseFont(new SKFont(typeface));
			}
			// Set even when no typeface matched, so a failed match is not retried and the previous
			// base font stays in use.
			UiTheme.fontResolved = true;
		}
		return UiTheme.GetBaseFont();
	}

	public static bool GetShowLegend()
	{
		return UiTheme.showLegend;
	}

	public static void SetShowLegend(bool value)
	{
		UiTheme.showLegend = value;
	}

	public static float GetFontSize()
	{
		return UiTheme.fontSize;
	}

	public static void SetFontSize(float value)
	{
		UiTheme.fontSize = value;
	}

	public static bool GetIsLocked()
	{
		return UiTheme.isLocked;
	}

	public static void SetIsLocked(bool value)
	{
		UiTheme.isLocked = value;
	}

	public static bool GetIsCollapsed()
	{
		return UiTheme.isCollapsed;
	}

	public static void SetIsCollapsed(bool value)
	{
		UiTheme.isCollapsed = value;
	}

	public static string GetSelectedTab()
	{
		return UiTheme.selectedTab;
	}

	public static void SetSelectedTab(string value)
	{
		UiTheme.selectedTab = value;
	}

	public static bool GetIsSelected()
	{
		return UiTheme.isSelected;
	}

	public static void SetIsSelected(bool value)
	{
		UiTheme.isSelected = value;
	}

	public static bool GetIsEnabled()
	{
		return UiTheme.isEnabled;
	}

	public static void SetIsEnabled(bool value)
	{
		UiTheme.isEnabled = value;
	}

	public static bool GetIsHidden()
	{
		return UiTheme.isHidden;
	}

	public static void SetIsHidden(bool value)
	{
		UiTheme.isHidden = value;
	}

	public static bool GetIsReadOnly()
	{
		return UiTheme.isReadOnly;
	}

	public static void SetIsReadOnly(bool value)
	{
		UiTheme.isReadOnly = value;
	}

	/// <summary>
	/// Plain property wrappers around the delegate fields; reading one gives null until something
	/// is assigned.
	/// </summary>
	public static Action<string> StatusChanged
	{
		get
		{
			return UiTheme.statusChanged;
		}
		set
		{
			UiTheme.statusChanged = value;
		}
	}

	public static Action<string> ErrorRaised
	{
		get
		{
			return UiTheme.errorRaised;
		}
		set
		{
			UiTheme.errorRaised = value;
		}
	}

	public static Action Refreshed
	{
		get
		{
			return UiTheme.refreshed;
		}
		set
		{
			UiTheme.refreshed = value;
		}
	}

	public static Action<PrintProfile> PrintProfileSaved
	{
		get
		{
			return UiTheme.printProfileSaved;
		}
		set
		{
			UiTheme.printProfileSaved = value;
		}
	}

	public static Action<PrintProfile> PrintProfileDeleted
	{
		get
		{
			return UiTheme.printProfileDeleted;
		}
		set
		{
			UiTheme.printProfileDeleted = value;
		}
	}

	public static Action<PrintProfile> PrintProfileSelected
	{
		get
		{
			return UiTheme.printProfileSelected;
		}
		set
		{
			UiTheme.printProfileSelected = value;
		}
	}

	public static Action<SupportProfile> SupportProfileSaved
	{
		get
		{
			return UiTheme.supportProfileSaved;
		}
		set
		{
			UiTheme.supportProfileSaved = value;
		}
	}

	public static Action<SupportProfile> SupportProfileDeleted
	{
		get
		{
			return UiTheme.supportProfileDeleted;
		}
		set
		{
			UiTheme.supportProfileDeleted = value;
		}
	}

	public static Action<SupportProfile> SupportProfileSelected
	{
		get
		{
			return UiTheme.supportProfileSelected;
		}
		set
		{
			UiTheme.supportProfileSelected = value;
		}
	}

	/// <summary>
	/// This conversion slot is also only stored here; nothing in this class calls it to change a
	/// profile.
	/// </summary>
	public static Func<PrintProfile, PrintProfile> PrintProfileConverter
	{
		get
		{
			return UiTheme.printProfileConverter;
		}
		set
		{
			UiTheme.printProfileConverter = value;
		}
	}

	public static string GetCustomTitle()
	{
		return UiTheme.customTitle;
	}

	public static void SetCustomTitle(string value)
	{
		UiTheme.customTitle = value;
	}

	public static string GetCustomSubtitle()
	{
		return UiTheme.customSubtitle;
	}

	public static void SetCustomSubtitle(string value)
	{
		UiTheme.customSubtitle = value;
	}

	public static bool GetShowSplash()
	{
		return UiTheme.showSplash;
	}

	public static void SetShowSplash(bool value)
	{
		UiTheme.showSplash = value;
	}

	public static bool GetAutoSave()
	{
		return UiTheme.autoSave;
	}

	public static void SetAutoSave(bool value)
	{
		UiTheme.autoSave = value;
	}

	public static bool GetDebugMode()
	{
		return UiTheme.debugMode;
	}

	public static void SetDebugMode(bool value)
	{
		UiTheme.debugMode = value;
	}

	/// <summary>
	/// Sets the starting colors, strings, font and lists. It must run before InitializeLists, whose
	/// ApplyThemeColors and LoadBitmaps read the accent, shade and brand-string values set here.
	/// The list fields are appended to and never cleared, so a second call duplicates their
	/// entries.
	/// </summary>
	public static void ApplyDefaults()
	{
		// All ten brand strings receive the same escaped literal. Because the value is non-null
		// and non-empty, InitializeLists adds the link entries and LoadBitmaps keeps this
		// watermark value instead of deriving initials.
		UiTheme.SetPreviewText("\ud83d\udcd9\ufe0f");
		UiTheme.SetWatermarkPath("\ud83d\udcd9\ufe0f");
		UiTheme.SetHeaderText("\ud83d\udcd9\ufe0f");
		UiTheme.SetSupportUrl("\ud83d\udcd9\ufe0f");
		UiTheme.SetFooterText("\ud83d\udcd9\ufe0f");
		UiTheme.SetVendorName("\ud83d\udcd9\ufe0f");
		UiTheme.SetProductCode("\ud83d\udcd9\ufe0f");
		UiTheme.SetDisplayLabel("\ud83d\udcd9\ufe0f");
		UiTheme.SetContactLink("\ud83d\udcd9\ufe0f");
		UiTheme.SetBrandName("\ud83d\udcd9\ufe0f");
		// Leaves the license text null rather than empty, so readers of GetLicenseText must handle
		// null.
		UiTheme.SetLicenseText(null);
		// The header color is assigned here and again further down with the same (47,153,190)
		// value, which also equals the accent color.
		UiTheme.SetEmptyColor(new SKColor((byte)47, (byte)153, (byte)190));
		UiTheme.SetDefaultBackColor(new SKColor((byte)228, (byte)250, (byte)255));
		UiTheme.SetScreenBackColor(SKColors.White);
		UiTheme.SetDefaultGridColor(SKColors.LightGray);
		UiTheme.SetErrorColor(new SKColor((byte)150, (byte)75, (byte)75));
		UiTheme.SetSuccessColor(new SKColor((byte)75, (byte)150, (byte)75));
		UiTheme.SetInfoColor(new SKColor((byte)75, (byte)75, (byte)150));
		UiTheme.SetAlertColor(SKColors.Red);
		UiTheme.SetOkColor(new SKColor((byte)32, (byte)250, (byte)32));
		UiTheme.SetSelectionColor(SKColors.Blue);
		UiTheme.SetHighlightColor(SKColors.Orange);
		UiTheme.SetAccentColor(new SKColor((byte)47, (byte)153, (byte)190));
		UiTheme.SetEmptyColor(new SKColor((byte)47, (byte)153, (byte)190));
		UiTheme.SetChartSteelColor(SKColors.LightSteelBlue);
		UiTheme.SetMarkerColor(SKColors.Yellow);
		UiTheme.SetPrimaryShadeColor(new SKColor((byte)0, (byte)64, (byte)128));
		UiTheme.SetSecondaryShadeColor(SKColors.Orange);
		UiTheme.SetTertiaryShadeColor(SKColors.Red);
		UiTheme.SetChartWarnColor(SKColors.OrangeRed);
		UiTheme.SetChartCautionColor(SKColors.Orange);
		UiTheme.SetChartErrorColor(SKColors.IndianRed);
		UiTheme.SetChartDarkColor(SKColors.DarkRed);
		UiTheme.SetChartPurpleColor(SKColors.Purple);
		UiTheme.SetChartAccentColor(SKColors.Fuchsia);
		UiTheme.SetChartRedColor(SKColors.Red);
		// Overrides the field's 0.2 initial value.
		UiTheme.transparencyFactor = 0.1f;
		UiTheme.SetEmphasisColor(SKColors.White);
		// The second SetEmphasisColor call is the one that counts: after ApplyDefaults the
		// emphasis color is red, not white.
		UiTheme.SetEmphasisColor(SKColors.Red);
		UiTheme.iconSize = 16;
		// Adds thirteen slice formats, in this order, to whatever the list already holds.
		UiTheme.sliceFormats.Add(SliceFormat.Png8);
		UiTheme.sliceFormats.Add(SliceFormat.Png24);
		UiTheme.sliceFormats.Add(SliceFormat.Png32);
		UiTheme.sliceFormats.Add(SliceFormat.Slc);
		UiTheme.sliceFormats.Add(SliceFormat.Svg);
		UiTheme.sliceFormats.Add(SliceFormat.CLI);
		UiTheme.sliceFormats.Add(SliceFormat.GCode_SLA);
		UiTheme.sliceFormats.Add(SliceFormat.Bmp1);
		UiTheme.sliceFormats.Add(SliceFormat.Bmp1_Reversed);
		UiTheme.sliceFormats.Add(SliceFormat.Tiff1);
		UiTheme.sliceFormats.Add(SliceFormat.Tiff1_Reversed);
		UiTheme.sliceFormats.Add(SliceFormat.Tiff8);
		UiTheme.sliceFormats.Add(SliceFormat.Tiff8_Reversed);
		// The connector list gets HTTP_Post first and None second.
		UiTheme.connectorTypes.Add(FDeviceConnectorType.HTTP_Post);
		UiTheme.connectorTypes.Add(FDeviceConnectorType.None);
		// The first string is the text shown for the entry and the second is the value used. The
		// same value string is passed to SKTypeface.FromFamilyName on the next line to create the
		// base font that GetFont later returns or replaces.
		UiTheme.fontFamilies.Add(new TypeKey("Default: Arial, Helvetica, DejaVu Sans, SF Prov", "Arial, Helvetica, DejaVu Sans, SF Pro"));
		UiTheme.SetBaseFont(new SKFont(SKTypeface.FromFamilyName("Arial, Helvetica, DejaVu Sans, SF Pro")));
		UiTheme.SetFontSize(12f);
		UiTheme.SetSkyColor(SKColors.SkyBlue);
		UiTheme.SetModeCriticalColor(SKColors.Red);
		UiTheme.SetModeWarmColor(SKColors.Orange);
		UiTheme.SetModeOkColor(SKColors.LawnGreen);
		UiTheme.SetModeDefaultColor(SKColors.Gray);
		// These five replace the transparent initial values with opaque greys: the default fill is
		// 200, the stroke black, the text 230, pressed 180 and hover 225 on every channel.
		UiTheme.SetTransparentFill(new SKColor((byte)200, (byte)200, (byte)200));
		UiTheme.SetTransparentStroke(new SKColor((byte)0, (byte)0, (byte)0));
		UiTheme.SetTransparentText(new SKColor((byte)230, (byte)230, (byte)230));
		UiTheme.SetTransparentPressed(new SKColor((byte)180, (byte)180, (byte)180));
		UiTheme.SetTransparentHover(new SKColor((byte)225, (byte)225, (byte)225));
		UiTheme.SetDigitCount(3);
	}

	/// <summary>
	/// Second start-up step. It adds the support links, derives the shadow, outline and fill
	/// colors, loads or builds the images, fills the layer options and installs a new main legend
	/// dispatcher. Like ApplyDefaults, it appends to lists each time it runs.
	/// </summary>
	public static void InitializeLists()
	{
		// After ApplyDefaults the support URL is non-empty, so this block runs and adds two
		// entries with identical text and URL.
		if (!string.IsNullOrEmpty(UiTheme.GetSupportUrl()))
		{
			UiTheme.linkEntries.Add(new KeyValuePair<string, string>("Help us to keep that software free 😊 Donate via Paypal", UiTheme.GetSupportUrl()));
			UiTheme.linkEntries.Add(new KeyValuePair<string, string>("Help us to keep that software free 😊 Donate via Paypal", UiTheme.GetSupportUrl()));
		}
		// Must come before LoadBitmaps, because the generated badge and gradient images use the
		// fill color that this call copies from the accent color.
		UiTheme.ApplyThemeColors();
		UiTheme.LoadBitmaps();
		// The first layer option uses the display label as both its shown text and its value, and
		// it is added whatever the white-label value is.
		UiTheme.layerOptions.Add(new TypeKey(UiTheme.GetDisplayLabel(), UiTheme.GetDisplayLabel()));
		// The two exposure options are added only while whiteLabel still equals
		// default(WhiteLabel). SetWhiteLabel must therefore be called before InitializeLists for a
		// non-default value to hide them.
		if (UiTheme.GetWhiteLabel() == default(WhiteLabel))
		{
			UiTheme.layerOptions.Add(new TypeKey("Exposure Layer Thickness", "Exposure layer thickness"));
			UiTheme.layerOptions.Add(new TypeKey("Exposure Layer Time", "Exposure layer time"));
		}
		// Replaces SelectionHelper.MainDispatcher with a new LegendBuilder on every call.
		SelectionHelper.MainDispatcher = new LegendBuilder(300, SKColors.Gray, 1f, 12f);
	}

	/// <summary>
	/// Asks the network service for five images. Any of the first four that comes back null is
	/// replaced by a generated image built from the fill color, an offset of it, the primary shade
	/// and brand text. The welcome image has no fallback and can remain null.
	/// </summary>
	private static void LoadBitmaps()
	{
		// The first four loads write the same fields that the null checks below test, so a
		// generated image is used only when its load returned null.
		UiTheme.SetIconBitmap(AppBootstrap.GetNetworkService().LoadBitmap("DonateCrown.png"));
		UiTheme.SetSidePanelBitmap(AppBootstrap.GetNetworkService().LoadBitmap("UseProCrown.png"));
		UiTheme.largeSplashBitmap = AppBootstrap.GetNetworkService().LoadBitmap("SplashScreen.png");
		UiTheme.thumbnailBitmap = AppBootstrap.GetNetworkService().LoadBitmap("SplashScreenMini.png");
		UiTheme.splashBitmap = AppBootstrap.GetNetworkService().LoadBitmap("WelcomeDefault.jpg");
		// Only a null watermark is replaced by the initials of the preview text. An empty string
		// is kept, and after ApplyDefaults the value is not null, so this branch is skipped.
		if (UiTheme.GetWatermarkPath() == null)
		{
			UiTheme.SetWatermarkPath(TextUtils.GetInitials(UiTheme.GetPreviewText()));
		}
		// The square fallback icon is 128 pixels and shows the watermark text.
		if (UiTheme.GetIconBitmap() == null)
		{
			UiTheme.SetIconBitmap(SkiaHelpers.CreateBadgeIcon(UiTheme.GetFillColor(), SkiaHelpers.OffsetColor(UiTheme.GetFillColor(), 40), UiTheme.GetPrimaryShadeColor(), UiTheme.GetWatermarkPath(), 128));
		}
		// The thumbnail fallback uses the same recipe as the icon at 50 pixels.
		if (UiTheme.thumbnailBitmap == null)
		{
			UiTheme.thumbnailBitmap = SkiaHelpers.CreateBadgeIcon(UiTheme.GetFillColor(), SkiaHelpers.OffsetColor(UiTheme.GetFillColor(), 40), UiTheme.GetPrimaryShadeColor(), UiTheme.GetWatermarkPath(), 50);
		}
		// The two gradient fallbacks show the preview text rather than the watermark. They are
		// 700×473 for the large splash and 131×259 for the side panel.
		if (UiTheme.largeSplashBitmap == null)
		{
			UiTheme.largeSplashBitmap = SkiaHelpers.CreateGradientBadge(UiTheme.GetFillColor(), SkiaHelpers.OffsetColor(UiTheme.GetFillColor(), 40), UiTheme.GetPrimaryShadeColor(), UiTheme.GetPreviewText(), 700, 473);
		}
		if (UiTheme.GetSidePanelBitmap() == null)
		{
			UiTheme.SetSidePanelBitmap(SkiaHelpers.CreateGradientBadge(UiTheme.GetFillColor(), SkiaHelpers.OffsetColor(UiTheme.GetFillColor(), 40), UiTheme.GetPrimaryShadeColor(), UiTheme.GetPreviewText(), 131, 259));
		}
	}

	/// <summary>
	/// The header color is just the stored emptyColor, so SetEmptyColor changes what GetHeaderColor
	/// and PickContrastColor see.
	/// </summary>
	public static SKColor GetHeaderColor()
	{
		return UiTheme.GetEmptyColor();
	}

	/// <summary>
	/// Dark theme returns mutedTextColor, (70,70,70) by default. Light theme returns the border
	/// color derived from LightGray at type initialization.
	/// </summary>
	public static SKColor GetBorderShade()
	{
		if (UiTheme.darkTheme)
		{
			return UiTheme.GetMutedTextColor();
		}
		return UiTheme.GetBorderColor();
	}

	/// <summary>
	/// Same choice as GetBorderShade, but passed through OffsetColor with 40 for dark theme and 20
	/// for light. It does not read app settings.
	/// </summary>
	public static SKColor GetSubtleBorderColor()
	{
		if (UiTheme.darkTheme)
		{
			return SkiaHelpers.OffsetColor(UiTheme.GetMutedTextColor(), 40);
		}
		return SkiaHelpers.OffsetColor(UiTheme.GetBorderColor(), 20);
	}

	/// <summary>
	/// Maps an alert level to a color through a chain of equality checks. Critical gives the
	/// critical color (red after ApplyDefaults). Info and None both give the sky color. Warning
	/// gives the warm color (orange), and Success gives the ok color (lawn green). Any other level
	/// falls through to the default color, which is gray.
	/// </summary>
	public static SKColor GetModeColor(AlertLevel level)
	{
		if (level == AlertLevel.Critical)
		{
			return UiTheme.GetModeCriticalColor();
		}
		if (level == AlertLevel.Info)
		{
			return UiTheme.GetSkyColor();
		}
		if (level == AlertLevel.None)
		{
			return UiTheme.GetSkyColor();
		}
		if (level == AlertLevel.Warning)
		{
			return UiTheme.GetModeWarmColor();
		}
		if (level == AlertLevel.Success)
		{
			return UiTheme.GetModeOkColor();
		}
		return UiTheme.GetModeDefaultColor();
	}

	/// <summary>
	/// Copies three colors instead of linking them: changing the primary shade, secondary shade or
	/// accent later does not update shadow, outline or fill until this method runs again.
	/// </summary>
	public static void ApplyThemeColors()
	{
		UiTheme.SetShadowColor(UiTheme.GetPrimaryShadeColor());
		UiTheme.SetOutlineColor(UiTheme.GetSecondaryShadeColor());
		UiTheme.SetFillColor(UiTheme.GetAccentColor());
	}

	/// <summary>
	/// Returns white when SkiaHelpers.AreContrasting reports that white and the header color
	/// contrast at the given threshold, and black otherwise. Because the header color is
	/// emptyColor, the result follows SetEmptyColor.
	/// </summary>
	public static SKColor PickContrastColor(float threshold)
	{
		SKColor white = SKColors.White;
		SKColor headerColor = UiTheme.GetHeaderColor();
		float limit = threshold;
		if (SkiaHelpers.AreContrasting(white, headerColor, limit))
		{
			return SKColors.White;
		}
		return SKColors.Black;
	}

	/// <summary>
	/// A null or empty custom title falls back to the resource string; any other value, including
	/// whitespace, is returned as stored.
	/// </summary>
	public static string GetTitleOrDefault()
	{
		if (string.IsNullOrEmpty(UiTheme.customTitle))
		{
			return ResourceStrings.ResourceString313703007();
		}
		return UiTheme.customTitle;
	}

	/// <summary>
	/// Uses the same emptiness test as the title.
	/// </summary>
	public static string GetSubtitleOrDefault()
	{
		if (string.IsNullOrEmpty(UiTheme.customSubtitle))
		{
			// The fallback appends the text "_Backup" and a single backslash to the resource
			// string; the doubled backslash in the literal is a C# escape. If the resource were
			// "R", the result would be "R_Backup\".
			return ResourceStrings.ResourceString313703007() + "_Backup\\";
		}
		return UiTheme.customSubtitle;
	}
}
