/*
 * Nests 2D parts onto sheets, one part per step. Sheets enter through AddDeferred, parts waiting
 * to be placed through AddPending, and parts already fixed through AddPlaced. PlaceNext takes the
 * head of Pending and tries it on every sheet at every allowed angle using TryPlace. It then keeps
 * one candidate through SelectBest and moves the part to Placed or Failed. TryPlace merges the
 * part with the sheet and with parts already parented to that sheet, combines the paths, and lets
 * FindBestPoint choose a vertex according to the fit mode. The static SyncRoot guards the shared
 * lists while candidates are evaluated in parallel.
 */
using MiteZa;
using MiteZa.fsettings;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
internal sealed class SheetNester
{
	/// <summary>
	/// Parts still waiting to be placed; PlaceNext always consumes index 0, so each call shortens
	/// this list by exactly one.
	/// </summary>
	public List<Polygon2> Pending = new List<Polygon2>();

	/// <summary>
	/// Sheets that every pending part is tried against; if this list is empty, every part ends in
	/// Failed.
	/// </summary>
	public List<Polygon2> Deferred = new List<Polygon2>();

	/// <summary>
	/// Parts already fixed; TryPlace reads them as neighbours through ParentId, and
	/// FilterSmallHoles includes them when finding the smallest area.
	/// </summary>
	public List<Polygon2> Placed = new List<Polygon2>();

	public List<Polygon2> Failed = new List<Polygon2>();

	public List<LongPoint[]> Groups;

	public List<LongPoint[]> Sequences = new List<LongPoint[]>();

	private FitMode fitMode;

	private NestingPartOrder partOrder;

	private float halfSpacing;

	private long scale;

	/// <summary>
	/// Pending is ordered only once, so parts added after the first PlaceNext are appended
	/// unsorted.
	/// </summary>
	private bool sorted;

	private bool holesFiltered;

	public List<string> Errors = new List<string>();

	public bool RunParallel = true;

	public bool AllowRotate = true;

	public bool AllowFlip;

	public static Dictionary<ProtocolCommandCode, Stopwatch> StopwatchByStage = new Dictionary<ProtocolCommandCode, Stopwatch>();

	/// <summary>
	/// Static, so one lock is shared by all instances; it guards the candidate list and Errors
	/// during parallel placement.
	/// </summary>
	public static object SyncRoot = new object();

	/// <summary>
	/// Clearing first lets this run again without Add throwing on keys that already exist.
	/// </summary>
	public static void InitStopwatches()
	{
		StopwatchByStage.Clear();
		foreach (ProtocolCommandCode value in Enum.GetValues(typeof(ProtocolCommandCode)))
		{
			StopwatchByStage.Add(value, new Stopwatch());
		}
	}

	public static void BeginStage(ProtocolCommandCode stage)
	{
	}

	public static void EndStage(ProtocolCommandCode stage)
	{
	}

	/// <summary>
	/// Each part is rebuilt with half the spacing, e.g. a spacing of 4 gives 2 per part. Auto is
	/// stored as BottomLeft, so the later Auto checks see BottomLeft instead.
	/// </summary>
	public SheetNester(long resolution, float spacing, FitMode mode, NestingPartOrder order, bool rotate, bool flip)
	{
		fitMode = mode;
		halfSpacing = spacing / 2f;
		scale = resolution;
		partOrder = order;
		if (mode == FitMode.Auto)
		{
			fitMode = FitMode.BottomLeft;
		}
		AllowRotate = rotate;
		AllowFlip = flip;
	}

	/// <summary>
	/// Adding angle 0 when none exist keeps the sheet-by-angle product in PlaceNext from being
	/// empty for this part.
	/// </summary>
	public void AddPending(Polygon2 part)
	{
		part.Kind = PartState.Active;
		part.Rebuild(scale, halfSpacing, AllowRotate, AllowFlip, false);
		BeginStage(ProtocolCommandCode.Prepare);
		EndStage(ProtocolCommandCode.Prepare);
		if (part.Angles.Count == 0)
		{
			part.Angles.Add(0.0);
		}
		Pending.Add(part);
	}

	public void AddPlaced(Polygon2 part)
	{
		part.Kind = PartState.Active;
		part.Rebuild(scale, halfSpacing, AllowRotate, AllowFlip, false);
		Placed.Add(part);
	}

	public void ClearDeferred()
	{
		Deferred.Clear();
	}

	/// <summary>
	/// Sheets are rebuilt with zero spacing and with neither rotation nor flipping.
	/// </summary>
	public void AddDeferred(Polygon2 sheet)
	{
		sheet.Rebuild(scale, 0.0, false, false, true);
		Deferred.Add(sheet);
	}

