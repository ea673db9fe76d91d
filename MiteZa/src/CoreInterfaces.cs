/// <summary>
/// Declares the contracts between the program's widgets, background jobs, machine links and
/// settings persistence, plus a few enums and data structs passed between them. Many interfaces
/// extend INamedObject, so such items can be handled through one shared set of accessors.
/// Interfaces here expose their events as Add/Remove method pairs taking System.EventHandler, and
/// expose state as Get/Set method pairs; ISelectableList's two properties are the only exception.
/// IServiceFactory ties the set together: its Create methods return preview items, render jobs,
/// message boxes, scenes, item lists and other objects typed by these contracts. IPreviewItem adds
/// selection state, a thumbnail, a change flag and selection, change and click events to that base.
/// </summary>
public interface IPreviewItem : IVisualItem, INamedObject {
	bool GetIsSelected();

	void SetIsSelected(bool isSelected);

	void SetThumbnail(SkiaSharp.SKBitmap thumbnail);

	void AddSelectionChanged(System.EventHandler handler);

	void RemoveSelectionChanged(System.EventHandler handler);

	bool HasChanges();

	void AddChanged(System.EventHandler handler);

	void RemoveChanged(System.EventHandler handler);

	void AddClicked(System.EventHandler handler);

	void RemoveClicked(System.EventHandler handler);

	void Refresh();
}

/// <summary>
/// Placement failure codes with explicit values; None = 0 is what an unset field of this type
/// holds, and the two self-intersection codes tell which input polygon, A or B, failed.
/// </summary>
internal enum PlacementError {
	None = 0, 
	Unknown = 1, 
	NoNextTouchersFound = 2, 
	PolygonAHasSelfIntersect = 3, 
	PolygonBHasSelfIntersect = 4, 
	MaxInterationsReached = 5, 
	BinDimensionsToSmall = 6, 
	BinTypeUnknown = 7
}

/// <summary>
/// SetTag3 is separate from INamedObject.SetTag and has no getter here, so a value set through it
/// can't be read back through this interface.
/// </summary>
public interface ITagged : INamedObject {
	void SetTag3(object tag);

	void AddDataBound(System.EventHandler handler);

	void RemoveDataBound(System.EventHandler handler);
}

/// <summary>
/// Pairs a label and description with a list of T0 items, a read-only mode, validation and reset;
/// SetItems replaces the whole list, and IServiceFactory.CreateItemList builds one from a label and
/// description.
/// </summary>
public interface IItemList<T0> : INamedObject {
	string GetLabel();

	void SetLabel(string label);

	string GetDescription();

	void SetDescription(string description);

	System.Collections.Generic.List<T0> GetItems();

	void SetItems(System.Collections.Generic.List<T0> items);

	void AddItemsChanged(System.EventHandler handler);

	void RemoveItemsChanged(System.EventHandler handler);

	void AddSelectionMade(System.EventHandler handler);

	void RemoveSelectionMade(System.EventHandler handler);

	void AddValidated(System.EventHandler handler);

	void RemoveValidated(System.EventHandler handler);

	void AddClosed(System.EventHandler handler);

	void RemoveClosed(System.EventHandler handler);

	void SetIsReadOnly(bool isReadOnly);

	bool GetIsReadOnly();

	void Reset();

	bool IsValid();
}

/// <summary>
/// Collects T0 results, each added with an image, a title and detail lines, and raises progress,
/// finished and failed events; IServiceFactory.CreateRenderJob takes the page size that
/// SetPageIndex works with.
/// </summary>
public interface IRenderJob<T0> : INamedObject {
	void ShowMessage(int code, string message, bool isError);

	/// <summary>
	/// details is a params array: a caller passing no detail strings gets an empty array rather
	/// than null, unless it passes null explicitly; Add below has the same signature.
	/// </summary>
	void AddItem(T0 result, SkiaSharp.SKBitmap image, string title, params string[] details);

	void Add(T0 result, SkiaSharp.SKBitmap image, string title, params string[] details);

	void Clear();

	void ClearItems();

	void Stop();

	bool GetIsRunning();

	void SetIsRunning(bool isRunning);

	void AddProgressChanged(System.EventHandler handler);

	void RemoveProgressChanged(System.EventHandler handler);

	void AddFinished(System.EventHandler handler);

