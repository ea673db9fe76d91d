/*
 * Shows a text preview made by rendering a parts template against the visible models and, when
 * allowed, the current print profile. The constructor builds the renderer, restores the machine's
 * saved template or a default, and subscribes to five bus messages that each trigger a refresh. It
 * then renders once. One button toggles the text box between rendered output and editing the
 * template; leaving edit mode saves the text to the machine and re-renders. The other button opens
 * a dialog.
 */
using System;
using SkiaSharp;
using MiteZa.objects;

internal sealed class PartsPreviewView : ComponentBase
{
    /// <summary>
    /// Renderer that turns the template text into preview text; RefreshPrintProfileSelector
    /// rebuilds it and includes the print profile type only when CanExportUnlocked allows.
    /// </summary>
    private TemplateRenderer selPrintProfile;
    /// <summary>
    /// Current template text, not rendered output; it comes from the machine, the default, or the
    /// box when editing ends.
    /// </summary>
    private string _value;
    private bool _firstPrintProfileDisplay;
    private GridLayout layout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
    private TextBox2 chosenProfileName = AppBootstrap.ViewRegistry.CreateTextItem(StringPool.GetString(313611094), String.Empty);
    private IFileEntry selector = AppBootstrap.ViewRegistry.CreateFileEntry(null, ResourceStrings.ResourceString200(), IconCache.GetIcon(typeof(CurveSampleView), default(int?)), null);
    private IFileEntry showTemplateButton = AppBootstrap.ViewRegistry.CreateFileEntry(null, ResourceStrings.GetString014(), null, null);
    private SKColor backgroundHighLighter = SKColors.White;

    public PartsPreviewView(Document document) : base(document, ToolbarCommands.PartInfo)
    {
        // The renderer is built before the first RefreshDisplayData at the end, which would
        // otherwise leave the box empty.
        RefreshPrintProfileSelector();
        Initialize();

        // A blank or whitespace-only saved template counts as none, so the default is used.
        if (!String.IsNullOrWhiteSpace(PrintSession.GetCurrentMachine().SelectedPartsTemplate))
        {
            SetText(PrintSession.GetCurrentMachine().SelectedPartsTemplate);
        }
        else
        {
            SetText(MakeInitialPartsTemplate());
        }

        MessageBus.GetInstance().Subscribe<SelectionChangedMessage>(OnSelectionChanged, GetInstanceId());
        MessageBus.GetInstance().Subscribe<CommitEvent>(OnCommit, GetInstanceId());
        MessageBus.GetInstance().Subscribe<DisplayFlagState>(OnDisplayFlagsChanged, GetInstanceId());
        MessageBus.GetInstance().Subscribe<SettingsChangedMessage>(OnSettingsChanged, GetInstanceId());
        MessageBus.GetInstance().Subscribe<AreasChangedArgs>(OnAreasChanged, GetInstanceId());
        RefreshDisplayData();
    }


    private string MakeInitialPartsTemplate()
    {
        return StringPool.GetString(313611077);
    }
    
    private string GetSelectedPrintProfileName()
    {
        return _value;
    }

    private void SetText(string value)
    {
        _value = value;
    }

    /// <summary>
    /// The controls are made with the fields; this lays out the two buttons above the template box.
    /// </summary>
    protected override void CreateControls()
    {
        layout.AddColumns(50f, 50f);
        layout.AddRow(selector, showTemplateButton);
        layout.AddRow(chosenProfileName);
        source.AddItems(new INamedObject[] { layout });
    }

    protected override void OnInitialized()
    {
        selector.AddNameChanged(HandleSelectorClick);
        showTemplateButton.AddNameChanged(HandleShowTemplateClick);
    }

    private void HandleShowTemplateClick(object? sender, EventArgs e)
    {
        if (selPrintProfile == null)
        {
            return;
        }
        string templateText = selPrintProfile.ToText();
        // Shows the renderer's ToText result in an 800 by 600 dialog; before a renderer exists the
        // click does nothing.
        new DiameterDialog(800, 600, ResourceStrings.GetString145(), templateText, null).Update();
    }