	public void PlaceNext()
	{
		if (Pending.Count == 0)
		{
			return;
		}
		// This runs at most once and only when rotation is allowed; it must come before the first
		// part is taken so every pending part is filtered.
		if (!holesFiltered && AllowRotate)
		{
			FilterSmallHoles();
			holesFiltered = true;
		}
		if (!sorted)
		{
			if (partOrder == NestingPartOrder.XY_Area)
			{
				// Ties on the descending key put parts whose IsClosed is false before those where
				// it is true.
				Pending = (from part in Pending
				orderby part.BoundingArea descending
				select part).ThenBy((Polygon2 part) => part.IsClosed).ToList();
			}
			else if (partOrder == NestingPartOrder.Volume)
			{
				Pending = (from part in Pending
				orderby part.LineWidth descending
				select part).ThenBy((Polygon2 part) => part.IsClosed).ToList();
			}
			else if (partOrder == NestingPartOrder.Z_Height)
			{
				Pending = (from part in Pending
				orderby part.Anchor.GetSize().Z descending
				select part).ThenBy((Polygon2 part) => part.IsClosed).ToList();
			}
			sorted = true;
		}
		Polygon2 current = Pending[0];
		if (current.Angles.Count == 0)
		{
			current.Angles.Add(0.0);
		}
		List<LayerIntersection> candidates = new List<LayerIntersection>();
		// Every sheet is paired with every angle; with 2 sheets and 4 angles, TryPlace runs 8
		// times.
		IEnumerable<ValueTuple<Polygon2, double>> source = from sheet in Deferred
			from angle in current.Angles
			select new ValueTuple<Polygon2, double>(sheet, angle);
		if (RunParallel)
		{
			// Each pair works on its own rotated copy, so threads never rotate the shared part;
			// only the list insertion is locked.
			Parallel.ForEach(source, (ValueTuple<Polygon2, double> pair) =>
			{
				Polygon2 rotated = new Polygon2(current);
				rotated.Rotate(pair.Item2);
				LongPoint point;
				if (TryPlace(rotated, pair.Item1, out point))
				{
					lock (SyncRoot)
					{
						candidates.Add(new LayerIntersection(rotated, pair.Item1, point, pair.Item2));
					}
				}
			});
		}
		else
		{
			// The sequential path rotates the part itself and restores its base state after each
			// try, so the next angle starts from the unrotated part.
			foreach (ValueTuple<Polygon2, double> item in source)
			{
				Polygon2 sheet = item.Item1;
				double angle = item.Item2;
				current.Rotate(angle);
				if (TryPlace(current, sheet, out var point))
				{
					candidates.Add(new LayerIntersection(current, sheet, point, angle));
				}
				current.RestoreBase();
			}
		}
		LayerIntersection best = SelectBest(candidates);
		if (best != null)
		{
			current.ParentId = best.Polygon.Id;
			DebugDraw.LogDebugOutput(StringPool.GetString(313762823) + current.ParentId);
			current.Rotate(best.Distance);
			current.Rotation = best.Distance;
			// The first work vertex is moved onto the chosen point; position (100,50) with first
			// vertex (10,5) gives translation (90,45).
			current.Translation = best.Position - current.WorkVertices[0];
			current.ApplyOffset(ref current.Translation);
			Placed.Add(current);
		}
		else
		{
			Failed.Add(current);
		}
		Pending.RemoveAt(0);
	}

