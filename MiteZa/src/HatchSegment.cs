/// <summary>
/// One hatch move of a sliced layer: from start to end, exposed (drawn) or a travel link, with the
/// row spacing it was generated at (used as the arc radius when smoothing row turns).
/// </summary>
internal sealed class HatchSegment
{
    private bool draw;
    private Vector64 start;
    private Vector64 end;
    private double spacing;

    /// <summary>Whether the segment is exposed; false for travel links.</summary>
    public bool IsDrawn() { return draw; }
    public void SetDrawn(bool value) { draw = value; }
    /// <summary>Start point.</summary>
    public Vector64 GetStart() { return start; }
    public void SetStart(Vector64 value) { start = value; }
    /// <summary>End point.</summary>
    public Vector64 GetEnd() { return end; }
    public void SetEnd(Vector64 value) { end = value; }
    /// <summary>Row spacing.</summary>
    public double GetSpacing() { return spacing; }
    public void SetSpacing(double value) { spacing = value; }
}
