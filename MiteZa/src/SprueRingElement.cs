using System.Collections.Generic;
using System.Linq;
using MiteZa.objects;

/// <summary>
/// Sprüßring mit Maßlinien
/// </summary>
[FileType(MiteZa.io.FTypes.FSprueRing)]
sealed class SprueRingElement : AttachedLine, IPersistable
{
    /// <summary>
    /// A ring sprue on the model, named like the sprue ring tool.
    /// </summary>
    public SprueRingElement(StlModel model, FSprueRingSettings settings) : base(model, settings, ResourceStrings.LocalizedString2002(), false)
    {
    }

    public SprueRingElement()
    {
    }

    public new void WriteProperties(DataWriter writer)
    {
        // The base data is written only when suppression is off. The depth data is always written.
        if (!TypeRegistry.IsValidating)
            base.WriteProperties(writer);
        TypeRegistry.ApplyDepth(writer, PropertyCount);
    }

    public new void ReadProperties(ISettingsReader reader)
    {
        // This mirrors Serialize, so the reading order matches the writing order.
        if (!TypeRegistry.IsValidating)
            base.ReadProperties(reader);
        TypeRegistry.LoadDepth(reader);
    }

    public short PropertyCount { get { return 0; } }

    /// <summary>
    /// direkte Repräsentation
    /// </summary>
    public SprueRingElement CloneRing() { return (SprueRingElement)CreateClone(); }

    /// <summary>
    /// The settings are cloned, so the copy does not share its settings object with the original.
    /// </summary>
    protected override Part CreateClone() { SprueRingElement o = (SprueRingElement)base.CreateClone(); o.SetSettings(GetSettings().Clone()); return o; }

    /// <summary>
    /// Create Lines
    /// </summary>
    /// <param name="vertices"></param>
    public void BuildRingSegments(List<Vector32> vertices)
    {
        //erstmal alle löschen
        ClearAll();

        //Einstellungen holen
        FSprueRingSettings svef = (FSprueRingSettings)GetSettings();

        //halber Diameter
        float d = 0.5f * svef.RingOuterDiameter;

        //Mittelpunkt bestimmen
        Vector32 center = new Vector32(vertices.Average(a => a.X), vertices.Average(a => a.Y), vertices.Average(a => a.Z));

        List<TraceSegment> lst = new List<TraceSegment>();
        foreach (Vector32 item in vertices)
        {
            //Startpunkt
            TraceSegment tPoint = new TraceSegment(GetModel(), NodeKind2.DiameterHintTip, item, svef.DiameterObject, 0f, NodeFlag.None, 1f);

            //bestimme aus Richtung und halbem Diameter den VertexEnde
            Vector32 r5 = (item - center).Normalized() * d + center;
            TraceSegment tPoint_End = new TraceSegment(GetModel(), NodeKind2.DiameterHintBase, r5, svef.DiameterEnd, 0f, NodeFlag.None, 1f);

            //Endpunkt sammeln
            lst.Add(tPoint_End);

            NodeLinkElement line = new NodeLinkElement(LinkKind.Normal, tPoint, tPoint_End, -1f, LineKind.None);
            AddLink(line);
        }

        //die Gruppennummer
        {
            // A single dimension link spans all end points together and is anchored at the center.
            NodeLinkElement item = new NodeLinkElement(LinkKind.Dimension, lst, 5.0f, LineKind.MName, center);
            AddLink(item);
        }
    }

    /// <summary>
    /// setLine_Secondary Parameters
    /// </summary>
    /// <param name="settings"></param>
    public override void ApplySettings(FAttachedObjectSettings settings)
    {
        FSprueRingSettings lcSVEF = (FSprueRingSettings)settings;

        //übersetzen
        SetSettings(lcSVEF);

        //herausfinden der enthaltenen Groups
        List<TraceSegment> lstC1 = GetItems();
        //nur die Typen 1 selektieren und Durchmesser ändern
        foreach (var item in lstC1.Where(a => a.GetKind() == NodeKind2.DiameterHintTip))
        {
            // Tip nodes take DiameterObject, and base nodes take DiameterEnd, as in
            // BuildRingSegments.
            item.Rescale(lcSVEF.DiameterObject, true);
        }
        //nur die Typen 2 selektieren und Durchmesser ändern
        foreach (var item in GetItems().Where(a => a.GetKind() == NodeKind2.DiameterHintBase))
        {
            item.Rescale(lcSVEF.DiameterEnd, false);
        }
    }
}
