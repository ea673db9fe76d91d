/*
 * Models one beam of a structure as a tapered segment between two BeamNode ends, with a
 * cross-section shape, a width at each end and the BeamElement connections that tie it to other
 * beams. Geometry queries (bounds, heights, interpolated widths, ratios along Z) work directly on
 * the two node positions. Rendering, tessellation and per-shape counts dispatch on Shape to one
 * shared mesh per shape held in AppContext. Selection state is mirrored into StructureModel lists
 * and must be undone in reverse through Deselect. SplitAt replaces the beam with two pieces that
 * meet at a new joint node and re-hosts every connection, recording the changes in caller-supplied
 * collections rather than applying them.
 */
using System;
using System.Collections.Generic;
using SkiaSharp;

/// <summary>
/// Persisted through IPersistable; the end nodes and Connections are not part of WriteProperties
/// and must be relinked by the caller after ReadProperties.
/// </summary>
[FileType(MiteZa.io.FTypes.FNodeLineV2)]
public sealed class Beam : BaseElement, IPersistable, IPickable
{
	public Guid Id;

	public ShapeKind Shape;

	public BeamKind EndType;

	/// <summary>
	/// Connections can list this beam as either FirstEdge or SecondEdge, so code that walks them
	/// checks which side is this beam.
	/// </summary>
	public List<BeamElement> Connections = new List<BeamElement>();

	public float StartWidth;

	public float EndWidth;

	public BeamNode StartNode;

	public BeamNode EndNode;

	public bool IsRegistered;

	public bool IsLinked;

	/// <summary>
	/// Base pick id: HasFlag accepts ids from this value up to one less than this value plus the
	/// shape's face count, and Reset passes it to the mesh draw call.
	/// </summary>
	private uint flags;

	/// <summary>
	/// Compared against DragLimits.Selected in HasFlag; a pick id in range is still rejected unless
	/// the two match.
	/// </summary>
	private uint mask;

	/// <summary>
	/// Stored and persisted as given; Clone shares the same list instance with the original rather
	/// than copying it.
	/// </summary>
	private List<int> primaryIndices;

	private List<int> secondaryIndices;

	public Beam()
	{
	}

	/// <summary>
	/// A null width falls back to the width of the matching node, so SplitAt's pieces take the new
	/// joint's interpolated width at the split end.
	/// </summary>
	public Beam(ShapeKind shape, BeamKind endType, BeamNode startNode, BeamNode endNode, float? startWidth = null, float? endWidth = null)
	{
		this.Id = Guid.NewGuid();
		this.StartNode = startNode;
		this.EndNode = endNode;
		this.Shape = shape;
		this.EndType = endType;
		this.StartWidth = ((startWidth == null) ? startNode.Width : startWidth.Value);
		this.EndWidth = ((endWidth == null) ? endNode.Width : endWidth.Value);
	}

	public uint GetFlags()
	{
		return this.flags;
	}

	public void SetFlags(uint value)
	{
		this.flags = value;
	}

	public uint GetMask()
	{
		return this.mask;
	}

	public void SetMask(uint value)
	{
		this.mask = value;
	}

	public List<int> GetPrimaryIndices()
	{
		return this.primaryIndices;
	}

	public void SetPrimaryIndices(List<int> indices)
	{
		this.primaryIndices = indices;
	}

	public List<int> GetSecondaryIndices()
	{
		return this.secondaryIndices;
	}

	public void SetSecondaryIndices(List<int> indices)
	{
		this.secondaryIndices = indices;
	}

	/// <summary>
	/// MemberwiseClone copies every field, so the steps below replace identity, node links,
	/// connections and selection state; the copy has no nodes and must be given StartNode and
	/// EndNode before any geometry call.
	/// </summary>
	public Beam Clone()
	{
		Beam beam = (Beam)base.MemberwiseClone();
		beam.Id = Guid.NewGuid();
		beam.StartNode = null;
		beam.EndNode = null;
		beam.Connections = new List<BeamElement>();
		beam.SetPrimaryIndices(this.GetPrimaryIndices());
		beam.SetSecondaryIndices(this.GetSecondaryIndices());
		beam.IsRegistered = false;
		beam.IsLinked = false;
		return beam;
	}

	/// <summary>
	/// Must equal the number of values written after the depth marker in WriteProperties (seven),
	/// or readers that rely on the count will misalign.
	/// </summary>
	public short PropertyCount
	{
		get
		{
			return 7;
		}
	}

