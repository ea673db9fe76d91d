/*
 * Holds the support types for tool panels and commands: an attribute that adds a prefix to its
 * key, a plain settings record, an abstract panel base, a background mesh job, two small glyph
 * renderers, a view toggle and a headless command. A panel derived from ComponentBase calls
 * Initialize. That builds its controls through the subclass, restores item captions from the
 * shared UISerialization list in the app settings, then runs three hooks. Dispose writes those
 * captions back into the same list and removes message bus subscriptions keyed by the panel's
 * instance id. MeshProcessingTask takes each model's first child mesh through a fixed series of
 * analysis steps, reporting progress as it goes. CriticalAreaToggle flips a global drawing flag,
 * while MachineExportCommand checks its arguments, selects a matching machine and writes the
 * machine, print profile and support profile to the headless output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;
using MiteZa.fsettings;
using MiteZa.objects;

internal sealed class LocalizedKeyAttribute : System.Attribute
{
    /// <summary>
    /// Leaves Key null until the property is set.
    /// </summary>
    public LocalizedKeyAttribute()
    {
    }
    /// <summary>
    /// Adds the pooled prefix only when the key does not already start with it, so an already
    /// prefixed key is not doubled; a null key throws at StartsWith.
    /// </summary>
    public LocalizedKeyAttribute(string key)
    {
        Key = key;
        if (!Key.StartsWith(StringPool.GetString(313729478)))
        {
            Key = StringPool.GetString(313729478) + key;
        }
    }
    public string Key { get; set; }
}
public sealed class SettingEntry
{
    public string Kind { get; set; }
    public int currentvalue { get; set; }
    public int defaultvalue { get; set; }
    public string tooltip { get; set; }
    public string showname { get; set; }
    public bool visible { get; set; }
    public bool enable { get; set; }
    public List<string> showlist { get; set; }
    public List<string> valuelist { get; set; }
}
internal abstract class ComponentBase : ToolBase, IDisposable
{
    private string name;
    private SKBitmap icon;
    private Type targetType;
    public readonly Document source;
    /// <summary>
    /// Starts fresh for each instance and is also the token Dispose uses to find and remove message
    /// bus subscriptions, so changing it through SetInstanceId before Dispose changes which
    /// subscriptions go.
    /// </summary>
    private Guid instanceId = Guid.NewGuid();
    private bool enabled = true;
    protected IFileEntry primaryControl;
    protected IFileEntry secondaryControl;
    protected GridLayout layout;
    protected StatusLabel caption;
    protected bool isBusy;
    protected bool isLoaded;
    /// <summary>
    /// Takes the name, target type and icon from the document descriptor, with the thumbnail
    /// created from a null argument.
    /// </summary>
    public ComponentBase(Document source, DocumentBase document)
    {
        this.source = source;
        SetName(document.GetToolName());
        SetTargetType(document.ItemType());
        SetIcon(document.CreateThumbnail(null));
    }
    /// <summary>
    /// The icon is 24 pixels on cross-platform builds and 16 otherwise.
    /// </summary>
    public ComponentBase(Document source, string name, Type targetType)
    {
        this.source = source;
        SetName(name);
        int size = 24;
        if (!AppBootstrap.IsCrossPlatform)
        {
            size = 16;
        }

        SetTargetType(targetType);
        SetIcon(IconCache.GetIcon(targetType, size));
    }
    public Guid GetInstanceId()
    {
        return instanceId;
    }
    public void SetInstanceId(Guid id)
    {
        instanceId = id;
    }
    public string GetName()
    {
        return name;
    }
    public void SetName(string value)
    {
        name = value;
    }
    public SKBitmap GetIcon()
    {
        return icon;
    }
    public void SetIcon(SKBitmap value)
    {
        icon = value;
    }
    public Type GetTargetType()
    {
        return targetType;
    }
    public void SetTargetType(Type value)
    {
        targetType = value;
    }
    public bool IsEnabled()
    {
        return enabled;
    }
    public void SetEnabled(bool value)
    {
        enabled = value;
    }
    /// <summary>
    /// Creates the secondary control and the caption inline, the same way CreateSecondaryControl
    /// and CreateCaption do. It then fills columns weighted 30/40/30 with primary, caption and
    /// secondary in that order.
    /// </summary>
    protected void BuildThreeColumnLayout()
    {
        layout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
        CreatePrimaryControl();
        secondaryControl = AppBootstrap.ViewRegistry.CreateFileEntry(OnSecondaryChanged, ResourceStrings.ResourceText312(), IconCache.GetIcon(typeof(PolylineIconDrawer), null), null);
        caption = AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty);
        layout.AddColumns(30f, 40f, 30f);
        layout.AddControls(primaryControl, caption, secondaryControl);
    }
    /// <summary>
    /// Places the primary control and a pooled string in columns weighted 30/70; no secondary
    /// control is created here, so CanConfirm returns false and OnActiveChanged needs a subclass to
    /// create one first.
    /// </summary>
    protected void BuildTwoColumnLayout()
    {
        layout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
        CreatePrimaryControl();
        layout.AddColumns(30f, 70f);
        layout.AddControls(primaryControl, StringPool.GetString(313760837));
    }
    protected void CreatePrimaryControl()
    {
        primaryControl = AppBootstrap.ViewRegistry.CreateFileEntry(OnPrimaryClick, ResourceStrings.GetText280(), IconCache.GetIcon(typeof(CrossGuidePainter), null), null);
        primaryControl.SetNote(ResourceStrings.GetText281());
    }
    protected void CreateCaption()
    {
        caption = AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty);
    }
    protected void CreateSecondaryControl()
    {
        secondaryControl = AppBootstrap.ViewRegistry.CreateFileEntry(OnSecondaryChanged, ResourceStrings.ResourceText312(), IconCache.GetIcon(typeof(PolylineIconDrawer), null), null);
    }
    /// <summary>
    /// CreateControls must run before LoadSettings so the items exist when captions are restored. A
    /// null UISerialization list is ignored by LoadSettings. The hooks then fire as OnLoaded,
    /// OnInitialized, OnShown.
    /// </summary>
    protected void Initialize()
    {
        CreateControls();
        LoadSettings(PrintSession.GetAppSettings().UISerialization);
        OnLoaded();
        OnInitialized();
        OnShown();
    }
    protected abstract void CreateControls();
    protected virtual void OnInitialized()
    {
    }
    protected virtual void OnLoaded()
    {
    }
    protected virtual void OnShown()
    {
    }
    /// <summary>
    /// By default the primary button closes whatever tool is active on the main form.
    /// </summary>
    protected virtual void OnPrimaryClick(object sender, EventArgs e)
    {
        AppBootstrap.GetMainForm().CloseActiveTool();
    }
    protected abstract void RefreshPanel();
    protected abstract void OnSecondaryChanged(object sender, EventArgs e);
    /// <summary>
    /// Relies on secondaryControl being set; hiding it also makes CanConfirm return false.
    /// </summary>
    protected virtual void OnActiveChanged(bool active)
    {
        secondaryControl.SetIsVisible(active);
    }
    /// <summary>
    /// Lets outside code run the secondary action as if the control had raised it, with the control
    /// as sender.
    /// </summary>
    public void RaiseSecondaryClick()
    {
        OnSecondaryChanged(secondaryControl, EventArgs.Empty);
    }
    /// <summary>
    /// The secondary control is the panel's apply button; it can be confirmed only while it exists
    /// and is shown (OnActiveChanged hides it when the action is unavailable).
    /// </summary>
    public bool CanConfirm()
    {
        return secondaryControl != null && secondaryControl.GetIsVisible();
    }
    public void Refresh()
    {
        source.DoNothing();
    }
    /// <summary>
    /// Does nothing for a compact source and skips locked items. Each key is upserted: the first
    /// entry with that key gets the item's caption, otherwise a new entry is appended. For example,
    /// an existing entry for an item named Width is overwritten in place, while a new item adds one
    /// entry.
    /// </summary>
    public void SaveSettings(List<FSettingsKeyValue> settings)
    {
        if (source.IsCompact())
        {
            return;
        }

        foreach (IVisualItem item in source.GetItems())
        {
            if (item.Locked)
            {
                continue;
            }

            string key = GetSettingKey(item);
            bool found = false;
            for (int i = 0; i < settings.Count; i++)
            {
                if (settings[i].Key.Equals(key))
                {
                    settings[i].Value = item.GetCaption();
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                settings.Add(new FSettingsKeyValue(key, item.GetCaption()));
            }
        }
    }
    /// <summary>
    /// Joins the source caption, a pooled separator and the item name, so items with the same name
    /// under different source captions get different keys.
    /// </summary>
    private string GetSettingKey(IVisualItem item)
    {
        return source.Caption() + StringPool.GetString(313769127) + item.GetName();
    }
    /// <summary>
    /// Every entry with a matching key is applied and the loop does not break, so if the list holds
    /// the same key twice, the later entry's value is the one that remains.
    /// </summary>
    public void LoadSettings(List<FSettingsKeyValue> settings)
    {
        if (settings == null || source.IsCompact())
        {
            return;
        }

        foreach (IVisualItem item in source.GetItems())
        {
            if (item.Locked)
            {
                continue;
            }

            string key = GetSettingKey(item);
            for (int i = 0; i < settings.Count; i++)
            {
                if (settings[i].Key.Equals(key))
                {
                    item.SetCaption(settings[i].Value);
                }
            }
        }
    }

    /// <summary>
    /// Creates the shared list if it is missing so SaveSettings has somewhere to write;
    /// unsubscribing happens only when the bus reports at least one subscription for this
    /// instance's token.
    /// </summary>
    public virtual void Dispose()
    {
        if (PrintSession.GetAppSettings().UISerialization == null)
        {
            PrintSession.GetAppSettings().UISerialization = new List<FSettingsKeyValue>();
        }

        SaveSettings(PrintSession.GetAppSettings().UISerialization);
        if (MessageBus.GetInstance().CountByToken(GetInstanceId()) > 0)
        {
            MessageBus.GetInstance().UnsubscribeByToken(GetInstanceId());
        }
    }
}
internal sealed class MeshProcessingTask : BackgroundJobBase, IReportSession, IDisposable
{
    private List<StlModel> models;
    public MeshProcessingTask(ProgressCallback callback, ExportContext context, List<StlModel> models) : base(context, callback)
    {
        this.models = models;
    }
    /// <summary>
    /// A model with no children is skipped, and a first child that is not a ConnectedMesh is left
    /// untouched. Progress is reported as message, current, total and model name, climbing 0, 10,
    /// 20, 30, 40, then 80 out of 100, so intersection finding covers the 40 to 80 span.
    /// </summary>
    protected override void ExecuteCore()
    {
        foreach (StlModel model in models)
        {
            FoldableMesh mesh = model.GetChildren().FirstOrDefault();
            if (mesh == null)
                continue;

            if (mesh is ConnectedMesh connected)
            {
                GetWriter()(StringPool.GetString(313723466), 0, 100, model.Name);
                GetWriter()(StringPool.GetString(313723444), 10, 100, model.Name);
                connected.BuildCreaseEdges(0, 0, false);
                GetWriter()(StringPool.GetString(313723422), 20, 100, model.Name);
                connected.BuildBoundaryLoopsIndexed();
                GetWriter()(StringPool.GetString(313723400), 30, 100, model.Name);
                connected.MarkCreaseVertices();
                GetWriter()(StringPool.GetString(313723635), 40, 100, model.Name);
                connected.FindIntersections();
                GetWriter()(StringPool.GetString(313723444), 80, 100, model.Name);
                // Only the second item of the returned tuple is kept, stored as pickedFace; the
                // label array is dropped.
                Tuple<int[], int> components = connected.LabelComponents(null);
                connected.pickedFace = components.Item2;
            }
        }

        // The final 100 of 100 report carries an empty model name. Running is cleared before
        // resultCallback receives the stopped flag and a null result.
        GetWriter()(StringPool.GetString(313723608), 100, 100, string.Empty);
        running = false;
        resultCallback(stopped, null);
    }
}
internal sealed class BorderOverlay : GlyphRenderer
{
    protected override void Initialize()
    {
        // One unfilled rectangle at 0.1, 0.1 with both sizes 0.8, drawn in the node line colour
        // with width 1.
        DrawRectangle(0.1f, 0.1f, 0.8f, 0.8f, PrintSession.GetAppSettings().NodeLineColor, false, 1f);
    }
}
internal sealed class MarkerOverlay : GlyphRenderer
{
    protected override void Initialize()
    {
        // The dot and the ring share centre 0.5, 0.5 and size 0.8; drawing the fill first keeps
        // the ring outline and the triangle that follows on top of it.
        DrawDot(new SKPoint(0.5f, 0.5f), 0.8f, UiTheme.GetFillColor(), false);
        DrawRing(new SKPoint(0.5f, 0.5f), 0.8f, ForegroundColor(), OutlineWidth);
        DrawPolygon(new SKPoint[]
        {
        new SKPoint(0.45f, 0.5f),
        new SKPoint(0.45f, 0.9f),
        new SKPoint(0.05f, 0.95f)
        }, ForegroundColor(), false, StringPool.GetString(313769862), 1f);
    }
}
/// <summary>
/// Toggles the app-wide DrawCriticalArea flag and keeps its own icon, item type and active state in
/// step with it.
/// </summary>
[MenuItem(CommandCategory.View, "With the critical surface preview you can quickly enable or disable the visibilty of critical build area's on your parts. You can find this setting also in the configuration window.", 0)]
internal sealed class CriticalAreaToggle : ViewBase
{
    /// <summary>
    /// Stored freely, but GetOption hides it when the item is not printable.
    /// </summary>
    private int option;
    public CriticalAreaToggle() : base(StringPool.GetString(313597062))
    {
        SetTag(StringPool.GetString(313741991));
        SetDescription(StringPool.GetString(313741965));
        SetItemType(typeof(ArcAndDotDrawing));
    }
    public override string GetToolName()
    {
        return ResourceStrings.ResourceString173();
    }
    public override string GetToolDescription()
    {
        return ResourceStrings.ResourceString174();
    }
    /// <summary>
    /// Each call flips the flag, so two changes restore the original state. Refresh then updates
    /// this item before the ToggleOptions message is published to other listeners.
    /// </summary>
    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
        PrintSession.GetAppSettings().DrawCriticalArea = !PrintSession.GetAppSettings().DrawCriticalArea;
        Refresh();
        MessageBus.GetInstance().Publish(new ToggleOptions(true, false, false, false, false, true));
    }
    /// <summary>
    /// When the flag is on, both the icon and the item type use ArcAndDotDrawing; when it is off,
    /// both use ShapeDemo2. Active mirrors the flag.
    /// </summary>
    public override void Refresh()
    {
        SKBitmap arg = (!PrintSession.GetAppSettings().DrawCriticalArea ? IconCache.GetIcon(typeof(ShapeDemo2), null) : IconCache.GetIcon(typeof(ArcAndDotDrawing), null));
        RaiseThumbnailChanged(arg);
        Type arg2 = (PrintSession.GetAppSettings().DrawCriticalArea ? typeof(ArcAndDotDrawing) : typeof(ShapeDemo2));
        SetItemType(arg2);
        SetActive(PrintSession.GetAppSettings().DrawCriticalArea);
    }
    /// <summary>
    /// Returns 0 whenever Printable is false, whatever value was set.
    /// </summary>
    public int GetOption()
    {
        if (!Printable())
        {
            return 0;
        }

        return option;
    }
    public void SetOption(int value)
    {
        option = value;
    }
}
internal sealed class MachineExportCommand : DocumentBase
{
    public MachineExportCommand() : base(StringPool.GetString(313594849))
    {
        SetTag(StringPool.GetString(313594825));
        SetDescription(StringPool.GetString(313594825));
        SetExpanded(false);
        SetVisible(true);
        SetPriority(1);
    }
    public override string GetToolName()
    {
        return StringPool.GetString(313594825);
    }
    public override string GetToolDescription()
    {
        return StringPool.GetString(313594825);
    }
    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
    }
    /// <summary>
    /// The machine, print profile and support profile are read from the session only after
    /// SelectMachine, so the three lines reflect the state after the switch. Each line is pooled
    /// label, id, separator, name and closing text.
    /// </summary>
    public CommandResult Run(MachineIdentity2 identity)
    {
        PrintSession.SelectMachine(identity.MachineId);
        AppBootstrap.WriteHeadlessLine(string.Concat(
            StringPool.GetString(313650832),
            PrintSession.GetCurrentMachine().Id.ToString(),
            StringPool.GetString(313760837),
            PrintSession.GetCurrentMachine().Name,
            StringPool.GetString(313757252)));
        AppBootstrap.WriteHeadlessLine(string.Concat(
            StringPool.GetString(313651067),
            PrintSession.GetCurrentPrintProfile().PId.ToString(),
            StringPool.GetString(313760837),
            PrintSession.GetCurrentPrintProfile().PName,
            StringPool.GetString(313757252)));
        AppBootstrap.WriteHeadlessLine(string.Concat(
            StringPool.GetString(313651036),
            PrintSession.GetCurrentSupportProfile().SId.ToString(),
            StringPool.GetString(313760837),
            PrintSession.GetCurrentSupportProfile().SName,
            StringPool.GetString(313757252)));
        return CommandResult.Success;
    }
    /// <summary>
    /// ValidateFilters decides whether the arguments are acceptable and returns InvalidArguments if
    /// not. If no configured machine's Id equals the requested MachineId, a message is written and
    /// Error is returned. Only then does Run select the machine.
    /// </summary>
    public override CommandResult Execute(params string[] args)
    {
        MachineFilter filter = new MachineFilter();
        filter.Command = new MachineIdentity2();
        if (!filter.Command.ValidateFilters(args))
        {
            return CommandResult.InvalidArguments;
        }

        if (PrintSession.GetAppSettings().Machines2.Count(filter.MatchesMachine) == 0)
        {
            AppBootstrap.WriteHeadlessLine(StringPool.GetString(313651007));
            return CommandResult.Error;
        }

        return Run(filter.Command);
    }
    /// <summary>
    /// Writes the title with a pooled substring removed, a separator, and the DescribeProperties
    /// text of a new MachineIdentity2.
    /// </summary>
    public override void Persist()
    {
        MachineIdentity2 identity = new MachineIdentity2();
        AppBootstrap.WriteHeadlessLine(Title().Replace(StringPool.GetString(313782613), string.Empty) + StringPool.GetString(313760837) + identity.DescribeProperties());
    }
    /// <summary>
    /// Holds the parsed identity so that MatchesMachine can be passed to Count as a predicate;
    /// machines match when their Id equals the requested MachineId.
    /// </summary>
    private sealed class MachineFilter
    {
        public MachineIdentity2 Command;
        internal bool MatchesMachine(Machine machine)
        {
            return machine.Id.Equals(Command.MachineId);
        }
    }
}
