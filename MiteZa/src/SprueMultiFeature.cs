/*
 * Builds a multi-point sprue from nodes and links, rescales it when settings change, and saves and
 * loads it. BuildSprueGeometry clears earlier geometry and gives each input point its own
 * junction, offset along that point's direction. It averages those junctions and directions to
 * place one shared second junction and an end node. ApplySettings finds the built nodes and the
 * middle link by kind and resizes them, so it depends on the layout that BuildSprueGeometry
 * creates.
 */
using System.Collections.Generic;
using System.Linq;

using MiteZa.io;
using MiteZa.objects;


[FileType(FTypes.FSprueMulti2)]
sealed class SprueMultiFeature : AttachedLine, IPersistable
{
    /// <summary>
    /// Named after the command that places it, as the bar and ring sprues are.
    /// </summary>
    public SprueMultiFeature(StlModel model, FSprueMulti2Settings settings) : base(model, settings, ResourceStrings.LocalizedString1992(), false)
    {
    }

    public SprueMultiFeature()
    {
    }

    /// <summary>
    /// Writes base data only when the registry does not skip it, then the depth marker with this
    /// class's count. ReadProperties reads in the same order, so the two must stay in step.
    /// </summary>
    public new void WriteProperties(DataWriter writer)
    {
        if (!TypeRegistry.SkipBaseData)
        {
            base.WriteProperties(writer);
        }
        TypeRegistry.ApplyDepth(writer, PropertyCount);
    }

    public new void ReadProperties(ISettingsReader reader)
    {
        if (!TypeRegistry.SkipBaseData)
        {
            base.ReadProperties(reader);
        }
        TypeRegistry.LoadDepth(reader);
    }

    /// <summary>
    /// Zero because this class writes no fields of its own beyond the base data.
    /// </summary>
    public short PropertyCount => 0;

    public SprueMultiFeature CopyFeature()
    {
        var o = (SprueMultiFeature)CreateClone();
        return o;
    }

    protected override Part CreateClone()
    {
        var o = (SprueMultiFeature)base.CreateClone();

        // Gives the copy the result of Clone instead of the original's settings reference.
        o.SetSettings(GetSettings().Clone());

        return o;
    }

    public void BuildSprueGeometry(List<Vector32> points, List<Vector32> directions)
    {
        // Clears the earlier geometry so that a rebuild does not add nodes on top of the old ones.
        ClearAll();

        var settings = (FSprueMulti2Settings)GetSettings();

        directions.ForEach(v => v.Normalize());

        var junctions = new List<Vector32>();
        for (var i = 0; i < points.Count; i++)
        {
            // Pairs points and directions by index, so directions needs at least as many entries
            // as points. For example, point (0,0,0) with direction (0,0,1) and DistanceJunction 2
            // gives a junction at (0,0,2).
            junctions.Add(new Vector32(points[i] + settings.DistanceJunction * directions[i]));
        }

        // Berechnung der Mittelwerte der X, Y und Z-Koordinate
        var avg = new Vector32(junctions.Average(v => v.X), junctions.Average(v => v.Y), junctions.Average(v => v.Z));
        // Averages the raw direction values: (0,0,1) and (1,0,0) give (0.5,0,0.5). An empty points
        // list makes Average throw.
        var avgDirection = new Vector32(directions.Average(v => v.X), directions.Average(v => v.Y), directions.Average(v => v.Z));

        var junction2 = avg + avgDirection * settings.DistanceJunction2;
        var end = junction2 + avgDirection * settings.Length;

        // Every per-point junction link ends at this one shared node.
        var torusJunction2 = new TraceSegment(GetModel(), NodeKind2.Junction2, junction2, settings.DiameterJunction2, 0F, NodeFlag.None, 1);

        for (var i = 0; i < points.Count; i++)
        {
            var torusObject = new TraceSegment(GetModel(), NodeKind2.Object, points[i], settings.DiameterObject, 0F, NodeFlag.None, 1);
            var torusJuntion = new TraceSegment(GetModel(), NodeKind2.Junction, junctions[i], settings.DiameterJunction, 0F, NodeFlag.None, 1);

            var cylinderJunction = new NodeLinkElement(LinkKind.ObjectJunction, torusObject, torusJuntion, -1, LineKind.Connector);
            AddLink(cylinderJunction);

            var cylinderJunction2 = new NodeLinkElement(LinkKind.JunctionJunction2, torusJuntion, torusJunction2, -1, LineKind.Connector);
            AddLink(cylinderJunction2);
        }

        var toursEnd = new TraceSegment(GetModel(), NodeKind2.End, end, settings.DiameterEnd, 0F, NodeFlag.None, 1);

        // This is the only link sized from settings, and ApplySettings later updates it through
        // SetDimensionOffset.
        var cylinderMiddle = new NodeLinkElement(LinkKind.Middle, torusJunction2, toursEnd, settings.DiameterMiddle, LineKind.Cylinder);
        AddLink(cylinderMiddle);
    }

    public override void ApplySettings(FAttachedObjectSettings settings)
    {
        var d = (FSprueMulti2Settings)settings;
        SetSettings(d);

        // Primitive werden auf die Durchmesser aus den Einstellungen gesetzt.

        foreach (var item in GetItems().Where(n => n.GetKind() == NodeKind2.Object))
        {
            item.Rescale(d.DiameterObject, true);
        }

        foreach (var item in GetItems().Where(n => n.GetKind() == NodeKind2.Junction))
        {
            item.Rescale(d.DiameterJunction, false);
        }

        // Expects exactly the one Junction2 node that BuildSprueGeometry creates.
        GetItems().Where(n => n.GetKind() == NodeKind2.Junction2).FirstOrDefault().Rescale(d.DiameterJunction2, false);

        GetLinks().Where(l => l.GetOwner() == LinkKind.Middle).FirstOrDefault().SetDimensionOffset(d.DiameterMiddle);

        GetItems().Where(n => n.GetKind() == NodeKind2.End).FirstOrDefault().Rescale(d.DiameterEnd, false);
    }
}