	public void WriteProperties(DataWriter writer)
	{
		TypeRegistry.ApplyDepth(writer, this.PropertyCount);
		writer.Write(this.Id);
		writer.Write((int)this.Shape);
		writer.Write((int)this.EndType);
		writer.Write(this.StartWidth);
		writer.Write(this.EndWidth);
		writer.Write(this.GetPrimaryIndices());
		writer.Write(this.GetSecondaryIndices());
	}

	/// <summary>
	/// Reads values in exactly the order WriteProperties writes them; reordering either method
	/// breaks files written by the other.
	/// </summary>
	public void ReadProperties(ISettingsReader reader)
	{
		TypeRegistry.LoadDepth(reader);
		this.Id = reader.GetGuid();
		this.Shape = (ShapeKind)reader.GetInt();
		this.EndType = (BeamKind)reader.GetInt();
		this.StartWidth = reader.GetFloat();
		this.EndWidth = reader.GetFloat();
		this.SetPrimaryIndices(reader.GetIntList());
		this.SetSecondaryIndices(reader.GetIntList());
	}

	public Guid GetId2()
	{
		return this.Id;
	}

	/// <summary>
	/// Lowers a running minimum corner: X and Y are pushed out by half the width at each end, Z is
	/// not. Example: a start at (2, 3, 5) with width 1 offers 1.5 and 2.5 for X and Y and 5 for Z.
	/// </summary>
	public void ClampBounds(ref Vector32 bounds)
	{
		float num = 0.5f * this.StartWidth;
		bounds.X = ((this.StartNode.Position.X - num < bounds.X) ? (this.StartNode.Position.X - num) : bounds.X);
		bounds.Y = ((this.StartNode.Position.Y - num < bounds.Y) ? (this.StartNode.Position.Y - num) : bounds.Y);
		bounds.Z = ((this.StartNode.Position.Z < bounds.Z) ? this.StartNode.Position.Z : bounds.Z);
		num = 0.5f * this.EndWidth;
		bounds.X = ((this.EndNode.Position.X - num < bounds.X) ? (this.EndNode.Position.X - num) : bounds.X);
		bounds.Y = ((this.EndNode.Position.Y - num < bounds.Y) ? (this.EndNode.Position.Y - num) : bounds.Y);
		bounds.Z = ((this.EndNode.Position.Z < bounds.Z) ? this.EndNode.Position.Z : bounds.Z);
	}

	/// <summary>
	/// Mirror of ClampBounds for a running maximum corner, adding half the end widths in X and Y
	/// only.
	/// </summary>
	public void ExpandBounds(ref Vector32 bounds)
	{
		float num = 0.5f * this.StartWidth;
		bounds.X = ((this.StartNode.Position.X + num > bounds.X) ? (this.StartNode.Position.X + num) : bounds.X);
		bounds.Y = ((this.StartNode.Position.Y + num > bounds.Y) ? (this.StartNode.Position.Y + num) : bounds.Y);
		bounds.Z = ((this.StartNode.Position.Z > bounds.Z) ? this.StartNode.Position.Z : bounds.Z);
		num = 0.5f * this.EndWidth;
		bounds.X = ((this.EndNode.Position.X + num > bounds.X) ? (this.EndNode.Position.X + num) : bounds.X);
		bounds.Y = ((this.EndNode.Position.Y + num > bounds.Y) ? (this.EndNode.Position.Y + num) : bounds.Y);
		bounds.Z = ((this.EndNode.Position.Z > bounds.Z) ? this.EndNode.Position.Z : bounds.Z);
	}

