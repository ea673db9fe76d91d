/*
 * Holds the only PLY export option, a serializable binary flag. It starts as true and is tagged
 * for the Export container.
 */
using System;

namespace MiteZa.fsettings
{

	[Serializable]
	public sealed class FExportPlySettings : FSubSettings
	{
		private bool binary = true;

		public FExportPlySettings()
		{
		}

		[NamedEntry("BinaryStlDefault", "Ascii", null, ItemContainer.Export, SettingsFormat.Ply)]
		public bool Binary
		{
			get => binary;
			set => binary = value;
		}
	}

}
