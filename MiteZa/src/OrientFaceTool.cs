/*
 * A move command that rotates a model so that a picked face points down, then shifts it using that
 * face's height. When the tool changes, it builds an ActionCommand with TryOrientToFace and
 * ResetOrientation as callbacks and OnMouseMove attached, and marks itself active only if the
 * session accepts it as the active tool. While the pointer moves, OnMouseMove draws a label and an
 * arrow along the hit direction. TryOrientToFace applies a rotation and then a Z shift. It sets
 * IsOrthographic around each change and calls ApplyDocumentState after each one.
 */
using System;
using System.Linq;
using MiteZa.objects;

[MenuItem(CommandCategory.Move, "The orient to face and zero command allows you to orient your object to a specific mesh face and place that face on the build platform instantly. Select the face to orient your object.  ", 0)]
internal sealed class OrientFaceTool : DocumentBase
{
    public OrientFaceTool()
        : base("Orient To Face and Zero")
    {
        SetTag("move_align_to_surface");
        SetDescription("move_align_to_surface");
        DefaultHeight = 1070;
        SetItemType(typeof(DemoPolygonScene));
        SetCategory(ResourceStrings.ResourceText325());
    }


    public override string GetToolName()
    {
        return ResourceStrings.ResourceText327();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.ResourceText328();
    }
    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
        var context = new ActionCommand(
            ResourceStrings.ResourceText327(),
            TryOrientToFace, ResetOrientation, true);

        context.SetOnCommand(OnMouseMove);

        // The highlight and active state are set only when PrintSession accepts this command as
        // the active tool.
        if (PrintSession.SetActiveTool(context, false))
        {
            SetHighlighted(true);
            SetActive(true);
        }

    }

    private void OnMouseMove(PathSegment hitInfo)
    {
        Vector32 currNormal = hitInfo.Start - PrintSession.SliceTop;
        // The arrow length is the distance from the hit start to SliceTop divided by 20, so 40
        // units away gives 2. In a non-default SupportMode it is SliceHeight * 75 instead, so a
        // slice height of 0.05 gives 3.75.
        float scale = currNormal.Length() / 20.0f;
        if (PrintSession.SupportMode != default)
        {
            scale = PrintSession.SliceHeight * 75.0f;
        }
        Vector32 startPoint = hitInfo.Start;
        // End is used as a direction, not as an end point: the arrow runs from Start to Start +
        // End * scale.
        Vector32 direction = hitInfo.End;
        // The label and the arrow overlay share the same end points and the node colour from the
        // app settings.
        AppBootstrap.GetMainForm().FlatGraphicsLayer.AddLabelAt(startPoint, startPoint + direction * scale, PrintSession.GetAppSettings().NodeColor, 2f);
        AppBootstrap.GetMainForm().FlatGraphicsLayer.SetGridOverlay(BuildOverlayRenderer.BuildArrow(startPoint, startPoint + direction * scale, PrintSession.GetAppSettings().NodeColor));
    }

    public void ResetOrientation()
    {
        SetActive(false);
    }

    public void TryOrientToFace(SupportSegmentData hitInfo)
    {
        StlModel stlModel = hitInfo.model;
        Vector32 worldPickPos = hitInfo.endPoint;
        // Models in a non-default mode, or models that cannot be selected, are left untouched.
        if (stlModel.GetMode() != default) { return; }
        if (!SelectionHelper.SelectItem(stlModel)) { return; }

        AppBootstrap.GetMainForm()?.FlatGraphicsLayer?.ResetScene();
        PrintSession.IsOrthographic = true;
        // Rotate receives the picked point, the downward vector (0, 0, -1) and the centre of the
        // model's bounding box.
        stlModel.Rotate(worldPickPos, new Vector32(0f, 0f, -1f), stlModel.GetBoundingBox().GetCenter());
        PrintSession.IsOrthographic = false;
        // The rotation is applied to the document before the face height is read, so that height
        // is taken after rotating.
        PrintSession.ApplyDocumentState(false);

        PrintSession.IsOrthographic = true;
        // The Z of vertex A of the picked face, found from the hit's face index on the first
        // child, is read after the rotation. Its negation goes to ScaleChildren as the third
        // argument, so a Z of 12.5 gives -12.5.
        float lowestZ = stlModel.GetChildren().First().BuildFace(hitInfo.index, stlModel.Id).VertexA.Z;
        stlModel.ScaleChildren(0f, 0f, -lowestZ);
        PrintSession.IsOrthographic = false;
        PrintSession.ApplyDocumentState(false);
    }
}
