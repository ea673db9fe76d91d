/// <summary>
/// Represents a settings property that carries a name and a second label.
/// </summary>
internal sealed class NamedEntry : SettingsPropertyAttribute
{
    /// <summary>
    /// Backing field for the name.
    /// </summary>
    private string name;

    /// <summary>
    /// Backing field for the second label.
    /// </summary>
    private string label2;

    /// <summary>
    /// Initializes a new instance of the NamedEntry class.
    /// </summary>
    /// <param name="content">The name of the entry, also passed to the base attribute.</param>
    /// <param name="target">The second label of the entry.</param>
    /// <param name="toolTip">The tooltip text.</param>
    /// <param name="container">The container the entry belongs to.</param>
    /// <param name="format">The settings format.</param>
    public NamedEntry(string content, string target, string toolTip, ItemContainer container, SettingsFormat format) : base(content, toolTip, container, format)
    {
        // The name is the same string that was passed to the base attribute as its content.
        Label2 = target;
        // Name is assigned after Label2. The two setters are independent, so the order does not
        // matter.
        Name = content;
    }

    /// <summary>
    /// Gets or sets the name of the entry.
    /// </summary>
    public string Name
    {
        get
        {
            NamedEntry entry = this;
            return entry.name;
        }
        set
        {
            name = value;
        }
    }

    /// <summary>
    /// Gets or sets the second label of the entry.
    /// </summary>
    public string Label2
    {
        get
        {
            NamedEntry entry = this;
            return entry.label2;
        }
        set
        {
            label2 = value;
        }
    }
}
