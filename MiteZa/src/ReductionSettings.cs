/// <summary>
/// Holds mesh reduction options on top of PartSelector. The defaults are 30 percent, reduction on,
/// slice curves not kept, and 0.1 mm XY resolution.
/// </summary>
internal sealed class ReductionSettings : PartSelector
{
    [IntRange("ReducePct", null, 0, 99, 1, "%", false)]
    public int ReducePercent { get; set; } = 30;

    [BoolEditor("ReduceMesh", null)]
    public bool ReduceMesh { get; set; } = true;

    [BoolEditor("KeepSliceCurves", null)]
    public bool KeepSliceCurves { get; set; }

    [FloatOption("XyResolution", null, 0.05f, 0.1f, 0.01f, "mm")]
    public float XyResolution { get; set; } = 0.1f;
}
