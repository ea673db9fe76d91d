/*
 * Drives the plane cut panel: the user picks X, Y, Z or a custom normal, and the active
 * PlaneSelectionTool is updated with that normal. The secondary action splits the model under the
 * viewport's hovered SupportCircle along that circle's plane and can rebuild each part. It submits
 * a StoreItemCommand for the model plus one new model per part as a single composite command.
 * ApplyState raises isLoaded while it adjusts controls, so the setting handler ignores changes
 * made then.
 */
using System;
using System.Linq;
using MiteZa.fsettings;
using MiteZa.objects;

internal sealed class PlaneSettingsView : ComponentBase
{
	private Label2 panelGroup;

	private GridLayout grid;

	private StatusLabel directionLabel;

	private StatusLabel normalLabel;

	private ISelectionGroup<PlaneDirection> directionSelector;

	private NumericInput normalXInput;

	private NumericInput normalYInput;

	private NumericInput normalZInput;

	private IPreviewItem rebuildOption;

	private PlaneSelectionTool tool;

	public PlaneSettingsView(Document document)
		: base(document, ToolbarCommands.PlaneCut)
	{
		Initialize();
		// tool stays null unless PlaneSelectionTool is the active tool, yet the BeginSelection
		// calls below and OnSettingChanged use it.
		if (PrintSession.IsActiveTool(typeof(PlaneSelectionTool)))
		{
			tool = (PlaneSelectionTool)PrintSession.ActiveTool;
		}
		// A single visible model is preferred; otherwise the first model for the view is used when
		// the model-count category is 1, and with neither no selection begins.
		if (PrintSession.CountVisibleModels() == 1)
		{
			tool.BeginSelection(PrintSession.GetVisibleModels().First(), null, GetPlaneNormal());
		}
		else if (PrintSession.GetModelCountCategory() == 1)
		{
			tool.BeginSelection(PrintSession.GetModelsForView().First(), null, GetPlaneNormal());
		}
		MessageBus.GetInstance().Subscribe<SupportSegmentData>(OnSegmentData, GetInstanceId());
		RefreshControls();
	}

