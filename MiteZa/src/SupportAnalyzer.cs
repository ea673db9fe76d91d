/*
 * Scans a list of STL models in the background for print problems and stores the findings per
 * model Id in the public dictionaries. ExecuteCore visits the models in order and waits for each
 * one to go idle. It records fold candidates and then, depending on the constructor switches,
 * slices the model once into polygon layers that the polygon detectors share. Those detectors mark
 * polygons through flag methods, grow groups breadth-first along containment links and merge
 * related groups. A separate raster path reslices the model on a coarse grid, shades cells that
 * lack support from below or from support tips, and tiles the layers into one atlas image.
 */
using MiteZa.objects;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

public sealed class SupportAnalyzer : BackgroundJobBase, IReportSession, IDisposable
{
	/// <summary>
	/// Models in the order ExecuteCore visits them; the list also supplies the index and count sent
	/// to the progress writer.
	/// </summary>
	private List<StlModel> models;

	/// <summary>
	/// Switches set once by the constructor. A model is sliced into shared layers only when at
	/// least one of the bad-design, enclosed, layer-closure, insufficient-support or broken-support
	/// switches is on.
	/// </summary>
	private bool findBadDesign;

	private bool findEnclosedFaces;

	private bool findBadLayerAdhesion;

	private bool findBadLayerClosure;

	private bool findInsufficientSupport;

	private bool findBrokenSupportParts;

	private bool findShallowParts;

	/// <summary>
	/// Fold candidates from the transformed vertices of each model's first child mesh, with one
	/// entry per model that passed the busy and mesh checks.
	/// </summary>
	public Dictionary<Guid, List<VertexRecord>> FoldCandidates = new Dictionary<Guid, List<VertexRecord>>();

	/// <summary>
	/// Groups built by DetectBadDesign from unsupported polygons, keeping only groups that pass
	/// IsLargeEnough.
	/// </summary>
	public Dictionary<Guid, List<PageLayout>> BlockGroups = new Dictionary<Guid, List<PageLayout>>();

	/// <summary>
	/// Enclosed-region groups from DetectEnclosedRegions; an entry exists only when the model was
	/// reported as enclosed.
	/// </summary>
	public Dictionary<Guid, List<IslandGroup>> IslandGroups = new Dictionary<Guid, List<IslandGroup>>();

	/// <summary>
	/// Groups of large cross-section polygons from DetectBrokenSupportParts, stored without a size
	/// filter.
	/// </summary>
	public Dictionary<Guid, List<ItemSelection>> CrossSectionGroups = new Dictionary<Guid, List<ItemSelection>>();

	/// <summary>
	/// Holes from DetectLayerClosureIssues that reach outside the nearest support-tip sphere, keyed
	/// by the Id of the first candidate polygon.
	/// </summary>
	public Dictionary<Guid, List<ItemGroup>> OverhangParts = new Dictionary<Guid, List<ItemGroup>>();

	public Dictionary<Guid, bool> LayerAdhesionFlags = new Dictionary<Guid, bool>();

	/// <summary>
	/// Result of MarkEnclosedPolygons per model, stored as false too, unless the run is cancelled
	/// before the store.
	/// </summary>
	public Dictionary<Guid, bool> EnclosedFlags = new Dictionary<Guid, bool>();

	/// <summary>
	/// Edge quads from DetectInsufficientSupport for runs of steep-enough vertices whose total
	/// length passes the minimum.
	/// </summary>
	public Dictionary<Guid, List<Quad>> ShallowQuads = new Dictionary<Guid, List<Quad>>();

	/// <summary>
	/// Tiled atlas of shaded layer rasters from DetectShallowParts; RasterFilters holds the
	/// matching grid geometry under the same Id.
	/// </summary>
	public Dictionary<Guid, byte[]> RasterByObject = new Dictionary<Guid, byte[]>();

	public Dictionary<Guid, ImageFilter> RasterFilters = new Dictionary<Guid, ImageFilter>();

	/// <summary>
	/// Slice spacing for the shared layer build; UpdateLayerStep resets it from the print profile
	/// before each model is sliced.
	/// </summary>
	private float layerStep = 0.05f;

	/// <summary>
	/// Stores the model list and the seven detector switches; no analysis happens until ExecuteCore
	/// runs.
	/// </summary>
	public SupportAnalyzer(ProgressCallback dockPanel, ExportContext form1, List<StlModel> items, bool generateBadDesign, bool identifyEnclosedFaces, bool generateBadLayerAdhesion, bool generateBadLayerClosure, bool generateInsufficentPartSupport, bool generateBrokenSupportParts, bool generateShallowParts)
		:base(form1, dockPanel)
	{
		models = items;
		findBadDesign = generateBadDesign;
		findEnclosedFaces = identifyEnclosedFaces;
		findBadLayerAdhesion = generateBadLayerAdhesion;
		findBadLayerClosure = generateBadLayerClosure;
		findInsufficientSupport = generateInsufficentPartSupport;
		findBrokenSupportParts = generateBrokenSupportParts;
		findShallowParts = generateShallowParts;
	}

