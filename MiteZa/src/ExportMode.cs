/// <summary>
/// How many printer profiles a slice export writes: one, the same profile for two materials, or
/// two different profiles (SliceExportJob picks Double or Triple from the material profile).
/// </summary>
internal enum ExportMode
{
    Single,
    Double,
    Triple
}
