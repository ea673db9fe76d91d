using System.Linq;
using MiteZa.objects;

[FileType(MiteZa.io.FTypes.FSprueSingle)]
internal sealed class SprueSingle : AttachedLine, IPersistable
{
    public SprueSingle()
    {
    }

    public SprueSingle(StlModel parent, FAttachedObjectSettings settings, string name) : base(parent, settings, name, false)
    {
    }

    /// <summary>
    /// Base data is written only when TypeRegistry.IsValidating is false, but the depth record is always
    /// written, so readers must expect it either way.
    /// </summary>
    public new void WriteProperties(DataWriter writer)
    {
        if (!TypeRegistry.IsValidating)
        {
            base.WriteProperties(writer);
        }
        TypeRegistry.ApplyDepth(writer, PropertyCount);
    }

    /// <summary>
    /// Mirrors Serialize: base state is read only when TypeRegistry.IsValidating is false, and LoadDepth
    /// always runs last.
    /// </summary>
    public new void ReadProperties(ISettingsReader reader)
    {
        if (!TypeRegistry.IsValidating)
        {
            base.ReadProperties(reader);
        }
        TypeRegistry.LoadDepth(reader);
    }

    /// <summary>
    /// This type adds no properties of its own, so ApplyDepth gets zero.
    /// </summary>
    public short PropertyCount
    {
        get { return 0; }
    }

    public SprueSingle Clone()
    {
        return (SprueSingle)CreateClone();
    }

    /// <summary>
    /// The settings object is cloned so that the copy and the original never share one settings
    /// instance.
    /// </summary>
    protected override Part CreateClone()
    {
        SprueSingle sprue = (SprueSingle)base.CreateClone();
        sprue.SetSettings(GetSettings().Clone());
        return sprue;
    }

    /// <summary>
    /// Rebuilds the sprue from scratch as a single Middle link between a Begin node and an End
    /// node.
    /// </summary>
    public void BuildSprue(Vector32 hangingPoint, Vector32 normalHangingPoint)
    {
        // Clearing first keeps repeated builds from stacking extra nodes and links.
        ClearAll();
        FSprueSingleSettings settings = (FSprueSingleSettings)GetSettings();
        // The tip lies settings.Length away from the hanging point, in the direction given by Normalized
        // on the normal.
        var tip = hangingPoint + normalHangingPoint.Normalized() * settings.Length;

        var beginEdge = new TraceSegment(GetModel(), NodeKind2.Begin, hangingPoint, settings.DiameterBegin, 0f, NodeFlag.None, 1f);
        var endEdge = new TraceSegment(GetModel(), NodeKind2.End, tip, settings.DiameterEnd, 0f, NodeFlag.None, 1f);
        var middleEdge = new NodeLinkElement(LinkKind.Middle, beginEdge, endEdge, settings.DiameterMiddle, LineKind.Round);

        AddLink(middleEdge);
    }

    /// <summary>
    /// Needs BuildSprue to have run first, because it expects one Begin node, one End node and one
    /// Middle link to exist.
    /// </summary>
    public override void ApplySettings(FAttachedObjectSettings attachedObjectSettings)
    {
        FSprueSingleSettings s = (FSprueSingleSettings)attachedObjectSettings;
        // Stores the new settings before rescaling, so a later Clone copies the values now in use.
        SetSettings(s);
        GetItems().Where(j => j.GetKind() == NodeKind2.Begin).FirstOrDefault().Rescale(s.DiameterBegin, true);
        GetItems().Where(j => j.GetKind() == NodeKind2.End).FirstOrDefault().Rescale(s.DiameterEnd, false);
        GetLinks().Where(j => j.GetOwner() == LinkKind.Middle).FirstOrDefault().SetDimensionOffset(s.DiameterMiddle);
    }
}