	/// <summary>
	/// Dispatches on Shape to a ShapeIntegrals routine; flange shapes pass their flange count (3 to
	/// 6), and any other shape yields 0.
	/// </summary>
	public float GetArea()
	{
		if (this.Shape == ShapeKind.Cylinder)
		{
			return ShapeIntegrals.IntegrateFirstMoment(ref this.StartNode.Position, ref this.EndNode.Position, this.StartWidth, this.EndWidth);
		}
		if (this.Shape == ShapeKind.SquareBeam)
		{
			return ShapeIntegrals.IntegrateSecondMoment(ref this.StartNode.Position, ref this.EndNode.Position, this.StartWidth, this.EndWidth);
		}
		if (this.Shape == ShapeKind.Flange3)
		{
			return ShapeIntegrals.IntegrateCross(ref this.StartNode.Position, ref this.EndNode.Position, this.StartWidth, this.EndWidth, 3);
		}
		if (this.Shape == ShapeKind.Flange4)
		{
			return ShapeIntegrals.IntegrateCross(ref this.StartNode.Position, ref this.EndNode.Position, this.StartWidth, this.EndWidth, 4);
		}
		if (this.Shape == ShapeKind.Flange5)
		{
			return ShapeIntegrals.IntegrateCross(ref this.StartNode.Position, ref this.EndNode.Position, this.StartWidth, this.EndWidth, 5);
		}
		if (this.Shape == ShapeKind.Flange6)
		{
			return ShapeIntegrals.IntegrateCross(ref this.StartNode.Position, ref this.EndNode.Position, this.StartWidth, this.EndWidth, 6);
		}
		return 0f;
	}

	/// <summary>
	/// Fraction of the way from StartNode to EndNode measured only in Z. Example: ends at Z 0 and Z
	/// 10 and height 4 give 0.4; heights outside the span give values below 0 or above 1, and equal
	/// end heights make the float division produce infinity or NaN.
	/// </summary>
	public float GetRatioAt(float height)
	{
		return (height - this.StartNode.Position.Z) / (this.EndNode.Position.Z - this.StartNode.Position.Z);
	}

	/// <summary>
	/// Inclusive at both ends and independent of which end is higher.
	/// </summary>
	public bool SpansPosition(float height)
	{
		return (this.StartNode.Position.Z >= height && this.EndNode.Position.Z <= height) || (this.EndNode.Position.Z >= height && this.StartNode.Position.Z <= height);
	}

	/// <summary>
	/// Any node other than StartNode, including one not on this beam, returns StartNode.
	/// </summary>
	public BeamNode GetOppositeNode(BeamNode node)
	{
		if (node == this.StartNode)
		{
			return this.EndNode;
		}
		return this.StartNode;
	}

	/// <summary>
	/// Same rule as GetOppositeNode: anything but StartNode gets EndWidth.
	/// </summary>
	public float GetWidthAt(BeamNode node)
	{
		if (node == this.StartNode)
		{
			return this.StartWidth;
		}
		return this.EndWidth;
	}

	/// <summary>
	/// On equal heights EndNode is returned; GetLowerNode and GetNearestNode also fall back to
	/// EndNode on ties.
	/// </summary>
	public BeamNode GetHigherNode()
	{
		if (this.StartNode.Position.Z > this.EndNode.Position.Z)
		{
			return this.StartNode;
		}
		return this.EndNode;
	}

	public BeamNode GetNearestNode(float height)
	{
		if (Math.Abs(this.StartNode.Position.Z - height) < Math.Abs(this.EndNode.Position.Z - height))
		{
			return this.StartNode;
		}
		return this.EndNode;
	}

	/// <summary>
	/// Returns StartNode first when both ends are free, and null when neither is.
	/// </summary>
	public BeamNode GetFreeNode()
	{
		if (this.StartNode.Alignment == NodeKind.Free)
		{
			return this.StartNode;
		}
		if (this.EndNode.Alignment == NodeKind.Free)
		{
			return this.EndNode;
		}
		return null;
	}

	public BeamNode GetLowerNode()
	{
		if (this.StartNode.Position.Z < this.EndNode.Position.Z)
		{
			return this.StartNode;
		}
		return this.EndNode;
	}

	/// <summary>
	/// Connections whose EndRelease is 0 are skipped; the other beam of each remaining connection
	/// is added once, and this beam is never included.
	/// </summary>
	public List<Beam> GetConnectedBeams()
	{
		List<Beam> list = new List<Beam>();
		foreach (BeamElement element in this.Connections)
		{
			if (element.EndRelease != 0)
			{
				if (element.FirstEdge != this)
				{
					CoreExtensions.AddIfMissing<Beam>(list, element.FirstEdge);
				}
				if (element.SecondEdge != this)
				{
					CoreExtensions.AddIfMissing<Beam>(list, element.SecondEdge);
				}
			}
		}
		return list;
	}

	public float GetTopWidth()
	{
		if (this.StartNode.Position.Z > this.EndNode.Position.Z)
		{
			return this.StartWidth;
		}
		return this.EndWidth;
	}