	/// <summary>
	/// Processes each model in list order. A model is skipped without entries when IsBusy reports
	/// true or when its first child is not a ConnectedMesh.
	/// </summary>
	protected override void ExecuteCore()
	{
		AppBootstrap.GetConfigService().SendFile(ResourceStrings.GetText228(), AlertLevel.Trace, LogLevel.Diagnostics);
		foreach (StlModel item in models)
		{
			if (IsBusy())
			{
				continue;
			}
			FoldableMesh mesh = item.GetChildren().FirstOrDefault();
			if (!(mesh is ConnectedMesh))
			{
				continue;
			}
			// Polls every 100 ms while the model is busy; IsBusy is checked again afterwards so a
			// request raised during the wait skips the model.
			while (item.GetIsBusy())
			{
				Thread.Sleep(100);
			}
			if (IsBusy())
			{
				continue;
			}
			GetWriter()?.Invoke(ResourceStrings.GetText090() + StringPool.GetString(313760837) + item.Name, models.IndexOf(item), models.Count, null);
			// This entry is added before slicing, so a model cancelled in a later stage still
			// keeps it. Dictionary.Add throws if the same Id occurs twice in the list.
			FoldCandidates.Add(item.Id, mesh.FindFoldCandidates(mesh.GetTransformedVertices(), null, null, false));
			if (IsBusy())
			{
				continue;
			}
			// Only these five detectors read the polygon layers; the shallow-part and adhesion
			// checks run outside this block.
			if (findBadDesign || findEnclosedFaces || findBadLayerClosure || findInsufficientSupport || findBrokenSupportParts)
			{
				float extent = TickHelper.GetExtent(item);
				UpdateLayerStep();
				// Ticks are spaced by layerStep over the model extent, and IsCancelled lets the
				// builder stop as soon as IsBusy turns true.
				TrackBuilder builder = new TrackBuilder(TickHelper.CreateTicks(extent, layerStep), true)
				{
					UseFastPath = true,
					UseCoarsePath = true,
					EnableOverlayPass = true,
					IsCancelled = IsBusy,
					Operations = new List<BaseStep>(),
					ReportProgress = false
				};
				builder.AddItemsFrom(item);
				// DetectInsufficientSupport pairs vertices with mesh points one to one, so curve
				// reduction is switched off with epsilon zero when that check is on. The other
				// detectors then also see the unreduced layers.
				float epsilon = PrintSession.GetCurrentPrintProfile().CurveReductionEpsilon;
				if (findInsufficientSupport)
				{
					epsilon = 0f;
				}
				builder.Build(epsilon);
				List<Polygon>[] layers = builder.GetLaneSegments();
				// A missing or empty stack ends this model through continue, which also skips the
				// shallow-part and adhesion checks below.
				if (layers == null || layers.Length == 0)
				{
					continue;
				}
				if (IsBusy())
				{
					continue;
				}
				// The detectors share one layer stack and mark polygons through different flag
				// methods. None of them clears a flag, so marks from earlier detectors stay on the
				// polygons that later ones read.
				if (findBadLayerClosure)
				{
					DetectLayerClosureIssues(layers, item);
				}
				if (findInsufficientSupport)
				{
					DetectInsufficientSupport(layers, item);
				}
				if (findEnclosedFaces)
				{
					DetectEnclosedRegions(layers, item);
				}
				if (findBadDesign)
				{
					DetectBadDesign(layers, item);
				}
				if (findBrokenSupportParts)
				{
					DetectBrokenSupportParts(layers, item);
				}
			}
			// Shallow-part analysis slices the model itself, so it runs even when the layer block
			// above was not entered.
			if (findShallowParts)
			{
				DetectShallowParts(item);
			}
			if (findBadLayerAdhesion)
			{
				GetWriter()?.Invoke(ResourceStrings.GetText226() + StringPool.GetString(313760837) + item.Name, models.IndexOf(item), models.Count, string.Empty);
				bool hasAdhesionIssue = false;
				LayerAdhesionFlags.Add(item.Id, hasAdhesionIssue);
			}
		}
		// After the loop the job is marked as no longer running, and the stopped state goes to the
		// result callback.
		AppBootstrap.GetConfigService().StartJob(LogLevel.Diagnostics);
		running = false;
		resultCallback.Invoke(stopped, null);
	}

	/// <summary>
	/// Defaults to 0.05. With a LayerBuilder slicer, layer thicknesses of 100, 200 and 25 map to
	/// 0.1, 0.2 and 0.025. The comparisons are exact float equality, so a thickness of 100.5 keeps
	/// 0.05.
	/// </summary>
	private void UpdateLayerStep()
	{
		layerStep = 0.05f;
		if (PrintSession.GetSlicer() is LayerBuilder)
		{
			if (PrintSession.GetCurrentPrintProfile().LayerThickness == 100f)
			{
				layerStep = 0.1f;
			}
			if (PrintSession.GetCurrentPrintProfile().LayerThickness == 200f)
			{
				layerStep = 0.2f;
			}
			else if (PrintSession.GetCurrentPrintProfile().LayerThickness == 25f)
			{
				layerStep = 0.025f;
			}
		}
	}

	/// <summary>
	/// MarkEnclosedPolygons supplies seeds. Each seed not yet fixed grows breadth-first through
	/// containing polygons that are counterclockwise, not triangulated and not fixed. Overlapping
	/// groups are then merged, and small ones are dropped.
	/// </summary>
	private void DetectEnclosedRegions(List<Polygon>[] layers, StlModel model)
	{
		Stopwatch stopwatch = new Stopwatch();
		stopwatch.Start();
		List<Polygon> seeds = new List<Polygon>();
		bool enclosed = MarkEnclosedPolygons(layers, seeds);
		if (IsBusy())
		{
			return;
		}
		// The flag is stored before grouping. A cancellation during grouping therefore leaves an
		// EnclosedFlags entry with no IslandGroups entry.
		EnclosedFlags.Add(model.Id, enclosed);
		if (enclosed)
		{
			List<IslandGroup> groups = new List<IslandGroup>();
			foreach (Polygon seed in seeds)
			{
				if (IsBusy())
				{
					return;
				}
				// Marking fixed before enqueueing keeps a polygon out of a second group and out of
				// the queue twice. A seed already reached from an earlier seed starts no group.
				if (!seed.IsFixed())
				{
					IslandGroup group = new IslandGroup();
					Queue<Polygon> queue = new Queue<Polygon>();
					queue.Enqueue(seed);
					seed.SetFixed(true);
					while (queue.Count > 0)
					{
						Polygon current = queue.Dequeue();
						group.Members.Add(current);
						IEnumerable<Polygon> neighbours = from p in current.GetContainingPolygons()
						where p.IsCounterClockwise() && !p.IsTriangulated() && !p.IsFixed()
						select p;
						foreach (Polygon neighbour in neighbours)
						{
							neighbour.SetFixed(true);
							queue.Enqueue(neighbour);
						}
					}
					groups.Add(group);
				}
			}
			if (IsBusy())
			{
				return;
			}
			// Repeats until a pass finds no overlapping pair. Each hit calls RemoveMembersOf on
			// group i with group j, removes j and restarts, because the removal shifts indices.
			// Example: with A, B, C where only A overlaps C, pass one handles A and C and leaves A
			// and B; pass two finds nothing and stops.
			bool merging = true;
			while (merging)
			{
				bool merged = false;
				for (int i = 0; i < groups.Count; i++)
				{
					for (int j = 0; j < groups.Count; j++)
					{
						if (j != i && groups[i].Overlaps(groups[j]))
						{
							groups[i].RemoveMembersOf(groups[j]);
							groups.RemoveAt(j);
							merged = true;
							break;
						}
					}
					if (merged)
					{
						break;
					}
				}
				if (!merged)
				{
					merging = false;
				}
			}
			List<IslandGroup> value = (from g in groups
			where g.IsLargeEnough()
			select g).ToList();
			IslandGroups.Add(model.Id, value);
		}
		stopwatch.Stop();
		DebugDraw.LogDebugOutput(StringPool.GetString(313764829) + stopwatch.ElapsedMilliseconds.ToString() + StringPool.GetString(313764723));
	}

