/*
 * Rebuilds a mesh for each model's first FoldableMesh at a target element size and gathers the
 * results. ExecuteCore walks the models in order, calls CreateSection and stores each section in
 * Sections and, paired with its source model, in Results. It checks the stop flag after every
 * model and then reports the gathered results through the Style callback. Models without a
 * FoldableMesh are skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.objects;

internal sealed class SectionBuilder : StyledControl, IReportSession, System.IDisposable
{
  private List<StlModel> models;
  public CompositeNode Results;
  private float targetSize;
  private List<List<int>> indexGroups;
  private int subdivisionLevel;
  public List<List<int>> SectionGroups = new List<List<int>>();
  public List<FoldableMesh> Sections = new List<FoldableMesh>();

  public SectionBuilder(
    ProgressCallback progress,
    CompletionCallback onComplete,
    List<StlModel> models,
    float targetSize,
    int subdivisionLevel,
    List<List<int>> indexGroups = null)
    : base(onComplete, progress)
  {
    this.models = models;
    this.Results = new CompositeNode();
    this.targetSize = targetSize;
    this.indexGroups = indexGroups;
    this.subdivisionLevel = subdivisionLevel;
  }

  protected override void ExecuteCore()
  {
    foreach (StlModel stl in this.models)
    {
      StlModel model = stl;
      FoldableMesh mesh = model.GetChildren().FirstOrDefault<FoldableMesh>();
      if (mesh == null)
        continue;
      List<int> sourceIndices = null;
      List<int> resultIndices = null;
      // Index groups are used only when there is exactly one group per model. Each model that has
      // a mesh appends a fresh result list to SectionGroups, in model order.
      if (this.indexGroups != null && this.indexGroups.Count == this.models.Count)
      {
        // IndexOf returns the first match, so a model listed twice uses the first group both
        // times.
        sourceIndices = this.indexGroups[this.models.IndexOf(model)];
        resultIndices = new List<int>(0);
        this.SectionGroups.Add(resultIndices);
      }
      FoldableMesh section = this.CreateSection(mesh, (Func<bool>) (() => this.stopped), sourceIndices, resultIndices);
      // A section finished after a stop was requested is discarded.
      if (!this.stopped && section != null)
      {
        this.Sections.Add(section);
        ItemBinding2 binding = new ItemBinding2(model, new List<FoldableMesh>()
        {
          section
        });
        this.Results.Add(binding);
      }
      if (this.stopped)
        break;
    }
    // Running is cleared before the callback, which gets the stop flag and the results gathered so
    // far.
    this.running = false;
    this.Style?.Invoke(this.stopped, this.Results, null);
  }

  public FoldableMesh CreateSection(
    FoldableMesh mesh,
    Func<bool> isCancelled,
    List<int> sourceIndices,
    List<int> resultIndices)
  {
    // The target size is in displayed units, so it is divided by the mean displayed scale: scale
    // (2,2,2) and target 1 give 0.5 in mesh units.
    Vector32 scale = mesh.GetDisplayedTransform(false).ExtractScale();
    float num = (scale.X + scale.Y + scale.Z) / 3f;
    float size = this.targetSize / num;
    Tuple<Vector32[], Triangle[]> tuple = MeshTriangulation.BuildMesh(isCancelled, mesh.GetVertices(), mesh.GetTriangles(), size, this.subdivisionLevel, sourceIndices, resultIndices);
    ConnectedMesh connectedMesh = new ConnectedMesh(mesh.GetColor());
    connectedMesh.SetVertices(tuple.Item1);
    connectedMesh.SetTriangles(tuple.Item2);
    // Takes the source mesh's displayed transform so the new mesh appears where the source does.
    connectedMesh.ApplyTransformState(mesh.GetDisplayedTransform(false));
    connectedMesh.ClearAdjacency();
    return connectedMesh;
  }
}
