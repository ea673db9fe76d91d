/*
 * Static registry that creates one instance of each of 22 component types, keeps each in its own
 * field and in the shared Components list, and compiles them. ResetAll is the entry point: it
 * calls UseProgram on the existing components, empties the list and rebuilds everything, including
 * the one-entry default profile and label lists. Every getter returns null until that rebuild has
 * run. AnyComponentReady scans the list for compile messages, and ClearCache unbinds the current
 * GL program.
 */
using System.Collections.Generic;

internal static class ServiceLocator
{
    /// <summary>
    /// Filled only by InitializeComponents, in creation order; AnyComponentReady and ResetAll both
    /// iterate it.
    /// </summary>
    public static List<ShaderProgram2> Components = new List<ShaderProgram2>();
    /// <summary>
    /// Each of these two lists holds exactly one entry after initialization, because each is
    /// cleared before its entry is added.
    /// </summary>
    public static List<ProfileEntry> DefaultProfiles = new List<ProfileEntry>();
    public static List<LabelEntry> DefaultLabels = new List<LabelEntry>();
    /// <summary>
    /// Each field holds the instance last given to its setter. The setters do not touch Components,
    /// so replacing an instance through a setter leaves the earlier one in the list.
    /// </summary>
    private static LayerRenderer _fileManager;
    private static ChartViewport _printerManager;
    private static StrokeWidthTool _profileManager;
    private static OutsideTableWarningPanel _cameraManager;
    private static ProgressDialog _toolManager;
    private static ToolPanel _layoutManager;
    private static PickSupportTool _previewManager;
    private static OptionsPage _slicerManager;
    private static LayoutRecorder _exportManager;
    private static OrientationTool2 _materialManager;
    private static TransformPanel _sceneManager;
    private static ExposureController _undoManager;
    private static ViewStateSnapshot _selectionManager;
    private static PointPairRecorder _inputManager;
    private static ViewportUniformPass _renderManager;
    private static LinePlacementTool _viewManager;
    private static ViewportPreferences _historyManager;
    private static MeshViewController _loggingManager;
    private static SnapTool _dialogManager;
    private static ViewportPanel _networkManager;
    private static ExportCommand _settingsManager;
    private static PlacementTool _updateManager;

    public static LayerRenderer GetFileManager()
    {
        return _fileManager;
    }

    public static void SetFileManager(LayerRenderer value)
    {
        _fileManager = value;
    }

    public static ChartViewport GetPrinterManager()
    {
        return _printerManager;
    }

    public static void SetPrinterManager(ChartViewport value)
    {
        _printerManager = value;
    }

    public static StrokeWidthTool GetProfileManager()
    {
        return _profileManager;
    }

    public static void SetProfileManager(StrokeWidthTool value)
    {
        _profileManager = value;
    }

    public static OutsideTableWarningPanel GetCameraManager()
    {
        return _cameraManager;
    }

    public static void SetCameraManager(OutsideTableWarningPanel value)
    {
        _cameraManager = value;
    }

    public static ProgressDialog GetToolManager()
    {
        return _toolManager;
    }

    public static void SetToolManager(ProgressDialog value)
    {
        _toolManager = value;
    }

    public static ToolPanel GetLayoutManager()
    {
        return _layoutManager;
    }

    public static void SetLayoutManager(ToolPanel value)
    {
        _layoutManager = value;
    }

    public static PickSupportTool GetPreviewManager()
    {
        return _previewManager;
    }

    public static void SetPreviewManager(PickSupportTool value)
    {
        _previewManager = value;
    }

    public static OptionsPage GetSlicerManager()
    {
        return _slicerManager;
    }

    public static void SetSlicerManager(OptionsPage value)
    {
        _slicerManager = value;
    }

    public static LayoutRecorder GetExportManager()
    {
        return _exportManager;
    }

    public static void SetExportManager(LayoutRecorder value)
    {
        _exportManager = value;
    }

    public static OrientationTool2 GetMaterialManager()
    {
        return _materialManager;
    }

    public static void SetMaterialManager(OrientationTool2 value)
    {
        _materialManager = value;
    }

    public static TransformPanel GetSceneManager()
    {
        return _sceneManager;
    }

    public static void SetSceneManager(TransformPanel value)
    {
        _sceneManager = value;
    }

    public static ExposureController GetUndoManager()
    {
        return _undoManager;
    }

    public static void SetUndoManager(ExposureController value)
    {
        _undoManager = value;
    }

    public static ViewStateSnapshot GetSelectionManager()
    {
        return _selectionManager;
    }

    public static void SetSelectionManager(ViewStateSnapshot value)
    {
        _selectionManager = value;
    }

    public static PointPairRecorder GetInputManager()
    {
        return _inputManager;
    }

    public static void SetInputManager(PointPairRecorder value)
    {
        _inputManager = value;
    }

    public static ViewportUniformPass GetRenderManager()
    {
        return _renderManager;
    }

    public static void SetRenderManager(ViewportUniformPass value)
    {
        _renderManager = value;
    }

    public static LinePlacementTool GetViewManager()
    {
        return _viewManager;
    }

