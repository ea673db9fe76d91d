/*
 * Builds a lateral-support panel whose controls feed a LateralSupportSettings object, and lets the
 * user choose the target area by painting faces or by placing polygon points on one model. It
 * rebuilds the support surfaces when a shape or infill setting changes or a selection is
 * confirmed. Selection runs through temporary viewport tools: the face paint tool and the polygon
 * tool each hide the main controls while active, and they copy their result into faceList or
 * polygonList when confirmed. BuildSettings turns the controls, plus whichever list holds items,
 * into settings. RebuildSupports passes those settings to LateralSupportCommand.BuildSupports, and
 * ShowSupports draws its Results as scene nodes. The secondary action runs the LateralSupport
 * toolbar command in the background, or cancels it if one is running, and clears the selection and
 * cache when it completes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class LateralSupportPanel : ProgressDialogBase
{
	/// <summary>
	/// Created by StartPointEditing. OnEditPointsToggled and OnPointCommitted compare it with the
	/// session's active tool, so it stays null until the first edit starts, and point commits are
	/// ignored until then.
	/// </summary>
	private ActionCommandBase editPointsTool;

	/// <summary>
	/// Set when the face or polygon tool is confirmed. The next OnFaceToolCanceled or
	/// OnPolygonToolCanceled call clears it and returns early, so a cancel callback after a
	/// confirmation neither restores nor clears what the confirmation stored. One flag serves both
	/// tools.
	/// </summary>
	private bool selectionCommitted;

	/// <summary>
	/// The model that the polygon points being placed belong to. OnSegmentPicked restarts the
	/// polygon when a pick lands on a different model, so all points of one polygon share this
	/// owner.
	/// </summary>
	private StlModel polygonModel;

	private Label2 selectionGroup;

	private GridLayout selectionGrid;

	private EnumSelector<MiteZa.fsettings.LateralSupportSelectionType> selectionTypeSelector;

	private IItemList<Triangle2> faceList;

	private StatusLabel faceLabel;

	private IItemList<PickablePanel> polygonList;

	private StatusLabel polygonLabel;

	private Label2 shapeGroup;

	private GridLayout shapeGrid;

	private EnumSelector<MiteZa.fsettings.LateralSupportShape> shapeSelector;

	private NumericInput modelOffsetInput;

	private NumericInput shapeOffsetInput;

	private IPreviewItem subtractBackSideCheck;

	private EnumSelector<MiteZa.fsettings.LateralSupportInfillType> infillTypeSelector;

	private NumericInput outerWallInput;

	private StatusLabel outerWallLabel;

	private NumericInput infillWallInput;

	private StatusLabel infillWallLabel;

	private NumericInput patternSizeInput;

	private StatusLabel patternSizeLabel;

	private IPreviewItem drainageHolesCheck;

	private NumericInput drainageDiameterInput;

	private StatusLabel drainageDiameterLabel;

	private IFileEntry editPointsButton;

	/// <summary>
	/// Faces that were highlighted when the paint tool started. They seed the tool's selection, and
	/// OnFaceToolCanceled outlines them again if the tool ends without a confirmation.
	/// </summary>
	private List<Triangle2> previousFaces;

	/// <summary>
	/// Picks on the model add polygon points; dragged helper tips move the built points; the
	/// controls follow the selection.
	/// </summary>
	public LateralSupportPanel(Document document)
		: base(document, ResourceStrings.LocalizedString312(), typeof(PolygonLayer))
	{
		Initialize();
		// Each subscription is tied to this panel's instance id. The handlers refresh controls,
		// add picked polygon points, redraw the polygon outline and move edited support points.
		MessageBus.GetInstance().Subscribe<SelectionChangedMessage>(OnSelectionChanged, GetInstanceId());
		MessageBus.GetInstance().Subscribe<SupportSegmentData>(OnSegmentPicked, GetInstanceId());
		MessageBus.GetInstance().Subscribe<ElementHolder>(OnPolygonChanged, GetInstanceId());
		MessageBus.GetInstance().Subscribe<CommitEvent>(OnPointCommitted, GetInstanceId());
		RefreshControls();
	}

	/// <summary>
	/// Names, defaults, ranges and units come from the LateralSupportSettings property and its
	/// FloatOption.
	/// </summary>
	private static NumericInput CreateOptionInput(LateralSupportSettings defaults, string property)
	{
		// The named property must exist on LateralSupportSettings and carry a FloatOption
		// attribute, since the cast and member reads below rely on both. Its default is read from
		// the passed instance and unboxed as float, so the property must be a float.
		System.Reflection.PropertyInfo info = typeof(LateralSupportSettings).GetProperty(property);
		FloatOption option = (FloatOption)Attribute.GetCustomAttribute(info, typeof(FloatOption));
		return AppBootstrap.ViewRegistry.CreateBoxItem(property, (float)info.GetValue(defaults), option.MinValue, option.MaxValue, option.StepValue, option.Unit, string.Empty);
	}

	private static EnumSelector<T> CreateEnumInput<T>(string property, T value) where T : Enum
	{
		EnumSelector<T> selector = AppBootstrap.ViewRegistry.CreateEnumItem<T>(property, string.Empty);
		selector.SetValue(value);
		return selector;
	}

	protected override void CreateControls()
	{
		InitializeControls(true);
		// A fresh settings object supplies each control's starting value, so the controls open
		// with the same values a new LateralSupportSettings holds.
		LateralSupportSettings defaults = new LateralSupportSettings();
		selectionGroup = AppBootstrap.ViewRegistry.CreateGroupItem(ResourceStrings.ResourceString305(), null);
		shapeGroup = AppBootstrap.ViewRegistry.CreateGroupItem(ResourceStrings.LocalizedString315(), null);
		selectionGrid = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
		shapeGrid = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
		selectionTypeSelector = CreateEnumInput(nameof(LateralSupportSettings.SelectionType), defaults.SelectionType);
		shapeSelector = CreateEnumInput(nameof(LateralSupportSettings.Shape), defaults.Shape);
		infillTypeSelector = CreateEnumInput(nameof(LateralSupportSettings.InfillType), defaults.InfillType);
		faceList = AppBootstrap.ViewRegistry.CreateItemList<Triangle2>(string.Empty, string.Empty);
		polygonList = AppBootstrap.ViewRegistry.CreateItemList<PickablePanel>(string.Empty, string.Empty);
		faceLabel = AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty);
		polygonLabel = AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty);
		outerWallLabel = AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty);
		infillWallLabel = AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty);
		patternSizeLabel = AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty);
		drainageDiameterLabel = AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty);
		modelOffsetInput = CreateOptionInput(defaults, nameof(LateralSupportSettings.ModelOffset));
		shapeOffsetInput = CreateOptionInput(defaults, nameof(LateralSupportSettings.ShapeOffset));
		outerWallInput = CreateOptionInput(defaults, nameof(LateralSupportSettings.OuterWallThickness));
		infillWallInput = CreateOptionInput(defaults, nameof(LateralSupportSettings.InfillWallThickness));
		patternSizeInput = CreateOptionInput(defaults, nameof(LateralSupportSettings.InfillPatternSize));
		drainageDiameterInput = CreateOptionInput(defaults, nameof(LateralSupportSettings.DrainageHoleDiameter));
		subtractBackSideCheck = AppBootstrap.ViewRegistry.CreatePreviewItem(nameof(LateralSupportSettings.SubtractBackSide), string.Empty, defaults.SubtractBackSide, string.Empty);
		drainageHolesCheck = AppBootstrap.ViewRegistry.CreatePreviewItem(nameof(LateralSupportSettings.DrainageHoles), string.Empty, defaults.DrainageHoles, string.Empty);
		// Toggled through AddNameChanged in OnInitialized; the caption switches between edit and
		// done as point editing starts and closes.
		editPointsButton = AppBootstrap.ViewRegistry.CreateFileEntry(null, ResourceStrings.ResourceString193(), null, null);
		// Both grids split each row 60/40 between a caption, which is a string or a StatusLabel,
		// and its control. Single-element rows hold check items, and the last row leaves the
		// caption empty for the edit-points button.
		selectionGrid.AddColumns(new float[2] { 60f, 40f });
		selectionGrid.AddRow(new object[2] { ResourceStrings.GetString081(), selectionTypeSelector });
		selectionGrid.AddRow(new object[2] { faceLabel, faceList });
		selectionGrid.AddRow(new object[2] { polygonLabel, polygonList });
		selectionGroup.AddChild(selectionGrid);
		shapeGrid.AddColumns(new float[2] { 60f, 40f });
		shapeGrid.AddRow(new object[2] { ResourceStrings.LocalizedString315(), shapeSelector });
		shapeGrid.AddRow(new object[2] { ResourceStrings.ResourceText172(), modelOffsetInput });
		shapeGrid.AddRow(new object[2] { ResourceStrings.LocalizedString317(), shapeOffsetInput });
		shapeGrid.AddRow(new object[1] { subtractBackSideCheck });
		shapeGrid.AddRow(new object[2] { ResourceStrings.LocalizedString187(), infillTypeSelector });
		shapeGrid.AddRow(new object[2] { outerWallLabel, outerWallInput });
		shapeGrid.AddRow(new object[2] { infillWallLabel, infillWallInput });
		shapeGrid.AddRow(new object[2] { patternSizeLabel, patternSizeInput });
		shapeGrid.AddRow(new object[1] { drainageHolesCheck });
		shapeGrid.AddRow(new object[2] { drainageDiameterLabel, drainageDiameterInput });
		shapeGrid.AddRow(new object[2] { string.Empty, editPointsButton });
		shapeGroup.AddChild(shapeGrid);
		source.AddItems(new INamedObject[3] { selectionGroup, shapeGroup, layout });
	}

	protected override void OnInitialized()
	{
		base.OnInitialized();
		selectionTypeSelector.AddSelectionListener(OnSelectionTypeChanged);
		// Changing the face list starts the paint tool. OnFaceToolCanceled handles cancellation,
		// and the delegate passed third is the commit path: it marks the selection committed and
		// copies the viewport selection into faceList.
		faceList.AddItemsChanged(delegate
		{
			PaintToolController paintTool = new PaintToolController(DeviceRole.FStls, OnFaceToolCanceled, delegate
			{
				selectionCommitted = true;
				// The face list is filled from the viewport selection only here; it stays
				// read-only while the tool runs.
				faceList.SetItems(AppBootstrap.GetMainForm().Viewport.Selection.GetItems().ToList());
				AppBootstrap.GetMainForm().Viewport.ClearPolygon();
				AppBootstrap.GetMainForm().Viewport.ClearOverlays(true);
				// An empty confirmation clears the polygon and overlays but builds nothing.
				if (faceList.GetItems().Count > 0)
				{
					AppBootstrap.GetMainForm().Viewport.HighlightFaces(AppBootstrap.GetMainForm().Viewport.Selection.GetItems());
					RebuildSupports();
				}
				AppBootstrap.GetMainForm().Viewport.RegisterViewTypes();
				PrintSession.ResetActiveTool();
				faceList.SetIsReadOnly(false);
				RefreshControls();
				// The main controls come back only after the tool is reset and the list is
				// unlocked.
				OnActiveChanged(true);
			});
			paintTool.SetIsOverlay(false);
			paintTool.SetMergeEnabled(true);
			// SetActiveTool can refuse the tool. In that case nothing is locked or hidden, and
			// only the controls are refreshed.
			if (PrintSession.SetActiveTool(paintTool, false))
			{
				faceList.SetIsReadOnly(true);
				// Faces highlighted by an earlier confirmation are moved into the tool's
				// selection, so painting extends the earlier choice instead of starting over. They
				// are kept in previousFaces for the cancel path.
				previousFaces = AppBootstrap.GetMainForm().Viewport.GetHighlightedFaces().ToList();
				AppBootstrap.GetMainForm().Viewport.ClearHighlightedFaces();
				AppBootstrap.GetMainForm().Viewport.Selection.AddItems(previousFaces, true);
				// OnActiveChanged(false) hides faceList along with the other controls, so the list
				// is shown again right after to stay reachable while painting.
				OnActiveChanged(false);
				faceList.SetIsVisible(true);
			}
			RefreshControls();
		});
		// Validating the list applies the active tool's changes, and cancelling the list replaces
		// the active tool with an EmptyPanel.
		faceList.AddValidated(OnFaceSelectionValidated);
		faceList.AddCanceled(OnFaceSelectionCanceled);
		// Closing either list clears both lists and all viewport selection state, not only its
		// own.
		faceList.AddClosed(delegate
		{
			ClearSelection();
		});
		polygonList.AddItemsChanged(OnPolygonEditClicked);
		polygonList.AddValidated(OnPolygonValidated);
		polygonList.AddCanceled(delegate
		{
			PrintSession.SetActiveTool(new EmptyPanel(), true);
			RefreshControls();
		});
		polygonList.AddClosed(OnPolygonListClosed);
		shapeOffsetInput.AddValueChanged(OnShapeOffsetChanged);
		modelOffsetInput.AddValueChanged(OnModelOffsetChanged);
		// Shape and infill edits rebuild at once through RebuildSupports, which calls
		// LateralSupportCommand.BuildSupports directly rather than through the toolbar command
		// used in OnSecondaryChanged.
		shapeSelector.AddSelectionListener(delegate
		{
			RebuildSupports();
		});
		subtractBackSideCheck.AddSelectionChanged(OnSubtractBackSideChanged);
		infillTypeSelector.AddSelectionListener(OnInfillTypeChanged);
		outerWallInput.AddValueChanged(delegate
		{
			RebuildSupports();
		});
		infillWallInput.AddValueChanged(delegate
		{
			RebuildSupports();
		});
		patternSizeInput.AddValueChanged(OnPatternSizeChanged);
		drainageDiameterInput.AddValueChanged(OnDrainageDiameterChanged);
		drainageHolesCheck.AddSelectionChanged(OnDrainageHolesChanged);
		editPointsButton.AddNameChanged(OnEditPointsToggled);
	}

	private void OnEditPointsToggled(object sender, EventArgs e)
	{
		// A null tool and a different active tool both mean editing is off, so this starts it;
		// otherwise, resetting the active tool ends it.
		if (editPointsTool == null || !PrintSession.IsActiveTool(editPointsTool))
		{
			StartPointEditing();
		}
		else
		{
			PrintSession.ResetActiveTool();
		}
	}

	private void StartPointEditing()
	{
		// Point editing needs built supports. Without LateralSupportCommand.Current, the method
		// returns before creating a tool or publishing anything.
		if (LateralSupportCommand.Current == null)
		{
			return;
		}
		editPointsTool = new PanelTool(ResourceStrings.ResourceString193(), OnPointEditingClosed);
		editPointsTool.SetIsOverlay(false);
		if (PrintSession.SetActiveTool(editPointsTool, true))
		{
			List<Vector32> list = LateralSupportCommand.Current.GetPoints();
			// Each point gets a viewport label whose text is its index in GetPoints, so the third
			// point is labelled "2". OnPointCommitted parses that text back to find which point to
			// move.
			for (int i = 0; i < list.Count; i++)
			{
				AppBootstrap.GetMainForm().Viewport.AddLabelItem(list[i], i.ToString());
			}
			// OnActiveChanged(false) also hides the button, so it is shown again with its closing
			// caption.
			OnActiveChanged(false);
			editPointsButton.SetFileName(ResourceStrings.GetText104());
			editPointsButton.SetIsVisible(true);
		}
		// Published even when the session refused the edit tool.
		MessageBus.GetInstance().Publish(new ToggleOptions(true, false, false, true, false, true));
	}

	private void OnPointEditingClosed()
	{
		// Restores the starting caption and the main controls once the edit tool closes.
		editPointsButton.SetFileName(ResourceStrings.ResourceString193());
		OnActiveChanged(true);
	}

	private void OnPointCommitted(CommitEvent commitEvent)
	{
		// Commits arrive from the message bus; they move points only while this panel's edit tool
		// is the active one.
		if (editPointsTool == null)
		{
			return;
		}
		if (PrintSession.IsActiveTool(editPointsTool))
		{
			// The active tip is taken as the dragged one. Its label must be the integer index
			// written by StartPointEditing, since int.Parse reads it.
			HelperTip helperTip = AppBootstrap.GetMainForm().Viewport.HelperTips.FirstOrDefault((HelperTip tip) => tip.IsActive());
			if (helperTip != null && LateralSupportCommand.Current != null)
			{
				int num = int.Parse(helperTip.GetLabel());
				LateralSupportCommand.Current.MovePoint(helperTip.position, num);
				// After the move, every tip is re-placed from the command's point list, matched by
				// label, so the tips show the positions the command holds after MovePoint.
				// Example: dragging tip "1" calls MovePoint(position, 1), then tips "0", "1" and
				// "2" are set to points 0, 1 and 2.
				List<Vector32> list = LateralSupportCommand.Current.GetPoints();
				for (int i = 0; i < list.Count; i++)
				{
					int num2 = i;
					HelperTip helperTip2 = AppBootstrap.GetMainForm().Viewport.HelperTips.FirstOrDefault((HelperTip tip) => tip.GetLabel() == num2.ToString());
					if (helperTip2 != null)
					{
						helperTip2.position = list[i];
					}
				}
				ShowSupports();
			}
		}
	}

	private void OnSelectionTypeChanged(object sender, EventArgs e)
	{
		// Switching between face and polygon selection drops any selection made in the old mode,
		// since BuildSettings would otherwise use a leftover face or polygon list.
		ClearSelection();
		RefreshControls();
	}

	private void ClearSelection()
	{
		AppBootstrap.GetMainForm().Viewport.ClearSelectionOutline();
		AppBootstrap.GetMainForm().Viewport.RegisterViewTypes();
		AppBootstrap.GetMainForm().Viewport.ClearPolygon();
		AppBootstrap.GetMainForm().Viewport.ClearOverlays(true);
		// With both lists reset, BuildSettings falls back to the viewed or visible models.
		faceList.Reset();
		polygonList.Reset();
		RefreshControls();
	}

	private void OnFaceSelectionCanceled(object sender, EventArgs e)
	{
		PrintSession.SetActiveTool(new EmptyPanel(), true);
		RefreshControls();
	}

	private void OnFaceSelectionValidated(object sender, EventArgs e)
	{
		PrintSession.ActiveTool.ApplyChanges();
	}

	private void OnFaceToolCanceled()
	{
		if (selectionCommitted)
		{
			selectionCommitted = false;
			return;
		}
		// Reached only when the tool ends without a confirmation: the faces highlighted before it
		// started are outlined again if there were any.
		if (previousFaces.Count > 0)
		{
			AppBootstrap.GetMainForm().Viewport.SetSelectionOutline(previousFaces);
		}
		AppBootstrap.GetMainForm().Viewport.RegisterViewTypes();
		faceList.SetIsReadOnly(false);
		OnActiveChanged(true);
		RefreshControls();
	}

	private void OnPolygonEditClicked(object sender, EventArgs e)
	{
		PickablePanel point = default(PickablePanel);
		ActionMenuItem polygonTool = new ActionMenuItem(ResourceStrings.GetText128(), OnPolygonToolCanceled, OnPolygonToolConfirmed);
		polygonTool.SetIsBlocking(true);
		polygonTool.SetIsOverlay(false);
		// As with faces, a refused tool leaves the list editable. An accepted one loads the list's
		// existing points into the polygon selector, so editing resumes from them.
		if (PrintSession.SetActiveTool(polygonTool, false))
		{
			polygonList.SetIsReadOnly(true);
			foreach (PickablePanel item in polygonList.GetItems())
			{
				point = item;
				AppBootstrap.GetMainForm().Viewport.PolygonSelector.Add(point);
			}
			AppBootstrap.GetMainForm().Viewport.ClearOverlays(true);
			// OnActiveChanged(false) hides polygonList too, so the list is shown again right
			// after.
			OnActiveChanged(false);
			polygonList.SetIsVisible(true);
		}
		RefreshControls();
	}

	private void OnPolygonListClosed(object sender, EventArgs e)
	{
		ClearSelection();
	}

	private void OnPolygonValidated(object sender, EventArgs e)
	{
		PrintSession.ActiveTool.ApplyChanges();
	}

	private void OnPolygonToolCanceled()
	{
		if (selectionCommitted)
		{
			selectionCommitted = false;
			return;
		}
		// A cancelled polygon edit discards the selector's points and overlays, while polygonList
		// keeps its earlier items.
		AppBootstrap.GetMainForm().Viewport.ClearPolygon();
		AppBootstrap.GetMainForm().Viewport.ClearOverlays(true);
		polygonList.SetIsReadOnly(false);
		OnActiveChanged(true);
		RefreshControls();
	}

	private void OnPolygonToolConfirmed()
	{
		selectionCommitted = true;
		// The selector's points replace the list; if there are none, nothing is built.
		polygonList.SetItems(AppBootstrap.GetMainForm().Viewport.PolygonSelector.Points.ToList());
		AppBootstrap.GetMainForm().Viewport.ClearPolygon();
		AppBootstrap.GetMainForm().Viewport.ClearOverlays(true);
		if (polygonList.GetItems().Count > 0)
		{
			RebuildSupports();
		}
		PrintSession.ResetActiveTool();
		polygonList.SetIsReadOnly(false);
		RefreshControls();
		OnActiveChanged(true);
	}

	private void OnPolygonChanged(ElementHolder holder)
	{
		// Whenever a polygon element changes, the selector's points are redrawn as a closed
		// outline without markers.
		List<Vector32> list = AppBootstrap.GetMainForm().Viewport.PolygonSelector.Points.Select((PickablePanel panel) => panel.anchor).ToList();
		DrawPolygon(list, false);
		RefreshControls();
	}

	private void OnSegmentPicked(SupportSegmentData segment)
	{
		// Picks count only in manual polygon mode and only while polygonList.IsValid() holds.
		if (selectionTypeSelector.GetValue() != MiteZa.fsettings.LateralSupportSelectionType.ManualPolygonSelection || !polygonList.IsValid())
		{
			return;
		}
		// polygonModel follows the pick when it is unset or the selector is empty. When the
		// selector already has points on another model, those points are cleared first, so one
		// polygon never spans two models; BuildSettings relies on this when it takes the owner
		// from the first point only.
		if (polygonModel == null)
		{
			polygonModel = segment.model;
		}
		if (AppBootstrap.GetMainForm().Viewport.PolygonSelector.GetPointCount() == 0)
		{
			polygonModel = segment.model;
		}
		if (AppBootstrap.GetMainForm().Viewport.PolygonSelector.GetPointCount() > 0 && !ReferenceEquals(polygonModel, segment.model))
		{
			AppBootstrap.GetMainForm().Viewport.ClearPolygon();
			polygonModel = segment.model;
		}
		// The new point is recorded on the active document as an action rather than added
		// directly; the outline is then redrawn from the selector's points.
		PrintSession.ActiveDocument.RecordAction(new ItemSelectionNotifier(new PickablePanel(segment.model, segment.startPoint, segment.endPoint)), false);
		DrawPolygon(AppBootstrap.GetMainForm().Viewport.PolygonSelector.Points.Select((PickablePanel panel) => panel.anchor).ToList(), false);
		RefreshControls();
	}

	private void DrawPolygon(List<Vector32> points, bool addMarkers)
	{
		// Old lines and markers are cleared first, so each call draws the full outline from
		// scratch.
		AppBootstrap.GetMainForm().Viewport.ClearOverlays(true);
		for (int i = 0; i < points.Count; i++)
		{
			if (addMarkers)
			{
				AppBootstrap.GetMainForm().Viewport.AddTarget(points[i]);
			}
			// With two or more points, each one is joined to the next, and the modulo joins the
			// last back to the first. Example: 3 points draw 0 to 1, 1 to 2 and 2 to 0; 2 points
			// draw the same segment twice; 1 point draws no line.
			if (points.Count > 1)
			{
				int i2 = (i + 1) % points.Count;
				AppBootstrap.GetMainForm().Viewport.AddLabel(points[i], points[i2], SkiaSharp.SKColors.Gray, 2f);
			}
		}
	}

	private void OnSelectionChanged(SelectionChangedMessage message)
	{
		RefreshControls();
	}

	protected override void OnSecondaryChanged(object sender, EventArgs e)
	{
		// The same action starts the background command when idle and cancels it while running.
		if (!isRunning)
		{
			// Models for the view are preferred, with enabled models as the fallback; if there are
			// neither, the action is ignored.
			List<StlModel> list = PrintSession.GetModelsForView();
			if (list.Count == 0)
			{
				list = PrintSession.GetEnabledModels();
			}
			if (list.Count == 0)
			{
				return;
			}
			LateralSupportSettings settings = BuildSettings();
			// Invalid settings are reported as a warning, and nothing starts.
			string text = settings.GetValidationError();
			if (!string.IsNullOrEmpty(text))
			{
				AppBootstrap.GetLogger().ShowWarning(text);
				return;
			}
			// The running state is shown before Execute. Any result other than
			// BackgroundWorkStarted returns the panel to idle at once.
			ShowRunningState();
			if (ToolbarCommands.LateralSupport.Execute(new ProgressCallback(ReportProgress), new CompletionCallback(OnSupportsCompleted), settings) != CommandResult.BackgroundWorkStarted)
			{
				ShowIdleState(null);
				return;
			}
		}
		else
		{
			CancelCurrentTask();
		}
	}

	private void OnSupportsCompleted(bool hasError, object result, string data)
	{
		// The cleanup runs through InvokeOnMain because it touches the viewport and the controls.
		SelectionHelper.InvokeOnMain(delegate
		{
			AppBootstrap.GetMainForm().Viewport.ClearSelectionOutline();
			AppBootstrap.GetMainForm().Viewport.ClearPolygon();
			AppBootstrap.GetMainForm().Viewport.ClearOverlays(true);
			faceList.Reset();
			polygonList.Reset();
			// Selection, overlays and cached command results are all cleared, so the panel starts
			// over after a run. The returned data is written to the active overlay if there is
			// one.
			LateralSupportCommand.ClearCache();
			RefreshControls();
			PrintSession.GetActiveOverlay()?.WriteLine(data);
			base.FinishWithMessage(null);
		});
	}

	private LateralSupportSettings BuildSettings()
	{
		LateralSupportSettings settings = new LateralSupportSettings
		{
			ShapeOffset = shapeOffsetInput.GetValue(),
			SelectionType = selectionTypeSelector.GetValue(),
			ModelOffset = modelOffsetInput.GetValue(),
			Shape = shapeSelector.GetValue(),
			SubtractBackSide = subtractBackSideCheck.GetValue(),
			InfillType = infillTypeSelector.GetValue(),
			InfillPatternSize = patternSizeInput.GetValue(),
			InfillWallThickness = infillWallInput.GetValue(),
			OuterWallThickness = outerWallInput.GetValue(),
			DrainageHoleDiameter = drainageDiameterInput.GetValue(),
			DrainageHoles = drainageHolesCheck.GetValue()
		};
		// The face list takes precedence over the polygon list. If both are empty, SelectedFaces
		// is null and the targets depend on GetModelCountCategory: a value of exactly 1 takes the
		// models for the view, and any other value takes the visible models.
		if (faceList.GetItems().Count > 0)
		{
			// Faces are passed as indices. The target is the model whose Id equals the group id of
			// the first face; if no model matches, this branch adds no object.
			settings.SelectedFaces = faceList.GetItems().Select((Triangle2 f) => f.GetIndex()).ToList();
			StlModel model = PrintSession.Models.FirstOrDefault(IsSelectedFaceModel);
			if (model != null)
			{
				settings.selectedObjects.Add(model);
			}
		}
		else if (polygonList.GetItems().Count > 0)
		{
			settings.SelectedPoints = polygonList.GetItems().Select((PickablePanel f) => f.anchor).ToList();
			// Only the first point's owner is used, since OnSegmentPicked keeps all points of a
			// polygon on one model.
			StlModel model2 = polygonList.GetItems()[0].Owner;
			if (model2 != null)
			{
				settings.selectedObjects.Add(model2);
			}
		}
		else
		{
			settings.SelectedFaces = null;
			settings.selectedObjects = ((PrintSession.GetModelCountCategory() != 1) ? PrintSession.GetVisibleModels() : PrintSession.GetModelsForView());
		}
		return settings;
	}

	private void RebuildSupports()
	{
		// In manual face mode, an empty face list builds nothing. Other modes build even when the
		// lists are empty, using the fallback targets from BuildSettings.
		if (faceList.GetItems().Count == 0 && selectionTypeSelector.GetValue() == MiteZa.fsettings.LateralSupportSelectionType.ManualFaceSelection)
		{
			RefreshControls();
			return;
		}
		// The build runs between ShowBusy and HideBusy, and ShowSupports then reads its results.
		SelectionHelper.ShowBusy();
		LateralSupportCommand.BuildSupports(BuildSettings());
		ShowSupports();
		SelectionHelper.HideBusy();
		RefreshControls();
	}

	private void ShowSupports()
	{
		ImplicitSurface current = default(ImplicitSurface);
		// Existing scene nodes are cleared first, so the view holds exactly the current Results,
		// one node per surface.
		AppBootstrap.GetMainForm().Viewport.ClearSceneNodes();
		foreach (ImplicitSurface surface in LateralSupportCommand.Results)
		{
			current = surface;
			AppBootstrap.GetMainForm().Viewport.AddSceneNode(current);
		}
		RefreshControls();
		MessageBus.GetInstance().Publish(new ToggleOptions(true, false, false, true, false, true));
	}

	protected override void RefreshPanel() => RefreshControls();
	private void RefreshControls()
	{
		isLoaded = true;
		// Each row's lock flag follows a single test: the face rows get true only in manual face
		// selection, and the polygon rows only in manual polygon selection.
		faceLabel.SetIsLocked(selectionTypeSelector.GetValue() == MiteZa.fsettings.LateralSupportSelectionType.ManualFaceSelection);
		faceList.SetIsLocked(selectionTypeSelector.GetValue() == MiteZa.fsettings.LateralSupportSelectionType.ManualFaceSelection);
		polygonLabel.SetIsLocked(selectionTypeSelector.GetValue() == MiteZa.fsettings.LateralSupportSelectionType.ManualPolygonSelection);
		polygonList.SetIsLocked(selectionTypeSelector.GetValue() == MiteZa.fsettings.LateralSupportSelectionType.ManualPolygonSelection);
		// The edit-points button shows only when either list has a selection and
		// LateralSupportCommand.Current is set.
		editPointsButton.SetIsVisible((faceList.GetItems().Count > 0 || polygonList.GetItems().Count > 0) && LateralSupportCommand.Current != null);
		MiteZa.fsettings.LateralSupportInfillType infillType = infillTypeSelector.GetValue();
		// For infill, the outer wall and drainage rows get true for Hollow and HollowWithGyroid,
		// and the infill wall and pattern size rows get true for Gyroid and HollowWithGyroid.
		// Example: HollowWithGyroid sets all of them true, while Hollow sets only the outer wall
		// and drainage rows.
		outerWallLabel.SetIsLocked(infillType == MiteZa.fsettings.LateralSupportInfillType.Hollow || infillType == MiteZa.fsettings.LateralSupportInfillType.HollowWithGyroid);
		outerWallInput.SetIsLocked(infillType == MiteZa.fsettings.LateralSupportInfillType.Hollow || infillType == MiteZa.fsettings.LateralSupportInfillType.HollowWithGyroid);
		infillWallLabel.SetIsLocked(infillType == MiteZa.fsettings.LateralSupportInfillType.Gyroid || infillType == MiteZa.fsettings.LateralSupportInfillType.HollowWithGyroid);
		infillWallInput.SetIsLocked(infillType == MiteZa.fsettings.LateralSupportInfillType.Gyroid || infillType == MiteZa.fsettings.LateralSupportInfillType.HollowWithGyroid);
		patternSizeLabel.SetIsLocked(infillType == MiteZa.fsettings.LateralSupportInfillType.Gyroid || infillType == MiteZa.fsettings.LateralSupportInfillType.HollowWithGyroid);
		patternSizeInput.SetIsLocked(infillType == MiteZa.fsettings.LateralSupportInfillType.Gyroid || infillType == MiteZa.fsettings.LateralSupportInfillType.HollowWithGyroid);
		drainageHolesCheck.SetIsLocked(infillType == MiteZa.fsettings.LateralSupportInfillType.Hollow || infillType == MiteZa.fsettings.LateralSupportInfillType.HollowWithGyroid);
		drainageDiameterLabel.SetIsLocked(infillType == MiteZa.fsettings.LateralSupportInfillType.Hollow || infillType == MiteZa.fsettings.LateralSupportInfillType.HollowWithGyroid);
		drainageDiameterInput.SetIsLocked(infillType == MiteZa.fsettings.LateralSupportInfillType.Hollow || infillType == MiteZa.fsettings.LateralSupportInfillType.HollowWithGyroid);
		isLoaded = false;
		MessageBus.GetInstance().Publish(new ToggleOptions(true, false, false, true, false, true));
	}

	protected override void OnActiveChanged(bool active)
	{
		// false is passed while a viewport tool runs, which hides these controls; the tool
		// handlers re-show their own list or button afterwards.
		selectionTypeSelector.SetIsVisible(active);
		shapeOffsetInput.SetIsVisible(active);
		modelOffsetInput.SetIsVisible(active);
		editPointsButton.SetIsVisible(active);
		faceList.SetIsVisible(active);
		polygonList.SetIsVisible(active);
		base.OnActiveChanged(active);
	}

	public override void Dispose()
	{
		base.Dispose();
		// Clears this panel's overlays, polygon and cached results so they are not left behind.
		// ToggleOptions is then published with its defaults instead of the flag set used elsewhere
		// in the panel.
		AppBootstrap.GetMainForm().Viewport.ClearOverlays(true);
		AppBootstrap.GetMainForm().Viewport.ClearPolygon();
		LateralSupportCommand.ClearCache();
		MessageBus.GetInstance().Publish(new ToggleOptions());
	}

	/// <summary>
	/// Like the other setting handlers below, this rebuilds supports from the current settings.
	/// </summary>
	private void OnShapeOffsetChanged(object sender, EventArgs e)
	{
		RebuildSupports();
	}

	private void OnModelOffsetChanged(object sender, EventArgs e)
	{
		RebuildSupports();
	}

	private void OnSubtractBackSideChanged(object sender, EventArgs e)
	{
		RebuildSupports();
	}

	private void OnInfillTypeChanged(object sender, EventArgs e)
	{
		RebuildSupports();
	}

	private void OnPatternSizeChanged(object sender, EventArgs e)
	{
		RebuildSupports();
	}

	private void OnDrainageDiameterChanged(object sender, EventArgs e)
	{
		RebuildSupports();
	}

	private void OnDrainageHolesChanged(object sender, EventArgs e)
	{
		RebuildSupports();
	}

	private bool IsSelectedFaceModel(StlModel model)
	{
		// Called only when faceList has items, since it reads the first face's group id.
		return model.Id.Equals(faceList.GetItems()[0].GetGroupId());
	}
}
