/*
 * Holds the serializable CLI export options. Each public property is a plain field-backed accessor
 * and carries an attribute that tags it with a label key, the Export container and the Cli format.
 * The setters do no checking, so any range given in an attribute is not enforced here. Defaults
 * come from the field initializers.
 */
using System;

namespace MiteZa.fsettings
{

	[Serializable]
	public sealed class FExportCliSettings : FSubSettings
	{
		/// <summary>
		/// Defaults to false, while the PLY and STL export settings start their binary flag at
		/// true.
		/// </summary>
		private bool binary = false;

		public FExportCliSettings()
		{
		}

		[NamedEntry("Binary", "Ascii", null, ItemContainer.Export, SettingsFormat.Cli)]
		public bool Binary
		{
			get => binary;
			set => binary = value;
		}
		/// <summary>
		/// The 0.005 default lies inside the 0.0001 to 1 span passed to the attribute.
		/// </summary>
		private float units = 0.005f;

		[FloatRangeAttribute("Units", null, ItemContainer.Export, SettingsFormat.Cli, 3, 0.0001f, 1f, 0.001f, "-")]
		public float Units
		{
			get => units;
			set => units = value;
		}
		private bool seperateFiles = false;

		[FlaggedItem("ExportPartAsSeperateFile", null, ItemContainer.Export, SettingsFormat.Cli, false)]
		public bool SeperateFiles
		{
			get => seperateFiles;
			set => seperateFiles = value;
		}
		private bool seperateSupportFiles = false;

		[FlaggedItem("ExportSupportsAsSeperateFile", null, ItemContainer.Export, SettingsFormat.Cli, true)]
		public bool SeperateSupportFiles
		{
			get => seperateSupportFiles;
			set => seperateSupportFiles = value;
		}
		/// <summary>
		/// The initial suffix comes from the string pool and is a separate value from the ".slc"
		/// literal in the attribute below.
		/// </summary>
		private string seperateSupportFilesSuffix = StringPool.GetString(313635140);

		[TitledJob("Suffix", null, ItemContainer.Export, SettingsFormat.Cli, ".slc", true)]
		public string SeperateSupportFilesSuffix
		{
			get => seperateSupportFilesSuffix;
			set => seperateSupportFilesSuffix = value;
		}
		/// <summary>
		/// Set explicitly to LF, whereas the SLC export leaves its end-of-line field at the enum's
		/// zero value.
		/// </summary>
		private FEndOfLineChar endOfLineChar = FEndOfLineChar.LF;

		[TypedOptionSetting("EndOfLineChar", "EndOfLineCharDesc", ItemContainer.Export, SettingsFormat.Cli, typeof(FEndOfLineChar))]
		public FEndOfLineChar EndOfLineChar
		{
			get => endOfLineChar;
			set => endOfLineChar = value;
		}

	}

}
