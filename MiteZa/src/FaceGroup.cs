/*
 * Gathers a set of small application types around FaceGroup, which groups mesh triangles by index
 * and works on shared triangle and vertex arrays. A caller fills Members through AddMember, which
 * also maintains the triangle-to-position map, and writes group ids back with AssignGroupIds. The
 * later passes read both maps. CheckCoplanar tests the members against one plane, FindConnections
 * pairs neighbouring triangles into quads and collects the unpaired triangles around them, and
 * ProjectPoints flattens the group's vertices, averaging each vertex with the other groups that
 * share it. The other types are glyph icons, a command that builds feet connectors and records
 * them as one action, a display model with persisted properties, settings holders, Unix time
 * helpers and a task that runs a callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.fsettings;
using MiteZa.io;
using MiteZa.objects;
using SkiaSharp;

internal sealed class SupportIcon : GlyphRenderer
{
	/// <summary>
	/// Every coordinate here lies between 0 and 1, and shapes are drawn in the order listed.
	/// </summary>
	protected override void Initialize()
	{
		ForegroundColor();
		DrawRectangle(0.2f, 0.1f, 0.6f, 0.6f, SKColors.LightGray, false, 1f);
		DrawLine(0.4f, 0.3f, 0.4f, 0.5f, UiTheme.GetFillColor(), 1f);
		DrawLine(0.6f, 0.3f, 0.6f, 0.5f, UiTheme.GetFillColor(), 1f);
		DrawLine(0.4f, 0.3f, 0.6f, 0.45f, UiTheme.GetFillColor(), 1f);
		DrawLine(0.6f, 0.3f, 0.4f, 0.45f, UiTheme.GetFillColor(), 1f);
		DrawRectangle(0.25f, 0.65f, 0.5f, 0.1f, UiTheme.GetFillColor(), false, 1f);
		DrawLine(0.25f, 0.6f, 0.25f, 0.7f, SKColors.Gray, 1f);
		DrawLine(0.75f, 0.6f, 0.75f, 0.7f, SKColors.Gray, 1f);
		DrawRectangle(0.35f, 0.15f, 0.3f, 0.15f, SKColors.Gray, false, 1f);
		DrawRectangle(0.25f, 0.25f, 0.5f, 0.05f, SKColors.Gray, false, 1f);
		DrawRectangle(0.2f, 0.7f, 0.6f, 0.25f, SKColors.Gray, false, 1f);
		DrawRectangle(0.4f, 0.75f, 0.2f, 0.1f, SKColors.LightGray, false, 1f);
	}
}

[MenuItem(CommandCategory.Supports, "The support feet connector command generates a mesh structure that connects all feet of your support structure. \r\nThis can be beneficial in case you are printing on a build platform with holes.\r\nIt works on both supports generated in the software but also on files that already have supports. The taper is a small amount of incline that you can \r\nuse in case of using the triangulation mode. ", 0)]
internal sealed class SupportFeetConnectorCommand : ToolWindowBase
{
	/// <summary>
	/// The name, tag and description come from string pool lookups, and the category comes from a
	/// resource text.
	/// </summary>
	public SupportFeetConnectorCommand()
		: base(StringPool.GetString(313601857))
	{
		SetTag(StringPool.GetString(313721691));
		SetDescription(StringPool.GetString(313747256));
		SetItemType(typeof(FrameGlyph));
		SetCategory(ResourceStrings.GetText162());
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override string GetToolName()
	{
		return ResourceStrings.ResourceString315();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override string GetToolDescription()
	{
		return ResourceStrings.ResourceString316();
	}

	/// <summary>
	/// Joins the support feet of each selected part with the profile's feet connector, as the
	/// profile's feet connector foot does after automatic supports (SupportBuilder.AddFoot).
	/// </summary>
	protected override void OnChanged(EventArgs e)
	{
		base.OnChanged(e);
		// When SelectOneOrWarn(true) returns false, the method stops here and records nothing.
		if (!SelectionHelper.SelectOneOrWarn(true))
			return;
		// All the connectors go under one composite node, so RecordAction runs once for the whole
		// batch.
		CompositeNode root = new CompositeNode();
		// The loop covers every visible model, not only the selected ones. Each connector gets its
		// own Clone() of the current profile's feet connector settings instead of the profile's
		// instance.
		foreach (MiteZa.objects.StlModel model in PrintSession.GetVisibleModels())
			root.Add(new ElementBinding(model, new SupportFeetConnector(model, (MiteZa.objects.FSupportFeetConnectorSettings)PrintSession.GetCurrentSupportProfile().SupportFeetConnectorSettings.Clone())));
		PrintSession.ActiveDocument.RecordAction(root, false);
	}
}

[FileType(MiteZa.io.FTypes.FSlcFileDisplay)]
internal sealed class ObjectListDisplay : StlModel, IPersistable
{
	private List<string> objectNames;

	private List<Curve2D> objects;

	private float spacing;

	/// <summary>
	/// The constructor starts both lists empty, so their getters do not return null unless a setter
	/// is later given null.
	/// </summary>
	public ObjectListDisplay(string name)
		: base(name)
	{
		SetObjectNames(new List<string>());
		SetObjects(new List<Curve2D>());
		SetShowObjectNames(PrintSession.GetAppSettings().DisplayObjectNames);
		SetMode(ObjectKind.Red);
	}

	public List<string> GetObjectNames()
	{
		return this.objectNames;
	}

	public void SetObjectNames(List<string> names)
	{
		this.objectNames = names;
	}

	public List<Curve2D> GetObjects()
	{
		return this.objects;
	}

	public void SetObjects(List<Curve2D> curves)
	{
		this.objects = curves;
	}

	public float GetSpacing()
	{
		return this.spacing;
	}

	public void SetSpacing(float value)
	{
		this.spacing = value;
	}

	/// <summary>
	/// This type adds no persisted properties of its own, so WriteProperties passes a count of zero
	/// after any base data.
	/// </summary>
	public short PropertyCount
	{
		get
		{
			return 0;
		}
	}

	public void WriteProperties(DataWriter writer)
	{
		// When the global TypeRegistry.SkipBaseData flag is set, the base model's properties are
		// not written. ReadProperties checks the same flag, so the two methods must stay in the
		// same order.
		if (!TypeRegistry.SkipBaseData)
		{
			base.WriteProperties(writer);
		}
		TypeRegistry.ApplyDepth(writer, PropertyCount);
	}

	/// <summary>
	/// The method is declared with new rather than override, so a call through a StlModel-typed
	/// reference runs the base version instead of this one.
	/// </summary>
	public new void ReadProperties(ISettingsReader reader)
	{
		if (!TypeRegistry.SkipBaseData)
		{
			base.ReadProperties(reader);
		}
		TypeRegistry.LoadDepth(reader);
	}

	/// <summary>
	/// Returns the centre point of the bounding box rather than a box.
	/// </summary>
	public override Vector32 GetAggregateBounds()
	{
		return GetBoundingBox().Center();
	}

	public override void UpdateBounds()
	{
		// Bounds come from the first child only, and First() throws if there are no children. That
		// child's local min/max box is moved into display space by its displayed transform.
		BoundingBox3 bounds = new BoundingBox3(GetChildren().First().GetBounds().GetMin(), GetChildren().First().GetBounds().GetMax());
		GetChildren().First().GetDisplayedTransform(false);
		bounds.Transform(GetChildren().First().GetDisplayedTransform(false));
		SetBoundingBox(bounds);
		// The clip box starts out equal to the new bounding box.
		SetClipBox(bounds.Clone());
	}

	/// <summary>
	/// Only the two boxes are transformed; the children and their geometry are not touched here.
	/// </summary>
	public override void ApplyTransform(Matrix42 matrix)
	{
		GetBoundingBox().Transform(matrix);
		GetClipBox().Transform(matrix);
	}

	public override void RelayoutChildren()
	{
		// Each child is drawn with all-null arguments. The foreach casts every child to
		// FoldableMesh, so a child of any other type throws.
		if (IsVisible)
		{
			foreach (FoldableMesh item in GetChildren())
			{
				item.Draw(null, null, null);
			}
		}
	}
}

/// <summary>
/// Holds the values of one numeric parameter. Each setter stores the value as given, with no check
/// that the current value lies between the minimum and maximum or fits the step and decimals, so
/// any range checks are left to whoever reads it.
/// </summary>
internal sealed class NumericParameter11
{
	private string parameterType;

	private double currentValue;

	private double defaultValue;

	private double maxValue;

	private double minValue;

	private double maxAlarmValue;

	private double minAlarmValue;

	private double stepValue;

	private int decimals;

	private string toolTip;

	private string showName;

	private string unitText;

	private bool isVisible;

	private bool isEnabled;

	public string ParameterType
	{
		get
		{
			return this.parameterType;
		}
		set
		{
			this.parameterType = value;
		}
	}

	public double currentvalue
	{
		get
		{
			return this.currentValue;
		}
		set
		{
			this.currentValue = value;
		}
	}

	public double defaultvalue
	{
		get
		{
			return this.defaultValue;
		}
		set
		{
			this.defaultValue = value;
		}
	}

	public double maxvalue
	{
		get
		{
			return this.maxValue;
		}
		set
		{
			this.maxValue = value;
		}
	}

	public double minvalue
	{
		get
		{
			return this.minValue;
		}
		set
		{
			this.minValue = value;
		}
	}

	public double maxalarmvalue
	{
		get
		{
			return this.maxAlarmValue;
		}
		set
		{
			this.maxAlarmValue = value;
		}
	}

	public double minalarmvalue
	{
		get
		{
			return this.minAlarmValue;
		}
		set
		{
			this.minAlarmValue = value;
		}
	}

	public double stepvalue
	{
		get
		{
			return this.stepValue;
		}
		set
		{
			this.stepValue = value;
		}
	}

	public int @decimal
	{
		get
		{
			return this.decimals;
		}
		set
		{
			this.decimals = value;
		}
	}

	public string tooltip
	{
		get
		{
			return this.toolTip;
		}
		set
		{
			this.toolTip = value;
		}
	}

	public string showname
	{
		get
		{
			return this.showName;
		}
		set
		{
			this.showName = value;
		}
	}

	public string Unit
	{
		get
		{
			return this.unitText;
		}
		set
		{
			this.unitText = value;
		}
	}

	public bool visible
	{
		get
		{
			return this.isVisible;
		}
		set
		{
			this.isVisible = value;
		}
	}

	public bool enable
	{
		get
		{
			return this.isEnabled;
		}
		set
		{
			this.isEnabled = value;
		}
	}
}

internal sealed class SupportGlyphIcon : GlyphRenderer
{
	/// <summary>
	/// The text is drawn after the dot, so it sits on top of the blue fill.
	/// </summary>
	protected override void Initialize()
	{
		DrawDot(new SKPoint(0.5f, 0.5f), 0.9f, SKColors.DodgerBlue, true);
		DrawTextAt(SKColors.White, StringPool.GetString(313761328), 0.35f, 0.14f, 1.1f, true);
	}
}

internal class ItemSequence
{
	private bool showOutline;

	private bool showLabels;

	private bool showDimensions;

	private List<LayerInfo> items;

	public ItemSequence(bool outline, bool labels, bool dimensions)
	{
		SetItems(new List<LayerInfo>());
		SetShowOutline(outline);
		SetShowLabels(labels);
		SetShowDimensions(dimensions);
	}

	[System.Runtime.CompilerServices.SpecialName]
	public bool GetShowOutline()
	{
		return this.showOutline;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void SetShowOutline(bool value)
	{
		this.showOutline = value;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public bool GetShowLabels()
	{
		return this.showLabels;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void SetShowLabels(bool value)
	{
		this.showLabels = value;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public bool GetShowDimensions()
	{
		return this.showDimensions;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void SetShowDimensions(bool value)
	{
		this.showDimensions = value;
	}

	protected List<LayerInfo> GetItems()
	{
		return this.items;
	}

	protected void SetItems(List<LayerInfo> value)
	{
		this.items = value;
	}

	/// <summary>
	/// The profile is only tested for null, and its contents are not read. A null profile or a
	/// negative tick count gives an empty list. Otherwise each item i gets the step, a second value
	/// of (i + 0.5) * step, and i. For example, step 0.05 with three ticks gives 0.025, 0.075 and
	/// 0.125.
	/// </summary>
	protected void GenerateItems(PrintProfile profile, float total, float step)
	{
		int count = 0;
		if (profile != null)
		{
			count = TickHelper.CountTicks(step, total);
		}
		count = Math.Max(count, 0);
		GetItems().Clear();
		for (int i = 0; i < count; i++)
		{
			LayerInfo item = new LayerInfo(step, (i + 0.5f) * step, i);
			GetItems().Add(item);
		}
	}

	[System.Runtime.CompilerServices.SpecialName]
	public int ItemCount()
	{
		// This is the only accessor here that guards against a null list; GetItem dereferences the
		// list directly.
		if (GetItems() == null)
		{
			return 0;
		}
		return GetItems().Count;
	}

	public LayerInfo GetItem(int index)
	{
		if (GetItems().Count == 0)
		{
			return null;
		}
		// Out-of-range indexes are clamped rather than rejected. With four items, index -3 reads
		// item 0 and index 10 reads item 3.
		int clamped = MathUtil.Clamp(index, 0, GetItems().Count - 1);
		return GetItems()[clamped];
	}

	public List<LayerInfo> Items()
	{
		return GetItems();
	}

	/// <summary>
	/// The base class has no labels or values, and each call returns a new empty list.
	/// </summary>
	public virtual List<string> GetLabels(int index)
	{
		return new List<string>();
	}

	public virtual List<float> GetValues(int index)
	{
		return new List<float>();
	}
}

internal sealed class FaceGroup
{
	public SKColor Color;

	public bool IsCoplanar;

	public bool IsMarked;

	/// <summary>
	/// Set by FindConnections to the quads it pairs, and stays null until that method runs with at
	/// least two members.
	/// </summary>
	public List<PatchTessellator> Connections;

	/// <summary>
	/// Set by FindConnections to the unpaired member triangles reached from paired ones, in
	/// breadth-first order.
	/// </summary>
	public List<int> Boundary;

	/// <summary>
	/// Holds triangle indices into the shared triangle array, in insertion order.
	/// </summary>
	public List<int> Members = new List<int>();

	public int GroupId = -1;

	public FaceGroup(int groupId)
	{
		GroupId = groupId;
		Color = SkiaHelpers.RandomLightColor();
	}

	/// <summary>
	/// Writes this group's id into the shared per-triangle array at each member's index.
	/// FindConnections later relies on this to tell which neighbours belong to the group.
	/// </summary>
	public void AssignGroupIds(int[] groupIds)
	{
		int index = 0;
		foreach (int item in Members)
		{
			index = item;
			groupIds[index] = GroupId;
		}
	}

	public void AddMember(int triangle, int[] memberIndices)
	{
		// The position is stored before the Add, so memberIndices[t] equals t's index in Members.
		// For example, the third triangle added gets 2.
		memberIndices[triangle] = Members.Count;
		Members.Add(triangle);
	}

	public void CheckCoplanar(Triangle[] triangles, Vector32[] vertices)
	{
		// An empty group leaves IsCoplanar unchanged.
		if (Members.Count == 0)
		{
			return;
		}
		if (Members.Count == 1)
		{
			IsCoplanar = true;
			return;
		}
		int first = Members[0];
		Vector32 normal = triangles[first].Normal;
		// The plane is taken from the first member's stored normal through its first vertex. The
		// offset is -n·p, so n·v + offset is zero for any point on the plane. The first member's
		// own vertices are not tested.
		float offset = 0f - Vector32.Dot(ref normal, ref vertices[triangles[first].Vertices.First]);
		for (int i = 1; i < Members.Count; i++)
		{
			int member = Members[i];
			for (int j = 0; j < 3; j++)
			{
				// The tolerance is absolute and scales with the length of the stored normal. For
				// example, with normal (0,0,1) and a first vertex at z = 2, a vertex at z = 2.001
				// gives 0.001, which fails the test.
				if (!MathUtil.IsZeroWithin(Vector32.Dot(ref normal, ref vertices[triangles[member].Vertices[j]]) + offset, 1e-05f))
				{
					IsCoplanar = false;
					return;
				}
			}
		}
		IsCoplanar = true;
	}

	public void FindConnections(Triangle[] triangles, Vector32[] vertices, int[] memberIndices, int[] groupIds)
	{
		// With fewer than two members, Connections and Boundary keep whatever values they had
		// before.
		if (Members.Count < 2)
		{
			return;
		}
		bool[] paired = new bool[Members.Count];
		Connections = new List<PatchTessellator>();
		for (int i = 0; i < Members.Count; i++)
		{
			if (paired[i])
			{
				continue;
			}
			int triangleIndex = Members[i];
			Triangle triangle = triangles[triangleIndex];
			IntTriple neighbors = triangle.Neighbors;
			Vector32 normal = triangles[triangleIndex].Normal;
			for (int j = 0; j < 3; j++)
			{
				int neighborIndex = neighbors[j];
				// Neighbours from other groups are skipped, so pairs never cross group boundaries.
				if (groupIds[neighborIndex] != GroupId)
				{
					continue;
				}
				int neighborMember = memberIndices[neighborIndex];
				// The neighbour's position in Members indexes paired. It must still be free, and
				// its normal must be within 0.1 of this triangle's normal.
				if (paired[neighborMember] || !MathUtil.AreNear(ref triangles[neighborIndex].Normal, ref normal, 0.1f))
				{
					continue;
				}
				// Starting at the corner (j + 2) % 3, the two edges to the next two corners are
				// compared. The longer one becomes longEdge, and the corner it ends at becomes
				// farCorner.
				int start = (j + 2) % 3;
				int edge = j;
				int next = (j + 1) % 3;
				IntTriple corners = triangle.Vertices;
				int cornerB = corners[(start + 1) % 3];
				int cornerA = corners[start];
				Vector32 edge1 = vertices[cornerB] - vertices[cornerA];
				Vector32 edge2 = vertices[corners[(start + 2) % 3]] - vertices[corners[start]];
				Vector32 longEdge = ((edge2.LengthSquared() > edge1.LengthSquared()) ? edge2 : edge1);
				int farCorner = ((edge2.LengthSquared() > edge1.LengthSquared()) ? corners[(start + 2) % 3] : corners[(start + 1) % 3]);
				Triangle neighbor = triangles[neighborIndex];
				// The neighbour's edges are measured from the corner after the slot where it
				// refers back to this triangle, using the same rule.
				int slot = neighbor.GetNeighborSlot(triangleIndex);
				int neighborStart = (slot + 2) % 3;
				IntTriple neighborCorners = neighbor.Vertices;
				int neighborCornerB = neighborCorners[(neighborStart + 1) % 3];
				int neighborCornerA = neighborCorners[neighborStart];
				Vector32 neighborEdge1 = vertices[neighborCornerB] - vertices[neighborCornerA];
				edge2 = vertices[neighborCorners[(neighborStart + 2) % 3]] - vertices[neighborCorners[neighborStart]];
				MathUtil.IsParallelWithin(ref neighborEdge1, ref edge2, 0.2f);
				Vector32 neighborLongEdge = ((edge2.LengthSquared() > neighborEdge1.LengthSquared()) ? edge2 : neighborEdge1);
				int neighborFarCorner = ((edge2.LengthSquared() > neighborEdge1.LengthSquared()) ? neighborCorners[(neighborStart + 2) % 3] : neighborCorners[(neighborStart + 1) % 3]);
				// A pair whose long edges end at the same vertex is not made into a quad.
				if (farCorner == neighborFarCorner)
				{
					continue;
				}
				Vector32 direction = longEdge.Normalized();
				Vector32 neighborDirection = neighborLongEdge.Normalized();
				// The two long edges must be nearly parallel in either direction. |cos| above 0.99
				// means the angle between them is within about 8 degrees.
				if (!(Math.Abs(Vector32.Dot(ref direction, ref neighborDirection)) > 0.99f))
				{
					continue;
				}
				float length = longEdge.Length();
				float neighborLength = neighborLongEdge.Length();
				float ratio = length / neighborLength;
				// The length ratio must lie within 0.75 to 4/3. For example, lengths 3 and 4 give
				// 0.75, which passes, while lengths 2 and 3 give about 0.67, which fails.
				if (!(ratio < 0.75f) && !(ratio > 1.3333334f))
				{
					PatchTessellator connection = new PatchTessellator
					{
						FirstTag = triangleIndex,
						SecondTag = neighborIndex,
						Color = SkiaHelpers.RandomLightColor(),
						Corner0 = longEdge,
						Corner1 = neighborLongEdge,
						FifthTag = farCorner,
						SixthTag = neighborFarCorner,
						ThirdTag = start,
						FourthTag = neighborStart,
						IndexA = corners[edge],
						IndexB = neighborCorners[neighborStart],
						IndexC = corners[next],
						IndexD = corners[start]
					};
					Connections.Add(connection);
					// Marking both sides stops either triangle from joining a second quad; no later j
					// iterations run for triangle i once it is paired.
					paired[i] = true;
					paired[neighborMember] = true;
					break;
				}
			}
		}
		Boundary = new List<int>();
		bool[] visited = new bool[Members.Count];
		Queue<int> queue = new Queue<int>();
		// The search starts from every paired member. Those seeds are marked visited but are never
		// added to Boundary, so a group with no pairs gets an empty Boundary.
		for (int k = 0; k < Members.Count; k++)
		{
			if (paired[k])
			{
				queue.Enqueue(k);
				visited[k] = true;
			}
		}
		while (queue.Count > 0)
		{
			int current = queue.Dequeue();
			int currentTriangle = Members[current];
			IntTriple currentNeighbors = triangles[currentTriangle].Neighbors;
			for (int l = 0; l < 3; l++)
			{
				int adjacentIndex = currentNeighbors[l];
				if (groupIds[adjacentIndex] != GroupId)
				{
					continue;
				}
				int adjacentMember = memberIndices[adjacentIndex];
				// An unpaired member found here is added to Boundary and then searched from in
				// turn. This lets the boundary spread through chains of unpaired triangles in the
				// same group.
				if (!paired[adjacentMember] && !visited[adjacentMember])
				{
					Boundary.Add(adjacentIndex);
					queue.Enqueue(adjacentMember);
					visited[adjacentMember] = true;
				}
			}
		}
	}

	/// <summary>
	/// Projects the group's vertices onto the plane fitted to its members (area-weighted normal
	/// through the area-weighted centroid). Only a group whose member normals all lie within
	/// cosThreshold of the fitted normal is projected. valences counts, per vertex, the groups that
	/// have already moved it, so a vertex shared by several groups ends at the average of their
	/// projections; a later pass continues that average.
	/// </summary>
	public void ProjectPoints(Triangle[] triangles, Vector32[] vertices, int[] valences, float cosThreshold)
	{
		if (Members.Count == 0)
		{
			return;
		}
		Vector32 normal = Vector32.Zero;
		Vector32 centre = Vector32.Zero;
		float totalArea = 0f;
		foreach (int member in Members)
		{
			IntTriple corners = triangles[member].Vertices;
			Vector32 p0 = vertices[corners.First];
			Vector32 p1 = vertices[corners.Second];
			Vector32 p2 = vertices[corners.Third];
			// The cross product's length is twice the area, so summing it weights each normal by area.
			Vector32 weighted = Vector32.Cross(p1 - p0, p2 - p0);
			float area = weighted.Length() * 0.5f;
			normal += weighted;
			centre += (p0 + p1 + p2) / 3f * area;
			totalArea += area;
		}
		// When the group has zero area or its weighted normals cancel out, no vertex is moved.
		if (!(totalArea > 0f) || normal.LengthSquared() == 0f)
		{
			return;
		}
		centre /= totalArea;
		normal = normal.Normalized();
		foreach (int member in Members)
		{
			// A single member whose stored normal is too far from the fitted normal stops the
			// whole group before any vertex moves. For example, a threshold of 0.98 allows about
			// 11.5 degrees.
			if (Vector32.Dot(ref triangles[member].Normal, ref normal) < cosThreshold)
			{
				return;
			}
		}
		// The moved set stops a vertex shared by several member triangles from being averaged in
		// more than once for this group.
		HashSet<int> moved = new HashSet<int>();
		foreach (int member in Members)
		{
			IntTriple corners = triangles[member].Vertices;
			for (int k = 0; k < 3; k++)
			{
				int vertex = corners[k];
				// The caller sizes valences by the triangle count; a vertex beyond it is left in place.
				if (vertex >= valences.Length || !moved.Add(vertex))
				{
					continue;
				}
				Vector32 offset = vertices[vertex] - centre;
				// Subtracts the vertex's signed distance from the plane through the centre, along
				// the unit normal.
				Vector32 projected = vertices[vertex] - normal * Vector32.Dot(ref offset, ref normal);
				int valence = valences[vertex];
				// This is a running mean. For example, a vertex already averaged by two groups at
				// (0,0,3), with a new projection at (0,0,0), becomes (0,0,6)/3 = (0,0,2), and its
				// valence rises to 3.
				vertices[vertex] = (vertices[vertex] * valence + projected) / (valence + 1);
				valences[vertex] = valence + 1;
			}
		}
	}

	public void ProcessConnections(Triangle[] triangles, Vector32[] vertices, int[] memberIndices, int groupId)
	{
	}
}

/// <summary>
/// The field initialisers set the defaults: a margin of 3, five rotations, smart rotation angles,
/// nesting around platform holes, irregular shape nesting and part-in-part placement. The setters
/// store any value, and the bounds in the attributes are not checked in this class.
/// </summary>
internal sealed class NestingSettings : PartSelector
{
	private float margin = 3f;

	private bool useCustomAngles;

	private int nrOfRotationsToTry = 5;

	private List<float> customRotationAngles = new List<float>();

	private bool smartRotationAngles = true;

	private bool overlapBasePlates;

	private bool nestAroundHolesInPlatform = true;

	private bool irregularShapeNesting = true;

	[NestedListConverter("NestAreas", null)]
	public List<List<Vector2>> NestAreas = new List<List<Vector2>>();

	private NestOrigin origin;

	private NestingPartOrder partOrder;

	private bool placePartInPart = true;

	private bool convexShapesOnly;

	[FloatOption("Margin", null, 0.1f, 1000f, 0.2f, "mm")]
	public float Margin
	{
		get
		{
			return this.margin;
		}
		set
		{
			this.margin = value;
		}
	}

	[BoolEditor("UseCustomAngles", null)]
	public bool UseCustomAngles
	{
		get
		{
			return this.useCustomAngles;
		}
		set
		{
			this.useCustomAngles = value;
		}
	}

	[IntRange("NrOfRotationsToTry", null, 1, 50, 1, "-", false)]
	public int NrOfRotationsToTry
	{
		get
		{
			return this.nrOfRotationsToTry;
		}
		set
		{
			this.nrOfRotationsToTry = value;
		}
	}

	[FloatListConverter("CustomRotationAngles", null)]
	public List<float> CustomRotationAngles
	{
		get
		{
			return this.customRotationAngles;
		}
		set
		{
			this.customRotationAngles = value;
		}
	}

	[BoolEditor("SmartRotationAngles", null)]
	public bool SmartRotationAngles
	{
		get
		{
			return this.smartRotationAngles;
		}
		set
		{
			this.smartRotationAngles = value;
		}
	}

	[BoolEditor("OverLapBasePlates", null)]
	public bool OverlapBasePlates
	{
		get
		{
			return this.overlapBasePlates;
		}
		set
		{
			this.overlapBasePlates = value;
		}
	}

	[BoolEditor("NestAroundHolesInPlatform", null)]
	public bool NestAroundHolesInPlatform
	{
		get
		{
			return this.nestAroundHolesInPlatform;
		}
		set
		{
			this.nestAroundHolesInPlatform = value;
		}
	}

	[BoolEditor("IrregularShapeNesting", null)]
	public bool IrregularShapeNesting
	{
		get
		{
			return this.irregularShapeNesting;
		}
		set
		{
			this.irregularShapeNesting = value;
		}
	}

	[EnumOption("Origin", null, typeof(NestOrigin), false)]
	public NestOrigin Origin
	{
		get
		{
			return this.origin;
		}
		set
		{
			this.origin = value;
		}
	}

	[EnumOption("PartOrder", null, typeof(NestingPartOrder), false)]
	public NestingPartOrder PartOrder
	{
		get
		{
			return this.partOrder;
		}
		set
		{
			this.partOrder = value;
		}
	}

	[BoolEditor("PlacePartInPart", null)]
	public bool PlacePartInPart
	{
		get
		{
			return this.placePartInPart;
		}
		set
		{
			this.placePartInPart = value;
		}
	}

	[BoolEditor("ConvexShapesOnly", null)]
	public bool ConvexShapesOnly
	{
		get
		{
			return this.convexShapesOnly;
		}
		set
		{
			this.convexShapesOnly = value;
		}
	}

	public NestingSettings()
	{
	}
}

internal static class UnixTimeConverter
{
	public static int ToUnixTime(DateTime time)
	{
		// The time is used as given, with no conversion to UTC, and the fractional seconds are
		// truncated by the int cast. For example, a time 90.7 seconds after the epoch gives 90. An
		// int holds only about 68 years on either side of the epoch.
		return (int)time.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
	}

	public static long UnixTimeNow()
	{
		// The current time is converted to UTC first, so the offset is zero and the result is the
		// true epoch seconds, truncated.
		return new DateTimeOffset(DateTime.Now.ToUniversalTime()).ToUnixTimeSeconds();
	}

	public static DateTime FromUnixTime(long seconds)
	{
		// Returns local wall-clock time with an unspecified Kind. Passing this back to ToUnixTime,
		// which does no conversion, gives a value shifted by the local UTC offset.
		return DateTimeOffset.FromUnixTimeSeconds(seconds).ToLocalTime().DateTime;
	}
}

internal sealed class OutlineIcon : GlyphRenderer
{
	protected override void Initialize()
	{
		SKColor color = UiTheme.GetFillColor();
		DrawSquareGrid(color, 2f);
	}
}

internal sealed class CallbackTask : StyledControl
{
	/// <summary>
	/// This is a public field, so it can be swapped after construction. ExecuteCore reads it at run
	/// time.
	/// </summary>
	public Action Callback;

	public CallbackTask(CompletionCallback completion, ProgressCallback progress, Action callback)
		: base(completion, progress)
	{
		Callback = callback;
	}

	protected override void ExecuteCore()
	{
		// A null callback makes the task finish without doing anything.
		Callback?.Invoke();
	}
}
