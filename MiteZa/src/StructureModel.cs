using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.objects;

/// <summary>
/// How support structures are drawn: Normal (also called Full) shows every node, beam and brace;
/// Lines shows only short stubs at the tips.
/// </summary>
public enum DisplayMode
{
    Normal,
    Full = Normal,
    Lines
}

/// <summary>
/// A support structure attached to a model: nodes (BeamNode), beams between two nodes (Beam) and
/// braces between two beams (BeamElement, the connections). It keeps the links between them
/// (each node lists its beams, each beam its braces), the selection, and the derived (highlighted)
/// members the selection brings with it. The kind tells which attached structure this is
/// (StlModel.FindAttachedByKey).
/// </summary>
public class StructureModel : SceneObject, IPersistable
{
    private AttachmentKind kind;

    private List<BeamNode> nodes = new List<BeamNode>();

    private List<Beam> beams = new List<Beam>();

    public List<BeamElement> Connections = new List<BeamElement>();

    private List<BeamNode> selectedNodes = new List<BeamNode>();

    private List<Beam> selectedBeams = new List<Beam>();

    private List<BeamElement> selectedConnections = new List<BeamElement>();

    private List<BeamNode> derivedNodes = new List<BeamNode>();

    private List<Beam> derivedBeams = new List<Beam>();

    private List<BeamElement> derivedConnections = new List<BeamElement>();

    /// <summary>
    /// Transform applied to the selected members while dragging, recorded and reset by the
    /// session when the drag ends.
    /// </summary>
    public Matrix42 AccumulatedTransform = Matrix42.Identity;

    /// <summary>
    /// Set when members were moved; the session then reconnects released braces of the moved
    /// beams and clears it.
    /// </summary>
    public bool HasPendingUpdate;

    public StructureModel()
    {
    }

    public StructureModel(StlModel model, FAttachedObjectSettings settings, AttachmentKind kind, string name) : base(model, settings, name)
    {
        this.kind = kind;
    }

    /// <summary>
    /// Seen from below with HideSupportsLookingFromBelow on, structures are drawn as tip stubs
    /// only.
    /// </summary>
    public static DisplayMode GetLatticeMode()
    {
        if (PrintSession.ShouldHideSupports(0f))
        {
            return DisplayMode.Lines;
        }
        return DisplayMode.Normal;
    }

    /// <summary>
    /// Which attached structure this is.
    /// </summary>
    public new AttachmentKind GetSettings()
    {
        return kind;
    }

    public List<BeamNode> GetNodes()
    {
        return nodes;
    }

    public List<Beam> GetBeams()
    {
        return beams;
    }

    public List<BeamNode> GetSelectedNodes()
    {
        return selectedNodes;
    }

    public List<Beam> GetSelectedBeams()
    {
        return selectedBeams;
    }

    public List<BeamElement> GetSelectedConnections()
    {
        return selectedConnections;
    }

    public List<BeamNode> GetDerivedNodes()
    {
        return derivedNodes;
    }

    public List<Beam> GetDerivedBeams()
    {
        return derivedBeams;
    }

    public List<BeamElement> GetDerivedConnections()
    {
        return derivedConnections;
    }

    /// <summary>
    /// The model the structure belongs to, marked modified and refreshed after an edit.
    /// </summary>
    public StlModel GetSceneObject()
    {
        return GetModel();
    }

    public List<FoldableMesh> GetDisplayItems()
    {
        return GetChildren() ?? new List<FoldableMesh>();
    }

    public void MarkDirty()
    {
        HasPendingUpdate = true;
        SetIsStale(true);
    }

    public void AddNode(BeamNode node)
    {
        CoreExtensions.AddIfMissing<BeamNode>(nodes, node);
    }

    /// <summary>
    /// Adds the beam and links it to its two nodes.
    /// </summary>
    public void AddBeam(Beam beam)
    {
        CoreExtensions.AddIfMissing<Beam>(beams, beam);
        CoreExtensions.AddIfMissing<Beam>(beam.StartNode.Connections, beam);
        CoreExtensions.AddIfMissing<Beam>(beam.EndNode.Connections, beam);
    }

    /// <summary>
    /// Adds the brace and links it to its two beams.
    /// </summary>
    public void AddConnection(BeamElement element)
    {
        CoreExtensions.AddIfMissing<BeamElement>(Connections, element);
        CoreExtensions.AddIfMissing<BeamElement>(element.FirstEdge.Connections, element);
        CoreExtensions.AddIfMissing<BeamElement>(element.SecondEdge.Connections, element);
    }

