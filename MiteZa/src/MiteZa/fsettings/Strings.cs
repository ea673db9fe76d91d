namespace MiteZa.fsettings
{
    /// <summary>
    /// Named texts of the settings classes. Each property looks up the resource of its own name
    /// through Localizer, which falls back to the name itself when no resource has it.
    /// </summary>
    internal static class Strings
    {
        public static string Dateinamen_Standard => Localizer.Localize(nameof(Dateinamen_Standard));

        public static string Dateinamen_Standard_Ext => Localizer.Localize(nameof(Dateinamen_Standard_Ext));

        public static string Dateiname_Duplikat => Localizer.Localize(nameof(Dateiname_Duplikat));

        public static string File_export_FileMachineJson => Localizer.Localize(nameof(File_export_FileMachineJson));

        public static string File_export_FilePrintProfileJson => Localizer.Localize(nameof(File_export_FilePrintProfileJson));

        public static string File_export_FileJobJson => Localizer.Localize(nameof(File_export_FileJobJson));
    }
}