	void RemoveFinished(System.EventHandler handler);

	void AddFailed(System.EventHandler handler);

	void RemoveFailed(System.EventHandler handler);

	System.Collections.Generic.List<T0> GetResults();

	void SetPageIndex(int pageIndex);

	bool CanExecute();

	void SetCanExecute(bool canExecute);
}

/// <summary>
/// Because this is a struct, assigning it copies every field, but Supports is an array, so the copy
/// and the original share one array; in a default instance Supports is null.
/// </summary>
public struct SliceLayerData {
	public Vector32 Outline;

	public Vector32 Infill;

	public Vector32[] Supports;

	public Vector32 Base;

	public uint LayerIndex;

	public int Exposure;

	public Vector32 Bounds;
}

/// <summary>
/// RegisterCommand pairs a command name with a response type, a repeat flag and the handler to
/// call.
/// </summary>
internal interface IMachineConnection {
	void SendFile(string path, AlertLevel alertLevel, LogLevel logLevel);

	void StartJob(LogLevel logLevel);

	void RegisterCommand(string name, System.Type responseType, bool isRepeating, System.EventHandler handler);
}

/// <summary>
/// Explicit codes 0 to 11; the last three have only numeric names.
/// </summary>
internal enum ProtocolCommandCode {
	Prepare = 0, 
	Contour = 1, 
	PairMerge = 2, 
	NeighbourMerge = 3, 
	Intersect = 4, 
	Union = 5, 
	ConvexMerge = 6, 
	TriangleMerge = 7, 
	PathIntersection = 8, 
	Code09 = 9, 
	Code10 = 10, 
	Code11 = 11
}

/// <summary>
/// No getter takes a key or index, so the implementation, not the caller's arguments, decides which
/// value each returns; GetObject and GetObjectList accept only IPersistable types.
/// </summary>
public interface ISettingsReader {
	bool IsDefaultProvider();

	short GetShortValue();

	System.Collections.Generic.List<T> GetObjectList<T>() where T : IPersistable;

	T GetObject<T>() where T : IPersistable;

	System.Collections.Generic.List<System.Guid> GetIdList();

	System.Collections.Generic.List<int> GetIntList();

	System.Collections.Generic.List<System.Collections.Generic.List<Edge>> GetLayerGroups();

	/// <summary>
	/// Float keys are compared exactly, so two keys that differ only by rounding become separate
	/// entries.
	/// </summary>
	System.Collections.Generic.Dictionary<float, System.Collections.Generic.List<System.Collections.Generic.List<PointPair3>>> GetPointPairLayers();

	/// <summary>
	/// A SortedDictionary enumerates in ascending key order, so callers get the lists lowest key
	/// first.
	/// </summary>
	System.Collections.Generic.SortedDictionary<float, System.Collections.Generic.List<Vector2[]>> GetSortedHeightMap();

	MiteZa.objects.FSupportGeometryType GetGeometryType();

	int[] GetIntArray();

	byte[] GetByteArray();

	float[] GetFloatArray();

	double[] GetDoubleArray();

	string GetText();

	string GetName();

	System.Guid GetGuid();

	System.Drawing.Color GetColor();

	System.DateTime GetTimestamp();

	SkiaSharp.SKColor GetSkColor();

	Triangle[] GetItemArray();

	Quad2[] GetSegmentArray();

	Vector32[] GetPointArray();

	Vector2[] GetTriangleArray();

	bool GetBool();

	int GetInt();

	short GetShort();

	byte GetByte();

	float GetFloat();

	double GetDouble();

	uint GetUInt();

	long GetLong();

	Vector2 GetTriangle();

	Vector32 GetPoint();

	ColorValue GetQuad();

	Matrix2x2 GetBounds();

	Category2 GetMatrix();

	Matrix42 GetTransform();

	BoundingBox3 GetVector();
}

public interface IProgressReporter {
	void Begin();

	void Advance();

	void Complete();

	string GetStatusText();

	string FormatCreated();
}

public interface IFileEntry : INamedObject {
	void AddNameChanged(System.EventHandler handler);

	void RemoveNameChanged(System.EventHandler handler);

	string GetFileName();

	void SetFileName(string fileName);

	void SetPreview(SkiaSharp.SKBitmap preview);

	void AddItem(IPanelView item);

