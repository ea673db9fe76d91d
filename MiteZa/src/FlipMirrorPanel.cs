/*
 * Mirror panel for the models currently in view. Four checkboxes choose flips along X, Y and Z and
 * whether to make mirrored copies, and ApplyFlip acts on their combined state. Selection changes
 * re-run RefreshPanel, which skips its work while an overlay is active and otherwise makes the
 * panel active only when models exist. ApplyFlip either adds mirrored clones as one recorded
 * action, or mirrors the models in place and shifts them so their lowest Z returns to zero.
 */
using MiteZa.objects;
using System;

internal sealed class FlipMirrorPanel : ComponentBase
{
    private Label2 titleLabel;
    private GridLayout grid;
    private IPreviewItem flipXBox;
    private IPreviewItem flipYBox;
    private IPreviewItem flipZBox;
    private IPreviewItem copyBox;
    public FlipMirrorPanel(Document a) : base(a, ToolbarCommands.Mirror)
    {
        this.Initialize();
        // Selection changes re-run RefreshPanel, so the panel's active state follows the model
        // count.
        MessageBus.GetInstance().Subscribe<SelectionChangedMessage>(new Action<SelectionChangedMessage>(this.OnSelectionChanged), this.GetInstanceId());
        this.RefreshPanel();
    }
    protected override void CreateControls()
    {
        this.BuildThreeColumnLayout();
        this.titleLabel = AppBootstrap.ViewRegistry.CreateGroupItem(ResourceStrings.ResourceText153(), null);
        this.grid = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
        this.flipXBox = AppBootstrap.ViewRegistry.CreatePreviewItem(StringPool.GetString(313641261), ResourceStrings.ResourceText154(), true, string.Empty);
        this.flipYBox = AppBootstrap.ViewRegistry.CreatePreviewItem(StringPool.GetString(313595200), ResourceStrings.ResourceText155(), false, string.Empty);
        this.flipZBox = AppBootstrap.ViewRegistry.CreatePreviewItem(StringPool.GetString(313611809), ResourceStrings.ResourceText156(), false, string.Empty);
        this.copyBox = AppBootstrap.ViewRegistry.CreatePreviewItem(StringPool.GetString(313611801), ResourceStrings.GetText320(), false, string.Empty);
        // A single full-width column gives each checkbox its own row.
        this.grid.AddColumns(new float[]
        {
            100f
        });
        this.grid.AddRow(new object[]
        {
            this.flipXBox
        });
        this.grid.AddRow(new object[]
        {
            this.flipYBox
        });
        this.grid.AddRow(new object[]
        {
            this.flipZBox
        });
        this.grid.AddRow(new object[]
        {
            this.copyBox
        });
        this.titleLabel.AddChild(this.grid);
        this.source.AddItems(new INamedObject[]
        {
            this.titleLabel,
            this.layout
        });
    }
    protected override void OnSecondaryChanged(object a, EventArgs d)
    {
        // Reads all four boxes and applies their combination, not only the box that changed.
        this.ApplyFlip(this.flipXBox.GetChecked(), this.flipYBox.GetChecked(), this.flipZBox.GetChecked(), this.copyBox.GetChecked());
    }
    private void OnSelectionChanged(SelectionChangedMessage a)
    {
        this.RefreshPanel();
    }
    protected override void RefreshPanel()
    {
        if (PrintSession.GetActiveOverlay() != null)
        {
            return;
        }
        // isLoaded is true only for the duration of the OnActiveChanged call. The panel counts as
        // active when the model count category is above zero.
        this.isLoaded = true;
        this.OnActiveChanged(PrintSession.GetModelCountCategory() > 0);
        this.isLoaded = false;
    }
    public override void Dispose()
    {
        base.Dispose();
    }
    protected override void OnActiveChanged(bool a)
    {
        base.OnActiveChanged(a);
        this.titleLabel.SetIsVisible(a);
    }
    private void ApplyFlip(bool flipX, bool flipY, bool flipZ, bool copy)
    {
        // A Z mirror validates the models with ReportInvalidItems, and other flips use
        // ReportItemsWithData. A false result from either cancels the operation before the busy
        // indicator is shown.
        if (flipZ)
        {
            if (!SelectionHelper.ReportInvalidItems(PrintSession.GetModelsForView(), false))
            {
                return;
            }
        }
        else if (!SelectionHelper.ReportItemsWithData(PrintSession.GetModelsForView()))
        {
            return;
        }
        SelectionHelper.ShowBusy();
        // Each checked axis becomes a scale factor of -1, and unchecked axes stay at 1.
        float scaleX = 1f;
        float scaleY = 1f;
        float scaleZ = 1f;
        if (flipX)
        {
            scaleX = -1f;
        }
        if (flipY)
        {
            scaleY = -1f;
        }
        if (flipZ)
        {
            scaleZ = -1f;
        }
        if (copy)
        {
            CompositeNode group = new CompositeNode();
            foreach (StlModel current in PrintSession.GetModelsForView())
            {
                // The offset on each axis is the clip box size along that axis when the axis is
                // mirrored, and 0 otherwise.
                float offsetX = (scaleX == -1f) ? current.GetClipBox().GetSize().VectorX : 0f;
                float offsetY = (scaleY == -1f) ? current.GetClipBox().GetSize().VectorY : 0f;
                float offsetZ = (scaleZ == -1f) ? current.GetClipBox().GetSize().Z : 0f;
                StlModel clone = current.Clone3();
                clone.TransformChildren(scaleX, scaleY, scaleZ, current.GetBoundingBox().GetCenter());
                // The offsets reach ScaleChildren only when Z is not mirrored.
                if (scaleZ > 0f)
                {
                    clone.ScaleChildren(offsetX, offsetY, offsetZ);
                }
                // The product is negative only for an odd number of mirrored axes: X alone gives
                // -1, X and Y give 1, and all three give -1.
                if (scaleX * scaleY * scaleZ < 0f)
                {
                    clone.ClearCaches();
                }
                clone.StartLayout(true);
                clone.supportModel = null;
                group.Add(new SelectedStlItem(clone));
            }
            // All clones go into one CompositeNode so they are recorded as a single action.
            PrintSession.ActiveDocument.RecordAction(group, false);
        }
        else
        {
            // Orthographic mode and the grid are switched on for the transform loop, then switched
            // off again around applying the document state.
            PrintSession.IsOrthographic = true;
            PrintSession.IsGridVisible = true;
            foreach (StlModel current2 in PrintSession.GetModelsForView())
            {
                Matrix42 transform = Matrix42.CreateScale(scaleX, scaleY, scaleZ, current2.GetBoundingBox().GetCenter());
                // bottom is where the clip box's lowest Z lands after scaling about the
                // bounding-box center, and shift adds the height back when Z is flipped. Example
                // with min Z 2, max Z 12 and center Z 7: a Z flip maps 2 to 12, shift is 10, and
                // each mesh moves by -12 + 10 = -2, so the model spans 0 to 10. Without a Z flip,
                // bottom is 2 and the move is also -2.
                Vector32 bottom = Vector32.Transform(new Vector32(0f, 0f, current2.GetClipBox().GetMin().Z), transform);
                float shift = 0f;
                if (scaleZ < 0f)
                {
                    shift = current2.GetClipBox().GetMax().Z - current2.GetClipBox().GetMin().Z;
                }
                current2.TransformChildren(scaleX, scaleY, scaleZ, current2.GetBoundingBox().GetCenter());
                // Direct meshes and the meshes of each nested scene object get the same Z shift,
                // so the parts stay aligned with one another.
                foreach (FoldableMesh current3 in current2.GetChildren())
                {
                    current3.Translate(new Vector32(0f, 0f, -bottom.Z + shift));
                }
                foreach (SceneObject current4 in current2.GetChildren2())
                {
                    foreach (FoldableMesh current5 in current4.GetChildren())
                    {
                        current5.Translate(new Vector32(0f, 0f, -bottom.Z + shift));
                    }
                }
                current2.supportModel = null;
            }
            PrintSession.IsOrthographic = false;
            PrintSession.ApplyDocumentState(false);
            PrintSession.IsGridVisible = false;
            // Layout restarts only after every model has been transformed and the document state
            // has been applied.
            foreach (StlModel current6 in PrintSession.GetModelsForView())
            {
                current6.StartLayout(true);
            }
        }
        SelectionHelper.HideBusy();
    }
}
