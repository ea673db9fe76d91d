/*
 * Drives the z-bleed correction panel. It builds inputs from the current print profile, lets the
 * user pick triangles into LoadedList with a paint tool, and keeps session display flags in step
 * with the inputs through ItemsModified. Running the command turns each target model into a
 * JunctionStroke and executes them all as one CompositeNode. LoadFlag and ansFilesToMove carry
 * state between the paint tool's two callbacks.
 */
using MiteZa.objects;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class StashEditor : ComponentBase
{
    public StashEditor(Document document) : base(document, ToolbarCommands.ZBleedCorrection)
    {
        Initialize();

        // Both subscriptions are keyed by this instance's id; a ConnectionSet reaches a handler
        // whose body is empty.
        MessageBus.GetInstance().Subscribe<SelectionChangedMessage>(OnSelectionChanged, GetInstanceId());
        MessageBus.GetInstance().Subscribe<ConnectionSet>(OnSelectionMessage, GetInstanceId());
        // This first refresh reads LoadedList and the inputs, so it comes after Initialize.
        ItemsModified();

        MessageBus.GetInstance().Publish(new ToggleOptions());
    }
    private Label2 pstAlignBedSurfacesCheckBox;
    private GridLayout pstConstrainAlignBedSurfacesCheckBox;
    private StatusLabel pstConstrainSpinner;
    private StatusLabel pstMovedInBedSpinner;
    private NumericInput pstMoveInBedRadioButton;
    private NumericInput pstMoveInBedVerticalRadioButton;
    private IPreviewItem pstOverlapCheckBox;
    private NumericInput pstOverlapNoneRadioButton;
    private NumericInput pstOverlapUnionRadioButton;
    private Label2 pstSensitiveCheckBox;
    private GridLayout pstStaySensitiveCheckBox;
    /// <summary>
    /// The viewer's selection outline, saved when a pick starts; OnPickCancelled restores it when
    /// it is not empty.
    /// </summary>
    private List<Triangle2> ansFilesToMove = [];
    private IItemList<Triangle2> LoadedList;
    /// <summary>
    /// Set by the paint tool's lambda so that the next OnPickCancelled only clears it and returns,
    /// instead of restoring ansFilesToMove over the picked triangles.
    /// </summary>
    private bool LoadFlag = false;
    /// <summary>
    /// The inputs are the z-bleed values of the print profile, which JunctionStroke hands to
    /// ComputeSupports in this order: lift, keep-base flag, base margin, z-normal threshold and
    /// minimum surface. They start at the current profile's values and use the range and step of
    /// the profile page's number inputs. The first group (titled with the command's name) holds the
    /// correction, the second the face pick and the automatic face choice.
    /// </summary>
    protected override void CreateControls()
    {
        BuildThreeColumnLayout();
        MiteZa.fsettings.PrintProfile profile = PrintSession.GetCurrentPrintProfile();
        pstAlignBedSurfacesCheckBox = AppBootstrap.ViewRegistry.CreateGroupItem(ResourceStrings.GetText116(), null);
        pstConstrainAlignBedSurfacesCheckBox = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
        pstConstrainSpinner = AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty);
        pstMoveInBedRadioButton = AppBootstrap.ViewRegistry.CreateBoxItem(Guid.NewGuid().ToString(), profile.ZBleedCorrection, -100000f, 100000f, 0.01f, string.Empty);
        pstOverlapCheckBox = AppBootstrap.ViewRegistry.CreatePreviewItem(Guid.NewGuid().ToString(), string.Empty, profile.ZBleedIgnoreBottom, string.Empty);
        pstOverlapNoneRadioButton = AppBootstrap.ViewRegistry.CreateBoxItem(Guid.NewGuid().ToString(), profile.ZBleedBottomVerticesMargin, -100000f, 100000f, 0.01f, string.Empty);
        pstSensitiveCheckBox = AppBootstrap.ViewRegistry.CreateGroupItem(string.Empty, null);
        pstStaySensitiveCheckBox = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
        LoadedList = AppBootstrap.ViewRegistry.CreateItemList<Triangle2>(string.Empty, string.Empty);
        pstMovedInBedSpinner = AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty);
        pstMoveInBedVerticalRadioButton = AppBootstrap.ViewRegistry.CreateBoxItem(Guid.NewGuid().ToString(), profile.ZBleedMaxZNormal, -100000f, 100000f, 0.01f, string.Empty);
        pstOverlapUnionRadioButton = AppBootstrap.ViewRegistry.CreateBoxItem(Guid.NewGuid().ToString(), profile.ZBleedMinSurface, -100000f, 100000f, 0.01f, string.Empty);
        // Both grids split 60/40, and each row pairs a left-hand control with an input. The
        // LoadedList row holds only the list, and the minimum-surface input gets an empty left
        // cell.
        pstConstrainAlignBedSurfacesCheckBox.AddColumns(60f, 40f);
        pstConstrainAlignBedSurfacesCheckBox.AddRow(pstConstrainSpinner, pstMoveInBedRadioButton);
        pstConstrainAlignBedSurfacesCheckBox.AddRow(pstOverlapCheckBox, pstOverlapNoneRadioButton);
        pstAlignBedSurfacesCheckBox.AddChild(pstConstrainAlignBedSurfacesCheckBox);
        pstStaySensitiveCheckBox.AddColumns(60f, 40f);
        pstStaySensitiveCheckBox.AddRow(LoadedList);
        pstStaySensitiveCheckBox.AddRow(pstMovedInBedSpinner, pstMoveInBedVerticalRadioButton);
        pstStaySensitiveCheckBox.AddRow(string.Empty, pstOverlapUnionRadioButton);
        pstSensitiveCheckBox.AddChild(pstStaySensitiveCheckBox);
        source.AddItems(new INamedObject[] { pstAlignBedSurfacesCheckBox, pstSensitiveCheckBox, layout });
    }

    protected override void OnInitialized()
    {
        // Only the flag, margin and z-normal inputs trigger a refresh, because ItemsModified reads
        // just those. Lift and minimum surface are read only when the command runs.
        pstOverlapCheckBox.AddSelectionChanged(OnControlChanged);
        pstOverlapNoneRadioButton.AddValueChanged(OnControlChanged);
        pstMoveInBedVerticalRadioButton.AddValueChanged(OnControlChanged);

        LoadedList.AddItemsChanged((_, _) =>
        {
            // Each list change starts a new secondary-device paint tool with OnPickCancelled and a
            // lambda. The lambda copies the viewer's selection triangles into the list, outlines
            // them when there are any, resets the active tool and unlocks the list.
            PaintToolController tool = new PaintToolController(DeviceRole.Secondary, OnPickCancelled, () =>
            {
                LoadFlag = true;
                LoadedList.SetItems(AppBootstrap.GetMainForm().Viewer.selectionTriangles.GetItems().ToList());
                if (LoadedList.GetItems().Count > 0)
                {
                    AppBootstrap.GetMainForm().Viewer.SetSelectionOutline(AppBootstrap.GetMainForm().Viewer.selectionTriangles.GetItems());
                }
                AppBootstrap.GetMainForm().Viewer.RegisterViewTypes();
                PrintSession.ResetActiveTool();
                LoadedList.SetIsReadOnly(false);
                ItemsModified();
                OnActiveChanged(true);
            });
            tool.SetIsOverlay(false);
            tool.SetMergeEnabled(false);
            // The list is locked and the current outline saved only if the tool becomes active.
            // The selection is then cleared and reseeded with those triangles, so the pick starts
            // from the earlier outline. If activation fails, only the refresh runs.
            if (PrintSession.SetActiveTool(tool, false))
            {
                LoadedList.SetIsReadOnly(true);
                ansFilesToMove = AppBootstrap.GetMainForm().Viewer.GetSelectionOutline().ToList();
                AppBootstrap.GetMainForm().Viewer.ClearSelection();
                AppBootstrap.GetMainForm().Viewer.selectionTriangles.AddItems(ansFilesToMove, true);
                OnActiveChanged(false);
            }
            ItemsModified();
        });
        LoadedList.AddValidated(OnListValidated);
        LoadedList.AddSelectionMade(OnListCleared);
        LoadedList.AddClosed((_, _) =>
        {
            AppBootstrap.GetMainForm().Viewer.ClearSelection();

            ItemsModified();
        });
    }
    private void OnListCleared(object sender, EventArgs e)
    {
        // Replacing the active tool with an EmptyPanel ends any pick that is in progress.
        PrintSession.SetActiveTool(new EmptyPanel(), true);
        ItemsModified();
    }
    private void OnListValidated(object sender, EventArgs e)
    {
        PrintSession.ActiveCommand.ApplyChanges();
    }
    private void OnPickCancelled()
    {
        // After the lambda has run, this call only consumes the flag and skips the restore below.
        if (LoadFlag)
        {
            LoadFlag = false;
            return;
        }
        if (ansFilesToMove.Count > 0)
        {
            AppBootstrap.GetMainForm().Viewer.SetSelectionOutline(ansFilesToMove);
        }
        AppBootstrap.GetMainForm().Viewer.RegisterViewTypes();
        LoadedList.SetIsReadOnly(false);
        OnActiveChanged(true);
        ItemsModified();
    }
    private void OnControlChanged(object sender, EventArgs e)
    {
        ItemsModified();
    }

    protected void OnSelectionMessage(ConnectionSet strokesOfNewAddedMultiMaterialGroups)
    {
    }

    protected override void OnSecondaryChanged(object sender, EventArgs e)
    {
        // While the list is unlocked, SelectionHelper.SelectOneOrWarn must pass; a locked list
        // skips that check.
        if (!LoadedList.GetIsReadOnly() && !SelectionHelper.SelectOneOrWarn(true))
        {
            return;
        }

        List<StlModel> spheres = PrintSession.GetVisibleModels();
        Dictionary<Guid, List<int>> obtupleGuids = [];
        // A locked list narrows the targets from all visible models to the models owning listed
        // triangles, and records each model's triangle indices. Example: triangles 3 and 7 of
        // model A and triangle 2 of model B give targets [A, B] with A→[3, 7] and B→[2]. Ids that
        // match no loaded model are dropped, and GroupBy yields each id once, so Add never meets a
        // duplicate key.
        if (LoadedList.GetIsReadOnly())
        {
            spheres.Clear();
            foreach (var group in LoadedList.GetItems().GroupBy(static i => i.GetGroupId()))
            {
                StlModel a = PrintSession.Models.FirstOrDefault(s => s.Id == group.Key);
                if (a != null)
                {
                    spheres.Add(a);
                    obtupleGuids.Add(a.Id, [.. group.Select(static each => each.GetIndex())]);
                }
            }
        }
        if (!SelectionHelper.ReportInvalidItems(spheres, true))
        {
            return;
        }

        SelectionHelper.ShowBusy();
        CompositeNode output = new CompositeNode();
        foreach (StlModel stl in spheres)
        {
            // Models without an entry, including every model when the list was unlocked, get null
            // indices.
            List<int> preventObtuplegroup = null;
            if (obtupleGuids.ContainsKey(stl.Id))
            {
                preventObtuplegroup = obtupleGuids[stl.Id];
            }

            output.Add(new JunctionStroke(stl, pstMoveInBedRadioButton.GetValue(), pstOverlapCheckBox.GetValue(), pstOverlapNoneRadioButton.GetValue(), pstMoveInBedVerticalRadioButton.GetValue(), pstOverlapUnionRadioButton.GetValue(), preventObtuplegroup));
        }
        // All strokes go to the document in a single Execute call as one CompositeNode.
        PrintSession.ActiveDocument.Execute(output, false);
        SelectionHelper.HideBusy();

        // Clearing the selection and resetting the list leave no triangle targets for the next
        // run.
        AppBootstrap.GetMainForm().Viewer.ClearSelection();
        LoadedList.Reset();
        MessageBus.GetInstance().Publish(new ToggleOptions());
    }

    private void OnSelectionChanged(SelectionChangedMessage dto)
    {
        ItemsModified();
    }
    protected override void RefreshPanel() => ItemsModified();
    private void ItemsModified()
    {
        // While an overlay is active, the session flags are left untouched and no ToggleOptions
        // message is published.
        if (PrintSession.GetActiveOverlay() != null)
        {
            return;
        }
        isLoaded = true;

        // A custom tool forces solid display with labels. Otherwise a non-empty list switches to
        // wireframe and hides labels, and an empty list does the reverse.
        if (PrintSession.IsCustomToolActive())
        {
            PrintSession.IsWireframe = false;
            PrintSession.IsLabelVisible = true;
        }
        else
        {
            PrintSession.IsWireframe = LoadedList.GetItems().Count > 0;
            PrintSession.IsLabelVisible = !PrintSession.IsWireframe;
        }
        // The panel is active only when no custom tool is active and either the model-count
        // category is positive or the list is not empty. The margin input shows only when the
        // panel is active and the flag is set.
        bool addObjects = (PrintSession.GetModelCountCategory() > 0 || LoadedList.GetItems().Count > 0) && !PrintSession.IsCustomToolActive();
        OnActiveChanged(addObjects);
        pstOverlapNoneRadioButton.SetIsVisible(addObjects && pstOverlapCheckBox.GetValue());
        // SnapTolerance follows the margin only while the flag is set: flag on with margin 0.5
        // gives 0.5, and flag off gives 0 whatever the margin.
        if (pstOverlapCheckBox.GetValue())
        {
            PrintSession.SnapTolerance = pstOverlapNoneRadioButton.GetValue();
        }
        else
        {
            PrintSession.SnapTolerance = 0f;
        }
        PrintSession.MinimumZ = pstMoveInBedVerticalRadioButton.GetValue();
        isLoaded = false;

        MessageBus.GetInstance().Publish(new ToggleOptions());
    }
    public override void Dispose()
    {
        // Before base disposal, this clears the display flags the panel set, re-registers view
        // types and clears the selection.
        PrintSession.IsLabelVisible = false;
        PrintSession.IsWireframe = false;
        AppBootstrap.GetMainForm().Viewer.RegisterViewTypes();
        AppBootstrap.GetMainForm().Viewer.ClearSelection();

        base.Dispose();
    }
    protected override void OnActiveChanged(bool state)
    {
        base.OnActiveChanged(state);
    }
}
