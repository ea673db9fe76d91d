/// <summary>
/// Plain mutable value type holding an enabled flag, two integers, and native-sized base address
/// and extent, with no behavior.
/// </summary>
public struct RegionDescriptor
{
    public bool IsEnabled;
    public int FirstValue;
    public int SecondValue;
    public nint BaseAddress;
    public nint Extent;
}
