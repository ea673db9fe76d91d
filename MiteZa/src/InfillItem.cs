/// <summary>
/// A persistable AttachedLine with no properties of its own: it reads and writes its base
/// properties, unless TypeRegistry skips them, then a property count of zero.
/// </summary>
[FileType(MiteZa.io.FTypes.FInfill)]
internal sealed class InfillItem : AttachedLine, IPersistable
{
    public short PropertyCount
    {
        get
        {
            return 0;
        }
    }

    /// <summary>
    /// Declared with new, so it runs only through an InfillItem reference; calls through a base
    /// type reach the base method.
    /// </summary>
    public new void WriteProperties(DataWriter writer)
    {
        if (!TypeRegistry.SkipBaseProperties)
        {
            base.WriteProperties(writer);
        }

        TypeRegistry.ApplyDepth(writer, PropertyCount);
    }

    public new void ReadProperties(ISettingsReader reader)
    {
        if (!TypeRegistry.SkipBaseProperties)
        {
            base.ReadProperties(reader);
        }

        TypeRegistry.LoadDepth(reader);
    }

    public InfillItem CloneInfill()
    {
        return (InfillItem)CreateClone();
    }

    protected override Part CreateClone()
    {
        return (InfillItem)base.CreateClone();
    }
}
