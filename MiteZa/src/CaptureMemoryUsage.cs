/*
 * Layer whose size estimate is 16 bytes per vertex across all parts, so 300 vertices give 4800;
 * disposal does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class CaptureMemoryUsage : Layer
{
    public CaptureMemoryUsage(int layerNr, float zMm, float tMm, string name = null) : base(layerNr, zMm, tMm, name)
    {
    }

    public override void Dispose()
    {
    }

    public override long GetEstimatedSize()
    {
        List<Polygon> meshes = GetParts();
        return meshes.Sum(mesh => mesh.Vertices.Count) * 8 * 2;
    }
}
