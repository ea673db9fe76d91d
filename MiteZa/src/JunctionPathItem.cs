/*
 * Builds and later re-sizes a bar of linked nodes attached to a model. BuildJunctions takes a list
 * of points and a list of tangents. It places a junction node for each point along a straight
 * segment between two offset endpoints, ties each point's object node to its junction, chains the
 * junctions with bar links, and adds one end node beyond the first junction. ApplySettings then
 * updates sizes on the existing nodes and end link without rebuilding positions.
 */
using System.Collections.Generic;
using System.Linq;

[FileType(MiteZa.io.FTypes.FSprueBar)] internal sealed class JunctionPathItem : AttachedLine, IPersistable {
    /// <summary>
    /// A bar sprue on the model, named like the sprue bar tool.
    /// </summary>
    public JunctionPathItem(MiteZa.objects.StlModel model, MiteZa.objects.FSprueBarSettings settings) : base(model, settings, ResourceStrings.LocalizedString1932(), false) {
        }
    public JunctionPathItem() {
        }
    public new void WriteProperties(DataWriter writer) {
        // While validating, base properties are skipped but the depth step still runs.
        // ReadProperties keeps the same order so reads match writes.
        if (!TypeRegistry.IsValidating)
            base.WriteProperties(writer);
        TypeRegistry.ApplyDepth(writer, PropertyCount);
        }
    public new void ReadProperties(ISettingsReader reader) {
        if (!TypeRegistry.IsValidating)
            base.ReadProperties(reader);
        TypeRegistry.LoadDepth(reader);
        }
    /// <summary>
    /// Hides the base count; zero is what ApplyDepth receives, so this type adds no properties of
    /// its own.
    /// </summary>
    public new short PropertyCount { get { return 0; } }
    public JunctionPathItem CloneTyped() { return ((JunctionPathItem)this.CreateClone()); }
    /// <summary>
    /// The clone gets the result of Clone() on the settings rather than this instance's settings
    /// reference.
    /// </summary>
    protected override Part CreateClone() { JunctionPathItem ret = ((JunctionPathItem)base.CreateClone()); ret.SetSettings(this.GetSettings().Clone()); return ret; }
    /// <summary>
    /// Both lists must be non-empty, since First() and Last() are called on each. Only the first
    /// and last tangents are used. ClearAll drops earlier nodes, so calling this again rebuilds
    /// from scratch.
    /// </summary>
    public void BuildJunctions(System.Collections.Generic.List<Vector32> lServicePoints, System.Collections.Generic.List<Vector32> lServiceTangents) {
        this.ClearAll();
        int i;
        MiteZa.objects.FSprueBarSettings settings = ((MiteZa.objects.FSprueBarSettings)this.GetSettings());

        // point
        Vector32 dxdDeviceJunction = lServicePoints.First() + lServiceTangents.First() * settings.DistanceJunction;
        Vector32 dxdBodyJunction = lServicePoints.Last() + lServiceTangents.Last() * settings.DistanceJunction;

        List<TraceSegment> lBody = new List<TraceSegment>();
        Vector32 p;

        List<TraceSegment> lJunction = new List<TraceSegment>();

        for (int i_ = 0; i_ < lServicePoints.Count; i_++) {
            // Middle points are projected onto the segment between the two junction endpoints. The
            // first and last points are pinned to those endpoints. With a single point, both
            // checks match and the body junction wins.
            p = GeometryMath.ClosestPointOnSegment(dxdDeviceJunction, dxdBodyJunction, lServicePoints[i_]);
            if (i_ == 0)
                p = dxdDeviceJunction;
            if (i_ == lServicePoints.Count - 1)
                p = dxdBodyJunction;
            lBody.Add(new TraceSegment(this.GetModel(), NodeKind2.Junction, p, settings.DiameterJunction, 0f, NodeFlag.None, 1f));
            lJunction.Add(new TraceSegment(this.GetModel(), NodeKind2.Object, lServicePoints[i_], settings.DiameterObject, 0f, NodeFlag.None, 1f));
            }
        NodeLinkElement day;
        NodeLinkElement day_;
        // With n points this adds n Attach links and n-1 Bar links joining neighbouring junctions.
        for (i = 0; i < lServicePoints.Count; i++) {
            day = new NodeLinkElement(LinkKind.Attach, lJunction[i], lBody[i], -1f, LineKind.Normal);
            this.AddLink(day);
            if (i < lServicePoints.Count - 1) {
                day_ = new NodeLinkElement(LinkKind.Bar, lBody[i], lBody[i + 1], -1f, LineKind.Normal);
                this.AddLink(day_);
                }
            }

        // Last point with custom Radius
        Vector32 pEnd = dxdDeviceJunction + (dxdDeviceJunction - dxdBodyJunction).Normalized() * settings.Length;
        TraceSegment p7last = new TraceSegment(this.GetModel(), NodeKind2.End, pEnd, settings.DiameterJunction, 0f, NodeFlag.None, 1f);
        // Only this link gets a real dimension (DiameterMiddle) and CustomRadius; the others pass
        // -1f.
        NodeLinkElement dayLast = new NodeLinkElement(LinkKind.End, lBody[0], p7last, settings.DiameterMiddle, LineKind.CustomRadius);
        this.AddLink(dayLast);
        }

    public override void ApplySettings(MiteZa.objects.FAttachedObjectSettings newSettings) {
        MiteZa.objects.FSprueBarSettings settings = ((MiteZa.objects.FSprueBarSettings)newSettings);
        this.SetSettings(settings);
        foreach (TraceSegment p in this.GetItems().Where((TraceSegment node) => { return node.GetKind() == NodeKind2.Object; })) {
            p.Rescale(settings.DiameterObject, true);
            }

        foreach (TraceSegment p in this.GetItems().Where((TraceSegment node) => { return node.GetKind() == NodeKind2.Junction; })) {
            p.Rescale(settings.DiameterJunction, false);
            }

        // Requires BuildJunctions to have run, because the FirstOrDefault result is used directly.
        this.GetLinks().Where(day => { return day.GetOwner() == LinkKind.End; }).FirstOrDefault().SetDimensionOffset(settings.DiameterMiddle);

        // The end node was built at DiameterJunction; from here on it takes DiameterEnd.
        this.GetItems().Where(node => node.GetKind() == NodeKind2.End).FirstOrDefault().Rescale(settings.DiameterEnd, false);
        }
    }
