/*
 * Runs a panel where the user clicks triangles of one mesh to pick a base component and further
 * cell components, then applies the cells to a pinned floor part. The first click labels the
 * mesh's connected components once and caches the labels and transformed vertices. Later clicks,
 * the base box and each OrientationSearch reuse that cache. Searches and the apply step run as the
 * session's active overlay, and the click and reset handlers do nothing while one exists.
 * Completion callbacks run on the main thread and merge cells or record the action. All display
 * goes through RefreshPanel, which redraws the status lines, boxes and floor preview.
 */
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
/// Plain property bag: each property reads or writes its backing field with no checks.
/// </summary>
internal sealed class OptionItem {
	private string kind;
	private bool currentValue;
	private bool defaultValue;
	private string toolTip;
	private string shownName;
	private bool isVisible;
	private bool isEnabled;

	public string Kind
	{
		get
		{
			return kind;
		}
		set
		{
			kind = value;
		}
	}

	public bool currentvalue
	{
		get
		{
			return currentValue;
		}
		set
		{
			currentValue = value;
		}
	}

	public bool defaultvalue
	{
		get
		{
			return defaultValue;
		}
		set
		{
			defaultValue = value;
		}
	}

	public string tooltip
	{
		get
		{
			return toolTip;
		}
		set
		{
			toolTip = value;
		}
	}

	public string showname
	{
		get
		{
			return shownName;
		}
		set
		{
			shownName = value;
		}
	}

	public bool visible
	{
		get
		{
			return isVisible;
		}
		set
		{
			isVisible = value;
		}
	}

	public bool enable
	{
		get
		{
			return isEnabled;
		}
		set
		{
			isEnabled = value;
		}
	}
}
internal sealed class FloorPlanner : ProgressDialogBase {
	public StructureModel ActiveFloor;

	/// <summary>
	/// Stays -1 until GetComponentIndex has labelled the current mesh; ResetState puts it back to
	/// -1.
	/// </summary>
	private int componentCount = -1;

	/// <summary>
	/// Cells chosen beside the base, kept unique by GridAccumulator.index except on the
	/// single-result path of OnSearchFinished.
	/// </summary>
	private List<GridAccumulator> cells = new List<GridAccumulator>();

	private StlModel model;

	/// <summary>
	/// Label of the base component, or -1 while no base is picked.
	/// </summary>
	private int baseComponent = -1;

	/// <summary>
	/// Component label per triangle, indexed by the triangle index a click reports.
	/// </summary>
	private int[] componentIds;

	private Vector32[] vertices;

	private BoundingBox3 baseBounds;

	private Label2 titleLabel = AppBootstrap.ViewRegistry.CreateGroupItem(ResourceStrings.ResourceString313697781(), null);

	private Label2 baseLabel = AppBootstrap.ViewRegistry.CreateGroupItem(ResourceStrings.LocalizedString0402(), null);

	private Label2 cellsLabel = AppBootstrap.ViewRegistry.CreateGroupItem(ResourceStrings.LocalizedString2862(), null);

