/*
 * Declares contracts and plain data holders: interfaces for UI controls, file dialogs, licensing,
 * messaging, layer building, byte encoding and edge scanning, plus enums and field-only structs
 * and classes. None of these types carries behaviour except a few expression-bodied properties
 * that alias other fields. Several interfaces refer to one another: MeshEdgeSet.MoveNext takes an
 * EdgeCursor, and IPanelHost and ChartSeries both extend IItemContainer. The data types are
 * mutable, expose public fields and do no validation, so any consistency between their fields has
 * to be kept by the code that fills them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using SkiaSharp;

/// <summary>
/// Block count, bytes and length come from separate calls. The interface does not tie
/// GetBlockLength to the array length of GetBlockData, and its long return allows lengths beyond
/// the int range.
/// </summary>
internal interface IBlockInfo {
    int GetBlockCount();
    byte[] GetBlockData();
    long GetBlockLength();
}

internal interface IKeyGenerator {
    int GetKeySize();
    int GetBlockSize();
    /// <summary>
    /// Input and output are each an array with an offset, plus a count on the input side, so one
    /// buffer can be worked in place or in pieces. The RandomNumberGenerator is supplied by the
    /// caller and is IDisposable, and the int return is the only result besides the output array.
    /// </summary>
    int FillKey(byte[] input, int inputOffset, int count, byte[] output, int outputOffset, RandomNumberGenerator random);
}

/// <summary>
/// Offset and Length are plain fields, and nothing checks them against Data.Length, so a reader
/// must check the range before slicing. Timestamp stays DateTime.MinValue until it is set.
/// </summary>
internal sealed class TimestampedBlob {
    public byte[] Data;
    public int Offset;
    public int Length;
    public DateTime Timestamp;
}

/// <summary>
/// Subclasses supply one byte per call, and the signature reserves no return value for the end of
/// the data.
/// </summary>
internal abstract class ByteSource {
    public abstract byte ReadByte();
}

/// <summary>
/// As a struct, default(IntPair2) has both members zero, and assigning it copies the pair.
/// </summary>
internal struct IntPair2 {
    public int First;
    public int Second;
}

internal interface IByteStream : IDisposable {
    int GetPosition();
    /// <summary>
    /// The return type is void, so the out parameter is the only output, and every implementation
    /// must assign it; the signature gives the caller no success flag.
    /// </summary>
    void TryReadByte(int index, out byte value);
    /// <summary>
    /// The ref parameter lets an implementation both read the caller's byte and replace it.
    /// </summary>
    void UpdateByte(int index, ref byte value);
    void Flush();
    /// <summary>
    /// The clone is itself an IByteStream and so IDisposable, so it needs disposing separately from
    /// the stream it came from.
    /// </summary>
    IByteStream Clone();
}

internal abstract class SettingsLoader {
    /// <summary>
    /// Every override must assign both success and message on every return path, as the language
    /// requires for out parameters, so callers can always read them whatever Machine comes back.
    /// </summary>
    public abstract MiteZa.fsettings.Machine LoadMachine(string path, out bool success, out string message);
}

public interface ITreeNodeHost : INamedObject {
    /// <summary>
    /// GetNodes hands out an ObservableCollection, so edits made through it raise CollectionChanged
    /// for anyone subscribed to that instance.
    /// </summary>
    ObservableCollection<FTreeListObjects.FTreeNode> GetNodes();
    void SetNodes(ObservableCollection<FTreeListObjects.FTreeNode> nodes);
    void AddNode(FTreeListObjects.FTreeNode node);
    void RemoveNode(FTreeListObjects.FTreeNode node);
    void RefreshRows();
}

public interface ByteSink {
    /// <summary>
    /// Entries and Cursor each come as a getter and a setter overload with the same name, told
    /// apart only by their parameters.
    /// </summary>
    List<ByteWriterBase> Entries();
    void Entries(List<ByteWriterBase> items);
    bool IsAntialiased();
    int Columns();
    int Cursor();
    int GetRowCount();
    void Cursor(int layer);
    byte[] GetData();
    /// <summary>
    /// pixels and rle_counter are passed by ref, so running totals live in the caller's variables
    /// and carry across successive WriteFill and WriteSpan calls.
    /// </summary>
    void WriteFill(int index, int size, int totalPixels, byte value, bool skip, ref long pixels, ref long rle_counter);
    void WriteSpan(int index, int size, int totalPixels, byte[] value, int offset, bool skip, ref long pixels, ref long rle_counter);
    void BeginRow(int count);
    void EndRow(int value);
    void Finish();
    void Release(SlotPool pool, int index);
}

/// <summary>
/// Unknown is 0, so default(LicenseMode) and any field that was never set read as Unknown.
/// </summary>
internal enum LicenseMode : int {
    Unknown = 0,
    Trial = 1,
    MachineLocked = 2,
    Floating = 3,
    Subscription = 4,
}

/// <summary>
/// default(ShadedTriangle) has a transparent black Color, because SKColor wraps a 32-bit value that
/// is zero by default, and a Depth of 0.
/// </summary>
internal struct ShadedTriangle {
    public Vector32 A;
    public Vector32 B;
    public Vector32 C;
    public SKColor Color;
    public float Depth;
}

public interface IValueControl : IVisualItem, INamedObject {
    /// <summary>
    /// Value, Minimum and Maximum are independent settable properties; the interface itself
    /// enforces no order among them.
    /// </summary>
    int Value { get; set; }
    int Minimum { get; set; }
    int Maximum { get; set; }
    int Step { get; set; }
    string Unit { get; set; }
    bool SpinnerShown { get; set; }
    void AddValueChanged(EventHandler handler);
    void RemoveValueChanged(EventHandler handler);
    void ShowIcon(int icon);
    void SetDecimalPlaces(int places);
}

/// <summary>
/// Publish, EnqueueUnique, Subscribe and Unsubscribe restrict T to ConnectionBase, but
/// FlushPending&lt;T&gt; has no constraint, so it compiles for any type argument.
/// </summary>
internal interface EventBus {
    void Publish<T>(T message) where T : ConnectionBase;
    void EnqueueUnique<T>(T message) where T : ConnectionBase;
    void FlushPending<T>();
    void ClearPending();
    int GetPendingCount();
    /// <summary>
    /// A call that omits token passes the default new Guid(), so every subscription made that way
    /// carries the same token value.
    /// </summary>
    void Subscribe<T>(Action<T> handler, Guid token = new Guid()) where T : ConnectionBase;
    void Unsubscribe<T>(Action<T> handler) where T : ConnectionBase;
    void UnsubscribeByToken(Guid token);
    int CountByToken(Guid token);
}

public interface ILayerBuilder {
    bool GetShowOutline();
    void SetShowOutline(bool value);
    bool GetShowLabels();
    void SetShowLabels(bool value);
    bool GetShowDimensions();
    void SetShowDimensions(bool value);
    int ItemCount();
    LayerInfo GetItem(int index);
    List<LayerInfo> Items();
    void BuildLayers(List<MiteZa.objects.StlModel> models, MiteZa.fsettings.PrintProfile profile);
    int GetExposureTime(int layer, MiteZa.fsettings.PrintProfile profile, MiteZa.fsettings.Machine machine);
    List<string> GetLabels(int layer);
    List<float> GetValues(int layer);
    SKBitmap RenderLayer(int layer, int size, SKColor background);
}

public interface IPanelHost : IItemContainer, INamedObject {
    void AddItem(INamedObject child);
    void AddItem(Document child);
    void ResetScroll();
    void ClearItems();
}

internal interface AssetLoaderBase {
    SKBitmap LoadBitmap(string path);
    SKBitmap LoadBitmapVariant(string path, bool option);
    byte[] ReadFileBytes(string path);
}

/// <summary>
/// GetEnumerator is a separate member from the inherited IEnumeratorSource.CreateCursor, so
/// implementers must supply both; the interface does not extend IEnumerable&lt;T&gt;.
/// </summary>
internal interface Sequence<T0> : IEnumeratorSource {
    IEnumerator2<T0> GetEnumerator();
}

internal interface IRefreshable {
    void Refresh();
}

/// <summary>
/// Numbering starts at 1 and there is no zero member, so default(ChoiceKind) is 0: Enum.IsDefined
/// reports it as undefined, and ToString prints it as "0".
/// </summary>
public enum ChoiceKind : int {
    Value1 = 1,
    Value2 = 2,
    Value3 = 3,
    Value4 = 4,
    Value5 = 5,
    Value6 = 6,
    Value7 = 7,
    Value8 = 8,
    Value9 = 9,
    Value10 = 10,
    Value11 = 11,
    Value12 = 12,
    Value13 = 13,
    Value14 = 14,
}

internal interface IEnumeratorSource {
    IEnumeratorBase CreateCursor();
}

internal struct LookupEntry {
    public int Index;
    public int Previous;
    public int Next;
    /// <summary>
    /// LayerIndex, PreviousLayerIndex and NextLayerIndex are read-only aliases of Index, Previous
    /// and Next; writes must go through the fields.
    /// </summary>
    public int LayerIndex => Index;
    public int PreviousLayerIndex => Previous;
    public int NextLayerIndex => Next;
}

public interface DialogBase : IDisposable {
    string GetFileName();
    string GetSelectedPath();
    void SetFileName(string path);
    void SetDefaultFileName(string path);
    int GetFilterIndex();
    void SetFilterIndex(int index);
    bool ShowDialog();
    string GetTitle();
    void SetTitle(string title);
    void SetFilter(List<TypeKey> keys, bool showAll);
    void SetFileTypes(List<TypeKey> keys, bool showAll);
    /// <summary>
    /// This SetFilter overload takes two strings, while the other takes a TypeKey list and a flag;
    /// overload resolution picks between them by argument types.
    /// </summary>
    void SetFilter(string path, string name);
    bool HasKnownExtension();
    string GetFileExtension();
}

/// <summary>
/// NoError is 0, so a default value reads as success. ModuleNotFound is the only negative member,
/// and UnknownError sits at 99, apart from the contiguous run 1 to 16, so a check such as value
/// &gt; 0 misses ModuleNotFound.
/// </summary>
internal enum ErrorCode2 : int {
    ModuleNotFound = -1,
    NoError = 0,
    PowerTableNotFound = 1,
    InvalidLayerCount = 2,
    NullString = 3,
    InvalidDirectory = 4,
    InvalidFileSize = 5,
    GenPrintFileTimeOut = 6,
    GenPrintFileFailed = 7,
    OpenFileFailed = 8,
    PrintTypeFailed = 9,
    Invalid3wnFile = 10,
    FileNotFound = 11,
    InvalidLayerType = 12,
    InvalidSpeedIndex = 13,
    InvalidMaterialIndex = 14,
    InvalidProfileFormat = 15,
    InvalidProfileType = 16,
    UnknownError = 99,
}

public interface IntEditor : IVisualItem, INamedObject {
    int GetValue();
    void SetValue(int value);
    int GetWidth();
    void SetWidth(int value);
    int GetHeight();
    void SetHeight(int value);
    int GetX();
    void SetX(int value);
    int GetDepth();
    /// <summary>
    /// This is the setter paired with GetDepth, despite the different name.
    /// </summary>
    void SetDepth2(int value);
    string GetLabel();
    void SetLabel(string value);
    void AddChanged(EventHandler handler);
    void RemoveChanged(EventHandler handler);
    void SetPriority(int value);
    bool IsFrozen();
    void AddStateChanged(EventHandler handler);
    void RemoveStateChanged(EventHandler handler);
    void AddSaved(EventHandler handler);
    void RemoveSaved(EventHandler handler);
    void Commit();
    void Refresh();
}

public interface FileDialog : IDisposable {
    string GetFileName();
    string[] GetFileNames();
    int SelectedFilterIndex();
    /// <summary>
    /// Only defaultIndex is optional and falls back to -1; fileTypes, onlyFilter, multiSelect and
    /// title must always be given.
    /// </summary>
    bool Show(List<TypeKey> fileTypes, bool onlyFilter, bool multiSelect, string title, int defaultIndex = -1);
}

internal sealed class MatchResult {
    public LongPoint[] Vertices;
    public List<IntVector3> Triangles;
    /// <summary>
    /// Points and Segments return the same array and list references as Vertices and Triangles, so
    /// a change made through either name shows through the other.
    /// </summary>
    public LongPoint[] Points => Vertices;
    public List<IntVector3> Segments => Triangles;
}

internal interface EdgeCursor {
    void FinalizeRow(int layer);
    void Reset(int start, int end);
    void ResetSpans();
    int GetSpanCount();
    int GetRunCount();
    MatchEntry GetCurrent();
    MatchEntry MoveNext();
    int GetRow();
    byte[] GetData();
    void AddCell(int start, int count);
    void AddSpan(int source, int target, int count);
}

/// <summary>
/// default(Intersection) has Hit false and Triangles null, so a zero-initialized entry, such as
/// one in a new array, reads as invalid.
/// </summary>
public struct Intersection {
    public Vector32 Start;
    public Vector32 Point;
    public int FromEdge;
    public int Edge;
    /// <summary>
    /// Triangles is an array reference, so copying the struct copies only the reference, and all
    /// copies share one array.
    /// </summary>
    public int[] Triangles;
    public bool Hit;
}

public interface ExportSink : IVisualItem, INamedObject {
    string GetName4();
    void SetName4(string name);
    void AddChanged(EventHandler handler);
    void RemoveChanged(EventHandler handler);
    void AddEditRequested(EventHandler handler);
}

public interface ToolBase : IDisposable {
    string GetName();
    void SetName(string value);
    SKBitmap GetIcon();
    void SetIcon(SKBitmap value);
    Type GetTargetType();
    void SetTargetType(Type value);
    bool IsEnabled();
    void SetEnabled(bool value);
    void Refresh();
    void RaiseSecondaryClick();
    bool CanConfirm();
}

public delegate void ProgressCallback(string message, int layer, int total, string filename);

public interface IItemContainer : INamedObject {
    List<INamedObject> GetChildren();
    void SetChildren(List<INamedObject> children);
}

internal interface IGizmoHandle {
    List<Vector32> GetPoints();
    void ApplyPoints(List<Vector32> models);
    void MovePoint(Vector32 model, int index);
}

internal abstract class DrawItem {
    public abstract void Undo();
    public abstract void Redo();
    /// <summary>
    /// The int is passed by ref, so each call can fold its own contribution into a value the caller
    /// carries from one item to the next.
    /// </summary>
    public abstract void AccumulateHash(ref int handle);
}

public enum ShaderType : int {
    FragmentShader = 35632,
    VertexShader = 35633,
    GeometryShader = 36313,
    /// <summary>
    /// This member shares 36313 with GeometryShader, so Enum.ToString and Enum.GetName on that
    /// value may return either name, and a switch cannot have case labels for both.
    /// </summary>
    GeometryShaderExt = 36313,
    TessEvaluationShader = 36487,
    TessControlShader = 36488,
    ComputeShader = 37305,
}

public interface ColorField : IVisualItem, INamedObject {
    SKColor GetColor();
    void SetColor(SKColor color);
    void AddColorChanged(EventHandler handler);
    void RemoveColorChanged(EventHandler handler);
}

/// <summary>
/// Copying this struct copies only the UdpClient and IPEndPoint references, so all copies share one
/// client, and disposing it through any copy affects the rest.
/// </summary>
internal struct UdpEndpoint {
    public UdpClient Client;
    public IPEndPoint Endpoint;
}

public sealed class ImageItem {
    public SKBitmap Image;
    public string Title;
    public string Description;
}

public interface StatusLabel : INamedObject {
    string Caption { get; set; }
    bool Bold { get; set; }
    bool AutoSize { get; set; }
    SKColor TextColor { get; set; }
    void ApplyStyle(AlertLevel level);
}

public interface ImageView : INamedObject {
    SKBitmap GetImage();
    void SetImage(SKBitmap image);
    void SetThumbnail(SKBitmap image);
    int GetWidth();
    int GetHeight();
    bool IsSelected();
    void SetSelected(bool value);
    bool IsStretched();
    void SetStretched(bool value);
    SKColor BackgroundColor();
    void SetBackgroundColor(SKColor color);
    void AddNameChanged(EventHandler handler);
    void RemoveNameChanged(EventHandler handler);
    void AddMouseEnter(EventHandler handler);
    void RemoveMouseEnter(EventHandler handler);
    void AddMouseLeave(EventHandler handler);
    void RemoveMouseLeave(EventHandler handler);
    void AddSizeChanged(EventHandler handler);
    void RemoveSizeChanged(EventHandler handler);
}

public interface ChartSeries : IItemContainer, INamedObject {
    void AddItem(INamedObject child);
    void AddControl(Document child);
    SKBitmap BackgroundBitmap { get; set; }
    SKColor SkiaBackColor { get; set; }
    event EventHandler Activated;
    void ClearAllControls();
    bool ScrollingEnabled { get; set; }
    SKSizeI GetSize();
}

internal interface IProcessRunner : IDisposable {
    bool IsRunning();
    CompletionCallback GetSettings();
    void SetSettings(CompletionCallback settings);
    ProgressCallback GetCallback();
    void SetCallback(ProgressCallback callback);
    /// <summary>
    /// Run takes completion and progress callbacks as arguments, while the interface also has
    /// separate get and set methods for values of those same two types.
    /// </summary>
    string Run(ProcessStep step, string inputPath, string outputPath, CompletionCallback completed, ProgressCallback progress);
    void Stop();
    string GetInputPath();
    void SetInputPath(string path);
    string GetOutputPath();
    void SetOutputPath(string path);
    void Reset();
    List<ProcessStep> GetSteps();
    string GetLastError();
    List<string> GetLogs();
    string Translate(string text);
}

internal sealed class Transform {
    public Vector32 Position;
    public Vector32 Rotation;
    public Vector32 Scale;
    public Vector2 Matrix;
    public double Weight;
}

internal interface LicenseBase {
    bool IsAuthorized();
    void Revoke();
    bool HasFeature(FeatureKind feature);
    bool IsTrial();
    string GetLicenseKey();
    bool IsActivated();
    string GetStatus();
    void Refresh();
    string DeactivateLicense();
    string GetConsoleText();
}

/// <summary>
/// Like Intersection, default(VertexBounds) has IsValid false, so zero-initialized entries read as
/// invalid; nothing here checks that Min is below Max.
/// </summary>
public struct VertexBounds {
    public Vector32 Min;
    public Vector32 Max;
    public int Index;
    public bool IsValid;
}

public interface IPersistable {
    void WriteProperties(DataWriter writer);
    void ReadProperties(ISettingsReader reader);
    /// <summary>
    /// PropertyCount is get-only and a short. WriteProperties and ReadProperties work through
    /// different types, DataWriter and ISettingsReader.
    /// </summary>
    short PropertyCount {
        get;
    }
}

public interface TextBox2 : IVisualItem, INamedObject {
    bool IsEnabled();
    void SetEnabled(bool value);
    bool IsMultiline();
    void SetMultiline(bool value);
    string GetText();
    void SetText(string name);
    SKColor SkBackColor { get; set; }
    bool ScrollEnabled { get; set; }
    void SetReadOnly(bool value);
    void SetVisible(bool value);
    void MakeReadOnly();
    void AddChanged(EventHandler handler);
    void RemoveChanged(EventHandler handler);
    void AddKeyCaptured(EventHandler handler);
    void RemoveKeyCaptured(EventHandler handler);
    void SetTitle(string title);
    string GetTitle();
    string GetFileName();
    void SetFileName(string text);
}

/// <summary>
/// The Enum constraint also admits System.Enum itself, which is not a concrete enum type.
/// LoadEnumItems takes a plain Type, which gets no compile-time check at all.
/// </summary>
internal interface EnumSelector<T0> : IVisualItem, INamedObject where T0 : Enum {
    T0 GetValue();
    void SetValue(T0 value);
    void LoadEnumItems(Type type);
    void AddSelectionListener(EventHandler handler);
    void RemoveSelectionListener(EventHandler handler);
    void MarkDisabledIndex(int index);
    void UnmarkDisabledIndex(int index);
    string UnitSuffix { get; set; }
}

/// <summary>
/// Elapsed is a long, and the type states no unit for it; Hidden is false until set.
/// </summary>
internal sealed class TimingEntry {
    public long Elapsed;
    public string Label;
    public bool Hidden;
}

/// <summary>
/// Default is 0, so an unset FeatureKind field reads as Default.
/// </summary>
internal enum FeatureKind : int {
    Default = 0,
    Hobby = 1,
    Commercial = 2,
    Industrial = 3,
    ServerLicense = 4,
    Sprues = 5,
    DrabeTec = 6,
}

/// <summary>
/// Grid, tile and atlas sizes are independent fields, and nothing ties AtlasWidth to TilesPerRow or
/// Columns, so whoever fills the struct must keep them consistent.
/// </summary>
public struct ImageFilter {
    public int Columns;
    public int Rows;
    public int LayerCount;
    public int TilesPerRow;
    public int TilesPerColumn;
    public int AtlasWidth;
    public int AtlasHeight;
    public Vector32 Min;
    public Vector32 Max;
    public Vector32 CellSize;
}

public interface CommandItemBase {
    string Title();
    void SetTitle(string title);
    List<ActionSet> ChildItems();
    void SetChildItems(List<ActionSet> items);
    void RaiseThumbnailChanged(SKBitmap thumbnail);
    /// <summary>
    /// size is a nullable int, so callers may pass null, and an implementation has to handle that
    /// case.
    /// </summary>
    SKBitmap CreateThumbnail(int? size);
    Type ItemType();
    string GetToolDescription();
    string GetToolName();
    bool Highlighted();
    void SetHighlighted(bool value);
    bool IsActive();
    void SetActive(bool value);
    MiteZa.fservices.KeyService.FKey Key();
    void SetKey(MiteZa.fservices.KeyService.FKey key);
    bool Hidden();
    void SetHidden(bool value);
    bool Printable();
    void SetPrintable(bool value);
    List<ImageItem> GetProperties2();
    void RaiseChanged();
    void RaiseChanged(EventArgs args);
    bool Expanded();
    void SetExpanded(bool value);
    bool Frozen();
    void SetFrozen(bool value);
    bool Locked();
    void SetLocked(bool value);
    bool Deletable();
    void SetDeletable(bool value);
    bool Draggable();
    void SetDraggable(bool value);
    void Refresh();
}

internal interface IRequestHandler {
    string GetUrl();
    void SetUrl(string text);
    string GetFilePath();
    void SetFilePath(string folder);
    string GetFileNameOverride();
    void SetFileNameOverride(string fileName);
    bool HasFileNameField();
    string PrepareUpload(string first, string second, string third);
}

public sealed class CachedItem {
    public float ZOffset;
    public List<IndexedPoint> MovedPoints;
}

/// <summary>
/// default(LineIntersection) has Intersects false and both parameters 0, so Intersects should be
/// checked before Point or the parameters are read.
/// </summary>
internal struct LineIntersection {
    public Vector32 Point;
    public bool Intersects;
    public float SegmentParameter;
    public float RayParameter;
}

public enum ChangeKind : int {
    Unknown = 0,
    BugFix = 1,
    FeatureAdded = 2,
    FeatureImproved = 3,
    DocumentationUpdated = 4,
    Other = 5,
}

/// <summary>
/// Values run without gaps from 0 to 38, and each member has its own value.
/// </summary>
internal enum CommandCategory : int {
    Layout = 0,
    Navigation = 1,
    Shortcuts = 2,
    File = 3,
    Open = 4,
    Save = 5,
    Edit = 6,
    View = 7,
    Move = 8,
    Supports = 9,
    SupportGenerationBasic = 10,
    SupportGenerationAdvanced = 11,
    SupportEditing = 12,
    Mesh = 13,
    Slice = 14,
    Job = 15,
    Help = 16,
    Configuration = 17,
    General = 18,
    Viewport = 19,
    ToolBelt = 20,
    Appearance = 21,
    Slicing = 22,
    Graphics = 23,
    Logging = 24,
    Machines = 25,
    MachineBuildPlatform = 26,
    MachineSupportProfiles = 27,
    MachinePrintProfiles = 28,
    MachinePrintProfilePreProcessing = 29,
    MachinePrintProfilesPostProcessing = 30,
    MachinePrintProfilesDLP = 31,
    MachinePrintProfilesSLA = 32,
    MachineCalibration = 33,
    MachineSliceSetup = 34,
    MachineWorkflow = 35,
    PrintChecks = 36,
    MachinePrintProfilesAdaptiveLayerHeight = 37,
    SliceCurves = 38,
}

internal sealed class ChildItem {
    public MiteZa.objects.StlModel Owner;
    public float Level;
    public Vector2[] Points;
    public WireframeRenderer Material;
}

internal interface MeshEdgeSet {
    int GetOrigin();
    int GetMinY();
    int GetData();
    int GetMaxY();
    /// <summary>
    /// MoveNext works on an EdgeCursor passed in, which links this interface to EdgeCursor, and
    /// reports through its bool result.
    /// </summary>
    bool MoveNext(EdgeCursor cursor);
    void FlushPending();
    void StrokePolyline(List<PointD> contours, Vector2 offset, IntRange range);
    bool HasEdges();
}

/// <summary>
/// None is 0, so an unset PanelSlot reads as None.
/// </summary>
public enum PanelSlot : int {
    None = 0,
    MachinePrintProfile = 1,
    PartList = 2,
    JobList = 3,
    SupportProfile = 4,
    Tool = 5,
    CustomControl = 6,
    Toolbelt = 7,
}
