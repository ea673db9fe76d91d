/*
 * Adds a panel for making several copies of the models in view, laid out on a 3D grid. The copy
 * count and the X/Y/Z counts keep each other in step through value-changed handlers, with the
 * inherited isLoaded flag stopping each update from feeding back. UpdateState is called after
 * every change to redraw a viewport preview and set what is visible. ApplyPattern places the
 * copies for real by sending one composite command to the active document. The file also holds a
 * line-drawing vertex buffer, a range accumulator, a beam-shape undo record and a batch export
 * job.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MiteZa.fobject;
using MiteZa.objects;
using SkiaSharp;

internal sealed class PatternPanel : ComponentBase
{
    private Label2 copiesGroup;

    private GridLayout copiesGrid;

    private StatusLabel copiesLabel;

    private NumericInput copiesInput;

    private ComboControl arrangeModeCombo;

    private IPreviewItem linkedCopiesCheck;

    private Label2 arrayGroup;

    private GridLayout arrayGrid;

    private StatusLabel countHeader;

    private StatusLabel spacingHeader;

    private NumericInput countX;

    private NumericInput countY;

    private NumericInput countZ;

    private NumericInput spacingX;

    private NumericInput spacingY;

    private NumericInput spacingZ;

    /// <summary>
    /// Controls are built by Initialize before the selection subscription, and UpdateState runs
    /// last so the panel opens with a preview and the right visibility for the current models.
    /// </summary>
    public PatternPanel(Document document)
        : base(document, ToolbarCommands.ArrayCopies)
    {
        Initialize();
        MessageBus.GetInstance().Subscribe<SelectionChangedMessage>(OnSelectionChanged, GetInstanceId());
        UpdateState();
    }

    protected override void CreateControls()
    {
        BuildThreeColumnLayout();
        copiesGroup = AppBootstrap.ViewRegistry.CreateGroupItem(ResourceStrings.GetText316(), null);
        copiesGrid = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
        copiesLabel = AppBootstrap.ViewRegistry.CreateFolderItem(ResourceStrings.GetString068());
        // Copy count starts at 2, within 1 to 1000 in steps of 1; the defaults of countX=2,
        // countY=1 and countZ=1 below multiply to the same 2.
        copiesInput = AppBootstrap.ViewRegistry.CreateBoxItem(StringPool.GetString(313607641), 2f, 1f, 1000f, 1f, StringPool.GetString(313760863), string.Empty);
        arrangeModeCombo = AppBootstrap.ViewRegistry.CreateComboItem(StringPool.GetString(313607629), new List<string> { ResourceStrings.GetText146(), ResourceStrings.ResourceText077() }, null);
        linkedCopiesCheck = AppBootstrap.ViewRegistry.CreatePreviewItem(StringPool.GetString(313607609), ResourceStrings.ResourceText038(), false, string.Empty);
        linkedCopiesCheck.SetNote(ResourceStrings.ResourceText041());
        copiesGrid.AddColumns(new float[] { 70f, 30f });
        copiesGrid.AddRow(new object[] { copiesLabel, copiesInput });
        copiesGrid.AddRow(new object[] { arrangeModeCombo });
        copiesGrid.AddRow(new object[] { linkedCopiesCheck });
        arrayGroup = AppBootstrap.ViewRegistry.CreateGroupItem(ResourceStrings.ResourceText077(), null);
        arrayGrid = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
        countHeader = AppBootstrap.ViewRegistry.CreateFolderItem(ResourceStrings.ResourceText279());
        spacingHeader = AppBootstrap.ViewRegistry.CreateFolderItem(ResourceStrings.LocalizedString1812());
        countX = AppBootstrap.ViewRegistry.CreateBoxItem(StringPool.GetString(313607590), 2f, 1f, 1000f, 1f, StringPool.GetString(313602106), string.Empty);
        countY = AppBootstrap.ViewRegistry.CreateBoxItem(StringPool.GetString(313607579), 1f, 1f, 1000f, 1f, StringPool.GetString(313602098), string.Empty);
        countZ = AppBootstrap.ViewRegistry.CreateBoxItem(StringPool.GetString(313607564), 1f, 1f, 1000f, 1f, StringPool.GetString(313602090), string.Empty);
        countX.SetDecimals(0);
        countY.SetDecimals(0);
        countZ.SetDecimals(0);
        copiesInput.SetDecimals(0);
        // Spacing is added to the model size on each axis, so it may be negative (down to -1000)
        // to make copies overlap.
        spacingX = AppBootstrap.ViewRegistry.CreateBoxItem(StringPool.GetString(313607553), 3f, -1000f, 1000f, 0.1f, StringPool.GetString(313765065), string.Empty);
        spacingY = AppBootstrap.ViewRegistry.CreateBoxItem(StringPool.GetString(313607794), 3f, -1000f, 1000f, 0.1f, StringPool.GetString(313765065), string.Empty);
        spacingZ = AppBootstrap.ViewRegistry.CreateBoxItem(StringPool.GetString(313607783), 3f, -1000f, 1000f, 0.1f, StringPool.GetString(313765065), string.Empty);
        arrayGrid.AddColumns(new float[] { 35f, 35f, 30f });
        // Each array row begins with an empty label cell so the count and spacing columns line up
        // under their headers.
        arrayGrid.AddRow(new object[] { AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty), countHeader, spacingHeader });
        arrayGrid.AddRow(new object[] { AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty), countX, spacingX });
        arrayGrid.AddRow(new object[] { AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty), countY, spacingY });
        arrayGrid.AddRow(new object[] { AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty), countZ, spacingZ });
        copiesGroup.AddChild(copiesGrid);
        arrayGroup.AddChild(arrayGrid);
        source.AddItems(new INamedObject[] { copiesGroup, arrayGroup, layout });
    }

    protected override void OnInitialized()
    {
        copiesInput.AddValueChangedHandler(OnCopiesChanged);
        arrangeModeCombo.AddSelectedIndexChangedHandler(OnGridChanged);
        countX.AddValueChangedHandler(OnGridChanged);
        countY.AddValueChangedHandler(OnGridChanged);
        countZ.AddValueChangedHandler(OnGridChanged);
        spacingX.AddValueChangedHandler(OnGridChanged);
        spacingY.AddValueChangedHandler(OnGridChanged);
        spacingZ.AddValueChangedHandler(OnGridChanged);
    }

    /// <summary>
    /// The secondary action of the base panel is what actually creates the copies.
    /// </summary>
    protected override void OnSecondaryChanged(object sender, EventArgs e)
    {
        ApplyPattern();
    }

    /// <summary>
    /// Picks a near-square grid for the requested count by growing columns and rows in turn until
    /// their product covers it. For 5 copies it goes to 1x0, 1x1, 2x1, 2x2, 3x2 and stops at 3
    /// columns by 2 rows; for 2 copies it gives 2x1.
    /// </summary>
    private void OnCopiesChanged(object sender, EventArgs e)
    {
        if (isLoaded)
        {
            return;
        }
        int step = 0;
        int columns = 0;
        int rows = 0;
        while (columns * rows < copiesInput.GetValue())
        {
            if (step % 2 == 0)
            {
                columns++;
            }
            else
            {
                rows++;
            }
            step++;
        }
        // Setting isLoaded before writing the counts makes OnGridChanged return at once, so the
        // count fields do not write the copy count back; UpdateState clears the flag at its end.
        isLoaded = true;
        countX.SetValue(columns);
        countY.SetValue(rows);
        countZ.SetValue(1f);
        UpdateState();
    }

    /// <summary>
    /// Sets the copy count to the product of the truncated grid counts, e.g. 3, 2 and 1 give 6. The
    /// flag stops OnCopiesChanged from reshaping the grid in response.
    /// </summary>
    private void OnGridChanged(object sender, EventArgs e)
    {
        if (isLoaded)
            return;
        isLoaded = true;
        copiesInput.SetValue((int)countX.GetValue() * (int)countY.GetValue() * (int)countZ.GetValue());
        isLoaded = false;
        UpdateState();
    }

    private void OnSelectionChanged(SelectionChangedMessage message)
    {
        UpdateState();
    }

    protected override void RefreshPanel() => UpdateState();
    /// <summary>
    /// Sets isLoaded for its whole run, so any handlers fired while it changes controls are
    /// ignored.
    /// </summary>
    private void UpdateState()
    {
        isLoaded = true;
        // The panel is active only while the session reports at least one model.
        OnActiveChanged(PrintSession.GetModelCountCategory() > 0);
        // This runs after OnActiveChanged, which also sets the array group's visibility, so the
        // arrange combo has the final say: the group is shown only when its second entry is
        // chosen.
        arrayGroup.SetIsVisible(arrangeModeCombo.GetSelectedIndex() == 1);
        DrawPreview();
        isLoaded = false;
        MessageBus.GetInstance().Publish(new ToggleOptions());
    }

    /// <summary>
    /// Redraws the preview of where copies will go, using the same grid walk as ApplyPattern. Old
    /// overlays are cleared first, so fewer than 2 copies leaves the viewport empty.
    /// </summary>
    private void DrawPreview()
    {
        AppBootstrap.GetMainForm().Viewport.ClearOverlays(true);
        if ((int)copiesInput.GetValue() < 2)
        {
            return;
        }
        // Step per axis is the size of the combined box of all models in view plus the spacing. A
        // 20 mm wide group with spacing 3 puts copies 23 mm apart on X.
        Vector32 size = new BoundingBox3(PrintSession.GetModelsForView(), true).Size();
        float stepX = size.X + spacingX.GetValue();
        float stepY = size.Y + spacingY.GetValue();
        float stepZ = size.Z + spacingZ.GetValue();
        int placed = 0;
        // Models times copies picks the preview style: 3 models with 4 copies gives 12, above 10,
        // so boxes are drawn instead of meshes.
        int totalItems = PrintSession.GetModelsForView().Count * (int)copiesInput.GetValue();
        for (int z = 0; z < (int)countZ.GetValue(); z++)
        {
            for (int y = 0; y < (int)countY.GetValue(); y++)
            {
                for (int x = 0; x < (int)countX.GetValue(); x++)
                {
                    // Cell (0,0,0) is skipped because the originals already sit there. No more
                    // than copies-1 cells get copies: with 5 copies on a 3x2x1 grid, cells (1,0),
                    // (2,0), (0,1) and (1,1) are filled and (2,1) stays empty. If the grid has
                    // fewer cells than copies, fewer copies appear.
                    if (placed < (int)copiesInput.GetValue() - 1 && x + y + z > 0)
                    {
                        foreach (StlModel model in PrintSession.GetModelsForView())
                        {
                            Vector32 offset = new Vector32(stepX * x, stepY * y, stepZ * z);
                            FoldableMesh mesh = model.GetChildren().Cast<FoldableMesh>().First();
                            if (totalItems > 10)
                            {
                                BoundingBox3 box = new BoundingBox3(model.GetClipBox().GetMin(), model.GetClipBox().GetMax());
                                box.Translate(offset);
                                AppBootstrap.GetMainForm().Viewport.AddAnnotation(box);
                            }
                            else
                            {
                                AppBootstrap.GetMainForm().Viewport.AddBillboard(mesh, Matrix42.CreateTranslation(offset), null, 0.5f);
                            }
                        }
                        placed++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds every copy into one CompositeNode and sends it to the document in a single
    /// ExecuteCommand call. It uses the same offsets and cell-skipping rule as DrawPreview, so the
    /// result matches the preview.
    /// </summary>
    private void ApplyPattern()
    {
        if (copiesInput.GetValue() < 2f)
        {
            AppBootstrap.GetLogger().ShowWarning(ResourceStrings.GetText239());
            return;
        }
        // Stacking on Z is refused if any model in view answers true to AllChildrenAreGroups.
        if ((int)countZ.GetValue() > 1)
        {
            List<StlModel> models = PrintSession.GetModelsForView();
            if (models.Count(model => model.AllChildrenAreGroups()) > 0)
            {
                AppBootstrap.GetLogger().ShowWarning(ResourceStrings.GetText240());
                return;
            }
        }
        SelectionHelper.ShowBusy();
        Vector32 size = new BoundingBox3(PrintSession.GetModelsForView(), true).Size();
        float stepX = size.X + spacingX.GetValue();
        float stepY = size.Y + spacingY.GetValue();
        float stepZ = size.Z + spacingZ.GetValue();
        int placed = 0;
        CompositeNode batch = new CompositeNode();
        for (int z = 0; z < (int)countZ.GetValue(); z++)
        {
            for (int y = 0; y < (int)countY.GetValue(); y++)
            {
                for (int x = 0; x < (int)countX.GetValue(); x++)
                {
                    if (placed < (int)copiesInput.GetValue() - 1 && x + y + z > 0)
                    {
                        foreach (StlModel model in PrintSession.GetModelsForView())
                        {
                            // A checked linked-copies box gives an FLinkedCopy at the offset.
                            // Otherwise each model is cloned with Clone3 and the clone is passed
                            // the same per-axis offset products.
                            if (linkedCopiesCheck.GetIsSelected())
                            {
                                FLinkedCopy copy = new FLinkedCopy(model, new Vector32(stepX * x, stepY * y, stepZ * z));
                                batch.Add(new LinkedCopyItem2(copy));
                            }
                            else
                            {
                                StlModel clone = model.Clone3();
                                clone.ScaleChildren(stepX * x, stepY * y, stepZ * z);
                                batch.Add(new SelectedStlItem(clone));
                            }
                        }
                        placed++;
                    }
                }
            }
        }
        PrintSession.ActiveDocument.ExecuteCommand(batch, false);
        SelectionHelper.HideBusy();
        // After the copies are added, the deselect command is raised and the panel refreshed so
        // the preview of the copies just made is cleared.
        ToolbarCommands.DeselectAll.RaiseChanged(new EventArgs());
        UpdateState();
    }

    /// <summary>
    /// Overlays are cleared on disposal so the preview does not stay in the viewport once the panel
    /// is gone.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        AppBootstrap.GetMainForm().Viewport.ClearOverlays(true);
        MessageBus.GetInstance().Publish(new ToggleOptions());
    }

    protected override void OnActiveChanged(bool active)
    {
        base.OnActiveChanged(active);
        copiesGroup.SetIsVisible(active);
        arrayGroup.SetIsVisible(active);
    }
}
/// <summary>
/// Holds line geometry as two arrays, vertex positions and normals, and uploads them to GPU
/// buffers. SetVertices only stores the arrays and the vertex count. ResetState makes a vertex
/// array with the positions at attribute 0 and the normals at attribute 1, and does nothing until
/// both arrays are set. Draw and DrawOverlay draw the vertices as line pairs only when TryUpdate
/// returns true.
/// </summary>
internal sealed class VertexBufferMesh : RenderItem
{
    public VertexBufferMesh(string name) : base(name, 2)
    {
    }

    private Vector32[] vertices = null;

    private Vector32[] normals = null;

    public override void ResetState()
    {
        if (vertices == null || normals == null)
        {
            return;
        }
        AppBootstrap.GetDeviceService().GlGenVertexArrays(1, out LayoutHandle);
        AppBootstrap.GetDeviceService().GlBindVertexArray(LayoutHandle);
        BoundsHandle = AppBootstrap.GetDeviceService().GlGenBuffer();
        RotationHandle = AppBootstrap.GetDeviceService().GlGenBuffer();
        AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, BoundsHandle);
        // Byte size is element count times Vector32.SizeInBytes; each attribute is 3 floats with a
        // stride of one Vector32.
        AppBootstrap.GetDeviceService().GlBufferData(BufferTarget.ArrayBuffer, (IntPtr)(vertices.Length * Vector32.SizeInBytes), vertices, BufferUsageHint.StaticDraw);
        AppBootstrap.GetDeviceService().GlVertexAttribPointer(0, 3, VertexAttribPointerType.Float, false, Vector32.SizeInBytes, 0);
        AppBootstrap.GetDeviceService().GlEnableVertexAttribArray(0);
        AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, RotationHandle);
        AppBootstrap.GetDeviceService().GlBufferData(BufferTarget.ArrayBuffer, (IntPtr)(normals.Length * Vector32.SizeInBytes), normals, BufferUsageHint.StaticDraw);
        AppBootstrap.GetDeviceService().GlVertexAttribPointer(1, 3, VertexAttribPointerType.Float, false, Vector32.SizeInBytes, 0);
        AppBootstrap.GetDeviceService().GlEnableVertexAttribArray(1);
        // The vertex array is unbound before the buffer, so no later buffer binding changes its
        // attribute setup.
        AppBootstrap.GetDeviceService().GlBindVertexArray(0);
        AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, 0);
    }

    protected override void UpdateBuffers()
    {
    }

    public void Draw()
    {
        if (TryUpdate())
        {
            AppBootstrap.GetDeviceService().GlBindVertexArray(LayoutHandle);
            // With PrimitiveType.Lines each pair of vertices makes one segment, so 6 vertices draw
            // 3 lines.
            AppBootstrap.GetDeviceService().GlDrawArrays(PrimitiveType.Lines, 0, ItemCount);
            AppBootstrap.GetDeviceService().GlBindVertexArray(0);
        }
    }

    public void DrawOverlay(Matrix42 transform)
    {
        if (TryUpdate())
        {
            // The tool manager's program is set with the given transform for this draw and reset
            // afterwards, so other drawing is not left with this transform.
            ServiceLocator.GetToolManager().Show(transform);
            AppBootstrap.GetDeviceService().GlBindVertexArray(LayoutHandle);
            AppBootstrap.GetDeviceService().GlDrawArrays(PrimitiveType.Lines, 0, ItemCount);
            AppBootstrap.GetDeviceService().GlBindVertexArray(0);
            ServiceLocator.GetToolManager().ResetProgram();
        }
    }

    /// <summary>
    /// Callers must pass normals matching the vertices one to one; ItemCount follows the vertex
    /// array only.
    /// </summary>
    public void SetVertices(Vector32[] newVertices, Vector32[] newNormals)
    {
        ItemCount = newVertices.Length;
        vertices = newVertices;
        normals = newNormals;
    }
}
/// <summary>
/// Plain holder for an index, a weight and a point; the index starts at -1.
/// </summary>
internal sealed class SampleCursor
{
    public int Index = -1;

    public float Weight;

    public Vector32 Point;
}
/// <summary>
/// Tracks the min and max of key/value pairs and how many were added. Mins start at int.MaxValue
/// and maxes at int.MinValue, so the first Include sets both bounds to its values, and until then
/// each min is above its max. Include(3,7) then Include(1,9) leaves X from 1 to 3, Y from 7 to 9,
/// and Count at 2.
/// </summary>
public sealed class RangeTracker
{
    public int MinX = int.MaxValue;

    public int MaxX = int.MinValue;

    public int MinY = int.MaxValue;

    public int MaxY = int.MinValue;

    public int Count;

    public bool HasValues;

    public void Include(int key, int value)
    {
        MaxX = Math.Max(MaxX, key);
        MinX = Math.Min(MinX, key);
        MaxY = Math.Max(MaxY, value);
        MinY = Math.Min(MinY, value);
        Count++;
    }
}
/// <summary>
/// Undo record for a beam node's width, depth, position and height. The constructor copies the
/// current values into both the original and the redo fields, so Undo and Redo put back the same
/// state until a caller sets the redo fields to the new values. The hash uses only the target's Id,
/// so two snapshots of one node hash the same whatever values they hold.
/// </summary>
internal sealed class ShapeSnapshot : DrawItem
{
    public BeamNode Target;

    public float originalX;

    public float originalY;

    public Vector32 originalOffset;

    public float originalScale;

    public float redoX;

    public float redoY;

    public Vector32 redoOffset;

    public float redoScale;

    public ShapeSnapshot(BeamNode node)
    {
        Target = node;
        originalX = node.Width;
        redoX = node.Width;
        originalY = node.Depth;
        redoY = node.Depth;
        originalOffset = node.Position;
        redoOffset = node.Position;
        originalScale = node.Height;
        redoScale = node.Height;
    }

    public override void Redo()
    {
        Target.Width = redoX;
        Target.Depth = redoY;
        Target.Position = redoOffset;
        Target.Height = redoScale;
    }

    public override void Undo()
    {
        Target.Width = originalX;
        Target.Depth = originalY;
        Target.Position = originalOffset;
        Target.Height = originalScale;
    }

    public override void AccumulateHash(ref int hash)
    {
        hash = hash * 31 + Target.Id.GetHashCode();
    }
}
/// <summary>
/// Export job that gathers sliced layers and writes them as one file through SlcExportJob.
/// BuildPages must run before ExecuteExport, which does nothing if no layers were added.
/// </summary>
internal sealed class BatchExportJob : ExportBase
{
    public BatchExportJob(string outputDirectory, MiteZa.fsettings.Machine machine, MiteZa.fsettings.PrintProfile profile, SKBitmap preview, int option, float scale)
        : base(machine, outputDirectory)
    {
        // The machine constructor passes true to Configure and stores the option; profile, preview
        // and scale are not used here.
        Configure(true);
        ExportOption = option;
    }

    public BatchExportJob(string outputDirectory)
        : base(outputDirectory)
    {
        Configure(false);
    }

    public override string GetOutputName()
    {
        return OutputDirectory;
    }

    public override void BuildPages(List<Layer> layers)
    {
        foreach (Layer item in layers)
        {
            // Each entry's index is the count before it is added, so layers get indices 0, 1, 2
            // and so on, following earlier ones if the list was not empty.
            GeometryMetrics metrics = new GeometryMetrics(Layers.Count, item.ZMm, item.TMm, null);
            metrics.AssignParts(item.GetParts());
            Layers.Add(metrics);
        }
    }

    public override void ExecuteExport(Func<bool> isCancelled)
    {
        if (Layers.Count != 0)
        {
            BeginExport();
            // Output path is the directory, a separator, the file-name pattern expanded by the
            // first layer only, and a fixed suffix from the string pool.
            string text = OutputDirectory + FileSystemUtils.GetDirectorySeparator() + Layers[0].ExpandPlaceholders(GetFileNamePattern(), this) + StringPool.GetString(313769253);
            new SlcExportJob(null, null, text, Layers).SetActive(true);
            EndExport();
        }
    }

    protected override void OnProgressChanged(int progress)
    {
    }

    /// <summary>
    /// This job cannot load from a stream and always reports failure.
    /// </summary>
    public override bool TryLoad(Stream stream, string name)
    {
        return false;
    }

    public override void ExportAll(List<TimedTask> tasks, List<ProgressReporterBase> reporters, bool flag, Func<bool> isCancelled)
    {
    }
}
