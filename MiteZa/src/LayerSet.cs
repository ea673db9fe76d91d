using System.Collections.Generic;

/// <summary>
/// Stages of a volume support outline: the base outline, the outline grown by the margin, the
/// grown outline shrunk by the whole and by half the wall thickness, and the infill segments.
/// </summary>
internal sealed class LayerSet
{
    public List<PolygonNode> polydata;
    public List<PolygonNode> margin_expanded;
    public List<PolygonNode> margin_expanded_for_render;
    public List<PolygonNode> margin_expanded_for_render_base;
    public List<PointPair3> polydata_infill;
    public List<PolygonNode> surfaces => polydata;
    public List<PolygonNode> polygons => margin_expanded;
    public List<PolygonNode> polygonInfills => margin_expanded_for_render;
    public List<PolygonNode> polygonInfillsGood => margin_expanded_for_render_base;
    public List<PointPair3> lines => polydata_infill;
}
