/*
 * Holds the serializable CLI import options: whether to import directly or convert to mesh, XY
 * resolution, keeping the source file, mesh reduction with a percentage, and multithreading. Field
 * names refer to Slc, but every attribute is tagged with the Cli format and the Import container.
 * Setters store values without checking the attribute spans.
 */
namespace MiteZa.fsettings
{
	[System.Serializable]
	public sealed class FImportCliSettings : FSubSettings
	{
        public FImportCliSettings()
		{
		}

		/// <summary>
		/// Defaults to true, and the NamedEntry pair labels the two choices.
		/// </summary>
		private bool importSlc = true;

		[NamedEntry("ImportCli", "ConvertToMesh", null, ItemContainer.Import, SettingsFormat.Cli)]
		public bool ImportSLC
		{
			get => importSlc;
			set => importSlc = value;
		}
		/// <summary>
		/// The 0.1 default lies within the attribute's 0.01 to 10 span, and the attribute marks it
		/// as advanced.
		/// </summary>
		private float xyResolution = 0.1f;

		[FloatRangeAttribute("XYResolution", null, ItemContainer.Import, SettingsFormat.Cli, 3, 0.01f, 10, 0.01f, "mm", IsAdvanced = true)]
		public float XYResolution
		{
			get => xyResolution;
			set => xyResolution = value;
		}
		private bool keepSlcFile = false;

		[FlaggedItem("KeepCliFile", null, ItemContainer.Import, SettingsFormat.Cli, false, IsAdvanced = true)]
		public bool KeepSLCFile
		{
			get => keepSlcFile;
			set => keepSlcFile = value;
		}
		private bool reduceMesh = false;

		[FlaggedItem("ReduceMesh", null, ItemContainer.Import, SettingsFormat.Cli, false, IsAdvanced = true)]
		public bool ReduceMesh
		{
			get => reduceMesh;
			set => reduceMesh = value;
		}
		/// <summary>
		/// Stored as a float percentage with a default of 70, inside the 10 to 99 span. The
		/// attribute passes 0 where the other float attributes pass 3.
		/// </summary>
		private float reduceMeshPct = 70;

		[FloatRangeAttribute("Percentage", null, ItemContainer.Import, SettingsFormat.Cli, 0, 10, 99, 1, "%", IsAdvanced = true)]
		public float ReduceMeshPct
		{
			get => reduceMeshPct;
			set => reduceMeshPct = value;
		}
		/// <summary>
		/// Defaults to true, and its attribute marks it as advanced.
		/// </summary>
		private bool useMultiThreading = true;

		[FlaggedItem("UseMultiThreadingForCalculation", null, ItemContainer.Import, SettingsFormat.Cli, false, IsAdvanced = true)]
		public bool UseMultiThreading
		{
			get => useMultiThreading;
			set => useMultiThreading = value;
		}
	}
}
