/// <summary>
/// Six tab choices for the support editor; Disk is 0 and therefore the default value.
/// </summary>
internal enum SupportEditorTab {
    Disk,
    MirrorDisk,
    Orientation,
    Tips,
    BasePlate,
    UnifyMesh,
}
