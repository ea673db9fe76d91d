/// <summary>
/// Groups a buffer's active flag, start, length, and native base and end pointers as a
/// copied-by-value struct.
/// </summary>
public struct BufferDescriptor {
    public bool IsActive;
    public int Start;
    public int Length;
    public nint BasePointer;
    public nint EndPointer;
}
