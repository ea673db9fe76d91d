using System.Collections.Generic;

/// <summary>
/// FloorPlanner's apply job: copies the picked members of the pinned support structure onto
/// every found cell, each moved by the cell's transform (the same CopySelection the planner's
/// preview draws), and hands the copies back as one group that the planner adds to the document.
/// </summary>
internal sealed class ApplyTransformTask : StyledControl
{
    private StlModel model;
    private StructureModel structure;
    private List<GridAccumulator> cells;
    private bool connectToExisting;

    public ApplyTransformTask(ProgressCallback progress, CompletionCallback completion, StlModel aModel, StructureModel aStructure, List<GridAccumulator> aCells, bool connect) : base(completion, progress)
    {
        model = aModel;
        structure = aStructure;
        // The planner clears its list when it resets, so the job works on its own copy.
        cells = new List<GridAccumulator>(aCells);
        connectToExisting = connect;
    }

    protected override void ExecuteCore()
    {
        SceneItemGroup group = new SceneItemGroup(structure, null, null, null, false);
        for (int i = 0; i < cells.Count; i++)
        {
            if (IsBusy())
            {
                Style.Invoke(true, null, null);
                return;
            }

            GetWriter().Invoke(model.Name, i, cells.Count, string.Empty);
            Matrix42 transform = cells[i].mode;
            structure.CopySelection(ref transform, connectToExisting, group.Solids, group.Edges, group.Notes);
        }

        running = false;
        Style.Invoke(stopped, group, null);
    }
}
