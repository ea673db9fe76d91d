/*
 * Holds the PLY import unit, an FUnit value offered through a typed option attribute.
 */
namespace MiteZa.fsettings
{
	[System.Serializable]
	public sealed class FImportPlySettings : FSubSettings
	{
        /// <summary>
        /// Has no initializer, so it starts at the FUnit enum's zero value.
        /// </summary>
        private FUnit importUnit;

        [TypedOptionSetting("Unit", "SelectUnit", ItemContainer.Import, SettingsFormat.Ply, typeof(FUnit))]
		public FUnit ImportUnit
		{
			get => importUnit;
			set => importUnit = value;
		}
	}
}
