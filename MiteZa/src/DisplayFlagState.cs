/// <summary>
/// Connection object carrying one public boolean flag set at construction.
/// </summary>
internal sealed class DisplayFlagState : ConnectionBase
{
    public DisplayFlagState(bool v)
    {
        Flag = v;
    }

    public bool Flag;
}