    /// <summary>
    /// Takes over a line structure from an older project: each of its nodes becomes a sphere node
    /// of the node's diameter at the same place (keeping its id), and each link a beam between
    /// its nodes (a link over several nodes gives one beam per consecutive pair).
    /// </summary>
    public void Add(AttachedLine line)
    {
        List<TraceSegment> segments = line.GetItems() ?? new List<TraceSegment>();
        Dictionary<TraceSegment, BeamNode> converted = new Dictionary<TraceSegment, BeamNode>();
        foreach (TraceSegment segment in segments)
        {
            Vector32 position = segment.GetOrigin();
            BeamNode node = new BeamNode(ToNodeKind(segment.GetKind()), ref position, segment.GetLength());
            node.Id = segment.GetId();
            converted[segment] = node;
            AddNode(node);
        }
        foreach (NodeLinkElement link in line.GetLinks() ?? new List<NodeLinkElement>())
        {
            // A loaded link knows its nodes only by their indices in the line's node list.
            List<TraceSegment> ends = link.GetNodes() ?? link.GetPointIndices()?.Where(i => i >= 0 && i < segments.Count).Select(i => segments[i]).ToList();
            if (ends == null)
            {
                continue;
            }
            for (int i = 1; i < ends.Count; i++)
            {
                if (!converted.TryGetValue(ends[i - 1], out BeamNode start) || !converted.TryGetValue(ends[i], out BeamNode end) || start == end)
                {
                    continue;
                }
                BeamKind beamKind = start.Alignment == NodeKind.Tip || end.Alignment == NodeKind.Tip ? BeamKind.Tip : start.Alignment == NodeKind.Base || end.Alignment == NodeKind.Base ? BeamKind.Base : BeamKind.Branch;
                AddBeam(new Beam(ShapeKind.Cylinder, beamKind, start, end, null, null));
            }
        }
        MarkDirty();
    }

    private static NodeKind ToNodeKind(NodeKind2 kind)
    {
        switch (kind)
        {
            case NodeKind2.Base:
                return NodeKind.Base;
            case NodeKind2.Tip:
            case NodeKind2.CylinderPoint:
            case NodeKind2.SquarePoint:
                return NodeKind.Tip;
            case NodeKind2.Contact:
                return NodeKind.Contact;
            case NodeKind2.Junction:
            case NodeKind2.Junction2:
                return NodeKind.Junction;
            case NodeKind2.Point:
                return NodeKind.Point;
            default:
                return NodeKind.Joint;
        }
    }

    public void RemoveNode(BeamNode node)
    {
        nodes.Remove(node);
        selectedNodes.Remove(node);
        derivedNodes.Remove(node);
    }

    public void RemoveBeam(Beam beam)
    {
        beams.Remove(beam);
        selectedBeams.Remove(beam);
        derivedBeams.Remove(beam);
        beam.StartNode?.Connections.Remove(beam);
        beam.EndNode?.Connections.Remove(beam);
    }

    public void RemoveConnection(BeamElement element)
    {
        Connections.Remove(element);
        selectedConnections.Remove(element);
        derivedConnections.Remove(element);
        element.FirstEdge?.Connections.Remove(element);
        element.SecondEdge?.Connections.Remove(element);
    }

    public BaseElement FindByGuid(Guid id)
    {
        BeamNode node = nodes.FirstOrDefault(n => n.Id == id);
        if (node != null)
        {
            return node;
        }
        Beam beam = beams.FirstOrDefault(b => b.Id == id);
        if (beam != null)
        {
            return beam;
        }
        return Connections.FirstOrDefault(c => c.Id == id);
    }

    /// <summary>
    /// True when a node, beam or brace carries the pick id.
    /// </summary>
    public bool ContainsId(uint id)
    {
        return nodes.Any(n => n.HasFlag(id)) || beams.Any(b => b.HasFlag(id)) || Connections.Any(c => c.HasFlag(id));
    }

    public override bool ContainsLayer(uint layer)
    {
        return ContainsId(layer);
    }

    public override bool IsAnySelected(uint layer)
    {
        return selectedNodes.Any(n => n.HasFlag(layer)) || selectedBeams.Any(b => b.HasFlag(layer)) || selectedConnections.Any(c => c.HasFlag(layer));
    }

