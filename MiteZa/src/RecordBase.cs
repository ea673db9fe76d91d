// CountedRecord derives from it as PersistentRecord; SerializableItemList writes it as PropertyList.
global using PersistentRecord = RecordBase;
global using PropertyList = RecordBase;

/// <summary>
/// Test record for the binary settings format (type tag IfTestObj3), written in lists and as a
/// single item by the other test objects; CountedRecord extends it with two more values.
/// </summary>
[FileType(MiteZa.io.FTypes.IfTestObj3)]
internal class RecordBase : IPersistable
{
    private int firstValue = 3;
    private int secondValue = 33;
    private short propertyCount = 2;

    public RecordBase()
    {
    }

    public short PropertyCount
    {
        get { return propertyCount; }
    }

    public void WriteProperties(DataWriter writer)
    {
        TypeRegistry.ApplyDepth(writer, PropertyCount);
        writer.Write(firstValue);
        writer.Write(secondValue);
    }

    /// <summary>
    /// Reads in the order WriteProperties writes: depth, firstValue, secondValue.
    /// </summary>
    public void ReadProperties(ISettingsReader reader)
    {
        TypeRegistry.LoadDepth(reader);
        firstValue = reader.GetInt();
        secondValue = reader.GetInt();
    }
}
