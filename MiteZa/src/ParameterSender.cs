/*
 * Uploads a 3x3 matrix to the "mat3" shader uniform named at construction. The nine elements are
 * passed row by row, with the transpose flag forwarded unchanged.
 */
using System;

internal sealed class ParameterSender : LabelledItem
{
    public ParameterSender(string name) : base(name, "mat3")
    {
    }

    public void SendParameters(ref Category2 matrix, bool transpose)
    {
        // When Index is negative, nothing is sent and the device service is not fetched.
        if (this.Index < 0)
        {
            return;
        }
        GlApi api = AppBootstrap.GetDeviceService();
        api.GlUniformMatrix3(this.Index, transpose, matrix.M11(), matrix.M12(), matrix.M13(), matrix.M21(), matrix.M22(), matrix.M23(), matrix.M31(), matrix.M32(), matrix.M33());
    }
}
