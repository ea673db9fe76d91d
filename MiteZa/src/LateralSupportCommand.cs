/*
 * Builds an implicit-surface support volume beside or below one selected model. Execute checks the
 * settings and installs a BatchProcessJob as the session's active overlay for background work.
 * BuildSupports does the geometry. It takes a VolumeMesher per model id from a shared cache and
 * makes a footprint, either a box or an outline, from selected faces or points. It bounds that
 * footprint by a distance band around the model, can hollow it or fill it with a gyroid, and then
 * applies bottom, top and optional back projectors together with drainage holes. The static
 * Results, EntryCache and Current persist across calls until ClearCache resets them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa;
using MiteZa.fsettings;
using MiteZa.objects;

[MenuItem(CommandCategory.Supports, "The lateral support command allows you to create a volume of support next to / below your parts. This can give thin parts extra stiffness during printing.", 0)]
internal sealed class LateralSupportCommand : DocumentBase
{
	/// <summary>
	/// Set by BuildSupports to the footprint shape cast to IGizmoHandle, or null when the shape
	/// does not implement it. ClearCache resets it.
	/// </summary>
	public static IGizmoHandle Current;

	/// <summary>
	/// Shared list that BuildSupports clears and refills with one surface on each call, so a list
	/// reference returned earlier changes on the next call.
	/// </summary>
	public static List<ImplicitSurface> Results = new List<ImplicitSurface>();

	/// <summary>
	/// Meshers keyed by model id and reused across BuildSupports calls, so the volume is not
	/// recomputed for every call.
	/// </summary>
	public static Dictionary<Guid, VolumeMesher> EntryCache = new Dictionary<Guid, VolumeMesher>();

	public static ScaleRange Context = null;

	public LateralSupportCommand()
		: base(StringPool.GetString(313596828))
	{
		SetTag(StringPool.GetString(313689471));
		SetDescription(StringPool.GetString(313689448));
		SetLocked(false);
		SetItemType(typeof(PolygonLayer));
		SetCategory(ResourceStrings.GetText051());
		SetVisible(true);
	}

	public override string GetToolName()
	{
		return ResourceStrings.LocalizedString312();
	}

	public override string GetToolDescription()
	{
		return ResourceStrings.LocalizedString313();
	}

	/// <summary>
	/// Always available under the TorreTro white label; otherwise a paid license is required.
	/// </summary>
	public override bool IsSupported()
	{
		if (UiTheme.GetWhiteLabel() == WhiteLabel.TorreTro)
		{
			return true;
		}
		return HasPaidLicense();
	}

	protected override void OnChanged(EventArgs e)
	{
		base.OnChanged(e);
		// The panel and its document are created only when the main form allows a
		// LateralSupportPanel to be shown.
		if (AppBootstrap.GetMainForm().CanShowPanel<LateralSupportPanel>())
		{
			Document document = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313596800), false);
			LateralSupportPanel panel = new LateralSupportPanel(document);
			Attach(panel, document);
		}
	}

	public void HandleEvent(PathSegment segment)
	{
	}

	public void ResetState()
	{
		SetActive(false);
	}

	public CommandResult Execute(ProgressCallback progress, CompletionCallback completion, LateralSupportSettings settings)
	{
		// A validation error or an empty selection is reported to headless output and returns
		// Error before any job is created. For an empty selection the message is followed by the
		// part id.
		string errorMessage = settings.GetValidationError();
		if (!string.IsNullOrEmpty(errorMessage))
		{
			AppBootstrap.WriteHeadlessLine(errorMessage);
			return CommandResult.Error;
		}
		if (settings.selectedObjects.Count == 0)
		{
			string text = StringPool.GetString(313643042);
			Guid partId = settings.PartId;
			AppBootstrap.WriteHeadlessLine(text + partId.ToString());
			return CommandResult.Error;
		}
		// The job becomes the active overlay but is set inactive. BackgroundWorkStarted tells the
		// caller that the outcome arrives later, not in this return value.
		PrintSession.SetActiveOverlay(new BatchProcessJob(progress, completion, settings));
		PrintSession.GetActiveOverlay().SetActive(false);
		return CommandResult.BackgroundWorkStarted;
	}

	/// <summary>
	/// Command-line path: the parameters are applied to fresh default settings, and the job is
	/// started with null progress and completion callbacks.
	/// </summary>
	public override CommandResult Execute(params string[] parameters)
	{
		LateralSupportSettings settings = new LateralSupportSettings();
		if (!settings.ValidateFilters(parameters))
		{
			return CommandResult.InvalidArguments;
		}
		return Execute(null, null, settings);
	}

	public override void Persist()
	{
		LateralSupportSettings settings = new LateralSupportSettings();
		// Prints the title with a fixed substring removed, then a separator, then the property
		// description of default settings.
		AppBootstrap.WriteHeadlessLine(Title().Replace(StringPool.GetString(313782613), string.Empty) + StringPool.GetString(313760837) + settings.DescribeProperties());
	}

	/// <summary>
	/// Any cached mesher is reused for solid or gyroid infill. For hollow infill a cached mesher is
	/// dropped when its offset is below 1.09 × (ModelOffset + OuterWallThickness). New meshers are
	/// built at 1.1 × that sum. Example: offset 1 and wall 2 require at least 3.27 and build 3.3,
	/// so a mesher built for the same settings is kept.
	/// </summary>
	private static void EnsureMesher(StlModel model, LateralSupportSettings settings)
	{
		if (EntryCache.ContainsKey(model.Id))
		{
			VolumeMesher cached = EntryCache[model.Id];
			if ((settings.InfillType == LateralSupportInfillType.Hollow || settings.InfillType == LateralSupportInfillType.HollowWithGyroid) && cached.Offset < 1.09f * (settings.ModelOffset + settings.OuterWallThickness))
			{
				EntryCache.Remove(model.Id);
			}
		}
		if (!EntryCache.ContainsKey(model.Id))
		{
			Vector32 size = model.GetBoundingBox().Size();
			// The resolution is the bounding-box diagonal divided by 150, so a 300-unit diagonal
			// gives 2. Only the model's first child mesh is meshed.
			float resolution = Vector32.Length(ref size) / 150f;
			VolumeMesher mesher = new VolumeMesher(model.GetChildren().First(), resolution, false, 1.1f * (settings.ModelOffset + settings.OuterWallThickness), false, true, null, null);
			mesher.Compute(null);
			EntryCache.Add(model.Id, mesher);
		}
	}

	/// <summary>
	/// Returns the highest point through highestPoint, keeping the first one on ties, and a fitted
	/// plane normal flipped to have negative Z. When no plane fits, or |normal.Z| &lt; 0.05 as with
	/// points on a vertical wall, it returns straight up.
	/// </summary>
	private static Vector32 FindPlaneNormal(List<Vector32> points, out Vector32 highestPoint)
	{
		float maxHeight = float.MinValue;
		highestPoint = Vector32.Zero;
		foreach (Vector32 point in points)
		{
			if (point.Z > maxHeight)
			{
				maxHeight = point.Z;
				highestPoint = point;
			}
		}
		LightBeam? plane = Intersections.FitPlane(points);
		if (!plane.HasValue)
		{
			return Vector32.Up;
		}
		Vector32 normal = plane.Value.GetDirection();
		if (Math.Abs(normal.Z) < 0.05f)
		{
			return Vector32.Up;
		}
		if (normal.Z > 0f)
		{
			normal *= -1f;
		}
		return normal;
	}

	public static List<ImplicitSurface> BuildSupports(LateralSupportSettings settings)
	{
		Results.Clear();
		// Only the first selected model is used, so the selection must not be empty.
		StlModel model = settings.selectedObjects[0];
		EnsureMesher(model, settings);
		float topHeight = -1000f;
		Vector32 direction = Vector32.Zero;
		Vector32 anchor = Vector32.Zero;
		ScaleRange range = new ScaleRange(EntryCache[model.Id], settings.ModelOffset);
		ImplicitSurface shape = null;
		if (settings.Shape == LateralSupportShape.BoundingBox)
		{
			BoundingBox3 box;
			if (settings.SelectionType == LateralSupportSelectionType.ManualFaceSelection)
			{
				box = new BoundingBox3(settings.SelectedFaces, model.GetChildren().First());
				direction = model.GetChildren().First().SumPoints(settings.SelectedFaces);
				anchor = model.GetChildren().First().AveragePoints(settings.SelectedFaces);
			}
			else
			{
				box = new BoundingBox3(settings.SelectedPoints);
				direction = FindPlaneNormal(settings.SelectedPoints, out anchor);
			}
			// The top height is taken before inflation. The box then grows by ShapeOffset in X and
			// Y only, and its floor drops to twice the wall thickness below zero: a wall of 2 puts
			// it at -4.
			topHeight = box.GetMax().Z;
			box.Inflate(settings.ShapeOffset, settings.ShapeOffset, 0f);
			Vector32 boxMin = box.GetMin();
			box.SetMin(new Vector32(boxMin.ToXY(), -settings.OuterWallThickness * 2f));
			shape = new GizmoHandle(box);
		}
		else if (settings.Shape == LateralSupportShape.Extrusion)
		{
			if (settings.SelectionType == LateralSupportSelectionType.ManualFaceSelection)
			{
				FoldableMesh mesh = model.GetChildren().First();
				// In face mode the footprint is the outer loop of the selected faces, and its
				// highest vertex sets the top height.
				List<Vector32> outline = mesh.GetOuterLoop(settings.SelectedFaces);
				topHeight = outline.Max((Vector32 off) => off.Z);
				direction = mesh.SumPoints(settings.SelectedFaces);
				anchor = mesh.AveragePoints(settings.SelectedFaces);
				shape = new ModelBounds(outline);
			}
			else
			{
				topHeight = settings.SelectedPoints.Max((Vector32 point) => point.Z);
				shape = new ModelBounds(settings.SelectedPoints);
				direction = FindPlaneNormal(settings.SelectedPoints, out anchor);
			}
			// The outline is widened only for a positive offset; zero or a negative offset leaves
			// it as it is.
			if (settings.ShapeOffset > 0f)
			{
				shape = new OffsetTransform(shape, settings.ShapeOffset);
			}
		}
		List<ImplicitSurface> cutters = new List<ImplicitSurface>();
		Vector32 bound = shape.GetMax();
		Vector32 bottomStart = new Vector32(bound.ToXY(), -1000f);
		bound = shape.GetMin();
		Vector32 bottomEnd = new Vector32(bound.ToXY(), 0f);
		bound = shape.GetMidpoint();
		// Both projectors span the shape's XY extent from Z -1000 to 0. The bottom one points up
		// from the XY midpoint at Z 0; the top one points down from the midpoint at topHeight.
		AxisProjector bottom = new AxisProjector(bottomStart, bottomEnd, new Vector32(bound.ToXY(), 0f), Vector32.Up);
		cutters.Add(bottom);
		bound = shape.GetMax();
		Vector32 topStart = new Vector32(bound.ToXY(), -1000f);
		bound = shape.GetMin();
		Vector32 topEnd = new Vector32(bound.ToXY(), 0f);
		bound = shape.GetMidpoint();
		AxisProjector top = new AxisProjector(topStart, topEnd, new Vector32(bound.ToXY(), topHeight), -Vector32.Up);
		cutters.Add(top);
		if (settings.SubtractBackSide)
		{
			bound = shape.GetMax();
			Vector32 backStart = new Vector32(bound.ToXY(), -1000f);
			bound = shape.GetMin();
			// The optional back projector is anchored at the anchor point found above and aligned
			// with the selection's direction vector.
			AxisProjector back = new AxisProjector(backStart, new Vector32(bound.ToXY(), 0f), anchor, direction);
			cutters.Add(back);
		}
		Current = shape as IGizmoHandle;
		// The footprint is combined with the distance band around the model at ModelOffset.
		ImplicitSurface body = new MaxDistanceNode(shape, range);
		if (settings.InfillType == LateralSupportInfillType.Hollow || settings.InfillType == LateralSupportInfillType.HollowWithGyroid)
		{
			ImplicitSurface outer = body;
			// Hollow infill pairs the body with a copy offset inward by the wall thickness. The
			// gyroid variant adds a gyroid kept within the outer body pulled in by half a wall, so
			// a wall of 2 gives 1.
			OffsetTransform inner = new OffsetTransform(body, -settings.OuterWallThickness);
			body = new MaxDistanceNode(body, inner);
			if (settings.InfillType == LateralSupportInfillType.HollowWithGyroid)
			{
				WaveModifier gyroid = new WaveModifier(outer, settings.InfillPatternSize, settings.InfillWallThickness);
				OffsetTransform clip = new OffsetTransform(outer, -0.5f * settings.OuterWallThickness);
				CombinedRegion infill = new CombinedRegion(gyroid, clip);
				body = new CompositeShape(body, infill);
			}
			if (settings.DrainageHoles)
			{
				float diameter = settings.DrainageHoleDiameter;
				Vector32 max = shape.GetMax();
				Vector32 min = shape.GetMin();
				Vector32 mid = shape.GetMidpoint();
				// Two holes of the configured diameter run at Z 0 through the midpoint, one along
				// X and one along Y, with their ends at ten times the shape's max and min
				// coordinates.
				cutters.Add(new BoundsPair(new Vector32(max.X * 10f, mid.Y, 0f), new Vector32(min.X * 10f, mid.Y, 0f), diameter));
				cutters.Add(new BoundsPair(new Vector32(mid.X, max.Y * 10f, 0f), new Vector32(mid.X, min.Y * 10f, 0f), diameter));
			}
		}
		else if (settings.InfillType == LateralSupportInfillType.Gyroid)
		{
			// Solid gyroid infill is bounded by the body itself and has no separate shell.
			WaveModifier gyroid = new WaveModifier(body, settings.InfillPatternSize, settings.InfillWallThickness);
			body = new CombinedRegion(body, gyroid);
		}
		// All cutters are applied to the body in a single node, and Results holds only this
		// surface.
		ImplicitSurface result = new CompositeDistance(body, cutters.ToArray());
		Results.Add(result);
		return Results;
	}

	/// <summary>
	/// Each mesher's field is cleared before its cache entry is removed. Emptying Results and
	/// Current afterwards means the next BuildSupports call rebuilds its meshers.
	/// </summary>
	public static void ClearCache()
	{
		foreach (KeyValuePair<Guid, VolumeMesher> entry in EntryCache)
		{
			entry.Value.ClearField();
		}
		EntryCache.Clear();
		Results.Clear();
		Current = null;
	}
}
