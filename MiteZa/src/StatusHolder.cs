/*
 * Carries an error flag, a message, two meshes and a list of triangles. SetMessage also sets
 * HasError, so recording any message marks an error.
 */
using System.Collections.Generic;

internal sealed class StatusHolder
{
    public bool HasError;
    public ConnectedMesh Primary;
    public ConnectedMesh Secondary;
    public string Message = string.Empty;
    public List<Triangle2> Entries = new List<Triangle2>();

    public void Refresh()
    {
        DebugDraw.FlushAll();
    }

    public void SetMessage(string message)
    {
        HasError = true;
        Message = message;
    }
}
