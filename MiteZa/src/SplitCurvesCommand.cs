/*
 * Splits imported slice-curve models (SLC, CLI or SVG kinds) into one model per separated part.
 * OnChanged installs a CallbackTask as the session's active overlay, wiring OnSplitCompleted,
 * OnProgress and ExecuteSplit, and switches the main form to view mode. ExecuteSplit later reads
 * that same overlay back as its task. For each qualifying model it splits the model's single
 * geometry layer, creates a new model per part, queues a command for the source, and records
 * everything as one action. OnSplitCompleted writes the final message, clears the overlay and
 * returns to edit mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa;
using MiteZa.objects;

[MenuItem(CommandCategory.SliceCurves, "\r\n        This command allows you to split slice curves to parts. If you have sliced files, SLC, SVG or CLI and would like to convert those back to single parts this will algoritm will do just that.\r\n\r\n", 0)]
internal sealed class SplitCurvesCommand : DocumentBase {
    public SplitCurvesCommand() : base(StringPool.GetString(313781654)) {
        SetTag(StringPool.GetString(313711371));
        SetDescription(StringPool.GetString(313711597));
        DefaultHeight = 1186;
        SetCategory(ResourceStrings.LocalizedString1292());
        SetItemType(typeof(FlowSample));
        SetVisible(false);
    }
    /// <summary>
    /// The tool name and description each append the tenant label to a localized string.
    /// </summary>
    public override string GetToolName() {
        return ResourceStrings.LocalizedString1902() + GetTenantLabel();
    }
    public override string GetToolDescription() {
        return ResourceStrings.LocalizedString1912() + GetTenantLabelNormalized();
    }
    /// <summary>
    /// Always offered under the two Eldera labels; otherwise a paid license is required.
    /// </summary>
    public override bool IsSupported() {
        if (UiTheme.GetWhiteLabel() == MiteZa.WhiteLabel.Eldera ||
            UiTheme.GetWhiteLabel() == MiteZa.WhiteLabel.ElderaLTE)
            return true;
        return HasPaidLicense();
    }
    protected override void OnChanged(EventArgs a) {
        base.OnChanged(a);
        // The overlay has to be set before anything reads GetActiveOverlay, including
        // ExecuteSplit, which casts it to CallbackTask.
        PrintSession.SetActiveOverlay(
            new CallbackTask(
                new CompletionCallback(OnSplitCompleted),
                new ProgressCallback(OnProgress),
                new Action(ExecuteSplit)));
        AppBootstrap.GetMainForm()?.RequestViewMode();
        PrintSession.GetActiveOverlay().SetActive(false);
    }
    private void OnProgress(string name, int slice, int part, string status) {
        // The update runs through InvokeOnMain so the canvas is touched on the main thread. The
        // status text is not passed on, and the update is skipped if there is no main form.
        SelectionHelper.InvokeOnMain(delegate {
            MainPresenter mainForm = AppBootstrap.GetMainForm();
            if (mainForm != null)
                mainForm.Canvas.SetStatusProgress(slice, part, name);
        });
    }
    private void OnSplitCompleted(bool success, object result, string message) {
        // The message is written before the overlay is cleared, because after that
        // GetActiveOverlay no longer returns it.
        PrintSession.GetActiveOverlay().WriteLine(message);
        PrintSession.SetActiveOverlay(null);
        // This pairs with the RequestViewMode call in OnChanged.
        AppBootstrap.GetMainForm()?.RequestEditMode();
    }
    public void ExecuteSplit() {
        CompositeNode changes = new CompositeNode();

        CallbackTask task = (CallbackTask)PrintSession.GetActiveOverlay();

        // Only models whose GetIsStale returns true are considered.
        List<StlModel> normalObjects =
            (from StlModel n in PrintSession.Models
             where n.GetIsStale()
             select n).ToList();

        List<StlModel> slcObjects =
            (from StlModel n in normalObjects
             where n.GetMode() == ObjectKind.Slc || n.GetMode() == ObjectKind.Cli || n.GetMode() == ObjectKind.Svg
             select n).ToList();

        // With no slice-curve models, Style is invoked with true and a message, and the method
        // returns without recording anything.
        if (slcObjects.Count == 0) {
            task.Style?.Invoke(true, null, ResourceStrings.ResourceText241());
            return;
        }

        foreach (var slcObject in slcObjects) {
            // A model is split only if it has exactly one child and that child is a
            // GeometryLayer2; other models are skipped silently.
            if (slcObject.GetChildren().Count != 1) continue;
            if (slcObject.GetChildren().First() is not GeometryLayer2 layer) continue;

            // The overlay's IsBusy method is passed to the split as a delegate.
            List<GeometryLayer2> parts = GeometryLayer2.SplitIntoSegments(layer, PrintSession.GetActiveOverlay().IsBusy);

            int idx = 0;
            foreach (var part in parts) {
                // The type checks run in this order. A model matching none of them still advances
                // idx, keeping the numbering tied to part position, and the source still gets its
                // StoreItemCommand.
                if (slcObject is ObjectListDisplay slc) {
                    // The new name strips a pooled marker string from the source name, then
                    // appends a separator, the part index and the marker again. Parts 0, 1 and 2
                    // therefore get distinct names.
                    ObjectListDisplay partSlcObject = new ObjectListDisplay(slcObject.Name.Replace(StringPool.GetString(313769253),
                        string.Empty) + StringPool.GetString(313769127) + idx + StringPool.GetString(313769253));

                    partSlcObject.GetChildren().Add(part);
                    // Only this list-display kind copies object names (into a new list) and
                    // spacing from its source.
                    partSlcObject.SetObjectNames(slc.GetObjectNames().ToList());
                    partSlcObject.SetSpacing(slc.GetSpacing());
                    changes.Add(new SelectedStlItem(partSlcObject));
                }
                else if (slcObject is SvgFileDisplay) {
                    SvgFileDisplay svgPartObject = new SvgFileDisplay(slcObject.Name.Replace(StringPool.GetString(313769240),
                        string.Empty) + StringPool.GetString(313769127) + idx + StringPool.GetString(313769240));

                    svgPartObject.GetChildren().Add(part);
                    changes.Add(new SelectedStlItem(svgPartObject));
                }
                else if (slcObject is NamedObjectDisplay) {
                    NamedObjectDisplay namedPartObject =
                        new NamedObjectDisplay(slcObject.Name.Replace(
                                                   StringPool.GetString(313601323),
                                                   string.Empty) + StringPool.GetString(313769127) +
                                               idx + StringPool.GetString(313601323));
                    namedPartObject.GetChildren().Add(part);
                    changes.Add(new SelectedStlItem(namedPartObject));
                }

                idx++;
            }
            // The command for the source model is queued after all of its parts.
            changes.Add(new StoreItemCommand(slcObject));
        }

        // All changes go into one CompositeNode and are recorded once, and only when the overlay
        // is not busy at the end.
        if (changes.HasChildren() && !PrintSession.GetActiveOverlay().IsBusy())
            PrintSession.ActiveDocument.RecordAction(changes, false);

        // Signals the end with false and no message.
        task.Style?.Invoke(false, null, null);
    }
}