	/// <summary>
	/// CollectUnsupportedPolygons supplies seeds. Each seed not yet degenerate grows through
	/// containing polygons that are clockwise, not simple and not degenerate. Groups related by
	/// Contains are merged, and those passing IsLargeEnough are stored.
	/// </summary>
	private void DetectBadDesign(List<Polygon>[] layers, StlModel model)
	{
		Stopwatch stopwatch = new Stopwatch();
		stopwatch.Start();
		List<Polygon> seeds = new List<Polygon>();
		CollectUnsupportedPolygons(layers, seeds);
		if (IsBusy())
		{
			return;
		}
		List<PageLayout> groups = new List<PageLayout>();
		foreach (Polygon seed in seeds)
		{
			if (IsBusy())
			{
				return;
			}
			if (!seed.IsDegenerate())
			{
				PageLayout group = new PageLayout();
				Queue<Polygon> queue = new Queue<Polygon>();
				queue.Enqueue(seed);
				seed.SetDegenerate(true);
				while (queue.Count > 0)
				{
					Polygon current = queue.Dequeue();
					group.Entries.Add(current);
					IEnumerable<Polygon> neighbours = from p in current.GetContainingPolygons()
					where p.IsClockwise() && !p.IsSimple() && !p.IsDegenerate()
					select p;
					foreach (Polygon neighbour in neighbours)
					{
						neighbour.SetDegenerate(true);
						queue.Enqueue(neighbour);
					}
				}
				groups.Add(group);
			}
		}
		if (IsBusy())
		{
			return;
		}
		// Same restart-on-merge loop as for enclosed regions. Both indices run over the whole
		// list, so Contains is tried in both orders for every pair.
		bool merging = true;
		while (merging)
		{
			bool merged = false;
			for (int i = 0; i < groups.Count; i++)
			{
				for (int j = 0; j < groups.Count; j++)
				{
					if (j != i && groups[i].Contains(groups[j]))
					{
						groups[i].RemoveItemsOf(groups[j]);
						groups.RemoveAt(j);
						merged = true;
						break;
					}
				}
				if (merged)
				{
					break;
				}
			}
			if (!merged)
			{
				merging = false;
			}
		}
		List<PageLayout> value = (from g in groups
		where g.IsLargeEnough()
		select g).ToList();
		BlockGroups.Add(model.Id, value);
		stopwatch.Stop();
		DebugDraw.LogElapsed(StringPool.GetString(313764811), stopwatch);
	}

	private void DetectBrokenSupportParts(List<Polygon>[] layers, StlModel model)
	{
		Stopwatch stopwatch = new Stopwatch();
		stopwatch.Start();
		// Perimeters are refreshed first because the size test below reads GetPerimeter.
		foreach (List<Polygon> layer in layers)
		{
			foreach (Polygon polygon in layer)
			{
				polygon.RecomputePerimeter();
			}
		}
		if (IsBusy())
		{
			return;
		}
		// Limits scale with the build area: perimeter limit 2·(X+Y)·LargeCircumferencePct/100 and
		// area limit X·Y·LargeCrossSectionPct/100. A 100 by 60 machine with 10 percent for both
		// gives a perimeter limit of 32 and an area limit of 600.
		float minPerimeter = 2f * (PrintSession.GetAppSettings().LargeCircumferencePct / 100f) * (PrintSession.GetCurrentMachine().SizeX + PrintSession.GetCurrentMachine().SizeY);
		float minArea = PrintSession.GetCurrentMachine().SizeY * PrintSession.GetCurrentMachine().SizeX * PrintSession.GetAppSettings().LargeCrossSectionPct / 100f;
		List<ItemSelection> groups = new List<ItemSelection>();
		for (int i = 0; i < layers.Length; i++)
		{
			foreach (Polygon polygon in layers[i])
			{
				// A polygon counts as large when it reaches either limit. Only large polygons not
				// yet selected start a group.
				if (polygon.GetArea() < minArea && polygon.GetPerimeter() < minPerimeter)
				{
					continue;
				}
				if (polygon.IsSelected())
				{
					continue;
				}
				ItemSelection group = new ItemSelection();
				Queue<Polygon> queue = new Queue<Polygon>();
				queue.Enqueue(polygon);
				polygon.SetSelected(true);
				while (queue.Count > 0)
				{
					Polygon current = queue.Dequeue();
					group.Items.Add(current);
					IEnumerable<Polygon> neighbours = from p in current.GetContainingPolygons()
					where !p.IsSelected()
					select p;
					// Every reached neighbour is marked selected, but only large ones are enqueued
					// and added to the group. A small polygon therefore stops the growth and is
					// never grouped later.
					foreach (Polygon neighbour in neighbours)
					{
						neighbour.SetSelected(true);
						if (!(neighbour.GetArea() < minArea) || !(neighbour.GetPerimeter() < minPerimeter))
						{
							queue.Enqueue(neighbour);
						}
					}
				}
				groups.Add(group);
			}
		}
		if (IsBusy())
		{
			return;
		}
		// Groups sharing an item are combined by RemoveItems on the first and removal of the
		// second, restarting after each hit.
		bool merging = true;
		while (merging)
		{
			bool merged = false;
			for (int j = 0; j < groups.Count; j++)
			{
				for (int k = 0; k < groups.Count; k++)
				{
					if (k != j && groups[j].SharesItemWith(groups[k]))
					{
						groups[j].RemoveItems(groups[k]);
						groups.RemoveAt(k);
						merged = true;
						break;
					}
				}
				if (merged)
				{
					break;
				}
			}
			if (!merged)
			{
				merging = false;
			}
		}
		CrossSectionGroups.Add(model.Id, groups);
		stopwatch.Stop();
		DebugDraw.LogDebugOutput(StringPool.GetString(313764790) + stopwatch.ElapsedMilliseconds.ToString() + StringPool.GetString(313764723));
	}

