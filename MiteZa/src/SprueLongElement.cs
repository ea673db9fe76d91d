/*
 * Models a straight long sprue on an StlModel as a chain of nodes joined by links. BuildSegments
 * replaces the chain: the two end nodes use DiameterObject and the inner nodes use DiameterMiddle.
 * ApplySettings stores new settings and resizes the existing nodes by kind without rebuilding
 * them. When saving and loading, the base properties are written or read first unless
 * TypeRegistry.SkipBase is set, and then the depth record follows.
 */
using MiteZa.objects;
using System.Collections.Generic;
using System.Linq;

[FileType(MiteZa.io.FTypes.FSprueLong)]
internal sealed class SprueLongElement : AttachedLine, IPersistable
{
    /// <summary>
    /// A long sprue on the model, named like the long sprue tool (CurveCommand).
    /// </summary>
    public SprueLongElement(StlModel model, FSprueLongSettings settings) : base(model, settings, ResourceStrings.LocalizedString1972(), false)
    {
    }

    public SprueLongElement()
    {
    }

    public new void WriteProperties(DataWriter writer)
    {
        if (!TypeRegistry.SkipBase)
        {
            base.WriteProperties(writer);
        }
        // PropertyCount is 0 because this class adds no saved fields beyond those of its base.
        TypeRegistry.ApplyDepth(writer, PropertyCount);
    }

    public new void ReadProperties(ISettingsReader reader)
    {
        if (!TypeRegistry.SkipBase)
        {
            base.ReadProperties(reader);
        }
        // Must mirror the write order (base first, then depth), or loading will misread the
        // stream.
        TypeRegistry.LoadDepth(reader);
    }

    public short PropertyCount
    {
        get { return 0; }
    }

    public SprueLongElement CloneSprue()
    {
        return (SprueLongElement)CreateClone();
    }

    protected override Part CreateClone()
    {
        SprueLongElement copy = (SprueLongElement)base.CreateClone();
        // Gives the copy a clone of the settings rather than this element's settings object.
        copy.SetSettings(GetSettings().Clone());
        return copy;
    }

    public void BuildSegments(Vector32 a, Vector32 b, int segemnts)
    {
        // Clears the existing chain first, so calling this again replaces the chain instead of
        // adding to it.
        ClearAll();

        int i;

        FSprueLongSettings settings = (FSprueLongSettings)GetSettings();

        Vector32 help = (b - a).Normalize();
        // Example: a=(0,0,0), b=(10,0,0), segemnts=2 gives step length 5, nodes at x=0, 5, 10, and
        // links 0–1 and 1–2.
        float length = (b - a).Length() / segemnts;

        List<TraceSegment> nodes = new List<TraceSegment>();

        TraceSegment node;

        for (i = 0; i < segemnts + 1; i++)
        {
            // Only the first and last nodes are Extern; every inner node is Intern.
            if (i == 0 || i == segemnts)
            {
                node = new TraceSegment(GetModel(), NodeKind2.Extern, a + i * help * length, settings.DiameterObject, 0f, NodeFlag.Axisnorth, 1f);
            }
            else
            {
                node = new TraceSegment(GetModel(), NodeKind2.Intern, a + i * help * length, settings.DiameterMiddle, 0f, NodeFlag.Axisnorth, 1f);
            }
            nodes.Add(node);
        }
        for (i = 0; i < nodes.Count() - 1; i++)
        {
            var linie = new NodeLinkElement(LinkKind.Inpolytherm, nodes[i], nodes[i + 1], -1f, LineKind.Standard);
            AddLink(linie);
        }
    }

    public override void ApplySettings(FAttachedObjectSettings setting_object)
    {
        FSprueLongSettings setting = (FSprueLongSettings)setting_object;

        SetSettings(setting);

        // End nodes are resized with true and inner nodes with false, each to its own diameter.
        var Extern_Nodes = GetItems().Where(by => by.GetKind() == NodeKind2.Extern);

        foreach (var node in Extern_Nodes)
        {
            node.Rescale(setting.DiameterObject, true);
        }

        foreach (var node in GetItems().Where(by => by.GetKind() == NodeKind2.Intern))
        {
            node.Rescale(setting.DiameterMiddle, false);
        }
    }
}
