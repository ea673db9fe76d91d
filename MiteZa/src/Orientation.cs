/// <summary>
/// Turn direction of three points, as PolygonMath.GetTurnDirection returns it from the sign of
/// their cross product (positive: counter-clockwise, zero: collinear, negative: clockwise).
/// </summary>
internal enum Orientation
{
    Clockwise = -1,
    Collinear = 0,
    CounterClockwise = 1
}
