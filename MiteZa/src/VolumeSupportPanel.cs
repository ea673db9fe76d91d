using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.objects;
using MiteZa.fsettings;
using SkiaSharp;

#if NON_FREE

internal sealed class VolumeSupportPanel : ProgressDialogBase
{
    private bool isConfirmingSelection;
    private StlModel lastModel;
    private LayerSet supports;
    private IScene accordions;
    private Label2 accPlacement;
    private GridLayout placementGrid;
    private EnumSelector<VolumeSupportPlacement> volumeSupportPlacementData;
    private IItemList<Triangle2> faceList;
    private StatusLabel faceListLabel;
    private IItemList<PickablePanel> pointList;
    private StatusLabel pointListLabel;
    private NumericInput horizontalOffset;
    private IValueControl tipDistanceControl;
    private Label2 accInfill;
    private GridLayout infillGrid;
    private EnumSelector<VolumeSupportInfillType> volumeSupportInfillTypeData;
    private NumericInput infillWallThickness;
    private StatusLabel infillWallThicknessLabel;
    private NumericInput infillPatternSize;
    private StatusLabel infillPatternSizeLabel;
    private NumericInput outerWallThickness;
    private StatusLabel outerWallThicknessLabel;
    private NumericInput drainageHoleDiameter;
    private StatusLabel drainageHoleDiameterLabel;
    private IPreviewItem chbOuterWall;
    private IPreviewItem chbDrainageHoles;
    private IPreviewItem chbChamferBottom;
    private Label2 accTips;
    private GridLayout tipsGrid;
    private EnumSelector<VolumeSupportTipType> volumeSupportTipTypeData;
    private NumericInput verticalPartOffset;
    private NumericInput tipDiameter;
    private NumericInput tipBeamDiameterTop;
    private NumericInput tipBeamDiameterBottom;
    private NumericInput tipDepth;
    private NumericInput tipDistance;
    private IValueControl tipMaxSurfaceAngle;
    private StatusLabel tipDiameterLabel;
    private StatusLabel tipBeamDiameterTopLabel;
    private StatusLabel tipBeamDiameterBottomLabel;
    private StatusLabel tipDepthLabel;
    private StatusLabel tipDistanceLabel;
    private StatusLabel tipMaxSurfaceAngleLabel;
    private NumericInput wallTipThicknessTopInput;
    private NumericInput wallTipThicknessBottomInput;
    private NumericInput wallTipDepthInput;
    private NumericInput wallTipDistanceInput;
    private StatusLabel wallTipThicknessTopLabel;
    private StatusLabel wallTipThicknessBottomLabel;
    private StatusLabel wallTipDepthLabel;
    private StatusLabel wallTipDistanceLabel;
    private float wallTipThicknessTop;
    private float wallTipThicknessBottom;
    private float wallTipDepth;
    private float wallTipDistance;
    private List<Triangle2> previousFaces;

    #region Parameter
    
    [FloatOption("WallTipThicknessTop", null, 0.01f, 10f, 0.01f, "mm")]
    public float WallTipThicknessTop
    {
        get => this.wallTipThicknessTop;
        set => this.wallTipThicknessTop = value;
    }

    [FloatOption("WallTipThicknessBottom", null, 0.01f, 10f, 0.01f, "mm")]
    public float WallTipThicknessBottom
    {
        get => this.wallTipThicknessBottom;
        set => this.wallTipThicknessBottom = value;
    }
    
    [FloatOption("WallTipDepth", null, -1f, 1f, 0.01f, "mm")]
    public float WallTipDepth
    {
        get => this.wallTipDepth;
        set => this.wallTipDepth = value;
    }
    
    [FloatOption("WallTipDistance", null, 0.5f, 100f, 0.01f, "mm")]
    public float WallTipDistance
    {
        get => this.wallTipDistance;
        set => this.wallTipDistance = value;
    }

    #endregion

    /// <summary>
    /// Segment picks on a model add polygon points (CreateVirtualPolygon); point and selection
    /// changes redraw the polygon and refresh the controls.
    /// </summary>
    public VolumeSupportPanel(Document document) : base(document, ResourceStrings.GetText066(), typeof(GeometryLayer))
    {
        this.Initialize();
        MessageBus.GetInstance().Subscribe<SelectionChangedMessage>(this.OnSelectionChanged, this.GetInstanceId());
        MessageBus.GetInstance().Subscribe<SupportSegmentData>(this.CreateVirtualPolygon, this.GetInstanceId());
        MessageBus.GetInstance().Subscribe<ElementHolder>(this.OnPointsChanged, this.GetInstanceId());
        this.UpdateEnums();
        this.ElementValueChanged();
    }

