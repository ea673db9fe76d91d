/// <summary>
/// Abstract named timed task for writing byte buffers, whole or from an offset, with a binary-mode
/// flag the constructor sets.
/// </summary>
public abstract class ByteWriterBase : TimedTask
{
    public bool isBinaryMode;

    public abstract void WriteBytes(byte[] buffer, int count);

    public abstract void WriteBytesRange(byte[] buffer, int offset, int count);

    public ByteWriterBase(string name, bool binaryMode) : base(name)
    {
        isBinaryMode = binaryMode;
    }
}
