/*
 * Holds a side panel that edits the settings of attached objects, a routine that closes a mesh's
 * open boundary loops with new faces, a small glyph drawing, and a group that redoes or undoes a
 * set of draw items. The panel keeps one SettingsRenderer at a time, which LoadSettings rebuilds
 * whenever the settings type changes. It reacts to profile, model and selection messages from
 * MessageBus by reloading values and refreshing its title and buttons. Edits raised by the
 * renderer are published as SettingsChangedMessage and, when the app settings ask for it, written
 * back to the current support profile. BuildMesh groups boundary loops by fitted plane,
 * triangulates each group in that plane's frame, maps the triangles back, and appends the mesh's
 * own triangles.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using SkiaSharp;
using MiteZa.objects;

/// <summary>
/// Panel that shows a SettingsRenderer for one attached-object settings type above a row of
/// buttons. Depending on applyToAll, the secondary button either writes the settings to every
/// matching object or applies the active tool's changes.
/// </summary>
sealed class AttachedObjectPanel2 : ComponentBase
{
    /// <summary>
    /// Container that holds only the current renderer's view; LoadSettings clears and refills it.
    /// </summary>
    private ChartSeries settingsPanel;
    /// <summary>
    /// Replaced and disposed on each LoadSettings call; its changed event drives OnRendererChanged.
    /// </summary>
    private SettingsRenderer renderer;
    private IFileEntry profileEditEntry;
    private IFileEntry profileEntry;
    private IFileEntry reloadEntry;
    /// <summary>
    /// Fixed at construction as the inverse of mInitialRun. It picks the branch that RefreshView
    /// and OnSecondaryChanged take, and whether selection messages are subscribed.
    /// </summary>
    private bool applyToAll;
    /// <summary>
    /// True while values are pushed into the renderer from settings or the profile. During that
    /// time OnRendererChanged ignores the resulting change events instead of saving and publishing
    /// them.
    /// </summary>
    private bool isLoading;
    /// <summary>
    /// Built from the settings label in LoadSettings and appended to the panel name in RefreshView.
    /// </summary>
    private string titleSuffix;
    /// <summary>
    /// Static, so every panel instance shares it. It is set only around the import in
    /// OnGlobalChange, and while it is true OnProfileChanged skips reloading the renderer from the
    /// profile.
    /// </summary>
    private static bool isImportingProfile;

    /// <summary>
    /// mInitialRun is set by the tools that place new objects: the secondary button then applies
    /// the active tool. The edit tool passes false, and the panel follows the selection and
    /// writes the settings to every matching object.
    /// </summary>
    public AttachedObjectPanel2(Document document, bool mInitialRun, FAttachedObjectSettings settings)
        : base(document, settings.GetLabel(), settings.GetType())
    {
        applyToAll = !mInitialRun;
        settingsPanel = AppBootstrap.ViewRegistry.CreateChartSeries();
        profileEditEntry = AppBootstrap.ViewRegistry.CreateButton((sender, e) =>
        {
            // Saves the panel's settings into the current support profile before handing the click
            // on to PrintSession's profile editor.
            SaveProfile();
            PrintSession.OnEditSupportProfile(sender, e);
        }, string.Empty, null, null);
        profileEntry = AppBootstrap.ViewRegistry.CreateButton(OnGlobalChange, string.Empty, null, null);
        // Created without a click handler; OnInitialized hooks its name-changed event to
        // OnSettingsUpdated instead.
        reloadEntry = AppBootstrap.ViewRegistry.CreateButton(null, string.Empty, null, null);
        Initialize();
        // Runs before the subscriptions and the first RefreshView, so renderer and titleSuffix are
        // already set when the handlers and the refresh use them.
        LoadSettings(settings);
        MessageBus.GetInstance().Subscribe<ProfileChangedMessage>(OnProfileChanged, GetInstanceId());
        MessageBus.GetInstance().Subscribe<ModelsChangedMessage>(OnModelsChanged, GetInstanceId());
        // Selection tracking is only needed in apply-to-all mode, where the panel follows the
        // settings of the selected objects.
        if (applyToAll)
        {
            MessageBus.GetInstance().Subscribe<SelectionChangedMessage>(OnSelectionChanged, GetInstanceId());
        }
        RefreshView();
    }

    protected override void CreateControls()
    {
        profileEditEntry.SetNote(ResourceStrings.ResourceString313701326());
        profileEntry.SetNote(ResourceStrings.ResourceString313701132());
        // The edit button is visible only while the session allows editing the support profile;
        // OnProfileChanged repeats both visibility updates.
        profileEditEntry.SetIsVisible(PrintSession.CanEditSupportProfile());
        profileEntry.SetIsVisible(true);
        reloadEntry.SetNote(ResourceStrings.ResourceString313702072());
        layout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
        secondaryControl = AppBootstrap.ViewRegistry.CreateFileEntry(OnSecondaryChanged, ResourceStrings.ResourceText312(), IconCache.GetIcon(typeof(PolylineIconDrawer), null), null);
        primaryControl = AppBootstrap.ViewRegistry.CreateFileEntry(OnPrimaryClick, ResourceStrings.GetText280(), IconCache.GetIcon(typeof(CrossGuidePainter), null), null);
        caption = AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty);
        // The five column values add up to 100 and pair, in order, with the primary, edit,
        // profile, reload and secondary controls added next.
        layout.AddColumns([31, 13, 13, 13, 30]);
        layout.AddControls([primaryControl, profileEditEntry, profileEntry, reloadEntry, secondaryControl]);
        // The settings container and the button row are added in that order.
        source.AddItems(new INamedObject[] { settingsPanel, layout });
    }

    protected override void OnInitialized()
    {
        reloadEntry.AddNameChanged(OnSettingsUpdated);
        primaryControl.AddNameChanged(OnPrimaryClick);
        base.OnInitialized();
    }

    /// <summary>
    /// Swaps in a renderer built from settings and rebuilds the panel content around it. Both the
    /// constructor and OnSelectionChanged call it.
    /// </summary>
    private void LoadSettings(FAttachedObjectSettings settings)
    {
        // Set first, so that change events raised while the new renderer is built and attached are
        // not handled as user edits.
        isLoading = true;
        // The previous renderer is disposed before the field is overwritten; on the first call,
        // from the constructor, it is still null.
        if (renderer != null)
        {
            renderer.Dispose();
        }
        renderer = new(settings);
        renderer.AddChangedHandler(OnRendererChanged);
        titleSuffix = StringPool.GetString(313760837) + settings.GetLabel();
        SKBitmap idLogo = settings.GetIcon();
        // The icon changes only when the settings supply one; otherwise the previous icon stays.
        if (idLogo != null)
        {
            SetIcon(idLogo);
        }
        AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
        // Clearing before adding leaves only the new renderer's view in the container.
        settingsPanel.ClearAllControls();
        settingsPanel.AddItem(renderer.ViewHost);
        isLoading = false;
    }

    private void OnRendererChanged(object o, System.EventArgs e)
    {
        if (isLoading)
        {
            return;
        }
        // Auto-saving to the profile needs both the app setting and edit permission. The
        // settings-changed message is published either way.
        if (PrintSession.GetAppSettings().SupportingSaveManualSettingsToProfileOnChange && PrintSession.CanEditSupportProfile())
        {
            this.SaveProfile();
        }
        MessageBus.GetInstance().Publish(new SettingsChangedMessage());
    }

    /// <summary>
    /// Returns the settings of the most common attached object type among the enabled models
    /// </summary>
    /// <returns></returns>
    public static FAttachedObjectSettings FindAttachedSettings()
    {
        // Collects the children of enabled models for which GetIsStale is true.
        var settings = new List<Part>();
        foreach (StlModel stl in PrintSession.GetEnabledModels())
        {
            settings.AddRange(stl.GetChildren2().Where(a => a.GetIsStale()));
        }
        if (settings.Count == 0)
        {
            return null;
        }
        if (settings.Where(a => a is StlModel).Count() > 0)//If more than just FAttachedObjectSettings
        {
            return null;
        }
        // Example: with three parts of type A and one of type B, A sorts first, so the settings of
        // the first A part are returned.
        var a2 = settings.GroupBy(a => a.GetType()).OrderByDescending(a => a.Count());
        var type = a2.First().Key; //only the one with the most settings is relevant
        // The as-cast yields null for a part that is not a SceneObject, and null is then returned.
        var setting = settings.Where(a => a.GetType().Equals(type)).FirstOrDefault() as SceneObject;
        if (setting == null)
        {
            return null;
        }
        return setting.GetSettings();
    }

    /// <summary>
    /// Picks the type the same way as FindAttachedSettings, returning 0 where that method returns
    /// null. The final count then runs over every model in PrintSession.Models, not only the
    /// enabled ones.
    /// </summary>
    private static int CountMatchingObjects()
    {
        var settings = new List<Part>();
        foreach (StlModel stl in PrintSession.GetEnabledModels())
        {
            settings.AddRange(stl.GetChildren2().Where(a => a.GetIsStale()));
        }
        if (settings.Count == 0)
        {
            return 0;
        }
        if (settings.Where(a => a is StlModel).Count() > 0)//If more than just FAttachedObjectSettings
        {
            return 0;
        }
        var a2 = settings.GroupBy(a => a.GetType()).OrderByDescending(a => a.Count());
        var type = a2.First().Key; //only the one with the most settings is relevant
        return PrintSession.Models.SelectMany(a => a.GetChildren2()).Count(a => a.GetIsStale() && a.GetType().Equals(type));
    }

    /// <summary>
    /// Returns the preview scale of freshly created settings, or 0.5 when there is no renderer or
    /// it yields no settings.
    /// </summary>
    public float GetLoadFraction()
    {
        if (renderer == null)
        {
            return 0.5f;
        }
        var s = renderer.CreateDefaultSettings();
        if (s == null)
        {
            return 0.5f;
        }
        return s.GetPreviewScale();
    }

    private void OnProfileChanged(ProfileChangedMessage message)
    {
        profileEditEntry.SetIsVisible(PrintSession.CanEditSupportProfile());
        profileEntry.SetIsVisible(true);
        // Skipped while OnGlobalChange is importing a profile; the button visibility above is
        // still updated.
        if (!isImportingProfile)
        {
            renderer.LoadFromProfile(PrintSession.GetCurrentSupportProfile());
            RefreshView();
        }
    }

    private void OnModelsChanged(ModelsChangedMessage message)
    {
        RefreshView();
    }

    private void OnSelectionChanged(SelectionChangedMessage message)
    {
        // A different settings type needs a new renderer from LoadSettings, while the same type
        // only copies the values into the existing renderer. A null result leaves the renderer as
        // it is, but the view still refreshes.
        var obj = FindAttachedSettings();
        if (obj != null)
        {
            if (!obj.GetType().Equals(renderer.GetSettingsType()))
            {
                LoadSettings(obj);
            }
            else
            {
                renderer.PullSettingValues(obj);
            }
        }
        RefreshView();
    }

    protected override void RefreshPanel() => RefreshView();
    private void RefreshView()
    {
        if (applyToAll)//Has to be before so that it knows if it has to add them
        {
            SetName(ResourceStrings.ResourceString185() + titleSuffix);
            // The count goes into the button text between pooled strings; for example, 4 matching
            // objects put "4" there. When the count is 0, the button is hidden.
            int count = CountMatchingObjects();
            secondaryControl.SetIsVisible(true);
            secondaryControl.SetIsVisible(count > 0);
            secondaryControl.SetFileName(ResourceStrings.GetText115() + StringPool.GetString(313760844) + count.ToString() + StringPool.GetString(313757229));
        }
        else
        {
            SetName(ResourceStrings.GetText015() + titleSuffix);
            secondaryControl.SetIsVisible(false);
            // In tool mode the secondary button appears only while a custom tool is active and
            // reports changes.
            if (PrintSession.IsCustomToolActive())
            {
                if (PrintSession.ActiveTool.HasChanges())
                {
                    secondaryControl.SetIsVisible(true);
                }
            }
        }
        // The host layout is reset after the name and visibility changes so that it picks them up.
        AppBootstrap.GetMainForm().ResetHostLayout();
    }

    /// <summary>
    /// Writes the current settings to the support profile
    /// </summary>
    public void SaveProfile()
    {
        renderer.ApplyToProfile(PrintSession.GetCurrentSupportProfile());
    }

    public FAttachedObjectSettings GetCurrentSettings()
    {
        return renderer.CreateDefaultSettings();
    }

    protected override void OnSecondaryChanged(object o, System.EventArgs e)
    {
        // Fresh settings from the renderer; a null result ends the handler without changing
        // anything.
        var pSetting_0 = renderer.CreateDefaultSettings();
        if (pSetting_0 == null)
        {
            return;
        }
        if (applyToAll)
        {
            SelectionHelper.ShowBusy();
            var pSpecial_2 = false;
            // Every change goes into one CompositeNode, which the document runs in a single
            // Execute call after the loop.
            var pCommandBase_0 = new CompositeNode();
            foreach (var item in PrintSession.Models)
            {
                foreach (var pBase_in in item.GetChildren2().Where(a => a.GetIsStale()))
                {
                    // Only objects whose settings type equals the renderer's type get a command,
                    // built from the new settings and the object's current ones. Any other object
                    // sets the flag that causes one warning after execution.
                    if (renderer.GetSettingsType().Equals(pBase_in.GetSettings().GetType()))
                    {
                        var pChangeData_0 = new AttachedObjectCommand(pBase_in, pSetting_0, pBase_in.GetSettings(), false);
                        pCommandBase_0.Add(pChangeData_0);
                    }
                    else
                    {
                        pSpecial_2 = true;
                    }
                }
            }
            PrintSession.ActiveDocument.Execute(pCommandBase_0, false);
            if (pSpecial_2)
            {
                AppBootstrap.GetLogger().ShowWarning(ResourceStrings.GetText238());
            }
            SelectionHelper.HideBusy();
        }
        else
        {
            // In tool mode, the click applies the active custom tool's pending changes, if any.
            if (PrintSession.IsCustomToolActive() && PrintSession.ActiveTool.HasChanges())
            {
                PrintSession.ActiveTool.ApplyChanges();
            }
        }
    }

    public static void OnGlobalChange(object sender, System.EventArgs e)
    {
        // Brackets the import, so any OnProfileChanged that runs during it leaves the renderers
        // unchanged.
        isImportingProfile = true;
        PrintSession.OnImportSupportProfile(sender, e);
        isImportingProfile = false;
    }

    public void OnSettingsUpdated(object sender, System.EventArgs e)
    {
        // Reloads values from the current profile with isLoading set, so the load is neither saved
        // back nor published as a change.
        isLoading = true;
        renderer.LoadFromProfile(PrintSession.GetCurrentSupportProfile());
        isLoading = false;
    }

    public override void Dispose()
    {
        // Saves to the profile on close only when a custom tool is active, editing is allowed and
        // auto-save is enabled. The renderer is then disposed before the base.
        if (PrintSession.IsCustomToolActive()  && PrintSession.CanEditSupportProfile() && PrintSession.GetAppSettings().SupportingSaveManualSettingsToProfileOnChange) 
        {
            SaveProfile();
        }
        renderer.Dispose();
        base.Dispose();
    }
}

/// <summary>
/// Caps the open boundaries of a ConnectedMesh. It returns a StatusHolder whose Entries hold the
/// cap triangles plus the original triangles, or a message when no cap could be built.
/// </summary>
sealed class MeshBuilder2
{
    /// <summary>
    /// Fitted loops whose first transformed Z values differ by less than this share one group. For
    /// example, 1.0004 joins an existing key of 1.0 and is filed under 1.0.
    /// </summary>
    public static float Tolerance = 0.001f;
    /// <summary>
    /// Builds faces for the boundary loops of the mesh and combines them with the mesh's own triangles
    /// </summary>
    /// <param name="connectedMesh"></param>
    /// <returns></returns>
    public static StatusHolder BuildMesh(ConnectedMesh connectedMesh)
    {
        // Vertex positions in transformed space; the index pairs of the boundary loops and
        // triangles index into this list.
        var mesh = connectedMesh.GetTransformedVertices();
        var oSymmetryAxisData = new StatusHolder();
        oSymmetryAxisData.Primary = connectedMesh;
        // With no boundary loops there is nothing to cap, so only the message is set and Secondary
        // stays unset.
        connectedMesh.BuildBoundaryLoopsIndexed();
        if (connectedMesh.boundaryLoops.Count == 0)
        {
            oSymmetryAxisData.SetMessage(ResourceStrings.ResourceText264());
            return oSymmetryAxisData;
        }

        //Identify best clips
        var dictionary_0 = new Dictionary<float, List<List<Vector32>>>();
        var dictionary_1 = new Dictionary<float, Matrix42>();
        var dictionary_2 = new Dictionary<float, List<List<IndexPair>>>();
        foreach (var list in connectedMesh.boundaryLoops)
        {
            var listPrim = new List<Vector32>();
            for (var i = 0; i < list.Count; i++)
            {
                // Each edge contributes its FirstIndex vertex, so a loop of n edges gives n
                // points.
                listPrim.Add(mesh[list[i].FirstIndex]);
            }
            // Loops for which the plane fit returns null are dropped.
            var sym = Intersections.FitPlane(listPrim);
            if (sym != null)
            {
                // The frame turns the fitted plane's direction onto Up, and the Z of the first
                // transformed point then serves as the loop's key.
                var vec = Matrix42.FromDirection(sym.Value.GetDirection(), Vector32.Up, Vector32.Zero);
                var list2 = new List<Vector32>();
                foreach (Vector32 point in listPrim)
                {
                    var point2 = Vector32.Transform(point, vec);
                    list2.Add(point2);
                }
                var measureVal = list2.First().Z;
                var dup = false;
                // On a match within Tolerance the existing key is reused, so later loops at that
                // height are transformed with their own matrix but mapped back with the stored
                // one.
                foreach (var item in dictionary_0.Keys)
                {
                    if (Math.Abs(item - measureVal) < MeshBuilder2.Tolerance)
                    {
                        dup = true;
                        measureVal = item;
                    }
                }
                if (!dup)
                {
                    dictionary_0.Add(measureVal, new List<List<Vector32>>());
                    dictionary_1.Add(measureVal, vec);
                    dictionary_2.Add(measureVal, new List<List<IndexPair>>());
                }
                dictionary_0[measureVal].Add(list2);
                dictionary_2[measureVal].Add(list);
            }
        }
        {
            foreach (var kvp in dictionary_0)
            {
                var listSymmetries = kvp.Value;
                var measureVal = kvp.Key;
                var commonVec = dictionary_1[measureVal];
                var listSym = dictionary_2[measureVal];
                var clipsBySymmetries = new List<List<Vector2>>();
                foreach (var list in listSymmetries)
                {
                    var listClip = new List<Vector2>();
                    foreach (Vector32 point in list)
                    {
                        // Dropping Z is consistent because every loop in the group shares the key
                        // height, which is passed to BuildLayerFaces.
                        listClip.Add(point.ToVector2());
                    }
                    clipsBySymmetries.Add(listClip);
                }
                GeometryHelpers.OrientPolygonsConsistently(clipsBySymmetries);
                List<Triangle2> list2 = null;
                // A throw, a null or an empty result skips only that group; the other groups still
                // contribute triangles.
                try
                {
                    list2 = FaceBuilder.BuildLayerFaces(clipsBySymmetries, measureVal, true, 50000f, null);
                }
                catch (Exception)
                {
                    continue;
                }
                if (list2 == null)
                {
                    continue;
                }
                if (list2.Count == 0)
                {
                    continue;
                }

                // Maps the triangles back to mesh space with the inverse of the group's stored
                // frame.
                foreach (var o in list2)
                {
                    o.VertexA = Vector32.Transform(o.VertexA, commonVec.Inverse());
                    o.VertexB = Vector32.Transform(o.VertexB, commonVec.Inverse());
                    o.VertexC = Vector32.Transform(o.VertexC, commonVec.Inverse());
                }
                // p1 and p2 are the ends of the first edge of the first boundary loop overall,
                // whichever group is being processed.
                var p1 = mesh[connectedMesh.boundaryLoops.First().First().FirstIndex];
                var p2 = mesh[connectedMesh.boundaryLoops.First().First().SecondIndex];
                bool crossed = false;
                foreach (var clip in list2)
                {
                    // If any cap triangle holds that edge in the order p1 then p2 (A to B, B to C
                    // or C to A), every triangle of the group is flipped, so the edge then runs
                    // the other way.
                    if (CoreExtensions.IsApproximately(clip.VertexA, p1) || CoreExtensions.IsApproximately(clip.VertexB, p1) || CoreExtensions.IsApproximately(clip.VertexC, p1))
                    {
                        if (CoreExtensions.IsApproximately(clip.VertexA, p2) || CoreExtensions.IsApproximately(clip.VertexB, p2) || CoreExtensions.IsApproximately(clip.VertexC, p2))
                        {
                            if (CoreExtensions.IsApproximately(clip.VertexA, p1))
                            {
                                if (CoreExtensions.IsApproximately(clip.VertexB, p2))
                                {
                                    crossed = true;
                                }
                            }
                            else if (CoreExtensions.IsApproximately(clip.VertexB, p1))
                            {
                                if (CoreExtensions.IsApproximately(clip.VertexC, p2))
                                {
                                    crossed = true;
                                }
                            }
                            else if (CoreExtensions.IsApproximately(clip.VertexC, p1))
                            {
                                if (CoreExtensions.IsApproximately(clip.VertexA, p2))
                                {
                                    crossed = true;
                                }
                            }
                        }
                    }
                }
                if (crossed)
                {
                    foreach (var clip in list2)
                    {
                        clip.Flip();
                    }
                }

                foreach (var clip in list2)
                {
                    // Each flag marks one corner: IsPinned for A, IsHidden for B, IsMarked for C.
                    // All three corners are matched, but only the flagged ones are written back.
                    if (clip.IsPinned || clip.IsHidden || clip.IsMarked)//If changed
                    {
                        var array = clip.GetVertices();
                        for (var i = 0; i < 3; i++)
                        {
                            // Searches both ends of every edge in the group's loops for the
                            // nearest mesh vertex, comparing squared lengths, so no square root is
                            // needed.
                            var measure = float.MaxValue; var index = 0;
                            foreach (var list in listSym)
                            {
                                foreach (var index2 in list)
                                {
                                    var vect = array[i] - mesh[index2.FirstIndex];
                                    var measure2 = vect.LengthSquared();
                                    if (measure2 < measure)
                                    {
                                        measure = measure2;
                                        index = index2.FirstIndex;
                                    }
                                    vect = array[i] - mesh[index2.SecondIndex];
                                    measure2 = vect.LengthSquared();
                                    if (measure2 < measure)
                                    {
                                        measure = measure2;
                                        index = index2.SecondIndex;
                                    }
                                }
                            }
                            array[i] = mesh[index];
                        }
                        if (clip.IsPinned)
                        {
                            clip.VertexA = array[0];
                        }

                        if (clip.IsHidden)
                        {
                            clip.VertexB = array[1];
                        }

                        if (clip.IsMarked)
                        {
                            clip.VertexC = array[2];
                        }
                    }
                }
                oSymmetryAxisData.Entries.AddRange(list2);
            }
            // When no group produced triangles, a message is set and Secondary stays unset.
            if (oSymmetryAxisData.Entries.Count == 0)
            {
                oSymmetryAxisData.SetMessage(ResourceStrings.ResourceString221() + StringPool.GetString(313717510));
                return oSymmetryAxisData;
            }

            // Appends the mesh's own triangles with their transformed positions, which replace
            // whatever BuildFace set.
            for (var i = 0; i < connectedMesh.CountTriangles(); i++)
            {
                var clip = connectedMesh.BuildFace(i, Guid.Empty);
                clip.VertexA = mesh[connectedMesh.GetTriangles()[i].Indices[0]];
                clip.VertexB = mesh[connectedMesh.GetTriangles()[i].Indices[1]];
                clip.VertexC = mesh[connectedMesh.GetTriangles()[i].Indices[2]];
                oSymmetryAxisData.Entries.Add(clip);
            }
            // Secondary is a new mesh in the source color, built from the caps followed by the
            // original triangles.
            oSymmetryAxisData.Secondary = new ConnectedMesh(oSymmetryAxisData.Primary.GetColor(), oSymmetryAxisData.Entries);

            return oSymmetryAxisData;
        }
    }
}

/// <summary>
/// Draws a glyph in normalized coordinates: four short lines on the left at heights 0.1, 0.3, 0.7
/// and 0.9, and three on the right at 0.3, 0.5 and 0.7. Two nested right-pointing triangles follow,
/// with the inner foreground one drawn over the outer background one.
/// </summary>
sealed class CurveSampleScene2 : GlyphRenderer
{
    protected override void Initialize()
    {
        var thickness = 2f;
        this.DrawLine(0.0f, 0.1f, 0.3f, 0.1f, UiTheme.GetFillColor(), thickness);
        this.DrawLine(0.0f, 0.3f, 0.3f, 0.3f, UiTheme.GetFillColor(), thickness);
        this.DrawLine(0.0f, 0.7f, 0.3f, 0.7f, UiTheme.GetFillColor(), thickness);
        this.DrawLine(0.0f, 0.9f, 0.3f, 0.9f, UiTheme.GetFillColor(), thickness);
        this.DrawLine(0.7f, 0.3f, 1.0f, 0.3f, UiTheme.GetFillColor(), thickness);
        this.DrawLine(0.7f, 0.5f, 1.0f, 0.5f, UiTheme.GetFillColor(), thickness);
        this.DrawLine(0.7f, 0.7f, 1.0f, 0.7f, UiTheme.GetFillColor(), thickness);
        this.DrawPolygon([new(0.25f, 0.25f), new(0.25f, 0.75f), new(0.75f, 0.5f)], this.BackgroundColor(), false, StringPool.GetString(313769862), 1f);
        this.DrawPolygon([new(0.35f, 0.35f), new(0.35f, 0.66f), new(0.65f, 0.5f)], this.ForegroundColor(), false, StringPool.GetString(313769862), 1f);
    }
}

/// <summary>
/// Holds a set of draw items and the components they affect, together with a stored priority.
/// </summary>
sealed class TrackGroup : Timestamp, IProgressReporter
{
    public List<StructureModel> Components;
    public List<DrawItem> Tracks;
    public int Priority;
    public TrackGroup(List<StructureModel> listTriInSegments, List<DrawItem> oTri, int iSelect)
    {
        Components = listTriInSegments;
        Tracks = oTri;
        Priority = iSelect;
    }
    /// <summary>
    /// Calls Redo on every draw item, then marks every component dirty.
    /// </summary>
    public void Begin()
    {
        foreach (var o in Tracks)
        {
            o.Redo();
        }
        foreach (var o in Components)
        {
            o.MarkDirty();
        }
    }
    /// <summary>
    /// The reverse of Begin: calls Undo on every draw item, then marks the components dirty.
    /// </summary>
    public void Advance()
    {
        foreach (var o in Tracks)
        {
            o.Undo();
        }
        foreach (var o in Components)
        {
            o.MarkDirty();
        }
    }
    /// <summary>
    /// Performs the same redo pass as Begin.
    /// </summary>
    public void Complete()
    {
        Begin();
    }
    /// <summary>
    /// Always returns the same pooled text, whatever state the group is in.
    /// </summary>
    public string GetStatusText()
    {
        return StringPool.GetString(313783580);
    }
}
