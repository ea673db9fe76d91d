/*
 * Defines a lattice support part that stores no properties of its own and clones its settings when
 * copied. BuildSupports builds a regular XY grid that covers the model's bounding box plus one
 * grid cell on each side. Grid points near each contact get a joint or a foot, and each contact
 * gets a tip and joint with branches to those grid points. Grid points whose node Alignment is
 * non-default get trunks to the base, and neighbouring trunks are tied together with connectors.
 * The node, beam and connector lists passed in are filled in place.
 */
using System;
using System.Collections.Generic;
using MiteZa.objects;

[FileType(MiteZa.io.FTypes.FSupportLattice)]
internal sealed class SupportLattice : AttachedLine, IPersistable {
    /// <summary>
    /// Always zero, so ApplyDepth and LoadDepth handle no subclass properties for this type.
    /// </summary>
    public short PropertyCount {
        get {
            return 0;
        }
    }
    /// <summary>
    /// During validation the base properties are skipped and only the depth marker is written;
    /// ReadProperties mirrors this, so both must keep the same condition.
    /// </summary>
    public new void WriteProperties(DataWriter writer) {
        if (!TypeRegistry.IsValidating)
            base.WriteProperties(writer);
        TypeRegistry.ApplyDepth(writer, PropertyCount);
    }
    public new void ReadProperties(ISettingsReader reader) {
        if (!TypeRegistry.IsValidating)
            base.ReadProperties(reader);
        TypeRegistry.LoadDepth(reader);
    }

    public SupportLattice CloneLattice() {
        var tmpThis = this;
        return (SupportLattice)(tmpThis.CreateCopy());
    }

