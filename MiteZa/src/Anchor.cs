/// <summary>
/// Placement choices: Manual, then nine corner, edge-middle and centre positions; Manual is 0 and
/// so the default value.
/// </summary>
internal enum Anchor
{
    Manual,
    BottomLeft,
    BottomMid,
    BottomRight,
    TopLeft,
    TopMid,
    TopRight,
    RightMid,
    LeftMid,
    MidMid
}
