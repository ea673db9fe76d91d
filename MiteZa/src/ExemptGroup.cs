using MiteZa.objects;

/// <summary>
/// A mesh attached to a model as its own coloured group (a text shape placed as an object rather
/// than as a support). The model treats it as a passive child, like a drainage hole.
/// </summary>
internal sealed class ExemptGroup : SceneObject, IPersistable
{
    /// <summary>
    /// For the reader: children, settings and parent are set while loading.
    /// </summary>
    public ExemptGroup()
    {
    }

    public ExemptGroup(StlModel parent, FoldableMesh mesh, string name, FAttachedObjectSettings settings) : base(parent, settings, name)
    {
        GetChildren().Add(mesh);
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
