/// <summary>
/// Base class for views that sets their category and makes them non-deletable.
/// </summary>
internal abstract class ViewBase : DocumentBase
{
    /// <summary>
    /// The initial constructor.
    /// </summary>
    public ViewBase(string name)
        : base(name)
    {
        // Every view gets the same category and cannot be deleted.
        SetCategory(ResourceStrings.LocalizedString229());
        SetDeletable(false);
    }
}
