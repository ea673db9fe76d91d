/// <summary>
/// Panel that removes the selected triangles from their models. It builds one section holding a
/// split option, a largest-only option and a read-only counter, and each ConnectionSet message
/// refreshes that counter from the canvas selection. When OnSecondaryChanged runs, the selection is
/// grouped by model, and each model's first mesh is cloned without the selected triangles. The
/// reduced copy then either replaces the mesh, or is split into connected parts that become new
/// models. One composite action per model is recorded in the active document, and the largest-only
/// option is shown only while splitting is on.
/// </summary>
internal sealed class GroupedExportPanel : ComponentBase
{
    /// <summary>
    /// Outer group that holds the grid; OnActiveChanged shows or hides it with the panel's active
    /// state.
    /// </summary>
    private Label2 section = AppBootstrap.ViewRegistry.CreateGroupItem(ResourceStrings.ResourceString313732886(), null);
    private GridLayout grid = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
    /// <summary>
    /// Read in OnSecondaryChanged; each change of this option also toggles whether the largest-only
    /// option is visible.
    /// </summary>
    private IPreviewItem splitOption = AppBootstrap.ViewRegistry.CreatePreviewItem(StringPool.GetString(313610834), ResourceStrings.LocalizedString1852(), true, string.Empty);
    /// <summary>
    /// Used only while splitting: keeps just the part with the most triangles instead of adding
    /// every part as a model.
    /// </summary>
    private IPreviewItem largestOnlyOption = AppBootstrap.ViewRegistry.CreatePreviewItem(StringPool.GetString(313610814), ResourceStrings.LocalizedString281(), true, string.Empty);
    /// <summary>
    /// Shows the selected triangle count; OnItemsCounted sets it and the removal clears it when it
    /// finishes.
    /// </summary>
    private TextBox2 infoBox = AppBootstrap.ViewRegistry.CreateTextItem(StringPool.GetString(313607768), string.Empty);
    public GroupedExportPanel(Document a) : base(a, ToolbarCommands.RemoveFaces)
    {
        Initialize();
        // The subscription is keyed by this panel's instance id, and RefreshPanel then matches
        // largest-only visibility to the split option's starting value.
        MessageBus.GetInstance().Subscribe<ConnectionSet>(new System.Action<ConnectionSet>(OnItemsCounted), GetInstanceId());
        RefreshPanel();
    }
    protected override void CreateControls()
    {
        // The base three-column layout comes first; the grid then gets two equal columns and is
        // filled row by row.
        BuildThreeColumnLayout();
        grid.AddColumns(new float[]
        {
            50f,
            50f
        });
        grid.AddRow(new object[]
        {
            ResourceStrings.ResourceString313701712()
        });
        grid.AddRow(new object[]
        {
            splitOption
        });
        grid.AddRow(new object[]
        {
            largestOnlyOption
        });
        infoBox.MakeReadOnly();
        grid.AddRow(new object[]
        {
            ResourceStrings.ResourceString305(),
            infoBox
        });
        section.AddChild(grid);
        // The section and the layout are added to the source together, so the grid appears inside
        // the section.
        source.AddItems(new INamedObject[]
        {
            section,
            layout
        });
    }
    protected override void OnInitialized()
    {
        // Every change of the split option re-runs RefreshPanel.
        this.splitOption.AddSelectionChanged(new System.EventHandler(this.OnSplitOptionChanged));
    }
    protected void OnItemsCounted(ConnectionSet a)
    {
        int num;
        // Ignores the message payload and reads the count straight from the canvas selection; e.g.
        // 12 selected triangles give "12", the pooled separator, then the resource text.
        num = AppBootstrap.GetMainForm().Canvas.selectionTriangles.GetItemCount();
        infoBox.SetTitle(num.ToString() + StringPool.GetString(313760837) + ResourceStrings.ResourceString313708541());
    }
    protected override void OnSecondaryChanged(object a, System.EventArgs d)
    {
        SelectionHelper.ShowBusy();
        // Groups by group id, which is matched to a model Id below; e.g. triangles 3 and 7 of
        // model A and triangle 5 of model B form two groups, so two actions are recorded.
        using (System.Collections.Generic.IEnumerator<System.Linq.IGrouping<System.Guid, Triangle2>> enumerator = System.Linq.Enumerable.GroupBy<Triangle2, System.Guid>(AppBootstrap.GetMainForm().Canvas.selectionTriangles.GetItems(), (Triangle2 b) => b.GetGroupId()).GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                System.Linq.IGrouping<System.Guid, Triangle2> group = enumerator.Current;
                if (System.Linq.Enumerable.Count<Triangle2>(group) != 0)
                {
                    // A group whose id matches no loaded model is skipped.
                    MiteZa.objects.StlModel stlModel = System.Linq.Enumerable.FirstOrDefault<MiteZa.objects.StlModel>(PrintSession.Models, (MiteZa.objects.StlModel f) => f.Id.Equals(group.Key));
                    if (stlModel != null)
                    {
                        // If the model cannot be selected, the whole loop ends and the cleanup
                        // below still runs, so the busy indicator is hidden.
                        if (!SelectionHelper.SelectItem(stlModel))
                        {
                            break;
                        }
                        CompositeNode node = new CompositeNode();
                        // Only the model's first child mesh is edited, and the cast throws if it
                        // is not a ConnectedMesh.
                        ConnectedMesh mesh = (ConnectedMesh)System.Linq.Enumerable.First<FoldableMesh>(stlModel.GetChildren());
                        System.Collections.Generic.List<int> list = System.Linq.Enumerable.ToList<int>(System.Linq.Enumerable.Select<Triangle2, int>(group, (Triangle2 obj) => obj.GetIndex()));
                        // The removal works on a clone, not on the model's current mesh.
                        ConnectedMesh meshCopy = (ConnectedMesh)mesh.Clone();
                        meshCopy.RemoveTriangleList(list);
                        meshCopy.BuildCreaseEdges(0, 100, false);
                        if (this.splitOption.GetValue())
                        {
                            // With splitting on, the reduced copy itself is not stored, only the
                            // parts made from it.
                            System.Collections.Generic.List<ConnectedMesh> parts = meshCopy.SplitComponents();
                            int num = 0;
                            if (this.largestOnlyOption.GetValue())
                            {
                                // Ties on triangle count keep the earlier part, since
                                // OrderByDescending is a stable sort. An empty part list adds
                                // no new model.
                                ConnectedMesh largest = System.Linq.Enumerable.FirstOrDefault<ConnectedMesh>(System.Linq.Enumerable.OrderByDescending<ConnectedMesh, int>(parts, (ConnectedMesh obj) => obj.GetTriangles().Length));
                                if (largest != null)
                                {
                                    MiteZa.objects.StlModel obj2 = new MiteZa.objects.StlModel(stlModel.Name + StringPool.GetString(313610177), largest);
                                    node.Add(new SelectedStlItem(obj2));
                                }
                            }
                            else
                            {
                                // Every part becomes a new model named after the original plus the
                                // separator and a 1-based number; e.g. three parts give suffixes
                                // 1, 2 and 3.
                                foreach (ConnectedMesh part in parts)
                                {
                                    num++;
                                    MiteZa.objects.StlModel obj2 = new MiteZa.objects.StlModel(stlModel.Name + StringPool.GetString(313760837) + num.ToString(), part);
                                    node.Add(new SelectedStlItem(obj2));
                                }
                            }
                            // In both split branches, the same composite also gets a
                            // StoreItemCommand for the original model.
                            node.Add(new StoreItemCommand(stlModel));
                        }
                        else
                        {
                            // Without splitting, the composite binds the reduced copy to the
                            // existing model.
                            node.Add(new ItemBinding2(stlModel, meshCopy));
                        }
                        // One composite per model, so each model's change is recorded as a single
                        // action.
                        PrintSession.ActiveDocument.RecordAction(node, false);
                    }
                }
            }
        }
        // Cleanup runs after the loop, also when it ends early.
        AppBootstrap.GetMainForm().Canvas.RegisterViewTypes();
        infoBox.SetTitle(string.Empty);
        SelectionHelper.HideBusy();
        MessageBus.GetInstance().Publish(new ToggleOptions(true, false, false, true, false, true));
    }
    protected override void RefreshPanel()
    {
        SelectionHelper.InvokeOnMain(new System.Action(this.UpdateOptionVisibility));
    }
    /// <summary>
    /// After base disposal, resets the canvas view types, the preview image and the hover state,
    /// and publishes a default ToggleOptions.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        AppBootstrap.GetMainForm().Canvas.RegisterViewTypes();
        AppBootstrap.GetMainForm().SetPreviewImage(null);
        AppBootstrap.GetMainForm().Canvas.SetHoverState(HoverState.Normal);
        MessageBus.GetInstance().Publish(new ToggleOptions());
    }
    protected override void OnActiveChanged(bool a)
    {
        base.OnActiveChanged(a);
        this.section.SetIsVisible(a);
    }
    private void OnSplitOptionChanged(object a, System.EventArgs d)
    {
        this.RefreshPanel();
    }
    private void UpdateOptionVisibility()
    {
        // isLoaded is true only while visibility changes and is reset right after.
        this.isLoaded = true;
        // Example: split off hides largest-only, and split on shows it.
        this.largestOnlyOption.SetIsVisible(this.splitOption.GetValue());
        this.isLoaded = false;
    }
}
