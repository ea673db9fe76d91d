/*
 * Persistable scene object with no properties of its own. Writing records a zero count through
 * ApplyDepth, and reading consumes it with LoadDepth.
 */
using MiteZa.io;

[FileType(FTypes.FSupport)]
internal sealed class SupportFeature : SceneObject, IPersistable
{
    public short PropertyCount
    {
        get
        {
            return 0;
        }
    }

    public void WriteProperties(DataWriter writer)
    {
        TypeRegistry.ApplyDepth(writer, this.PropertyCount);
    }

    public void ReadProperties(ISettingsReader reader)
    {
        TypeRegistry.LoadDepth(reader);
    }
}
