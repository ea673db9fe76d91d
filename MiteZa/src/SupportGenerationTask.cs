/*
 * Runs a stoppable job that, for each selected model, builds a new mesh from the model's first
 * child mesh and merges it with that child. The mesh is built by a volume mesher and then a
 * marching-cubes mesher, both given the negated wall thickness. Settings are copied into fields at
 * construction. ExecuteCore walks the models in order and checks stopped between stages. Open2
 * cancels any meshers already created before calling the base. Finished models collect in one
 * CompositeNode, which is handed to Style at the end.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using MiteZa.objects;

internal sealed class SupportGenerationTask : StyledControl, IReportSession, IDisposable
{
	private List<StlModel> mModels;
	private int mResolution;
	private float mWallThickness;
	private CompositeNode mResults;
	private bool mReduceMesh;
	private int mReduceBy;
	/// <summary>
	/// Kept in fields rather than locals so Open2 can reach the meshers of the model now being
	/// processed and cancel them.
	/// </summary>
	private VolumeMesher mVolumeMesher;
	private MarchingCubesMesher mCubesMesher;
	public SupportGenerationTask(ProgressCallback progress, CompletionCallback completion, HollowingSettings settings) : base(completion, progress)
	{
		mModels = settings.selectedObjects;
		mResolution = settings.Resolution;
		mResults = new CompositeNode();
		mWallThickness = settings.WallThickness;
		mReduceMesh = settings.ReduceMesh;
		mReduceBy = settings.ReduceBy;

	}

	/// <summary>
	/// Both meshers stay null until ExecuteCore creates them, so the null checks cover a call made
	/// before any work starts.
	/// </summary>
	public override void Open2()
	{
		#region Codeblock: Killing child chunks
		if(mVolumeMesher != null)
		{
			mVolumeMesher.IsCancelled = true;
		}
		if(mCubesMesher != null)
		{
			mCubesMesher.IsCancelled = true;
		}
		#endregion
		base.Open2();
	}

	protected override void ExecuteCore()
	{
		Stopwatch watch = new Stopwatch();
		watch.Start();
		foreach(StlModel stl in mModels)
		{
			if(stopped) break;

			FoldableMesh oLayer = stl.GetChildren().FirstOrDefault();
			// A model with no child mesh ends the whole loop, not just that model, so no later
			// model is processed.
			if(oLayer == null) break;

			// Cell size comes from the bounding box size and mResolution/3 - 33; with integer
			// division, a resolution of 300 gives 67 and 100 gives 0.
			float oZShift = MarchingCubesMesher.ComputeCellSize(stl.GetBoundingBox().GetSize(), mResolution/3 - 33);
			if(stopped) break;

			// The first two arguments step through 20, 40 and 60 out of 100 as each stage starts.
			Logger.Write(20, 100, ResourceStrings.GetText224(), stl);

			mVolumeMesher = new VolumeMesher(oLayer, oZShift, true, -mWallThickness, false, true, null, null);
			mVolumeMesher.Compute(null);
			if(stopped) break;
			Logger.Write(40, 100, ResourceStrings.ResourceText129(), stl);
			mCubesMesher = new MarchingCubesMesher(mVolumeMesher, -mWallThickness, true);
			mCubesMesher.Generate();
			if(stopped) break;
			Logger.Write(60, 100, ResourceStrings.LocalizedString185(), stl);
			FoldableMesh cut = mCubesMesher.BuildMesh();
			cut.Refold();
			if(stopped) break;
			if(mReduceMesh)
			{
				MeshOptimizer op = new MeshOptimizer(null, null, new List<StlModel> { }, mReduceBy, true);
				// The lambda reads stopped each time it is called, so a stop set during
				// optimization is seen rather than the value it had at creation.
				cut = op.OptimizeMesh(cut, mReduceBy, true, () => { return stopped; });
			}
			if(stopped) break;

			// The new mesh and the original child are merged into one mesh that takes the child's
			// color.
			ConnectedMesh p = ConnectedMesh.MergeMeshes(new List<FoldableMesh>() { cut, oLayer }, oLayer.GetColor());
			p.BuildCreaseEdges(60, 100, true);

			ItemBinding2 treemaker = new ItemBinding2(stl, new List<FoldableMesh>() { p });
			mResults.Add(treemaker);
		}
		watch.Stop();
		DebugDraw.LogDebugOutput(StringPool.GetString(313765212) + watch.ElapsedMilliseconds.ToString());
		// running is cleared before the callback runs, and the callback gets stopped along with
		// whatever results were finished before the stop.
		running = false;
		Style?.Invoke(stopped, mResults, null);
	}
}
