/*
 * Converts selected slice-curve objects into meshes as background work. Execute parses parameters
 * into a ReductionSettings and passes it to StartConversion. StartConversion stores the settings
 * in a field and installs a CallbackTask overlay that wraps ProcessCurves. ProcessCurves later
 * reads back both that field and the overlay, so it must run only after StartConversion and
 * through that overlay. All resulting additions and removals are gathered in one composite and
 * executed on the active document in a single call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

[MenuItem(CommandCategory.SliceCurves, "\r\n        With this command you can convert an object consisting of slice curves to a mesh. You will loose some accuracy compared to the original mesh. \r\n\r\n", 0)]
internal sealed class SliceToMeshCommand : DocumentBase
{
    /// <summary>
    /// Carries the settings from StartConversion to ProcessCurves; each StartConversion call
    /// overwrites it.
    /// </summary>
    private ReductionSettings settings;


    public SliceToMeshCommand()
        : base(StringPool.GetString(313781809))
    {
        SetTag(StringPool.GetString(313712085));
        SetDescription(StringPool.GetString(313712061));
        DefaultHeight = 1186;
        SetCategory(ResourceStrings.LocalizedString1292());
        SetItemType(typeof(LinesAndTriangleDrawing));
        SetVisible(false);
    }
    [System.Runtime.CompilerServices.SpecialName]
    public override string GetToolName()
    {
        return ResourceStrings.LocalizedString1302() + this.GetTenantLabel();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override string GetToolDescription()
    {
        return ResourceStrings.LocalizedString1312() + this.GetTenantLabelNormalized();
    }

    public override bool IsSupported()
    {
        // The two listed white labels are always allowed; every other build needs a paid license.
        if (UiTheme.GetWhiteLabel() == MiteZa.WhiteLabel.Eldera || UiTheme.GetWhiteLabel() == MiteZa.WhiteLabel.ElderaLTE)
        {
            return true;
        }
        return this.HasPaidLicense();
    }

    protected override void OnChanged(System.EventArgs e)
    {
        base.OnChanged(e);

        // Only when the exposure settings page is the main form's active tool type is a new page
        // built on the opened resource document and attached.
        if (AppBootstrap.GetMainForm().IsActiveToolType<ExposureSettingsPage>())
        {
            Document dialogSettings = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313601356), false);
            ExposureSettingsPage currentConfigurationPage = new ExposureSettingsPage(dialogSettings);
            this.Attach(currentConfigurationPage, dialogSettings);
        }
    }

    public CommandResult StartConversion(ProgressCallback progress, CompletionCallback completion, ReductionSettings settings)
    {
        this.settings = settings;
        PrintSession.SetActiveOverlay(new CallbackTask(completion, progress, new Action(this.ProcessCurves)));


        // The overlay is installed before SetActive(false) is called on it, and the method returns
        // at once without waiting for the conversion to finish.
        PrintSession.GetActiveOverlay().SetActive(false);
        return CommandResult.BackgroundWorkStarted;
    }

    public override CommandResult Execute(params string[] parameters)
    {
        var settings = new ReductionSettings();
        if (!settings.ValidateFilters(parameters))
        {
            return CommandResult.InvalidArguments;
        }
        return this.StartConversion(null, null, settings);
    }

    public override void Persist()
    {
        // Describes a fresh ReductionSettings, so the written line lists default values, not those
        // of the last conversion.
        ReductionSettings parameters = new ReductionSettings();
        AppBootstrap.WriteHeadlessLine(this.Title().Replace(StringPool.GetString(313782613), string.Empty) + StringPool.GetString(313760837) + parameters.DescribeProperties());
    }

    public void ProcessCurves()
    {
        MiteZa.objects.StlModel sliceAssembly = default(MiteZa.objects.StlModel);
        CompositeNode undoRedoPackage = new CompositeNode();

        CallbackTask cmd = (CallbackTask)PrintSession.GetActiveOverlay();

        // An empty selection is reported through Style with true and a message, and nothing is
        // converted.
        if (this.settings.selectedObjects.Count == 0)
        {
            cmd.Style?.Invoke(true, null, ResourceStrings.ResourceText241());
            return;
        }

        foreach (var mesh in this.settings.selectedObjects)
        {
            // IsBusy acts as the stop signal here: once it reports true, the remaining objects are
            // skipped.
            if (PrintSession.GetActiveOverlay().IsBusy())
            {
                break;
            }
            sliceAssembly = mesh;
            // Only objects with exactly one child, where that child is a GeometryLayer2, are
            // converted; all others are skipped silently.
            if (sliceAssembly.GetChildren().Count == 1 && sliceAssembly.GetChildren().First() is GeometryLayer2)
            {
                var width = this.settings.XyResolution;
                var sliceMesh = (GeometryLayer2)sliceAssembly.GetChildren().First();
                var lowerConverter = new ContourMesher(sliceAssembly.Name, sliceMesh, true, width, true);

                lowerConverter.Build();
                FoldableMesh lowerVertices = lowerConverter.CreateMesh();
                lowerVertices.ApplyTransformState(sliceMesh.GetDisplayedTransform(false));



                if (this.settings.ReduceMesh)
                {
                    var rightClickService = new MeshOptimizer(null, null, new List<MiteZa.objects.StlModel>(), this.settings.ReducePercent, true);
                    lowerVertices = rightClickService.OptimizeMesh(lowerVertices, this.settings.ReducePercent, true, new Func<bool>(PrintSession.GetActiveOverlay().IsBusy));
                }

                var convertedMesh = new MiteZa.objects.StlModel(sliceAssembly.Name + StringPool.GetString(313601335));
                convertedMesh.GetChildren().Add(lowerVertices);
                undoRedoPackage.Add(new SelectedStlItem(convertedMesh));
                // Unless KeepSliceCurves is set, the source object also gets a StoreItemCommand in
                // the same composite as its replacement.
                if (!this.settings.KeepSliceCurves)
                {
                    undoRedoPackage.Add(new StoreItemCommand(sliceAssembly));
                }
            }
        }
        // If the run was stopped, nothing is committed, even for objects already converted, so the
        // document is left unchanged.
        if (undoRedoPackage.HasChildren() && !PrintSession.GetActiveOverlay().IsBusy())
        {
            PrintSession.ActiveDocument.Execute(undoRedoPackage, false);
        }
        cmd.Style?.Invoke(false, null, null);
    }
}
