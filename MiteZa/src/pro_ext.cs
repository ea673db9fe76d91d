/*
 * Collects several independent pieces of the application that share no state with one another.
 * There is a persisted record whose read and write order must mirror each other, and command
 * classes whose OnChanged overrides do their work and then refresh the main form or publish
 * messages. A layer type moves 32-byte table entries and run-encoded pixel buffers between a
 * stream and memory, and converts between grayscale images and threshold run buffers. The
 * remaining types are a dialog that edits a list of strings, a glyph drawing, a segment struct
 * with crossing tests, and small holders of flags and references.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using MiteZa.objects;
using SkiaSharp;

/// <summary>
/// Record that stores two integers after the base record's properties. The read and write methods
/// must stay in the same order, or files written by one will be misread by the other.
/// </summary>
[FileType(MiteZa.io.FTypes.IfTestObj4)]
internal sealed class CountedRecord : PersistentRecord, IPersistable
{
    /// <summary>
    /// Initial values are used until ReadProperties overwrites them.
    /// </summary>
    private int firstValue = 44;
    private int secondValue = 444;
    /// <summary>
    /// Passed to TypeRegistry.ApplyDepth on every write, so SetCount changes what is written for
    /// this record.
    /// </summary>
    private short propertyCount = 2;

    public CountedRecord()
    {
    }

    public short PropertyCount
    {
        get { return propertyCount; }
    }

    public void SetCount(short count)
    {
        propertyCount = count;
    }

    public void ReadProperties(ISettingsReader reader)
    {
        // When TypeRegistry.SkipBase is set, the base properties are neither read nor written, so
        // both sides of the stream still line up.
        if (!TypeRegistry.SkipBase)
        {
            base.ReadProperties(reader);
        }
        // This must come before the two integers, matching the ApplyDepth call in WriteProperties.
        TypeRegistry.LoadDepth(reader);
        firstValue = reader.GetInt();
        secondValue = reader.GetInt();
    }

    public void WriteProperties(DataWriter writer)
    {
        if (!TypeRegistry.SkipBase)
        {
            base.WriteProperties(writer);
        }
        TypeRegistry.ApplyDepth(writer, PropertyCount);
        writer.Write(firstValue);
        writer.Write(secondValue);
    }
}

/// <summary>
/// Property bag describing one parameter: its type text, current and default values, display texts,
/// visibility and enabled flags, and two object lists.
/// </summary>
internal sealed class ParameterDescriptor8
{
    public string type { get; set; }

    public int currentvalue { get; set; }

    public int defaultvalue { get; set; }

    public string tooltip { get; set; }

    public string showname { get; set; }

    public bool visible { get; set; }

    public bool enable { get; set; }

    public List<object> showlist { get; set; }

    public List<object> valuelist { get; set; }
}

/// <summary>
/// Command that routes load messages to a replaceable handler and path messages to the base class's
/// command delegate.
/// </summary>
internal sealed class ActionCommand : ActionCommandBase
{
    private Action<SupportSegmentData> handler;

    /// <summary>
    /// The base name is the given name joined with a pooled string and a resource format string
    /// filled with 1.
    /// </summary>
    public ActionCommand(string name, Action<SupportSegmentData> onLoad, Action onExit, bool enabled)
        : base(string.Concat(name, StringPool.GetString(313757252), string.Format(ResourceStrings.ResourceString313706801(), 1)), enabled, false, true)
    {
        SetHandler(onLoad);
        SetOnExit(onExit);
    }

    public Action<SupportSegmentData> GetHandler()
    {
        return handler;
    }

    public void SetHandler(Action<SupportSegmentData> value)
    {
        handler = value;
    }

    public override void HandleLoadMessage(SupportSegmentData data)
    {
        // A null handler is skipped, but the viewer is still redrawn on every load message.
        GetHandler()?.Invoke(data);
        AppBootstrap.GetMainForm()?.Viewer?.Invalidate(true);
    }

    public override void HandlePathMessage(PathSegment segment)
    {
        GetOnCommand()?.Invoke(segment);
    }

    public override void Activate()
    {
        base.Activate();
    }

    /// <summary>
    /// The base deactivation runs before the exit callback, so the callback sees the command
    /// already deactivated.
    /// </summary>
    public override void Deactivate(bool cancelled)
    {
        base.Deactivate(cancelled);
        GetOnExit()?.Invoke();
    }
}

[MenuItem("Show job properties", CommandCategory.Job, "This command allows you to inspect the information contained in a print job. \r\nWhen it's a single file print file this is mostly the values contained in the header. \r\nDepending on the file format it allows you to change the values and save the file as a new file.", 0)]
internal sealed class ShowJobPropertiesCommand : DocumentBase
{
    public ShowJobPropertiesCommand() : base(StringPool.GetString(313601204))
    {
        SetTag(StringPool.GetString(313706328));
        SetDescription(StringPool.GetString(313706328));
        SetItemType(typeof(JobPropertiesPanel));
        SetCategory(ResourceStrings.LocalizedString224());
    }

    public override string GetToolName()
    {
        return ResourceStrings.LocalizedString0592();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.LocalizedString0592();
    }

    /// <summary>
    /// Publishes SelectionChangedMessage on every change. A document is opened and attached to a
    /// new panel only when the active tool is an ActiveSelectionPanel.
    /// </summary>
    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
        if (AppBootstrap.GetMainForm().IsActiveToolType<ActiveSelectionPanel>())
        {
            Document document = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313728381), true);
            ActiveSelectionPanel panel = new ActiveSelectionPanel(document);
            Attach(panel, document);
        }
        MessageBus.GetInstance().Publish<SelectionChangedMessage>(new SelectionChangedMessage());
    }
}

[MenuItem("Delete entire support", CommandCategory.Edit, "Will delete the entire support of which only a part may be selected.", 0)]
internal sealed class DeleteSupportCommand : DocumentBase
{
    public DeleteSupportCommand() : base(StringPool.GetString(313774246))
    {
        SetTag(StringPool.GetString(313721308));
        SetDescription(StringPool.GetString(313721308));
        // Flags are OR-ed, so the shortcut is the combination of all four values.
        SetKey(MiteZa.fservices.KeyService.FKey.F3 | MiteZa.fservices.KeyService.FKey.F7 | MiteZa.fservices.KeyService.FKey.OemBackslash | MiteZa.fservices.KeyService.FKey.Control);
        SetHidden(true);
        SetItemType(typeof(LinesPreview));
        SetCategory(ResourceStrings.ResourceString085());
        SetDraggable(false);
    }

    public override string GetToolName()
    {
        return ResourceStrings.ResourceString088();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.ResourceString088();
    }

    /// <summary>
    /// Gathers every stale child of every loaded model into one composite change so that they are
    /// recorded together as a single action.
    /// </summary>
    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
        CompositeNode changes = new CompositeNode();
        foreach (StlModel model in PrintSession.Models)
        {
            // ToList takes a snapshot of the stale children before the loop runs.
            foreach (SceneObject child in model.GetChildren2().Where(item => item.GetIsStale()).ToList())
            {
                changes.Add(new PartChange(model, child));
            }
        }
        // Nothing is recorded when no child was stale.
        if (changes.HasChildren())
        {
            PrintSession.ActiveDocument.RecordAction(changes, false);
        }
        // Closes the two tool views after the change, whether or not anything was recorded.
        AppBootstrap.GetMainForm().CloseToolOfType<PartsPreviewView>();
        AppBootstrap.GetMainForm().CloseToolOfType<AttachedObjectPanel2>();
    }
}

[MenuItem(CommandCategory.Help, "\r\nThe program comes with a 30 day free full featured trial license. If you like our software you can support our development by buying a license. Each license can be activated on 1 or 2 PCs depending on the license type.\r\n\r\nLicense activation requires an internet connection to validate your license. Please enter the license without any text/title/enters/newline/spaces. If you are not sure if your email program modified the license string you can always open the license in notepad to make sure there are no enters/spaces.\r\n\r\nInstalling a newer version of the program can be done without removing the license. Just uninstall the current version and install the new version. The license will stay in place.\r\n", 0)]
internal sealed class LicenseHelpCommand : DetailPage
{
    public LicenseHelpCommand() : base(StringPool.GetString(313781898))
    {
        SetTag(StringPool.GetString(313749046));
        SetDescription(StringPool.GetString(313749046));
        SetItemType(typeof(ChartPage));
    }

    public override string GetToolName()
    {
        return ResourceStrings.ResourceString213();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.ResourceString213();
    }

    /// <summary>
    /// In headless mode, an unactivated session is activated from a key read on the console. In GUI
    /// mode, a license dialog is shown if needed, and then toolbar state, the window title and the
    /// overlay are refreshed.
    /// </summary>
    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
        if (AppBootstrap.Headless)
        {
            if (!AppBootstrap.GetAppSession().IsActivated())
            {
                LicenseManager2 manager = (LicenseManager2)AppBootstrap.GetAppSession();
                AppBootstrap.WriteHeadlessLine(StringPool.GetString(313594978));
                // An empty or null key prints a message, waits ten seconds and exits the app.
                string key = AppBootstrap.ReadHeadlessLine();
                if (string.IsNullOrEmpty(key))
                {
                    AppBootstrap.WriteHeadlessLine(StringPool.GetString(313594909));
                    Thread.Sleep(10000);
                    AppBootstrap.ExitApp();
                }
                TileRecord result = manager.ActivateWithKey(key);
                // On success the method returns at once. Otherwise the status and version are
                // printed before the ten-second wait and exit.
                if (result.GetSource() == LicenseStatus.Success)
                {
                    AppBootstrap.WriteHeadlessLine(StringPool.GetString(313595107));
                    return;
                }
                AppBootstrap.WriteHeadlessLine(StringPool.GetString(313595071) + result.GetSource().ToString() + StringPool.GetString(313760837) + result.GetVersion().ToString() + StringPool.GetString(313595030));
                Thread.Sleep(10000);
                AppBootstrap.ExitApp();
                return;
            }
        }
        else
        {
            if (!AppBootstrap.GetAppSession().IsActivated())
            {
                // The session's concrete type decides the dialog: LicenseManager2 gets a ViewHost,
                // and any other session is cast to LicenseManager for an EditorController.
                if (AppBootstrap.GetAppSession() is LicenseManager2 manager)
                {
                    new ViewHost(AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313644634), true), manager).Update();
                }
                else
                {
                    new EditorController(AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313644634), true), (LicenseManager)AppBootstrap.GetAppSession()).Update();
                }
            }
            // Runs even when no dialog was shown, so visibility and the title follow the current
            // license state.
            ToolbarCommands.ResetCache();
            AppBootstrap.GetMainForm()?.ApplyCommandVisibility();
            AppBootstrap.GetMainForm()?.UpdateWindowTitle();
            // A trial license makes LicenseHelp printable and LicenseActivation not printable. A
            // full license swaps the two, and an unactivated session leaves both unchanged.
            if (AppBootstrap.GetAppSession().IsActivated())
            {
                if (AppBootstrap.GetAppSession().IsTrial())
                {
                    ToolbarCommands.LicenseHelp.SetPrintable(true);
                    ToolbarCommands.LicenseActivation.SetPrintable(false);
                }
                else
                {
                    ToolbarCommands.LicenseHelp.SetPrintable(false);
                    ToolbarCommands.LicenseActivation.SetPrintable(true);
                }
            }
            BuildOverlayRenderer.BitmapDirty = true;
        }
    }
}

/// <summary>
/// Layer of a sliced image format. WriteTo loads a 32-byte table entry and its pixel runs from a
/// stream, and ReadFrom stores them back. EncodeLayer and DecodeLayer convert between those runs
/// and a grayscale image.
/// </summary>
internal sealed class ImageLayer : SliceDataBase
{
    public int dataOffset;
    public int dataLength;
    public float scaleX;
    public float scaleY;
    public float offsetX;
    public float offsetY;
    public byte[] header;

    public ImageLayer(int layerNr, float positionZ, float offsetY, float offsetX, float scaleX, float scaleY)
        : base(layerNr, positionZ, offsetY, null)
    {
        this.offsetY = offsetY;
        this.offsetX = offsetX;
        this.scaleY = scaleY;
        this.scaleX = scaleX;
    }

    /// <summary>
    /// Reads one table entry of 4+4+4*4+8 = 32 bytes. It then loads the run data it points to and
    /// leaves the stream right after the entry, so consecutive calls walk the table.
    /// </summary>
    public override void WriteTo(Stream stream, SliceRendererBase renderer)
    {
        LayerFormatRenderer format = (LayerFormatRenderer)renderer;
        BinaryReader reader = new BinaryReader(stream);
        long start = reader.BaseStream.Position;
        int width = format.ResolutionX;
        int height = format.ResolutionY;
        int levels = format.AntiAliasLevel;
        dataOffset = reader.ReadInt32();
        dataLength = reader.ReadInt32();
        scaleX = reader.ReadSingle();
        scaleY = reader.ReadSingle();
        offsetX = reader.ReadSingle();
        offsetY = reader.ReadSingle();
        header = reader.ReadBytes(8);
        // Written as a subtraction so that dataOffset + dataLength cannot overflow. For example,
        // with a stream length of 1000, a length of 200 and an offset of 900, the check 900 > 800
        // throws.
        if (dataOffset < 0 || dataLength < 0 || dataOffset > reader.BaseStream.Length - dataLength)
        {
            throw new InvalidDataException("Layer data lies outside the file.");
        }
        reader.BaseStream.Position = dataOffset;
        byte[] data = reader.ReadBytes(dataLength);
        // The first chunk is the base slice. Any further chunks become the anti-alias layer
        // buffers only when more than one level is set.
        List<byte[]> chunks = PixelRunCodec.SplitRunChunks(width, height, data, levels);
        SetSliceData(chunks[0]);
        if (levels > 1)
        {
            SetLayerBuffers(chunks.Skip(1).ToList());
        }
        reader.BaseStream.Position = start + 32L;
        // After loading, dataLength holds the estimated size of the in-memory data rather than the
        // value read from the entry.
        dataLength = (int)GetEstimatedSize();
    }

    /// <summary>
    /// The current stream position becomes the data offset, so the caller must place the stream
    /// where the pixel data should go. The entry is then written into the table and the data at
    /// that offset.
    /// </summary>
    public override void ReadFrom(Stream stream, SliceRendererBase renderer)
    {
        LayerFormatRenderer format = (LayerFormatRenderer)renderer;
        dataOffset = (int)stream.Position;
        // Entries start 20 bytes past LayerTableOffset and are 32 bytes each. For example, layer
        // index 2 is written at LayerTableOffset + 84.
        stream.Position = format.LayerTableOffset + 12u + 4u + 4u + LayerNrZeroBased * 32;
        BinaryWriter writer = new BinaryWriter(stream);
        writer.Write(dataOffset);
        // dataLength must already be set, for example by DecodeLayer, because it is written before
        // the data itself.
        writer.Write(dataLength);
        writer.Write(scaleX);
        writer.Write(scaleY);
        writer.Write(offsetX);
        writer.Write(offsetY);
        writer.Write(header);
        stream.Position = dataOffset;
        writer.Write(GetSliceData());
        foreach (byte[] buffer in GetLayerBuffers())
        {
            writer.Write(buffer);
        }
    }

    /// <summary>
    /// Builds one byte per pixel by adding a fixed step for every buffer in which the pixel is set.
    /// The base slice and the AntiAliasLevel - 1 layer buffers together give a gray level.
    /// </summary>
    public override byte[] EncodeLayer(SliceRendererBase renderer, byte[] target = null)
    {
        LayerFormatRenderer format = (LayerFormatRenderer)renderer;
        if (format.AntiAliasLevel == 1)
        {
            return PixelRunCodec.ExpandBitRuns(format.ResolutionX, format.ResolutionY, GetSliceData(), 1);
        }
        byte[] image = new byte[format.ResolutionX * format.ResolutionY];
        // For four levels the step is 64. Levels 0 and 1 add 64, and the last buffer adds 63, so a
        // pixel set in every buffer reaches 64+64+64+63 = 255 without wrapping the byte.
        byte step = (byte)(256 / format.AntiAliasLevel);
        byte[] pixels = PixelRunCodec.ExpandBitRuns(format.ResolutionX, format.ResolutionY, GetSliceData(), 1);
        for (int i = 0; i < pixels.Length; i++)
        {
            if (pixels[i] > 0)
            {
                image[i] += step;
            }
        }
        for (int level = 0; level < format.AntiAliasLevel - 1; level++)
        {
            if (level == format.AntiAliasLevel - 2)
            {
                step--;
            }
            pixels = PixelRunCodec.ExpandBitRuns(format.ResolutionX, format.ResolutionY, GetLayerBuffers()[level], 1);
            for (int i = 0; i < pixels.Length; i++)
            {
                if (pixels[i] > 0)
                {
                    image[i] += step;
                }
            }
        }
        return image;
    }

    /// <summary>
    /// Fills the entry fields from the format settings and encodes the image into threshold run
    /// buffers.
    /// </summary>
    public override void DecodeLayer(byte[] image, SliceRendererBase renderer)
    {
        LayerFormatRenderer format = (LayerFormatRenderer)renderer;
        byte threshold = 1;
        // Layers inside the bottom count take the bottom exposure time. All other layers take the
        // normal exposure time.
        if (LayerNrZeroBased < format.BottomLayerCount)
        {
            offsetX = format.BottomExposureTime;
        }
        else
        {
            offsetX = format.ExposureTime;
        }
        scaleY = format.LiftSpeed;
        scaleX = format.LightOffTime;
        offsetY = format.LayerHeight;
        header = new byte[8];
        // The base slice uses threshold 1.
        SetSliceData(PixelRunCodec.EncodeThresholdRuns(image, threshold));
        if (format.AntiAliasLevel > 1)
        {
            int step = 256 / format.AntiAliasLevel;
            GetLayerBuffers().Clear();
            for (int level = 1; level < format.AntiAliasLevel; level++)
            {
                // Each extra buffer uses threshold level*step+3. For four levels with a step of
                // 64, that gives 67, 131 and 195.
                int value = level * step + 3;
                byte[] runs = PixelRunCodec.EncodeThresholdRuns(image, (byte)value);
                GetLayerBuffers().Add(runs);
            }
        }
        // dataLength is updated here so that a later ReadFrom writes the correct size into the
        // table entry.
        dataLength = (int)GetEstimatedSize();
    }
}

internal sealed class SourceHolder : ConnectionBase
{
    public ConnectedMesh Source;

    public SourceHolder(ConnectedMesh source)
    {
        Source = source;
    }
}

/// <summary>
/// Dialog that shows each source row next to a text box and copies the box texts back into the
/// selected list when the primary control changes.
/// </summary>
internal sealed class ChoiceEditorDialog : ControlPanelBase
{
    private TextGrid sourceItems;
    private TextGrid selectedItems;
    private bool isDirty;
    private TextBox2 titleBox = AppBootstrap.ViewRegistry.CreateTextItem(StringPool.GetString(313768725), string.Empty);
    private GridLayout grid = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
    /// <summary>
    /// One box per source row, in row order. OnPrimaryChanged relies on this order to rebuild the
    /// selected rows.
    /// </summary>
    private List<TextBox2> textBoxes = new List<TextBox2>();

    public ChoiceEditorDialog(TextGrid source, TextGrid selected)
        : base(AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313635042), true), ResourceStrings.ResourceString185(), true, true, false)
    {
        SetSourceItems(source);
        SetSelectedItems(selected);
        BuildLayout();
    }

    public TextGrid GetSourceItems()
    {
        return sourceItems;
    }

    public void SetSourceItems(TextGrid value)
    {
        sourceItems = value;
    }

    public TextGrid GetSelectedItems()
    {
        return selectedItems;
    }

    public void SetSelectedItems(TextGrid value)
    {
        selectedItems = value;
    }

    public bool GetIsDirty()
    {
        return isDirty;
    }

    public void SetIsDirty(bool value)
    {
        isDirty = value;
    }

    private void BuildLayout()
    {
        InitializeCharts(true);
        baseControl.SetWidth(400);
        grid.AddColumns(new float[] { 50f, 50f });
        // Source and selected rows are paired by index. A box is left empty when the selected list
        // has no row at that index.
        for (int i = 0; i < GetSourceItems().GetRows().Count; i++)
        {
            TextBox2 textBox = AppBootstrap.ViewRegistry.CreateTextItem(StringPool.GetString(313635020) + i.ToString(), string.Empty);
            textBoxes.Add(textBox);
            if (ListExtensions.HasIndex<string>(GetSelectedItems().GetRows(), i))
            {
                textBox.SetText(GetSelectedItems().GetRows()[i]);
            }
            grid.AddRow(new object[] { GetSourceItems().GetRows()[i], textBox });
        }
        baseControl.AddItems(new INamedObject[] { grid, chart });
    }

    /// <summary>
    /// Replaces the whole selected list. Afterwards it holds exactly one entry per text box, and an
    /// empty box contributes a pooled default string.
    /// </summary>
    protected override void OnPrimaryChanged(object sender, EventArgs e)
    {
        SetIsDirty(true);
        GetSelectedItems().GetRows().Clear();
        foreach (TextBox2 textBox in textBoxes)
        {
            string text = textBox.GetText();
            if (string.IsNullOrEmpty(text))
            {
                text = StringPool.GetString(313727191);
            }
            GetSelectedItems().GetRows().Add(text);
        }
    }

    protected override void OnSecondaryChanged(object sender, EventArgs e)
    {
    }
}

/// <summary>
/// Icon drawn in unit coordinates: a filled dot centred at (0.5, 0.5), an arc stroke, and two
/// vertical lines at x = 0.5 and x = 0.6.
/// </summary>
internal sealed class RadialMarkerRenderer : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawDot(new SKPoint(0.5f, 0.5f), 0.9f, UiTheme.GetFillColor(), false);
        DrawArcStroke(ForegroundColor(), 0.05f, 0.05f, 0.9f, 0.9f, 110f, 320f, OutlineWidth);
        DrawLine(0.5f, 0f, 0.5f, 1f, SKColors.Transparent, 4f);
        DrawLine(0.6f, 0f, 0.6f, 1f, SKColors.Red, 1f);
    }
}

/// <summary>
/// Segment between two vectors, with equality, length and axis-crossing tests.
/// </summary>
public struct PointPair3 : IEquatable<PointPair3>
{
    public Vector32 first;
    public Vector32 second;

    public PointPair3(Vector32 first, Vector32 second)
    {
        this.first = first;
        this.second = second;
    }

    /// <summary>
    /// Compares ends in order, so a pair and its reverse are not equal.
    /// </summary>
    public bool Equals(PointPair3 other)
    {
        return other.first.Equals(first) && other.second.Equals(second);
    }

    /// <summary>
    /// Returns true only when x lies strictly between the two X values, in either order. For
    /// first.X = 1 and second.X = 3, x = 2 gives true, but x = 3 gives false.
    /// </summary>
    public bool IntersectsX(double x)
    {
        if (first.X > x && second.X < x)
        {
            return true;
        }
        if (first.X < x)
        {
            return second.X > x;
        }
        return false;
    }

    /// <summary>
    /// Same rule as IntersectsX, applied to the Y values.
    /// </summary>
    public bool IntersectsY(double y)
    {
        if (first.Y > y && second.Y < y)
        {
            return true;
        }
        if (first.Y < y)
        {
            return second.Y > y;
        }
        return false;
    }

    /// <summary>
    /// Distance between the two points.
    /// </summary>
    public float Length()
    {
        return (first - second).Length();
    }
}

/// <summary>
/// Set of flags passed along as a connection.
/// </summary>
internal sealed class ToggleOptions : ConnectionBase
{
    public bool isRequired;
    public bool isHidden;
    public bool isReadOnly;
    public bool isChecked;
    public bool isLocked;
    public bool isSaved;

    public ToggleOptions(bool required, bool isChecked, bool readOnly = false, bool locked = true, bool hidden = false, bool saved = true)
    {
        isRequired = required;
        isHidden = hidden;
        isReadOnly = readOnly;
        this.isChecked = isChecked;
        isSaved = saved;
        isLocked = true;
    }

    /// <summary>
    /// Defaults to a required, unchecked and unlocked option. isSaved is not assigned here, so it
    /// stays false.
    /// </summary>
    public ToggleOptions()
    {
        isRequired = true;
        isReadOnly = false;
        isChecked = false;
        isLocked = false;
        isHidden = false;
    }
}
