/*
 * A move command that lets the user pick a mesh face and rotates the picked model so that face's
 * normal points along -Z. Activating it through OnChanged builds an ActionCommand that holds
 * OnFaceSelected and OnDeactivated as callbacks, with DrawAdditional as its per-segment drawing
 * hook. The button is highlighted and marked active only if PrintSession.SetActiveTool accepts the
 * command. OnDeactivated only clears the active flag.
 */
using System;
using MiteZa.fservices.KeyService;
using MiteZa.objects;

[MenuItem(CommandCategory.Move, "The orient to face button allows you to orient your object to a specific mesh face. Select the face to orient your object.  ", 0)]
internal sealed class OrientToFaceTool : DocumentBase
{
    public OrientToFaceTool() : base(StringPool.GetString(313775094))
    {
        this.SetTag(StringPool.GetString(313697424));
        this.SetDescription(StringPool.GetString(313697424));
        this.SetItemType(typeof(CurvePathSample));
        this.SetCategory(ResourceStrings.ResourceText325());
        // The keys are combined as flags into a single value passed to SetKey.
        this.SetKey(FKey.Escape | FKey.F3 | FKey.A | FKey.Shift | FKey.Control);
    }

    public override string GetToolName()
    {
        return ResourceStrings.ResourceText326();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.ResourceText326();
    }

    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
        ActionCommand mouseHandle = new ActionCommand(ResourceStrings.ResourceString313726133(), new Action<SupportSegmentData>(this.OnFaceSelected), new Action(this.OnDeactivated), true);
        mouseHandle.SetOnCommand(new Action<PathSegment>(this.DrawAdditional));
        if (PrintSession.SetActiveTool(mouseHandle, false))
        {
            this.SetHighlighted(true);
            this.SetActive(true);
        }
    }

    private void DrawAdditional(PathSegment mesh)
    {
        // Arrow length scales with the distance from the hovered point to PrintSession.SliceTop: a
        // point 40 units away gives 40 / 20 = 2. When SupportMode is non-zero, the length is
        // SliceHeight * 75 instead, so 0.05 gives 3.75.
        Vector32 vector3d = mesh.Start - PrintSession.SliceTop;
        float num = vector3d.Length() / 20f;
        if (PrintSession.SupportMode != 0)
        {
            num = PrintSession.SliceHeight * 75f;
        }
        Vector32 position = mesh.Start;
        // End is used as a direction, not a point: both the label and the overlay arrow run from
        // Start to Start + End * length.
        Vector32 normal = mesh.End;
        AppBootstrap.GetMainForm().Canvas.AddLabelAt(position, position + normal * num, PrintSession.GetAppSettings().NodeColor, 2f);
        AppBootstrap.GetMainForm().Canvas.SetGridOverlay(BuildOverlayRenderer.BuildArrow(position, position + normal * num, PrintSession.GetAppSettings().NodeColor));
    }

    public void OnDeactivated()
    {
        this.SetActive(false);
    }

    public void OnFaceSelected(SupportSegmentData e)
    {
        StlModel stl = e.model;
        // The pick's endPoint is taken as the face normal.
        Vector32 faceNormal = e.endPoint;
        // Only models whose GetMode() returns 0 are rotated, and only if SelectItem accepts them.
        if (stl.GetMode() != 0)
        {
            return;
        }
        if (!SelectionHelper.SelectItem(stl))
        {
            return;
        }
        // Each change is wrapped by setting IsOrthographic to true and then false, then followed
        // by ApplyDocumentState(false). The rotation is committed before the height offset runs on
        // the rotated model.
        PrintSession.IsOrthographic = true;
        // Maps the face normal onto (0, 0, -1) about the bounding-box center; for example, a
        // normal of (1, 0, 0) ends up pointing along -Z.
        stl.Rotate(faceNormal, new Vector32(0f, 0f, -1f), stl.GetBoundingBox().Center());
        PrintSession.IsOrthographic = false;
        PrintSession.ApplyDocumentState(false);
        PrintSession.IsOrthographic = true;
        stl.ApplyHeightOffset(0f);
        PrintSession.IsOrthographic = false;
        PrintSession.ApplyDocumentState(false);
    }
}
