/*
 * Gizmo tool that works on the first active helper tip in the workspace. On Activate it subscribes
 * to bus messages under its own id. Opening a panel places a translate-only gizmo at the tip, move
 * messages shift the tip, commit records the move, and panel close hides the gizmo. Deactivation
 * runs the exit callback given to the constructor.
 */
using System.Linq;

sealed class PanelTool : ActionCommandBase
{
    public PanelTool(string _Type, System.Action restart) : base(_Type, true, false, true)
    {
        SetOnExit(restart);
    }
    public override void HandleLoadMessage(SupportSegmentData hit)
    {
    }
    public void OnOpenPanel(PanelOpenedEvent a)
    {
        // With no active tip, the gizmo is left untouched.
        HelperTip o = AppBootstrap.GetMainForm().Workspace.HelperTips.Where((HelperTip t) => t.IsActive()).FirstOrDefault();
        if (o != null)
        {
            PrintSession.History.SetPosition(o.position);
            PrintSession.History.Gizmo.SetVisible(true);
            PrintSession.History.Gizmo.SetScalable(false);
            PrintSession.History.Gizmo.ShowRotation = false;
            PrintSession.History.Gizmo.ShowScale = false;
            // Mode 1 is set after rotation and scale are hidden, so only translation is offered.
            PrintSession.History.SetGizmoMode(1);
        }
    }
    private void OnOrient(OrientArgs ValorRecebido)
    {
    }
    private void OnMove(MoveEvent Classe)
    {
        HelperTip o = AppBootstrap.GetMainForm().Workspace.HelperTips.FirstOrDefault((HelperTip t) => t.IsActive());
        if (o != null)
        {
            // Position and anchor shift by the same delta, which keeps their offset. A delta of
            // (1,0,0) moves both by 1 in X.
            o.position += Classe.Mesh;
            o.anchor += Classe.Mesh;
        }
    }
    /// <summary>
    /// The move is recorded by running a SourceHandlerBinding with the translation of the gizmo's
    /// drag transform (EndDrag publishes the commit before it resets the transform).
    /// </summary>
    private void OnCommit(CommitEvent Classe)
    {
        HelperTip o = AppBootstrap.GetMainForm().Workspace.HelperTips.FirstOrDefault((HelperTip t) => t.IsActive());
        if (o != null)
        {
            // Syncs the history position to the tip's moved position before the move is recorded.
            PrintSession.History.SetPosition(o.position);
            PrintSession.ActiveDocument.Execute(new SourceHandlerBinding(o, PrintSession.History.Orientation.ExtractTranslation()), false);
        }
    }
    public void OnPanelClosed(SelectionRefreshMessage a)
    {
        PrintSession.History.SetGizmoMode(0);
        // Panel close sets mode 0 and hides the gizmo, undoing the panel-open setup.
        PrintSession.History.Gizmo.SetVisible(false);
    }
    public override void Activate()
    {
        base.Activate();
        MessageBus.GetInstance().Subscribe<OrientArgs>(OnOrient, GetId());
        MessageBus.GetInstance().Subscribe<MoveEvent>(OnMove, GetId());
        MessageBus.GetInstance().Subscribe<PanelOpenedEvent>(OnOpenPanel, GetId());
        MessageBus.GetInstance().Subscribe<CommitEvent>(OnCommit, GetId());
        MessageBus.GetInstance().Subscribe<SelectionRefreshMessage>(OnPanelClosed, GetId());
    }
    public override void Deactivate(bool a)
    {
        base.Deactivate(a);
        // The exit callback runs after base deactivation and is skipped when null.
        GetOnExit()?.Invoke();
    }
}
