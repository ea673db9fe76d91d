/*
 * Menu command that installs a batch action whose run step orients a CAD model to the plane
 * through its selected points. OrientToPlane fits a plane to the selected point anchors and flips
 * its direction to agree with the summed point alignments. It then rotates the owning model so
 * that direction points along -Z about its bounding-box center, and finally applies a zero height
 * offset. ResetOrientation is the action's second callback and only clears the active flag.
 */
using System.Linq;
using MiteZa.objects;

[MenuItem(CommandCategory.Move, "The orient to plane command allows you to select 3 or more points on a part to align it to the plane closest to those points", 0)]
sealed class OrientToPlaneCommand : DocumentBase
{
    public OrientToPlaneCommand() : base(StringPool.GetString(313774989))
    {
        SetTag(StringPool.GetString(313697607));
        SetDescription(StringPool.GetString(313697607));
        SetItemType(typeof(TwoPolygonDrawing));
        SetCategory(ResourceStrings.ResourceText325());
        DefaultHeight = 1038;
    }
    public override string GetToolName()
    {
        return ResourceStrings.ResourceText329();
    }
    public override string GetToolDescription()
    {
        return ResourceStrings.ResourceText330();
    }
    protected override void OnChanged(System.EventArgs e)
    {
        base.OnChanged(e);
        // The command is highlighted and marked active only when the session accepts the new
        // active tool.
        if (PrintSession.SetActiveTool(new ItemBatchAction(ResourceStrings.ResourceText177(), OrientToPlane, ResetOrientation, true, 0, false), false))
        {
            SetHighlighted(true);
            SetActive(true);
        }
    }
    public void ResetOrientation()
    {
        SetActive(false);
    }
    public void OrientToPlane()
    {
        // With no points selected nothing happens. One or two points only produce a warning, since
        // a plane needs at least three.
        if (AppBootstrap.GetMainForm().Workspace.PointSelection.GetCount() > 0)
        {
            if (AppBootstrap.GetMainForm().Workspace.PointSelection.GetCount() < 3)
            {
                AppBootstrap.GetLogger().ShowWarning(ResourceStrings.LocalizedString0032());
                return;
            }
            // Only the owner of the first selected point is rotated.
            StlModel bloco = AppBootstrap.GetMainForm().Workspace.PointSelection.Items.First().Owner;
            // Any non-CAD owner cancels the active tool instead of rotating.
            if (bloco.GetMode() != ObjectKind.ObjetoCad)
            {
                PrintSession.ResetActiveTool();
                return;
            }
            if (!SelectionHelper.SelectItem(bloco))
            {
                return;
            }
            var val = from v in AppBootstrap.GetMainForm().Workspace.PointSelection.Items select v.anchor;
            // When no plane is fitted, nothing is rotated.
            LightBeam? PLANE_NORMAL = Intersections.FitPlane(val.ToList());
            if (PLANE_NORMAL.HasValue)
            {
                Vector32 normal = Vector32.Zero;
                AppBootstrap.GetMainForm().Workspace.PointSelection.Items.ForEach(delegate (PickablePanel v)
                {
                    normal += v.alignment;
                });
                Vector32 axis = PLANE_NORMAL.Value.GetDirection();
                // Flips the fitted direction when it points away from the picked alignments. For
                // example, summed alignment (0,0,1) against direction (0,0,-1) is 180°, which
                // exceeds 90°, so the axis becomes (0,0,1).
                if (MathUtil.AngleBetween(normal, PLANE_NORMAL.Value.GetDirection()) > 90f)
                {
                    axis = PLANE_NORMAL.Value.GetDirection() * -1f;
                }
                // Each transform below is bracketed by IsOrthographic set to true, then false, and
                // is followed by ApplyDocumentState(false).
                SelectionHelper.ShowBusy();
                PrintSession.IsOrthographic = true;
                bloco.Rotate(axis, new Vector32(0f, 0f, -1f), bloco.GetBoundingBox().GetCenter());
                PrintSession.IsOrthographic = false;
                PrintSession.ApplyDocumentState(false);
                PrintSession.IsOrthographic = true;
                // The height offset runs after the rotation, so it acts on the new orientation.
                bloco.ApplyHeightOffset(0f);
                PrintSession.IsOrthographic = false;
                PrintSession.ApplyDocumentState(false);
            }
            SelectionHelper.HideBusy();
        }
    }
}
