/*
 * Presents a panel for picking machine profiles from a downloaded list plus built-in entries, and
 * adds the chosen ones to the app settings. The constructor builds and wires the controls,
 * registers TryLoadMachines as the accept check and starts the list download. The download's
 * callbacks are marshalled to the UI thread, where ApplyLoad appends the built-in entries and
 * RefreshList filters the list by search text and type. Accepting fills pendingMachines, and
 * ProcessNext handles one entry at a time; each completion dequeues the next, and an empty queue
 * resets the base control. Update keeps at least one machine configured, or offers to exit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MiteZa;
using MiteZa.fsettings;

internal sealed class MachineSelectionViewModel
  : ControlPanelBase
{
  /// <summary>
  /// Source list for RefreshList; a successful load replaces it with the downloaded list, and
  /// ApplyLoad then appends the built-in entries.
  /// </summary>
  private List<FMachineListDto> machines;
  /// <summary>
  /// Profiles still to add. TryLoadMachines and OnMachineActivated fill it; ProcessNext and the
  /// completion handlers drain it one entry at a time.
  /// </summary>
  private Queue<FMachineListDto> pendingMachines;
  private SettingsManager settingsManager;
  private GridLayout layout;
  private TextBox2 searchBox;
  private ISelectableList<ImageListItem> typeSelector;
  private IMessageBox machineList;
  private StatusLabel countLabel;
  private IFileEntry fileEntry;
  private ProgressBar progressBar;
  private IPreviewItem previewItem;
  private static readonly int MaxEntries = 100;

  public MachineSelectionViewModel(IPanelView view) : base(view, ResourceStrings.ResourceText064(), true, true, false)
  {
    this.machines = new List<FMachineListDto>();
    this.pendingMachines = new Queue<FMachineListDto>();
    this.settingsManager = new SettingsManager();
    this.layout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
    this.searchBox = AppBootstrap.ViewRegistry.CreateTextItem(string.Empty, string.Empty);
    this.typeSelector = AppBootstrap.ViewRegistry.CreateObjectItem<ImageListItem>(string.Empty, string.Empty);
    this.machineList = AppBootstrap.ViewRegistry.CreateMessageBox(MaxEntries);
    this.countLabel = AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty);
    this.fileEntry = AppBootstrap.ViewRegistry.CreateFileEntry(null, ResourceStrings.LocalizedString0162(), null, null);
    this.progressBar = AppBootstrap.ViewRegistry.CreateSeparatorItem();
    this.previewItem = AppBootstrap.ViewRegistry.CreatePreviewItem(string.Empty, string.Empty, false, string.Empty);
    // RefreshList reads index 0 as all types for this white label (index n is MachineType n-1),
    // and otherwise index 0 as the downloaded profiles and any other index as the built-in ones.
    List<ImageListItem> options = new List<ImageListItem> { new ImageListItem(string.Empty, string.Empty) };
    if (WhiteLabel.Axtra3d == UiTheme.GetWhiteLabel())
      options.AddRange(ReflectionMapper.GetEnumOptions(typeof(MachineType)));
    else
      options.Add(new ImageListItem(string.Empty, string.Empty));
    this.typeSelector.FObjects = options;
    this.typeSelector.SetSelectedIndex(0);
    this.InitializeCharts(true);
    this.layout.AddColumns(new float[] { 100f });
    this.layout.AddRow(new object[] { this.typeSelector });
    this.layout.AddRow(new object[] { this.searchBox });
    this.layout.AddRow(new object[] { this.machineList });
    this.layout.AddRow(new object[] { this.countLabel });
    this.layout.AddRow(new object[] { this.previewItem });
    this.layout.AddRow(new object[] { this.fileEntry });
    this.layout.AddRow(new object[] { this.progressBar });
    this.baseControl.AddItems(new INamedObject[] { this.layout, this.chart });
    // The list's progress event passes the clicked machine's Guid as its sender, and a name change
    // on fileEntry reloads the whole list.
    this.searchBox.AddChanged(new EventHandler(this.OnSearchChanged));
    this.typeSelector.AddFinished(new EventHandler(this.OnTypeChanged));
    this.machineList.AddFinished(new EventHandler(this.OnSelectionChanged));
    this.machineList.AddProgressChanged(new EventHandler(this.OnMachineActivated));
    this.fileEntry.AddNameChanged(new EventHandler(this.OnRetryClick));
    // Adding runs asynchronously, so the accept check always refuses and the last completion
    // closes the view itself.
    view.SetCanExecute(new Func<bool>(this.TryLoadMachines));
    // The download starts at once, and the controls stay hidden until ApplyLoad shows them again.
    this.LoadMachineList();
  }

  public bool TryLoadMachines()
  {
    // The visibility of primarySeries serves as the accept switch. SetControlsEnabled and
    // OnSelectionChanged turn it off while loading or while nothing is selected.
    if (!this.primarySeries.GetIsVisible())
      return false;

    if (this.machineList.GetResults().Count == 0)
    {
      AppBootstrap.GetLogger().ShowInfoWithTitle(ResourceStrings.ResourceString313708374(), ResourceStrings.ResourceString313706644());
      return false;
    }

    // Each result is the MachineId tag given to ShowMessage; ids with no match in machines are
    // skipped. Only the first entry starts here, and the completions start the rest.
    this.pendingMachines.Clear();
    using (List<object>.Enumerator enumerator = this.machineList.GetResults().GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        MachineIdFilter filter = new MachineIdFilter();
        filter.TargetId = enumerator.Current;
        FMachineListDto machineListDto = this.machines.FirstOrDefault<FMachineListDto>(new Func<FMachineListDto, bool>(filter.MatchesId));
        if (machineListDto != null)
          this.pendingMachines.Enqueue(machineListDto);
      }
    }
    if (this.pendingMachines.Count > 0)
      this.ProcessNext(this.pendingMachines.Dequeue());
    return false;
  }

  protected override void OnPrimaryChanged(object a, EventArgs d)
  {
  }

  protected override void OnSecondaryChanged(object a, EventArgs d)
  {
  }

  public override void Update()
  {
    base.Update();
    // With no machines configured, confirming exits the process with code 0. Declining re-checks
    // the count and then adds one validated DLP machine under a pooled name.
    if (PrintSession.GetAppSettings().Machines2.Count != 0)
      return;
    if (AppBootstrap.GetLogger().Confirm(ResourceStrings.GetString197(), ResourceStrings.GetText280()))
    {
      Environment.Exit(0);
    }
    else
    {
      if (PrintSession.GetAppSettings().Machines2.Count != 0)
        return;
      Machine machine = new Machine(MachineType.DLP, StringPool.GetString(313755335));
      MachineHelpers.ValidateMachine(machine);
      PrintSession.GetAppSettings().Machines2.Add(machine);
    }
  }

  public void RefreshList()
  {
    // OrderBy on a bool puts false before true, so non-default entries come first and each group
    // is sorted by name. Example: default "Zeta", custom "Beta", custom "Alpha" gives Alpha, Beta,
    // Zeta.
    List<FMachineListDto> list = ((IEnumerable<FMachineListDto>) this.machines.OrderBy<FMachineListDto, bool>((Func<FMachineListDto, bool>) (a => a.IsDefault)).ThenBy<FMachineListDto, string>((Func<FMachineListDto, string>) (a => a.Name))).ToList<FMachineListDto>();
    // The search text is lower-cased and trimmed, so a box holding only spaces applies no search
    // filter.
    if (!string.IsNullOrEmpty(this.searchBox.GetFileName().ToLower().Trim()))
      list = list.Where<FMachineListDto>(new Func<FMachineListDto, bool>(this.MatchesSearch)).ToList<FMachineListDto>();
    if (WhiteLabel.Axtra3d == UiTheme.GetWhiteLabel())
    {
      if (this.typeSelector.GetSelectedIndex() != 0)
      {
        TypeFilter typeFilter = new TypeFilter();
        typeFilter.Type = (MachineType) (this.typeSelector.GetSelectedIndex() - 1);
        list = list.Where<FMachineListDto>(new Func<FMachineListDto, bool>(typeFilter.MatchesType)).ToList<FMachineListDto>();
      }
    }
    else if (this.typeSelector.GetSelectedIndex() != 0)
      list = list.Where<FMachineListDto>(new Func<FMachineListDto, bool>(PredicateCache.Instance.IsDefaultMachine)).ToList<FMachineListDto>();
    else
      list = list.Where<FMachineListDto>(new Func<FMachineListDto, bool>(PredicateCache.Instance.IsCustomMachine)).ToList<FMachineListDto>();
    // Each row carries its MachineId as tag, which TryLoadMachines and OnMachineActivated use to
    // find the entry again.
    this.machineList.ClearItems();
    foreach (FMachineListDto machineListDto in list)
      this.machineList.ShowMessage(machineListDto.Name, machineListDto.Image, machineListDto.GetUpdateDetails(), (object) machineListDto.MachineId);
    // One match shows a pooled prefix with the singular text; more show the count, a separator and
    // the plural text, e.g. "3" + separator + text; none clears the label.
    if (list.Count > 0)
    {
      if (list.Count == 1)
      {
        this.countLabel.SetFileName(StringPool.GetString(313611788) + ResourceStrings.ResourceText055());
      }
      else
      {
        this.countLabel.SetFileName(list.Count.ToString() + StringPool.GetString(313760837) + ResourceStrings.ResourceText064());
      }
    }
    else
    {
      this.countLabel.SetFileName(string.Empty);
    }
  }

  /// <summary>
  /// Controls are hidden or shown rather than disabled. Progress and caption are reset in both
  /// cases, and accept stays off after enabling while nothing is selected.
  /// </summary>
  private void SetControlsEnabled(bool a)
  {
    this.primarySeries.SetIsVisible(a);
    this.fileEntry.SetIsVisible(a);
    this.typeSelector.SetIsVisible(a);
    this.previewItem.SetIsVisible(a);
    this.searchBox.SetIsVisible(a);
    this.progressBar.SetValue(0);
    this.captionLabel.SetFileName(string.Empty);
    if (a && this.machineList.GetResults().Count == 0)
      this.primarySeries.SetIsVisible(false);
  }

  /// <summary>
  /// Progress and completion come through OnListProgress and OnListLoaded, which pass their work to
  /// InvokeOnMain.
  /// </summary>
  private void LoadMachineList()
  {
    this.SetControlsEnabled(false);
    this.captionLabel.SetFileName(ResourceStrings.GetText301() + StringPool.GetString(313610033));
    this.settingsManager.DownloadMachineList(1, new ProgressCallback(this.OnListProgress), new CompletionCallback(this.OnListLoaded), true);
  }

  /// <summary>
  /// ConnectState carries the entry and this panel, so that its progress callback and AddAndFinish
  /// can reach the controls and the queue.
  /// </summary>
  private void ProcessNext(FMachineListDto a)
  {
    ConnectState state = new ConnectState();
    state.Machine = a;
    state.Owner = this;
    // A default profile needs no download: it is created from its type and name on the UI
    // thread once the accept check has returned, and the UI is not disabled.
    if (state.Machine.IsDefault)
    {
      Task.Run(() => SelectionHelper.InvokeOnMain(new Action(state.AddAndFinish)));
    }
    else
    {
      this.SetControlsEnabled(false);
      this.captionLabel.SetFileName(ResourceStrings.GetText301());
      // A non-default profile is downloaded by its TypeId, with the preview item's value passed
      // along.
      this.settingsManager.DownloadMachine(100, state.Machine.TypeId, this.previewItem.GetValue(), new ProgressCallback(state.ReportConnectProgress), new CompletionCallback(this.OnMachineLoaded));
    }
  }

  private void OnMachineLoaded(bool a, object d, string o)
  {
    this.SetControlsEnabled(true);
    // On error the message is shown without the pooled substring, and the handler returns without
    // dequeuing, so the rest of the queue waits until the next accept clears it.
    if (a)
    {
      if (!string.IsNullOrEmpty(o))
        AppBootstrap.GetLogger().ShowError(o.Replace(StringPool.GetString(313761006), string.Empty));
      return;
    }
    if (d != null)
    {
      // A successful result is cast to Machine and given ids. A non-empty format name from the
      // printer service is shown as a warning; the machine is then added and its name made unique.
      Machine m = (Machine) d;
      MachineHelpers.AssignMachineIds(m);
      string message = AppBootstrap.GetPrinterService().GetFormatName(m.SliceFormatId);
      if (!string.IsNullOrEmpty(message))
        AppBootstrap.GetLogger().ShowMessage(message, ResourceStrings.GetString179(), AlertLevel.Warning);
      PrintSession.GetAppSettings().Machines2.Add(m);
      PrintSession.MakeMachineNameUnique(m);
    }
    // A null result with no error only moves on to the next entry.
    if (this.pendingMachines.Count > 0)
      this.ProcessNext(this.pendingMachines.Dequeue());
    else
      this.baseControl.Reset();
  }

  private void OnSearchChanged(object a, EventArgs d) => this.RefreshList();

  private void OnTypeChanged(object a, EventArgs d) => this.RefreshList();

  private void OnRetryClick(object a, EventArgs d) => this.LoadMachineList();

  private void OnSelectionChanged(object a, EventArgs d) => this.primarySeries.SetIsVisible(this.machineList.GetResults().Count > 0);

  /// <summary>
  /// The sender is the clicked row's Guid. A match replaces the queue with just that entry; with no
  /// match, any entries left from an earlier run are processed instead.
  /// </summary>
  private void OnMachineActivated(object a, EventArgs d)
  {
    Guid machineId = (Guid) a;
    FMachineListDto machineListDto = this.machines.FirstOrDefault<FMachineListDto>((Func<FMachineListDto, bool>) (m => m.MachineId == machineId));
    if (machineListDto != null)
    {
      this.pendingMachines.Clear();
      this.pendingMachines.Enqueue(machineListDto);
    }
    if (this.pendingMachines.Count > 0)
      this.ProcessNext(this.pendingMachines.Dequeue());
  }

  private void OnReloadClick(object a, EventArgs d) => this.LoadMachineList();

  /// <summary>
  /// A case-insensitive substring test: search " Pro " becomes "pro", which matches "MyPro X".
  /// </summary>
  private bool MatchesSearch(FMachineListDto a) => 
    a.Name.ToLower().Contains(
      this.searchBox.GetFileName().ToLower().Trim()
    );

  /// <summary>
  /// Only the message and percent are used; they are copied into a ProgressUpdate so that the UI
  /// thread applies them.
  /// </summary>
  private void OnListProgress(string a, int d, int o, string t)
  {
    ProgressUpdate update = new ProgressUpdate();
    update.Owner = this;
    update.Message = a;
    update.Percent = d;
    SelectionHelper.InvokeOnMain(new Action(update.ApplyProgress));
  }

  /// <summary>
  /// The error flag, message and result are captured so that ApplyLoad can run them on the UI
  /// thread.
  /// </summary>
  private void OnListLoaded(bool a, object d, string o)
  {
    ListLoadState state = new ListLoadState();
    state.Owner = this;
    state.IsError = a;
    state.Message = o;
    state.Result = d;
    SelectionHelper.InvokeOnMain(new Action(state.ApplyLoad));
  }

  private sealed class ProgressUpdate
  {
    public string Message;
    public int Percent;
    public MachineSelectionViewModel Owner;

    internal void ApplyProgress()
    {
      this.Owner.captionLabel.SetFileName(this.Message);
      this.Owner.progressBar.SetValue(this.Percent);
    }
  }

  private sealed class ListLoadState
  {
    public bool IsError;
    public string Message;
    public object Result;
    public MachineSelectionViewModel Owner;

    /// <summary>
    /// On error the previous machines list is kept and the error is shown after three blank lines.
    /// In both cases DLP, SLA and Inkjet entries are appended, with DLPSLA added only for Axtra3d,
    /// before the list refreshes.
    /// </summary>
    internal void ApplyLoad()
    {
      this.Owner.SetControlsEnabled(true);
      if (this.IsError)
      {
        if (!string.IsNullOrEmpty(this.Message))
          AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceString002() + Environment.NewLine + Environment.NewLine + Environment.NewLine + this.Message.Replace(StringPool.GetString(313761006), string.Empty));
      }
      else
        this.Owner.machines = (List<FMachineListDto>) this.Result;
      this.Owner.machines.Add(new FMachineListDto(MachineType.DLP));
      this.Owner.machines.Add(new FMachineListDto(MachineType.SLA));
      this.Owner.machines.Add(new FMachineListDto(MachineType.Inkjet));
      if (UiTheme.GetWhiteLabel() == WhiteLabel.Axtra3d)
        this.Owner.machines.Add(new FMachineListDto(MachineType.DLPSLA));
      this.Owner.RefreshList();
    }
  }

  private sealed class MachineIdFilter
  {
    public object TargetId;

    /// <summary>
    /// Unboxes the row tag to a Guid, so the tag must be a boxed Guid or the cast throws.
    /// </summary>
    internal bool MatchesId(FMachineListDto a) => a.MachineId == (Guid) this.TargetId;
  }

  private sealed class MachineGuidFilter
  {
    public Guid TargetGuid;

    internal bool MatchesGuid(FMachineListDto a) => a.MachineId == this.TargetGuid;
  }

  private sealed class StatusUpdate
  {
    public string Status;
    public int Progress;
    public ConnectState Owner;

    internal void ApplyStatus()
    {
      this.Owner.Owner.captionLabel.SetFileName(this.Status);
      this.Owner.Owner.progressBar.SetValue(this.Progress);
    }
  }

  [Serializable]
  private sealed class PredicateCache
  {
    public static Func<FMachineListDto, bool> DefaultOrder;
    public static Func<FMachineListDto, string> NameOrder;
    public static Func<FMachineListDto, bool> DefaultOnly;
    public static Func<FMachineListDto, bool> CustomOnly;
    public static readonly PredicateCache Instance = new PredicateCache();

    /// <summary>
    /// These instance methods are the filters RefreshList uses when the white label is not Axtra3d.
    /// </summary>
    internal bool IsDefaultMachine(FMachineListDto a) => a.IsDefault;

    internal bool IsCustomMachine(FMachineListDto a) => !a.IsDefault;
  }

  /// <summary>
  /// Per-entry state for ProcessNext: the entry, the owning panel and a lazily cached delegate for
  /// the final reset.
  /// </summary>
  private sealed class ConnectState
  {
    public FMachineListDto Machine;
    public MachineSelectionViewModel Owner;
    public Action ReturnAction;

    /// <summary>
    /// Runs on the UI thread through InvokeOnMain, sent from a worker so the accept check returns
    /// first, and continues the queue from there.
    /// </summary>
    internal void AddAndFinish()
    {
      Machine m = new Machine(this.Machine.Type, this.Machine.Name);
      PrintSession.GetAppSettings().Machines2.Add(m);
      PrintSession.MakeMachineNameUnique(m);
      if (this.Owner.pendingMachines.Count > 0)
      {
        this.Owner.ProcessNext(this.Owner.pendingMachines.Dequeue());
      }
      else
      {
        // At the end of the queue, the reset is posted once more through InvokeOnMain, and the
        // delegate is created on first use and then reused.
        SelectionHelper.InvokeOnMain(this.ReturnAction ?? (this.ReturnAction = new Action(this.ShowReady)));
      }
    }

    internal void ShowReady()
    {
      this.Owner.baseControl.Reset();
    }

    /// <summary>
    /// Like OnListProgress, only the status text and percent are used; they are marshalled to the
    /// UI thread through a StatusUpdate.
    /// </summary>
    internal void ReportConnectProgress(string a, int d, int o, string t)
    {
      StatusUpdate update = new StatusUpdate();
      update.Owner = this;
      update.Status = a;
      update.Progress = d;
      SelectionHelper.InvokeOnMain(new Action(update.ApplyStatus));
    }
  }

  private sealed class TypeFilter
  {
    public MachineType Type;

    /// <summary>
    /// Used for the Axtra3d type filter, where selector index k maps to MachineType k-1.
    /// </summary>
    internal bool MatchesType(FMachineListDto a) => a.Type == this.Type;
  }
}