	/// <summary>
	/// The group is titled with the Plane cut command's name. The custom normal's components are
	/// unit-vector components (GetPlaneNormal normalizes them), from -1 to 1, starting at the up
	/// direction.
	/// </summary>
	protected override void CreateControls()
	{
		BuildThreeColumnLayout();
		panelGroup = AppBootstrap.ViewRegistry.CreateGroupItem(ToolbarCommands.PlaneCut.GetToolName(), null);
		grid = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
		directionLabel = AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty);
		normalLabel = AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty);
		directionSelector = AppBootstrap.ViewRegistry.CreateEnumListItem<PlaneDirection>(string.Empty);
		normalXInput = AppBootstrap.ViewRegistry.CreateBoxItem(Guid.NewGuid().ToString(), Vector32.Up.VectorX, -1f, 1f, 0.01f, string.Empty);
		normalYInput = AppBootstrap.ViewRegistry.CreateBoxItem(Guid.NewGuid().ToString(), Vector32.Up.VectorY, -1f, 1f, 0.01f, string.Empty);
		normalZInput = AppBootstrap.ViewRegistry.CreateBoxItem(Guid.NewGuid().ToString(), Vector32.Up.Z, -1f, 1f, 0.01f, string.Empty);
		rebuildOption = AppBootstrap.ViewRegistry.CreatePreviewItem(Guid.NewGuid().ToString(), string.Empty, false, string.Empty);
		grid.AddColumns(100f);
		grid.AddRow(directionLabel);
		grid.AddRow(directionSelector);
		grid.AddRow(normalLabel);
		grid.AddRow(normalXInput);
		grid.AddRow(normalYInput);
		grid.AddRow(normalZInput);
		grid.AddRow(rebuildOption);
		panelGroup.AddChild(grid);
		source.AddItems(new INamedObject[] { panelGroup, layout });
	}

	protected override void OnInitialized()
	{
		base.OnInitialized();
		// All four controls share one handler, so any edit recomputes the normal from the selector
		// and all three boxes.
		normalXInput.ValueChanged += OnSettingChanged;
		normalYInput.ValueChanged += OnSettingChanged;
		normalZInput.ValueChanged += OnSettingChanged;
		directionSelector.SelectionChanged += OnSettingChanged;
	}

	private void OnSettingChanged(object sender, EventArgs e)
	{
		// isLoaded is true only while ApplyState runs, so control changes made there do not push a
		// new normal into the tool.
		if (isLoaded)
		{
			return;
		}
		tool.UpdateSelection(null, GetPlaneNormal());
		RefreshControls();
	}

	protected override void OnSecondaryChanged(object sender, EventArgs e)
	{
		// The hovered SupportCircle supplies the model, the plane point and the plane normal;
		// without it or its model the action does nothing.
		SupportCircle hovered = AppBootstrap.GetMainForm().Viewport.titleBanner;
		if (hovered == null || hovered.Model == null)
		{
			return;
		}
		StlModel model = hovered.Model;
		// Only a model whose first child is a ConnectedMesh can be split.
		if (!(model.GetChildren().FirstOrDefault() is ConnectedMesh))
		{
			return;
		}
		// Stops here if selection fails, before the busy indicator is shown, so no HideBusy is
		// needed on this path.
		if (!SelectionHelper.SelectItem(model))
		{
			return;
		}
		ConnectedMesh mesh = (ConnectedMesh)model.GetChildren().First();
		SelectionHelper.ShowBusy();
		// Center and Normal are first mapped through the circle's transforms; the rebuild checkbox
		// value is passed to the splitter as well.
		LayerPreviewBuilder2 result = PlaneSplitter.SplitByPlane(model, hovered.GetWorldVertexAt(hovered.Center), hovered.GetTransformedVertex(hovered.Normal), mesh, rebuildOption.GetValue());
		// A set IsRendered flag takes the error path: its Label is shown and no command is built.
		if (result.IsRendered)
		{
			AppBootstrap.GetLogger().ShowError(result.Label);
		}
		else
		{
			// The composite starts with a StoreItemCommand for the source model and then holds one
			// SelectedStlItem per part, so the whole cut executes as one command.
			CompositeNode command = new CompositeNode();
			command.Add(new StoreItemCommand(model));
			// Parts are named source name plus the pooled separator plus a 1-based index; for
			// example, the second part gets 2.
			int index = 1;
			foreach (ConnectedMesh part in result.Points)
			{
				if (rebuildOption.GetValue())
				{
					StatusHolder status = MeshBuilder2.BuildMesh(part);
					// If rebuilding fails, the error is shown and the unrebuilt part is still
					// added, so every part still becomes a model.
					if (status.HasError)
					{
						AppBootstrap.GetLogger().ShowError(status.Message);
						StlModel rawModel = new StlModel(model.Name + StringPool.GetString(313760837) + index.ToString(), part);
						command.Add(new SelectedStlItem(rawModel));
					}
					else
					{
						StlModel rebuiltModel = new StlModel(model.Name + StringPool.GetString(313760837) + index.ToString(), status.Secondary);
						command.Add(new SelectedStlItem(rebuiltModel));
					}
				}
				else
				{
					StlModel partModel = new StlModel(model.Name + StringPool.GetString(313760837) + index.ToString(), part);
					command.Add(new SelectedStlItem(partModel));
				}
				index++;
			}
			if (command.HasChildren())
			{
				PrintSession.ActiveDocument.ExecuteCommand(command, false);
			}
			// Selection state is reset only after a split without error; on the error path the
			// tool keeps it.
			tool.ResetSelectionState();
		}
		SelectionHelper.HideBusy();
		// Reached after either split outcome, but not after the early returns above.
		MessageBus.GetInstance().Publish(new ToggleOptions(true, false, false, true, false, true));
	}

	protected override void RefreshPanel() => RefreshControls();
	private void RefreshControls()
	{
		SelectionHelper.InvokeOnMain(ApplyState);
	}

	private Vector32 GetPlaneNormal()
	{
		PlaneDirection direction = directionSelector.GetSelectedEnum();
		// Right is the fallback for X and any other value; Z picks Up, Y picks Front, and Custom
		// normalizes the three boxes, so inputs (0, 0, 0.5) give (0, 0, 1).
		Vector32 normal = Vector32.Right;
		if (direction == PlaneDirection.Z)
		{
			normal = Vector32.Up;
		}
		if (direction == PlaneDirection.Y)
		{
			normal = Vector32.Front;
		}
		if (direction == PlaneDirection.Custom)
		{
			normal = new Vector32(normalXInput.GetValue(), normalYInput.GetValue(), normalZInput.GetValue()).Normalized();
		}
		return normal;
	}

	public override void Dispose()
	{
		base.Dispose();
		MessageBus.GetInstance().Publish(new ToggleOptions());
	}

	protected override void OnActiveChanged(bool active)
	{
		base.OnActiveChanged(active);
		panelGroup.SetIsVisible(active);
	}

	private void OnSegmentData(SupportSegmentData data)
	{
		RefreshControls();
	}

	private void ApplyState()
	{
		isLoaded = true;
		// The three component boxes are shown only while Custom is selected.
		normalXInput.SetIsVisible(directionSelector.GetSelectedEnum() == PlaneDirection.Custom);
		normalYInput.SetIsVisible(directionSelector.GetSelectedEnum() == PlaneDirection.Custom);
		normalZInput.SetIsVisible(directionSelector.GetSelectedEnum() == PlaneDirection.Custom);
		// The panel group is shown only while the viewport has a hovered SupportCircle.
		if (AppBootstrap.GetMainForm().Viewport.titleBanner != null)
		{
			OnActiveChanged(true);
		}
		else
		{
			OnActiveChanged(false);
		}
		isLoaded = false;
	}
}
