namespace MiteZa.fcode.whitelabel_settings.axtra;

/// <summary>
/// One part file of an ERP job: the STL/SLC path, the label the imported part gets, its placement
/// as 16 matrix values (rows 0 to 3), and Done, set once a model with that file name is on the
/// platform.
/// </summary>
internal sealed class AxtraErpStlSlcFile
{
    public string Path { get; set; }

    public string Label { get; set; }

    public float[] Transform { get; set; }

    public bool Done { get; set; }

    /// <summary>
    /// The placement matrix; identity when Transform is missing or does not hold 16 values.
    /// </summary>
    public Matrix42 GetTransform()
    {
        Matrix42 matrix = Matrix42.Identity;
        if (Transform == null || Transform.Length != 16)
        {
            return matrix;
        }
        matrix.Row0 = new ColorValue(Transform[0], Transform[1], Transform[2], Transform[3]);
        matrix.Row1 = new ColorValue(Transform[4], Transform[5], Transform[6], Transform[7]);
        matrix.Row2 = new ColorValue(Transform[8], Transform[9], Transform[10], Transform[11]);
        matrix.Row3 = new ColorValue(Transform[12], Transform[13], Transform[14], Transform[15]);
        return matrix;
    }
}
