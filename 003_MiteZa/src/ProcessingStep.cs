/// <summary>
/// Processing steps named in this enum.
/// </summary>
internal enum ProcessingStep {
    Disk,
    MirrorDisk,
    Orientation,
    Tips,
    BasePlate,
    UnifyMesh,
}
