/*
 * Builds and updates a branched sprue: every input point links to one shared junction node, and
 * one middle link runs from the junction to an end node, with diameters taken from
 * FSprueMultiSettings. BuildSprue creates this geometry. ApplySettings later finds the existing
 * nodes by kind and the middle link by owner, and resizes them, so it needs BuildSprue to have run
 * first.
 */
using MiteZa.objects;
using System;
using System.Collections.Generic;
using System.Linq;

[FileType(MiteZa.io.FTypes.FSprueMulti)]
internal sealed class MultiSprue : AttachedLine, IPersistable
{
    public new void WriteProperties(DataWriter data)
    {
        // Base properties are written only when not validating, but the depth record with
        // PropertyCount is written in both cases.
        if (!TypeRegistry.IsValidating) { base.WriteProperties(data); } { TypeRegistry.ApplyDepth(data, PropertyCount); }
    }
    public new void ReadProperties(ISettingsReader data)
    {
        if (!TypeRegistry.IsValidating) { base.ReadProperties(data); } { TypeRegistry.LoadDepth(data); }
    }
    public short PropertyCount { get { return 0; } }
    /// <summary>
    /// Goes through CreateClone, so the copy also gets its own settings.
    /// </summary>
    public MultiSprue Duplicate()
    {
        MultiSprue obj = this;
        MultiSprue copy = (MultiSprue)obj.CreateClone();
        return copy;
    }

    protected override Part CreateClone()
    {
        MultiSprue copy = (MultiSprue)base.CreateClone();
        // Gives the copy the result of Clone() on the settings, not the original's settings
        // object.
        copy.SetSettings(GetSettings().Clone());
        return copy;
    }

    public void BuildSprue(List<Vector32> listIn, List<Vector32> listOut)
    {
        ClearAll();
        FSprueMultiSettings settings = (FSprueMultiSettings)GetSettings();
        // LINQ Average throws on an empty sequence, so listIn and listOut must each hold at least
        // one point.
        var avgInX = listIn.Average(p => p.X);
        var avgInY = listIn.Average(p => p.Y);
        var avgInZ = listIn.Average(p => p.Z);
        var avgIn = new Vector32(avgInX, avgInY, avgInZ);
        listOut.ForEach(p => p.Normalize());
        var avgOutPrime = new Vector32(
            listOut.Average(p => p.X),
            listOut.Average(p => p.Y),
            listOut.Average(p => p.Z)
        );

        // Example: avgIn (0,0,0), averaged direction (0,0,1), DistanceJunction 5 and Length 10
        // give a junction at (0,0,5) and an end at (0,0,15).
        var junction = avgIn + (avgOutPrime * settings.DistanceJunction);
        var end = junction + (avgOutPrime * settings.Length);
        var junctionPoint = new TraceSegment(this.GetModel(), NodeKind2.Position, junction, settings.DiameterJunction, 0f, NodeFlag.Sprue, 1f);
        // Each input node links to the same junction instance.
        for (int i = 0; i < listIn.Count; i++)
        {
            var inPoint = new TraceSegment(this.GetModel(), NodeKind2.Sprue, listIn[i], settings.DiameterObject, 0f, NodeFlag.Sprue, 1f);
            var line = new NodeLinkElement(LinkKind.Object, inPoint, junctionPoint, -1f, LineKind.Normal);
            this.AddLink(line);
        }

        var endPoint = new TraceSegment(this.GetModel(), NodeKind2.End, end, settings.DiameterEnd, 0f, NodeFlag.Sprue, 1f);
        var outline = new NodeLinkElement(LinkKind.End, junctionPoint, endPoint, settings.DiameterMiddle, LineKind.Middle);
        this.AddLink(outline);
    }

    public override void ApplySettings(FAttachedObjectSettings s)
    {
        FSprueMultiSettings settings = (FSprueMultiSettings)s;
        this.SetSettings(settings);

        var objectPoints = this.GetItems().Where(p => p.GetKind() == NodeKind2.Sprue);
        foreach (var o in objectPoints)
        {
            o.Rescale(settings.DiameterObject, true);
        }

        // FirstOrDefault returns null if BuildSprue never created a junction.
        var juncPoint = this.GetItems().Where(p => p.GetKind() == NodeKind2.Position).FirstOrDefault();
        juncPoint.Rescale(settings.DiameterJunction, false);

        var outline = this.GetLinks().Where(p => p.GetOwner() == LinkKind.End).FirstOrDefault();
        outline.SetDimensionOffset(settings.DiameterMiddle);

        var endPoint = this.GetItems().Where(p => p.GetKind() == NodeKind2.End).FirstOrDefault();
        endPoint.Rescale(settings.DiameterEnd, false);
    }
}
