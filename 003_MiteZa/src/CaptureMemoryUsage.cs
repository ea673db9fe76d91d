using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class CaptureMemoryUsage : Layer
{
    public override void Dispose()
    {
    }

    public override long GetEstimatedSize()
    {
        List<Polygon> meshes = GetParts();
        // Eight bytes per vertex, doubled; 100 vertices estimate 1600 bytes.
        return meshes.Sum(mesh => mesh.Vertices.Count) * 8 * 2;
    }
}
