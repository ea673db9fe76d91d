/*
 * Holds the serializable SLC export options: slice thickness, horizontal size compensation, curve
 * reduction, intersection removal, splitting into files, line endings and first-layer placement.
 * Each property is a plain field-backed accessor carrying an attribute with a label key, the
 * Export container and the Slc format. The setters accept any value, so bounds given in attributes
 * are not enforced by this class.
 */
using System;

namespace MiteZa.fsettings
{
	[Serializable]
	public sealed class FExportSlcSettings : FSubSettings
	{
		public FExportSlcSettings()
		{
		}

		/// <summary>
		/// The 0.05 default sits inside the attribute's 0.001 to 10 span, but the setter stores any
		/// float.
		/// </summary>
		private float layerThickness = 0.05f;

		[FloatRangeAttribute("LayerThickness", null, ItemContainer.Export, SettingsFormat.Slc, 3, 0.001f, 10, 0.01f, "mm")]
		public float LayerThickness
		{
			get => layerThickness;
			set => layerThickness = value;
		}
		/// <summary>
		/// Starts at zero, and the attribute's span of -10 to 10 allows negative values.
		/// </summary>
		private float horizontalSizeCompensation = 0f;

		[FloatRangeAttribute("HorizontalSizeCompensation", null, ItemContainer.Export, SettingsFormat.Slc, 3, -10, 10, 0.01f, "mm")]
		public float HorizontalSizeCompensation
		{
			get => horizontalSizeCompensation;
			set => horizontalSizeCompensation = value;
		}
		private bool reduceCurves = true;

		[FlaggedItem("ReduceCurves", null, ItemContainer.Export, SettingsFormat.Slc, false)]
		public bool ReduceCurves
		{
			get => reduceCurves;
			set => reduceCurves = value;
		}
		/// <summary>
		/// Paired with reduceCurves, which starts as true. Its attribute sets IsAdvanced.
		/// </summary>
		private float reduceCurvesAllowedError = 0.005f;

		[FloatRangeAttribute("MaximumDeviationFromCurve", null, ItemContainer.Export, SettingsFormat.Slc, 3, -10, 10, 0.01f, "mm", IsAdvanced = true)]
		public float ReduceCurvesAllowedError
		{
			get => reduceCurvesAllowedError;
			set => reduceCurvesAllowedError = value;
		}
		private bool removeIntersections = true;

		[FlaggedItem("RemoveIntersections", null, ItemContainer.Export, SettingsFormat.Slc, false)]
		public bool RemoveIntersections
		{
			get => removeIntersections;
			set => removeIntersections = value;
		}
		private bool seperateFiles = false;

		[FlaggedItem("ExportPartAsSeperateFile", null, ItemContainer.Export, SettingsFormat.Slc, false)]
		public bool SeperateFiles
		{
			get => seperateFiles;
			set => seperateFiles = value;
		}
		private bool seperateSupportFiles = false;

		[FlaggedItem("ExportSupportsAsSeperateFile", null, ItemContainer.Export, SettingsFormat.Slc, true)]
		public bool SeperateSupportFiles
		{
			get => seperateSupportFiles;
			set => seperateSupportFiles = value;
		}
		/// <summary>
		/// The initial suffix is a pool string and is independent of the ".slc" literal passed to
		/// the attribute.
		/// </summary>
		private string seperateSupportFilesSuffix = StringPool.GetString(313635140);

		[TitledJob("Suffix", null, ItemContainer.Export, SettingsFormat.Slc, ".slc", true)]
		public string SeperateSupportFilesSuffix
		{
			get => seperateSupportFilesSuffix;
			set => seperateSupportFilesSuffix = value;
		}
		/// <summary>
		/// Has no initializer, so it starts at the enum's zero value, unlike the explicit LF in the
		/// CLI export settings.
		/// </summary>
		private FEndOfLineChar endOfLineChar;

		[TypedOptionSetting("EndOfLineChar", "EndOfLineCharDesc", ItemContainer.Export, SettingsFormat.Slc, typeof(FEndOfLineChar))]
		public FEndOfLineChar EndOfLineChar
		{
			get => endOfLineChar;
			set => endOfLineChar = value;
		}
		/// <summary>
		/// Defaults to false, and this is the only property here whose attribute also passes a
		/// description key.
		/// </summary>
		private bool firstLayerAtZ0 = false;

		[FlaggedItem("ExportFirstLayerAtZ0", "ExportFirstLayerAtZ0Desc", ItemContainer.Export, SettingsFormat.Slc, false)]
		public bool FirstLayerAtZ0
		{
			get => firstLayerAtZ0;
			set => firstLayerAtZ0 = value;
		}

	}
}
