/*
 * Shows a panel of nine mesh-issue counts, each with a toggle icon that switches a matching
 * display flag in PrintSession. The constructor builds the controls, subscribes to selection
 * changes, and fills the counts. RefreshPanel sums per-mesh collections over the child meshes of
 * every model in view. The secondary control starts a MeshProcessingTask as the active overlay, or
 * cancels it if one is running. The task's completion writes its message on the main thread.
 * Dispose clears all nine display flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.objects;

internal sealed class MeshCheckPanel : ProgressDialogBase
{
    private Label2 group;

    private GridLayout grid;

    /// <summary>
    /// One text item per issue row; RefreshPanel writes its total into the item's title.
    /// </summary>
    private TextBox2 nakedEdgesText;

    private TextBox2 planarHolesText;

    private TextBox2 nonPlanarHolesText;

    private TextBox2 nonManifoldEdgesText;

    private TextBox2 intersectingFacesText;

    private TextBox2 invertedNormalsText;

    private TextBox2 degenerateFacesText;

    private TextBox2 duplicateFacesText;

    private TextBox2 disjointPartsText;

    /// <summary>
    /// RefreshPanel runs after Initialize and the subscription, so the counts show without waiting
    /// for a selection change.
    /// </summary>
    public MeshCheckPanel(Document document)
        : base(document, ResourceStrings.ResourceString115(), typeof(CanvasPage))
    {
        Initialize();
        // The subscription is keyed by GetInstanceId, tying it to this panel instance.
        MessageBus.GetInstance().Subscribe<SelectionChangedMessage>(OnSelectionChanged, GetInstanceId());
        RefreshPanel();
    }

    protected override void CreateControls()
    {
        InitializeControls(true);
        group = AppBootstrap.ViewRegistry.CreateGroupItem(ResourceStrings.ResourceString115());
        grid = AppBootstrap.ViewRegistry.CreateMultiGroupItem();
        // Each text item gets a fresh GUID as its identifier, so no two items share one. Its title
        // starts empty until RefreshPanel sets it.
        nakedEdgesText = AppBootstrap.ViewRegistry.CreateTextItem(Guid.NewGuid().ToString(), string.Empty);
        nakedEdgesText.SetNote(ResourceStrings.ResourceText200());
        planarHolesText = AppBootstrap.ViewRegistry.CreateTextItem(Guid.NewGuid().ToString(), string.Empty);
        planarHolesText.SetNote(ResourceStrings.ResourceString313703489());
        nonPlanarHolesText = AppBootstrap.ViewRegistry.CreateTextItem(Guid.NewGuid().ToString(), string.Empty);
        nonPlanarHolesText.SetNote(ResourceStrings.ResourceText259());
        nonManifoldEdgesText = AppBootstrap.ViewRegistry.CreateTextItem(Guid.NewGuid().ToString(), string.Empty);
        nonManifoldEdgesText.SetNote(ResourceStrings.ResourceText257());
        intersectingFacesText = AppBootstrap.ViewRegistry.CreateTextItem(Guid.NewGuid().ToString(), string.Empty);
        intersectingFacesText.SetNote(ResourceStrings.LocalizedString239());
        invertedNormalsText = AppBootstrap.ViewRegistry.CreateTextItem(Guid.NewGuid().ToString(), string.Empty);
        invertedNormalsText.SetNote(ResourceStrings.LocalizedString246());
        degenerateFacesText = AppBootstrap.ViewRegistry.CreateTextItem(Guid.NewGuid().ToString(), string.Empty);
        degenerateFacesText.SetNote(ResourceStrings.ResourceString080());
        duplicateFacesText = AppBootstrap.ViewRegistry.CreateTextItem(Guid.NewGuid().ToString(), string.Empty);
        duplicateFacesText.SetNote(ResourceStrings.ResourceString183());
        disjointPartsText = AppBootstrap.ViewRegistry.CreateTextItem(Guid.NewGuid().ToString(), string.Empty);
        disjointPartsText.SetNote(ResourceStrings.ResourceString139());
        // Each row has four cells in this column order: a leading icon, the issue label, the count
        // text item and the toggle icon. The widths are 30, 70, 30 and 30.
        grid.AddColumn(4, true, 30f);
        grid.AddColumn(4, false, 70f);
        grid.AddColumn(4, false, 30f);
        grid.AddColumn(4, true, 30f);
        // The last image in each row starts with the GradientSample icon and carries its MeshIssue
        // as tag, with OnToggleClicked as handler. The tag is how one handler serves all nine
        // rows.
        grid.AddRow(AppBootstrap.ViewRegistry.CreateImageItem(16, 16, IconCache.GetIcon(typeof(TrianglePathSampleA))), AppBootstrap.ViewRegistry.CreateFolderItem(ResourceStrings.ResourceText199()), nakedEdgesText, AppBootstrap.ViewRegistry.CreateImageItem(16, 16, IconCache.GetIcon(typeof(GradientSample)), OnToggleClicked, MeshIssue.NakedEdge));
        grid.AddRow(AppBootstrap.ViewRegistry.CreateImageItem(16, 16, IconCache.GetIcon(typeof(ArrangeDemoScene))), AppBootstrap.ViewRegistry.CreateFolderItem(ResourceStrings.ResourceString313703507()), planarHolesText, AppBootstrap.ViewRegistry.CreateImageItem(16, 16, IconCache.GetIcon(typeof(GradientSample)), OnToggleClicked, MeshIssue.PlanarHole));
        grid.AddRow(AppBootstrap.ViewRegistry.CreateImageItem(16, 16, IconCache.GetIcon(typeof(ArrangeDemoScene))), AppBootstrap.ViewRegistry.CreateFolderItem(ResourceStrings.ResourceText258()), nonPlanarHolesText, AppBootstrap.ViewRegistry.CreateImageItem(16, 16, IconCache.GetIcon(typeof(GradientSample)), OnToggleClicked, MeshIssue.NonPlanarHole));
        grid.AddRow(AppBootstrap.ViewRegistry.CreateImageItem(16, 16, IconCache.GetIcon(typeof(TriangleSet))), AppBootstrap.ViewRegistry.CreateFolderItem(ResourceStrings.ResourceText256()), nonManifoldEdgesText, AppBootstrap.ViewRegistry.CreateImageItem(16, 16, IconCache.GetIcon(typeof(GradientSample)), OnToggleClicked, MeshIssue.NonManifoldEdge));
        grid.AddRow(AppBootstrap.ViewRegistry.CreateImageItem(16, 16, IconCache.GetIcon(typeof(IntersectingFacesIcon))), AppBootstrap.ViewRegistry.CreateFolderItem(ResourceStrings.LocalizedString238()), intersectingFacesText, AppBootstrap.ViewRegistry.CreateImageItem(16, 16, IconCache.GetIcon(typeof(GradientSample)), OnToggleClicked, MeshIssue.IntersectingFace));
        grid.AddRow(AppBootstrap.ViewRegistry.CreateImageItem(16, 16, IconCache.GetIcon(typeof(CurvedStrokeDrawing))), AppBootstrap.ViewRegistry.CreateFolderItem(ResourceStrings.LocalizedString245()), invertedNormalsText, AppBootstrap.ViewRegistry.CreateImageItem(16, 16, IconCache.GetIcon(typeof(GradientSample)), OnToggleClicked, MeshIssue.InvertedNormal));
        grid.AddRow(AppBootstrap.ViewRegistry.CreateImageItem(16, 16, IconCache.GetIcon(typeof(TriangleSampleTemplate))), AppBootstrap.ViewRegistry.CreateFolderItem(ResourceStrings.ResourceString079()), degenerateFacesText, AppBootstrap.ViewRegistry.CreateImageItem(16, 16, IconCache.GetIcon(typeof(GradientSample)), OnToggleClicked, MeshIssue.DegenerateFace));
        grid.AddRow(AppBootstrap.ViewRegistry.CreateImageItem(16, 16, IconCache.GetIcon(typeof(TrianglePairSample))), AppBootstrap.ViewRegistry.CreateFolderItem(ResourceStrings.ResourceString182()), duplicateFacesText, AppBootstrap.ViewRegistry.CreateImageItem(16, 16, IconCache.GetIcon(typeof(GradientSample)), OnToggleClicked, MeshIssue.DuplicateFace));
        grid.AddRow(AppBootstrap.ViewRegistry.CreateImageItem(16, 16, IconCache.GetIcon(typeof(TwinArcsShape))), AppBootstrap.ViewRegistry.CreateFolderItem(ResourceStrings.ResourceString138()), disjointPartsText, AppBootstrap.ViewRegistry.CreateImageItem(16, 16, IconCache.GetIcon(typeof(GradientSample)), OnToggleClicked, MeshIssue.DisjointParts));
        group.AddChild(grid);
        // The group holding the grid is added together with layout, a member of the base class.
        source.AddItems(new INamedObject[] { group, layout });
    }

    /// <summary>
    /// Reads the MeshIssue tag of the clicked image and flips the matching PrintSession flag. flag
    /// then holds the new value, which picks the icon below. A tag outside the nine values toggles
    /// nothing and leaves flag false.
    /// </summary>
    private void OnToggleClicked(object sender, EventArgs e)
    {
        ImageView imageView = (ImageView)sender;
        MeshIssue issue = (MeshIssue)imageView.GetTag();
        bool flag = false;
        if (issue == MeshIssue.NakedEdge)
        {
            PrintSession.ShowNakedEdges = !PrintSession.ShowNakedEdges;
            flag = PrintSession.ShowNakedEdges;
        }
        else if (issue == MeshIssue.PlanarHole)
        {
            PrintSession.ShowPlanarHoles = !PrintSession.ShowPlanarHoles;
            flag = PrintSession.ShowPlanarHoles;
        }
        else if (issue == MeshIssue.NonPlanarHole)
        {
            PrintSession.ShowNonPlanarHoles = !PrintSession.ShowNonPlanarHoles;
            flag = PrintSession.ShowNonPlanarHoles;
        }
        else if (issue == MeshIssue.NonManifoldEdge)
        {
            PrintSession.ShowNonManifoldEdges = !PrintSession.ShowNonManifoldEdges;
            flag = PrintSession.ShowNonManifoldEdges;
        }
        else if (issue == MeshIssue.IntersectingFace)
        {
            PrintSession.ShowIntersectingFaces = !PrintSession.ShowIntersectingFaces;
            flag = PrintSession.ShowIntersectingFaces;
        }
        else if (issue == MeshIssue.InvertedNormal)
        {
            PrintSession.ShowInvertedNormals = !PrintSession.ShowInvertedNormals;
            flag = PrintSession.ShowInvertedNormals;
        }
        else if (issue == MeshIssue.DegenerateFace)
        {
            PrintSession.ShowDegenerateFaces = !PrintSession.ShowDegenerateFaces;
            flag = PrintSession.ShowDegenerateFaces;
        }
        else if (issue == MeshIssue.DuplicateFace)
        {
            PrintSession.ShowDuplicateFaces = !PrintSession.ShowDuplicateFaces;
            flag = PrintSession.ShowDuplicateFaces;
        }
        else if (issue == MeshIssue.DisjointParts)
        {
            PrintSession.ShowDisjointParts = !PrintSession.ShowDisjointParts;
            flag = PrintSession.ShowDisjointParts;
        }

        // RingIcon marks a flag that is now on; GradientSample, the starting icon, marks one that
        // is off.
        if (flag)
        {
            imageView.SetImage(IconCache.GetIcon(typeof(RingIcon)));
        }
        else
        {
            imageView.SetImage(IconCache.GetIcon(typeof(GradientSample)));
        }

        // Published on every click, so subscribers learn of the change whichever flag moved.
        MessageBus.GetInstance().Publish(new ToggleOptions());
    }

    /// <summary>
    /// While no task runs, this creates a MeshProcessingTask over the models in view and stores it
    /// as the active overlay. ReportProgress and OnTaskFinished are its callbacks. The panel then
    /// switches to its running state. Otherwise the click cancels the current task.
    /// </summary>
    protected override void OnSecondaryChanged(object sender, EventArgs e)
    {
        if (!isRunning)
        {
            PrintSession.SetActiveOverlay(new MeshProcessingTask(new ProgressCallback(ReportProgress), new ExportContext(OnTaskFinished), PrintSession.GetModelsForView()));
            ShowRunningState();
            // SetActive(false) is applied to the overlay just stored, after ShowRunningState.
            PrintSession.GetActiveOverlay().SetActive(false);
        }
        else
        {
            CancelCurrentTask();
        }
    }

    /// <summary>
    /// The message is copied into a local that the delegate captures. Writing to the overlay and
    /// calling FinishWithMessage both happen inside InvokeOnMain.
    /// </summary>
    private void OnTaskFinished(bool success, string message)
    {
        string txt = message;
        SelectionHelper.InvokeOnMain(delegate
        {
            // Expects the active overlay to still be set when the delegate runs.
            PrintSession.GetActiveOverlay().WriteLine(txt);
            FinishWithMessage(null);
        });
    }

    /// <summary>
    /// Any selection change triggers a full recount.
    /// </summary>
    private void OnSelectionChanged(SelectionChangedMessage message)
    {
        RefreshPanel();
    }

    protected override void RefreshPanel()
    {
        // While any overlay is active, nothing here changes, not even the secondary control's
        // visibility.
        if (PrintSession.GetActiveOverlay() != null)
        {
            return;
        }

        // isLoaded is true only between here and the two exits below, and is reset on both.
        isLoaded = true;
        // The secondary control is shown only when the model count category is above zero. This is
        // set before the enabled check, so it updates even when the counts are not.
        secondaryControl.SetIsVisible(PrintSession.GetModelCountCategory() > 0);
        if (!source.Enabled)
        {
            isLoaded = false;
            return;
        }

        List<StlModel> models = PrintSession.GetModelsForView();
        // Counts come from the child meshes of each model in view, flattened into one list.
        List<FoldableMesh> list = models.SelectMany((StlModel model) => model.GetChildren()).ToList();
        int num4 = 0;
        int num5 = 0;
        int num6 = 0;
        int num7 = 0;
        int num8 = 0;
        int num9 = 0;
        int num10 = 0;
        int num11 = 0;
        int num12 = 0;
        foreach (FoldableMesh item in list)
        {
            // A null collection adds nothing, so a mesh without it counts as zero for that row.
            if (item.openEdges != null)
            {
                num4 += item.openEdges.Count;
            }

            if (item.boundaryLoops != null)
            {
                num5 += item.boundaryLoops.Count;
            }

            if (item.holeLoops != null)
            {
                num6 += item.holeLoops.Count;
            }

            if (item.nonManifoldEdges != null)
            {
                num7 += item.nonManifoldEdges.Count;
            }

            if (item.intersectingPairs != null)
            {
                num8 += item.intersectingPairs.Count;
            }

            if (item.highlightedFaces != null)
            {
                num9 += item.highlightedFaces.Count;
            }

            if (item.degenerateFaces != null)
            {
                num10 += item.degenerateFaces.Count;
            }

            if (item.invertedFaces != null)
            {
                num11 += item.invertedFaces.Count;
            }

            // pickedFace adds its value rather than a count. Example: two meshes holding 2 and no
            // value give a total of 2.
            if (item.pickedFace.HasValue)
            {
                num12 += item.pickedFace.Value;
            }
        }

        // Every total is written, zeros included, so the numbers from an earlier refresh are
        // always replaced.
        nakedEdgesText.SetTitle(num4.ToString());
        planarHolesText.SetTitle(num5.ToString());
        nonPlanarHolesText.SetTitle(num6.ToString());
        nonManifoldEdgesText.SetTitle(num7.ToString());
        intersectingFacesText.SetTitle(num8.ToString());
        invertedNormalsText.SetTitle(num9.ToString());
        degenerateFacesText.SetTitle(num10.ToString());
        duplicateFacesText.SetTitle(num11.ToString());
        disjointPartsText.SetTitle(num12.ToString());
        isLoaded = false;
    }

    /// <summary>
    /// After base disposal, all nine PrintSession display flags toggled by this panel are set back
    /// to false.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        PrintSession.ShowNakedEdges = false;
        PrintSession.ShowPlanarHoles = false;
        PrintSession.ShowNonManifoldEdges = false;
        PrintSession.ShowIntersectingFaces = false;
        PrintSession.ShowInvertedNormals = false;
        PrintSession.ShowDegenerateFaces = false;
        PrintSession.ShowDuplicateFaces = false;
        PrintSession.ShowDisjointParts = false;
        PrintSession.ShowNonPlanarHoles = false;
    }

    protected override void OnActiveChanged(bool active)
    {
        base.OnActiveChanged(active);
        // The group's visibility follows the panel's active state.
        group.SetIsVisible(active);
    }
}