    public static void SetViewManager(LinePlacementTool value)
    {
        _viewManager = value;
    }

    public static ViewportPreferences GetHistoryManager()
    {
        return _historyManager;
    }

    public static void SetHistoryManager(ViewportPreferences value)
    {
        _historyManager = value;
    }

    public static MeshViewController GetLoggingManager()
    {
        return _loggingManager;
    }

    public static void SetLoggingManager(MeshViewController value)
    {
        _loggingManager = value;
    }

    public static SnapTool GetDialogManager()
    {
        return _dialogManager;
    }

    public static void SetDialogManager(SnapTool value)
    {
        _dialogManager = value;
    }

    public static ViewportPanel GetNetworkManager()
    {
        return _networkManager;
    }

    public static void SetNetworkManager(ViewportPanel value)
    {
        _networkManager = value;
    }

    public static ExportCommand GetSettingsManager()
    {
        return _settingsManager;
    }

    public static void SetSettingsManager(ExportCommand value)
    {
        _settingsManager = value;
    }

    public static PlacementTool GetUpdateManager()
    {
        return _updateManager;
    }

    public static void SetUpdateManager(PlacementTool value)
    {
        _updateManager = value;
    }

    /// <summary>
    /// Returns true at the first component whose HasCompileMessages is true, and false when none
    /// is, including when the list is empty.
    /// </summary>
    public static bool AnyComponentReady()
    {
        foreach (var t in Components)
        {
            if (t.HasCompileMessages())
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Each existing component has UseProgram called on it before the list is emptied; on the first
    /// call the list is empty, so only the initialization runs.
    /// </summary>
    public static void ResetAll()
    {
        if (Components.Count > 0)
        {
            foreach (var t in Components)
            {
                t.UseProgram();
            }
        }

        // Clearing first keeps earlier instances out of the list, so after every reset it holds
        // only the 22 new components.
        Components.Clear();
        InitializeComponents();
    }

    /// <summary>
    /// Passing 0 to glUseProgram leaves no shader program bound.
    /// </summary>
    public static void ClearCache()
    {
        AppBootstrap.GetDeviceService().GlUseProgram(0);
    }

    private static void InitializeProfiles()
    {
        DefaultProfiles.Clear();
        ProfileEntry profile = new ProfileEntry();
        profile.PluginPath = StringPool.GetString(313760126);
        profile.Compiled = StringPool.GetString(313760103);
        DefaultProfiles.Add(profile);
    }

    private static void InitializeLabels()
    {
        DefaultLabels.Clear();
        LabelEntry label = new LabelEntry();
        label.PluginName = StringPool.GetString(313760502);
        label.TabInsideSliceSetup = StringPool.GetString(313760468);
        DefaultLabels.Add(label);
    }

    /// <summary>
    /// Each component is created, stored through its setter and then read back through its getter
    /// into the list, so the field and the list entry are the same instance.
    /// </summary>
    private static void InitializeComponents()
    {
        InitializeProfiles();
        InitializeLabels();
        SetFileManager(new LayerRenderer());
        Components.Add(GetFileManager());
        SetPrinterManager(new ChartViewport());
        Components.Add(GetPrinterManager());
        SetProfileManager(new StrokeWidthTool());
        Components.Add(GetProfileManager());
        SetPreviewManager(new PickSupportTool());
        Components.Add(GetPreviewManager());
        SetSlicerManager(new OptionsPage());
        Components.Add(GetSlicerManager());
        SetCameraManager(new OutsideTableWarningPanel());
        Components.Add(GetCameraManager());
        SetToolManager(new ProgressDialog());
        Components.Add(GetToolManager());
        SetExportManager(new LayoutRecorder());
        Components.Add(GetExportManager());
        SetMaterialManager(new OrientationTool2());
        Components.Add(GetMaterialManager());
        SetSceneManager(new TransformPanel());
        Components.Add(GetSceneManager());
        SetLayoutManager(new ToolPanel());
        Components.Add(GetLayoutManager());
        SetSelectionManager(new ViewStateSnapshot());
        Components.Add(GetSelectionManager());
        SetRenderManager(new ViewportUniformPass());
        Components.Add(GetRenderManager());
        SetLoggingManager(new MeshViewController());
        Components.Add(GetLoggingManager());
        SetUndoManager(new ExposureController());
        Components.Add(GetUndoManager());
        SetInputManager(new PointPairRecorder());
        Components.Add(GetInputManager());
        SetViewManager(new LinePlacementTool());
        Components.Add(GetViewManager());
        SetHistoryManager(new ViewportPreferences());
        Components.Add(GetHistoryManager());
        SetDialogManager(new SnapTool());
        Components.Add(GetDialogManager());
        SetNetworkManager(new ViewportPanel());
        Components.Add(GetNetworkManager());
        SetSettingsManager(new ExportCommand());
        Components.Add(GetSettingsManager());
        SetUpdateManager(new PlacementTool());
        Components.Add(GetUpdateManager());
        // Components are compiled in the order they were added above.
        foreach (ShaderProgram2 t in Components)
        {
            t.Compile();
            t.HasCompileMessages();
        }
    }
}
