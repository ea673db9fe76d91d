using System;
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;

internal sealed class SelectionTool2 : ComponentBase
{
    private Label2 titleLabel;

    private GridLayout layout;

    private TextBox2 textBox;

    private NumericInput heightInput;

    private NumericInput depthInput;

    private NumericInput spacingInput;

    private ISelectableList<ImageListItem> fontList;

    private EnumSelector<MiteZa.fui.ToolsUI.ScaleSimple.TextShape> placementSelector;

    private IPreviewItem mirrorCheck;

    private IPreviewItem refreshCheck;

    private IPreviewItem useNameCheck;

    private IFileEntry placeEntry;

    private StlModel model;
    private List<string> fontNames = new List<string>();

    public SelectionTool2(Document document)
        : base(document, ToolbarCommands.Text)
    {
        Initialize();

        MessageBus.GetInstance().Subscribe<SupportSegmentData>(new Action<SupportSegmentData>(OnSegmentPicked), GetInstanceId());
        MessageBus.GetInstance().Subscribe<ElementHolder>(new Action<ElementHolder>(holder => {
            if (model == null) {
                model = holder.Owner.Owner;
            }
            RefreshPanel();
        }), GetInstanceId());
        RefreshPanel();
    }

    /// <summary>
    /// Inputs start at the TextShapeSettings defaults and take its ranges and steps; the font list
    /// holds the installed families (fontNames keeps them in list order). The group is titled with
    /// the Text command's name and the auto-place button carries its icon and name.
    /// </summary>
    protected override void CreateControls() {
        BuildThreeColumnLayout();
        TextShapeSettings defaults = new TextShapeSettings();
        titleLabel = AppBootstrap.ViewRegistry.CreateGroupItem(ResourceStrings.GetText056(), null);
        layout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
        textBox = AppBootstrap.ViewRegistry.CreateTextItem(Guid.NewGuid().ToString(), defaults.Text);
        heightInput = AppBootstrap.ViewRegistry.CreateBoxItem(Guid.NewGuid().ToString(), defaults.Height, 0.1f, 50f, 0.1f, "mm");
        depthInput = AppBootstrap.ViewRegistry.CreateBoxItem(Guid.NewGuid().ToString(), defaults.Depth, 0.5f, 5f, 0.1f, "mm");
        spacingInput = AppBootstrap.ViewRegistry.CreateBoxItem(Guid.NewGuid().ToString(), defaults.Spacing, 0f, 5f, 0.1f, "mm");
        fontNames = SkiaHelpers.GetFontFamilies();
        fontList = AppBootstrap.ViewRegistry.CreateObjectItem<ImageListItem>(Guid.NewGuid().ToString(), string.Empty);
        fontList.FObjects = fontNames.Select(name => new ImageListItem(name, name)).ToList();
        fontList.SetSelectedIndex(Math.Max(0, fontNames.IndexOf(defaults.FontFamily)));
        placementSelector = AppBootstrap.ViewRegistry.CreateEnumItem<MiteZa.fui.ToolsUI.ScaleSimple.TextShape>(Guid.NewGuid().ToString(), string.Empty);
        mirrorCheck = AppBootstrap.ViewRegistry.CreatePreviewItem(Guid.NewGuid().ToString(), string.Empty, defaults.Mirror, string.Empty);
        useNameCheck = AppBootstrap.ViewRegistry.CreatePreviewItem(Guid.NewGuid().ToString(), string.Empty, false, string.Empty);
        refreshCheck = AppBootstrap.ViewRegistry.CreatePreviewItem(Guid.NewGuid().ToString(), string.Empty, false, string.Empty);
        placeEntry = AppBootstrap.ViewRegistry.CreateFileEntry(null, string.Empty, ToolbarCommands.Text.CreateThumbnail(null), ToolbarCommands.Text.GetToolName());
        layout.AddColumns(100f);
        layout.AddRow(textBox);
        layout.AddRow(fontList);
        layout.AddRow(heightInput);
        layout.AddRow(depthInput);
        layout.AddRow(spacingInput);
        layout.AddRow(placementSelector);
        layout.AddRow(mirrorCheck);
        layout.AddRow(useNameCheck);
        layout.AddRow(refreshCheck);
        layout.AddRow(placeEntry);
        titleLabel.AddChild(layout);
        source.AddItems(new INamedObject[] { titleLabel, base.layout });
    }