    /// <summary>
    /// Names, defaults, ranges and units come from the VolumeSupportSettings property and its
    /// FloatOption.
    /// </summary>
    private static NumericInput CreateOptionInput(VolumeSupportSettings defaults, string property)
    {
        System.Reflection.PropertyInfo info = typeof(VolumeSupportSettings).GetProperty(property);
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
        this.InitializeControls(true);
        VolumeSupportSettings defaults = new VolumeSupportSettings();
        FloatOption angleOption = (FloatOption)Attribute.GetCustomAttribute(typeof(VolumeSupportSettings).GetProperty(nameof(VolumeSupportSettings.TipMaxSurfaceAngle)), typeof(FloatOption));
        this.accordions = AppBootstrap.ViewRegistry.CreateScene();
        this.accPlacement = AppBootstrap.ViewRegistry.CreateGroupItem(ResourceStrings.ResourceString305(), null);
        this.accInfill = AppBootstrap.ViewRegistry.CreateGroupItem(ResourceStrings.LocalizedString187(), null);
        this.accTips = AppBootstrap.ViewRegistry.CreateGroupItem(ResourceStrings.ResourceString313698182(), null);
        this.placementGrid = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
        this.infillGrid = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
        this.tipsGrid = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
        this.volumeSupportPlacementData = CreateEnumInput(nameof(VolumeSupportSettings.PlacementType), defaults.PlacementType);
        this.volumeSupportInfillTypeData = CreateEnumInput(nameof(VolumeSupportSettings.InfillType), defaults.InfillType);
        this.volumeSupportTipTypeData = CreateEnumInput(nameof(VolumeSupportSettings.TipType), defaults.TipType);
        this.faceList = AppBootstrap.ViewRegistry.CreateItemList<Triangle2>(string.Empty, string.Empty);
        this.pointList = AppBootstrap.ViewRegistry.CreateItemList<PickablePanel>(string.Empty, string.Empty);
        this.faceListLabel = AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty);
        this.pointListLabel = AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty);
        this.infillWallThicknessLabel = AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty);
        this.infillPatternSizeLabel = AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty);
        this.outerWallThicknessLabel = AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty);
        this.drainageHoleDiameterLabel = AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty);
        this.tipDiameterLabel = AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty);
        this.tipBeamDiameterTopLabel = AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty);
        this.tipBeamDiameterBottomLabel = AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty);
        this.tipDepthLabel = AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty);
        this.tipDistanceLabel = AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty);
        this.tipMaxSurfaceAngleLabel = AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty);
        this.wallTipThicknessTopLabel = AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty);
        this.wallTipThicknessBottomLabel = AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty);
        this.wallTipDepthLabel = AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty);
        this.wallTipDistanceLabel = AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty);
        this.horizontalOffset = CreateOptionInput(defaults, nameof(VolumeSupportSettings.HorizontalOffset));
        this.infillWallThickness = CreateOptionInput(defaults, nameof(VolumeSupportSettings.InfillWallThickness));
        this.infillPatternSize = CreateOptionInput(defaults, nameof(VolumeSupportSettings.InfillPatternSize));
        this.outerWallThickness = CreateOptionInput(defaults, nameof(VolumeSupportSettings.OuterWallThickness));
        this.drainageHoleDiameter = CreateOptionInput(defaults, nameof(VolumeSupportSettings.DrainageHoleDiameter));
        this.verticalPartOffset = CreateOptionInput(defaults, nameof(VolumeSupportSettings.VerticalPartOffset));
        this.tipDiameter = CreateOptionInput(defaults, nameof(VolumeSupportSettings.TipDiameter));
        this.tipBeamDiameterTop = CreateOptionInput(defaults, nameof(VolumeSupportSettings.TipBeamDiameterTop));
        this.tipBeamDiameterBottom = CreateOptionInput(defaults, nameof(VolumeSupportSettings.TipBeamDiameterBottom));
        this.tipDepth = CreateOptionInput(defaults, nameof(VolumeSupportSettings.TipDepth));
        this.tipDistance = CreateOptionInput(defaults, nameof(VolumeSupportSettings.TipDistance));
        this.wallTipThicknessTopInput = CreateOptionInput(defaults, nameof(VolumeSupportSettings.WallTipThicknessTop));
        this.wallTipThicknessBottomInput = CreateOptionInput(defaults, nameof(VolumeSupportSettings.WallTipThicknessBottom));
        this.wallTipDepthInput = CreateOptionInput(defaults, nameof(VolumeSupportSettings.WallTipDepth));
        this.wallTipDistanceInput = CreateOptionInput(defaults, nameof(VolumeSupportSettings.WallTipDistance));
        this.tipMaxSurfaceAngle = AppBootstrap.ViewRegistry.CreateRangeToggleItem(nameof(VolumeSupportSettings.TipMaxSurfaceAngle), (int)defaults.TipMaxSurfaceAngle, (int)angleOption.MinValue, (int)angleOption.MaxValue, 1, angleOption.Unit, false, string.Empty);
        // The critical (overhang) angle read by PrintSession.GetCriticalAngle while this panel is open.
        this.tipDistanceControl = AppBootstrap.ViewRegistry.CreateRangeToggleItem(nameof(SupportProfile.CriticalAngle), (int)PrintSession.GetCriticalAngle(), 0, 90, 1, angleOption.Unit, false, string.Empty);
        this.chbOuterWall = AppBootstrap.ViewRegistry.CreatePreviewItem(nameof(VolumeSupportSettings.OuterWall), string.Empty, defaults.OuterWall, string.Empty);
        this.chbDrainageHoles = AppBootstrap.ViewRegistry.CreatePreviewItem(nameof(VolumeSupportSettings.DrainageHoles), string.Empty, defaults.DrainageHoles, string.Empty);
        this.chbChamferBottom = AppBootstrap.ViewRegistry.CreatePreviewItem(nameof(VolumeSupportSettings.ChamferBottom), string.Empty, defaults.ChamferBottom, string.Empty);
        this.placementGrid.AddColumns(new float[] { 60f, 40f });
        this.placementGrid.AddElement(new object[] { ResourceStrings.GetString081(), this.volumeSupportPlacementData });
        this.placementGrid.AddElement(new object[] { this.faceListLabel, this.faceList });
        this.placementGrid.AddElement(new object[] { this.pointListLabel, this.pointList });
        this.placementGrid.AddElement(new object[] { ResourceStrings.LocalizedString131(), this.horizontalOffset });
        this.placementGrid.AddElement(new object[] { ResourceStrings.ResourceString026(), this.tipDistanceControl });
        this.accPlacement.AddChild(this.placementGrid);
        this.accordions.AddLinkedObject(StringPool.GetString(313607768), ResourceStrings.ResourceString305(), this.accPlacement, true, null);
        
        this.infillGrid.AddColumns(new float[] { 60f, 40f });
        this.infillGrid.AddElement(new object[] { ResourceStrings.GetString081(), this.volumeSupportInfillTypeData });
        this.infillGrid.AddElement(new object[] { this.infillWallThicknessLabel, this.infillWallThickness });
        this.infillGrid.AddElement(new object[] { this.infillPatternSizeLabel, this.infillPatternSize });
        this.infillGrid.AddElement(new object[] { this.chbDrainageHoles });
        this.infillGrid.AddElement(new object[] { this.drainageHoleDiameterLabel, this.drainageHoleDiameter });
        this.infillGrid.AddElement(new object[] { this.chbOuterWall });
        this.infillGrid.AddElement(new object[] { this.outerWallThicknessLabel, this.outerWallThickness });
        this.infillGrid.AddElement(new object[] { this.chbChamferBottom });
        this.accInfill.AddChild(this.infillGrid);
        this.accordions.AddLinkedObject(StringPool.GetString(313616532), ResourceStrings.LocalizedString187(), this.accInfill, true, null);
        
        this.tipsGrid.AddColumns(new float[] { 60f, 40f });
        this.tipsGrid.AddElement(new object[] { ResourceStrings.GetString081(), this.volumeSupportTipTypeData });
        this.tipsGrid.AddElement(new object[] { ResourceStrings.GetString150(), this.verticalPartOffset });
        this.tipsGrid.AddElement(new object[] { this.tipDiameterLabel, this.tipDiameter });
        this.tipsGrid.AddElement(new object[] { this.tipBeamDiameterTopLabel, this.tipBeamDiameterTop });
        this.tipsGrid.AddElement(new object[] { this.tipBeamDiameterBottomLabel, this.tipBeamDiameterBottom });
        this.tipsGrid.AddElement(new object[] { this.tipDepthLabel, this.tipDepth });
        this.tipsGrid.AddElement(new object[] { this.tipDistanceLabel, this.tipDistance });
        this.tipsGrid.AddElement(new object[] { this.tipMaxSurfaceAngleLabel, this.tipMaxSurfaceAngle });
        this.tipsGrid.AddElement(new object[] { this.wallTipThicknessTopLabel, this.wallTipThicknessTopInput });
        this.tipsGrid.AddElement(new object[] { this.wallTipThicknessBottomLabel, this.wallTipThicknessBottomInput });
        this.tipsGrid.AddElement(new object[] { this.wallTipDepthLabel, this.wallTipDepthInput });
        this.tipsGrid.AddElement(new object[] { this.wallTipDistanceLabel, this.wallTipDistanceInput });
        this.accTips.AddChild(this.tipsGrid);
        this.accordions.AddLinkedObject(StringPool.GetString(313606087), ResourceStrings.ResourceString313698182(), this.accTips, true, null);
        
        this.source.AddItems(new INamedObject[] { this.accordions, this.layout });
    }

    private void UpdateEnums()
    {
        List<ImageItem2> ieLists = ReflectionMapper.GetEnumInfos(typeof(VolumeSupportPlacement));
        int ieIndex = (int)volumeSupportPlacementData.GetValue();
        if (ListExtensions.HasIndex(ieLists, ieIndex))
        {
            if (ieLists[ieIndex].Thumbnail != null)
            { 
                accordions.ModifiyNiceName(StringPool.GetString(313607768), ResourceStrings.ResourceString305(), ieLists[ieIndex].Thumbnail);
            }
        }

        ieLists = ReflectionMapper.GetEnumInfos(typeof(VolumeSupportInfillType));
        ieIndex = (int)volumeSupportInfillTypeData.GetValue();
        if (ListExtensions.HasIndex(ieLists, ieIndex))
        {
            if (ieLists[ieIndex].Thumbnail != null)
            { 
                accordions.ModifiyNiceName(StringPool.GetString(313616532), ResourceStrings.LocalizedString187(), ieLists[ieIndex].Thumbnail);
            }
        }
        
        ieLists = ReflectionMapper.GetEnumInfos(typeof(VolumeSupportTipType));
        ieIndex = (int)volumeSupportTipTypeData.GetValue();
        if (ListExtensions.HasIndex(ieLists, ieIndex) && ieLists[ieIndex].Thumbnail != null)
        {
            accordions.ModifiyNiceName(StringPool.GetString(313606087), ResourceStrings.ResourceString313698182(), ieLists[ieIndex].Thumbnail);
        }
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();
        
        this.volumeSupportPlacementData.AddSelectedValueChanged(this.Ddl_Placement_ValueChanged);
        
        this.volumeSupportInfillTypeData.AddSelectedValueChanged((_, _) =>
        {
            if (this.volumeSupportInfillTypeData.GetValue() == VolumeSupportInfillType.Hollow)
            {
                isLoaded = true;
                chbOuterWall.SetIsSelected(true);
                chbDrainageHoles.SetIsSelected(true);
                isLoaded = false;
            }
            UpdateEnums();
            ElementValueChanged();
            RenderPreview();
        });
        
        this.chbOuterWall.AddSelectionChanged((_, _) =>
        {
            this.ElementValueChanged();
        });
        
        this.outerWallThickness.AddValueChanged(this.OuterWallThickness_ValueChanged);
        this.chbDrainageHoles.AddSelectionChanged(this.DrainageHoles_SelectionChanged);
        this.volumeSupportTipTypeData.AddSelectedValueChanged(this.Ddl_TipType_ValueChanged);
        
        this.horizontalOffset.AddValueChanged((_, _) =>
        {
            this.RenderPreview();
        });
        
        this.infillPatternSize.AddValueChanged(this.InfillPatternSize_ValueChanged);
        
        this.chbOuterWall.AddSelectionChanged((_, _) =>
        {
            this.RenderPreview();
        });

        this.faceList.AddItemsChanged((_, _) =>
        {
            PaintToolController tool = new PaintToolController(DeviceRole.Select, this.OnFaceSelectionCanceled, () =>
            {
                this.isConfirmingSelection = true;
                this.faceList.SetItems(AppBootstrap.GetMainForm().Viewport.Selection.GetItems().ToList());
                AppBootstrap.GetMainForm().Viewport.ClearSelectionVisualisation();
                AppBootstrap.GetMainForm().Viewport.ClearRenderItems(true);
                if (this.faceList.GetItems().Count > 0)
                {
                    AppBootstrap.GetMainForm().Viewport.HighlightFaces(AppBootstrap.GetMainForm().Viewport.Selection.GetItems());
                    RenderPreview();
                }
                AppBootstrap.GetMainForm().Viewport.EndFaceSelection();
                PrintSession.ResetActiveTool();
                this.faceList.SetIsReadOnly(false);
                this.ElementValueChanged();
                this.OnActiveChanged(true);
            });
            tool.SetIsOverlay(false);
            tool.SetMergeEnabled(true);
            if (PrintSession.SetActiveTool(tool, false))
            {
                this.faceList.SetIsReadOnly(true);
                this.previousFaces = AppBootstrap.GetMainForm().Viewport.GetHighlightedFaces().ToList();
                AppBootstrap.GetMainForm().Viewport.ClearHighlightedFaces();
                AppBootstrap.GetMainForm().Viewport.Selection.AddItems(this.previousFaces, true);
                this.OnActiveChanged(false);
            }
            this.ElementValueChanged();
        });
        
        this.faceList.AddValidated(this.FaceList_Validated);
        this.faceList.AddCanceled(this.FaceList_Canceled);
        
        this.faceList.AddClosed((_, _) =>
        {
            this.ResetSelections();
        });
        
        this.pointList.AddItemsChanged(this.PointList_PickRequested);
        this.pointList.AddValidated(this.PointList_Validated);
        
        this.pointList.AddCanceled((_, _) =>
        {
            PrintSession.SetActiveTool(new EmptyPanel(), true);
            this.ElementValueChanged();
        });
        
        this.pointList.AddClosed(this.PointList_Closed);
        this.tipDistanceControl.AddValueChanged(this.PropertyListView_ValueChanged);
    }

    public float ReadTipDistanceOnUiThread()
    {
        float distance = 0f;
        SelectionHelper.InvokeOnMain(() =>
        {
            distance = this.tipDistanceControl.GetValue();
        });
        return distance;
    }

    private void ResetSelections()
    {
        AppBootstrap.GetMainForm().Viewport.ClearHighlightedFaces();
        AppBootstrap.GetMainForm().Viewport.EndFaceSelection();
        AppBootstrap.GetMainForm().Viewport.ClearSelectionVisualisation();
        AppBootstrap.GetMainForm().Viewport.ClearRenderItems(true);
        this.faceList.Reset();
        this.pointList.Reset();
        this.ElementValueChanged();
    }

    private void OnFaceSelectionCanceled()
    {
        if (this.isConfirmingSelection)
        {
            this.isConfirmingSelection = false;
            return;
        }
        if (this.previousFaces.Count > 0)
        {
            AppBootstrap.GetMainForm().Viewport.HighlightFaces(this.previousFaces);
        }
        AppBootstrap.GetMainForm().Viewport.EndFaceSelection();
        this.faceList.SetIsReadOnly(false);
        this.OnActiveChanged(true);
        this.ElementValueChanged();
    }

    private void OnPointSelectionCanceled()
    {
        if (this.isConfirmingSelection)
        {
            this.isConfirmingSelection = false;
            return;
        }
        AppBootstrap.GetMainForm().Viewport.ClearSelectionVisualisation();
        AppBootstrap.GetMainForm().Viewport.ClearRenderItems(true);
        this.pointList.SetIsReadOnly(false);
        this.OnActiveChanged(true);
        this.ElementValueChanged();
    }

    private void OnPointSelectionConfirmed()
    {
        this.isConfirmingSelection = true;
        this.pointList.SetItems(AppBootstrap.GetMainForm().Viewport.PointSelection.Points.ToList());
        AppBootstrap.GetMainForm().Viewport.ClearSelectionVisualisation();
        AppBootstrap.GetMainForm().Viewport.ClearRenderItems(true);
        if (this.pointList.GetItems().Count > 0)
        {
            this.RenderPreview();
        }
        PrintSession.ResetActiveTool();
        this.pointList.SetIsReadOnly(false);
        this.ElementValueChanged();
        this.OnActiveChanged(true);
    }

    private void OnPointsChanged(ElementHolder holder)
    {
        List<PickablePanel> points = AppBootstrap.GetMainForm().Viewport.PointSelection.Points;
        this.DrawPolygon(points.Select(p => p.anchor).ToList(), false);
        this.ElementValueChanged();
    }

    private void CreateVirtualPolygon(SupportSegmentData a)
    {
        if (
            this.volumeSupportPlacementData.GetValue() !=
            VolumeSupportPlacement.ManualPolygonSelection)
        {
            return;
        }
        
        if (!this.pointList.IsValid())
        {
            return;
        }
        
        if(this.lastModel == null)
        {
            this.lastModel = a.model;
        }

        if (AppBootstrap.GetMainForm().Viewport.PointSelection.GetCount() == 0)
        {
            this.lastModel = a.model;
        }
        
        if (AppBootstrap.GetMainForm().Viewport.PointSelection.GetCount() > 0 &&
            !ReferenceEquals(this.lastModel, a.model))
        {
            AppBootstrap.GetMainForm().Viewport.ClearSelectionVisualisation();
            this.lastModel = a.model;
        }

        PrintSession.ActiveDocument.RecordAction(new ItemSelectionNotifier(new PickablePanel(a.model, a.startPoint, a.endPoint, null, null, 0.5f)), false);
        
        this.DrawPolygon(AppBootstrap.GetMainForm().Viewport.PointSelection.Points.Select(p => p.anchor).ToList(), false);
        
        this.ElementValueChanged();
    }

    private void DrawPolygon(List<Vector32> points, bool drawMarkers)
    {
        AppBootstrap.GetMainForm().Viewport.ClearRenderItems(true);
        
        for(int i = 0; i < points.Count; i++)
        {
            if (drawMarkers)
            {
                AppBootstrap.GetMainForm().Viewport.AddTarget(points[i]);
            }
            if (points.Count > 1)
            {
                int next = (i + 1) % points.Count;
                AppBootstrap.GetMainForm().Viewport.AddLabel(points[i], points[next], SKColors.Gray, 2f);
            }
        }
    }

    private void OnSelectionChanged(SelectionChangedMessage message)
    {
        this.ElementValueChanged();
    }

    protected override void OnSecondaryChanged(object sender, EventArgs e)
    {
        if (!this.isRunning)
        {
            List<StlModel> models = PrintSession.GetModelsForView();
            if (models.Count == 0)
            {
                models = PrintSession.GetEnabledModels();
            }
            if (models.Count == 0)
            {
                return;
            }
            VolumeSupportSettings data = this.CreatePreview();
            string messageInit = data.GetValidationError();
            if (!string.IsNullOrEmpty(messageInit))
            {
                AppBootstrap.GetLogger().ShowError(messageInit);
                return;
            }
            this.ShowRunningState();
            if (ToolbarCommands.VolumeSupport.Generate(new ProgressCallback(this.ReportProgress), new CompletionCallback(this.OnGenerateCompleted), data) != CommandResult.BackgroundWorkStarted)
            {
                this.ShowIdleState(null);
            }
        }
        else
        {
            this.CancelCurrentTask();
        }
    }

    private void OnGenerateCompleted(bool success, object result, string resultName)
    {
        SelectionHelper.InvokeOnMain(() =>
        {
            AppBootstrap.GetMainForm().Viewport.ClearHighlightedFaces();
            AppBootstrap.GetMainForm().Viewport.ClearSelectionVisualisation();
            AppBootstrap.GetMainForm().Viewport.ClearRenderItems(true);
            this.faceList.Reset();
            this.pointList.Reset();
            PrintSession.GetActiveOverlay()?.WriteLine(resultName);
            base.FinishWithMessage(null);
        });
    }

    private void RenderPreview()
    {
        SKColor polyColor = SKColors.Red;
        SKColor nodeLineColor = PrintSession.GetAppSettings().NodeLineColor;
        float zOffset = 0.05f;
        
        AppBootstrap.GetMainForm().Viewport.ClearRenderItems(true);
        
        #region Polygon
        
        this.DrawPolygon(this.pointList.GetItems().Select(p => p.anchor).ToList(), true);
        
        AppBootstrap.GetMainForm().Viewport.HighlightFaces(this.faceList.GetItems());
        
        #endregion
        
        VolumeSupportSettings data = this.CreatePreview();
        string messageInit = data.GetValidationError();
        if (!string.IsNullOrEmpty(messageInit))
        {
            AppBootstrap.GetLogger().ShowError(messageInit);
            return;
        }
        
        #region Draw

        this.supports = VolumeSupportTool.BuildVolumeSupport(data);
        if (this.supports.surfaces != null)
        {
            foreach (PolygonNode surface in this.supports.surfaces)
            {
                AppBootstrap.GetMainForm().Viewport.AddPolygon(surface, zOffset, data.selectedObjects.First().GetChildren().First().GetColor());
            }
        }
        
        if (this.supports.polygons != null)
        {
            foreach (PolygonNode polygon in this.supports.polygons)
            {
                AppBootstrap.GetMainForm().Viewport.AddPolygon(polygon, zOffset, nodeLineColor);
            }
        }

        if (this.supports.polygonInfills != null &&
            data.InfillType != VolumeSupportInfillType.Solid &&
            data.OuterWall)
        {
            foreach (PolygonNode polygon in this.supports.polygonInfills)
            {
                AppBootstrap.GetMainForm().Viewport.AddPolygon(polygon, zOffset, nodeLineColor);
            }
        }
        
        if (this.supports.polygonInfillsGood != null &&
            data.InfillType != VolumeSupportInfillType.Solid &&
            data.OuterWall)
        {
            foreach (PolygonNode polygon in this.supports.polygonInfillsGood)
            {
                AppBootstrap.GetMainForm().Viewport.AddPolygon(polygon, zOffset, polyColor);
            }
        }
        
        if (this.supports.lines != null)
        {
            foreach (PointPair3 item in this.supports.lines)
            {
                Vector32 p = item.first + new Vector32(0f, 0f, zOffset);
                Vector32 p2 = item.second + new Vector32(0f, 0f, zOffset);
                AppBootstrap.GetMainForm().Viewport.AddLabel(p, p2, polyColor, 2f);
            }
        }
        
        MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions(true, false, false, true, false, true));
        #endregion
    }

    protected override void RefreshPanel() => ElementValueChanged();

    private void ElementValueChanged()
    {
        isLoaded = true;  
        this.faceListLabel.SetIsLocked(this.volumeSupportPlacementData.GetValue() == VolumeSupportPlacement.ManualFaceSelection);
        this.faceList.SetIsLocked(this.volumeSupportPlacementData.GetValue() == VolumeSupportPlacement.ManualFaceSelection);
        this.pointListLabel.SetIsLocked(this.volumeSupportPlacementData.GetValue() == VolumeSupportPlacement.ManualPolygonSelection);
        this.pointList.SetIsLocked(this.volumeSupportPlacementData.GetValue() == VolumeSupportPlacement.ManualPolygonSelection);
        
        var x = this.volumeSupportInfillTypeData.GetValue();
        this.infillWallThicknessLabel.SetIsLocked(x != VolumeSupportInfillType.Solid 
                                                  && x != VolumeSupportInfillType.Hollow); 
        this.infillWallThickness.SetIsLocked(x != VolumeSupportInfillType.Solid
                                             && x != VolumeSupportInfillType.Hollow);
        
        this.infillPatternSizeLabel.SetIsLocked(x == VolumeSupportInfillType.Squares ||
                                                x == VolumeSupportInfillType.HoneyComb);
        this.infillPatternSize.SetIsLocked(x == VolumeSupportInfillType.Squares ||
                                           x == VolumeSupportInfillType.HoneyComb);
        
        this.chbDrainageHoles.SetIsLocked(x != VolumeSupportInfillType.Solid);
        this.drainageHoleDiameter.SetIsLocked(x != VolumeSupportInfillType.Solid);
        this.drainageHoleDiameterLabel.SetIsLocked(x != VolumeSupportInfillType.Solid);
        
        this.chbOuterWall.SetIsLocked(x != VolumeSupportInfillType.Solid
                                      && x != VolumeSupportInfillType.Hollow);
        this.outerWallThicknessLabel.SetIsLocked(x != VolumeSupportInfillType.Solid);
        this.outerWallThickness.SetIsLocked(x != VolumeSupportInfillType.Solid);
        
        this.chbChamferBottom.SetIsLocked(x == VolumeSupportInfillType.Solid);
        
        var y = this.volumeSupportTipTypeData.GetValue();

        this.verticalPartOffset.SetIsVisible(true);
        this.tipDiameter.SetIsLocked(y == VolumeSupportTipType.SphericalTips);
        this.tipDepth.SetIsLocked(y == VolumeSupportTipType.SphericalTips);
        this.tipBeamDiameterBottom.SetIsLocked(y == VolumeSupportTipType.SphericalTips);
        this.tipBeamDiameterTop.SetIsLocked(y == VolumeSupportTipType.SphericalTips);
        this.tipDistance.SetIsLocked(y == VolumeSupportTipType.SphericalTips);
        this.tipDiameterLabel.SetIsLocked(y == VolumeSupportTipType.SphericalTips);
        this.tipDepthLabel.SetIsLocked(y == VolumeSupportTipType.SphericalTips);
        this.tipBeamDiameterBottomLabel.SetIsLocked(y == VolumeSupportTipType.SphericalTips);
        this.tipBeamDiameterTopLabel.SetIsLocked(y == VolumeSupportTipType.SphericalTips);
        this.tipDistanceLabel.SetIsLocked(y == VolumeSupportTipType.SphericalTips);
        this.tipMaxSurfaceAngleLabel.SetIsLocked(y == VolumeSupportTipType.SphericalTips);
        this.tipMaxSurfaceAngle.SetIsLocked(y == VolumeSupportTipType.SphericalTips);
        
        this.wallTipDepthInput.SetIsLocked(y == VolumeSupportTipType.LineSupport);
        this.wallTipDistanceInput.SetIsLocked(y == VolumeSupportTipType.LineSupport 
                                              && volumeSupportInfillTypeData.GetValue() == VolumeSupportInfillType.Solid);
        this.wallTipThicknessBottomInput.SetIsLocked(y == VolumeSupportTipType.LineSupport);
        this.wallTipThicknessTopInput.SetIsLocked(y == VolumeSupportTipType.LineSupport);
        this.wallTipDepthLabel.SetIsLocked(y == VolumeSupportTipType.LineSupport);
        this.wallTipDistanceLabel.SetIsLocked(y == VolumeSupportTipType.LineSupport
                                              && volumeSupportInfillTypeData.GetValue() == VolumeSupportInfillType.Solid);
        this.wallTipThicknessBottomLabel.SetIsLocked(y == VolumeSupportTipType.LineSupport);
        this.wallTipThicknessTopLabel.SetIsLocked(y == VolumeSupportTipType.LineSupport);
        
        this.OnActiveChanged(PrintSession.GetModelCountCategory() > 0 && !PrintSession.IsCustomToolActive());
        
        isLoaded = false;
        MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions(true, false, false, true, false, true));
    }

    protected override void OnActiveChanged(bool active)
    {
        base.OnActiveChanged(active);
    }
    
    public override void Dispose()
    {
        base.Dispose();
        AppBootstrap.GetMainForm().Viewport.ClearRenderItems(true);
        AppBootstrap.GetMainForm().Viewport.ClearSelectionVisualisation();
        MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions());
    }

    #region ValueChangedHook

    private void Ddl_Placement_ValueChanged(object sender, EventArgs e)
    {
        UpdateEnums();
        this.ResetSelections();
        this.ElementValueChanged();
    }

    private void OuterWallThickness_ValueChanged(object sender, EventArgs e)
    {
        this.ElementValueChanged();
        this.RenderPreview();
    }

    private void DrainageHoles_SelectionChanged(object sender, EventArgs e)
    {
        this.ElementValueChanged();
    }

    private void Ddl_TipType_ValueChanged(object sender, EventArgs e)
    {
        UpdateEnums();
        this.ElementValueChanged();
    }

    private void InfillPatternSize_ValueChanged(object sender, EventArgs e)
    {
        this.RenderPreview();
    }
    
    #endregion

    #region Method

    private VolumeSupportSettings CreatePreview()
    {
        var data = new VolumeSupportSettings
        {
            DrainageHoleDiameter = this.drainageHoleDiameter.GetValue(),
            DrainageHoles = this.chbDrainageHoles.GetValue(),
            HorizontalOffset = this.horizontalOffset.GetValue(),
            InfillPatternSize = this.infillPatternSize.GetValue(),
            InfillType = this.volumeSupportInfillTypeData.GetValue(),
            InfillWallThickness = this.infillWallThickness.GetValue(),
            OuterWall = this.chbOuterWall.GetValue(),
            OuterWallThickness = this.outerWallThickness.GetValue(),
            
            SelectedFaces = this.faceList.GetItems().Select(f => f.GetIndex()).ToList(),
            
            VerticalPartOffset = this.verticalPartOffset.GetValue(),
            TipBeamDiameterTop = this.tipBeamDiameterTop.GetValue(),
            TipBeamDiameterBottom = this.tipBeamDiameterBottom.GetValue(),
            TipDepth = this.tipDepth.GetValue(),
            PlacementType = this.volumeSupportPlacementData.GetValue(),
            TipDiameter = this.tipDiameter.GetValue(),
            TipType = this.volumeSupportTipTypeData.GetValue(),
            
            SelectedPoints = this.pointList.GetItems().Select(p => p.anchor).ToList(),
            
            TipDistance = this.tipDistance.GetValue(),
            TipMaxSurfaceAngle = this.tipMaxSurfaceAngle.GetValue(),
            ChamferBottom = this.chbChamferBottom.GetValue(),
            WallTipDepth = this.wallTipDepthInput.GetValue(),
            WallTipDistance = this.wallTipDistanceInput.GetValue(),
            WallTipThicknessBottom = this.wallTipThicknessBottomInput.GetValue(),
            WallTipThicknessTop = this.wallTipThicknessTopInput.GetValue(),
        };

        if (this.faceList.GetItems().Count > 0)
        {
            StlModel tempSTLData = PrintSession.Models.FirstOrDefault((StlModel a) => a.Id.Equals(this.faceList.GetItems()[0].GetGroupId()));
            if (tempSTLData != null)
            {
                data.selectedObjects.Add(tempSTLData);
            }
        }
        else if (this.pointList.GetItems().Count > 0)
        {
            StlModel fstl = this.pointList.GetItems()[0].Owner;
            if (fstl != null)
            {
                data.selectedObjects.Add(fstl);
            }
        }
        else
        {    
            data.SelectedFaces = null;
            if (PrintSession.GetModelCountCategory() == 1)
            {
                data.selectedObjects = PrintSession.GetModelsForView();
            }
            else
            {
                data.selectedObjects = PrintSession.GetVisibleModels();
            }
        }
        
        return data;
    }

    #endregion

    #region Events

    private void FaceList_Validated(object sender, EventArgs e)
    {
        PrintSession.ActiveTool.ApplyChanges();
    }

    private void FaceList_Canceled(object sender, EventArgs e)
    {
        PrintSession.SetActiveTool(new EmptyPanel(), true);
        this.ElementValueChanged();
    }

    private void PointList_PickRequested(object sender, EventArgs e)
    {
        ActionMenuItem tool = new ActionMenuItem(ResourceStrings.GetText128(), this.OnPointSelectionCanceled, this.OnPointSelectionConfirmed);
        tool.SetIsBlocking(true);
        tool.SetIsOverlay(false);
        if (PrintSession.SetActiveTool(tool, false))
        {
            this.pointList.SetIsReadOnly(true);
            foreach (PickablePanel point in this.pointList.GetItems())
            {
                AppBootstrap.GetMainForm().Viewport.PointSelection.Add(point);
            }
            AppBootstrap.GetMainForm().Viewport.ClearRenderItems(true);
            this.OnActiveChanged(false);
        }
        this.ElementValueChanged();
    }

    private void PointList_Closed(object sender, EventArgs e)
    {
        this.ResetSelections();
    }

    private void PointList_Validated(object sender, EventArgs e)
    {
        PrintSession.ActiveTool.ApplyChanges();
    }

    private void PropertyListView_ValueChanged(object sender, EventArgs e)
    {
        if (isLoaded)
        {
            return;
        }
            
        GlHelper.RefreshTimers();
            
        MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions());
    }

    #endregion
}

#endif
