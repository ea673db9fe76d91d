/// <summary>
/// Settings of a print job: resin, print, G-code and advanced settings.
/// </summary>
internal sealed class PrintJobSettings
{
    /// <summary>
    /// Property names are lower case, as they stand.
    /// </summary>
    public bool visible { get; set; }

    public string name { get; set; }

    public ResinMaterial resin { get; set; }

    public ResinPrintSettings print { get; set; }

    public GCodeSettings gcode { get; set; }

    public ExposureSettings advanced { get; set; }
}
