/// <summary>
/// Settings groups of the configuration window; each settings property names the group it is shown
/// in, and a group page lists the properties of its own group only.
/// </summary>
internal enum ItemContainer
{
    General,

    Interaction,

    Platform,

    Import,

    Export,

    /// <summary>
    /// The Magics thin-supports import dialog asks for this group.
    /// </summary>
    Printer,

    Supports,

    Slicing,

    Graphics,

    Backup,

    /// <summary>
    /// The io2 settings classes name their group this way.
    /// </summary>
    Standard
}