    protected override void OnInitialized() {
        base.OnInitialized();

        textBox.AddChanged(TextChangedEvent);
        spacingInput.AddValueChanged(SpacingChangedEvent);
        heightInput.AddValueChanged(delegate(object sender, EventArgs e) { RefreshPanel(); });
        depthInput.AddValueChanged(delegate(object sender, EventArgs e) { RefreshPanel(); });
        placementSelector.AddSelectionListener(PlacementChangedEvent);
        fontList.AddFinished(FontChangedEvent);
        mirrorCheck.AddSelectionChanged(MirrorChangedEvent);
        useNameCheck.AddSelectionChanged(UseNameChangedEvent);
        refreshCheck.AddSelectionChanged(delegate(object sender, EventArgs e) { RefreshPanel(); });
        placeEntry.AddNameChanged(PlaceEntryChangedEvent);
    }

    private void TextChangedEvent(object sender, EventArgs e) {
        RefreshPanel();
    }

    protected override void OnSecondaryChanged(object sender, EventArgs e) { PlaceText(false); }
    private void PlaceEntryChangedEvent(object sender, EventArgs e) { PlaceText(true); }
    private void PlaceText(bool autoPlace) {
        if (!PrintSession.IsCustomToolActive()) return;

        if (!autoPlace && AppBootstrap.GetMainForm().Canvas.items.Items.Count != 2)
            return;

        if (textBox.GetText().Length == 0)
            return;

        if (model == null)
            return;

        TextShapeSettings settings = CreateSettings(autoPlace);
        if (settings != null) {
            settings.AutoPlace = autoPlace;
            ToolbarCommands.Text.Execute(settings);
        }

        AppBootstrap.GetMainForm().Canvas.RegisterScreenTypes();
        RefreshPanel();
    }

    private void OnSegmentPicked(SupportSegmentData data) {
        if (model == null) {
            model = data.model;
        }
        else if (model != data.model) {
            model = data.model;
            AppBootstrap.GetMainForm().Canvas.RegisterScreenTypes();
        }

        if (useNameCheck.GetValue() && textBox.GetText() != model.Name) {
            textBox.SetText(model.Name.Replace(StringPool.GetString(313769306), string.Empty));
        }

        List<PickablePanel> anchors = AppBootstrap.GetMainForm().Canvas.items.Items;
        CompositeNode node = new CompositeNode();
        if (anchors.Count == 2) {
            float firstDistance = (anchors[0].anchor - data.startPoint).Length();
            float secondDistance = (anchors[1].anchor - data.startPoint).Length();
            if (firstDistance > secondDistance)
                node.Add(new ItemAddAction(anchors[1]));
            else
                node.Add(new ItemAddAction(anchors[0]));
        }

        node.Add(new ItemSelectionNotifier(new PickablePanel(model, data.startPoint, data.endPoint, null, null, 0.5f)));
        PrintSession.ActiveDocument.RecordAction(node, false);
        RefreshPanel();
    }

    private TextShapeSettings CreateSettings(bool autoPlace) {
        if (model == null) return null;
        if (textBox.GetText().Length == 0) return null;
        if (!autoPlace && AppBootstrap.GetMainForm().Canvas.items.Items.Count != 2)
            return null;

        Vector32 firstPoint = Vector32.Zero;
        Vector32 secondPoint = Vector32.Zero;

        Vector32 firstNormal = Vector32.Zero;
        Vector32 secondNormal = Vector32.Zero;
        if (!autoPlace) {
            PickablePanel first = AppBootstrap.GetMainForm().Canvas.items.Items[0];
            PickablePanel second = AppBootstrap.GetMainForm().Canvas.items.Items[1];
            firstPoint = first.anchor;
            secondPoint = second.anchor;
            firstNormal = first.alignment;
            secondNormal = second.alignment;
        }

        return new TextShapeSettings {
            PartId = model.Id,
            Depth = depthInput.GetValue(),
            FontFamily = fontNames[fontList.GetSelectedIndex()],
            Height = heightInput.GetValue(),
            Spacing = spacingInput.GetValue(),
            Mirror = mirrorCheck.GetValue(),
            Text = textBox.GetText(),
            Point2 = firstPoint,
            Normal1 = firstNormal,
            Normal2 = secondNormal,
            Point2Other = secondPoint,
            Placement = placementSelector.GetValue(),
            selectedObjects = { model }
        };
    }