	/// <summary>
	/// Returns false, with a logged error, when the merge with the target fails or yields no
	/// polygons. It also returns false when no vertex replaces the sentinel from GetInitialPoint.
	/// </summary>
	public bool TryPlace(Polygon2 part, Polygon2 target, out LongPoint point)
	{
		point = GetInitialPoint();
		BeginStage(ProtocolCommandCode.PairMerge);
		BinPairMerger merger = new BinPairMerger(target, part);
		merger.Compute();
		if (merger.Result != 0)
		{
			lock (SyncRoot)
			{
				Errors.Add(StringPool.GetString(313763065) + merger.Result);
			}
			return false;
		}
		if (merger.Polygons.Count == 0)
		{
			lock (SyncRoot)
			{
				Errors.Add(StringPool.GetString(313763039));
			}
			return false;
		}
		EndStage(ProtocolCommandCode.PairMerge);
		BeginStage(ProtocolCommandCode.NeighbourMerge);
		List<LongPoint[]> neighbourPaths = new List<LongPoint[]>();
		// Only parts placed earlier with this target's Id as ParentId are treated as neighbours; a
		// neighbour merge that is not computed is logged and skipped.
		var neighbours = from placed in Placed
			where placed.ParentId.HasValue && placed.ParentId == target.Id
			select placed;
		foreach (Polygon2 neighbour in neighbours)
		{
			BinPairMerger neighbourMerger = new BinPairMerger(neighbour, part);
			neighbourMerger.Compute();
			if (!neighbourMerger.IsComputed)
			{
				lock (SyncRoot)
				{
					Errors.Add(StringPool.GetString(313763011) + neighbour.Title + StringPool.GetString(313760837) + part.Title);
				}
			}
			else
			{
				neighbourPaths.AddRange(neighbourMerger.Polygons);
			}
		}
		EndStage(ProtocolCommandCode.NeighbourMerge);
		BeginStage(ProtocolCommandCode.Intersect);
		List<LongPoint[]> intersection = PolygonMath.IntersectPaths(neighbourPaths);
		EndStage(ProtocolCommandCode.Intersect);
		BeginStage(ProtocolCommandCode.Union);
		// The sheet merge polygons are combined with the intersection of the neighbour paths, and
		// FindBestPoint chooses among the vertices of the result.
		List<LongPoint[]> union = PolygonMath.UnionPaths(merger.Polygons, intersection);
		EndStage(ProtocolCommandCode.Union);
		point = FindBestPoint(union, target);
		// Every fit mode's sentinel has X equal to long.MaxValue or long.MinValue, so an unchanged
		// point means no vertex was found.
		if (point.X == long.MaxValue || point.X == long.MinValue)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// This loop ends because each PlaceNext call removes one part, whether it is placed or failed.
	/// </summary>
	public void PlaceAll()
	{
		while (Pending.Count > 0)
		{
			PlaceNext();
		}
	}

	/// <summary>
	/// Finds the smallest part area in Pending and Placed. Pending parts whose MinGap is below that
	/// area then keep only holes whose absolute area exceeds it, and are rebuilt.
	/// </summary>
	private void FilterSmallHoles()
	{
		float smallestArea = float.MaxValue;
		foreach (Polygon2 item in Pending)
		{
			float area = GeometryHelpers.ComputeArea(item.Vertices);
			if (area < smallestArea)
			{
				smallestArea = area;
			}
		}
		foreach (Polygon2 item2 in Placed)
		{
			float area = GeometryHelpers.ComputeArea(item2.Vertices);
			if (area < smallestArea)
			{
				smallestArea = area;
			}
		}
		// With a smallest area of 400, a hole of area 300 is dropped and a hole of area 500 is
		// kept.
		foreach (Polygon2 item3 in Pending)
		{
			if (item3.MinGap < smallestArea)
			{
				List<Vector2[]> keptHoles = new List<Vector2[]>();
				foreach (Vector2[] hole in item3.Holes)
				{
					if (Math.Abs(GeometryHelpers.ComputeArea(hole)) > smallestArea)
					{
						keptHoles.Add(hole);
					}
				}
				item3.Holes = keptHoles;
				item3.Rebuild(scale, halfSpacing, AllowRotate, AllowFlip, false);
			}
		}
	}

	private LongPoint FindBestPoint(List<LongPoint[]> paths, Polygon2 target)
	{
		LongPoint best = GetInitialPoint();
		if (fitMode != FitMode.Center)
		{
			foreach (LongPoint[] path in paths)
			{
				for (int i = 0; i < path.Length; i++)
				{
					LongPoint candidate = path[i];
					// Smallest X wins, with Y only breaking ties: (3,2) beats (3,9), and (2,50)
					// beats both.
					if (fitMode == FitMode.Auto || fitMode == FitMode.BottomLeft)
					{
						if (candidate.X < best.X)
						{
							best = candidate;
							continue;
						}
						if (candidate.X != best.X)
						{
							continue;
						}
						if (candidate.Y < best.Y)
						{
							best = candidate;
						}
					}
					else if (fitMode == FitMode.TopRight)
					{
						if (candidate.X > best.X)
						{
							best = candidate;
						}
						else if (candidate.X == best.X && candidate.Y > best.Y)
						{
							best = candidate;
						}
					}
					else if (fitMode == FitMode.TopLeft)
					{
						if (candidate.Y > best.Y)
						{
							best = candidate;
						}
						else if (candidate.Y == best.Y && candidate.X < best.X)
						{
							best = candidate;
						}
					}
					else if (fitMode == FitMode.BottomRight)
					{
						if (candidate.Y < best.Y)
						{
							best = candidate;
						}
						else if (candidate.Y == best.Y && candidate.X > best.X)
						{
							best = candidate;
						}
					}
				}
			}
		}
		else
		{
			// On an empty layout the sheet centre is used directly, unless a counter-clockwise
			// path contains it.
			if (Placed.Count == 0)
			{
				LongPoint center = target.GetCenter();
				Containment containment = default(Containment);
				bool centerFree = true;
				foreach (LongPoint[] path2 in paths)
				{
					// Clockwise paths are reversed in place within the union result. Because the
					// flag was read before reversing, such a path never blocks the centre.
					bool counterClockwise = PolygonMath.IsCounterClockwise(path2);
					if (!counterClockwise)
					{
						PolygonMath.ReverseVertices(path2);
					}
					PolygonMath.ClassifyPointInPolygon(ref containment, path2, ref center);
					if (containment == Containment.Inside && counterClockwise)
					{
						centerFree = false;
						break;
					}
				}
				if (centerFree)
				{
					best = target.GetCenter();
					return best;
				}
			}
			foreach (LongPoint[] path3 in paths)
			{
				for (int j = 0; j < path3.Length; j++)
				{
					// The first vertex seeds the search; after that, the vertex closest to the
					// sheet centre by squared distance wins.
					if (best.X == long.MaxValue)
					{
						best = path3[j];
						continue;
					}
					LongPoint offset = best - target.GetCenter();
					long distance = offset.SquaredLength();
					offset = path3[j] - target.GetCenter();
					if (offset.SquaredLength() < distance)
					{
						best = path3[j];
					}
				}
			}
		}
		return best;
	}

	/// <summary>
	/// Returns null for a null or empty list. Ties keep the earlier candidate, so under parallel
	/// evaluation the choice among equals follows the order in which threads finished.
	/// </summary>
	private LayerIntersection SelectBest(List<LayerIntersection> candidates)
	{
		if (candidates == null || candidates.Count == 0)
		{
			return null;
		}
		LayerIntersection best = candidates[0];
		for (int i = 1; i < candidates.Count; i++)
		{
			if (fitMode == FitMode.Auto || fitMode == FitMode.BottomLeft)
			{
				LongPoint far = candidates[i].FarIntersection;
				LongPoint bestFar = best.FarIntersection;
				if (far.X < bestFar.X || (far.X == bestFar.X && far.Y < bestFar.Y))
				{
					best = candidates[i];
				}
			}
			else if (fitMode == FitMode.TopRight)
			{
				LongPoint near = candidates[i].NearIntersection;
				LongPoint bestNear = best.NearIntersection;
				if (near.X > bestNear.X || (near.X == bestNear.X && near.Y > bestNear.Y))
				{
					best = candidates[i];
				}
			}
			else if (fitMode == FitMode.TopLeft)
			{
				LongPoint near2 = candidates[i].NearIntersection;
				LongPoint bestNear2 = best.NearIntersection;
				if (near2.Y > bestNear2.Y || (near2.Y == bestNear2.Y && near2.X < bestNear2.X))
				{
					best = candidates[i];
				}
			}
			else if (fitMode == FitMode.BottomRight)
			{
				LongPoint far2 = candidates[i].FarIntersection;
				LongPoint bestFar2 = best.FarIntersection;
				if (far2.Y < bestFar2.Y || (far2.Y == bestFar2.Y && far2.X > bestFar2.X))
				{
					best = candidates[i];
				}
			}
			else if (fitMode == FitMode.Center)
			{
				LongPoint offset = best.Position - best.Polygon.GetCenter();
				long distance = offset.SquaredLength();
				offset = candidates[i].Position - best.Polygon.GetCenter();
				if (offset.SquaredLength() < distance)
				{
					best = candidates[i];
				}
			}
		}
		return best;
	}

	/// <summary>
	/// Gives the worst possible point for the fit mode, so any real vertex replaces it. For
	/// example, TopRight starts at (MinValue, MinValue).
	/// </summary>
	private LongPoint GetInitialPoint()
	{
		LongPoint result = new LongPoint(long.MaxValue, long.MaxValue);
		if (fitMode == FitMode.TopRight)
		{
			result = new LongPoint(long.MinValue, long.MinValue);
		}
		if (fitMode == FitMode.TopLeft)
		{
			result = new LongPoint(long.MaxValue, long.MinValue);
		}
		if (fitMode == FitMode.BottomRight)
		{
			result = new LongPoint(long.MinValue, long.MaxValue);
		}
		if (fitMode == FitMode.Center)
		{
			result = new LongPoint(long.MaxValue, long.MaxValue);
		}
		return result;
	}
}
