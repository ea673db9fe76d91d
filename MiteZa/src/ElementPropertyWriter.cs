/// <summary>
/// Sends a 4x4 matrix to the shader uniform at Index, declared as mat4. It returns at once when
/// Index is negative; otherwise it passes all sixteen elements row by row, with the transpose flag.
/// </summary>
internal sealed class ElementPropertyWriter : LabelledItem
{
    public ElementPropertyWriter(string name) : base(name, "mat4")
    {
    }

    public void WriteParameters(ref Matrix42 matrix, bool transpose)
    {
        if (Index < 0) return;
        GlApi api = AppBootstrap.GetDeviceService();
        api.GlUniformMatrix4(Index, transpose, matrix.M11(), matrix.M12(), matrix.M13(), matrix.M14(),
                matrix.M21(), matrix.M22(), matrix.M23(), matrix.M24(), matrix.M31(), matrix.M32(),
                matrix.M33(), matrix.M34(), matrix.M41(), matrix.M42(), matrix.M43(), matrix.M44());
    }
}
