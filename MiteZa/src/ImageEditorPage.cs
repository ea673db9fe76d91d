/*
 * A WinForms scroll panel holds one hosted item at a time and backs its INamedObject accessors
 * with control properties. Several small glyph renderers draw icons with SkiaSharp in fractional
 * coordinates, and a linked-copy item adds or removes its copy in PrintSession.LinkedCopies. The
 * image editor page lets the user load an image from disk or from the library, optionally paint a
 * face selection, and set the displacement parameters. It then starts the DisplacementTexture
 * command in the background. The loaded image is scaled, previewed and turned into a GL texture
 * held in the static CurrentSnapshot, and the public static ScaleLimit, ScaleValue and
 * ActiveFilter fields hold the preview scale and the selection bounds.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;

/// <summary>
/// A panel that fills its parent and scrolls vertically. It keeps Items next to its Controls
/// collection, and AddItem replaces whatever was shown before.
/// </summary>
public sealed class ScrollPanel : NoAutoScrollPanel, IPanelHost, IItemContainer, INamedObject
{
    /// <summary>
    /// Lists the INamedObject items added through AddItem(INamedObject); the Document overload adds
    /// a control without recording it here.
    /// </summary>
    private System.Collections.Generic.List<INamedObject> items;

    private string note;

    /// <summary>
    /// Set to 1 by the constructor and otherwise only stored and returned.
    /// </summary>
    private int stateCode;

    private int kind;

    /// <summary>
    /// Each panel gets a fresh GUID as its name, so names differ between instances. Dock Fill lets
    /// the parent layout size the panel once it is docked.
    /// </summary>
    public ScrollPanel(int height)
    {
        this.SetName(System.Guid.NewGuid().ToString());
        this.SetStateCode(1);
        this.Items = new System.Collections.Generic.List<INamedObject>();
        this.AutoSize = false;
        this.Dock = DockStyle.Fill;
        this.BackgroundImageLayout = ImageLayout.Stretch;
        this.Height = height;
        this.AutoScroll = true;
        this.VerticalScroll.Enabled = true;
        this.VScroll = true;
    }

    public System.Collections.Generic.List<INamedObject> Items
    {
        get { return this.items; }
        set { this.items = value; }
    }
    public System.Collections.Generic.List<INamedObject> GetChildren() => Items;
    /// <summary>
    /// Replaces the list reference only; Controls is left as it was.
    /// </summary>
    public void SetChildren(System.Collections.Generic.List<INamedObject> children) => Items = children;

    /// <summary>
    /// Scrolls back to the top by setting the vertical scroll position to 0.
    /// </summary>
    public void ResetScroll()
    {
        this.VerticalScroll.Value = 0;
    }

    /// <summary>
    /// Empties both the tracked list and the child controls, so the two stay in step.
    /// </summary>
    public void ClearItems()
    {
        this.Items.Clear();
        this.Controls.Clear();
    }

    /// <summary>
    /// Clears first, so the panel never holds more than one item. The auto scroll margin of one
    /// panel height lets the content scroll a full panel height past its end. The item must also be
    /// a Control, or the cast below throws an InvalidCastException.
    /// </summary>
    public void AddItem(INamedObject item)
    {
        this.ClearItems();
        this.SetAutoScrollMargin(0, this.Height);
        if (item is ColumnPanel columnPanel)
        {
            // A ColumnPanel gets its blank cells filled and is docked to the top, so it spans the
            // width and keeps its own height.
            columnPanel.AddBlankCells();
            columnPanel.Dock = DockStyle.Top;
        }
        SkiaPanel skiaPanel = item as SkiaPanel;
        if (skiaPanel != null)
        {
            // A SkiaPanel is undocked, so it keeps its own size and location inside the scroll
            // area.
            skiaPanel.Dock = DockStyle.None;
        }
        this.Controls.Add((Control)(object)item);
        this.Items.Add(item);
    }

    /// <summary>
    /// Shows a document in place of the current item. Items stays empty after this, so GetChildren
    /// returns an empty list.
    /// </summary>
    public void AddItem(Document document)
    {
        this.ClearItems();
        this.Controls.Add((Control)(object)document);
    }

    public string GetName()
    {
        return this.Name;
    }

    public void SetName(string name)
    {
        this.Name = name;
    }

    public string GetNote()
    {
        return this.note;
    }

    public void SetNote(string value)
    {
        this.note = value;
    }

    /// <summary>
    /// These accessors read control properties rather than fields: IsVisible reads Enabled, Order
    /// reads Height, Depth reads Width, IsLocked reads Visible, and ParentId and GroupId read the Y
    /// and X of Location.
    /// </summary>
    public bool GetIsVisible()
    {
        return this.Enabled;
    }

    public void SetIsVisible(bool value)
    {
        this.Enabled = value;
    }

    public int GetOrder()
    {
        return this.Height;
    }

    public void SetOrder(int value)
    {
        this.Height = value;
    }

    public int GetDepth()
    {
        return this.Width;
    }

    public void SetDepth(int value)
    {
        this.Width = value;
    }

    public bool GetIsLocked()
    {
        return this.Visible;
    }

    public void SetIsLocked(bool value)
    {
        this.Visible = value;
    }

    public int GetParentId()
    {
        return this.Location.Y;
    }

    /// <summary>
    /// Point is a struct, so a new Location is built that keeps X and replaces Y; for example, (10,
    /// 20) with a value of 5 becomes (10, 5).
    /// </summary>
    public void SetParentId(int value)
    {
        System.Drawing.Point location = this.Location;
        this.Location = new System.Drawing.Point(location.X, value);
    }

    public int GetGroupId()
    {
        return this.Location.X;
    }

    /// <summary>
    /// Keeps Y and replaces X, in the same way as SetParentId.
    /// </summary>
    public void SetGroupId(int value)
    {
        System.Drawing.Point location = this.Location;
        this.Location = new System.Drawing.Point(value, location.Y);
    }

    public int GetStateCode()
    {
        return this.stateCode;
    }

    public void SetStateCode(int value)
    {
        this.stateCode = value;
    }

    public object GetTag()
    {
        return this.Tag;
    }

    public void SetTag(object value)
    {
        this.Tag = value;
    }

    public int GetKind()
    {
        return this.kind;
    }

    public void SetKind(int value)
    {
        this.kind = value;
    }
}

/// <summary>
/// Draws one dot centred in the glyph, 0.9 wide, in the node line colour from the app settings.
/// </summary>
internal sealed class PointMarkerIcon : GlyphRenderer
{
    protected override void Initialize()
    {
        this.DrawDot(new SkiaSharp.SKPoint(0.5f, 0.5f), 0.9f, PrintSession.GetAppSettings().NodeLineColor, false);
    }
}

/// <summary>
/// Draws a 0.9 square in the foreground colour and then three small red dots at (0.3,0.3),
/// (0.7,0.4) and (0.5,0.7), drawn in that order on top of it.
/// </summary>
internal sealed class ThreeDotIcon : GlyphRenderer
{
    protected override void Initialize()
    {
        this.DrawRectangle(0f, 0f, 0.9f, 0.9f, this.ForegroundColor(), true, 1f);
        this.DrawDot(new SkiaSharp.SKPoint(0.3f, 0.3f), 0.2f, SkiaSharp.SKColors.Red, false);
        this.DrawDot(new SkiaSharp.SKPoint(0.7f, 0.4f), 0.2f, SkiaSharp.SKColors.Red, false);
        this.DrawDot(new SkiaSharp.SKPoint(0.5f, 0.7f), 0.2f, SkiaSharp.SKColors.Red, false);
    }
}

/// <summary>
/// A progress dialog page that gathers an image, an optional face selection and the displacement
/// parameters, then runs the DisplacementTexture command and can cancel it.
/// </summary>
internal sealed class ImageEditorPage : ProgressDialogBase
{
    /// <summary>
    /// The GL texture built from the last image that loaded without error. A replaced texture is
    /// handed to GlHelper.Enqueue before the reference changes, and Dispose does the same and then
    /// clears it.
    /// </summary>
    public static BaseGlTexture CurrentSnapshot;

    /// <summary>
    /// The amplitude capped at 1: an amplitude of 2.5 gives 1 and 0.4 gives 0.4.
    /// </summary>
    public static float ScaleLimit;

    public static float ScaleValue;

    /// <summary>
    /// The bounding box of the model that owns the first selected face, or null once the selection
    /// is empty or the face list is closed.
    /// </summary>
    public static BoundingBox3 ActiveFilter;

    private Label2 titleLabel;

    private GridLayout mainLayout;

    private GridLayout imageLayout;

    private IFileEntry openFileEntry;

    private IFileEntry libraryFileEntry;

    private TextBox2 imagePathTextBox;

    private ImageView imageView;

    private Label2 imageLabel;

    private GridLayout selectionLayout;

    private IItemList<Triangle2> faceSelectionList;

    private Label2 selectionLabel;

    private GridLayout parametersLayout;

    private NumericInput sizeInput;

    private NumericInput amplitudeInput;

    private NumericInput offsetInput;

    private NumericInput maxEdgeLengthInput;

    private IntEditor maxTriangleCountInput;

    /// <summary>
    /// Set by the paint tool's apply callback. If the cancel callback then runs, it sees this flag,
    /// clears it and returns, so the applied selection is not overwritten by the old one.
    /// </summary>
    private bool selectionApplied;

    /// <summary>
    /// Empty means no image has been chosen, and OnSecondaryChanged refuses to start a run in that
    /// case.
    /// </summary>
    private string imagePath = string.Empty;

    /// <summary>
    /// The selection outline saved when painting starts, used to restore it if painting is
    /// cancelled.
    /// </summary>
    private System.Collections.Generic.List<Triangle2> previousSelection = new System.Collections.Generic.List<Triangle2>();

    /// <summary>
    /// Restarted each time a run starts.
    /// </summary>
    public Stopwatch RenderTimer = new Stopwatch();

    /// <summary>
    /// Subscribes to selection changes under this page's instance id, refreshes the panel and turns
    /// snapping on (Dispose turns it off). It then clears the path so the page starts with no
    /// image.
    /// </summary>
    public ImageEditorPage(Document document) : base(document, ResourceStrings.GetText060(), ToolbarCommands.DisplacementTexture.ItemType())
    {
        this.Initialize();
        MessageBus.GetInstance().Subscribe<SelectionChangedMessage>(OnSelectionChanged, GetInstanceId());
        this.RefreshPanel();
        PrintSession.IsSnapEnabled = true;
        this.imagePathTextBox.SetText(string.Empty);
        this.imagePath = string.Empty;
    }

    /// <summary>
    /// The image group holds the path, the open and library buttons (titled as their dialogs) and
    /// the preview; the face list and the parameters follow. Inputs start at the DisplacementSettings
    /// defaults and take its ranges and steps.
    /// </summary>
    protected override void CreateControls()
    {
        this.InitializeControls(true);
        // A default settings instance supplies the starting value of every input.
        DisplacementSettings defaults = new DisplacementSettings();
        this.titleLabel = AppBootstrap.ViewRegistry.CreateGroupItem(ResourceStrings.GetText060(), null);
        this.mainLayout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
        this.imageLabel = AppBootstrap.ViewRegistry.CreateGroupItem(string.Empty, null);
        this.imageLayout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
        this.imagePathTextBox = AppBootstrap.ViewRegistry.CreateTextItem(Guid.NewGuid().ToString(), string.Empty);
        this.openFileEntry = AppBootstrap.ViewRegistry.CreateFileEntry(null, ResourceStrings.ResourceString313706548(), null, null);
        this.libraryFileEntry = AppBootstrap.ViewRegistry.CreateFileEntry(null, ResourceStrings.ResourceString140(), null, null);
        this.imageView = AppBootstrap.ViewRegistry.CreateImageItem(250, 250, null, null, null);
        this.selectionLabel = AppBootstrap.ViewRegistry.CreateGroupItem(string.Empty, null);
        this.selectionLayout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
        this.faceSelectionList = AppBootstrap.ViewRegistry.CreateItemList<Triangle2>(string.Empty, string.Empty);
        this.parametersLayout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
        // Each box takes an initial value, a minimum, a maximum, a step and a unit label; size
        // runs from 1 to 100 mm in steps of 0.01.
        this.sizeInput = AppBootstrap.ViewRegistry.CreateBoxItem(Guid.NewGuid().ToString(), defaults.Size, 1f, 100f, 0.01f, "mm");
        this.amplitudeInput = AppBootstrap.ViewRegistry.CreateBoxItem(Guid.NewGuid().ToString(), defaults.Amplitude, 0f, 5f, 0.01f, "mm");
        this.offsetInput = AppBootstrap.ViewRegistry.CreateBoxItem(Guid.NewGuid().ToString(), defaults.Offset, -1f, 1f, 0.01f, "mm");
        this.maxEdgeLengthInput = AppBootstrap.ViewRegistry.CreateBoxItem(Guid.NewGuid().ToString(), defaults.MaxEdgeLength, 0.5f, 1f, 0.01f, "mm");
        // The triangle budget runs from 100,000 to 50,000,000 in steps of 100,000.
        this.maxTriangleCountInput = AppBootstrap.ViewRegistry.CreateRangeItem(Guid.NewGuid().ToString(), defaults.MaxTriangleCount, 100000, 50000000, 100000, "triangles");
        // Two 50% columns put the open and library buttons side by side on one row.
        this.imageLayout.AddColumns(50f, 50f);
        this.imageLayout.AddRow(this.imagePathTextBox);
        this.imageLayout.AddRow(this.openFileEntry, this.libraryFileEntry);
        this.imageLayout.AddRow(this.imageView);
        this.imageLabel.AddChild(this.imageLayout);
        this.selectionLayout.AddColumns(100f);
        this.selectionLayout.AddRow(this.faceSelectionList);
        this.selectionLabel.AddChild(this.selectionLayout);
        this.parametersLayout.AddColumns(100f);
        this.parametersLayout.AddRow(this.sizeInput);
        this.parametersLayout.AddRow(this.amplitudeInput);
        this.parametersLayout.AddRow(this.offsetInput);
        this.parametersLayout.AddRow(this.maxEdgeLengthInput);
        this.parametersLayout.AddRow(this.maxTriangleCountInput);
        this.mainLayout.AddColumns(100f);
        this.mainLayout.AddRow(this.imageLabel);
        this.mainLayout.AddRow(this.selectionLabel);
        this.mainLayout.AddRow(this.parametersLayout);
        this.titleLabel.AddChild(this.mainLayout);
        // Adds the title group, which wraps mainLayout, together with the base layout to the page
        // source.
        this.source.AddItems(new INamedObject[] { this.titleLabel, this.layout });
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();
        // A change request on the face list starts a paint tool on the secondary device. The
        // callback below runs when the painting is applied, and OnPaintToolCancelled runs when it
        // is cancelled.
        this.faceSelectionList.AddItemsChanged((object sender, System.EventArgs e) =>
        {
            PaintToolController tool = new PaintToolController(DeviceRole.Secondary, OnPaintToolCancelled, () =>
            {
                this.selectionApplied = true;
                // Copies the triangles painted on the canvas into the face list, replacing what it
                // held before.
                this.faceSelectionList.SetItems(System.Linq.Enumerable.ToList(AppBootstrap.GetMainForm().Canvas.selectionTriangles.GetItems()));
                if (this.faceSelectionList.GetItems().Count > 0)
                {
                    AppBootstrap.GetMainForm().Canvas.SetSelectionOutline(AppBootstrap.GetMainForm().Canvas.selectionTriangles.GetItems());
                    MiteZa.objects.StlModel model = System.Linq.Enumerable.FirstOrDefault(PrintSession.Models, IsSelectedModel);
                    if (model != null)
                    {
                        // ActiveFilter is set only when a model's Id matches the group id of the
                        // first face; otherwise it keeps its previous value.
                        ActiveFilter = model.GetBoundingBox();
                    }
                }
                else
                {
                    ActiveFilter = null;
                }
                AppBootstrap.GetMainForm().Canvas.RegisterViewTypes();
                PrintSession.ResetActiveTool();
                this.faceSelectionList.SetIsReadOnly(false);
                this.RefreshPanel();
                this.OnActiveChanged(true);
            });
            tool.SetIsOverlay(false);
            tool.SetMergeEnabled(true);
            // Runs only if the session accepts the tool. The outline is saved before
            // ClearSelectionOutline, because saving it afterwards would give an empty list. The
            // saved triangles are then loaded into selectionTriangles, so painting continues from
            // the earlier selection, and the list stays read-only until the tool ends.
            if (PrintSession.SetActiveTool(tool, false))
            {
                this.faceSelectionList.SetIsReadOnly(true);
                this.previousSelection = System.Linq.Enumerable.ToList(AppBootstrap.GetMainForm().Canvas.GetSelectionOutline());
                AppBootstrap.GetMainForm().Canvas.ClearSelectionOutline();
                AppBootstrap.GetMainForm().Canvas.selectionTriangles.AddItems(this.previousSelection, true);
                this.OnActiveChanged(false);
            }
            // Runs whether or not the tool became active.
            this.RefreshPanel();
        });
        this.faceSelectionList.AddValidated(OnSelectionValidated);
        this.faceSelectionList.AddCanceled(OnSelectionCancelled);
        // Closing the face list drops the outline and the filter.
        this.faceSelectionList.AddClosed((object sender, System.EventArgs e) =>
        {
            AppBootstrap.GetMainForm().Canvas.ClearSelectionOutline();
            ActiveFilter = null;
            this.RefreshPanel();
        });
        this.openFileEntry.AddNameChanged(OnOpenFileClicked);
        this.libraryFileEntry.AddNameChanged(OnLibraryClicked);
        // Only amplitude and size refresh the preview; offset, edge length and triangle count are
        // read when the settings are built.
        this.amplitudeInput.AddValueChanged(OnInputChanged);
        this.sizeInput.AddValueChanged(OnInputChanged);
    }

    /// <summary>
    /// Updates the preview statics first and then publishes ToggleOptions, so listeners read the
    /// new values.
    /// </summary>
    private void OnInputChanged(object sender, System.EventArgs e)
    {
        this.UpdatePreviewScale();
        MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions());
    }

    private void UpdatePreviewScale()
    {
        // For example, amplitude 0.3 and size 20 give ScaleLimit 0.3 and ScaleValue 20.
        ScaleLimit = System.Math.Min(this.amplitudeInput.GetValue(), 1f);
        ScaleValue = this.sizeInput.GetValue();
    }

    private void OnOpenFileClicked(object sender, System.EventArgs e)
    {
        // The dialog is disposed when the block ends, and the image loads only when Show returns
        // true.
        using (FileDialog dialog = AppBootstrap.ResourceProvider.GetPathProvider())
        {
            if (dialog.Show(AppBootstrap.GetHelpMenuItems(), true, false, ResourceStrings.ResourceString313706548(), -1))
            {
                this.LoadImageFromFile(dialog.GetFileName());
            }
        }
    }

    private void OnLibraryClicked(object sender, System.EventArgs e)
    {
        ItemBrowser browser = new ItemBrowser(AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313594145), true), ListState.Images, ResourceStrings.ResourceString140(), false);
        browser.Update();
        // Only the first selected library item is used, and nothing happens if none is selected or
        // its bytes are null.
        if (browser.SelectedItems.Count > 0)
        {
            CachedMedia media = browser.SelectedItems[0];
            byte[] bytes = media.LoadBytes();
            if (bytes != null)
            {
                SkiaSharp.SKBitmap bitmap = SkiaSharp.SKBitmap.Decode(bytes);
                // The text box shows the media title, while imagePath stores the item's original
                // file path, which is what CreateSettings passes on.
                this.imagePathTextBox.SetText(media.Title);
                imagePath = media.GetOriginalFilePath();
                this.SetImage(bitmap);
            }
        }
    }

    /// <summary>
    /// The text box and imagePath are set after SetImage returns, including when SetImage reported
    /// an error.
    /// </summary>
    private void LoadImageFromFile(string path)
    {
        SkiaSharp.SKBitmap bitmap = SkiaSharp.SKBitmap.Decode(path);
        this.SetImage(bitmap);
        this.imagePathTextBox.SetText(path);
        imagePath = path;
    }

    /// <summary>
    /// Scales the bitmap with a limit of 1500, shows it and builds a new GL texture from it,
    /// queuing the previous texture first. The bitmap is disposed only after the texture has been
    /// built. Any exception appears as an error message and leaves CurrentSnapshot as it was.
    /// </summary>
    private void SetImage(SkiaSharp.SKBitmap bitmap)
    {
        try
        {
            bitmap = SkiaHelpers.ScaleToFit(bitmap, 1500f, true);
            this.imageView.SetImage(bitmap);
            if (CurrentSnapshot != null)
            {
                GlHelper.Enqueue(CurrentSnapshot);
            }
            CurrentSnapshot = new BaseGlTexture(bitmap, System.Guid.NewGuid().ToString());
            bitmap.Dispose();
            MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions());
        }
        catch (System.Exception ex)
        {
            AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceString216() + System.Environment.NewLine + ex.Message);
        }
    }

    private void OnSelectionCancelled(object sender, System.EventArgs e)
    {
        // Cancelling the face list swaps the active tool for an empty panel.
        PrintSession.SetActiveTool(new EmptyPanel(), true);
        this.RefreshPanel();
    }

    private void OnSelectionValidated(object sender, System.EventArgs e)
    {
        // Commits the changes of whatever tool is active.
        PrintSession.ActiveTool.ApplyChanges();
    }

    /// <summary>
    /// Restores the saved outline when it is not empty, then unlocks the list and reactivates the
    /// page. A cancel that follows an apply is skipped through selectionApplied.
    /// </summary>
    private void OnPaintToolCancelled()
    {
        if (this.selectionApplied)
        {
            this.selectionApplied = false;
            return;
        }
        if (this.previousSelection.Count > 0)
        {
            AppBootstrap.GetMainForm().Canvas.SetSelectionOutline(this.previousSelection);
        }
        AppBootstrap.GetMainForm().Canvas.RegisterViewTypes();
        this.faceSelectionList.SetIsReadOnly(false);
        this.OnActiveChanged(true);
        this.RefreshPanel();
    }

    private void OnRefreshRequested(object sender, System.EventArgs e)
    {
        this.RefreshPanel();
    }

    private void OnSelectionChanged(SelectionChangedMessage message)
    {
        this.RefreshPanel();
    }

    /// <summary>
    /// Acts as a start and stop toggle. While idle it starts a run, and while isRunning it cancels
    /// the current task.
    /// </summary>
    protected override void OnSecondaryChanged(object sender, System.EventArgs e)
    {
        if (string.IsNullOrEmpty(imagePath))
        {
            AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceString313703934() + StringPool.GetString(313616719));
            return;
        }
        DebugDraw.LogDebugOutput(StringPool.GetString(313610717) + isRunning.ToString());
        if (!isRunning)
        {
            // Models for the current view come first, and the enabled models are used if there are
            // none; with no models at all it returns without a message.
            System.Collections.Generic.List<MiteZa.objects.StlModel> models = PrintSession.GetModelsForView();
            if (models.Count == 0)
            {
                models = PrintSession.GetEnabledModels();
            }
            if (models.Count == 0)
            {
                return;
            }
            DisplacementSettings settings = this.CreateSettings();
            if (settings == null)
            {
                return;
            }
            this.RenderTimer.Restart();
            this.ShowRunningState();
            // If the command does not report that background work has started, the page finishes
            // at once instead of waiting for the completion callback.
            if (ToolbarCommands.DisplacementTexture.ExecuteCommand(new ProgressCallback(ReportProgress), new CompletionCallback(this.OnProcessingCompleted), settings) != CommandResult.BackgroundWorkStarted)
            {
                this.FinishWithMessage(null);
                return;
            }
        }
        else
        {
            CancelCurrentTask();
        }
    }

    /// <summary>
    /// Moves onto the main thread before touching the canvas and the controls. It clears the
    /// selection, writes the message to the active overlay if there is one, and finishes.
    /// </summary>
    private void OnProcessingCompleted(bool success, object result, string message)
    {
        SelectionHelper.InvokeOnMain(() =>
        {
            AppBootstrap.GetMainForm().Canvas.ClearSelectionOutline();
            this.faceSelectionList.Reset();
            PrintSession.GetActiveOverlay()?.WriteLine(message);
            base.FinishWithMessage(null);
        });
    }

    /// <summary>
    /// Copies every input into a new settings object. With faces selected, for example indices 4, 9
    /// and 12, SelectedFaces becomes [4, 9, 12], and only the model whose Id matches the first
    /// face's group id is added. With no faces, SelectedFaces is null and the models come from the
    /// view when the count category is 1, or from the visible models otherwise.
    /// </summary>
    private DisplacementSettings CreateSettings()
    {
        DisplacementSettings settings = new DisplacementSettings();
        settings.Amplitude = this.amplitudeInput.GetValue();
        settings.MaxEdgeLength = this.maxEdgeLengthInput.GetValue();
        settings.MaxTriangleCount = this.maxTriangleCountInput.GetValue();
        settings.Offset = this.offsetInput.GetValue();
        settings.Size = this.sizeInput.GetValue();
        settings.DisplacementMapFilePath = imagePath;
        if (this.faceSelectionList.GetItems().Count > 0)
        {
            System.Collections.Generic.List<Triangle2> faces = this.faceSelectionList.GetItems();
            settings.SelectedFaces = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(faces, face => face.GetIndex()));
            MiteZa.objects.StlModel model = System.Linq.Enumerable.FirstOrDefault(PrintSession.Models, MatchesSelectedModel);
            if (model != null)
            {
                settings.selectedObjects.Add(model);
            }
        }
        else
        {
            settings.SelectedFaces = null;
            if (PrintSession.GetModelCountCategory() == 1)
            {
                settings.selectedObjects = PrintSession.GetModelsForView();
            }
            else
            {
                settings.selectedObjects = PrintSession.GetVisibleModels();
            }
        }
        return settings;
    }

    /// <summary>
    /// Raises isLoaded while OnActiveChanged runs. The page is active when the model count category
    /// is above 0 and no custom tool is active.
    /// </summary>
    protected override void RefreshPanel()
    {
        this.isLoaded = true;
        this.UpdatePreviewScale();
        this.OnActiveChanged(PrintSession.GetModelCountCategory() > 0 && !PrintSession.IsCustomToolActive());
        this.isLoaded = false;
        MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions());
    }

    protected override void OnActiveChanged(bool active)
    {
        base.OnActiveChanged(active);
    }

    /// <summary>
    /// Disposes the base first, then turns snapping off, queues and clears the texture, and
    /// publishes ToggleOptions so listeners see the image is gone.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        PrintSession.IsSnapEnabled = false;
        if (CurrentSnapshot != null)
        {
            GlHelper.Enqueue(CurrentSnapshot);
            CurrentSnapshot = null;
        }
        MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions());
    }

    /// <summary>
    /// Compares the model with the first selected face's group id; the list must not be empty, and
    /// the shown callers check its count first.
    /// </summary>
    private bool IsSelectedModel(MiteZa.objects.StlModel model)
    {
        return model.Id == this.faceSelectionList.GetItems()[0].GetGroupId();
    }

    private bool MatchesSelectedModel(MiteZa.objects.StlModel model)
    {
        return model.Id.Equals(this.faceSelectionList.GetItems()[0].GetGroupId());
    }
}

/// <summary>
/// Draws five spokes from the centre, 0.9 long and 3 wide, in the node line colour.
/// </summary>
internal sealed class FiveSpokeIcon : GlyphRenderer
{
    protected override void Initialize()
    {
        this.DrawSpokes(new SkiaSharp.SKPoint(0.5f, 0.5f), 0.9f, 5, PrintSession.GetAppSettings().NodeLineColor, 3f);
    }
}

/// <summary>
/// Draws two posts at x 0.2 and x 0.8 with a dot on top of each. Two base segments at y 0.95 leave
/// a gap between x 0.4 and x 0.6.
/// </summary>
internal sealed class CrossedLinesIcon : GlyphRenderer
{
    protected override void Initialize()
    {
        this.DrawLine(0.2f, 0.2f, 0.2f, 1f, UiTheme.GetOutlineColor(), 2f);
        this.DrawLine(0.8f, 0.2f, 0.8f, 1f, SkiaSharp.SKColors.Gray, 2f);
        this.DrawLine(0f, 0.95f, 0.4f, 0.95f, UiTheme.GetShadowColor(), 3f);
        this.DrawLine(0.6f, 0.95f, 0.95f, 0.95f, SkiaSharp.SKColors.Gray, 3f);
        this.DrawDot(new SkiaSharp.SKPoint(0.2f, 0.2f), 0.4f, UiTheme.GetAccentColor(), false);
        this.DrawDot(new SkiaSharp.SKPoint(0.8f, 0.2f), 0.4f, SkiaSharp.SKColors.LightGray, false);
    }
}

/// <summary>
/// Draws four posts from y 0.4 downwards and a filled dot at (0.5,0.4), plus a red cross in the
/// top-left quarter from 0.05 to 0.45.
/// </summary>
internal sealed class GridIcon : GlyphRenderer
{
    protected override void Initialize()
    {
        this.DrawLine(0.2f, 0.4f, 0.2f, 1f, UiTheme.GetOutlineColor(), 2f);
        this.DrawLine(0.4f, 0.4f, 0.4f, 1f, UiTheme.GetOutlineColor(), 2f);
        this.DrawLine(0.6f, 0.4f, 0.6f, 1f, UiTheme.GetOutlineColor(), 2f);
        this.DrawLine(0.8f, 0.4f, 0.8f, 1f, UiTheme.GetOutlineColor(), 2f);
        this.DrawDot(new SkiaSharp.SKPoint(0.5f, 0.4f), 0.6f, UiTheme.GetFillColor(), false);
        this.DrawLine(0.05f, 0.05f, 0.45000002f, 0.45000002f, SkiaSharp.SKColors.Red, 2f);
        this.DrawLine(0.45000002f, 0.05f, 0.05f, 0.45000002f, SkiaSharp.SKColors.Red, 2f);
    }
}

/// <summary>
/// Begin removes the wrapped copy from PrintSession.LinkedCopies and Advance adds it again.
/// Complete removes it once more by calling Begin.
/// </summary>
internal sealed class LinkedCopyItem : Timestamp, IProgressReporter
{
    private MiteZa.fobject.FLinkedCopy linkedCopy;

    public LinkedCopyItem(MiteZa.fobject.FLinkedCopy linkedCopy)
    {
        this.LinkedCopy = linkedCopy;
    }

    public MiteZa.fobject.FLinkedCopy LinkedCopy
    {
        get { return this.linkedCopy; }
        set { this.linkedCopy = value; }
    }

    public void Begin()
    {
        PrintSession.LinkedCopies.Remove(this.LinkedCopy);
    }

    public void Advance()
    {
        PrintSession.LinkedCopies.Add(this.LinkedCopy);
    }

    public void Complete()
    {
        this.Begin();
    }

    /// <summary>
    /// Appends the copy's name to a pooled string.
    /// </summary>
    public string GetStatusText()
    {
        return StringPool.GetString(313783506) + this.LinkedCopy.Name;
    }
}

/// <summary>
/// Draws a frame with the top-right corner left open: the top runs to x 0.4 and the right side
/// stops at y 0.6. A triangle fills that corner, and a diagonal runs from (0.9,0.1) to (0.5,0.5).
/// </summary>
internal sealed class ArrowIcon : GlyphRenderer
{
    protected override void Initialize()
    {
        SkiaSharp.SKColor color = this.ForegroundColor();
        float width = 4f;
        this.DrawLine(0f, 0f, 0.4f, 0f, color, width);
        this.DrawLine(0f, 0f, 0f, 1f, color, width);
        this.DrawLine(0f, 1f, 1f, 1f, color, width);
        this.DrawLine(1f, 1f, 1f, 0.6f, color, width);
        SkiaSharp.SKPoint[] points = new SkiaSharp.SKPoint[]
        {
            new SkiaSharp.SKPoint(0.6f, 0f),
            new SkiaSharp.SKPoint(1f, 0f),
            new SkiaSharp.SKPoint(1f, 0.4f)
        };
        this.DrawPolygon(points, color, false, StringPool.GetString(313769862), 1f);
        this.DrawLine(0.9f, 0.1f, 0.5f, 0.5f, color, 4f);
    }
}
