/*
 * Builds a star of cylinder links running from a set of points to one node at their average
 * position, and keeps its diameters in step with FSprueStarInternalSettings. BuildDiameterLayout
 * creates the geometry, ApplySettings later rescales it in place, and BuildModel copies it with
 * its own settings. Persistence depends on TypeRegistry.IsValidating.
 */
using MiteZa.io;
using MiteZa.objects;
using System.Collections.Generic;
using System.Linq;

[FileType(FTypes.FSprueStarInternal)]
internal sealed class SprueStarBuilder : AttachedLine, IPersistable
{

    #region Methods - Public

    /// <summary>
    /// A star sprue on the model, named like the sprue star tool.
    /// </summary>
    public SprueStarBuilder(StlModel model, FSprueStarInternalSettings settings) : base(model, settings, ResourceStrings.LocalizedString1962(), false)
    {
    }

    public SprueStarBuilder()
    {
    }

    public new void WriteProperties(DataWriter a)
    {
        // When TypeRegistry.IsValidating is set, base data is skipped, but the depth is always written.
        if (!TypeRegistry.IsValidating)
            base.WriteProperties(a);
        TypeRegistry.ApplyDepth(a, PropertyCount);
    }
    public void ReadProperties(ISettingsReader a)
    {
        if (!TypeRegistry.IsValidating)
            base.ReadProperties(a);
        // This mirrors WriteProperties, so data only reads back correctly when both sides see the
        // same IsValidating value.
        TypeRegistry.LoadDepth(a);
    }

    #endregion

    #region Propreties

    public short PropertyCount => 0;

    #endregion

    #region Methods

    public SprueStarBuilder BuildModel()
    {
        return (SprueStarBuilder)this.CreateClone();
    }

    protected override Part CreateClone()
    {
        var attachedobject = (SprueStarBuilder)base.CreateClone();
        // The copy receives the result of Clone() on this part's settings rather than the same
        // settings reference.
        attachedobject.SetSettings(GetSettings().Clone());
        return attachedobject;
    }

    public void BuildDiameterLayout(List<Vector32> listgeometry)
    {
        ClearAll();
        var setting = (FSprueStarInternalSettings)GetSettings();
        // The hub is the per-axis average: points (0,0,0) and (2,4,6) give (1,2,3). An empty list
        // makes Average throw, after ClearAll has already removed the old items.
        var vc = new Vector32(listgeometry.Average(io => io.X), listgeometry.Average(io => io.Y), listgeometry.Average(io => io.Z));
        var fly = new TraceSegment(GetModel(), NodeKind2.mid, vc, setting.DiameterJoint, 0, NodeFlag.xyz, 1);
        foreach (var item in listgeometry)
        {
            // Each input point becomes its own node sized by DiameterObject and is joined to the
            // shared hub by a cyl link of DiameterMiddle.
            var cross = new TraceSegment(GetModel(), NodeKind2.sgl, item, setting.DiameterObject, 0, NodeFlag.xyz, 1);
            var line = new NodeLinkElement(LinkKind.cyl, cross, fly, setting.DiameterMiddle, LineKind.ss);
            this.AddLink(line);
        }
    }

    public override void ApplySettings(FAttachedObjectSettings settings)
    {
        var setting = (FSprueStarInternalSettings)settings;
        this.SetSettings(setting);
        var sg = this.GetItems().Where(io => io.GetKind() == NodeKind2.sgl);
        foreach (var item in sg.ToList())
        {
            item.Rescale(setting.DiameterObject, true);
        }
        // Last() takes the final mid node in GetItems order and throws if there is none, so this
        // method expects BuildDiameterLayout to have run first.
        this.GetItems().Where(io => io.GetKind() == NodeKind2.mid).Last().Rescale(setting.DiameterJoint, false);
        foreach (var item in this.GetLinks().Where(io => io.GetOwner() == LinkKind.cyl).ToList())
        {
            item.SetDimensionOffset(setting.DiameterMiddle);
        }
    }

    #endregion

}