    protected override void RefreshPanel()
    {
        if (!PrintSession.IsCustomToolActive()) return;
        isLoaded = true;
        AppBootstrap.GetMainForm().Canvas.ClearTransient(true);
        secondaryControl.SetEnabled(false);
        TextShapeSettings settings = CreateSettings(false);
        if (settings != null) {
            FoldableMesh preview = ToolbarCommands.Text.BuildTextShape(settings);
            AppBootstrap.GetMainForm().Canvas.AddBillboard(preview, null, SKColors.LightGray, 1f);

            secondaryControl.SetEnabled(true);
        }
        placeEntry.SetEnabled(model != null);
        isLoaded = false;

        MessageBus.GetInstance().Publish(new ToggleOptions());
    }

    protected override void OnActiveChanged(bool active) {
        base.OnActiveChanged(active);

        titleLabel.SetEnabled(active);
    }

    public override void Dispose() {
        base.Dispose();
        AppBootstrap.GetMainForm().Canvas.ClearTransient(true);
        AppBootstrap.GetMainForm().Canvas.RegisterScreenTypes();
        MessageBus.GetInstance().Publish(new ToggleOptions());
    }

    private void SpacingChangedEvent(object sender, EventArgs e) { RefreshPanel(); }

    private void PlacementChangedEvent(object sender, EventArgs e) { RefreshPanel(); }

    private void FontChangedEvent(object sender, EventArgs e) { RefreshPanel(); }

    private void MirrorChangedEvent(object sender, EventArgs e) { RefreshPanel(); }

    private void UseNameChangedEvent(object sender, EventArgs e) { RefreshPanel(); }
}

internal sealed class PathTool : ComponentBase
{
    private StlModel model;

    private Label2 titleLabel = AppBootstrap.ControlFactory.CreateGroup(ResourceStrings.ResourceString302(), null);
    private GridLayout layout = AppBootstrap.ControlFactory.CreateGridLayout(null);
    private IPreviewItem previewCheck = AppBootstrap.ControlFactory.CreateCheckBox(StringPool.GetString(313599219), ResourceStrings.ResourceString330(), true, String.Empty);
    private TextBox2 nameBox = AppBootstrap.ControlFactory.CreateTextBox(StringPool.GetString(313606192), String.Empty);
    private HashSet<Guid> processedModels = new HashSet<Guid>();

    public PathTool(Document document) : base(document, ToolbarCommands.ExtrudeHoles) {
        Initialize();

        PrintSession.ViewFlag9 = true;
        PrintSession.ViewFlag2 = true;

        nameBox.SetText(String.Empty);

        MessageBus.GetInstance().Subscribe<SupportSegmentData>(new Action<SupportSegmentData>(OnSegmentPicked), GetInstanceId());
        MessageBus.GetInstance().Subscribe<CommitEvent>(new Action<CommitEvent>(OnCommit), GetInstanceId());

        if (PrintSession.CountVisibleModels() == 1) {
            SelectModel(PrintSession.GetVisibleModels().First<StlModel>());
        }
        else if (PrintSession.GetModelCountCategory() == 1) {
            SelectModel(PrintSession.GetModelsForView().First<StlModel>());
        }

        RefreshPanel();
    }

    /// <summary>
    /// The field-made controls go into the titled group: the picked model's name, then the preview
    /// option; the base row with the apply button follows.
    /// </summary>
    protected override void CreateControls() {
        BuildThreeColumnLayout();
        layout.AddColumns(100f);
        layout.AddRow(nameBox);
        layout.AddRow(previewCheck);
        titleLabel.AddChild(layout);
        source.AddItems(new INamedObject[] { titleLabel, base.layout });
    }

    protected override void OnInitialized() {
    }

    private void OnSegmentPicked(SupportSegmentData data) {
        ToolbarCommands.DeselectAll.RaiseChanged(EventArgs.Empty);
        ToolbarCommands.ResetObjects.ResetObjects(new List<StlModel> { data.model });

        SelectModel(data.model);
        RefreshPanel();
    }