    /// <summary>
    /// As Part.ShowForLayer for the members: layer 0 selects everything and leaves the structure
    /// unpinned, any other layer pins it and selects the member carrying that id.
    /// </summary>
    public override void ShowForLayer(uint layer)
    {
        SetIsPinned(layer != 0u);
        SetIsStale(true);
        foreach (BeamNode node in nodes.ToList())
        {
            if (layer == 0u || node.HasFlag(layer))
            {
                node.Select(this);
            }
        }
        foreach (Beam beam in beams.ToList())
        {
            if (layer == 0u || beam.HasFlag(layer))
            {
                beam.Select(this);
            }
        }
        foreach (BeamElement element in Connections.ToList())
        {
            if (layer == 0u || element.HasFlag(layer))
            {
                element.Select(this);
            }
        }
    }

    /// <summary>
    /// As Part.HideForLayer: layer 0 clears the whole selection and both flags; otherwise the
    /// matching members are deselected and the flags clear once nothing is selected.
    /// </summary>
    public override void HideForLayer(uint layer)
    {
        foreach (BeamElement element in selectedConnections.ToList())
        {
            if (layer == 0u || element.HasFlag(layer))
            {
                element.Deselect(this);
            }
        }
        foreach (Beam beam in selectedBeams.ToList())
        {
            if (layer == 0u || beam.HasFlag(layer))
            {
                beam.Deselect(this);
            }
        }
        foreach (BeamNode node in selectedNodes.ToList())
        {
            if (layer == 0u || node.HasFlag(layer))
            {
                node.Deselect(this);
            }
        }
        if (layer == 0u || (selectedNodes.Count == 0 && selectedBeams.Count == 0 && selectedConnections.Count == 0))
        {
            SetIsPinned(false);
            SetIsStale(false);
        }
    }

    /// <summary>
    /// Narrows the gumball handles to what every selected member allows.
    /// </summary>
    public void ApplySelectionFilter(ref GumballFlags handles)
    {
        foreach (BeamNode node in selectedNodes)
        {
            node.ClearDisplayFlags(ref handles);
        }
        foreach (Beam beam in selectedBeams)
        {
            beam.ClearFlags(ref handles);
        }
        foreach (BeamElement element in selectedConnections)
        {
            element.ClearStates(ref handles);
        }
    }

    /// <summary>
    /// Scales the cross-section of every brace by the factor.
    /// </summary>
    public void ScaleConnections(float factor)
    {
        foreach (BeamElement element in Connections)
        {
            element.SectionWidth *= factor;
            element.SectionHeight *= factor;
        }
    }

    public BoundingBox3 GetBounds()
    {
        Vector32 min = new Vector32(float.MaxValue, float.MaxValue, float.MaxValue);
        Vector32 max = new Vector32(float.MinValue, float.MinValue, float.MinValue);
        foreach (BeamNode node in nodes)
        {
            node.ClampToMinBounds(ref min);
            node.ClampToMaxBounds(ref max);
        }
        foreach (Beam beam in beams)
        {
            beam.ClampBounds(ref min);
            beam.ExpandBounds(ref max);
        }
        return new BoundingBox3(min, max);
    }

    /// <summary>
    /// Intersects the ray with the member carrying the pick id: a node as a sphere of its width,
    /// a beam or brace as a cylinder around its axis. Returns the hit point with the member id
    /// and the surface normal there, or null when no member carries the id.
    /// </summary>
    public Vector32? TryPick(ref ValueRange ray, uint id, out Guid tag, out Vector32 normal)
    {
        tag = Guid.Empty;
        normal = default(Vector32);
        BeamNode node = nodes.FirstOrDefault(n => n.HasFlag(id));
        if (node != null)
        {
            tag = node.Id;
            return HitAround(ref ray, node.Position, node.Position, node.GetScaledWidth() / 2f, out normal);
        }
        Beam beam = beams.FirstOrDefault(b => b.HasFlag(id));
        if (beam != null)
        {
            tag = beam.Id;
            return HitAround(ref ray, beam.StartNode.Position, beam.EndNode.Position, (beam.StartWidth + beam.EndWidth) / 4f, out normal);
        }
        BeamElement element = Connections.FirstOrDefault(c => c.HasFlag(id));
        if (element != null)
        {
            tag = element.Id;
            return HitAround(ref ray, element.GetStartPoint(), element.GetEndPoint(), element.SectionWidth / 2f, out normal);
        }
        return null;
    }

