/*
 * Menu command that moves or rotates the selected STL models, either from text arguments through
 * Execute or through the BoundingBoxEditor2 panel it opens when changed. ApplyMove picks one
 * transform from the parameter flags and then runs the optional pixel-grid alignment. Each
 * transform step sets PrintSession.IsOrthographic to true around its model loop and back to false
 * afterwards. It then calls ApplyDocumentState once for the whole batch.
 */
using MiteZa.objects;
using System;

[MenuItem(CommandCategory.Move, "You can add relative translations or translate your selection to an absolute position. Rotations can be added as well manually here.", 0)]
internal sealed class MoveAction : DocumentBase
{
    /// <summary>
    /// Tag and description share one pooled string, and the item is locked and visible.
    /// </summary>
    public MoveAction() : base(StringPool.GetString(313775048))
    {
        this.SetTag(StringPool.GetString(313714071));
        this.SetDescription(StringPool.GetString(313714071));
        this.SetLocked(true);
        this.SetItemType(typeof(ArrowGlyphDrawing));
        this.SetCategory(ResourceStrings.ResourceText191());
        this.SetVisible(true);
    }

    public override string GetToolName()
    {
        return ResourceStrings.GetString075();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.GetString075();
    }


    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);

        // The editor is built only when the main form reports it can open one; otherwise the
        // change just runs the base handler.
        if (AppBootstrap.GetMainForm().CanOpen<BoundingBoxEditor2>())
        {
            Document document = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313783022), false);
            BoundingBoxEditor2 editor = new BoundingBoxEditor2(document);
            this.Attach(editor, document);
        }
    }

    public override CommandResult Execute(params string[] NotTheEmptyGuy)
    {
        ToolStripParameter ToolStripParameter = new ToolStripParameter();

        // Arguments that fail to parse stop here, so no model is touched.
        if (!ToolStripParameter.TryParse(NotTheEmptyGuy))
            return CommandResult.InvalidArguments;

        return ApplyMove(ToolStripParameter);
    }

    public override void Persist()
    {
        ToolStripParameter ToolStripParameter = new ToolStripParameter();
        // Removes one pooled substring from the title and joins the rest, with a pooled separator,
        // to the macro arguments of a newly created parameter object.
        AppBootstrap.WriteHeadlessLine(Title().Replace(StringPool.GetString(313782613), string.Empty) + StringPool.GetString(313760837) + ToolStripParameter.ToMacroArguments());
    }

    /// <summary>
    /// Passes the translation unchanged to ScaleChildren on each model. An all-zero translation
    /// returns before the orthographic flag or the document state is touched.
    /// </summary>
    private void MoveAbsolute(ToolStripParameter ToolStripParameter)
    {

        if (ToolStripParameter.TranslationX == 0 && ToolStripParameter.TranslationY == 0 && ToolStripParameter.TranslationZ == 0) /* if 0 =>we do not have to do something*/
            return;

        PrintSession.IsOrthographic = true;

        foreach (StlModel fileReference in ToolStripParameter.Models)
        {
            fileReference.ScaleChildren(ToolStripParameter.TranslationX, ToolStripParameter.TranslationY, ToolStripParameter.TranslationZ);
        }

        PrintSession.IsOrthographic = false;
        PrintSession.ApplyDocumentState(false);
    }

    private void MoveRelativ(ToolStripParameter ToolStripParameter)
    {
        PrintSession.IsOrthographic = true;

        foreach (StlModel fileReference in ToolStripParameter.Models)
        {
            // Moves each model's reference point onto the given coordinates by passing the target
            // minus the current point; for example, target X 10 with the point at X 4 shifts X by
            // 6, and a zero target still moves the models.
            Vector32 old = fileReference.GetBoundingBox().PointAt(ToolStripParameter.ReferencePoint);

            fileReference.ScaleChildren(ToolStripParameter.TranslationX - old.X, ToolStripParameter.TranslationY - old.Y, ToolStripParameter.TranslationZ - old.Z);
        }

        PrintSession.IsOrthographic = false;
        PrintSession.ApplyDocumentState(false);
    }
    private void RotationRelativ(ToolStripParameter ToolStripParameter)
    {
        if (ToolStripParameter.RotationX == 0 && ToolStripParameter.RotationY == 0 && ToolStripParameter.RotationZ == 0) /* if 0 =>we do not have to do something*/
            return;

        Vector32 center = Vector32.Zero;

        // The shared pivot is computed from all models before any of them rotates, so earlier
        // rotations cannot shift it.
        if (ToolStripParameter.RotateAroundCommonCenter)
        {
            center = new BoundingBox3(ToolStripParameter.Models, true).Center();
        }

        PrintSession.IsOrthographic = true;

        foreach (StlModel stl in ToolStripParameter.Models)
        {
            Vector32 pivot = stl.GetBoundingBox().Center();

            if (ToolStripParameter.RotateAroundCommonCenter)
                pivot = center;

            stl.Rotate(ToolStripParameter.RotationX, ToolStripParameter.RotationY, ToolStripParameter.RotationZ, pivot);
        }

        PrintSession.IsOrthographic = false;
        PrintSession.ApplyDocumentState(false);
    }
    private void CenteringPosition(ToolStripParameter ToolStripParameter)
    {
        // Runs only when pixel-grid alignment was requested, and unlike the transforms it ends
        // with ApplyDocumentState(true).
        if (ToolStripParameter.AlignToPixelGrid == false)
            return;

        PrintSession.IsOrthographic = true;

        foreach (StlModel stl in ToolStripParameter.Models)
        {
            AlignFacesToPixelGrid.AlignObject(stl, false);

        }
        PrintSession.IsOrthographic = false;
        PrintSession.ApplyDocumentState(true);
    }


    public CommandResult ApplyMove(ToolStripParameter ToolStripParameter)
    {
        // Rotation takes priority over the position flags. IsAbsolute selects the target-position
        // move, and otherwise the translation is added as an offset.
        if (ToolStripParameter.IsRotation)
            RotationRelativ(ToolStripParameter);
        else if (ToolStripParameter.IsAbsolute)
            MoveRelativ(ToolStripParameter);
        else
            MoveAbsolute(ToolStripParameter);

        // Alignment runs after whichever transform was chosen, so it sees the moved or rotated
        // models.
        CenteringPosition(ToolStripParameter);

        return CommandResult.Success;
    }
}
