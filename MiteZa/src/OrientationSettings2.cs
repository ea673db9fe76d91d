internal sealed class OrientationSettings2 : PartSelector
{
    /// <summary>Bounding box point</summary>
    [EnumOption("BoundingBoxPoint", null, typeof(MiteZa.fsettings.BoundingBoxSideLocation), true)]
    public MiteZa.fsettings.BoundingBoxSideLocation BoundingBoxPoint { get; set; }

    /// <summary>
    /// Align to Multiple of
    /// </summary>
    [IntRange("AlignToMultipleOfPixels", null, 1, 1000, 1, "pixels", false)]
    public int AlignToMultipleOfPixels { get; set; } = 10;
}