    /// <summary>
    /// Nearest approach of the ray to the segment a-b, moved back along the ray to the surface of
    /// a tube of the given radius around the segment.
    /// </summary>
    private static Vector32 HitAround(ref ValueRange ray, Vector32 a, Vector32 b, float radius, out Vector32 normal)
    {
        Vector32 axis = b - a;
        Vector32 w = ray.origin - a;
        float aa = Vector32.Dot(axis, axis);
        float ab = Vector32.Dot(axis, ray.step);
        float aw = Vector32.Dot(axis, w);
        float bw = Vector32.Dot(ray.step, w);
        float denominator = aa - ab * ab;
        float s = 0f;
        if (aa > 0f && denominator > 1e-9f)
        {
            s = (aw - ab * bw) / denominator;
        }
        else if (aa > 0f)
        {
            s = aw / aa;
        }
        s = Math.Max(0f, Math.Min(1f, s));
        Vector32 onAxis = a + axis * s;
        float t = Vector32.Dot(onAxis - ray.origin, ray.step);
        Vector32 onRay = ray.Evaluate(t);
        float distance = (onRay - onAxis).Length();
        if (distance < radius)
        {
            t -= (float)Math.Sqrt(radius * radius - distance * distance);
            onRay = ray.Evaluate(t);
        }
        normal = onRay - onAxis;
        if (normal.Length() > 0f)
        {
            normal = normal.Normalized();
        }
        return onRay;
    }

    /// <summary>
    /// Copies the selected members, moved by the transform, into the given lists. Beams bring
    /// copies of their nodes; a brace is copied when both its beams are. With connectToExisting a
    /// copied beam keeps an unselected end node instead of copying it.
    /// </summary>
    public void CopySelection(ref Matrix42 transform, bool connectToExisting, List<BeamNode> newNodes, List<Beam> newBeams, List<BeamElement> newConnections)
    {
        Dictionary<BeamNode, BeamNode> nodeCopies = new Dictionary<BeamNode, BeamNode>();
        Dictionary<Beam, Beam> beamCopies = new Dictionary<Beam, Beam>();
        foreach (BeamNode node in selectedNodes)
        {
            CopyNode(node, ref transform, nodeCopies, newNodes);
        }
        foreach (Beam beam in selectedBeams)
        {
            Beam copy = beam.Clone();
            copy.StartNode = connectToExisting && !beam.StartNode.GetIsSelected() ? beam.StartNode : CopyNode(beam.StartNode, ref transform, nodeCopies, newNodes);
            copy.EndNode = connectToExisting && !beam.EndNode.GetIsSelected() ? beam.EndNode : CopyNode(beam.EndNode, ref transform, nodeCopies, newNodes);
            beamCopies[beam] = copy;
            newBeams.Add(copy);
        }
        foreach (BeamElement element in Connections)
        {
            if (beamCopies.ContainsKey(element.FirstEdge) && beamCopies.ContainsKey(element.SecondEdge))
            {
                BeamElement copy = element.Clone();
                copy.FirstEdge = beamCopies[element.FirstEdge];
                copy.SecondEdge = beamCopies[element.SecondEdge];
                newConnections.Add(copy);
            }
        }
    }

    private static BeamNode CopyNode(BeamNode node, ref Matrix42 transform, Dictionary<BeamNode, BeamNode> copies, List<BeamNode> newNodes)
    {
        if (!copies.TryGetValue(node, out BeamNode copy))
        {
            copy = node.Clone();
            copy.ApplyTransform(ref transform);
            copies[node] = copy;
            newNodes.Add(copy);
        }
        return copy;
    }

    /// <summary>
    /// Connects a point on a member of this structure (or a free point when there is no member)
    /// to a second point: on another member when its id is given, else on the part, where the
    /// new end is a tip. Beams that are hit are split there. The support connector calls this
    /// while hovering, so the new members only go into the given preview lists; the structure
    /// and the document are left unchanged (CreateMembersFromDrag commits).
    /// </summary>
    public void CreateMembers(Vector32 start, Guid? startMember, Vector32 end, Guid? endMember, List<BeamNode> newNodes, List<Beam> newBeams, List<BeamElement> newConnections)
    {
        SceneItemGroup added = new SceneItemGroup(this, null, null, null, false);
        SceneItemGroup removed = new SceneItemGroup(this, null, null, null, true);
        BeamNode first = NodeAt(start, startMember, NodeKind.Joint, added, removed);
        BeamNode second = NodeAt(end, endMember, NodeKind.Tip, added, removed);
        if (first == second)
        {
            return;
        }
        Beam beam = new Beam(ShapeKind.Cylinder, second.Alignment == NodeKind.Tip ? BeamKind.Tip : BeamKind.Branch, first, second, null, null);
        added.Edges.Add(beam);
        newNodes?.AddRange(added.Solids);
        newBeams?.AddRange(added.Edges);
        newConnections?.AddRange(added.Notes);
    }