	public float GetBottomWidth()
	{
		if (this.StartNode.Position.Z < this.EndNode.Position.Z)
		{
			return this.StartWidth;
		}
		return this.EndWidth;
	}

	/// <summary>
	/// Interpolates linearly by straight-line distance from StartNode over beam length, without
	/// projecting the point onto the beam. Example: start width 4, end width 2 and a point halfway
	/// give 0.5 * 2 + 0.5 * 4 = 3; points past EndNode extrapolate.
	/// </summary>
	public float GetWidthAlong(ref Vector32 point)
	{
		Vector32 offset = this.StartNode.Position - point;
		float num = offset.Length();
		offset = this.StartNode.Position - this.EndNode.Position;
		float num2 = num / offset.Length();
		return num2 * this.EndWidth + (1f - num2) * this.StartWidth;
	}

	public bool GetIsSelected()
	{
		return this.IsRegistered;
	}

	/// <summary>
	/// Order matters: the selected flag and list entry are set first, then the connections and both
	/// end nodes are lit; Deselect undoes these steps.
	/// </summary>
	public void Select(StructureModel model)
	{
		this.IsRegistered = true;
		CoreExtensions.AddIfMissing<Beam>(model.GetSelectedBeams(), this);
		this.AttachJoints(model);
		this.AddToNodes(model);
	}

	/// <summary>
	/// Also called on its own from node selection paths, so a beam can be linked while not
	/// selected.
	/// </summary>
	public void AttachJoints(StructureModel model)
	{
		this.IsLinked = true;
		CoreExtensions.AddIfMissing<Beam>(model.GetDerivedBeams(), this);
		foreach (BeamElement element in this.Connections)
		{
			element.Hover(model);
		}
	}

	public void AddToNodes(StructureModel model)
	{
		this.StartNode.Highlight(model);
		this.StartNode.ActivateLinks(model);
		this.EndNode.Highlight(model);
		this.EndNode.ActivateLinks(model);
	}

	/// <summary>
	/// The two helpers below leave shared state alone while an end node is still selected, so
	/// deselecting a beam does not unlight what that node still needs.
	/// </summary>
	public void Deselect(StructureModel model)
	{
		this.IsRegistered = false;
		model.GetSelectedBeams().Remove(this);
		this.DetachFromLinks(model);
		this.RemoveFromNodes(model);
	}

	/// <summary>
	/// Returns early when either end node is selected, keeping the beam in the derived list and its
	/// connections hovered.
	/// </summary>
	public void DetachFromLinks(StructureModel model)
	{
		if (this.StartNode.GetIsSelected() || this.EndNode.GetIsSelected())
		{
			return;
		}
		this.IsLinked = false;
		model.GetDerivedBeams().Remove(this);
		foreach (BeamElement element in this.Connections)
		{
			element.ClearHover(model);
		}
	}

	/// <summary>
	/// Each end node is handled separately, so a selected end keeps its highlight and links while
	/// the other end is cleared.
	/// </summary>
	public void RemoveFromNodes(StructureModel model)
	{
		if (!this.StartNode.GetIsSelected())
		{
			this.StartNode.Unhighlight(model);
			this.StartNode.DeactivateLinks(model);
		}
		if (!this.EndNode.GetIsSelected())
		{
			this.EndNode.Unhighlight(model);
			this.EndNode.DeactivateLinks(model);
		}
	}

	/// <summary>
	/// Returns the face count of the shared mesh for this shape, 0 for other shapes; GetId and
	/// HasFlag use it as the size of this beam's pick id range.
	/// </summary>
	public int GetSectionArea()
	{
		if (this.Shape == ShapeKind.Cylinder)
		{
			return AppContext.CylinderMesh.GetFaceCount();
		}
		if (this.Shape == ShapeKind.SquareBeam)
		{
			return AppContext.SquareMesh.GetFaceCount();
		}
		if (this.Shape == ShapeKind.Flange3)
		{
			return AppContext.Flange3Mesh.GetFaceCount();
		}
		if (this.Shape == ShapeKind.Flange4)
		{
			return AppContext.Flange4Mesh.GetFaceCount();
		}
		if (this.Shape == ShapeKind.Flange5)
		{
			return AppContext.Flange5Mesh.GetFaceCount();
		}
		if (this.Shape == ShapeKind.Flange6)
		{
			return AppContext.Flange6Mesh.GetFaceCount();
		}
		return 0;
	}

