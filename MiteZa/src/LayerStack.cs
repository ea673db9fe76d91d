using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

/// <summary>
/// One layer of the SLA (laser) G-code export: the layer's slice polygons turned into one
/// SlicedLayer per outline (with its holes), which then get wall shells, top/bottom skin, infill
/// hatching and finally their G-code moves. Outlines that do not belong to a model (supports) use
/// the support offsets and are marked hidden, so GCodeExporter.SkipSupports can leave them out.
/// </summary>
internal sealed class LayerStack
{
    private readonly List<Polygon> parts;
    private readonly float zTop;
    private readonly float thickness;
    private readonly List<float> offsets;
    private readonly List<float> offsetsSupports;
    private readonly float spotSize;
    private readonly int layerNr;
    private List<SlicedLayer> layers = new List<SlicedLayer>();

    public LayerStack(List<Polygon> parts, float zTop, float thickness, List<float> offsets, List<float> offsetsSupports, float spotSize, int layerNr)
    {
        this.parts = parts ?? new List<Polygon>();
        this.zTop = zTop;
        this.thickness = thickness;
        this.offsets = offsets;
        this.offsetsSupports = offsetsSupports;
        this.spotSize = spotSize;
        this.layerNr = layerNr;
    }

    /// <summary>
    /// The sliced outlines of this layer.
    /// </summary>
    public List<SlicedLayer> GetLayers()
    {
        return layers;
    }

    public float GetThickness()
    {
        return thickness;
    }

    /// <summary>
    /// Builds one SlicedLayer per outer outline; each hole goes to the outline of the same parent
    /// that contains its first vertex.
    /// </summary>
    public void Slice()
    {
        HashSet<Guid> modelIds = new HashSet<Guid>(PrintSession.Models.Select(model => model.Id));
        List<Polygon> outlines = parts.Where(p => !p.IsHole && p.Vertices != null && p.Vertices.Count > 2).ToList();
        List<Polygon> holes = parts.Where(p => p.IsHole && p.Vertices != null && p.Vertices.Count > 2).ToList();
        List<SlicedLayer> result = new List<SlicedLayer>();
        foreach (Polygon outline in outlines)
        {
            bool support = !modelIds.Contains(outline.GetParentId());
            SlicedLayer layer = new SlicedLayer(outline.Vertices.ToList(), support ? offsetsSupports : offsets, spotSize, zTop, layerNr, outline.GetParentId(), support);
            foreach (Polygon hole in holes.Where(h => h.GetParentId() == outline.GetParentId()).ToList())
            {
                if (GeometryHelpers.ClassifyPointInPolygon(outline.Vertices, hole.Vertices[0]) == 'i')
                {
                    layer.GetHoles().Add(hole.Vertices.ToList());
                    holes.Remove(hole);
                }
            }
            result.Add(layer);
        }
        layers = result;
    }

    /// <summary>
    /// Offsets the wall shells of every outline.
    /// </summary>
    public void BuildOffsets()
    {
        foreach (SlicedLayer layer in layers)
        {
            layer.GenerateWallShells();
        }
    }

    /// <summary>
    /// The first layer is solid: its whole inside becomes bottom skin.
    /// </summary>
    public void MarkBottomLayer()
    {
        MarkSolid();
    }

    /// <summary>
    /// The last layer is solid: its whole inside becomes top skin.
    /// </summary>
    public void MarkTopLayer()
    {
        MarkSolid();
    }

    private void MarkSolid()
    {
        foreach (SlicedLayer layer in layers)
        {
            layer.SetIsMarked(true);
            List<List<Vector64>>[] shells = layer.GetWallShells();
            if (shells.Length > 0)
            {
                layer.GetSkinRegions().AddRange(shells[shells.Length - 1]);
            }
        }
    }

    /// <summary>
    /// Collects the skin regions of every outline against the layers above and below.
    /// </summary>
    public void BuildInfill(LayerStack above, LayerStack below)
    {
        foreach (SlicedLayer layer in layers)
        {
            layer.ComputeSkinRegions(above, below);
        }
    }

    /// <summary>
    /// Builds the infill and skin hatching of every outline.
    /// </summary>
    public void BuildPaths()
    {
        foreach (SlicedLayer layer in layers)
        {
            layer.ComputeInnerSkin();
            layer.ComputeInfill();
            layer.ComputeSkinHatch();
        }
    }

    /// <summary>
    /// Orders the outlines for writing: nearest first contour point next, starting from the
    /// origin, to keep the travel moves short. layerCount is the number of layers of the job; it
    /// does not change the order.
    /// </summary>
    public void SortPaths(int layerCount)
    {
        List<SlicedLayer> remaining = layers.Where(l => l.GetOuterContour().Count > 0).ToList();
        List<SlicedLayer> sorted = layers.Where(l => l.GetOuterContour().Count == 0).ToList();
        Vector64 position = Vector64.Zero;
        while (remaining.Count > 0)
        {
            SlicedLayer next = remaining.OrderBy(l => (l.GetOuterContour()[0] - position).LengthSquared()).First();
            remaining.Remove(next);
            sorted.Add(next);
            position = next.GetOuterContour()[0];
        }
        layers = sorted;
    }

    /// <summary>
    /// Writes the moves of every outline in order.
    /// </summary>
    public void WriteGCode(StreamWriter writer)
    {
        foreach (SlicedLayer layer in layers)
        {
            layer.WriteLayer(writer);
        }
    }
}
