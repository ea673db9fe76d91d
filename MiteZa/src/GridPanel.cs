/*
 * Builds a grid support of pillars and sloped braces from six numeric inputs, shows it as a live
 * preview, and adds it to the session as a model on the secondary action. Each input change and
 * each AreasChangedArgs message leads to RefreshPreview, which clears Grid messages and the
 * viewport preview, then draws BuildGrid(false). OnSecondaryChanged instead calls BuildGrid(true),
 * which also fills every cell with recursive cross braces. It wraps that mesh in an StlModel and
 * runs one composite command that adds the model and, if the user confirms, a StoreItemCommand for
 * each existing grid model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.objects;
using SkiaSharp;

internal sealed class GridPanel : ComponentBase
{
    private Label2 groupLabel;
    private GridLayout table;
    private StatusLabel heightLabel;
    private NumericInput heightInput;
    private StatusLabel thicknessLabel;
    private NumericInput thicknessInput;
    private StatusLabel columnsLabel;
    private NumericInput columnsInput;
    private StatusLabel rowsLabel;
    private NumericInput rowsInput;
    private StatusLabel minThicknessLabel;
    private NumericInput minThicknessInput;
    private StatusLabel angleLabel;
    private NumericInput angleInput;

    /// <summary>
    /// Seeds height to half the machine bound's Z and sizes columns and rows so each cell is
    /// about one height wide, plus two. Example: 200 wide, height 100 gives 200/100+2 = 4 columns.
    /// </summary>
    public GridPanel(Document document) : base(document, ToolbarCommands.Floor)
    {
        // The inputs are read right after Initialize(), so they have to exist by then.
        Initialize();
        BoundingBox3 bounds = BuildPlatformTools.GetMachineBounds();
        heightInput.SetValue(bounds.Size().Z / 2f);
        columnsInput.SetValue((int)(bounds.Size().VectorX / heightInput.GetValue()) + 2);
        rowsInput.SetValue((int)(bounds.Size().VectorY / heightInput.GetValue()) + 2);
        // The angle starts five degrees above the session's critical angle; OnAreasChanged resets
        // it the same way.
        angleInput.SetValue(PrintSession.GetCriticalAngle() + 5f);
        MessageBus.GetInstance().Subscribe<AreasChangedArgs>(OnAreasChanged, GetInstanceId());
        // The first preview is drawn once all inputs hold their seeded values.
        RefreshPreview();
    }

    protected override void CreateControls()
    {
        BuildThreeColumnLayout();
        groupLabel = AppBootstrap.ViewRegistry.CreateGroupItem(ResourceStrings.GetText046(), null);
        table = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
        heightLabel = AppBootstrap.ViewRegistry.CreateFolderItem(ResourceStrings.LocalizedString100());
        heightInput = AppBootstrap.ViewRegistry.CreateBoxItem(StringPool.GetString(313599254), 50f, 10f, 200f, 1f, StringPool.GetString(313765065), string.Empty);
        thicknessLabel = AppBootstrap.ViewRegistry.CreateFolderItem(ResourceStrings.GetText291());
        thicknessInput = AppBootstrap.ViewRegistry.CreateBoxItem(StringPool.GetString(313606175), 4f, 1f, 200f, 1f, StringPool.GetString(313765065), string.Empty);
        columnsLabel = AppBootstrap.ViewRegistry.CreateFolderItem(ResourceStrings.LocalizedString041());
        columnsInput = AppBootstrap.ViewRegistry.CreateBoxItem(StringPool.GetString(313606156), 2f, 1f, 100f, 1f, StringPool.GetString(313760863), string.Empty);
        rowsLabel = AppBootstrap.ViewRegistry.CreateFolderItem(ResourceStrings.LocalizedString042());
        rowsInput = AppBootstrap.ViewRegistry.CreateBoxItem(StringPool.GetString(313606144), 2f, 1f, 100f, 1f, StringPool.GetString(313760863), string.Empty);
        minThicknessLabel = AppBootstrap.ViewRegistry.CreateFolderItem(ResourceStrings.ResourceText151());
        minThicknessInput = AppBootstrap.ViewRegistry.CreateBoxItem(StringPool.GetString(313606388), 0.5f, 0.1f, 1000f, 1f, StringPool.GetString(313765065), string.Empty);
        angleLabel = AppBootstrap.ViewRegistry.CreateFolderItem(ResourceStrings.LocalizedString019());
        angleInput = AppBootstrap.ViewRegistry.CreateBoxItem(StringPool.GetString(313746021), 30f, 0.1f, 180f, 1f, StringPool.GetString(313768189), string.Empty);
        // Column widths of 70 and 30 put each label to the left of its input.
        table.AddColumns(new float[] { 70f, 30f });
        table.AddRow(new object[] { heightLabel, heightInput });
        table.AddRow(new object[] { thicknessLabel, thicknessInput });
        table.AddRow(new object[] { columnsLabel, columnsInput });
        table.AddRow(new object[] { rowsLabel, rowsInput });
        table.AddRow(new object[] { minThicknessLabel, minThicknessInput });
        table.AddRow(new object[] { angleLabel, angleInput });
        groupLabel.AddChild(table);
        // Only the group and the layout are added to source; the table is reached as the group's
        // child.
        source.AddItems(new INamedObject[] { groupLabel, layout });
    }

    protected override void OnInitialized()
    {
        // All six inputs share one handler, so any edit rebuilds the whole preview.
        heightInput.AddValueChangedHandler(new EventHandler(OnValueChanged));
        columnsInput.AddValueChangedHandler(new EventHandler(OnValueChanged));
        rowsInput.AddValueChangedHandler(new EventHandler(OnValueChanged));
        minThicknessInput.AddValueChangedHandler(new EventHandler(OnValueChanged));
        angleInput.AddValueChangedHandler(new EventHandler(OnValueChanged));
        thicknessInput.AddValueChangedHandler(new EventHandler(OnValueChanged));
    }

    private void OnValueChanged(object sender, EventArgs e)
    {
        RefreshPreview();
    }

    /// <summary>
    /// Height is reset from the machine's SizeZ, whereas the constructor uses the bounds' Z.
    /// </summary>
    private void OnAreasChanged(AreasChangedArgs args)
    {
        heightInput.SetValue(PrintSession.GetCurrentMachine().SizeZ / 2f);
        angleInput.SetValue(PrintSession.GetCriticalAngle() + 5f);
        RefreshPreview();
    }

    protected override void OnSecondaryChanged(object sender, EventArgs e)
    {
        // The busy indicator covers the detailed build, which can add hundreds of braces per cell
        // through AddCrossBraces.
        SelectionHelper.ShowBusy();
        string namePrefix = StringPool.GetString(313606368);
        float height = heightInput.GetValue();
        // The model name is the prefix, then the height formatted with a pooled format string,
        // then the same suffix that the height input was created with.
        StlModel model = new StlModel(namePrefix + height.ToString(StringPool.GetString(313763240)) + StringPool.GetString(313765065));
        ConnectedMesh mesh = BuildGrid(true);
        model.GetChildren().Clear();
        model.GetChildren().Add(mesh);
        model.SetPlacement(mesh.GetBounds().Size());
        model.GetTotalWidth();
        model.GetTotalHeight();
        model.SetMode(ObjectKind.Grid);
        model.StartLayout(true);
        CompositeNode command = new CompositeNode();
        command.Add(new SelectedStlItem(model));
        List<StlModel> models = PrintSession.Models;

        // Count is checked first, so the confirmation appears only when grid models exist;
        // declining keeps them, and only the new model is added.
        if (models.Count(m => m.GetMode() == ObjectKind.Grid) > 0 && AppBootstrap.GetLogger().Confirm(ResourceStrings.ResourceString089(), ResourceStrings.ResourceString085()))
        {
            // Models is read before the command runs, so the new model is not among those stored.
            foreach (StlModel existing in PrintSession.Models.Where(m => m.GetMode() == ObjectKind.Grid))
            {
                command.Add(new StoreItemCommand(existing));
            }
        }

        // The new model and any stores go to the document as a single command.
        PrintSession.ActiveDocument.Execute(command, false);
        SelectionHelper.HideBusy();
    }

    protected override void RefreshPanel() => RefreshPreview();
    private void RefreshPreview()
    {
        // isLoaded is true only while the preview is being rebuilt.
        isLoaded = true;
        ClearMessages();
        // The preview is cleared before AddBillboard, so what is shown is built from the current
        // inputs.
        AppBootstrap.GetMainForm().Viewport.ClearPreview(true);
        // false skips the cross braces, so each edit rebuilds only pillars and edge braces.
        ConnectedMesh mesh = BuildGrid(false);
        AppBootstrap.GetMainForm().Viewport.AddBillboard(mesh, default(Matrix42?), default(SKColor?), 0.5f);
        isLoaded = false;
        MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions());
    }

    public override void Dispose()
    {
        // After base disposal, the messages and preview are cleared, so nothing this panel drew
        // stays in the viewport.
        base.Dispose();
        ClearMessages();
        AppBootstrap.GetMainForm().Viewport.ClearPreview(true);
        MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions());
    }

    private void ClearMessages()
    {
        // Uses LogLevel.Grid, the level under which BuildGrid sends its out-of-bounds warning; it
        // runs before every rebuild and on dispose.
        AppBootstrap.GetConfigService().StartJob(LogLevel.Grid);
    }

    protected override void OnActiveChanged(bool active)
    {
        base.OnActiveChanged(active);
        groupLabel.SetIsVisible(active);
    }

    private ConnectedMesh BuildGrid(bool withDetail)
    {
        List<FoldableMesh> meshes = new List<FoldableMesh>();
        float thickness = thicknessInput.GetValue();
        double angle = angleInput.GetValue();
        float height = heightInput.GetValue();
        // The margin is 1% of the machine's X size on each side; for example, SizeX 200 gives 2.
        float margin = PrintSession.GetCurrentMachine().SizeX / 100f;
        QuadNode area = BuildPlatformTools.GetDeadZoneRect(null, null);
        float areaWidth = area.Size.VectorX;
        float areaDepth = area.Size.VectorY;
        int columns = (int)columnsInput.GetValue();
        int rows = (int)rowsInput.GetValue();
        float minThickness = minThicknessInput.GetValue();
        float minCellSize = minThickness * 4f;
        // The usable span is the area minus both margins and one pillar thickness, split evenly.
        // Example: area 200, margin 2, thickness 4 and 4 columns give (200 - 4 - 4) / 4 = 48.
        float cellWidth = (areaWidth - 2f * margin - thickness) / columns;
        float cellDepth = (areaDepth - 2f * margin - thickness) / rows;
        // The angle is in degrees and is converted to radians; the drop is how far below the top a
        // brace starts across one cell. At 45° with a cell of 48, the drop is 48.
        double braceDropX = Math.Tan(angle * 0.017453292519943295) * cellWidth;
        double braceDropY = Math.Tan(angle * 0.017453292519943295) * cellDepth;
        // The larger of the two directional drops is used for every brace, so all braces start at
        // the same height.
        float braceDrop = (float)Math.Max(braceDropX, braceDropY);
        // The start is half a thickness in from the margin, so the side of the first pillar lies
        // on the margin.
        float x = area.Min.VectorX + margin + thickness / 2f;
        float y = area.Min.VectorY + margin + thickness / 2f;

        // Using <= gives columns+1 by rows+1 grid points, and the cells lie between them.
        for (int column = 0; column <= columns; column++)
        {
            for (int row = 0; row <= rows; row++)
            {
                bool evenColumn = (column & 1) == 0;
                bool evenRow = (row & 1) == 0;

                // Pillars go only where the parity of column and row match, which makes a
                // checkerboard. Example: 4 columns by 2 rows give 5×3 points, of which 8 get
                // pillars (3, 2, 3 per row).
                if (evenColumn & evenRow || !evenColumn && !evenRow)
                {
                    BoxShape pillar = new BoxShape(PrintSession.GetAppSettings().NodeLineColor, new Vector32(x, y, 0f), new Vector32(x, y, height), thickness, thickness, false, false);
                    meshes.Add(pillar);

                    // Each brace runs from the pillar toward the neighbouring point in one
                    // direction, half a thickness past it, and rises from height - braceDrop to
                    // height; the index checks keep braces from leaving the outer edge.
                    if (column < columns)
                    {
                        ThickTriangle brace = new ThickTriangle(PrintSession.GetAppSettings().NodeLineColor, new Vector32(x, y, height - braceDrop), new Vector32(x + cellWidth + thickness / 2f, y, height), new Vector32(x, y, height), thickness / 2f, false, false);
                        meshes.Add(brace);
                    }

                    if (column > 0)
                    {
                        ThickTriangle brace = new ThickTriangle(PrintSession.GetAppSettings().NodeLineColor, new Vector32(x, y, height - braceDrop), new Vector32(x - cellWidth - thickness / 2f, y, height), new Vector32(x, y, height), thickness / 2f, false, false);
                        meshes.Add(brace);
                    }

                    if (row < rows)
                    {
                        ThickTriangle brace = new ThickTriangle(PrintSession.GetAppSettings().NodeLineColor, new Vector32(x, y, height - braceDrop), new Vector32(x, y + cellDepth + thickness / 2f, height), new Vector32(x, y, height), thickness / 2f, false, false);
                        meshes.Add(brace);
                    }

                    if (row > 0)
                    {
                        ThickTriangle brace = new ThickTriangle(PrintSession.GetAppSettings().NodeLineColor, new Vector32(x, y, height - braceDrop), new Vector32(x, y - cellDepth - thickness / 2f, height), new Vector32(x, y, height), thickness / 2f, false, false);
                        meshes.Add(brace);
                    }
                }

                // Cross braces fill each cell from its lower-left point whether or not that point
                // has a pillar; the points in the last column and row start no cell.
                if ((column < columns && row < rows) & withDetail)
                {
                    // These braces start thinner and shallower than the edge braces: a sixth of
                    // the thickness, and the drop divided by 2.05.
                    AddCrossBraces(meshes, x, y, cellWidth, cellDepth, thickness / 6f, height, braceDrop / 2.05f, minCellSize, minThickness);
                }

                y += cellDepth;
            }

            // y resets for each column while x advances, so the points are walked column by
            // column.
            y = area.Min.VectorY + margin + thickness / 2f;
            x += cellWidth;
        }

        ConnectedMesh result = ConnectedMesh.CombineMeshes(meshes, PrintSession.GetAppSettings().NodeLineColor);
        BoundingBox3 machineBounds = BuildPlatformTools.GetMachineBounds();
        // Inflating by 0.001 lets vertices that lie on the bounds, or up to 0.001 past them, pass.
        machineBounds.Inflate(0.001f);

        // The first vertex for which IntersectsRay returns false sends one warning and stops the
        // loop; the mesh is still returned as built.
        for (int i = 0; i < result.GetVertices().Length; i++)
        {
            if (!machineBounds.IntersectsRay(ref result.GetVertices()[i]))
            {
                AppBootstrap.GetConfigService().SendFile(ResourceStrings.LocalizedString021(), AlertLevel.Warning, LogLevel.Grid);
                break;
            }
        }

        result.creasesHidden = true;
        return result;
    }

    private void AddCrossBraces(List<FoldableMesh> meshes, float x, float y, float cellWidth, float cellDepth, float thickness, float top, float drop, float minCellSize, float minThickness)
    {
        // The overlap is a twelfth of the cell width and is used along both axes, so each brace
        // runs slightly past the centre toward the opposite brace.
        float overlap = cellWidth / 12f;
        // Clamping happens before recursion, so children get half of the clamped value, which they
        // clamp again. Example: 4/6 ≈ 0.67 with a minimum of 0.5 stays 0.67, and the next level's
        // 0.33 becomes 0.5.
        thickness = Math.Max(minThickness, thickness);

        // Four triangles stand at the midpoints of the cell's edges and reach just past its
        // centre, sloping from top - drop up to top.
        ThickTriangle front = new ThickTriangle(PrintSession.GetAppSettings().NodeLineColor, new Vector32(x + cellWidth / 2f, y, top - drop), new Vector32(x + cellWidth / 2f, y + cellDepth / 2f + overlap, top), new Vector32(x + cellWidth / 2f, y, top), thickness, false, false);
        meshes.Add(front);
        ThickTriangle back = new ThickTriangle(PrintSession.GetAppSettings().NodeLineColor, new Vector32(x + cellWidth / 2f, y + cellDepth, top - drop), new Vector32(x + cellWidth / 2f, y + cellDepth / 2f - overlap, top), new Vector32(x + cellWidth / 2f, y + cellDepth, top), thickness, false, false);
        meshes.Add(back);
        ThickTriangle left = new ThickTriangle(PrintSession.GetAppSettings().NodeLineColor, new Vector32(x, y + cellDepth / 2f, top - drop), new Vector32(x + cellWidth / 2f + overlap, y + cellDepth / 2f, top), new Vector32(x, y + cellDepth / 2f, top), thickness, false, false);
        meshes.Add(left);
        ThickTriangle right = new ThickTriangle(PrintSession.GetAppSettings().NodeLineColor, new Vector32(x + cellWidth, y + cellDepth / 2f, top - drop), new Vector32(x + cellWidth / 2f - overlap, y + cellDepth / 2f, top), new Vector32(x + cellWidth, y + cellDepth / 2f, top), thickness, false, false);
        meshes.Add(right);

        float halfWidth = cellWidth / 2f;
        float halfDepth = cellDepth / 2f;

        // Recursion continues while either half exceeds minCellSize, which is four times
        // minThickness. Example: a 48 cell with a minimum of 0.5 recurses at halves 24, 12, 6 and
        // 3, and stops when a 3-wide cell's half is 1.5, so 1+4+16+64+256 = 341 calls and 1364
        // triangles per cell.
        if (halfDepth > minCellSize || halfWidth > minCellSize)
        {
            // The quadrants are taken lower-left, lower-right, upper-right, upper-left; each gets
            // half the thickness and half the drop.
            AddCrossBraces(meshes, x, y, halfWidth, halfDepth, thickness / 2f, top, drop / 2f, minCellSize, minThickness);
            AddCrossBraces(meshes, x + halfWidth, y, halfWidth, halfDepth, thickness / 2f, top, drop / 2f, minCellSize, minThickness);
            AddCrossBraces(meshes, x + halfWidth, y + halfDepth, halfWidth, halfDepth, thickness / 2f, top, drop / 2f, minCellSize, minThickness);
            AddCrossBraces(meshes, x, y + halfDepth, halfWidth, halfDepth, thickness / 2f, top, drop / 2f, minCellSize, minThickness);
        }
    }
}
