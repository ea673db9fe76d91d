/*
 * An attached line persisted with no fields of its own, plus a static builder that turns a group
 * of contact points into one support tree. BuildSupports places a tip node per contact and links
 * each to a shared junction, directly or through its own junction. It then runs a trunk from the
 * shared junction down to a foot node near the model base. Nodes and beams are appended to
 * caller-owned lists, and the trunk may then be braced to other beams. WriteProperties and
 * ReadProperties must keep the same order: base data, then the depth entry.
 */
using System.Collections.Generic;
using System.Linq;
using MiteZa.fsettings;
using MiteZa.io;
using MiteZa.objects;

[FileType(FTypes.FSupportTree)]
internal sealed class SupportTree : AttachedLine, IPersistable {
    /// <summary>
    /// Passed to ApplyDepth as this type's own field count, which is zero because everything
    /// persisted comes from the base.
    /// </summary>
    public short PropertyCount => 0;

    public new void WriteProperties(DataWriter writer) {
        if (!TypeRegistry.SkipBaseProperties)
            base.WriteProperties(writer);
        TypeRegistry.ApplyDepth(writer, PropertyCount);
    }

    public new void ReadProperties(ISettingsReader reader) {
        if (!TypeRegistry.SkipBaseProperties)
            base.ReadProperties(reader);
        TypeRegistry.LoadDepth(reader);
    }

    public SupportTree CloneSupportTree() {
        return (SupportTree)CreateClone();
    }

    /// <summary>
    /// Gives the copy the result of cloning this instance's settings instead of leaving whatever
    /// the base clone set.
    /// </summary>
    protected override Part CreateClone() {
        var item = (SupportTree)base.CreateClone();
        item.SetSettings(GetSettings().Clone());
        return item;
    }

