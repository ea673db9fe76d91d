/*
 * Tool commands and helper types for a scene of StlModel objects: a panel that moves stale
 * default-mode models to the height of a chosen support-mode model, a command that adds text to a
 * single model, a command that joins two picked points with a long sprue, and small holders for
 * tagged payloads, beam selections and named config entries. Each command tries to become
 * PrintSession's active tool in OnChanged, and its callbacks build change objects that reach
 * PrintSession.ActiveDocument in one ApplyChange or Submit call. Adding text runs Execute, then
 * BuildTextShape, which makes and scales one outline per character and gets a position, normal and
 * direction for each glyph, then PlaceGlyph, which moves each glyph's triangles into place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.fobject;
using MiteZa.objects;

internal sealed class TaggedPayload
{
	private Guid identifier;

	private object payload;

	/// <summary>
	/// The identifier defaults to Guid.Empty when the caller gives none.
	/// </summary>
	public TaggedPayload(object payload, Guid identifier = default)
	{
		SetIdentifier(identifier);
		SetPayload(payload);
	}

	public Guid GetIdentifier()
	{
		return identifier;
	}

	public void SetIdentifier(Guid value)
	{
		identifier = value;
	}

	public object GetPayload()
	{
		return payload;
	}

	public void SetPayload(object value)
	{
		payload = value;
	}
}
internal sealed class ItemBatchSync : ControlPanelBase
{
	private List<string> names;

	private List<StlModel> models;

	private Label2 label;

	private GridLayout grid;

	private ISelectableList<ImageListItem> selector;

	/// <summary>
	/// The floors are the support-mode models (the floor filter of FloorAssignmentTool); the
	/// selector lists the build platform as an unnamed first entry, then each floor by name.
	/// </summary>
	public ItemBatchSync(IPanelView view) : base(view, ResourceStrings.ResourceText192(), true, true, false)
	{
		models = PrintSession.Models.Where((StlModel model) => model.GetMode() == ObjectKind.Support).ToList();
		names = new List<string> { string.Empty };
		names.AddRange(models.Select((StlModel model) => model.Name));
		label = AppBootstrap.ViewRegistry.CreateGroupItem(string.Empty, null);
		grid = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
		selector = AppBootstrap.ViewRegistry.CreateObjectItem<ImageListItem>(string.Empty, string.Empty);
		BuildLayout();
	}

	private void BuildLayout()
	{
		InitializeCharts(true);
		grid.AddColumns(new float[1] { 100f });
		grid.AddRow(new object[1] { ResourceStrings.GetText257() });
		selector.SetDepth(300);
		selector.FObjects = ReflectionMapper.ToOptions(names);
		grid.AddRow(new object[1] { StringPool.GetString(313760837) });
		grid.AddRow(new object[1] { selector });
		label.AddChild(grid);
		baseControl.AddItems(new INamedObject[2] { label, chart });
	}

	/// <summary>
	/// Every stale default-mode model whose base height differs from the chosen floor height is
	/// moved to that height, along with each linked copy whose original id is that model's id.
	/// PrintSession.IsOrthographic is true only while these changes are gathered. The gathered
	/// changes are then appended to the composite from BuildSceneChanges and applied in a single
	/// ApplyChange call.
	/// </summary>
	protected override void OnPrimaryChanged(object sender, EventArgs e)
	{
		float baseHeight = GetLastItemValue();
		List<IProgressReporter> changes = new List<IProgressReporter>();
		PrintSession.IsOrthographic = true;
		foreach (StlModel model in from candidate in PrintSession.Models
			where candidate.GetIsStale()
			where candidate.GetMode() == ObjectKind.Default
			select candidate)
		{
			// Models already at the target height get no change at all, and neither do their
			// linked copies.
			if (model.GetBaseHeight() != baseHeight)
			{
				changes.Add(new ModelPlacement(model, model.GetBaseHeight(), baseHeight));
				foreach (FLinkedCopy copy in from linked in PrintSession.LinkedCopies
					where linked.GetOriginalId().Equals(model.Id)
					select linked)
				{
					changes.Add(new LinkedCopyElevator(copy, copy.GetScale(), baseHeight));
				}
			}
		}
		PrintSession.IsOrthographic = false;
		CompositeNode sceneChanges = PrintSession.BuildSceneChanges(null);
		sceneChanges.AddRange(changes);
		PrintSession.ActiveDocument.ApplyChange(sceneChanges, false);
	}

	/// <summary>
	/// Selector index 0 is the build platform and yields height 0. Any other index i maps to
	/// models[i - 1], because the names list starts with one extra entry. For example, index 2
	/// gives the Z size of the bounding box of models[1].
	/// </summary>
	public float GetLastItemValue()
	{
		if (selector.GetSelectedIndex() == 0)
		{
			return 0f;
		}
		return models[selector.GetSelectedIndex() - 1].GetBoundingBox().Size().Z;
	}

	protected override void OnSecondaryChanged(object sender, EventArgs e)
	{
	}
}
internal sealed class HelpCommand2 : DocumentBase
{
	public HelpCommand2()
		: base(StringPool.GetString(313782110))
	{
		SetTag(StringPool.GetString(313738466));
		SetDescription(StringPool.GetString(313738389));
		DefaultHeight = 1044;
		SetItemType(typeof(FaceIconShape));
		SetCategory(ResourceStrings.LocalizedString102());
		SetDeletable(false);
	}

	public override string GetToolName()
	{
		return ResourceStrings.GetText253();
	}

	public override string GetToolDescription()
	{
		return ResourceStrings.GetText256();
	}

	protected override void OnChanged(EventArgs e)
	{
		base.OnChanged(e);
		// Builds an UpdatePanel from a new entry, the current version and the published versions,
		// then runs its Update.
		new UpdatePanel(AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313643771), true), PrintSession.CurrentVersion, true, PrintSession.PublishedVersions).Update();
	}
}
[MenuItem(CommandCategory.Mesh, "\r\nWith the text command you can add text to your mesh. You can click 2 points along which the text will be placed.\r\n", 0)]
internal sealed class TextCommand : DocumentBase
{
	private Dictionary<string, TextOutline> glyphCache = new Dictionary<string, TextOutline>();

	public TextCommand()
		: base(StringPool.GetString(313781677))
	{
		SetTag(StringPool.GetString(313722274));
		SetDescription(StringPool.GetString(313735697));
		SetLocked(false);
		SetItemType(typeof(BottomPanelLayout));
		SetCategory(ResourceStrings.LocalizedString125());
		DefaultHeight = 1162;
		SetVisible(true);
	}

	public override string GetToolName()
	{
		return ResourceStrings.GetText056();
	}

	public override string GetToolDescription()
	{
		return ResourceStrings.GetText057();
	}

	/// <summary>
	/// Sets up a persistent, blocking menu item that calls OnPointPicked for each pick and
	/// OnCancelled on cancel. Highlighting and activation happen only if PrintSession accepts it as
	/// the active tool. A SelectionTool2 is attached only when the main form's active tool is
	/// already of that type.
	/// </summary>
	protected override void OnChanged(EventArgs e)
	{
		base.OnChanged(e);
		ActionMenuItem menuItem = new ActionMenuItem(ResourceStrings.GetText059(), OnCancelled, null);
		menuItem.SetIsPersistent(true);
		menuItem.SetIsBlocking(true);
		menuItem.SetOnCommand(OnPointPicked);
		if (PrintSession.SetActiveTool(menuItem, false))
		{
			SetHighlighted(true);
			SetActive(true);
			if (AppBootstrap.GetMainForm().IsActiveToolType<SelectionTool2>())
			{
				Document document = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313643056), false);
				SelectionTool2 tool = new SelectionTool2(document);
				menuItem.SetOnEnter(tool.RaiseSecondaryClick);
				Attach(tool, document);
			}
		}
	}

	/// <summary>
	/// Draws a blue guide line of width 2 only when the viewport holds exactly one item and that
	/// item is owned by the segment's source. Both endpoints are pushed one tenth of the way along
	/// the segment end and the item's alignment.
	/// </summary>
	public void OnPointPicked(PathSegment segment)
	{
		if (AppBootstrap.GetMainForm().Viewport.items.Items.Count == 1)
		{
			PickablePanel pick = AppBootstrap.GetMainForm().Viewport.items.Items[0];
			if (pick.Owner == segment.Source)
			{
				AppBootstrap.GetMainForm().Viewport.DrawLine(segment.Start + segment.End * 0.1f, pick.anchor + pick.alignment * 0.1f, SkiaSharp.SKColors.Blue, 2f);
			}
		}
	}

	public void OnCancelled()
	{
		SetActive(false);
	}

	/// <summary>
	/// Needs exactly one selected model. With none it reports the part id and returns
	/// InvalidArguments, and with several it returns Error. Placement 0 attaches the text mesh as a
	/// BasicMeshSupport. Any other value first colors the mesh with NodeColor and attaches it as an
	/// ExemptGroup. Either way the result is bound to the model with ElementBinding.
	/// </summary>
	public CommandResult Execute(TextShapeSettings settings)
	{
		if (settings.selectedObjects.Count == 0)
		{
			AppBootstrap.WriteHeadlessLine(StringPool.GetString(313643042) + settings.PartId.ToString());
			return CommandResult.InvalidArguments;
		}
		if (settings.selectedObjects.Count != 1)
		{
			AppBootstrap.WriteHeadlessLine(StringPool.GetString(313643012));
			return CommandResult.Error;
		}
		StlModel model = settings.selectedObjects[0];
		FoldableMesh mesh = BuildTextShape(settings);
		string name = ResourceStrings.GetString012() + StringPool.GetString(313760837) + settings.Text;
		if (settings.Placement == 0)
		{
			BasicMeshSupport support = new BasicMeshSupport(model, mesh, name);
			ElementBinding binding = new ElementBinding(model, support);
			PrintSession.ActiveDocument.ApplyChange(binding, false);
		}
		else
		{
			mesh.SetColorClamped(PrintSession.GetAppSettings().NodeColor);
			ExemptGroup group = new ExemptGroup(model, mesh, name, new FAttachedObjectSettings());
			ElementBinding binding = new ElementBinding(model, group);
			PrintSession.ActiveDocument.ApplyChange(binding, false);
		}
		return CommandResult.Success;
	}

	/// <summary>
	/// Fills a fresh TextShapeSettings from the arguments. If ValidateFilters rejects them, it
	/// returns InvalidArguments before any geometry is built.
	/// </summary>
	public override CommandResult Execute(params string[] args)
	{
		TextShapeSettings settings = new TextShapeSettings();
		if (!settings.ValidateFilters(args))
		{
			return CommandResult.InvalidArguments;
		}
		return Execute(settings);
	}

	/// <summary>
	/// Writes the command title, with one substring removed, followed by the property description
	/// of a default TextShapeSettings.
	/// </summary>
	public override void Persist()
	{
		TextShapeSettings settings = new TextShapeSettings();
		AppBootstrap.WriteHeadlessLine(Title().Replace(StringPool.GetString(313782613), string.Empty) + StringPool.GetString(313760837) + settings.DescribeProperties());
	}

	/// <summary>
	/// A glyph is returned from glyphCache when its character is already a key. Otherwise a new
	/// outline is made at size 1, rendered, and shifted on X so its center sits at X = 0, which
	/// makes each glyph's placement point its horizontal middle. It is then passed -0.5 through
	/// ApplyOffsets.
	/// </summary>
	private TextOutline GetGlyph(string character, string fontFamily)
	{
		if (glyphCache.ContainsKey(character))
		{
			return glyphCache[character];
		}
		TextOutline glyph = new TextOutline(character, fontFamily, 1f);
		glyph.RenderText();
		glyph.Translate(new Vector2(-glyph.GetCenter().VectorX, 0f));
		glyph.ApplyOffsets(-0.5f);
		return glyph;
	}

	public FoldableMesh BuildTextShape(TextShapeSettings settings)
	{
		List<TextOutline> glyphs;
		StlModel model;
		List<RangeBounds> placements;
		int index;
		int position;
		model = settings.selectedObjects[0];
		glyphs = new List<TextOutline>();
		float height;
		// Spaces become '-' before the outlines are built, so a space is turned into an outline
		// like any other character. Characters whose outline is not valid are dropped, which
		// shifts every later glyph down one index.
		string text = settings.Text.Replace(' ', '-');
		TextOutline glyph;
		List<Triangle2> triangles;
		string character;
		float maxY;
		float minY;
		for (position = 0; position < text.Length; position++)
		{
			character = text[position].ToString();
			glyph = GetGlyph(character, settings.FontFamily);
			if (glyph.IsValid())
			{
				glyphs.Add(glyph);
			}
		}
		// Mirroring works in two steps: the glyph order is reversed here, and the X scale below is
		// negated.
		if (settings.Mirror)
		{
			glyphs.Reverse();
		}
		// Every glyph is scaled by the same factor, taken from the tallest combined extent, so
		// letters keep their relative sizes. For example, with settings.Height = 5 and glyphs
		// spanning Y from -0.2 to 0.8, the scale is 5 / 1 = 5. If no glyph is valid, an empty
		// mesh is returned.
		if (glyphs.Count == 0)
		{
			return new ConnectedMesh(PrintSession.GetAppSettings().NodeLineColor, new List<Triangle2>());
		}
		maxY = glyphs.Max(outline => outline.GetMax().VectorY);
		minY = glyphs.Min(outline => outline.GetMin().VectorY);
		height = maxY - minY;
		float scaleX = ((!settings.Mirror) ? (settings.Height / height) : (0f - settings.Height / height));
		float scaleY = settings.Height / height;
		// Depth is scaled by twice settings.Depth. For example, a Depth of 0.5 gives a Z factor of
		// 1.
		float scaleZ = settings.Depth * 2f;
		foreach (TextOutline outline in glyphs)
		{
			outline.Scale(scaleX, scaleY, scaleZ);
		}
		triangles = new List<Triangle2>();
		placements = null;
		if (settings.AutoPlace)
		{
			placements = GetAutoPlacements(model.GetChildren()[0], model, glyphs, settings);
		}
		else
		{
			placements = GetLinePlacements(model, glyphs, settings);
		}
		// Glyphs and placements are paired by index. When there are more placements than glyphs,
		// the loop is skipped and the mesh has no triangles. When there are fewer, the extra
		// glyphs are left out.
		if (placements.Count <= glyphs.Count)
		{
			for (index = 0; index < placements.Count; index++)
			{
				// Each placement's upper bound, lower bound and step size go into PlaceGlyph's
				// normal, position and direction parameters.
				PlaceGlyph(triangles, glyphs[index], placements[index].GetUpperBound(), placements[index].GetLowerBound(), placements[index].GetStepSize().Value);
			}
		}
		return new ConnectedMesh(PrintSession.GetAppSettings().NodeLineColor, triangles);
	}

	/// <summary>
	/// Builds a frame from the normal. Forward is the normalized cross of up and the text
	/// direction, and side is recomputed as the cross of forward and up, so side follows the text
	/// direction with the sideways part removed. Each triangle is cloned, rotated into that frame,
	/// then translated to the position, so the glyph's own triangles stay unchanged.
	/// </summary>
	private void PlaceGlyph(List<Triangle2> triangles, TextOutline glyph, Vector32 normal, Vector32 position, Vector32 direction)
	{
		Vector32 up = normal;
		Vector32 along = direction.Normalize();
		Vector32 side = Vector32.Cross(up, along);
		Vector32 forward = side.Normalize();
		side = Vector32.Cross(forward, up);
		Matrix42.CreateRotation(side.Normalize(), forward, up, out var rotation);
		Matrix42 translation = Matrix42.CreateTranslation(position);
		foreach (Triangle2 source in glyph.GetElements())
		{
			Triangle2 copy = source.Clone();
			copy.ApplyTransform(rotation);
			copy.ApplyTransform(translation);
			triangles.Add(copy);
		}
	}

	/// <summary>
	/// The first glyph sits at Point2 with Normal1. Each later glyph's distance along the line from
	/// Point2 to Point2Other grows by Spacing plus half of each neighbour's width. For example,
	/// with Spacing 1 and widths 2 and 4, the second center is at 0 + 1 + 1 + 2 = 4. A glyph is
	/// added only while its distance is below the line length, so when Point2 equals Point2Other no
	/// glyph is placed.
	/// </summary>
	private List<RangeBounds> GetLinePlacements(StlModel model, List<TextOutline> glyphs, TextShapeSettings settings)
	{
		Vector32 delta;
		int index;
		float distance;
		Vector32 normal;
		Vector32 position;
		float fraction;
		List<RangeBounds> placements = new List<RangeBounds>();
		// A second line, from Point2 and Point2Other each moved 1 unit along its normal, provides
		// the ray origins. Origins are found by moving from its start in the picked line's
		// direction.
		Vector32 rayLineStart = settings.Point2 + settings.Normal1 * 1f;
		Vector32 direction;
		Vector32 rayOrigin;
		Vector32 rayNormal;
		List<RayTriangle> hits;
		Vector32 rayLineEnd = settings.Point2Other + settings.Normal2 * 1f;
		delta = settings.Point2Other - settings.Point2;
		direction = delta.Normalize();
		delta = settings.Point2Other - settings.Point2;
		Vector32 rayDirection = delta.Normalize();
		distance = 0f;
		index = 0;
		normal = settings.Normal1;
		position = settings.Point2;
		while (true)
		{
			delta = settings.Point2 - settings.Point2Other;
			if (!(distance < delta.Length() && index < glyphs.Count))
			{
				break;
			}
			TextOutline current = glyphs[index];
			placements.Add(new RangeBounds(position, normal, direction, -1));
			index++;
			if (index < glyphs.Count)
			{
				TextOutline next = glyphs[index];
				distance = distance + settings.Spacing + current.GetSize().VectorX * 0.5f + next.GetSize().VectorX * 0.5f;
				Vector32 target = settings.Point2 + direction * distance;
				delta = settings.Point2Other - settings.Point2;
				fraction = distance / delta.Length();
				delta = rayLineEnd - rayLineStart;
				rayOrigin = rayLineStart + fraction * delta.Length() * rayDirection;
				delta = target - rayOrigin;
				rayNormal = delta.Normalize();
				// The ray starts 10 units behind its origin and points toward the straight-line
				// target, so it can hit the surface even when the target lies inside it.
				Vector32 rayStart = rayOrigin - 10f * rayNormal;
				ValueRange ray = new ValueRange(rayStart, rayNormal);
				position = target;
				// The blend weight is fraction on Normal2, so at fraction 0.25 the result is
				// 0.75·Normal1 + 0.25·Normal2, weighted toward the nearer picked normal.
				delta = (1f - fraction) * settings.Normal1 + fraction * settings.Normal2;
				normal = delta.Normalize();
				hits = model.GetLayoutResult().CastRayFiltered(ray, model.GetChildren().First());
				// With a hit, the nearest hit point replaces the straight-line target, and the
				// transformed vertex at the hit's vertex index replaces the blended normal.
				// Without a hit, the target and blended normal are kept.
				if (hits.Count > 0)
				{
					RayTriangle nearest = hits.OrderBy((RayTriangle hit) => hit.GetHitDistance()).First();
					normal = model.GetChildren().First().GetTransformedVertex(nearest.VertexIndex);
					position = nearest.GetHitPoint();
				}
			}
		}
		return placements;
	}

	/// <summary>
	/// Slices the mesh in one layer built from the tallest glyph height, takes the outline with the
	/// largest perimeter, and places glyph centers along it. Each center is matched to the segment
	/// whose running length range contains it. The outward normal is the segment direction turned
	/// in the XY plane as (y, -x, 0).
	/// </summary>
	private List<RangeBounds> GetAutoPlacements(FoldableMesh mesh, StlModel model, List<TextOutline> glyphs, TextShapeSettings settings)
	{
		List<Polygon> outlines;
		float offset;
		int glyphIndex;
		int vertexIndex;
		List<Point2D> vertices;
		Vector32 direction;
		List<RangeBounds> placements = new List<RangeBounds>();
		mesh.GetTransformedVertices();
		mesh.GetDisplayVertices();
		float maxHeight = glyphs.Max((TextOutline glyph) => glyph.GetSize().VectorY);
		try
		{
			TrackBuilder builder = new TrackBuilder(new List<LayerInfo> { new LayerInfo(maxHeight, 0.5f * maxHeight, 0) }, false);
			builder.IsCancelled = () => false;
			builder.AddItem(model.Id, Guid.Empty, mesh);
			builder.Build(0f);
			outlines = builder.Layers[0].GetPolygons();
			foreach (Polygon outline in outlines)
			{
				outline.RecomputePerimeter();
			}
			outlines = outlines.OrderByDescending((Polygon outline) => outline.GetPerimeter()).ToList();
			Polygon longest = outlines[0];
			vertices = longest.Vertices;
			float elevation = (float)longest.Elevation;
			List<float> centers = new List<float>();
			offset = 0f;
			// Center distances build up the same way as in GetLinePlacements. For example, with
			// widths 2 and 2 and Spacing 1, the centers are at 1 and 4.
			for (glyphIndex = 0; glyphIndex < glyphs.Count; glyphIndex++)
			{
				if (glyphIndex == 0)
				{
					offset = glyphs[glyphIndex].GetSize().VectorX / 2f;
				}
				else
				{
					offset = offset + settings.Spacing + glyphs[glyphIndex - 1].GetSize().VectorX * 0.5f + glyphs[glyphIndex].GetSize().VectorX * 0.5f;
				}
				centers.Add(offset);
			}
			offset = 0f;
			for (vertexIndex = 0; vertexIndex < vertices.Count; vertexIndex++)
			{
				// The modulo adds the closing segment from the last vertex back to the first, so
				// the whole closed outline is walked.
				int nextIndex = (vertexIndex + 1) % vertices.Count;
				Vector32 segmentStart = new Vector32(CoreExtensions.ToFloat(vertices[vertexIndex]), elevation);
				Vector32 segmentEnd = new Vector32(CoreExtensions.ToFloat(vertices[nextIndex]), elevation);
				Vector32 segment = segmentEnd - segmentStart;
				float segmentLength = segment.Length();
				segment = segmentEnd - segmentStart;
				direction = segment.Normalize();
				foreach (float center in centers)
				{
					// Centers beyond the total perimeter match no segment and get no placement. A
					// center that falls exactly on a shared vertex matches both segments.
					if (center >= offset && center <= offset + segmentLength)
					{
						float along = center - offset;
						Vector32 point = segmentStart + direction * along;
						segment = new Vector32(direction.VectorY, 0f - direction.VectorX, 0f);
						Vector32 outward = segment.Normalize();
						placements.Add(new RangeBounds(point, outward, direction, -1));
					}
				}
				offset += segmentLength;
			}
		}
		catch (Exception)
		{
		}
		return placements;
	}
}
internal sealed partial class CurveCommand : DocumentBase
{
	public CurveCommand()
		: base(StringPool.GetString(313601288))
	{
		SetTag(StringPool.GetString(313725241));
		SetDescription(StringPool.GetString(313725241));
		SetItemType(typeof(ArrowedPolygonPath));
		SetModified(true);
		SetCategory(ResourceStrings.LocalizedString2012());
	}

	public override string GetToolName()
	{
		return ResourceStrings.LocalizedString1972();
	}

	public override string GetToolDescription()
	{
		return ResourceStrings.LocalizedString1972();
	}

	/// <summary>
	/// Becomes the active tool as a two-pick batch action. Only when that succeeds does it activate
	/// and show the attached-object panel with the long sprue settings.
	/// </summary>
	protected override void OnChanged(EventArgs e)
	{
		base.OnChanged(e);
		if (PrintSession.SetActiveTool(new ItemBatchAction(ResourceStrings.LocalizedString1972(), OnApplied, OnCancelled, false, 2, false), false))
		{
			SetHighlighted(true);
			SetActive(true);
			Document document = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313748856), true);
			AttachedObjectPanel2 panel = new AttachedObjectPanel2(document, true, PrintSession.GetAppSettings().SprueLongSettings);
			AppBootstrap.GetMainForm().ShowPanel(panel, document, true);
		}
	}

	/// <summary>
	/// The two points picked on a model become one long sprue between them. Two segments put one
	/// inner node in the middle, the fewest that give the sprue its middle diameter between the
	/// two object ends.
	/// </summary>
	public void OnApplied()
	{
		CompositeNode composite = new CompositeNode();
		foreach (var picks in ManualSupportPlacement.PicksByModel())
		{
			// Models with fewer than two picks are skipped. With more than two, only the first and
			// last picks are used.
			if (picks.Count() < 2)
			{
				continue;
			}
			// Each sprue is given its own Clone of the application's long sprue settings, not the
			// shared settings object.
			SprueLongElement sprue = new SprueLongElement(picks.Key, (FSprueLongSettings)PrintSession.GetAppSettings().SprueLongSettings.Clone());
			sprue.BuildSegments(picks.First().anchor, picks.Last().anchor, 2);
			composite.Add(new ElementBinding(picks.Key, sprue));
		}
		// Nothing is submitted when no model had enough picks.
		if (composite.HasChildren())
		{
			PrintSession.ActiveDocument.Submit(composite, false);
		}
	}

	public void OnCancelled()
	{
		SetActive(false);
	}
}
/// <summary>
/// Holds pending and selected beams, beam nodes and beam elements in separate lists.
/// </summary>
public sealed class ItemBuffer
{
	public List<Beam> pendingNodes = new List<Beam>();

	public List<BeamNode> pendingEdges = new List<BeamNode>();

	/// <summary>
	/// pendingJoints is the same list object as pendingEdges, so a change through either name shows
	/// in both.
	/// </summary>
	public List<BeamNode> pendingJoints => pendingEdges;

	public List<BeamElement> pendingGroups = new List<BeamElement>();

	public List<Beam> selectedNodes = new List<Beam>();

	public List<BeamNode> selectedEdges = new List<BeamNode>();

	public List<BeamElement> selectedGroups = new List<BeamElement>();

	/// <summary>
	/// Looks only at the three selected lists and ignores pending items.
	/// </summary>
	public bool HasSelectedItems()
	{
		if (selectedNodes.Count > 0)
		{
			return true;
		}
		if (selectedEdges.Count > 0)
		{
			return true;
		}
		return selectedGroups.Count > 0;
	}

	/// <summary>
	/// True when any of the six lists is non-empty, selected or pending.
	/// </summary>
	public bool HasAnyItems()
	{
		if (selectedNodes.Count > 0 || selectedEdges.Count > 0 || selectedGroups.Count > 0)
		{
			return true;
		}
		if (pendingNodes.Count <= 0 && pendingEdges.Count <= 0)
		{
			return pendingGroups.Count > 0;
		}
		return true;
	}

	/// <summary>
	/// Empties all six lists, which also empties pendingJoints.
	/// </summary>
	public void ClearAll()
	{
		pendingNodes.Clear();
		pendingEdges.Clear();
		pendingGroups.Clear();
		selectedNodes.Clear();
		selectedEdges.Clear();
		selectedGroups.Clear();
	}
}
internal sealed class NamedEntryList
{
	private string name;

	public List<ConfigEntry> entries = new List<ConfigEntry>();

	public string GetName()
	{
		return name;
	}

	public void SetName(string value)
	{
		name = value;
	}
}