    private void HandleSelectorClick(object? sender, EventArgs e)
    {
        // Leaving edit mode: the box text becomes the template and is saved on the current
        // machine. The flag is cleared before RefreshDisplayData, which would otherwise return
        // early and leave the template text showing.
        if (_firstPrintProfileDisplay)
        {
            _firstPrintProfileDisplay = false;
            SetText(chosenProfileName.GetFileName());
            PrintSession.GetCurrentMachine().SelectedPartsTemplate = chosenProfileName.GetFileName();
            if (!UiTheme.darkTheme)
            {
                chosenProfileName.SkBackColor = SKColors.White;
            }
            RefreshDisplayData();
            selector.SetFileName(ResourceStrings.ResourceString200());
            selector.SetPreview(IconCache.GetIcon(typeof(CurveSampleView), default(int?)));
            return;
        }

        // Entering edit mode: the box shows the template itself instead of the rendered output,
        // highlighted yellow on a light theme, and the button switches to its other label and
        // icon.
        _firstPrintProfileDisplay = true;
        chosenProfileName.SetFileName(GetSelectedPrintProfileName());
        if (!UiTheme.darkTheme)
        {
            chosenProfileName.SkBackColor = SKColors.LightYellow;
        }
        selector.SetFileName(ResourceStrings.ResourceString313726208());
        selector.SetPreview(IconCache.GetIcon(typeof(PolygonSample2), default(int?)));
    }

    private void OnAreasChanged(AreasChangedArgs message)
    {
        RefreshDisplayData();
    }

    private void OnSettingsChanged(SettingsChangedMessage message)
    {
        RefreshPrintProfileSelector();
        RefreshDisplayData();
    }

    private void RefreshPrintProfileSelector()
    {
        // Without unlocked export the renderer knows only PartGeometry, and RefreshDisplayData
        // also skips adding the profile as a source.
        if (!PrintProfileRules.CanExportUnlocked(PrintSession.GetCurrentPrintProfile()))
        {
            selPrintProfile = new TemplateRenderer(new Type[] { typeof(PartGeometry) });
            return;
        }
        selPrintProfile = new TemplateRenderer(new Type[] { typeof(PartGeometry), typeof(MiteZa.fsettings.PrintProfile) });
    }

    private void OnDisplayFlagsChanged(DisplayFlagState message)
    {
        RefreshDisplayData();
    }

    private void OnCommit(CommitEvent message)
    {
        RefreshDisplayData();
    }

    private void OnSelectionChanged(SelectionChangedMessage message)
    {
        RefreshDisplayData();
    }

    protected override void RefreshPanel() => RefreshDisplayData();
    private void RefreshDisplayData()
    {
        // While the template is being edited the box keeps the edited text.
        if (_firstPrintProfileDisplay)
        {
            return;
        }
        this.isLoaded = true;
        string previewText = string.Empty;
        // With no visible models a fixed message is shown instead of rendering.
        if (PrintSession.CountVisibleModels() == 0)
        {
            previewText = ResourceStrings.ResourceText263();
        }
        else
        {
            // Every visible model is added once (count 1) to a fresh PartGeometry, and
            // UpdatePricesAndSlices runs before it is used as a source.
            PartGeometry pPrintProfile = new PartGeometry();
            pPrintProfile.Reset();
            
            foreach (StlModel model in PrintSession.GetVisibleModels())
            {
                pPrintProfile.AddStlPart(model, 1);
            }
            pPrintProfile.UpdatePricesAndSlices();

            if (selPrintProfile != null)
            {
                // Previous output is cleared and sources re-added on each refresh; the profile
                // goes in only while export is unlocked, checked again here.
                selPrintProfile.ClearOutput();
                if (PrintProfileRules.CanExportUnlocked(PrintSession.GetCurrentPrintProfile()))
                {
                    selPrintProfile.AddSource(PrintSession.GetCurrentPrintProfile());
                }
                selPrintProfile.AddSource(pPrintProfile);
                selPrintProfile.RenderTemplate(GetSelectedPrintProfileName());
                previewText = selPrintProfile.GetOutput();
            }
        }
        // The text box is updated through SelectionHelper.InvokeOnMain; an empty previewText is
        // written when no renderer exists.
        SelectionHelper.InvokeOnMain(() =>
        {
            chosenProfileName.SetFileName(previewText);
        });
        this.isLoaded = false;
    }

    public override void Dispose()
    {
        base.Dispose();
    }

    protected override void OnSecondaryChanged(object sender, EventArgs e)
    {
    }
}
