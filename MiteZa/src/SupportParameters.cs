/// <summary>
/// The middle_support section of a resin support profile (between top_support and
/// bottom_support). The program reads none of its settings, so only the section's visibility is
/// kept.
/// </summary>
internal sealed class SupportParameters
{
    public bool visible { get; set; }
}
