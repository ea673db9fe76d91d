/*
 * Runs a stoppable pass over a list of models. For each model with at least one child it calls
 * Style with a shared result node. After the loop it calls Style once more with a null label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.objects;

internal sealed class ProgressRunner : StyledControl, IReportSession, IDisposable
{
    private List<StlModel> models;

    private CompositeNode resultNode;

    public ProgressRunner(ProgressCallback progress, CompletionCallback completion, List<StlModel> models, bool option)
        : base(completion, progress)
    {
        this.models = models;
        resultNode = new CompositeNode();
    }

    protected override void ExecuteCore()
    {
        StlModel model = default(StlModel);
        foreach (StlModel item in models)
        {
            model = item;
            // stopped is checked before and after each step, so a stop request ends the loop at
            // the next check.
            if (stopped)
            {
                break;
            }

            // Models without any children are skipped with no Style call.
            if (!(model.GetChildren().FirstOrDefault() != null))
            {
                continue;
            }

            if (stopped)
            {
                break;
            }

            Style(stopped, resultNode, ResourceStrings.ResourceText246());
            if (stopped)
            {
                break;
            }
        }

        // running is cleared before the final Style call. That call happens whether or not the
        // loop was stopped.
        running = false;
        Style(stopped, resultNode, null);
    }
}