	/// <summary>
	/// Returns the adjacency count of the shared mesh for this shape, 0 for other shapes.
	/// </summary>
	public int GetSectionModulus()
	{
		if (this.Shape == ShapeKind.Cylinder)
		{
			return AppContext.CylinderMesh.GetAdjacencyCount();
		}
		if (this.Shape == ShapeKind.SquareBeam)
		{
			return AppContext.SquareMesh.GetAdjacencyCount();
		}
		if (this.Shape == ShapeKind.Flange3)
		{
			return AppContext.Flange3Mesh.GetAdjacencyCount();
		}
		if (this.Shape == ShapeKind.Flange4)
		{
			return AppContext.Flange4Mesh.GetAdjacencyCount();
		}
		if (this.Shape == ShapeKind.Flange5)
		{
			return AppContext.Flange5Mesh.GetAdjacencyCount();
		}
		if (this.Shape == ShapeKind.Flange6)
		{
			return AppContext.Flange6Mesh.GetAdjacencyCount();
		}
		return 0;
	}

	/// <summary>
	/// Writes into the caller's arrays starting at triangleIndex and vertexIndex, which
	/// SliceSegment advances, so consecutive beams can be packed into one buffer; other shapes
	/// write nothing.
	/// </summary>
	public void Tessellate(Triangle[] triangles, Vector32[] vertices, ref int triangleIndex, ref int vertexIndex)
	{
		if (this.Shape == ShapeKind.Cylinder)
		{
			AppContext.CylinderMesh.SliceSegment(triangles, vertices, ref triangleIndex, ref vertexIndex, ref this.StartNode.Position, this.StartWidth, ref this.EndNode.Position, this.EndWidth);
			return;
		}
		if (this.Shape == ShapeKind.SquareBeam)
		{
			AppContext.SquareMesh.SliceSegment(triangles, vertices, ref triangleIndex, ref vertexIndex, ref this.StartNode.Position, this.StartWidth, ref this.EndNode.Position, this.EndWidth);
			return;
		}
		if (this.Shape == ShapeKind.Flange3)
		{
			AppContext.Flange3Mesh.SliceSegment(triangles, vertices, ref triangleIndex, ref vertexIndex, ref this.StartNode.Position, this.StartWidth, ref this.EndNode.Position, this.EndWidth);
			return;
		}
		if (this.Shape == ShapeKind.Flange4)
		{
			AppContext.Flange4Mesh.SliceSegment(triangles, vertices, ref triangleIndex, ref vertexIndex, ref this.StartNode.Position, this.StartWidth, ref this.EndNode.Position, this.EndWidth);
			return;
		}
		if (this.Shape == ShapeKind.Flange5)
		{
			AppContext.Flange5Mesh.SliceSegment(triangles, vertices, ref triangleIndex, ref vertexIndex, ref this.StartNode.Position, this.StartWidth, ref this.EndNode.Position, this.EndWidth);
			return;
		}
		if (this.Shape == ShapeKind.Flange6)
		{
			AppContext.Flange6Mesh.SliceSegment(triangles, vertices, ref triangleIndex, ref vertexIndex, ref this.StartNode.Position, this.StartWidth, ref this.EndNode.Position, this.EndWidth);
		}
	}

	/// <summary>
	/// A beam is drawn only when an end is a tip or the display mode is Full.
	/// </summary>
	public bool IsVisibleNode()
	{
		DisplayMode mode = StructureModel.GetLatticeMode();
		return this.StartNode.Alignment == NodeKind.Tip || this.EndNode.Alignment == NodeKind.Tip || mode == DisplayMode.Full;
	}

