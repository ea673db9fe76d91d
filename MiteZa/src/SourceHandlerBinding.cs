/// <summary>
/// Pairs a HelperTip with a Vector32 offset and moves the tip's anchor by it. Advance subtracts the
/// offset. Begin adds it back, except on its first call after construction, which only clears
/// Attached.
/// </summary>
internal sealed class SourceHandlerBinding : Timestamp, IProgressReporter
{
    private HelperTip source;
    private Vector32 handler;
    public bool Attached = true;

    public SourceHandlerBinding(
        HelperTip source,
        Vector32 handler)
    {
        SetSource(source);
        SetHandler(handler);
    }

    public HelperTip GetSource()
    {
        return source;
    }

    public void SetSource(HelperTip a)
    {
        source = a;
    }

    public Vector32 GetHandler()
    {
        return handler;
    }

    public void SetHandler(Vector32 a)
    {
        handler = a;
    }

    public void Begin()
    {
        if (!Attached)
        {
            GetSource().anchor += GetHandler();
        }
        Attached = false;
    }

    public void Advance()
    {
        GetSource().anchor -= GetHandler();
    }

    /// <summary>
    /// For example, Begin, Advance, Complete leaves the anchor where it started: no change, then
    /// minus the offset, then plus the offset.
    /// </summary>
    public void Complete()
    {
        Begin();
    }

    public string GetStatusText()
    {
        return StringPool.GetString(313783992) + GetHandler();
    }
}
