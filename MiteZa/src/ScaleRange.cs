/// <summary>
/// Implicit surface that samples a volume mesher's field inside its inflated bounds.
/// </summary>
internal sealed class ScaleRange : ImplicitSurface
{
    public VolumeMesher Source;
    private BoundingBox3 bounds;
    private float offset;

    /// <summary>
    /// The sampling bounds are the mesher's box inflated by offset, and the same offset is
    /// subtracted from every sampled field value.
    /// </summary>
    public ScaleRange(VolumeMesher mesher, float offset)
    {
        Source = mesher;
        bounds = new BoundingBox3(mesher.Origin, mesher.Corner);
        bounds.Inflate(offset);
        this.offset = offset;
    }

    public override Vector32 GetMin()
    {
        // The minimum is Corner plus ThresholdValue times the diagonal (Corner minus Origin), and
        // GetMax is Origin minus that same product.
        return Source.Corner + ThresholdValue * (Source.Corner - Source.Origin);
    }

    public override Vector32 GetMax()
    {
        return Source.Origin - ThresholdValue * (Source.Corner - Source.Origin);
    }

    public override float Evaluate(ref Vector32 point)
    {
        // Points outside the inflated bounds get Source.FieldRange instead of a field sample.
        if (bounds.IntersectsRay(ref point))
        {
            return Source.SampleField(ref point) - offset;
        }
        return Source.FieldRange;
    }

    public override void Draw()
    {
        base.Draw();
    }
}