	/// <summary>
	/// In Lines mode only tip ends are drawn, as a short stroke from the tip along the beam, three
	/// times that node's width long; every other mode draws the full shape mesh in the given color.
	/// </summary>
	public void Draw(SKColor color)
	{
		if (!this.IsVisibleNode())
		{
			return;
		}
		if (StructureModel.GetLatticeMode() == DisplayMode.Lines)
		{
			if (this.StartNode.Alignment == NodeKind.Tip)
			{
				Vector32 origin = this.StartNode.Position;
				Vector32 direction = this.EndNode.Position - this.StartNode.Position;
				Vector32 tip = origin + direction.Normalized() * 3f * this.StartNode.Width;
				Vector32 basePoint = this.StartNode.Position;
				WireframeRenderer.DrawLine(tip, basePoint, SkiaHelpers.ToHsla(PrintSession.GetAppSettings().NodeLineColor), 1f);
			}
			if (this.EndNode.Alignment == NodeKind.Tip)
			{
				Vector32 origin2 = this.EndNode.Position;
				Vector32 direction2 = this.StartNode.Position - this.EndNode.Position;
				Vector32 tip2 = origin2 + direction2.Normalized() * 3f * this.EndNode.Width;
				Vector32 basePoint2 = this.EndNode.Position;
				WireframeRenderer.DrawLine(tip2, basePoint2, SkiaHelpers.ToHsla(PrintSession.GetAppSettings().NodeLineColor), 1f);
				return;
			}
		}
		else
		{
			if (this.Shape == ShapeKind.Cylinder)
			{
				AppContext.CylinderMesh.DrawLine(this.StartNode.Position, this.StartWidth, this.EndNode.Position, this.EndWidth, color);
				return;
			}
			if (this.Shape == ShapeKind.SquareBeam)
			{
				AppContext.SquareMesh.DrawLine(this.StartNode.Position, this.StartWidth, this.EndNode.Position, this.EndWidth, color);
				return;
			}
			if (this.Shape == ShapeKind.Flange3)
			{
				AppContext.Flange3Mesh.DrawLine(this.StartNode.Position, this.StartWidth, this.EndNode.Position, this.EndWidth, color);
				return;
			}
			if (this.Shape == ShapeKind.Flange4)
			{
				AppContext.Flange4Mesh.DrawLine(this.StartNode.Position, this.StartWidth, this.EndNode.Position, this.EndWidth, color);
				return;
			}
			if (this.Shape == ShapeKind.Flange5)
			{
				AppContext.Flange5Mesh.DrawLine(this.StartNode.Position, this.StartWidth, this.EndNode.Position, this.EndWidth, color);
				return;
			}
			if (this.Shape == ShapeKind.Flange6)
			{
				AppContext.Flange6Mesh.DrawLine(this.StartNode.Position, this.StartWidth, this.EndNode.Position, this.EndWidth, color);
			}
		}
	}

	/// <summary>
	/// Draws the beam for picking: SetPick runs first, then the mesh is drawn with the selection
	/// color and the base pick id from GetFlags.
	/// </summary>
	public void Reset()
	{
		if (!this.IsVisibleNode())
		{
			return;
		}
		((IPickable)this).SetPick();
		if (this.Shape == ShapeKind.Cylinder)
		{
			AppContext.CylinderMesh.DrawLineWithFlags(this.StartNode.Position, this.StartWidth, this.EndNode.Position, this.EndWidth, PrintSession.GetAppSettings().SelectionColor, this.GetFlags());
		}
		if (this.Shape == ShapeKind.SquareBeam)
		{
			AppContext.SquareMesh.DrawLineWithFlags(this.StartNode.Position, this.StartWidth, this.EndNode.Position, this.EndWidth, PrintSession.GetAppSettings().SelectionColor, this.GetFlags());
			return;
		}
		if (this.Shape == ShapeKind.Flange3)
		{
			AppContext.Flange3Mesh.DrawLineWithFlags(this.StartNode.Position, this.StartWidth, this.EndNode.Position, this.EndWidth, PrintSession.GetAppSettings().SelectionColor, this.GetFlags());
			return;
		}
		if (this.Shape == ShapeKind.Flange4)
		{
			AppContext.Flange4Mesh.DrawLineWithFlags(this.StartNode.Position, this.StartWidth, this.EndNode.Position, this.EndWidth, PrintSession.GetAppSettings().SelectionColor, this.GetFlags());
			return;
		}
		if (this.Shape == ShapeKind.Flange5)
		{
			AppContext.Flange5Mesh.DrawLineWithFlags(this.StartNode.Position, this.StartWidth, this.EndNode.Position, this.EndWidth, PrintSession.GetAppSettings().SelectionColor, this.GetFlags());
			return;
		}
		if (this.Shape == ShapeKind.Flange6)
		{
			AppContext.Flange6Mesh.DrawLineWithFlags(this.StartNode.Position, this.StartWidth, this.EndNode.Position, this.EndWidth, PrintSession.GetAppSettings().SelectionColor, this.GetFlags());
		}
	}