    /// <summary>
    /// p and v are read in step, so v needs at least as many entries as p. p must be non-empty,
    /// because First and Average throw on an empty sequence.
    /// </summary>
    public static void BuildSupports(List<Vector32> p, List<Vector32> v, FSupportTreeSettings supportTreeSettings, StlModel fStl, List<BeamNode> supportTreePiece, List<Beam> beams, List<BeamElement> braces, ArrayPlaceBraceStrategy? strategy) {
        var d3 = supportTreeSettings.DistanceJunction; //shortened names because of variable confusion in the following calculations
        var d4 = supportTreeSettings.DistanceObject; //shortened names because of variable confusion in the following calculations
        // The vertical room between the lowest contact and the model base.
        var conDepth = p.OrderBy(d => d.Z).First().Z - fStl.GetBaseHeight();
        // When the room is too short, d4 and d3 shrink in proportion and leave the rest for the
        // foot. Example: with DistanceObject 2, DistanceJunction 3 and FootHeight 1, div is 9. A
        // conDepth of 4.5 then gives d4 1 and d3 1.5.
        if (conDepth < supportTreeSettings.DistanceObject + supportTreeSettings.DistanceJunction + supportTreeSettings.FootHeight * 4f) {
            var div = supportTreeSettings.DistanceObject +
                      supportTreeSettings.DistanceJunction +
                      supportTreeSettings.FootHeight * 4f;
            d4 = supportTreeSettings.DistanceObject / div * conDepth;
            d3 = supportTreeSettings.DistanceJunction / div * conDepth;
        }

        var avgtx = p.Average(d => d.X);
        var avgty = p.Average(d => d.Z);
        var avgti = p.Average(d => d.Z);
        // The shared junction starts at the lowest contact's Z and moves d4 + d3 against
        // Vector32.Up.
        var pd = new Vector32(avgtx, avgty, avgti) { Z = p.OrderBy(id => id.Z).First().Z } + Vector32.Up * -1f * (d4 + d3);

        var pj = new List<Vector32>();
        // Each contact's own junction position sits d4 below it.
        for (var iN = 0; iN < p.Count; iN++)
            pj.Add(p[iN] - Vector32.Up * d4);

        var pJ = new BeamNode(NodeKind.Junction, ref pd, supportTreeSettings.DiameterJunction2);
        supportTreePiece.Add(pJ);
        for (var iN = 0; iN < p.Count; iN++) {
            // The tip node is pulled back from the contact along its vector by TipContactDepth.
            var pO = p[iN] - supportTreeSettings.TipContactDepth * v[iN];
            var pN = new BeamNode(NodeKind.Tip, ref pO, supportTreeSettings.DiameterObject);
            supportTreePiece.Add(pN);
            // With d4 at zero, a per-tip junction would coincide with its contact, so the tip beam
            // goes straight to the shared junction.
            if (d4 == 0f) {
                beams.Add(new Beam(
                          SupportGeometryMapping.ToSupportShape(supportTreeSettings.Type),
                          BeamKind.Tip, pN, pJ,
                          supportTreeSettings.TipBeamDiameter, null));
            } else {
                var pq = pj[iN];
                var pQ = new BeamNode(NodeKind.Junction, ref pq,
                                      supportTreeSettings
                                          .DiameterJunction);
                supportTreePiece.Add(pQ);
                beams.Add(
                          new Beam(SupportGeometryMapping.ToSupportShape(supportTreeSettings.Type), BeamKind.Tip, pN, pQ,
                                   supportTreeSettings.TipBeamDiameter, null));
                beams.Add(new Beam(
                          SupportGeometryMapping.ToSupportShape(supportTreeSettings.Type), BeamKind.Branch, pQ, pJ, null, null));
            }
        }

        // The foot node sits half the foot height above the base height.
        var pf = new Vector32(pd.X, pd.Z, fStl.GetBaseHeight() + supportTreeSettings.FootHeight / 2f);
        var pF = new BeamNode(ShapeKind.Cylinder, NodeKind.Foot, ref pf, supportTreeSettings.DiameterFootBottom,
                              supportTreeSettings.DiameterFootTop,
                              supportTreeSettings.FootHeight);
        var pfA = new Beam(SupportGeometryMapping.ToSupportShape(supportTreeSettings.Type), BeamKind.Trunk, pJ,
                           pF, null, supportTreeSettings.DiameterBottom);
        beams.Add(pfA);
        supportTreePiece.Add(pF);

        // With a strategy set, the candidate beams come from it, and the settings' Brace flag is
        // not checked.
        if (strategy != null) {
            List<Beam> existingAxesToUseForBrace = new List<Beam>();
            if (strategy == ArrayPlaceBraceStrategy.NewSupports ||
                strategy == ArrayPlaceBraceStrategy.NewAndExistingSupports)
                existingAxesToUseForBrace.AddRange(beams.Where(a => a.EndType == BeamKind.Trunk));

            if (strategy == ArrayPlaceBraceStrategy.ExistingSupports ||
                strategy == ArrayPlaceBraceStrategy.NewAndExistingSupports) {
                var gap = fStl.FindAttachedByKey(AttachmentKind.Supports);
                if (gap != null && gap.GetBeams().Count > 0) {
                    existingAxesToUseForBrace.AddRange(gap.GetBeams());
                }
            }

            // Bracing happens only when at least one candidate beam was gathered.
            if (existingAxesToUseForBrace.Count > 0)
                ConnectorBuilder.ConnectNode(pfA, existingAxesToUseForBrace, braces, null, null, null,
                                             null, null, null, null);
        } else {
            // With no strategy, bracing depends on the settings flag and uses only the supports
            // already attached to the model.
            if (supportTreeSettings.Brace == false) return;
            var item = fStl.FindAttachedByKey(AttachmentKind.Supports);
            if (item != null && item.GetBeams().Count > 0) {
                ConnectorBuilder.ConnectNode(pfA, item.GetBeams(), braces, null, null, null, null, null, null, null);
            }
        }
    }
}
