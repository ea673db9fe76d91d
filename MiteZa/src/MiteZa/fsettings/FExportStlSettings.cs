/*
 * Holds the serializable STL export options: binary output, attached objects, separate part and
 * support files with a suffix, and a Z correction flag. Each is a plain field-backed accessor with
 * no checking in the setter.
 */
using System;

namespace MiteZa.fsettings
{

	[Serializable]
	public sealed class FExportStlSettings : FSubSettings
	{
		public FExportStlSettings()
		{
		}

		private bool binary = true;

		[NamedEntry("BinaryStlDefault", "Ascii", null, ItemContainer.Export, SettingsFormat.Stl)]
		public bool Binary
		{
			get => binary;
			set => binary = value;
		}
		/// <summary>
		/// This is the only property in the class without a settings attribute, so it is not tagged
		/// for the Export container like the others.
		/// </summary>
		private bool includeAttachedObjects = true;

		public bool IncludeAttachedObjects
		{
			get => includeAttachedObjects;
			set => includeAttachedObjects = value;
		}
		private bool seperateFiles = false;

		[FlaggedItem("ExportStlSeperateFiles", null, ItemContainer.Export, SettingsFormat.Stl, false)]
		public bool SeperateFiles
		{
			get => seperateFiles;
			set => seperateFiles = value;
		}
		private bool seperateSupportFiles = false;

		[FlaggedItem("ExportStlSeperateSupportFiles", null, ItemContainer.Export, SettingsFormat.Stl, true)]
		public bool SeperateSupportFiles
		{
			get => seperateSupportFiles;
			set => seperateSupportFiles = value;
		}
		/// <summary>
		/// A pool string supplies the initial suffix. The ".stl" literal in the attribute is a
		/// separate value.
		/// </summary>
		private string seperateSupportFilesSuffix = StringPool.GetString(313635140);

		[TitledJob("Suffix", null, ItemContainer.Export, SettingsFormat.Stl, ".stl", true)]
		public string SeperateSupportFilesSuffix
		{
			get => seperateSupportFilesSuffix;
			set => seperateSupportFilesSuffix = value;
		}
		/// <summary>
		/// Defaults to false, and its attribute tags it for the Stl format.
		/// </summary>
		private bool zCorrection = false;

		[FlaggedItem("ExportStlZCorrectTo0", null, ItemContainer.Export, SettingsFormat.Stl, false)]
		public bool ZCorrection
		{
			get => zCorrection;
			set => zCorrection = value;
		}
	}

}
