/// <summary>
/// A default instance has IsEntering false. Copies are independent, so edits need reassignment.
/// </summary>
internal struct CrossingPoint
{
    public CrossingPoint(DoublePair value, bool enable)
    {
        this.IsEntering = enable;
        this.Polar = value;

    }
    public DoublePair Polar;
    public bool IsEntering;
}