	public int GetId()
	{
		return this.GetSectionArea();
	}

	/// <summary>
	/// Example: flags 100 and a mesh of 24 faces accept ids 100 to 123, provided
	/// DragLimits.Selected equals the mask.
	/// </summary>
	public bool HasFlag(uint id)
	{
		return id >= this.GetFlags() && id < this.GetFlags() + this.GetId() && DragLimits.Selected == this.GetMask();
	}

	/// <summary>
	/// Snaps to an end node when the closest point on the segment lies within half that node's
	/// width; otherwise returns a new joint that is not added to any collection or connected to
	/// this beam.
	/// </summary>
	public BeamNode HitTestNode(ref Vector32 point)
	{
		Vector32 closest;
		Intersections.ClosestPointOnSegment(ref point, ref this.StartNode.Position, ref this.EndNode.Position, out closest);
		if ((this.StartNode.Position - closest).Length() < this.StartNode.Width / 2f)
		{
			return this.StartNode;
		}
		if ((this.EndNode.Position - closest).Length() < this.EndNode.Width / 2f)
		{
			return this.EndNode;
		}
		float width = this.GetWidthAlong(ref closest);
		return new BeamNode(NodeKind.Joint, ref closest, width);
	}

	/// <summary>
	/// Records the split in the two groups and leaves this beam untouched; nothing changes if the
	/// point snaps to an existing end node, which is returned instead.
	/// </summary>
	public BeamNode SplitAt(ref Vector32 point, SceneItemGroup added, SceneItemGroup removed)
	{
		Vector32 closest;
		Intersections.ClosestPointOnSegment(ref point, ref this.StartNode.Position, ref this.EndNode.Position, out closest);
		Vector32 offset = this.StartNode.Position - closest;
		if (offset.Length() < this.StartNode.Width / 2f)
		{
			return this.StartNode;
		}
		offset = this.EndNode.Position - closest;
		if (offset.Length() < this.EndNode.Width / 2f)
		{
			return this.EndNode;
		}
		float width = this.GetWidthAlong(ref closest);
		// The joint's width is interpolated at the split point, and both pieces use it as their
		// width at the joint end.
		BeamNode node = new BeamNode(NodeKind.Joint, ref closest, width);
		removed.Notes.AddRange(this.Connections);
		removed.Edges.Add(this);
		added.Solids.Add(node);
		BeamKind startKind = BeamKind.Branch;
		if (this.StartNode.Alignment == NodeKind.Tip)
		{
			startKind = BeamKind.Tip;
		}
		else if (this.EndType == BeamKind.Root)
		{
			startKind = BeamKind.Root;
		}
		// Both pieces end at the new joint, so the end piece runs from EndNode back to the joint,
		// reversing direction compared with this beam.
		Beam startPiece = new Beam(this.Shape, startKind, this.StartNode, node, new float?(this.StartWidth), null);
		added.Edges.Add(startPiece);
		BeamKind endKind = BeamKind.Branch;
		if (this.EndNode.Alignment == NodeKind.Tip)
		{
			endKind = BeamKind.Tip;
		}
		else if (this.EndType == BeamKind.Root)
		{
			endKind = BeamKind.Root;
		}
		Beam endPiece = new Beam(this.Shape, endKind, this.EndNode, node, new float?(this.EndWidth), null);
		added.Edges.Add(endPiece);
		// Each connection is rebuilt on whichever piece covers its height, and the other beam's
		// ratio is recomputed from its own point. Example: ends at Z 0 and 10 split at Z 4; a
		// connection at Z 2 gets ratio 0.5 on the start piece, while one at Z 7 gives 1.75 there
		// and moves to the end piece at (7 - 10) / (4 - 10) = 0.5.
		foreach (BeamElement element in this.Connections)
		{
			Beam other = ((element.FirstEdge == this) ? element.SecondEdge : element.FirstEdge);
			Vector32 otherPoint = ((element.FirstEdge == this) ? element.GetEndPoint() : element.GetStartPoint());
			float otherRatio = other.GetRatioAt(otherPoint.Z);
			Vector32 ownPoint = ((element.FirstEdge == this) ? element.GetStartPoint() : element.GetEndPoint());
			float startRatio = startPiece.GetRatioAt(ownPoint.Z);
			if (startRatio <= 1f && startRatio >= 0f)
			{
				BeamElement replacement = new BeamElement(startPiece, startRatio, other, otherRatio, element.SectionWidth, element.SectionHeight, element.EndRelease);
				added.Notes.Add(replacement);
			}
			else
			{
				float endRatio = endPiece.GetRatioAt(ownPoint.Z);
				BeamElement replacement2 = new BeamElement(endPiece, endRatio, other, otherRatio, element.SectionWidth, element.SectionHeight, element.EndRelease);
				added.Notes.Add(replacement2);
			}
		}
		return node;
	}