	/// <summary>
	/// Reports whether the model has enclosed regions and fills result with their polygons. The
	/// triangulated mark spreads from seeds along containment links, sideways and from the layer
	/// below, then one layer up. Non-hole polygons left unmarked become candidates.
	/// </summary>
	private bool MarkEnclosedPolygons(List<Polygon>[] layers, List<Polygon> result)
	{
		// An empty stack counts as enclosed with no polygons; an empty bottom layer counts as not
		// enclosed.
		if (layers.Length == 0)
		{
			return true;
		}
		if (layers[0].Count == 0)
		{
			return false;
		}
		List<Polygon> seeds = new List<Polygon>();
		foreach (Polygon polygon in layers[0])
		{
			if (!polygon.IsNotHole())
			{
				continue;
			}
			seeds.Add(polygon);
		}
		// The hole loop breaks at the first match, so each polygon is seeded at most once per
		// layer.
		for (int i = 1; i < layers.Length; i++)
		{
			foreach (Polygon current in layers[i].Where(p => p.IsNotHole()))
			{
				foreach (Polygon inner in layers[i].Where(p => p.IsHole))
				{
					ContactKind relation = GeometryHelpers.ClassifyShapeRelation(inner, current, false);
					if (relation == ContactKind.equalInterior || relation == ContactKind.containingInterior || relation == ContactKind.containingExterior || relation == ContactKind.containedInteriorCongruent)
					{
						seeds.Add(current);
						break;
					}
				}
			}
		}
		// Without seeds nothing can be marked, so the model is reported as not enclosed.
		if (seeds.Count == 0)
		{
			return false;
		}
		foreach (Polygon seed in seeds)
		{
			PropagateTriangulated(seed);
		}
		// Candidates are rebuilt for each polygon, so a polygon marked earlier in the same layer
		// can mark later ones. The lazy Where also skips polygons marked during this loop.
		for (int i = 1; i < layers.Length; i++)
		{
			foreach (Polygon current in layers[i].Where(p => p.IsNotHole() && !p.IsTriangulated()))
			{
				List<Polygon> candidates = layers[i].Where(p => p.IsTriangulated()).ToList();
				candidates.AddRange(layers[i - 1].Where(p => p.IsTriangulated()).ToList());
				foreach (Polygon candidate in candidates)
				{
					ContactKind relation = GeometryHelpers.ClassifyShapeRelation(current, candidate, false);
					if (relation == ContactKind.containingExterior || relation == ContactKind.equalInterior || relation == ContactKind.containedInteriorCongruent || relation == ContactKind.containedInteriorIncongruent)
					{
						PropagateTriangulated(current);
					}
				}
			}
		}
		// Stops at the second-to-last layer because each step looks one layer up. Unmarked
		// polygons there in the listed relations to a marked polygon below get marked.
		for (int i = 1; i < layers.Length - 1; i++)
		{
			foreach (Polygon current in layers[i].Where(p => p.IsNotHole() && p.IsTriangulated()))
			{
				List<Polygon> above = layers[i + 1].Where(p => !p.IsTriangulated()).ToList();
				foreach (Polygon candidate in above)
				{
					ContactKind relation = GeometryHelpers.ClassifyShapeRelation(current, candidate, false);
					if (relation == ContactKind.containingExterior || relation == ContactKind.equalInterior || relation == ContactKind.containedInteriorCongruent || relation == ContactKind.containedInteriorIncongruent)
					{
						PropagateTriangulated(candidate);
					}
				}
			}
		}
		// An unmarked non-hole polygon with no unmarked contained polygon is collected, including
		// one that contains nothing. The method can therefore return true with an empty result.
		for (int i = 1; i < layers.Length; i++)
		{
			foreach (Polygon candidate in layers[i].Where(p => p.IsNotHole() && !p.IsTriangulated()))
			{
				if (candidate.GetContainedPolygons().Count(p => !p.IsTriangulated()) <= 0)
				{
					result.Add(candidate);
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Marks start and everything reachable through GetContainingPolygons. The check after dequeue
	/// covers polygons enqueued twice before being processed.
	/// </summary>
	private void PropagateTriangulated(Polygon start)
	{
		if (start.IsTriangulated())
		{
			return;
		}
		Queue<Polygon> queue = new Queue<Polygon>();
		queue.Enqueue(start);
		while (queue.Count > 0)
		{
			Polygon current = queue.Dequeue();
			if (current.IsTriangulated())
			{
				continue;
			}
			current.SetTriangulated(true);
			foreach (Polygon neighbour in current.GetContainingPolygons())
			{
				if (!neighbour.IsTriangulated())
				{
					queue.Enqueue(neighbour);
				}
			}
		}
	}

	/// <summary>
	/// From layer 1 up, the first pass marks as simple each non-hole polygon that a same-layer hole
	/// relates to as equal, containing interior or contained congruent. The second pass decides
	/// support for every polygon that is still unmarked.
	/// </summary>
	private void CollectUnsupportedPolygons(List<Polygon>[] layers, List<Polygon> result)
	{
		for (int i = 1; i < layers.Length; i++)
		{
			foreach (Polygon outer in layers[i].Where(p => p.IsHole))
			{
				foreach (Polygon other in layers[i].Where(p => p.IsNotHole()))
				{
					ContactKind relation = GeometryHelpers.ClassifyShapeRelation(outer, other, false);
					if (relation == ContactKind.equalInterior || relation == ContactKind.containingInterior || relation == ContactKind.containedInteriorCongruent)
					{
						other.SetSimple(true);
					}
				}
			}
		}
		for (int i = 0; i < layers.Length; i++)
		{
			foreach (Polygon polygon in layers[i])
			{
				if (polygon.IsSimple() || !polygon.IsNotHole() || polygon.IsHole)
				{
					continue;
				}
				// Counterclockwise polygons are marked simple without any support test.
				if (polygon.IsCounterClockwise())
				{
					polygon.SetSimple(true);
					continue;
				}
				bool supported = false;
				// On the bottom layer, a polygon is supported only when the platform outline is
				// drawn, cached under its file name, and has a point inside the polygon. Without
				// platform data every bottom polygon is reported.
				if (i == 0)
				{
					string platformFile = PrintSession.GetCurrentBuildPlatform().BpPlatformStlFileName;
					if (!string.IsNullOrEmpty(platformFile) && PrintSession.GetCurrentBuildPlatform().BpPlatformDraw && PrintSession.ComponentCache.ContainsKey(platformFile))
					{
						SliceOutlines outlines = PrintSession.ComponentCache[platformFile];
						bool onPlatform = false;
						foreach (List<Point2D> outline in outlines.GetOutsideOutlines())
						{
							foreach (Point2D point in outline)
							{
								if (GeometryHelpers.ClassifyPointWinding(polygon.Vertices, point) == Containment.Inside)
								{
									onPlatform = true;
									break;
								}
							}
							if (onPlatform)
							{
								break;
							}
						}
						if (onPlatform)
						{
							supported = true;
							polygon.SetSimple(true);
						}
					}
				}
				else if (layers[i - 1].Count(p => p.IsNotHole()) == 0)
				{
					supported = true;
					polygon.SetSimple(true);
				}
				else
				{
					// Any clockwise contained polygon gives support. A simple contained polygon
					// makes this one simple too, and higher layers then test against that mark
					// because layers are visited bottom up.
					foreach (Polygon contained in polygon.GetContainedPolygons())
					{
						if (contained.IsClockwise())
						{
							supported = true;
						}
						if (contained.IsSimple())
						{
							polygon.SetSimple(true);
						}
					}
				}
				// Unsupported polygons are marked convex and become seeds for DetectBadDesign.
				if (!supported)
				{
					polygon.SetConvex(true);
					result.Add(polygon);
				}
			}
		}
	}

	/// <summary>
	/// Collects holes from layer 1 up that lie inside a non-hole polygon of the same layer in an
	/// equal or contained relation. A hole inside several outer polygons is added once per match.
	/// </summary>
	private void DetectLayerClosureIssues(List<Polygon>[] layers, StlModel model)
	{
		List<Polygon> candidates = new List<Polygon>();
		for (int i = 1; i < layers.Length; i++)
		{
			foreach (Polygon current in layers[i].Where(p => p.IsNotHole()))
			{
				foreach (Polygon inner in layers[i].Where(p => p.IsHole))
				{
					if (!inner.IsInside(current))
					{
						continue;
					}
					ContactKind relation = GeometryHelpers.ClassifyShapeRelation(inner, current, false);
					if (relation == ContactKind.equalInterior || relation == ContactKind.containedInteriorIncongruent || relation == ContactKind.containedInteriorCongruent)
					{
						candidates.Add(inner);
					}
				}
			}
		}
		if (candidates.Count <= 0)
		{
			return;
		}
		List<ColorValue> tips = new List<ColorValue>();
		// Each exclusion node becomes a sphere with radius half its width times the margin factor.
		// A width of 0.4 with a factor of 1.5 gives a radius of 0.3.
		float marginFactor = PrintSession.GetAppSettings().ExactPartSupportCollisionTipMarginFactor;
		StructureModel structure = model.FindAttachedByKey(AttachmentKind.Supports);
		if (structure != null)
		{
			foreach (BeamNode node in structure.GetNodes().Where(n => n.Alignment == NodeKind.exclusion))
			{
				tips.Add(new ColorValue(node.Position, node.Width / 2f * marginFactor));
			}
		}
		ItemGroup group = new ItemGroup();
		foreach (Polygon candidate in candidates)
		{
			Vector32 center = CoreExtensions.ToFloat(candidate.GetCentroid3D());
			float bestDistance = float.MaxValue;
			ColorValue nearest = new ColorValue(float.MaxValue);
			foreach (ColorValue tip in tips)
			{
				Vector32 offset = center - tip.GetCenter();
				float distance = offset.Length();
				if (distance < bestDistance)
				{
					bestDistance = distance;
					nearest = tip;
				}
			}
			// The nearest tip is chosen by centroid distance. The candidate is reported once any
			// vertex, lifted to the polygon's elevation, lies farther from that tip's center than
			// its radius.
			bool outside = false;
			foreach (Point2D vertex in candidate.Vertices)
			{
				Vector32 offset = CoreExtensions.ToFloat(new Point3D(vertex.VectorX, vertex.VectorY, candidate.Elevation)) - nearest.GetCenter();
				if (offset.Length() > nearest.Radius)
				{
					outside = true;
					break;
				}
			}
			if (outside)
			{
				group.Items.Add(candidate);
			}
		}
		if (group.Items.Count <= 0)
		{
			return;
		}
		List<ItemGroup> value = new List<ItemGroup>();
		value.Add(group);
		OverhangParts.Add(candidates.First().Id, value);
	}

	/// <summary>
	/// Walks each non-hole polygon's edges and collects runs of consecutive vertices whose mesh
	/// point Z exceeds the cosine of ShallowPartMinimumAngle. For a 60 degree angle the cosine is
	/// 0.5: vertices at 0.7 and 0.8 extend the run, and a vertex at 0.3 flushes it. A run is kept
	/// only if its length exceeds ShallowPartsMinimumLength.
	/// </summary>
	private void DetectInsufficientSupport(List<Polygon>[] layers, StlModel model)
	{
		List<Quad> value = new List<Quad>();
		List<Quad> run = new List<Quad>();
		double runLength = 0.0;
		float minCosine = MathUtil.CosDegrees(PrintSession.GetAppSettings().ShallowPartMinimumAngle);
		float padding = 0.05f;
		for (int i = 0; i < layers.Length; i++)
		{
			foreach (Polygon polygon in layers[i])
			{
				// Index j addresses both vertices and mesh points, so polygons without a
				// one-to-one pairing are skipped.
				if (polygon.IsHole || polygon.GetMeshPoints() == null || polygon.Vertices.Count != polygon.GetMeshPoints().Count)
				{
					continue;
				}
				padding = polygon.GetPadding();
				for (int j = 0; j < polygon.Vertices.Count; j++)
				{
					if (polygon.GetMeshPoints()[j].Z > minCosine)
					{
						int next = (j + 1) % polygon.Vertices.Count;
						Point2D segment = polygon.Vertices[next] - polygon.Vertices[j];
						runLength += segment.Length();
						// Each quad spans its edge from half the padding below the elevation to
						// half above. A padding of 0.05 gives a band 0.025 each side of the layer.
						Vector32 point = new Vector32(polygon.Vertices[j], (float)polygon.Elevation - 0.5 * padding);
						Vector32 point2 = new Vector32(polygon.Vertices[next], (float)polygon.Elevation - 0.5 * padding);
						Vector32 point3 = new Vector32(polygon.Vertices[next], (float)polygon.Elevation + 0.5 * padding);
						Vector32 point4 = new Vector32(polygon.Vertices[j], (float)polygon.Elevation + 0.5 * padding);
						run.Add(new Quad(point, point2, point3, point4));
					}
					else
					{
						if (run.Count > 0 && runLength > PrintSession.GetAppSettings().ShallowPartsMinimumLength)
						{
							value.AddRange(run);
						}
						run.Clear();
						runLength = 0.0;
					}
				}
				// The pending run is flushed and reset after every polygon, so runs never cross
				// polygons or wrap from the last vertex to the first.
				if (run.Count > 0 && runLength > PrintSession.GetAppSettings().ShallowPartsMinimumLength)
				{
					value.AddRange(run);
				}
				run.Clear();
				runLength = 0.0;
			}
		}
		ShallowQuads.Add(model.Id, value);
	}

	private void DetectShallowParts(StlModel model)
	{
		DebugDraw.LogDebugOutput(StringPool.GetString(313764763));
		BoundingBox3 bounds = model.GetBoundingBox();
		float criticalAngle = PrintSession.GetCurrentSupportProfile().CriticalAngle;
		// Layer height is a hundredth of the model height, and the cell size is layer height over
		// tan(CriticalAngle). If both grid dimensions fall under 100 cells, both values shrink so
		// the larger dimension gets 100 cells. A 10 by 5 model with height 20 and a 45 degree
		// angle gives 0.2 and 50 by 25 cells, then scales to 0.1 and 100 by 50 cells.
		float layerHeight = bounds.Size().Z / 100f;
		float cellSize = layerHeight / (float)Math.Tan(MathUtil.DegToRad * criticalAngle);
		float columns = bounds.Size().VectorX / cellSize;
		float rows = bounds.Size().VectorY / cellSize;
		float maxCells = 100f;
		if (columns < maxCells && rows < maxCells)
		{
			if (columns > rows)
			{
				layerHeight = columns / maxCells * layerHeight;
				cellSize = columns / maxCells * cellSize;
			}
			else
			{
				layerHeight = rows / maxCells * layerHeight;
				cellSize = rows / maxCells * cellSize;
			}
		}
		List<Polygon>[] layers = SliceModel(model, layerHeight, cellSize);
		if (layers == null || layers.Length == 0)
		{
			return;
		}
		if (stopped)
		{
			return;
		}
		ImageFilter filter = default(ImageFilter);
		filter.CellSize.VectorX = cellSize;
		filter.CellSize.VectorY = cellSize;
		filter.CellSize.Z = layerHeight;
		int border = 1;
		// One extra cell is added in each direction, and the XY window is centered on the bounding
		// box.
		filter.Columns = (int)Math.Ceiling(bounds.Size().VectorX / cellSize) + border;
		filter.Rows = (int)Math.Ceiling(bounds.Size().VectorY / cellSize) + border;
		filter.LayerCount = layers.Length;
		// Tiles form a square of ceil(sqrt(layers)) per side; 30 layers give 6 by 6 tiles, and the
		// last six stay zero.
		int tiles = (int)Math.Ceiling(Math.Sqrt(filter.LayerCount));
		filter.TilesPerRow = tiles;
		filter.TilesPerColumn = tiles;
		filter.AtlasWidth = filter.Columns * tiles;
		filter.AtlasHeight = filter.Rows * tiles;
		Vector32 extent = new Vector32(filter.Columns * cellSize, filter.Rows * cellSize, filter.LayerCount * layerHeight);
		filter.Min.VectorX = bounds.Center().VectorX - 0.5f * extent.VectorX;
		filter.Min.VectorY = bounds.Center().VectorY - 0.5f * extent.VectorY;
		// SliceModel drops leading empty layers, so layers[0] has a polygon; Z starts half a layer
		// below its elevation.
		filter.Min.Z = (float)layers[0][0].Elevation - 0.5f * layerHeight;
		filter.Max.VectorX = bounds.Center().VectorX + 0.5f * extent.VectorX;
		filter.Max.VectorY = bounds.Center().VectorY + 0.5f * extent.VectorY;
		filter.Max.Z = filter.Min.Z + filter.LayerCount * filter.CellSize.Z;
		byte[][] raster = RasterizeLayers(layers, bounds, filter, cellSize);
		if (stopped)
		{
			return;
		}
		foreach (byte[] layer in raster)
		{
			DilateEdges(layer, true, 255, ref filter);
		}
		if (stopped)
		{
			return;
		}
		// Keeps the dilated fill as a reference, since ShadeUnsupported overwrites raster values.
		byte[][] original = CloneLayers(raster);
		byte[][] tipMask = new byte[filter.LayerCount][];
		for (int i = 0; i < filter.LayerCount; i++)
		{
			tipMask[i] = new byte[filter.Columns * filter.Rows];
		}
		if (stopped)
		{
			return;
		}
		StampSupportTips(model, tipMask, ref filter);
		if (stopped)
		{
			return;
		}
		ShadeUnsupported(raster, original, tipMask, ref filter);
		if (stopped)
		{
			return;
		}
		ExtendDownward(raster, ref filter);
		if (stopped)
		{
			return;
		}
		byte[] atlas = ComposeAtlas(raster, ref filter, model.Id);
		if (stopped)
		{
			return;
		}
		RasterByObject.Add(model.Id, atlas);
		RasterFilters.Add(model.Id, filter);
		DebugDraw.LogDebugOutput(StringPool.GetString(313762894));
	}

	/// <summary>
	/// Slices only the first child with zero curve reduction. Returns null when there are no
	/// children, the job is stopped, or the builder gives no layers.
	/// </summary>
	private List<Polygon>[] SliceModel(StlModel model, float layerHeight, float cellSize)
	{
		if (model.GetChildren() == null || model.GetChildren().Count == 0)
		{
			return null;
		}
		TrackBuilder builder = new TrackBuilder(TickHelper.CreateTicks(TickHelper.GetExtent(model), layerHeight), true)
		{
			IsCancelled = IsBusy,
			Operations = new List<BaseStep>(),
			ReportProgress = false
		};
		builder.AddItem(model.Id, Guid.Empty, model.GetChildren().First());
		builder.Build(0f);
		if (stopped)
		{
			return null;
		}
		List<Polygon>[] slices = builder.GetLaneSegments();
		if (slices == null)
		{
			return null;
		}
		List<List<Polygon>> list = new List<List<Polygon>>();
		bool started = false;
		// Leading empty layers are dropped, but empty layers after the first filled one are kept
		// so indices stay evenly spaced in Z.
		for (int i = 0; i < slices.Length; i++)
		{
			if (slices[i].Count > 0 || started)
			{
				started = true;
				list.Add(slices[i]);
			}
		}
		return list.ToArray();
	}

	/// <summary>
	/// For each exclusion node of each structure child, stamps a 255 disc at the node's layer and
	/// the layers directly below and above. The radius is 0.5·8·width/cellSize cells, at least 2,
	/// so width 0.5 and cell size 0.25 give 8. Rows count down from filter.Rows as Y grows.
	/// </summary>
	private void StampSupportTips(StlModel model, byte[][] tipMask, ref ImageFilter filter)
	{
		float tipScale = 8f;
		foreach (SceneObject child in model.GetChildren2())
		{
			StructureModel structure = child as StructureModel;
			if (structure == null)
			{
				continue;
			}
			foreach (BeamNode node in structure.GetNodes().Where(n => n.Alignment == NodeKind.exclusion))
			{
				Vector32 position = node.Position;
				int radius = (int)(0.5f * tipScale * node.Width / filter.CellSize.VectorX);
				radius = Math.Max(2, radius);
				int column = (int)((position.VectorX - filter.Min.VectorX) / filter.CellSize.VectorX);
				int row = filter.Rows - (int)((position.VectorY - filter.Min.VectorY) / filter.CellSize.VectorY);
				int layer = (int)((position.Z - filter.Min.Z) / filter.CellSize.Z);
				if (layer < 0 || layer >= filter.LayerCount)
				{
					continue;
				}
				if (layer > 0)
				{
					FillCircle(tipMask[layer - 1], filter.Columns, filter.Rows, byte.MaxValue, radius, column, row);
				}
				FillCircle(tipMask[layer], filter.Columns, filter.Rows, byte.MaxValue, radius, column, row);
				if (layer < filter.LayerCount - 1)
				{
					FillCircle(tipMask[layer + 1], filter.Columns, filter.Rows, byte.MaxValue, radius, column, row);
				}
			}
		}
	}

	/// <summary>
	/// Tests the 2r by 2r square from center−r to center+r−1, clipped to the grid, and writes where
	/// the squared distance is below r². For r=2, offset (1,1) gives 2&lt;4 and is filled, while
	/// (−2,0) gives 4 and is not.
	/// </summary>
	private void FillCircle(byte[] layer, int width, int height, byte value, int radius, int centerX, int centerY)
	{
		int spanX = 2 * radius;
		int spanY = 2 * radius;
		int startX = centerX - radius;
		int startY = centerY - radius;
		int radiusSquared = radius * radius;
		for (int i = startX; i < startX + spanX; i++)
		{
			for (int j = startY; j < startY + spanY; j++)
			{
				if (i >= 0 && j >= 0 && i <= width - 1 && j <= height - 1)
				{
					int index = j * width + i;
					if ((i - centerX) * (i - centerX) + (j - centerY) * (j - centerY) < radiusSquared)
					{
						layer[index] = value;
					}
				}
			}
		}
	}

	/// <summary>
	/// Each layer array is newly allocated and copied, so later writes to the source leave the copy
	/// unchanged.
	/// </summary>
	private byte[][] CloneLayers(byte[][] layers)
	{
		byte[][] copy = new byte[layers.GetLength(0)][];
		int i = 0;
		while (i < layers.GetLength(0))
		{
			copy[i] = new byte[layers[i].Length];
			Array.Copy(layers[i], copy[i], layers[i].Length);
			i++;
		}
		return copy;
	}

	/// <summary>
	/// Rasterizes layers in parallel, with its own rasterizer, stitcher and buffer per index, and
	/// each task writes only result[index]. Points are shifted by the bounding box center before
	/// stroking. The loop stops when stopped becomes true.
	/// </summary>
	private byte[][] RasterizeLayers(List<Polygon>[] layers, BoundingBox3 bounds, ImageFilter filter, float cellSize)
	{
		byte[][] result = new byte[layers.Length][];
		ParallelHelper.ParallelForCancellable(true, false, string.Empty, () => stopped, 0, layers.Length, (int index, ParallelLoopState state) =>
		{
			ScanlineRasterizer rasterizer = new ScanlineRasterizer(new LineDrawer(), AntiAliasingSamples.None);
			rasterizer.DrawRectangle(0.0, 0.0, filter.Columns, filter.Rows);
			SurfaceStitcher stitcher = new SurfaceStitcher();
			LzEncodeBuffer encodeBuffer = new LzEncodeBuffer();
			foreach (Polygon polygon in layers[index])
			{
				List<Point2D> points = new List<Point2D>(polygon.Vertices.Count);
				foreach (Point2D vertex in polygon.Vertices)
				{
					Vector2 point = (Vector2)vertex;
					points.Add(new Point2D((double)(point.VectorX - bounds.Center().VectorX), (double)(point.VectorY - bounds.Center().VectorY)));
				}
				Vector2 size = new Vector2(filter.Columns * filter.CellSize.VectorX, filter.Rows * filter.CellSize.VectorY);
				IntRange range = new IntRange(filter.Columns, filter.Rows);
				rasterizer.StrokePolyline(points, size, range);
			}
			ByteGrid grid = new ByteGrid(index, filter.Columns, filter.Rows, null);
			stitcher.LinkEdges(grid, rasterizer, encodeBuffer, null, null, 0);
			result[index] = grid.Buffer();
		});
		return result;
	}

	/// <summary>
	/// Copies tiles left to right and starts a new tile row after TilesPerRow tiles. With 3 per
	/// row, index 3 lands at offsetX 0 and offsetY Rows.
	/// </summary>
	private byte[] ComposeAtlas(byte[][] layers, ref ImageFilter filter, Guid id)
	{
		byte[] atlas = new byte[filter.AtlasWidth * filter.AtlasHeight];
		int offsetX = 0;
		int offsetY = 0;
		int tileCount = 0;
		for (int i = 0; i < layers.GetLength(0); i++)
		{
			byte[] layer = layers[i];
			for (int j = 0; j < filter.Rows; j++)
			{
				for (int k = 0; k < filter.Columns; k++)
				{
					int source = j * filter.Columns + k;
					int target = (j + offsetY) * filter.AtlasWidth + offsetX + k;
					atlas[target] = layer[source];
				}
			}
			tileCount++;
			if (tileCount % filter.TilesPerRow == 0)
			{
				offsetX = 0;
				offsetY += filter.Rows;
			}
			else
			{
				offsetX += filter.Columns;
			}
		}
		return atlas;
	}

	/// <summary>
	/// Sets every zero neighbour of a nonzero cell to value, using four neighbours or eight with
	/// includeDiagonals. Marks collect in a separate buffer and are applied after the scan, so a
	/// call grows the region by exactly one cell.
	/// </summary>
	private void DilateEdges(byte[] layer, bool includeDiagonals, byte value, ref ImageFilter filter)
	{
		byte[] added = new byte[layer.Length];
		for (int i = 0; i < filter.Rows; i++)
		{
			for (int j = 0; j < filter.Columns; j++)
			{
				int index = i * filter.Columns + j;
				if (j > 0)
				{
					int left = index - 1;
					if (layer[index] > 0 && layer[left] == 0)
					{
						added[left] = value;
					}
				}
				if (j < filter.Columns - 1)
				{
					int right = index + 1;
					if (layer[index] > 0 && layer[right] == 0)
					{
						added[right] = value;
					}
				}
				if (i > 0)
				{
					int up = index - filter.Columns;
					if (layer[index] > 0 && layer[up] == 0)
					{
						added[up] = value;
					}
				}
				if (i < filter.Rows - 1)
				{
					int down = index + filter.Columns;
					if (layer[index] > 0 && layer[down] == 0)
					{
						added[down] = value;
					}
				}
				if (!includeDiagonals)
				{
					continue;
				}
				if (j > 0 && i > 0)
				{
					int upLeft = index - 1 - filter.Columns;
					if (layer[index] > 0 && layer[upLeft] == 0)
					{
						added[upLeft] = value;
					}
				}
				if (j < filter.Columns - 1 && i > 0)
				{
					int upRight = index + 1 - filter.Columns;
					if (layer[index] > 0 && layer[upRight] == 0)
					{
						added[upRight] = value;
					}
				}
				if (j > 0 && i < filter.Rows - 1)
				{
					int downLeft = index - 1 + filter.Columns;
					if (layer[index] > 0 && layer[downLeft] == 0)
					{
						added[downLeft] = value;
					}
				}
				if (j < filter.Columns - 1 && i < filter.Rows - 1)
				{
					int downRight = index + 1 + filter.Columns;
					if (layer[index] > 0 && layer[downRight] == 0)
					{
						added[downRight] = value;
					}
				}
			}
		}
		for (int k = 0; k < added.Length; k++)
		{
			if (added[k] > 0)
			{
				layer[k] = added[k];
			}
		}
	}

	/// <summary>
	/// Layer i is shaded from a mask built from layer i−1. The first mask is tipMask[0], or the
	/// bottom fill when the grid starts at or below 0.001. A filled cell under mask value p becomes
	/// 255−p, so full support gives 0, side support at 128 gives 127, and unsupported cells keep
	/// 255.
	/// </summary>
	private void ShadeUnsupported(byte[][] raster, byte[][] original, byte[][] tipMask, ref ImageFilter filter)
	{
		byte[] previous = tipMask[0].ToArray();
		if (filter.Min.Z <= 0.001f)
		{
			previous = original[0].ToArray();
		}
		for (int i = 0; i < raster.GetLength(0); i++)
		{
			for (int j = 0; j < filter.Rows * filter.Columns; j++)
			{
				if (original[i][j] == 0)
				{
					continue;
				}
				byte shade = previous[j];
				if (shade > 0)
				{
					raster[i][j] = (byte)(255 - shade);
				}
			}
			// The next mask marks shaded filled cells and tip cells, then grows them by one cell
			// with 128 so support reaches one cell sideways.
			Array.Clear(previous, 0, previous.Length);
			for (int k = 0; k < filter.Rows * filter.Columns; k++)
			{
				if (raster[i][k] < byte.MaxValue && original[i][k] == byte.MaxValue || tipMask[i][k] == byte.MaxValue)
				{
					previous[k] = byte.MaxValue;
				}
			}
			DilateEdges(previous, false, 128, ref filter);
		}
	}

	/// <summary>
	/// Copies each 255 cell into an empty cell one layer below. Layers are visited bottom up, so a
	/// copied value is never carried further down.
	/// </summary>
	private void ExtendDownward(byte[][] raster, ref ImageFilter filter)
	{
		for (int i = 1; i < raster.GetLength(0); i++)
		{
			for (int j = 0; j < filter.Rows * filter.Columns; j++)
			{
				if (raster[i][j] == byte.MaxValue && raster[i - 1][j] == 0)
				{
					raster[i - 1][j] = byte.MaxValue;
				}
			}
		}
	}
}
