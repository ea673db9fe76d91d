/// <summary>
/// Beschreibung einer Einstellung
/// </summary>
sealed class SettingDescriptor3
{
    public string ValueType { get; set; }

    /// <summary>
    /// The current and default values are both bool, so each setting described here holds only true
    /// or false.
    /// </summary>
    public bool currentvalue { get; set; }

    public bool defaultvalue { get; set; }

    public string tooltip { get; set; }

    public string showname { get; set; }

    public bool visible { get; set; }

    public bool enable { get; set; }
}