	/// <summary>
	/// Same split as the overload above, but the changes go into the ItemBuffer's selected and
	/// pending lists.
	/// </summary>
	public BeamNode SplitAt(ref Vector32 point, ItemBuffer buffer)
	{
		Vector32 closest;
		Intersections.ClosestPointOnSegment(ref point, ref this.StartNode.Position, ref this.EndNode.Position, out closest);
		if ((this.StartNode.Position - closest).Length() < this.StartNode.Width / 2f)
		{
			return this.StartNode;
		}
		if ((this.EndNode.Position - closest).Length() < this.EndNode.Width / 2f)
		{
			return this.EndNode;
		}
		float width = this.GetWidthAlong(ref closest);
		BeamNode node = new BeamNode(NodeKind.Joint, ref closest, width);
		buffer.selectedGroups.AddRange(this.Connections);
		buffer.selectedNodes.Add(this);
		buffer.pendingJoints.Add(node);
		BeamKind startKind = BeamKind.Branch;
		if (this.StartNode.Alignment == NodeKind.Tip)
		{
			startKind = BeamKind.Tip;
		}
		else if (this.EndType == BeamKind.Root)
		{
			startKind = BeamKind.Root;
		}
		Beam startPiece = new Beam(this.Shape, startKind, this.StartNode, node, new float?(this.StartWidth), null);
		buffer.pendingNodes.Add(startPiece);
		BeamKind endKind = BeamKind.Branch;
		if (this.EndNode.Alignment == NodeKind.Tip)
		{
			endKind = BeamKind.Tip;
		}
		else if (this.EndType == BeamKind.Root)
		{
			endKind = BeamKind.Root;
		}
		Beam endPiece = new Beam(this.Shape, endKind, this.EndNode, node, new float?(this.EndWidth), null);
		buffer.pendingNodes.Add(endPiece);
		foreach (BeamElement element in this.Connections)
		{
			Beam other = ((element.FirstEdge == this) ? element.SecondEdge : element.FirstEdge);
			Vector32 otherPoint = ((element.FirstEdge == this) ? element.GetEndPoint() : element.GetStartPoint());
			float otherRatio = other.GetRatioAt(otherPoint.Z);
			Vector32 ownPoint = ((element.FirstEdge == this) ? element.GetStartPoint() : element.GetEndPoint());
			float startRatio = startPiece.GetRatioAt(ownPoint.Z);
			if (startRatio <= 1f && startRatio >= 0f)
			{
				BeamElement replacement = new BeamElement(startPiece, startRatio, other, otherRatio, element.SectionWidth, element.SectionHeight, element.EndRelease);
				buffer.pendingGroups.Add(replacement);
			}
			else
			{
				float endRatio = endPiece.GetRatioAt(ownPoint.Z);
				BeamElement replacement2 = new BeamElement(endPiece, endRatio, other, otherRatio, element.SectionWidth, element.SectionHeight, element.EndRelease);
				buffer.pendingGroups.Add(replacement2);
			}
		}
		return node;
	}

	/// <summary>
	/// Scaling and handles are always turned off; a tip end also blocks the gumball and
	/// translation, and a free end blocks rotation.
	/// </summary>
	public void ClearFlags(ref GumballFlags flags)
	{
		flags.ScaleEnabled = false;
		flags.ScaleUniform = false;
		flags.ScaleFree = false;
		flags.LockAxes = false;
		flags.ShowHandles = false;
		if (this.StartNode.Alignment == NodeKind.Tip || this.EndNode.Alignment == NodeKind.Tip)
		{
			flags.Enabled = false;
			flags.TranslateEnabled = false;
			flags.RotateEnabled = false;
		}
		if (this.StartNode.Alignment == NodeKind.Free || this.EndNode.Alignment == NodeKind.Free)
		{
			flags.RotateEnabled = false;
		}
	}
}
