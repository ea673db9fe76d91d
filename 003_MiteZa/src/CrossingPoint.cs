/// <summary>
/// A default instance has enable false. Copies are independent, so edits need reassignment.
/// </summary>
internal struct CrossingPoint
{
    public CrossingPoint(DoublePair value, bool enable)
    {
        this.enable = enable;
        this.Element = value;

    }
    public DoublePair Element;
    public bool enable;
}