	void RemoveItem(IPanelView item);
}

/// <summary>
/// Callbacks are plain delegate fields, not events: each is null until assigned, so an invoker must
/// check for null, and assigning with = replaces an earlier callback where += would chain it.
/// </summary>
public sealed class ActionSet {
	public System.Action<bool> OnToggled;

	public System.Action<bool> OnEnabled;

	public System.Action<bool> OnVisible;

	public System.Action<SkiaSharp.SKBitmap> OnImageReady;

	public System.Action OnReset;

	public System.Action<System.Collections.Generic.List<ImageItem>> OnImagesLoaded;
}

internal interface IFileStore {
	SkiaSharp.SKBitmap LoadImage(string path);

	System.Collections.Generic.List<string> ListFiles(string folder);

	bool Exists();

	void DeleteFile(string path);

	object CropImage(SkiaSharp.SKBitmap image, int width, int height);

	string GetFormatName(MiteZa.fsettings.SliceFormat format);
}

public interface IColorHolder : INamedObject {
	SkiaSharp.SKColor GetColor();

	void SetColor(SkiaSharp.SKColor color);
}

/// <summary>
/// Get/Set pairs for name, note, visibility, order, depth, lock, group and parent ids, state code,
/// tag and kind; ids and codes are plain ints.
/// </summary>
public interface INamedObject {
	string GetName();

	void SetName(string name);

	string GetNote();

	void SetNote(string note);

	bool GetIsVisible();

	void SetIsVisible(bool isVisible);

	int GetOrder();

	void SetOrder(int order);

	int GetDepth();

	void SetDepth(int depth);

	bool GetIsLocked();

	void SetIsLocked(bool isLocked);

	int GetGroupId();

	void SetGroupId(int groupId);

	int GetParentId();

	void SetParentId(int parentId);

	int GetStateCode();

	void SetStateCode(int stateCode);

	object GetTag();

	void SetTag(object tag);

	int GetKind();

	void SetKind(int kind);
}

/// <summary>
/// Its IDisposable base means a mapper should be disposed once no longer needed, for example
/// through a using statement.
/// </summary>
public interface IColorMapper : System.IDisposable {
	SkiaSharp.SKColor MapColor(SkiaSharp.SKColor color);

	string GetMappedName();
}

/// <summary>
/// Like IRenderJob but untyped: results come back as List&lt;object&gt;;
/// IServiceFactory.CreateMessageBox makes one from an int kind.
/// </summary>
public interface IMessageBox : INamedObject {
	void ShowMessage(string message, SkiaSharp.SKBitmap icon, string title, object tag);

	void ClearItems();

	void AddProgressChanged(System.EventHandler handler);

	void RemoveProgressChanged(System.EventHandler handler);

	void AddFinished(System.EventHandler handler);

	void RemoveFinished(System.EventHandler handler);

	System.Collections.Generic.List<object> GetResults();

	bool CanExecute();

	void SetCanExecute(bool canExecute);
}

/// <summary>
/// When a caller omits an optional argument such as toolTip or children, the compiler inserts the
/// declared default at that call site.
/// </summary>
internal interface IServiceFactory {
	IPropertyEditor CreatePropertyItem(string name, string propertyName);

	IPropertyEditor CreatePropertyItem(System.Type type);

	IPreviewItem CreatePreviewItem(string name, string text, bool isSelected, string toolTip = "");

	NumericInput CreateBoxItem(string label, float value, float minimum, float maximum, float increment, string unit, string toolTip = "");

	IntEditor CreateRangeItem(string label, int value, int minimum, int maximum, int increment, string unit, string toolTip = "");

	IValueControl CreateRangeToggleItem(string label, int value, int minimum, int maximum, int increment, string unit, bool isEnabled, string toolTip);

	TextBox2 CreateTextItem(string label, string text);

	/// <summary>
	/// The System.Enum constraint limits T to enum types; CreateObjectItem below limits T to
	/// PlatformBase.
	/// </summary>
	EnumSelector<T> CreateEnumItem<T>(string label, string toolTip) where T : System.Enum;

	ISelectableList<T> CreateObjectItem<T>(string label, string toolTip) where T : PlatformBase;

	ComboControl CreateComboItem(string label, System.Collections.Generic.List<string> items, System.Collections.Generic.List<SkiaSharp.SKBitmap> images);

