/*
 * Holds the serializable SVG slice-export options. They cover layer thickness, size compensation
 * and curve reduction, whether layers are joined or zipped, how layers are drawn and sized,
 * cropping, and intersection removal. Each property is a plain field-backed accessor tagged by an
 * attribute with a label key, the Export container and the Svg format. The setters do no range
 * checks.
 */
using System;

namespace MiteZa.fsettings
{

	[Serializable]
	public sealed class FExportSvgSettings : FSubSettings
	{
		public FExportSvgSettings()
		{
		}

		/// <summary>
		/// The 0.05 default falls within the attribute's 0.001 to 10 span.
		/// </summary>
		private float layerThickness = 0.05f;

		[FloatRangeAttribute("LayerThickness", null, ItemContainer.Export, SettingsFormat.Svg, 3, 0.001f, 10, 0.01f, "mm")]
		public float LayerThickness
		{
			get => layerThickness;
			set => layerThickness = value;
		}
		/// <summary>
		/// Starts at zero, and its attribute allows -10 to 10.
		/// </summary>
		private float horizontalSizeCompensation = 0;

		[FloatRangeAttribute("HorizontalSizeCompensation", null, ItemContainer.Export, SettingsFormat.Svg, 3, -10, 10, 0.01f, "mm")]
		public float HorizontalSizeCompensation
		{
			get => horizontalSizeCompensation;
			set => horizontalSizeCompensation = value;
		}
		private bool reduceCurves = true;

		[FlaggedItem("ReduceCurves", null, ItemContainer.Export, SettingsFormat.Svg, false)]
		public bool ReduceCurves
		{
			get => reduceCurves;
			set => reduceCurves = value;
		}
		/// <summary>
		/// Paired with reduceCurves and marked IsAdvanced in its attribute. The setter accepts
		/// values outside the attribute's span.
		/// </summary>
		private float reduceCurvesAllowedError = 0.005f;

		[FloatRangeAttribute("MaximumDeviationFromCurve", null, ItemContainer.Export, SettingsFormat.Svg, 3, -10, 10, 0.01f, "mm", IsAdvanced = true)]
		public float ReduceCurvesAllowedError
		{
			get => reduceCurvesAllowedError;
			set => reduceCurvesAllowedError = value;
		}
		private bool joinAllSvgLayersInOneFile = false;

		[FlaggedItem("JoinAllSvgLayersInOneFile", null, ItemContainer.Export, SettingsFormat.Svg, false)]
		public bool JoinAllSVGLayersInOneFile
		{
			get => joinAllSvgLayersInOneFile;
			set => joinAllSvgLayersInOneFile = value;
		}
		private bool zipSliceExport = false;

		[FlaggedItem("ZipSliceExport", null, ItemContainer.Export, SettingsFormat.Svg, false)]
		public bool ZipSliceExport
		{
			get => zipSliceExport;
			set => zipSliceExport = value;
		}
		/// <summary>
		/// The NamedEntry pair names two choices, polygons or paths, and the default is false.
		/// </summary>
		private bool layerAsSvgPolygons = false;

		[NamedEntry("LayerAsSvgPolygons", "LayerAsSvgPath", null, ItemContainer.Export, SettingsFormat.Svg)]
		public bool LayerAsSvgPolygons
		{
			get => layerAsSvgPolygons;
			set => layerAsSvgPolygons = value;
		}
		/// <summary>
		/// False by default, and the attribute's paired labels name millimetres and pixels.
		/// </summary>
		private bool sizeInMm = false;

		[NamedEntry("SizesInMm", "SizesInPixels", null, ItemContainer.Export, SettingsFormat.Svg)]
		public bool SizeInMm
		{
			get => sizeInMm;
			set => sizeInMm = value;
		}
		/// <summary>
		/// Its attribute passes both a label key and a description key, and the default is false.
		/// </summary>
		private bool sizeLimitToBoundingBox = false;

		[FlaggedItem("CropOutputToPartBoundingBox", "CropOutputToPartBoundingBoxDesc", ItemContainer.Export, SettingsFormat.Svg, false)]
		public bool SizeLimitToBoundingBox
		{
			get => sizeLimitToBoundingBox;
			set => sizeLimitToBoundingBox = value;
		}
		/// <summary>
		/// Defaults to true, the same as the SLC export setting of the same name.
		/// </summary>
		private bool removeIntersections = true;

		[FlaggedItem("RemoveIntersections", null, ItemContainer.Export, SettingsFormat.Svg, false)]
		public bool RemoveIntersections
		{
			get => removeIntersections;
			set => removeIntersections = value;
		}
	}

}