	private GridLayout topLayout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);

	private GridLayout baseLayout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);

	private GridLayout cellsLayout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);

	private GridLayout applyLayout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);

	private TextBox2 baseText = AppBootstrap.ViewRegistry.CreateTextItem(StringPool.GetString(313618252), ResourceStrings.GetText269());

	private TextBox2 cellsText = AppBootstrap.ViewRegistry.CreateTextItem(StringPool.GetString(313618237), ResourceStrings.ResourceString313706961());

	private NumericInput spacingInput = AppBootstrap.ViewRegistry.CreateBoxItem(StringPool.GetString(313618218), 1f, 0f, 100f, 1f, StringPool.GetString(313764406), string.Empty);

	private IValueControl searchModeInput = AppBootstrap.ViewRegistry.CreateRangeToggleItem(StringPool.GetString(313618203), 1, 0, 2, 1, StringPool.GetString(313760863), false, string.Empty);

	private TextBox2 floorText = AppBootstrap.ViewRegistry.CreateTextItem(StringPool.GetString(313618186), ResourceStrings.ResourceString313703911());

	private IPreviewItem previewToggle = AppBootstrap.ViewRegistry.CreatePreviewItem(StringPool.GetString(313611998), ResourceStrings.GetText303(), true, string.Empty);

	private IFileEntry applyEntry = AppBootstrap.ViewRegistry.CreateFileEntry(null, ResourceStrings.GetText321(), null, null);

	private IFileEntry resultEntry;

	/// <summary>
	/// Subscriptions use this panel's instance id, and the first RefreshPanel draws the empty
	/// status texts.
	/// </summary>
	public FloorPlanner(Document document)
		: base(document, ResourceStrings.LocalizedString2902(), typeof(CrossedLinesIcon))
	{
		Initialize();
		MessageBus.GetInstance().Subscribe<SelectionChangedMessage>(OnSelectionChanged, GetInstanceId());
		MessageBus.GetInstance().Subscribe<SupportSegmentData>(OnSegmentClicked, GetInstanceId());
		MessageBus.GetInstance().Subscribe<LinkedEditRequest>(OnLinkedEdit, GetInstanceId());
		RefreshPanel();
	}

	/// <summary>
	/// The status lines (base, cells, floor) stay in the title group. The base group holds the
	/// search settings and the reset button, shown once a base is picked; the cells group holds the
	/// connect option of the copy preview, shown once cells are found. The reset button clears the
	/// picked base and cells, as the Deselect All command does for the scene.
	/// </summary>
	protected override void CreateControls()
	{
		InitializeControls(true);
		resultEntry = AppBootstrap.ViewRegistry.CreateFileEntry(OnResetClicked, string.Empty, ToolbarCommands.DeselectAll.CreateThumbnail(null), ToolbarCommands.DeselectAll.GetToolName());
		topLayout.AddColumns(100f);
		topLayout.AddRow(baseText);
		topLayout.AddRow(cellsText);
		topLayout.AddRow(floorText);
		titleLabel.AddChild(topLayout);
		baseLayout.AddColumns(100f);
		baseLayout.AddRow(spacingInput);
		baseLayout.AddRow(searchModeInput);
		baseLayout.AddRow(resultEntry);
		baseLabel.AddChild(baseLayout);
		cellsLayout.AddColumns(100f);
		cellsLayout.AddRow(previewToggle);
		cellsLabel.AddChild(cellsLayout);
		applyLayout.AddColumns(100f);
		applyLayout.AddRow(applyEntry);
		source.AddItems(new INamedObject[] { titleLabel, baseLabel, cellsLabel, applyLayout, layout });
	}

	/// <summary>
	/// Hooks the apply entry and the search mode control after the controls exist.
	/// </summary>
	protected override void OnInitialized()
	{
		applyEntry.AddNameChanged(OnApplyClicked);
		searchModeInput.AddValueChanged(OnSearchModeChanged);
	}

	private void OnSearchModeChanged(object sender, EventArgs e)
	{
		RefreshOptions();
	}

	private void RefreshOptions()
	{
	}

	private void OnSelectionChanged(SelectionChangedMessage message)
	{
	}

	/// <summary>
	/// A click on the base clears the base and all cells. A click on a listed cell removes it. A
	/// click on any other component starts a search for that one component against the base.
	/// </summary>
	private void OnSegmentClicked(SupportSegmentData segment)
	{
		if (PrintSession.GetActiveOverlay() != null)
		{
			return;
		}
		if (model == null)
		{
			model = segment.model;
		}
		else if (model != segment.model)
		{
			ResetState();
			model = segment.model;
		}
		int component = GetComponentIndex(segment.index);
		if (baseComponent == -1)
		{
			baseComponent = component;
			// Only the first child of the model is treated as the mesh here and in
			// GetComponentIndex.
			baseBounds = GetComponentBounds((ConnectedMesh)model.GetChildren().First(), component);
		}
		else if (component == baseComponent)
		{
			cells.Clear();
			baseComponent = -1;
			baseBounds = null;
		}
		else
		{
			GridAccumulator existing = cells.Where(c => c.index == component).FirstOrDefault();
			if (existing != null)
			{
				cells.Remove(existing);
			}
			else if (PrintSession.GetActiveOverlay() == null)
			{
				AppBootstrap.GetConfigService().SendFile(ResourceStrings.ResourceString112(), AlertLevel.Info, LogLevel.Status);
				// The dialog's search mode and spacing values are read at the moment of the click;
				// the last argument names the single component to search for.
				PrintSession.SetActiveOverlay(new OrientationSearch(new ProgressCallback(ReportProgress), new CompletionCallback(OnSearchFinished), (SearchMode)searchModeInput.Value, model, vertices, spacingInput.GetValue(), baseComponent, componentIds, componentCount, component));
				baseLabel.SetEnabled(false);
				resultEntry.SetEnabled(false);
				applyEntry.SetEnabled(false);
				ShowRunningState();
				// GetActiveOverlay returns the task set just above, so this call must stay after
				// SetActiveOverlay.
				PrintSession.GetActiveOverlay().SetActive(false);
			}
		}
		RefreshPanel();
	}

	/// <summary>
	/// Labels components lazily: the first call for a model runs LabelComponents and caches labels,
	/// count and transformed vertices. Later calls are an array lookup until ResetState clears the
	/// cache. Needs model to be set.
	/// </summary>
	private int GetComponentIndex(int triangle)
	{
		if (componentIds == null || componentCount == -1)
		{
			ConnectedMesh mesh = (ConnectedMesh)model.GetChildren().First();
			SelectionHelper.ShowBusy();
			Tuple<int[], int> labels = mesh.LabelComponents(null);
			componentIds = labels.Item1;
			componentCount = labels.Item2;
			vertices = mesh.GetTransformedVertices();
			SelectionHelper.HideBusy();
		}
		return componentIds[triangle];
	}

	/// <summary>
	/// Grows a box from every vertex of every triangle labelled component. If no triangle matches,
	/// min stays at float.MaxValue and max at float.MinValue, so the box is inverted. Returns null
	/// when no vertices are cached.
	/// </summary>
	private BoundingBox3 GetComponentBounds(ConnectedMesh mesh, int component)
	{
		if (vertices == null)
		{
			return null;
		}
		Vector32 min = new Vector32(float.MaxValue);
		Vector32 max = new Vector32(float.MinValue);
		for (int i = 0; i < componentIds.Length; i++)
		{
			if (componentIds[i] != component)
			{
				continue;
			}
			Triangle triangle = mesh.GetTriangles()[i];
			for (int j = 0; j < 3; j++)
			{
				min = Vector32.ComponentMin(min, vertices[triangle.Vertices[j]]);
				max = Vector32.ComponentMax(max, vertices[triangle.Vertices[j]]);
			}
		}
		return new BoundingBox3(min, max);
	}

	/// <summary>
	/// Toggles the clicked layer of a part on the current model and makes that part the active
	/// floor. Does nothing while an overlay exists or for parts of another model.
	/// </summary>
	private void OnLinkedEdit(LinkedEditRequest request)
	{
		if (PrintSession.GetActiveOverlay() != null)
		{
			return;
		}
		if (request.Part == null)
		{
			return;
		}
		if (request.Part.GetModel() != model)
		{
			return;
		}
		// A selected layer is hidden and an unselected one shown, so a second click on the same
		// index undoes the first.
		if (request.Part.IsAnySelected(request.Index))
		{
			request.Part.HideForLayer(request.Index);
		}
		else
		{
			request.Part.ShowForLayer(request.Index);
		}
		ActiveFloor = request.Part;
		RefreshPanel();
	}

	/// <summary>
	/// A floor counts only once it is set and pinned; Redraw and OnApplyClicked both depend on
	/// this.
	/// </summary>
	private bool HasPinnedFloor()
	{
		if (ActiveFloor == null)
		{
			return false;
		}
		if (!ActiveFloor.GetIsPinned())
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Redraw touches UI and canvas, so it is marshalled to the main thread.
	/// </summary>
	protected override void RefreshPanel()
	{
		SelectionHelper.InvokeOnMain(Redraw);
	}

	/// <summary>
	/// Ignored while a task overlay exists, so a running search or apply keeps the state it started
	/// with.
	/// </summary>
	private void OnResetClicked(object sender, EventArgs e)
	{
		if (PrintSession.GetActiveOverlay() == null)
		{
			ResetState();
			RefreshPanel();
		}
	}

	/// <summary>
	/// While a task is open this cancels it. Otherwise it starts a search over all components
	/// against the base, with -1 where OnSegmentClicked passes one component.
	/// </summary>
	protected override void OnSecondaryChanged(object sender, EventArgs e)
	{
		if (PrintSession.GetActiveOverlay() != null && PrintSession.GetActiveOverlay().IsOpen())
		{
			CancelCurrentTask();
		}
		else
		{
			if (model == null || baseComponent == -1)
			{
				return;
			}
			AppBootstrap.GetConfigService().SendFile(ResourceStrings.ResourceString112(), AlertLevel.Info, LogLevel.Status);
			PrintSession.SetActiveOverlay(new OrientationSearch(new ProgressCallback(ReportProgress), new CompletionCallback(OnSearchFinished), (SearchMode)searchModeInput.Value, model, vertices, spacingInput.GetValue(), baseComponent, componentIds, componentCount, -1));
			baseLabel.SetEnabled(false);
			resultEntry.SetEnabled(false);
			applyEntry.SetEnabled(false);
			ShowRunningState();
			PrintSession.GetActiveOverlay().SetActive(false);
		}
	}

	/// <summary>
	/// Runs on the main thread. Results are used only when the search was not cancelled and
	/// returned no message. Only accumulators with hasValue are kept.
	/// </summary>
	private void OnSearchFinished(bool cancelled, object result, string message)
	{
		SelectionHelper.InvokeOnMain(() =>
		{
			PrintSession.GetActiveOverlay().WriteLine(message);
			if (!cancelled && string.IsNullOrEmpty(message))
			{
				List<GridAccumulator> found = (List<GridAccumulator>)result;
				List<GridAccumulator> selectable = found.Where(c => c.hasValue).ToList();
				// A single result with normals is added as is. Otherwise only results whose index
				// is not yet listed are added: with cell 3 listed and results 3 and 5, only 5 is
				// added.
				if (selectable.Count == 1 && selectable.First().hasNormals)
				{
					cells.AddRange(selectable);
				}
				else
				{
					if (selectable.Count == 0)
					{
						AppBootstrap.GetLogger().ShowInfo(ResourceStrings.ResourceText245());
					}
					foreach (GridAccumulator candidate in selectable)
					{
						if (cells.Count(c => c.index == candidate.index) == 0)
						{
							cells.Add(candidate);
						}
					}
				}
				AppBootstrap.GetConfigService().StartJob(LogLevel.Status);
			}
			AppBootstrap.GetConfigService().StartJob(LogLevel.Status);
			MessageBus.GetInstance().Publish(new ToggleOptions());
			FinishWithMessage(ResourceStrings.LocalizedString007());
			AppBootstrap.GetMainForm()?.SetEditingEnabled(false);
			RefreshPanel();
		});
	}

	/// <summary>
	/// While a task overlay is open, the same entry calls Open2 on it and disables itself.
	/// Otherwise it starts ApplyTransformTask, which needs a model, a base and a pinned floor.
	/// </summary>
	private void OnApplyClicked(object sender, EventArgs e)
	{
		if (PrintSession.GetActiveOverlay() != null && PrintSession.GetActiveOverlay().IsOpen())
		{
			PrintSession.GetActiveOverlay()?.Open2();
			applyEntry.SetFileName(ResourceStrings.GetText236());
			applyEntry.SetEnabled(false);
			caption.SetText(string.Empty);
			return;
		}
		if (model == null || baseComponent == -1)
		{
			return;
		}
		if (ActiveFloor == null || !HasPinnedFloor())
		{
			return;
		}
		// The cells list itself is handed to the task together with the current preview option.
		PrintSession.SetActiveOverlay(new ApplyTransformTask(new ProgressCallback(ReportProgress), new CompletionCallback(OnApplyFinished), model, ActiveFloor, cells, previewToggle.GetValue()));
		progressIndicator.SetVisible(true);
		caption.SetVisible(true);
		applyEntry.SetEnabled(true);
		// While the task runs, the entry shows a different caption, and the next click reaches the
		// Open2 branch above.
		applyEntry.SetFileName(ResourceStrings.GetText234());
		progressIndicator.SetValue(0);
		caption.SetText(string.Empty);
		AppBootstrap.GetMainForm()?.SetEditingEnabled(false);
		baseLabel.SetEnabled(false);
		resultEntry.SetEnabled(false);
		cellsLabel.SetEnabled(false);
		PrintSession.GetActiveOverlay().SetActive(false);
	}

	/// <summary>
	/// On success the returned group is recorded on the active document. In every case the overlay
	/// is disposed and cleared, which lets the click handlers act again.
	/// </summary>
	private void OnApplyFinished(bool cancelled, object result, string message)
	{
		SelectionHelper.InvokeOnMain(() =>
		{
			PrintSession.GetActiveOverlay().WriteLine(message);
			if (!cancelled && string.IsNullOrEmpty(message))
			{
				SceneItemGroup group = (SceneItemGroup)result;
				PrintSession.ActiveDocument.RecordAction(group, false);
			}
			MessageBus.GetInstance().Publish(new ToggleOptions());
			applyEntry.SetEnabled(true);
			applyEntry.SetFileName(ResourceStrings.GetText321());
			progressIndicator.SetVisible(false);
			caption.SetVisible(false);
			// The state is cleared even after a cancelled or failed apply, so the user starts over
			// with a fresh base.
			ResetState();
			PrintSession.GetActiveOverlay().Dispose();
			PrintSession.SetActiveOverlay(null);
			AppBootstrap.GetMainForm()?.SetEditingEnabled(true);
			RefreshPanel();
		});
	}

	/// <summary>
	/// Clears the model, the selection and the label cache together, so GetComponentIndex relabels
	/// on the next click. The active floor's layer 0 is hidden before the floor is dropped.
	/// </summary>
	private void ResetState()
	{
		model = null;
		baseComponent = -1;
		cells.Clear();
		componentIds = null;
		componentCount = -1;
		baseBounds = null;
		vertices = null;
		if (ActiveFloor != null)
		{
			ActiveFloor.HideForLayer(0u);
			ActiveFloor = null;
		}
	}

	public override void Dispose()
	{
		base.Dispose();
		AppBootstrap.GetMainForm().Canvas.RegisterScreenTypes();
		ResetState();
		cells.Clear();
		componentIds = null;
		AppBootstrap.GetMainForm().Canvas.ClearTransient(true);
		MessageBus.GetInstance().Publish(new ToggleOptions());
	}

	/// <summary>
	/// Rebuilds the canvas from nothing on each call: clears transient items and the scene, then
	/// adds the base box, each cell's box and the floor preview. isLoaded is true only while this
	/// runs.
	/// </summary>
	private void Redraw()
	{
		isLoaded = true;
		AppBootstrap.GetMainForm().Canvas.ClearTransient(true);
		AppBootstrap.GetMainForm().Canvas.ResetScene();
		if (baseComponent != -1)
		{
			AppBootstrap.GetMainForm().Canvas.AddAnnotation(baseBounds);
			baseText.SetText(StringPool.GetString(313611788) + ResourceStrings.LocalizedString0372() + StringPool.GetString(313760837) + ResourceStrings.ResourceString313708541());
			baseLabel.SetEnabled(true);
		}
		else
		{
			baseText.SetText(ResourceStrings.GetText269());
			baseLabel.SetEnabled(false);
		}
		RefreshOptions();
		// Separate texts are shown for one cell, no cells and more than one cell.
		if (cells.Count == 1)
		{
			cellsText.SetText(cells.Count.ToString() + StringPool.GetString(313760837) + ResourceStrings.LocalizedString0372());
		}
		else if (cells.Count == 0)
		{
			cellsText.SetText(ResourceStrings.ResourceString313706961());
		}
		else
		{
			cellsText.SetText(cells.Count.ToString() + StringPool.GetString(313760837) + ResourceStrings.LocalizedString0392());
		}
		cellsLabel.SetEnabled(cells.Count > 0);
		foreach (GridAccumulator cell in cells)
		{
			// Corners 0–3 and 4–7 form two loops of four edges, and the last four lines join
			// corner i to i + 4: twelve box edges in all.
			AppBootstrap.GetMainForm().Canvas.AddLabel(cell.corners[0], cell.corners[1], SKColors.Gray, 2f);
			AppBootstrap.GetMainForm().Canvas.AddLabel(cell.corners[1], cell.corners[2], SKColors.Gray, 2f);
			AppBootstrap.GetMainForm().Canvas.AddLabel(cell.corners[2], cell.corners[3], SKColors.Gray, 2f);
			AppBootstrap.GetMainForm().Canvas.AddLabel(cell.corners[3], cell.corners[0], SKColors.Gray, 2f);
			AppBootstrap.GetMainForm().Canvas.AddLabel(cell.corners[4], cell.corners[5], SKColors.Gray, 2f);
			AppBootstrap.GetMainForm().Canvas.AddLabel(cell.corners[5], cell.corners[6], SKColors.Gray, 2f);
			AppBootstrap.GetMainForm().Canvas.AddLabel(cell.corners[6], cell.corners[7], SKColors.Gray, 2f);
			AppBootstrap.GetMainForm().Canvas.AddLabel(cell.corners[7], cell.corners[4], SKColors.Gray, 2f);
			AppBootstrap.GetMainForm().Canvas.AddLabel(cell.corners[0], cell.corners[4], SKColors.Gray, 2f);
			AppBootstrap.GetMainForm().Canvas.AddLabel(cell.corners[1], cell.corners[5], SKColors.Gray, 2f);
			AppBootstrap.GetMainForm().Canvas.AddLabel(cell.corners[2], cell.corners[6], SKColors.Gray, 2f);
			AppBootstrap.GetMainForm().Canvas.AddLabel(cell.corners[3], cell.corners[7], SKColors.Gray, 2f);
		}
		if (!HasPinnedFloor())
		{
			floorText.SetText(ResourceStrings.ResourceString313703911());
			applyEntry.SetEnabled(false);
		}
		else
		{
			floorText.SetText(StringPool.GetString(313611788) + ResourceStrings.LocalizedString2372() + StringPool.GetString(313760837) + ResourceStrings.ResourceString313708541());
			// Each cell copies its mode into the floor preview using the preview option, and apply
			// becomes possible only with at least one cell.
			if (cells.Count > 0)
			{
				foreach (GridAccumulator cell in cells)
				{
					StructureModel floor = ActiveFloor;
					if (floor != null)
					{
						floor.CopySelection(ref cell.mode, previewToggle.GetValue(), AppBootstrap.GetMainForm().Canvas.previewVisuals, AppBootstrap.GetMainForm().Canvas.previewTexts, AppBootstrap.GetMainForm().Canvas.previewElements);
					}
				}
				applyEntry.SetEnabled(true);
			}
			else
			{
				applyEntry.SetEnabled(false);
			}
		}
		isLoaded = false;
		MessageBus.GetInstance().Publish(new ToggleOptions());
	}
}
/// <summary>
/// Menu entry that opens the floor panel. The constructor sets its name, tag, description, item
/// type and category from string resources.
/// </summary>
[MenuItemAttribute(CommandCategory.Move, "If you have a large vertical print area on your print table and your parts are small you can add one or more floors. Floors help you to increase the output of your printer. You can use this tool to add a floor. A popup box will appear that will present various options for generating a floor. The floor is generated according to a recursive algoritm that generates a structure without large overhangs. Secondly it has a 'weakness' over its diagonals that allows you to break away the structure more easily ", 0)]
internal sealed class FloorTool : DocumentBase {
	public FloorTool()
		: base(StringPool.GetString(313777606))
	{
		SetTag(StringPool.GetString(313735662));
		SetDescription(StringPool.GetString(313735662));
		SetFrozen(true);
		SetItemType(typeof(FrameGuideSketch));
		SetCategory(ResourceStrings.GetText046());
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override string GetToolName()
	{
		return ResourceStrings.GetText046();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override string GetToolDescription()
	{
		return ResourceStrings.GetText046();
	}

	/// <summary>
	/// When the main form's active tool type is GridPanel, opens a document and attaches a new
	/// GridPanel on it.
	/// </summary>
	protected override void OnChanged(EventArgs e)
	{
		base.OnChanged(e);
		if (AppBootstrap.GetMainForm().IsActiveToolType<GridPanel>())
		{
			Document document = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313643068), false);
			GridPanel panel = new GridPanel(document);
			Attach(panel, document);
		}
	}
}
