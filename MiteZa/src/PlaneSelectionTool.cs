/*
 * Drives a SupportCircle in the workspace for plane selection. A load hit starts a circle around
 * the hit model, and UpdateSelection rebuilds its ring. Orient and move messages transform the
 * circle, and commit folds in its pending transform before running the finish action. While
 * hidden, collected face ids reveal the matching CAD children and publish them as a ShapeGroup.
 * Deactivation clears transient state and hides the gizmo.
 */
using System.Linq;
using MiteZa.objects;

sealed class PlaneSelectionTool : ActionCommandBase
{
    private System.Action _FinishAction;
    private bool _KeepActive;
    private bool _Hidden;
    /// <summary>
    /// Stays UnitZ until an axis is supplied. After that, the last supplied axis is reused by later
    /// calls.
    /// </summary>
    private Vector32 _PlaneAlignment = Vector32.UnitZ;
    public PlaneSelectionTool(string _Type, System.Action restart) : base(_Type, true, false, true)
    {
        SetOnExit(restart);
    }
    public System.Action GetFinishAction()
    {
        return _FinishAction;
    }
    public void SetFinishAction(System.Action value)
    {
        _FinishAction = value;
    }
    public bool GetKeepActive()
    {
        return _KeepActive;
    }
    public void SetKeepActive(bool value)
    {
        _KeepActive = value;
    }
    public bool GetHidden()
    {
        return _Hidden;
    }
    public void SetHidden(bool value)
    {
        _Hidden = value;
    }
    public Vector32 GetPlaneAlignment()
    {
        return _PlaneAlignment;
    }
    public void SetPlaneAlignment(Vector32 value)
    {
        _PlaneAlignment = value;
    }
    public void BeginSelection(StlModel referencia, Vector32? NORMAL_FACE_SELECIONADA, Vector32? axisToOrient)
    {
        // NORMAL starts as the box center and is passed as the circle's third argument. A given
        // face point replaces it.
        Vector32 NORMAL = referencia.GetBoundingBox().GetCenter();
        if (NORMAL_FACE_SELECIONADA.HasValue)
        {
            NORMAL = NORMAL_FACE_SELECIONADA.Value;
        }
        // Half the box diagonal is passed as the fourth argument. A box of size (6,8,0) has length
        // 10, giving 5.
        float angle = referencia.GetBoundingBox().Size().Length() / 2f;
        // Keep-active overrides any face point and reverts to the box center.
        if (GetKeepActive())
        {
            NORMAL = referencia.GetBoundingBox().GetCenter();
        }
        if (axisToOrient.HasValue)
        {
            SetPlaneAlignment(axisToOrient.Value);
        }
        AppBootstrap.GetMainForm().Workspace.ActiveCircle = new SupportCircle(referencia, GetPlaneAlignment(), NORMAL, angle);
        // Options are toggled after the new circle replaces any previous one.
        MessageBus.GetInstance().Publish(new ToggleOptions());
    }
    public void UpdateSelection(System.Nullable<Vector32> NORMAL_FACE_SELECIONADA, System.Nullable<Vector32> axisToOrient)
    {
        SupportCircle grid = AppBootstrap.GetMainForm().Workspace.ActiveCircle;
        // Without a circle there is nothing to update.
        if (grid == null)
        {
            return;
        }
        // Falls back to the current circle center when no face point is given.
        Vector32 NORMAL = grid.Center;
        if (NORMAL_FACE_SELECIONADA.HasValue)
        {
            NORMAL = NORMAL_FACE_SELECIONADA.Value;
        }
        Vector32 eixo = GetPlaneAlignment();
        if (axisToOrient.HasValue)
        {
            eixo = axisToOrient.Value;
            SetPlaneAlignment(axisToOrient.Value);
        }
        grid.BuildRing(NORMAL, eixo);
        MessageBus.GetInstance().Publish(new ToggleOptions());
    }
    public void ResetSelectionState()
    {
        AppBootstrap.GetMainForm().Workspace.ClearTransient(true);
        PrintSession.History.SetGizmoMode(0);
        PrintSession.History.Gizmo.SetVisible(false);
    }
    public override void HandleLoadMessage(SupportSegmentData hit)
    {
        // Both the form and the workspace may be null here. A hit without a model only clears the
        // banner.
        AppBootstrap.GetMainForm()?.Workspace?.ClearTitleBanner();
        if (hit.model != null)
        {
            // The hit start point is used as the face point. A null axis keeps the stored
            // alignment.
            BeginSelection(hit.model, new Vector32?(hit.startPoint), null);
        }
    }
    public void OnPanelOpened(PanelOpenedEvent a)
    {
        if (AppBootstrap.GetMainForm().Workspace.ActiveCircle == null)
        {
            return;
        }
        // The gizmo sits at the circle center converted to world space and takes the circle's
        // rotation.
        PrintSession.History.SetPosition(AppBootstrap.GetMainForm().Workspace.ActiveCircle.TransformToWorld(AppBootstrap.GetMainForm().Workspace.ActiveCircle.Center));
        PrintSession.History.Gizmo.SetVisible(true);
        PrintSession.History.Gizmo.SetRotation(AppBootstrap.GetMainForm().Workspace.ActiveCircle.Rotation);
        PrintSession.History.SetGizmoMode(1);
    }
    private void OnOrient(OrientArgs a)
    {
        AppBootstrap.GetMainForm().Workspace.ActiveCircle?.ApplyRotation(a.OffsetX, a.OffsetY, a.OffsetZ, a.PlaneNormal, false);
    }
    private void OnMove(MoveEvent a)
    {
        AppBootstrap.GetMainForm().Workspace.ActiveCircle?.Translate(a.Mesh);
    }
    private void OnCommit(CommitEvent a)
    {
        SupportCircle circle = AppBootstrap.GetMainForm().Workspace.ActiveCircle;
        if (circle != null)
        {
            Matrix42 pending = circle.TakePendingTransform();
            // An identity pending transform is skipped, but the finish action still runs below.
            if (pending != Matrix42.Identity)
            {
                circle.ApplyTransformState(pending);
                PrintSession.History.SetPosition(circle.TransformToWorld(circle.Center));
            }
        }
        GetFinishAction()?.Invoke();
    }
    public void OnToolDeactivated(SelectionRefreshMessage a)
    {
    }
    public override void Activate()
    {
        base.Activate();
        MessageBus.GetInstance().Subscribe<OrientArgs>(OnOrient, GetId());
        MessageBus.GetInstance().Subscribe<MoveEvent>(OnMove, GetId());
        MessageBus.GetInstance().Subscribe<SelectionRefreshMessage>(OnToolDeactivated, GetId());
        MessageBus.GetInstance().Subscribe<CommitEvent>(OnCommit, GetId());
        MessageBus.GetInstance().Subscribe<PanelOpenedEvent>(OnPanelOpened, GetId());
        MessageBus.GetInstance().Subscribe<FacesCollectedEvent>(OnFacesCollected, GetId());
    }
    private void OnFacesCollected(FacesCollectedEvent msg)
    {
        // Both the tool's hidden flag and the session's hidden-supports state must be true.
        if (!GetHidden())
        {
            return;
        }
        if (!PrintSession.GetIsSupportsHidden())
        {
            return;
        }
        System.Collections.Generic.List<SceneObject> list = new System.Collections.Generic.List<SceneObject>();
        // For each face id, every visible CAD model's visible children are scanned, so the cost
        // grows with faces × models × children.
        foreach (uint item in msg.GetFaces())
        {
            var val = PrintSession.Models.Where((StlModel a) => a.IsVisible).Where((StlModel a) => a.GetMode() == ObjectKind.ObjetoCad);
            foreach (StlModel model in val)
            {
                foreach (SceneObject item2 in model.GetChildren2().Where((SceneObject a) => a.IsVisible))
                {
                    if (item2.ContainsLayer(item))
                    {
                        item2.ShowForLayer(item);
                        // The object is shown once per matching layer but listed only once.
                        CoreExtensions.AddIfMissing(list, item2);
                    }
                }
            }
        }
        // Published even when the list is empty.
        MessageBus.GetInstance().Publish(new ShapeGroup(list));
    }
    public override void Deactivate(bool command)
    {
        // Transient state and the gizmo are reset before base deactivation, and the exit callback
        // runs last.
        ResetSelectionState();
        base.Deactivate(command);
        GetOnExit()?.Invoke();
    }
}
