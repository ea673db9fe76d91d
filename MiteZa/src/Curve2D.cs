/// <summary>
/// One entry of an SLC file's sampling table: from MinZ upward the layers are LayerThickness
/// apart, drawn with the given line width compensation (all in millimetres).
/// </summary>
internal sealed class Curve2D
{
    public float MinZ;
    public float LayerThickness;
    public float LineWidthCompensation;
    public float Reserved;

    public Curve2D(float minZ, float layerThickness, float lineWidthCompensation, float reserved)
    {
        MinZ = minZ;
        LayerThickness = layerThickness;
        LineWidthCompensation = lineWidthCompensation;
        Reserved = reserved;
    }
}
