/*
 * For each selected model this reports progress and takes the model's first child mesh. It then
 * gets a list of implicit surfaces, turns each one into a mesh with marching cubes and wraps that
 * mesh as a support bound to the model. All the bindings are gathered under one composite node.
 * After the loops it adds the node to the active document and logs the elapsed time. Finally it
 * clears `running` and hands the stop flag and the node to the `Style` callback.
 */
using MiteZa.objects;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

internal sealed class BatchProcessJob : StyledControl, IReportSession, System.IDisposable
{
    private LateralSupportSettings parameters;
    private CompositeNode program;

    public BatchProcessJob(ProgressCallback indicator, CompletionCallback form, LateralSupportSettings parameters) : base(form, indicator)
    {
        this.parameters = parameters;
        this.program = new CompositeNode();
    }

    protected override void ExecuteCore()
    {
        Stopwatch watch = new Stopwatch();
        watch.Start();
        foreach (StlModel obj in this.parameters.selectedObjects)
        {
            ProgressCallback indicator = GetWriter();
            indicator?.Invoke(ResourceStrings.LocalizedString2662(), 0, 100, obj.Name);
            FoldableMesh _processor = obj.GetChildren().First();

            _processor.GetDisplayVertices();
            _processor.GetTransformedVertices();
            obj.GetBoundingBox().Size();

            // The cached command results are used whenever the list is non-empty. Only an empty
            // list makes it build supports from the settings. With a non-empty cache, every
            // selected model gets the same surfaces.
            List<ImplicitSurface> surfaces = LateralSupportCommand.Results;
            if (surfaces.Count == 0)
                surfaces = LateralSupportCommand.BuildSupports(parameters);

            foreach (ImplicitSurface hit in surfaces)
            {
                // The stop flag is checked before each surface, and the outer loop checks it
                // again, so a stop ends both loops.
                if (stopped) break;
                var mesher = new MarchingCubesMesher(hit, 0f);
                mesher.Generate();
                ConnectedMesh mesh = mesher.BuildMesh();
                mesh.SetColorClamped(PrintSession.GetAppSettings().NodeLineColor);

                var container = new BasicMeshSupport(obj, mesh, ResourceStrings.LocalizedString312());
                var binding = new ElementBinding(obj, container);
                program.Add(binding);
            }
            if (stopped) break;
        }
        // The node reaches the document only if at least one binding was added. A run stopped
        // before its first surface therefore adds nothing.
        if (program.HasChildren())
            PrintSession.ActiveDocument.AddNode(program, false);
        watch.Stop();
        DebugDraw.LogElapsed(StringPool.GetString(313783114), watch);
        // `running` is cleared before the callback fires, so the callback sees the job as
        // finished.
        running = false;
        Style?.Invoke(stopped, program, null);
    }
}