	ISelectionGroup<T> CreateEnumListItem<T>(string label) where T : System.Enum;

	ColorField CreateColorItem(string label, SkiaSharp.SKColor color, bool allowAlpha);

	IFileEntry CreateFileEntry(System.EventHandler onClick, string fileName, SkiaSharp.SKBitmap preview, string toolTip);

	StatusLabel CreateFolderItem(string text);

	IRenderJob<T> CreateRenderJob<T>(int pageSize);

	TreeControl CreateNullItem();

	IMessageBox CreateMessageBox(int kind);

	Label2 CreateGroupItem(string title, System.Collections.Generic.List<INamedObject> children = null);

	GridLayout CreateMultiGroupItem(System.Collections.Generic.List<INamedObject> children = null);

	IColorHolder CreateColorHolder(SkiaSharp.SKColor color, int index);

	ProgressBar CreateSeparatorItem();

	ImageView CreateImageItem(int width, int height, SkiaSharp.SKBitmap image, System.EventHandler onClick = null, object tag = null);

	ITagged CreateTagItem();

	ITreeNodeHost CreateTreeNodeHost(string title, int width, int height);

	ChartSeries CreateLayoutItem();

	IPanelHost CreateListBoxItem(int count);

	IScene CreateScene();

	IEditorView CreateEditorView(string[] lines);

	ExportSink CreatePathItem(string label, string path);

	IItemList<T> CreateItemList<T>(string label, string description);
}

/// <summary>
/// Scene entries are addressed by string name: objects, images, linked objects and sections are
/// added under a name, and RemoveObject and ClearObjects each take one.
/// </summary>
public interface IScene : IItemContainer, INamedObject {
	void AddObject(INamedObject item, string name, bool select);

	void AddImage(string name, string title, SkiaSharp.SKBitmap image);

	void AddLinkedObject(string name, string title, INamedObject item, bool select, SkiaSharp.SKBitmap image);

	void RemoveObject(string name);

	void ClearObjects(string name);

	void AddSection(string name, string title, SkiaSharp.SKBitmap image);

	int GetWidth();

	string GetSceneName();

	void SetSceneName(string sceneName);

	void AddSceneChanged(System.EventHandler handler);

	void RemoveSceneChanged(System.EventHandler handler);
}

/// <summary>
/// Selection can be read or set either as an object through FSelectedObject or by position through
/// GetSelectedIndex and SetSelectedIndex.
/// </summary>
public interface ISelectableList<T0> : INamedObject {
	T0 FSelectedObject {
		get;
		set;
	}

	int GetSelectedIndex();

	void SetSelectedIndex(int index);

	System.Collections.Generic.List<T0> FObjects {
		get;
		set;
	}

	bool HasChanges();

	void AddChanged(System.EventHandler handler);

	void RemoveChanged(System.EventHandler handler);

	void AddClicked(System.EventHandler handler);

	void RemoveClicked(System.EventHandler handler);

	void AddFinished(System.EventHandler handler);

	void RemoveFinished(System.EventHandler handler);

	void Refresh();
}

internal interface IDirtyable {
	void MarkDirty();
}

internal interface IReportSession : System.IDisposable {
	void SetActive(bool isActive);

	void Open2();

	bool IsOpen();

	bool IsBusy();

	void WriteLine(string message);

	void WriteWarning(string message);

	void WriteError(string message);

	ProgressCallback GetWriter();

	void SetWriter(ProgressCallback writer);
}

internal interface IResettable {
	void ResetState();

	void Invalidate();

	void Apply();
}

internal interface IAppServices {
	IColorMapper GetColorMapper();

	FileDialog GetPathProvider();

	ConfirmDialog GetStorage();

	DialogBase GetLogger();

	IModelItem GetSlot(int index);

	IEditorHost GetCache();

	Document OpenFile(string path, bool readOnly);

	IPanelView CreateEntry(string name, bool show);
}

/// <summary>
/// A default instance has IsSet false and zero sizes and pointers; nint fields are 4 bytes in a
/// 32-bit process and 8 in a 64-bit one.
/// </summary>
public struct NativeImageHandle {
	public bool IsSet;

	public int Width;

	public int Height;

	public nint Handle;

	public nint Data;
}
