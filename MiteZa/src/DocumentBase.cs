/*
 * Base for tool pages, holding their title, identity, flags and metadata behind getter and setter
 * pairs. Some setters (active, printable, highlighted, item type) and the thumbnail call also push
 * the new value to every child ActionSet through a callback queued on the main thread. Change
 * handlers are kept in one delegate that is updated without locks; OnChanged invokes it and then,
 * if the page is marked modified, records the page as the toolbar's change notifier. Licence and
 * tenant helpers read the shared app session and theme.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using MiteZa.fservices.KeyService;
using SkiaSharp;

public abstract class DocumentBase : CommandItemBase
{
  /// <summary>
  /// Listeners told of state changes; the constructor starts it as an empty list, so the notifying
  /// setters can loop over it at once.
  /// </summary>
  private List<ActionSet> childItems;

  public abstract string GetToolName();

  public abstract string GetToolDescription();

  public int DefaultHeight = 1036;

  public bool Selected;

  private bool active;

  private bool printable = true;

  private bool highlighted = true;

  private bool modified;

  private EventHandler changed;

  private object data;

  private string tag;

  private string description;

  private string category;

  private bool locked;

  private bool deletable = true;

  private bool draggable = true;

  /// <summary>
  /// Decides which cached icon CreateThumbnail returns.
  /// </summary>
  private Type itemType = typeof(EmptyDemo);

  private FKey key;

  private bool hidden;

  private bool frozen;

  private string title;

  private Guid identifier;

  private bool expanded = true;

  private bool enabled = true;

  private bool visible;

  private int priority = -1;

  /// <summary>
  /// Each instance gets a fresh Guid, so two pages with the same title still have different
  /// identifiers.
  /// </summary>
  public DocumentBase(string title) : base()
  {
    SetTitle(title);
    SetIdentifier(Guid.NewGuid());
    SetChildItems(new List<ActionSet>());
  }

  [System.Runtime.CompilerServices.SpecialName]
  public List<ActionSet> ChildItems()
  {
    return childItems;
  }

  [System.Runtime.CompilerServices.SpecialName]
  public void SetChildItems(List<ActionSet> items)
  {
    childItems = items;
  }

  /// <summary>
  /// Lock-free subscribe: builds the combined delegate from the current value and swaps it in only
  /// if no other thread changed the field meanwhile, otherwise retries with the newer value.
  /// </summary>
  public void AddChangedHandler(EventHandler handler)
  {
    EventHandler eventHandler1 = changed;
    EventHandler comparand;
    do
    {
      comparand = eventHandler1;
      EventHandler value = (EventHandler)Delegate.Combine(comparand, handler);
      eventHandler1 = Interlocked.CompareExchange(ref changed, value, comparand);
    } while (eventHandler1 != comparand);
  }

  /// <summary>
  /// Same retry loop as AddChangedHandler; removing a handler that was never added leaves the
  /// delegate as it was.
  /// </summary>
  public void RemoveChangedHandler(EventHandler handler)
  {
    EventHandler eventHandler1 = changed;
    EventHandler comparand;
    do
    {
      comparand = eventHandler1;
      EventHandler value = (EventHandler)Delegate.Remove(comparand, handler);
      eventHandler1 = Interlocked.CompareExchange(ref changed, value, comparand);
    } while (eventHandler1 != comparand);
  }

  /// <summary>
  /// Subscribers run first, and the notifier is set only for a modified page, so SetModified(true)
  /// must come before raising the event.
  /// </summary>
  protected virtual void OnChanged(EventArgs e)
  {
    changed?.Invoke(this, e);
    if (IsModified())
    {
      ToolbarCommands.CommandChangedNotifier = this;
    }
  }

  [System.Runtime.CompilerServices.SpecialName]
  public string Title()
  {
    return title;
  }

  [System.Runtime.CompilerServices.SpecialName]
  public void SetTitle(string value)
  {
    title = value;
  }

  public Guid GetIdentifier()
  {
    return identifier;
  }

  public void SetIdentifier(Guid value)
  {
    identifier = value;
  }

  [System.Runtime.CompilerServices.SpecialName]
  public bool IsActive()
  {
    return active;
  }

  /// <summary>
  /// Stores the flag first, then queues each child's OnVisible with the new value on the main
  /// thread, so the callbacks run after this method returns.
  /// </summary>
  [System.Runtime.CompilerServices.SpecialName]
  public void SetActive(bool value)
  {
    active = value;
    foreach (ActionSet item in ChildItems())
      SelectionHelper.InvokeOnMain(() => item.OnVisible?.Invoke(value));
  }

  [System.Runtime.CompilerServices.SpecialName]
  public bool Printable()
  {
    return printable;
  }

  /// <summary>
  /// Printable changes reach the children through their OnToggled callback.
  /// </summary>
  [System.Runtime.CompilerServices.SpecialName]
  public void SetPrintable(bool value)
  {
    printable = value;
    foreach (ActionSet item in ChildItems())
      SelectionHelper.InvokeOnMain(() => item.OnToggled?.Invoke(value));
  }

  public bool IsModified()
  {
    return modified;
  }

  public void SetModified(bool value)
  {
    modified = value;
  }

  [System.Runtime.CompilerServices.SpecialName]
  public bool Highlighted()
  {
    return highlighted;
  }

  /// <summary>
  /// Highlighted changes reach the children through OnEnabled, not a callback of their own.
  /// </summary>
  [System.Runtime.CompilerServices.SpecialName]
  public void SetHighlighted(bool value)
  {
    highlighted = value;
    foreach (ActionSet item in ChildItems())
      SelectionHelper.InvokeOnMain(() => item.OnEnabled?.Invoke(value));
  }

  public object GetData()
  {
    return data;
  }

  public void SetData(object value)
  {
    data = value;
  }

  public string GetTag()
  {
    return tag;
  }

  public void SetTag(string value)
  {
    tag = value;
  }

  public string GetDescription()
  {
    return description;
  }

  public void SetDescription(string value)
  {
    description = value;
  }

  [System.Runtime.CompilerServices.SpecialName]
  public string GetCategory()
  {
    return category;
  }

  public void SetCategory(string value)
  {
    category = value;
  }

  [System.Runtime.CompilerServices.SpecialName]
  public bool Locked()
  {
    return locked;
  }

  [System.Runtime.CompilerServices.SpecialName]
  public void SetLocked(bool value)
  {
    locked = value;
  }

  [System.Runtime.CompilerServices.SpecialName]
  public bool Deletable()
  {
    return deletable;
  }

  [System.Runtime.CompilerServices.SpecialName]
  public void SetDeletable(bool value)
  {
    deletable = value;
  }

  [System.Runtime.CompilerServices.SpecialName]
  public bool Draggable()
  {
    return draggable;
  }

  [System.Runtime.CompilerServices.SpecialName]
  public void SetDraggable(bool value)
  {
    draggable = value;
  }

  [System.Runtime.CompilerServices.SpecialName]
  public Type ItemType()
  {
    return itemType;
  }

  /// <summary>
  /// A new item type resets each child, which can then request a new thumbnail for the type.
  /// </summary>
  public void SetItemType(Type value)
  {
    itemType = value;
    foreach (ActionSet item in ChildItems())
      SelectionHelper.InvokeOnMain(() => item.OnReset?.Invoke());
  }

  /// <summary>
  /// The icon comes from IconCache keyed by ItemType; the optional size is passed on unchanged.
  /// </summary>
  public SKBitmap CreateThumbnail(int? size = null)
  {
    return IconCache.GetIcon(ItemType(), size);
  }

  /// <summary>
  /// Fans a finished bitmap out to every child's OnImageReady on the main thread.
  /// </summary>
  [System.Runtime.CompilerServices.SpecialName]
  public void RaiseThumbnailChanged(SKBitmap bitmap)
  {
    foreach (ActionSet item in ChildItems())
      SelectionHelper.InvokeOnMain(() => item.OnImageReady?.Invoke(bitmap));
  }

  [System.Runtime.CompilerServices.SpecialName]
  public FKey Key()
  {
    return key;
  }

  [System.Runtime.CompilerServices.SpecialName]
  public void SetKey(FKey value)
  {
    key = value;
  }

  [System.Runtime.CompilerServices.SpecialName]
  public bool Hidden()
  {
    return hidden;
  }

  [System.Runtime.CompilerServices.SpecialName]
  public void SetHidden(bool value)
  {
    hidden = value;
  }

  [System.Runtime.CompilerServices.SpecialName]
  public bool Frozen()
  {
    return frozen;
  }

  [System.Runtime.CompilerServices.SpecialName]
  public void SetFrozen(bool value)
  {
    frozen = value;
  }

  [System.Runtime.CompilerServices.SpecialName]
  public bool Expanded()
  {
    return expanded;
  }

  [System.Runtime.CompilerServices.SpecialName]
  public void SetExpanded(bool value)
  {
    expanded = value;
  }

  public bool IsEnabled()
  {
    return enabled;
  }

  public void SetEnabled(bool value)
  {
    enabled = value;
  }

  public bool IsVisible()
  {
    return visible;
  }

  public void SetVisible(bool value)
  {
    visible = value;
  }

  public int GetPriority()
  {
    return priority;
  }

  public void SetPriority(int value)
  {
    priority = value;
  }

  public virtual void Refresh()
  {
  }

  public virtual List<ImageItem> GetProperties2()
  {
    return new List<ImageItem>();
  }

  public void RaiseChanged()
  {
    OnChanged(EventArgs.Empty);
  }

  public void RaiseChanged(EventArgs e)
  {
    OnChanged(e);
  }

  /// <summary>
  /// The default command does nothing and reports success.
  /// </summary>
  public virtual CommandResult Execute(params string[] args)
  {
    return CommandResult.Success;
  }

  /// <summary>
  /// Writes the title to headless output with every occurrence of one pooled substring removed.
  /// </summary>
  public virtual void Persist()
  {
    AppBootstrap.WriteHeadlessLine(Title().Replace(StringPool.GetString(313782613), string.Empty));
  }

  /// <summary>
  /// Activates the given tool for the document on the main form; this page's own state is not used.
  /// </summary>
  public void Attach(ToolBase tool, Document document)
  {
    MainPresenter presenter = AppBootstrap.GetMainForm();
    presenter.ActivateTool(tool, document, false);
  }

  public virtual bool IsSupported()
  {
    return true;
  }

  /// <summary>
  /// Empty for a trial session that is not activated, or when there is no app identifier; otherwise
  /// the identifier is wrapped in two pooled strings.
  /// </summary>
  public string GetTenantLabel()
  {
    if (!AppBootstrap.GetAppSession().IsActivated() && AppBootstrap.GetAppSession().IsTrial())
      return string.Empty;
    if (string.IsNullOrEmpty(UiTheme.GetAppIdentifier()))
      return string.Empty;
    return $"{StringPool.GetString(313762144)}{UiTheme.GetAppIdentifier()}{StringPool.GetString(313762152)}";
  }

  /// <summary>
  /// Uses the same guards and wrappers as GetTenantLabel, but the identifier replaces a placeholder
  /// inside a resource template.
  /// </summary>
  public string GetTenantLabelNormalized()
  {
    if (!AppBootstrap.GetAppSession().IsActivated() && AppBootstrap.GetAppSession().IsTrial())
      return string.Empty;
    if (string.IsNullOrEmpty(UiTheme.GetAppIdentifier()))
      return string.Empty;
    return $"{StringPool.GetString(313762144)}{ResourceStrings.ResourceString232().Replace(StringPool.GetString(313643091), UiTheme.GetAppIdentifier())}{StringPool.GetString(313762152)}";
  }

  /// <summary>
  /// The theme's busy flag gates everything: when it is false the result is false even for an
  /// activated session; when it is true, an Industrial or ServerLicense feature or activation gives
  /// true.
  /// </summary>
  protected bool HasPaidLicense()
  {
    if (!UiTheme.GetIsBusy())
      return false;
    if (AppBootstrap.GetAppSession().HasFeature(FeatureKind.Industrial))
      return true;
    if (AppBootstrap.GetAppSession().HasFeature(FeatureKind.ServerLicense))
      return true;
    if (AppBootstrap.GetAppSession().IsActivated())
      return true;
    return false;
  }
}