    /// <summary>
    /// Connects two dragged-to points, each on a member when its id is given.
    /// </summary>
    public void CreateMembersFromDrag(Vector32 start, Guid? startMember, Vector32 end, Guid? endMember)
    {
        SceneItemGroup added = new SceneItemGroup(this, null, null, null, false);
        SceneItemGroup removed = new SceneItemGroup(this, null, null, null, true);
        BeamNode first = NodeAt(start, startMember, NodeKind.Joint, added, removed);
        BeamNode second = NodeAt(end, endMember, NodeKind.Joint, added, removed);
        if (first == second)
        {
            return;
        }
        added.Edges.Add(new Beam(ShapeKind.Cylinder, BeamKind.Branch, first, second, null, null));
        Commit(added, removed);
    }

    /// <summary>
    /// The node at a point: the member's node, a node splitting the member's beam there, or a new
    /// node of the given kind when no member is named.
    /// </summary>
    private BeamNode NodeAt(Vector32 point, Guid? member, NodeKind kind, SceneItemGroup added, SceneItemGroup removed)
    {
        BaseElement element = member.HasValue ? FindByGuid(member.Value) : null;
        if (element is BeamNode node)
        {
            return node;
        }
        if (element is Beam beam)
        {
            return beam.SplitAt(ref point, added, removed);
        }
        if (element is BeamElement brace)
        {
            return brace.FirstEdge.SplitAt(ref point, added, removed);
        }
        float width = nodes.Count > 0 ? nodes.Average(n => n.Width) : 1f;
        BeamNode created = new BeamNode(kind, ref point, width);
        added.Solids.Add(created);
        return created;
    }

    private void Commit(SceneItemGroup added, SceneItemGroup removed)
    {
        CompositeNode composite = new CompositeNode();
        if (removed.HasContent())
        {
            composite.Add(removed);
        }
        composite.Add(added);
        PrintSession.ActiveDocument.Execute(composite, false);
    }

    /// <summary>
    /// The members are written as lists; their links are written as indices into these lists
    /// (beam: its two nodes and its braces; node: its beams; brace: its two beams) and rebuilt by
    /// ReadProperties.
    /// </summary>
    public new short PropertyCount => 4;

    public new void WriteProperties(DataWriter writer)
    {
        base.WriteProperties(writer);
        foreach (Beam beam in beams)
        {
            beam.SetPrimaryIndices(new List<int>() { nodes.IndexOf(beam.StartNode), nodes.IndexOf(beam.EndNode) });
            beam.SetSecondaryIndices(beam.Connections.Select(c => Connections.IndexOf(c)).ToList());
        }
        foreach (BeamNode node in nodes)
        {
            node.SetPointIndices(node.Connections.Select(b => beams.IndexOf(b)).ToList());
        }
        foreach (BeamElement element in Connections)
        {
            element.SetConnectedIds(new List<int>() { beams.IndexOf(element.FirstEdge), beams.IndexOf(element.SecondEdge) });
        }
        TypeRegistry.ApplyDepth(writer, PropertyCount);
        writer.Write((int)kind);
        writer.Write<BeamNode>(nodes);
        writer.Write<Beam>(beams);
        writer.Write<BeamElement>(Connections);
    }

    public new void ReadProperties(ISettingsReader reader)
    {
        base.ReadProperties(reader);
        TypeRegistry.LoadDepth(reader);
        kind = (AttachmentKind)reader.GetInt();
        nodes = reader.GetObjectList<BeamNode>();
        beams = reader.GetObjectList<Beam>();
        Connections = reader.GetObjectList<BeamElement>();
        foreach (Beam beam in beams)
        {
            List<int> ends = beam.GetPrimaryIndices();
            beam.StartNode = nodes[ends[0]];
            beam.EndNode = nodes[ends[1]];
            beam.Connections = beam.GetSecondaryIndices().Where(i => i >= 0).Select(i => Connections[i]).ToList();
        }
        foreach (BeamNode node in nodes)
        {
            node.Connections = node.GetPointIndices().Where(i => i >= 0).Select(i => beams[i]).ToList();
        }
        foreach (BeamElement element in Connections)
        {
            List<int> edges = element.GetConnectedIds();
            element.FirstEdge = beams[edges[0]];
            element.SecondEdge = beams[edges[1]];
        }
    }
}
