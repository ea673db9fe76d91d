/// <summary>
/// Result of a 2-D segment/segment test: the meeting point, the fractions along both segments and
/// which endpoints it falls on.
/// </summary>
internal struct SegmentIntersection
{
    public Vector2 Point;
    public bool Intersects;
    public double ParamA;
    public double ParamB;
    public double CameraAngleY;
    public double CameraPositionX;
    public double CameraPositionY;
    public bool Overlapping;
    public bool AtStartA;
    public bool AtEndA;
    public bool AtStartB;
    public bool AtEndB;
}