    protected override Part CreateClone() {
        // Gives the copy GetSettings().Clone() rather than the original settings reference.
        var tmp = (SupportLattice)(base.CreateClone());
        tmp.SetSettings(GetSettings().Clone());
        return tmp;
    }
    /// <summary>
    /// contactNormals is indexed in step with contactPoints, so it needs at least as many entries.
    /// cellGrid may be null, in which case every pair of neighbouring trunks is connected.
    /// </summary>
    public static void BuildSupports(System.Collections.Generic.List<Vector32> contactPoints, List<Vector32> contactNormals, MiteZa.objects.FSupportLatticeSettings settings, MiteZa.objects.StlModel model, List<BeamNode> nodes, List<Beam> beams, List<BeamElement> connectors, CellGrid cellGrid) {
        Vector32 gap = model.GetBoundingBox().GetMin() - new Vector32(settings.GridSizeX, settings.GridSizeY, 0);
        Vector32 impmax = model.GetBoundingBox().GetMax() + new Vector32(settings.GridSizeX, settings.GridSizeY, 0);

        float modelmin = model.GetBaseHeight();

        List<SupportNode> grid = new List<SupportNode>();
        // Worked example: a box spanning X from 0 to 10 with GridSizeX 2 gives gap.x = −2 and
        // impmax.x = 12, so xcount = 14 / 2 + 1 = 8 grid points, at −2, 0, …, 12.
        int xcount = (int)((impmax.VectorX - gap.VectorX) / settings.GridSizeX) + 1;
        int ycount = (int)((impmax.VectorY - gap.VectorY) / settings.GridSizeY) + 1;
        SupportNode[,] acts = new SupportNode[xcount, ycount];
        for (int i = 0; i < acts.GetLength(0); i++) {
            for (int j = 0; j < acts.GetLength(1); ++j) {
                acts[i, j] = new SupportNode();
                acts[i, j].SetIndexX(i);
                acts[i, j].SetIndexY(j);
                acts[i, j].SetX(gap.VectorX + i * settings.GridSizeX);
                acts[i, j].SetY(gap.VectorY + j * settings.GridSizeY);

                grid.Add(acts[i, j]);
            }
        }

        int optimindex = 0;
        foreach (Vector32 item in contactPoints) {
            Vector32 pointnorm = contactNormals[optimindex];
            // The contact is moved TipContactDepth along the negative normal, and this point is
            // used both for finding nearby grid points and for placing the tip.
            Vector32 juj = item - settings.TipContactDepth * pointnorm;
            foreach (var grop in grid) {
                // Every grid point within one spacing in both X and Y counts as near, so a contact
                // usually marks several grid points.
                if (Math.Abs(grop.GetX() - juj.VectorX) <= settings.GridSizeX && Math.Abs(grop.GetY() - juj.VectorY) <= settings.GridSizeY) {
                    grop.SetHasContact(true);
                    // With modelmin 0 and GridSizeZ 1, a point at z 5.5 gives (5.5 − 2) / 1 = 3.5,
                    // which truncates to 3, so the joint sits at z 3.
                    int enter = (int)((juj.Z - modelmin - 2 * settings.GridSizeZ) / settings.GridSizeZ);
                    Vector32 pointsup = new Vector32(grop.GetX(), grop.GetY(), modelmin + enter * settings.GridSizeZ);
                    // When several contacts share a grid point, the lowest candidate wins, because
                    // the node is replaced only by a lower one.
                    if (grop.GetNode() == null || pointsup.Z < grop.GetNode().Position.Z) {
                        // At level zero, or below it for a contact less than two cells above the
                        // base, there is no room for a joint, so a foot is placed on the base instead.
                        if (enter <= 0) {
                            var foot = new Vector32(grop.GetX(), grop.GetY(), modelmin + (settings.FootHeight / 2));
                            grop.SetNode(new BeamNode(ShapeKind.Cylinder, NodeKind.Base, ref foot, settings.DiameterFootBottom, settings.DiameterFootTop, settings.FootHeight));
                        } else {
                            grop.SetNode(new BeamNode(NodeKind.Joint, ref pointsup, settings.Diameter));
                        }
                    }
                }
            }
            optimindex++;
        }

        // Grid nodes are added once each, after all contacts are processed, so a node replaced by
        // a lower one never reaches the output list.
        foreach (var jui in grid) {
            if (jui.GetHasContact() && jui.GetNode() != null) {
                nodes.Add(jui.GetNode());
            }
        }

        optimindex = 0;
        foreach (var item in contactPoints) {
            Vector32 pointnorm = contactNormals[optimindex];
            Vector32 juj = item - settings.TipContactDepth * pointnorm;
            // The joint under each tip sits six tip diameters lower; for example, DiameterTop 0.4
            // puts it 2.4 below the tip.
            Vector32 juj2 = new Vector32(juj.VectorX, juj.VectorY, juj.Z - 6 * settings.DiameterTop);
            BeamNode center = new BeamNode(NodeKind.Tip, ref juj, settings.DiameterTop);
            BeamNode lastTop = new BeamNode(NodeKind.Joint, ref juj2, settings.Diameter);
            nodes.Add(center);
            nodes.Add(lastTop);

            beams.Add(new Beam(SupportGeometryMapping.ToSupportShape(settings.Type), BeamKind.Tip, center, lastTop, settings.TipBeamDiameter, null));
            foreach (var item2 in grid) {
                // This uses the same window as the first pass, so it branches to the grid nodes
                // this contact marked, plus any other nodes set in that window.
                if (Math.Abs(item2.GetX() - juj.VectorX) <= settings.GridSizeX && Math.Abs(item2.GetY() - juj.VectorY) <= settings.GridSizeY && item2.GetNode() != null) {
                    beams.Add(new Beam(SupportGeometryMapping.ToSupportShape(settings.Type), BeamKind.Branch, lastTop, item2.GetNode(), null, settings.Diameter));
                }
            }
            optimindex++;
        }

        foreach (var jui in grid) {
            // Only contacted grid nodes with a non-default Alignment get a trunk and a foot; the
            // stored beam is what the connector passes below look for.
            if (jui.GetHasContact() && jui.GetNode() != null && jui.GetNode().Alignment != default) {
                Vector32 foot = new Vector32(jui.GetX(), jui.GetY(), modelmin + (settings.FootHeight / 2));
                var supp = new BeamNode(ShapeKind.Cylinder, NodeKind.Base, ref foot, settings.DiameterFootBottom, settings.DiameterFootTop, settings.FootHeight);
                nodes.Add(supp);
                jui.SetBeam(new Beam(SupportGeometryMapping.ToSupportShape(settings.Type), BeamKind.Trunk, jui.GetNode(), supp, null, settings.DiameterBottom));
                beams.Add(jui.GetBeam());
            }
        }

        for (int i = 0; i < acts.GetLength(0); i++) {
            for (int j = 0; j < acts.GetLength(1); ++j) {
                int nextindex = j + 1;
                // The last row in Y has no neighbour, so it is skipped.
                if (nextindex != ycount) {
                    // When a cell grid is given, neighbours that fall in different cell rows are
                    // not connected.
                    if (cellGrid != null && cellGrid.GetRow(acts[i, j].GetY()) != cellGrid.GetRow(acts[i, nextindex].GetY())) {
                        continue;
                    }
                    var d1 = acts[i, j].GetBeam();
                    var d2 = acts[i, nextindex].GetBeam();

                    // A connector is built only when both neighbours got a trunk in the pass
                    // above.
                    if (d1 != null && d2 != null) {
                        ConnectorBuilder.ConnectNode(d1, new List<Beam>() { d2 }, connectors, null, null, null, null, null, null, null);
                    }
                }
            }
        }

        // The same neighbour linking as above, but along X and split by cell-grid columns.
        for (int j = 0; j < acts.GetLength(1); ++j) {
            for (int i = 0; i < acts.GetLength(0); i++) {
                int nextindex = i + 1;
                if (nextindex != xcount) {
                    if (cellGrid != null && cellGrid.GetColumn(acts[i, j].GetX()) != cellGrid.GetColumn(acts[nextindex, j].GetX())) {
                        continue;
                    }
                    var d1 = acts[i, j].GetBeam();
                    var d2 = acts[nextindex, j].GetBeam();

                    if (d1 != null && d2 != null) {
                        ConnectorBuilder.ConnectNode(d1, new List<Beam>() { d2 }, connectors, null, null, null, null, null, null, null);
                    }
                }
            }
        }
    }
}
