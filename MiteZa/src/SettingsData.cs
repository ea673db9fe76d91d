/*
 * Holds fixed sample values, record lists, matrices and numeric buffers and persists them field by
 * field. WriteProperties and ReadProperties must handle the same fields in the same order, since
 * the reads take values back in sequence.
 */
using System.Collections.Generic;
using System.Linq.Expressions;

[FileType(MiteZa.io.FTypes.IfTestObj1)]
class SettingsData : IPersistable
{
    int intValue1 = 1;
    int intValue2 = 11;
    int intValue3 = 111;
    int intValue4 = 1111;
    /// <summary>
    /// Both lists mix CountedRecord and RecordBase entries, and ReadProperties replaces them
    /// wholesale with the reader's lists.
    /// </summary>
    List<RecordBase> records = new List<RecordBase>() { new CountedRecord(), new RecordBase(), new CountedRecord(), new RecordBase() };
    List<RecordBase> shortRecords = new List<RecordBase>() { new CountedRecord(), new RecordBase() };
    Category2 matrix = Category2.Identity;
    Matrix42 transform = Matrix42.Identity;
    /// <summary>
    /// Loading replaces both buffers with the reader's arrays, so their lengths afterwards come
    /// from the data, not these sizes.
    /// </summary>
    int[] intBuffer = new int[1000];
    float[] floatBuffer = new float[2000];
    short propertyCount = 10;

    public short PropertyCount { get => propertyCount; }

    public void SetPropertyCount(short value)
    {
        propertyCount = value;
    }

    public SettingsData()
    {

    }

    Matrix42 GetTransform()
    {
        var self = this;
        return self.transform;
    }

    void SetTransform(Matrix42 value)
    {
        transform = value;
    }

    public void WriteProperties(DataWriter writer)
    {
        // The property count goes ahead of all fields; ReadProperties handles it with LoadDepth
        // and never assigns propertyCount.
        TypeRegistry.ApplyDepth(writer, PropertyCount);
        writer.Write(intValue1);
        writer.Write(intValue2);
        writer.Write(intValue3);
        writer.Write(intValue4);
        writer.Write(records);
        writer.Write(shortRecords);
        writer.Write(matrix);
        writer.Write(GetTransform());
        writer.Write(intBuffer);
        writer.Write(floatBuffer);
    }

    public void ReadProperties(ISettingsReader reader)
    {
        TypeRegistry.LoadDepth(reader);
        intValue1 = reader.GetInt();
        intValue2 = reader.GetInt();
        intValue3 = reader.GetInt();
        intValue4 = reader.GetInt();
        records = reader.GetObjectList<RecordBase>();
        shortRecords = reader.GetObjectList<RecordBase>();
        matrix = reader.GetMatrix();
        SetTransform(reader.GetTransform());
        intBuffer = reader.GetIntArray();
        floatBuffer = reader.GetFloatArray();
    }
}
