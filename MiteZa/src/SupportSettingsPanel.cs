/*
 * Collects per-part orientation and support settings plus nesting options, then runs them as a
 * LinkedCopyNestingTask. Each part is one grid row whose check, label, version editor,
 * optimization selector and profile list sit at the same index in five parallel lists, matching
 * its OrientationSettings in partSettings. The header row's controls copy their values into every
 * part row. Submit writes the checked rows back into their settings and installs the task as the
 * session's active overlay, locking the panel. The task's progress and finish callbacks update the
 * bar and caption and unlock the panel, and CanClose refuses to close while that overlay is open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.fsettings;

internal sealed class SupportSettingsPanel : ControlPanelBase
{
  private List<OrientationSettings> partSettings;
  private GridLayout headerLayout;
  private IPreviewItem selectAllCheck;
  private IntEditor allVersionEditor;
  private EnumSelector<AutoOrientateOptimization> allOptimizationSelector;
  private ISelectableList<SupportProfile> allProfileList;
  private GridLayout partsLayout;
  private List<IPreviewItem> partChecks;
  private List<StatusLabel> partLabels;
  private List<IntEditor> versionEditors;
  private List<EnumSelector<AutoOrientateOptimization>> optimizationSelectors;
  private List<ISelectableList<SupportProfile>> profileLists;
  private Label2 headerLabel;
  private Label2 optionsLabel;
  private Label2 nestLabel;
  private GridLayout optionsLayout;
  private GridLayout nestLayout;
  private ComboControl nestModeCombo;
  private NumericInput spacingInput;
  private IntEditor copiesEditor;
  private EnumSelector<NestOrigin> nestOriginSelector;
  private IPreviewItem linkedCheck;
  private ProgressBar progressBar;

  /// <summary>
  /// One row per part in the scene, each starting from its OrientationSettings; the header row
  /// sets every part at once. Nesting starts from the nesting defaults. Accepting runs Submit,
  /// closing asks CanClose.
  /// </summary>
  public SupportSettingsPanel(IPanelView view) : base(view, ResourceStrings.GetText178(), true, true, false)
  {
    IServiceFactory f = AppBootstrap.ViewRegistry;
    // One profile list object is shared by the header list and every part row.
    List<SupportProfile> profiles = PrintSession.GetCurrentMachine().supportprofiles;
    this.partSettings = PrintSession.Models.Select(model => new OrientationSettings(model)).ToList();
    this.headerLabel = f.CreateGroupItem(ResourceStrings.GetText178(), null);
    this.headerLayout = f.CreateMultiGroupItem(null);
    this.selectAllCheck = f.CreatePreviewItem(string.Empty, string.Empty, true, string.Empty);
    // The header editors start at version 1 and Surface optimization; changing them overwrites all
    // part rows.
    this.allVersionEditor = f.CreateRangeItem(string.Empty, 1, 1, 1000, 1, string.Empty, string.Empty);
    this.allOptimizationSelector = f.CreateEnumItem<AutoOrientateOptimization>(string.Empty, string.Empty);
    this.allOptimizationSelector.SetValue(AutoOrientateOptimization.Surface);
    this.allProfileList = f.CreateObjectItem<SupportProfile>(string.Empty, string.Empty);
    this.allProfileList.FObjects = profiles;
    this.partsLayout = f.CreateMultiGroupItem(null);
    this.partChecks = new List<IPreviewItem>();
    this.partLabels = new List<StatusLabel>();
    this.versionEditors = new List<IntEditor>();
    this.optimizationSelectors = new List<EnumSelector<AutoOrientateOptimization>>();
    this.profileLists = new List<ISelectableList<SupportProfile>>();
    // Both layouts use the same five column widths so the header cells line up above the part
    // columns; the header's empty string fills the label column.
    float[] columns = new float[] { 10f, 30f, 15f, 20f, 25f };
    this.headerLayout.AddColumns(columns);
    this.headerLayout.AddRow(new object[] { this.selectAllCheck, string.Empty, this.allVersionEditor, this.allOptimizationSelector, this.allProfileList });
    this.partsLayout.AddColumns(columns);
    foreach (OrientationSettings settings in this.partSettings)
    {
      IPreviewItem check = f.CreatePreviewItem(string.Empty, string.Empty, settings.IsEnabled, string.Empty);
      StatusLabel label = f.CreateFolderItem(settings.Part.Name);
      IntEditor version = f.CreateRangeItem(string.Empty, settings.Version, 1, 1000, 1, string.Empty, string.Empty);
      EnumSelector<AutoOrientateOptimization> optimization = f.CreateEnumItem<AutoOrientateOptimization>(string.Empty, string.Empty);
      optimization.SetValue(settings.Optimization);
      ISelectableList<SupportProfile> profileList = f.CreateObjectItem<SupportProfile>(string.Empty, string.Empty);
      profileList.FObjects = profiles;
      // Preselects the profile whose SName equals the stored name; with no match the selection is
      // null.
      profileList.FSelectedObject = profiles.FirstOrDefault(p => p.SName == settings.SupportProfileName);
      // All five lists get one entry per part in partSettings order, so index i addresses the same
      // part everywhere; Submit and the header handlers rely on that.
      this.partChecks.Add(check);
      this.partLabels.Add(label);
      this.versionEditors.Add(version);
      this.optimizationSelectors.Add(optimization);
      this.profileLists.Add(profileList);
      this.partsLayout.AddRow(new object[] { check, label, version, optimization, profileList });
    }
    this.headerLabel.AddChild(this.headerLayout);
    this.headerLabel.AddChild(this.partsLayout);
    // The modes are irregular nesting, rectangular nesting (which has an origin) and none, as
    // Submit reads the index; the first two are named as the nesting algorithms.
    List<ImageListItem> algorithms = ReflectionMapper.GetEnumOptions(typeof(NestAlgoritm));
    NestingSettings defaults = new NestingSettings();
    this.nestLabel = f.CreateGroupItem(ToolbarCommands.Nesting.GetToolName(), null);
    this.nestLayout = f.CreateMultiGroupItem(null);
    // Index 0 is irregular, index 1 rectangular, and the empty third entry, index 2, means no
    // nesting.
    this.nestModeCombo = f.CreateComboItem(string.Empty, new List<string> { algorithms[(int)NestAlgoritm.Irregular].ReadDisplayName(), algorithms[(int)NestAlgoritm.Rectangular].ReadDisplayName(), string.Empty }, null);
    // Spacing and copies start from a fresh NestingSettings, copiesEditor from its
    // NrOfRotationsToTry, and their values are passed to the task.
    this.spacingInput = f.CreateBoxItem(string.Empty, defaults.Margin, 0.1f, 1000f, 0.2f, StringPool.GetString(313765065), string.Empty);
    this.copiesEditor = f.CreateRangeItem(string.Empty, defaults.NrOfRotationsToTry, 1, 50, 1, string.Empty, string.Empty);
    this.nestOriginSelector = f.CreateEnumItem<NestOrigin>(string.Empty, string.Empty);
    this.nestOriginSelector.SetValue(defaults.Origin);
    this.nestLayout.AddColumns(new float[] { 100f });
    this.nestLayout.AddRow(new object[] { this.nestModeCombo });
    this.nestLayout.AddRow(new object[] { this.spacingInput });
    this.nestLayout.AddRow(new object[] { this.copiesEditor });
    this.nestLayout.AddRow(new object[] { this.nestOriginSelector });
    this.nestLabel.AddChild(this.nestLayout);
    this.optionsLabel = f.CreateGroupItem(string.Empty, null);
    this.optionsLayout = f.CreateMultiGroupItem(null);
    this.linkedCheck = f.CreatePreviewItem(string.Empty, string.Empty, false, string.Empty);
    this.progressBar = f.CreateSeparatorItem();
    this.optionsLayout.AddColumns(new float[] { 100f });
    this.optionsLayout.AddRow(new object[] { this.linkedCheck });
    this.optionsLayout.AddRow(new object[] { this.progressBar });
    this.optionsLabel.AddChild(this.optionsLayout);
    this.InitializeCharts(true);
    this.baseControl.AddItems(new INamedObject[] { this.headerLabel, this.nestLabel, this.optionsLabel, this.chart });
    this.selectAllCheck.AddSelectionChanged(new EventHandler(this.OnSelectAllChanged));
    this.allVersionEditor.AddChanged(new EventHandler(this.OnAllVersionChanged));
    this.allOptimizationSelector.AddSelectionListener(new EventHandler(this.OnAllOptimizationChanged));
    this.allProfileList.AddFinished(new EventHandler(this.OnAllProfileChanged));
    this.nestModeCombo.AddSelectedIndexChangedHandler(new EventHandler(this.OnNestModeChanged));
    // The view gets Submit as its execute check and CanClose as its validator.
    view.SetCanExecute(new Func<bool>(this.Submit));
    view.SetValidator(new Func<bool>(this.CanClose));
    // Sets the origin selector's visibility for the initial selection, since the change handler
    // only runs on later changes.
    this.UpdateNestOrigin();
  }

  protected void UpdateNestOrigin()
  {
    // The origin is shown only for index 1, the rectangular mode.
    this.nestOriginSelector.SetIsVisible(this.nestModeCombo.GetSelectedIndex() == 1);
  }

  protected override void OnPrimaryChanged(object sender, EventArgs e)
  {
  }

  protected override void OnSecondaryChanged(object sender, EventArgs e)
  {
  }

  public bool Submit()
  {
    List<OrientationSettings> selected = new List<OrientationSettings>();
    for (int i = 0; i < this.partSettings.Count; i++)
    {
      // Unchecked rows are skipped, and their settings objects keep their old values, including
      // IsEnabled.
      if (this.partChecks[i].GetIsSelected())
      {
        OrientationSettings settings = this.partSettings[i];
        settings.Version = this.versionEditors[i].GetValue();
        settings.Optimization = this.optimizationSelectors[i].GetSelectedValue();
        // The settings objects in partSettings are changed in place, and those same objects go to
        // the task.
        settings.SupportProfileName = this.profileLists[i].FSelectedObject.SName;
        settings.IsEnabled = true;
        selected.Add(settings);
      }
    }
    // Every added entry has IsEnabled set, so this is true exactly when no row is checked.
    if (selected.Count<OrientationSettings>(s => s.IsEnabled) == 0)
    {
      AppBootstrap.GetLogger().ShowMessage(ResourceStrings.ResourceString313706644(), ResourceStrings.ResourceString313706644(), AlertLevel.Warning);
      return false;
    }
    // Mode index 0 gives nesting on and irregular, index 1 gives nesting on and not irregular, and
    // index 2 gives nesting off.
    PrintSession.SetActiveOverlay(new LinkedCopyNestingTask(
      this.linkedCheck.GetIsSelected(),
      selected,
      new ExportContext(this.OnNestingFinished),
      new ProgressCallback(this.OnNestingProgress),
      this.nestModeCombo.GetSelectedIndex() != 2,
      this.nestModeCombo.GetSelectedIndex() == 0,
      this.spacingInput.GetValue(),
      this.nestOriginSelector.GetSelectedValue(),
      this.copiesEditor.GetValue()));
    // After installing the task, the panel hides its primary series, disables its controls and
    // sets the secondary series' file name. Submit returns false on every path, including this
    // one.
    PrintSession.GetActiveOverlay().SetActive(false);
    this.primarySeries.SetIsVisible(false);
    this.baseControl.SetEnabled(false);
    this.secondarySeries.SetFileName(ResourceStrings.GetText234());
    return false;
  }

  public bool CanClose()
  {
    // While a task overlay is open, closing is refused. A confirmed prompt also hides both series,
    // re-enables the controls and calls Open2 on the overlay.
    if (PrintSession.GetActiveOverlay() != null && PrintSession.GetActiveOverlay().IsOpen())
    {
      if (AppBootstrap.GetLogger().Confirm(ResourceStrings.GetText119(), ResourceStrings.GetText119()))
      {
        this.secondarySeries.SetIsVisible(false);
        this.primarySeries.SetIsVisible(false);
        this.baseControl.SetEnabled(true);
        PrintSession.GetActiveOverlay().Open2();
      }
      return false;
    }
    return true;
  }

  private void OnNestModeChanged(object sender, EventArgs e)
  {
    this.UpdateNestOrigin();
  }

  private void OnAllProfileChanged(object sender, EventArgs e)
  {
    // Each row gets the same profile object that is selected in the header list.
    foreach (ISelectableList<SupportProfile> profileList in this.profileLists)
      profileList.FSelectedObject = this.allProfileList.FSelectedObject;
  }

  private void OnAllOptimizationChanged(object sender, EventArgs e)
  {
    foreach (EnumSelector<AutoOrientateOptimization> selector in this.optimizationSelectors)
      selector.SetValue(this.allOptimizationSelector.GetSelectedValue());
  }

  private void OnAllVersionChanged(object sender, EventArgs e)
  {
    foreach (IntEditor editor in this.versionEditors)
      editor.SetValue(this.allVersionEditor.GetValue());
  }

  private void OnSelectAllChanged(object sender, EventArgs e)
  {
    // Checking or unchecking the header check sets every part row to match.
    foreach (IPreviewItem check in this.partChecks)
      check.SetIsSelected(this.selectAllCheck.GetIsSelected());
  }

  private void OnNestingProgress(string message, int current, int total, string detail)
  {
    SelectionHelper.InvokeOnMain(() =>
    {
      this.progressBar.SetValue(MathUtil.Percent(current, total));
      // The caption joins current and total, each formatted with a pooled format string, with the
      // message and detail, using pooled separators.
      this.captionLabel.SetText(current.ToString(StringPool.GetString(313730350)) + StringPool.GetString(313761022) + total.ToString(StringPool.GetString(313730350)) + StringPool.GetString(313625041) + message + StringPool.GetString(313625041) + detail);
    });
  }

  private void OnNestingFinished(bool success, string message)
  {
    SelectionHelper.InvokeOnMain(() =>
    {
      this.progressBar.SetValue(0);
      this.captionLabel.SetText(string.Empty);
      // The overlay may already be gone, hence the null-conditional write; clearing it afterwards
      // lets CanClose allow closing again.
      PrintSession.GetActiveOverlay()?.WriteLine(message);
      PrintSession.SetActiveOverlay(null);
      this.secondarySeries.SetIsVisible(true);
      this.primarySeries.SetIsVisible(true);
      this.baseControl.SetEnabled(true);
      this.secondarySeries.SetFileName(ResourceStrings.GetText280());
      // Restores the panel, resets the secondary series' label, publishes a ToggleOptions with
      // every flag true and resets the default view's camera, whatever the outcome.
      MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions(true, true, true, true, true, true));
      ToolbarCommands.DefaultView.ResetCamera(null, null);
    });
  }

  public override void Dispose()
  {
    base.Dispose();
  }
}
