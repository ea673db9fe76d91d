using MiteZa.objects;

/// <summary>
/// An object attached to a model by AttachObjectsCommand: it carries only its name and the
/// attached settings, and the model keeps it among its attached objects (GetChildren2). A model
/// holds at most one; attaching again replaces it with one built from fresh settings.
/// </summary>
internal sealed class TrackRenderNode : SceneObject, IPersistable
{
    /// <summary>
    /// For the reader: children, settings and parent are set while loading.
    /// </summary>
    public TrackRenderNode()
    {
    }

    public TrackRenderNode(string name, StlModel parent, FAttachedObjectSettings settings) : base(parent, settings, name)
    {
    }

    /// <summary>
    /// No properties of its own; only the depth marker follows the base data.
    /// </summary>
    public new short PropertyCount => 0;

    public new void WriteProperties(DataWriter writer)
    {
        if (!TypeRegistry.IsValidating)
        {
            base.WriteProperties(writer);
        }
        TypeRegistry.ApplyDepth(writer, PropertyCount);
    }

    public new void ReadProperties(ISettingsReader reader)
    {
        if (!TypeRegistry.IsValidating)
        {
            base.ReadProperties(reader);
        }
        TypeRegistry.LoadDepth(reader);
    }
}
