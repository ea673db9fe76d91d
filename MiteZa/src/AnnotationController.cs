/// <summary>
/// Shows and clears text labels in a scene view's overlay list, grouping them by a LogLevel
/// context. StartJob removes every label with a given context, and SendFile adds a label unless one
/// with that context is already present. Both pass their overlay work as a callback to
/// SelectionHelper.InvokeOnMain. RegisterCommand hands dialog registration straight to the view.
/// </summary>
internal sealed class AnnotationController : IMachineConnection
{
    private SceneView view;

    public AnnotationController(SceneView sceneView)
    {
        view = sceneView;
    }

    public void StartJob(LogLevel context)
    {
        SelectionHelper.InvokeOnMain(() =>
        {
            // Matches are gathered first and removed in a second loop, so the overlay collection
            // is not changed while it is being enumerated.
            System.Collections.Generic.List<TextLabel> matches = new System.Collections.Generic.List<TextLabel>();
            foreach (LayoutElement element in view.Overlays())
            {
                if (element is TextLabel existing && existing.Context == context)
                    matches.Add(existing);
            }
            // With no matches, the refresh is skipped.
            if (matches.Count == 0)
                return;
            foreach (TextLabel label in matches)
            {
                // Each label goes to GlHelper.Enqueue before it leaves the overlay list.
                GlHelper.Enqueue(label);
                view.Overlays().Remove(label);
            }
            view.RefreshOverlays();
        });
    }

    public void SendFile(string text, AlertLevel level, LogLevel context)
    {
        SelectionHelper.InvokeOnMain(() =>
        {
            TextLabel label;
            // Returns at the first label that already has this context, so the new text is dropped
            // and the existing label is left unchanged.
            foreach (LayoutElement element in view.Overlays())
            {
                if (!(element is TextLabel existing) || existing.Context != context)
                    continue;
                return;
            }
            label = new TextLabel(text, view, level, Anchor.BottomMid);
            label.Context = context;
            view.Overlays().Add(label);
            // OnAttached runs after the label is in the overlay list.
            label.OnAttached();
        });
    }

    public void RegisterCommand(string name, System.Type dialogType, bool modal, System.EventHandler handler)
    {
        view.AddDialog(name, dialogType, modal, handler);
    }
}
