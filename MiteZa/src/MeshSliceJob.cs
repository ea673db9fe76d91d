/*
 * Runs a background job that rebuilds the mesh of each STL model in a list. For each model, the
 * first mesh child goes through VolumeMesher, and MarchingCubesMesher then builds a new mesh from
 * it. That mesh is bound to its source model and added to one CompositeNode. Progress is reported
 * at 20, 40 and 60 per model. The collected node and the stopped flag are passed to Style.Invoke
 * at the end. Open2 flags the mesher objects as cancelled before the base call.
 */
using System.Collections.Generic;
using MiteZa.objects;

internal sealed class MeshSliceJob : StyledControl, IReportSession, System.IDisposable
{
	private List<StlModel> models;

	private CompositeNode results;

	private VolumeMesher volumeMesher;

	private MarchingCubesMesher mesher;

	/// <summary>
	/// Used only when segmentSize must be recomputed, as portion / 3 - 33 in integer maths: 100
	/// gives 0 and 160 gives 20.
	/// </summary>
	private int portion = 100;

	private float mmPerSegment;

	/// <summary>
	/// Stays 0 unless the float constructor sets it; ExecuteCore may overwrite it per model.
	/// </summary>
	private float segmentSize;

	public MeshSliceJob(ProgressCallback c, CompletionCallback f, List<StlModel> stls, int portion, float mmperSegment)
		: base(f, c)
	{
		models = stls;
		this.portion = portion;
		results = new CompositeNode();
		mmPerSegment = mmperSegment;
	}

	public MeshSliceJob(ProgressCallback c, CompletionCallback f, List<StlModel> stls, float portionmm, float mmperSegment)
		: base(f, c)
	{
		models = stls;
		portion = portion;
		results = new CompositeNode();
		mmPerSegment = mmperSegment;
		segmentSize = portionmm;
	}

	/// <summary>
	/// Sets IsCancelled on the mesher objects so a running stage can stop. The loop itself only
	/// checks stopped between stages.
	/// </summary>
	public override void Open2()
	{
		if (volumeMesher != null)
		{
			volumeMesher.IsCancelled = true;
		}
		if (mesher != null)
		{
			mesher.IsCancelled = true;
		}
		base.Open2();
	}

	/// <summary>
	/// Each step checks stopped so a cancel takes effect between stages; a model with no mesh child
	/// is skipped and the loop goes on to the next model.
	/// </summary>
	protected override void ExecuteCore()
	{
		foreach (StlModel stl in models)
		{
			if (stopped)
			{
				break;
			}
			// Only the first child is processed; any further children of the same model are
			// ignored.
			FoldableMesh mesh = System.Linq.Enumerable.FirstOrDefault(stl.GetChildren());
			if (mesh == null)
			{
				continue;
			}
			// A size that is not positive, or at least a tenth of the bounding-box size length (20
			// for a length of 200), is replaced. The replacement stays in the field and is checked
			// again against the next model's box.
			if (segmentSize <= 0f || segmentSize >= stl.GetBoundingBox().GetSize().Length() / 10f)
			{
				segmentSize = MarchingCubesMesher.ComputeCellSize(stl.GetBoundingBox().GetSize(), portion / 3 - 33);
			}
			if (stopped)
			{
				break;
			}
			GetWriter().Invoke(ResourceStrings.GetText224(), 20, 100, stl.Name);
			volumeMesher = new VolumeMesher(mesh, segmentSize, true, mmPerSegment, false, true, null, null);
			volumeMesher.Compute(null);
			if (stopped)
			{
				break;
			}
			GetWriter().Invoke(ResourceStrings.ResourceText129(), 40, 100, stl.Name);
			mesher = new MarchingCubesMesher(volumeMesher, mmPerSegment, true);
			mesher.Generate();
			if (stopped)
			{
				break;
			}
			GetWriter().Invoke(ResourceStrings.LocalizedString185(), 60, 100, stl.Name);
			ItemBinding2 binding = new ItemBinding2(stl, new List<FoldableMesh> { mesher.BuildMesh() });
			results.Add(binding);
			MemoryCleaner.CollectGarbage();
			if (stopped)
			{
				break;
			}
		}
		// running is cleared and the callback is invoked on both normal completion and a stop;
		// after a stop, the results gathered so far are passed along.
		running = false;
		Style.Invoke(stopped, results, null);
	}
}
