/*
 * Copies a support point's world position, world direction and point type into flat float and int
 * properties, each tagged with a localization key. GetVariables builds a new empty list on every
 * call, so no entries are exposed through it.
 */
using System.Collections.Generic;

[LocalizedText("Support point")]
internal sealed class SupportPoint2 : IVariableProvider
{
    private float x;
    private float y;
    private float z;
    private float nx;
    private float ny;
    private float nz;
    private int pointType;

    public SupportPoint2(SupportPoint a)
    {
        this.X = a.WorldPosition.X;
        this.Y = a.WorldPosition.Y;
        this.Z = a.WorldPosition.Z;
        this.nX = a.WorldDirection.X;
        this.nY = a.WorldDirection.Y;
        this.nZ = a.WorldDirection.Z;
        // The point type is kept as the integer value of its enum, not as the enum itself.
        this.PointType = (int)a.PointType;
    }

    [LocalizedKey("X")]
    public float X { get => x; set => x = value; }
    [LocalizedKey("Y")]
    public float Y { get => y; set => y = value; }
    [LocalizedKey("Z")]
    public float Z { get => z; set => z = value; }
    [LocalizedKey("nX")]
    public float nX { get => nx; set => nx = value; }
    [LocalizedKey("nY")]
    public float nY { get => ny; set => ny = value; }
    [LocalizedKey("nZ")]
    public float nZ { get => nz; set => nz = value; }
    [LocalizedKey("pointType")]
    public int PointType { get => pointType; set => pointType = value; }


    public List<ConfigEntry> GetVariables()
    {
        List<ConfigEntry> resultList = new List<ConfigEntry>();

        return resultList;
    }
}