    private void OnCommit(CommitEvent commit) {
        SelectModel(PrintSession.GetVisibleModels().FirstOrDefault<StlModel>());
        RefreshPanel();
    }

    protected override void OnSecondaryChanged(object sender, EventArgs e)
    {
        SelectionHelper.ShowBusy();

        if (model == null) {
            SelectionHelper.HideBusy();
            return;
        }

        ConnectedMesh mesh = (ConnectedMesh)model.GetChildren().First();
        ConnectedMesh wall = BuildWall(mesh, true);

        if (wall == null)
        {
            SelectionHelper.HideBusy();
            return;
        }

        ConnectedMesh combined = ConnectedMesh.CombineMeshes(new List<FoldableMesh> { mesh, wall }, mesh.GetColor());

        ItemBinding2 binding = new ItemBinding2(model, combined);
        PrintSession.ActiveDocument.RecordAction(binding, false);

        SelectionHelper.HideBusy();

        processedModels.Clear();
        model = null;
        nameBox.SetText(String.Empty);
        ToolbarCommands.DeselectAll.RaiseChanged();

        MessageBus.GetInstance().Publish(new ToggleOptions(true, false, false, true, false, true));
    }

    protected override void RefreshPanel() {

        SelectionHelper.InvokeOnMain(() => {
            isLoaded = true;

            isLoaded = false;

            MessageBus.GetInstance().Publish(new ToggleOptions(true, false, false, true, false, true));
        });

    }

    private void SelectModel(StlModel selected) {
        AppBootstrap.GetMainForm().Canvas.ClearTransient(false);

        if (selected == null) return;

        model = selected;
        nameBox.SetText(selected.Name);

        SelectionHelper.ShowBusy();
        ConnectedMesh mesh = (ConnectedMesh)selected.GetChildren().First();
        if (processedModels.Add(selected.Id))
            mesh.BuildBoundaryLoopsIndexed();
        SelectionHelper.HideBusy();

        ConnectedMesh preview = BuildWall(mesh, false);
        if (preview != null) {
            AppBootstrap.GetMainForm().Canvas.AddBillboard(preview, null, null, 0.5f);
        }
    }

    private ConnectedMesh BuildWall(ConnectedMesh mesh, bool closeBottom) {
        List<List<IndexPair>> loops = new List<List<IndexPair>>();

        if (mesh.holeLoops != null) { loops.AddRange(mesh.holeLoops); }
        if (mesh.boundaryLoops != null) { loops.AddRange(mesh.boundaryLoops); }

        List<Triangle2> triangles = new List<Triangle2>();
        List<List<Vector2>> outlines = new List<List<Vector2>>();

        foreach (List<IndexPair> loop in loops) {
            List<Vector2> outline = new List<Vector2>();

            foreach (IndexPair pair in loop) {
                Vector32 top1 = mesh.GetWorldVertexAt(pair.FirstIndex);
                Vector32 top2 = mesh.GetWorldVertexAt(pair.SecondIndex);

                Vector32 bottom1 = new Vector32(top1.X, top1.Y, 0f);
                Vector32 bottom2 = new Vector32(top2.X, top2.Y, 0f);

                triangles.Add(new Triangle2(top2, top1, bottom1));
                triangles.Add(new Triangle2(bottom1, bottom2, top2));

                if (closeBottom) outline.Add(bottom1.Xy());
            }

            if (outline.Count > 0) outlines.Add(outline);
        }

        if (closeBottom) {
            List<Triangle2> faces = null;
            try {
                if (outlines.Count > 0) {
                    faces = FaceBuilder.BuildLayerFaces(outlines, 0f, true, 5000f, null);
                    triangles.AddRange(faces);
                }
            }
            catch (Exception) {
                AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceString222());
            }
        }

        if (triangles.Count == 0) {
            return null;
        }

        return new ConnectedMesh(
                            SKColors.AliceBlue,
                            triangles
                            );
    }

    public override void Dispose() {
        base.Dispose();

        AppBootstrap.GetMainForm().Canvas.ClearTransient(true);

        PrintSession.ViewFlag9 = false;
        PrintSession.ViewFlag2 = false;

        MessageBus.GetInstance().Publish(new ToggleOptions());
    }

    protected override void OnActiveChanged(bool active) {
        base.OnActiveChanged(active);

        titleLabel.SetEnabled(active);
    }
}
