/*
 * Reads and writes one layer record of a binary slice file together with its run-length pixel
 * data, and holds several small UI classes: glyph samples drawn in 0 to 1 coordinates, a
 * shader-backed tool panel, a size-clamped bitmap viewer and a Guid holder. BinRecord's WriteTo
 * reads a fixed record and its data block from the stream, and ReadFrom writes them back. Both
 * methods use the header's LayerTableEnd, LayerCount and AntiAliasingLevel to find one record
 * table per anti-aliasing level. EncodeLayer expands the base buffer and the extra run buffers
 * into one grey byte per pixel by summing equal steps, and DecodeLayer splits a grey image back
 * into one thresholded run buffer per level.
 */
using System;
using System.IO;
using SkiaSharp;

/// <summary>
/// Draws a ring, a short thick diagonal stroke toward the lower right corner, and a horizontal bar
/// through the middle, all in the foreground color.
/// </summary>
internal sealed class CircleSample : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawRing(new SKPoint(0.5f, 0.5f), 0.7f, ForegroundColor(), 2f);
        DrawLine(0.7f, 0.7f, 1f, 1f, ForegroundColor(), 4f);
        DrawLine(0.3f, 0.5f, 0.7f, 0.5f, ForegroundColor(), 2f);
    }
}

/// <summary>
/// Draws an orange rectangle and, over it, a U-shaped eight-point outline in the fill color.
/// </summary>
internal sealed class PolygonSample : GlyphRenderer
{
    protected override void Initialize()
    {
        DrawRectangle(0.1f, 0.5f, 0.8f, 0.4f, SKColors.Orange, false, 1f);
        DrawPolygon(new SKPoint[]{
            new SKPoint(0,0),
            new SKPoint(0.2f,0),
            new SKPoint(0.2f,0.8f),
            new SKPoint(0.8f,0.8f),
            new SKPoint(0.8f,0),
            new SKPoint(1,0),
            new SKPoint(1,1),
            new SKPoint(0,1),
        }, UiTheme.GetFillColor(), false, StringPool.GetString(313769862), 1f);
    }
}

internal sealed class BinRecord : SliceDataBase
{
    /// <summary>
    /// The nine fields in declaration order form the on-disk record: three floats, then six ints,
    /// at 4 bytes each. That is why RecordSize is 36.
    /// </summary>
    public float LeftBound;
    public float TopBound;
    public float Spacing;
    public int DataOffset;
    public int DataLength;
    public int FirstIndex;
    public int SecondIndex;
    public int ThirdIndex;
    public int FourthIndex;
    /// <summary>
    /// LeftBound is clamped at zero. For example, growx 1 and insetamount 4 give max(0, 1 - 2) = 0.
    /// AddX and AddY are stored as TopBound and Spacing.
    /// </summary>
    public BinRecord(int id, float growx, float insetamount, float AddX, float AddY) : base(id, growx, insetamount, null)
    {
        LeftBound = Math.Max(0f, growx - 0.5f * insetamount);
        TopBound = AddX;
        Spacing = AddY;
    }

    /// <summary>Size of a single record header.</summary>
    public static readonly int RecordSize = 36;

    #region read and write
    /// <summary>
    /// Reads this layer's record from the current stream position, then its data block, then one
    /// extra record and block per additional anti-aliasing level.
    /// </summary>
    public override void WriteTo(Stream stream, SliceRendererBase h)
    {
        SliceFile2 header = (SliceFile2)h;
        BinaryReader br = new BinaryReader(stream);
        LeftBound = br.ReadSingle();
        TopBound = br.ReadSingle();
        Spacing = br.ReadSingle();
        DataOffset = br.ReadInt32();
        DataLength = br.ReadInt32();
        FirstIndex = br.ReadInt32();
        SecondIndex = br.ReadInt32();
        ThirdIndex = br.ReadInt32();
        FourthIndex = br.ReadInt32();
        // The position after the record is saved and restored at the end, so the caller can read
        // the next record sequentially.
        long backup = br.BaseStream.Position;
        // The offset and length come from the file, so they are checked against the stream before
        // seeking.
        CheckDataRange(stream, DataOffset, DataLength);
        br.BaseStream.Position = DataOffset;
        SetSliceData(br.ReadBytes(DataLength));
        if (header.HasAntiAliasing())
        {
            // Level 0 is the record just read. Table i starts LayerCount records after table i-1.
            // For example, with 100 layers, layer index 5 and i = 2, the record is at
            // LayerTableEnd + 7200 + 180.
            for (int i = 1; i < header.AntiAliasingLevel; i++)
            {
                stream.Position = header.LayerTableEnd + header.LayerCount * RecordSize * i + LayerNrZeroBased * RecordSize;
                // Only the data offset and size of an extra record are used. The three floats are
                // skipped and the last four ints are never read.
                br.ReadSingle(); br.ReadSingle(); br.ReadSingle();
                int chachePointer = br.ReadInt32();
                int cacheSize = br.ReadInt32();
                CheckDataRange(stream, chachePointer, cacheSize);
                br.BaseStream.Position = chachePointer;
                byte[] chache = br.ReadBytes(cacheSize);
                // Buffers are appended in level order, so buffer i-1 belongs to table i, the same
                // indexing ReadFrom and EncodeLayer use.
                GetLayerBuffers().Add(chache);
            }
        }
        br.BaseStream.Position = backup;
    }

    private static void CheckDataRange(Stream stream, int offset, int length)
    {
        // The check compares offset with Length minus length instead of adding offset and length,
        // which keeps the sum from overflowing int.
        if (offset < 0 || length < 0 || offset > stream.Length - length)
            throw new InvalidDataException("Layer data lies outside the file.");
    }

    /// <summary>
    /// Writes the record to this layer's slot in the first table and puts the data at the position
    /// the stream had on entry. Each extra level's data then follows directly.
    /// </summary>
    public override void ReadFrom(Stream stream, SliceRendererBase h)
    {
        SliceFile2 header = (SliceFile2)h;
        BinaryWriter bw = new BinaryWriter(stream);

        DataOffset = (int)stream.Position;
        // The record's DataOffset is captured before seeking to the table slot. The stream then
        // returns to that offset to write the data.
        stream.Position = header.LayerTableEnd + LayerNrZeroBased * RecordSize;
        bw.Write(LeftBound);
        bw.Write(TopBound);
        bw.Write(Spacing);
        bw.Write(DataOffset);
        bw.Write(DataLength);
        bw.Write(FirstIndex);
        bw.Write(SecondIndex);
        bw.Write(ThirdIndex);
        bw.Write(FourthIndex);

        stream.Position = DataOffset;
        // DataLength is written as stored and is not recomputed here. DecodeLayer sets it from the
        // data length.
        bw.Write(GetSliceData());

        if (header.HasAntiAliasing())
        {
            for (int i = 1; i < header.AntiAliasingLevel; i++)
            {
                // After the previous block has been written, the stream position is where this
                // level's data goes. That position is recorded in the extra record before seeking
                // back to it.
                int c = (int)stream.Position;
                int size = GetLayerBuffers()[i - 1].Length;
                stream.Position = header.LayerTableEnd + header.LayerCount * RecordSize * i + LayerNrZeroBased * RecordSize;
                bw.Write(LeftBound);
                bw.Write(TopBound);
                bw.Write(Spacing);
                bw.Write(c);
                bw.Write(size);
                bw.Write(FirstIndex);
                bw.Write(SecondIndex);
                bw.Write(ThirdIndex);
                bw.Write(FourthIndex);
                stream.Position = c;
                bw.Write(GetLayerBuffers()[i - 1]);
            }
        }
    }
    #endregion

    #region Gen
    /// <summary>
    /// Generates entire Byte Array
    /// </summary>
    public override byte[] EncodeLayer(SliceRendererBase header, byte[] _ = null)
    {
        // Without anti-aliasing, the base bit runs are expanded directly into one byte per pixel.
        SliceFile2 h = (SliceFile2)header;
        if (!h.HasAntiAliasing())
        {
            return PixelRunCodec.ExpandBitRuns(h.ResolutionX, h.ResolutionY, GetSliceData(), 1);
        }

        byte[] returnThis = new byte[h.ResolutionY * h.ResolutionX];
        // Each level adds an equal step to covered pixels. With level 4 the step is 64, and the
        // last extra layer uses 63, so full coverage sums to 64+64+64+63 = 255 instead of wrapping
        // past a byte.
        byte layerPixelIncresment = (byte)(256 / h.AntiAliasingLevel);
        byte[] firstLayer = PixelRunCodec.ExpandBitRuns(h.ResolutionX, h.ResolutionY, GetSliceData(), 1);
        int i, j;

        for (i = 0; i < firstLayer.Length; i++)
        {
            if (firstLayer[i] > 0)
                returnThis[i] += layerPixelIncresment;
        }
        // Extra layers are indexed from 0 here, because GetLayerBuffers holds levels 1 and up.
        for (i = 0; i < h.AntiAliasingLevel - 1; i++)
        {
            if (i == h.AntiAliasingLevel - 2)
                layerPixelIncresment--;
            byte[] layera = PixelRunCodec.ExpandBitRuns(h.ResolutionX, h.ResolutionY, GetLayerBuffers()[i], 1);
            for (j = 0; j < layera.Length; j++)
            {
                if (layera[j] > 0)
                    returnThis[j] += layerPixelIncresment;
            }
        }

        return returnThis;
    }

    public override void DecodeLayer(byte[] stuff, SliceRendererBase header)
    {
        SliceFile2 header2 = (SliceFile2)header;
        // The base layer is encoded with threshold 1, and DataLength follows the new data, which
        // ReadFrom writes out.
        SetSliceData(PixelRunCodec.EncodeThresholdRuns(stuff, 1));
        DataLength = GetSliceData().Length;
        if (header2.HasAntiAliasing())
        {
            int pr = 256 / header2.AntiAliasingLevel;
            GetLayerBuffers().Clear();
            for (int i = 1; i < header2.AntiAliasingLevel; i++)
            {
                // Each extra level i uses threshold i*pr+3. With level 4, pr is 64, so the
                // thresholds are 67, 131 and 195.
                int j = i * pr + 3;
                GetLayerBuffers().Add(PixelRunCodec.EncodeThresholdRuns(stuff, (byte)j));
            }
        }
    }
    #endregion
}

internal sealed class ToolPanel : SetupPage
{
    public SegmentTransformer SelectionHandle = new SegmentTransformer(StringPool.GetString(313657430));
    public ValueWriter ModeControl = new ValueWriter(StringPool.GetString(313674961));
    public ItemWeightUpdater SizeSlider = new ItemWeightUpdater(StringPool.GetString(313674945));
    public ItemWeightUpdater XSlider = new ItemWeightUpdater(StringPool.GetString(313674929));
    public ItemWeightUpdater YSlider = new ItemWeightUpdater(StringPool.GetString(313674911));
    public ValueWriter RadiusControl = new ValueWriter(StringPool.GetString(313662522));
    public ToolPanel() : base(StringPool.GetString(313674890))
    {
        string w = StringPool.GetString(313675115);
        AddVertexShader(StringPool.GetString(313675275), new string[] { StringPool.GetString(313657015), StringPool.GetString(313672929), StringPool.GetString(313662563) });
        AddFragmentShader(w);
    }
    /// <summary>
    /// The three ApplyTool overloads share setup: line width 1, face culling, the loaded matrix,
    /// and the view's X and Y scales. They differ in the ModeControl value they set: 1 here, with
    /// the color passed to SelectionHandle and line as size.
    /// </summary>
    public void ApplyTool(Matrix42 section, ColorValue circle, float line)
    {
        AppBootstrap.GetDeviceService().SetLineWidth(1f);
        AppBootstrap.GetDeviceService().SetCapability(EnableCap.CullFace);
        Load(ref section);
        YSlider.SetItemWeight(AppBootstrap.GetMainForm().View.GetScaleY());
        XSlider.SetItemWeight(AppBootstrap.GetMainForm().View.GetScaleX());
        ModeControl.SetValue(1);
        SelectionHandle.ApplyTransform(ref circle);
        SizeSlider.SetItemWeight(line);
    }
    /// <summary>
    /// Sets mode 0, uses line as the size weight and sets no color.
    /// </summary>
    public void ApplyTool(Matrix42 section, float line)
    {
        AppBootstrap.GetDeviceService().SetLineWidth(1f);
        AppBootstrap.GetDeviceService().SetCapability(EnableCap.CullFace);
        Load(ref section);
        YSlider.SetItemWeight(AppBootstrap.GetMainForm().View.GetScaleY());
        XSlider.SetItemWeight(AppBootstrap.GetMainForm().View.GetScaleX());
        ModeControl.SetValue(0);
        SizeSlider.SetItemWeight(line);
    }
    /// <summary>
    /// Sets mode 2 with a fixed size weight of 20 and passes line, cast to int, to RadiusControl.
    /// </summary>
    public void ApplyTool(Matrix42 section, uint line)
    {
        Load(ref section);
        AppBootstrap.GetDeviceService().SetLineWidth(1f);
        AppBootstrap.GetDeviceService().SetCapability(EnableCap.CullFace);
        Load(ref section);
        YSlider.SetItemWeight(AppBootstrap.GetMainForm().View.GetScaleY());
        XSlider.SetItemWeight(AppBootstrap.GetMainForm().View.GetScaleX());
        ModeControl.SetValue(2);
        SizeSlider.SetItemWeight(20f);
        RadiusControl.SetValue((int)line);
    }
    /// <summary>
    /// Besides the base reset, the line width is reset to 1 and the main view is refreshed.
    /// </summary>
    public override void ResetProgram()
    {
        base.ResetProgram();
        AppBootstrap.GetDeviceService().SetLineWidth(1f);
        AppBootstrap.GetMainForm().View.Refresh();
    }
}

internal sealed class FlowSample : GlyphRenderer
{
    protected override void Initialize()
    {
        // left
        float lineWidth = 2;
        // Three short lines on the left and four on the right are drawn in the fill color, with an
        // arrow in between.
        DrawLine(0f, 0.3f, 0.3f, 0.3f, UiTheme.GetFillColor(), lineWidth);
        DrawLine(0f, 0.5f, 0.3f, 0.5f, UiTheme.GetFillColor(), lineWidth);
        DrawLine(0f, 0.7f, 0.3f, 0.7f, UiTheme.GetFillColor(), lineWidth);

        // right
        DrawLine(0.7f, 0.1f, 1, 0.1f, UiTheme.GetFillColor(), lineWidth);
        DrawLine(0.7f, 0.3f, 1, 0.3f, UiTheme.GetFillColor(), lineWidth);
        DrawLine(0.7f, 0.7f, 1, 0.7f, UiTheme.GetFillColor(), lineWidth);
        DrawLine(0.7f, 0.9f, 1, 0.9f, UiTheme.GetFillColor(), lineWidth);

        // the arrow
        DrawPolygon(new SKPoint[]{
            new SKPoint(0.25f,0.25f),
            new SKPoint(0.25f,0.75f),
            new SKPoint(0.75f,0.5f),
        }, BackgroundColor(), false, StringPool.GetString(313769862), 1f);
        // The smaller foreground triangle is drawn over the larger background triangle, leaving a
        // background-colored border around the arrow.
        DrawPolygon(new SKPoint[]{
            new SKPoint(0.35f,0.35f), new SKPoint(0.35f,0.66f), new SKPoint(0.65f,0.5f),
        }, ForegroundColor(), false, StringPool.GetString(313769862), 1f);
    }
}

internal sealed class TreeSample : GlyphRenderer
{
    protected override void Initialize()
    {
        // Two branches meet at (0.5, 0.6) and a stem runs down from there. The left branch is dark
        // red and the others are light gray, and each joint gets a shadow-colored dot.
        DrawLine(0.2f, 0.15f, 0.5f, 0.6f, SKColors.DarkRed, 2f); // left
        DrawLine(0.8f, 0.15f, 0.5f, 0.6f, SKColors.LightGray, 2f); // right
        DrawLine(0.5f, 0.6f, 0.5f, 1f, SKColors.LightGray, 2f);

        DrawDot(new SKPoint(0.2f, 0.15f), 0.3f, UiTheme.GetShadowColor(), false);
        DrawDot(new SKPoint(0.8f, 0.15f), 0.3f, UiTheme.GetShadowColor(), false);
        DrawDot(new SKPoint(0.5f, 0.6f), 0.3f, UiTheme.GetShadowColor(), false);
    }
}

internal sealed class BitmapViewer : ControlPanelBase
{
    private ImageView onlyImage;
    public BitmapViewer(IPanelView ap, SKBitmap image, string Text) : base(ap, Text, true, true, false)
    {
        // Width and height are capped independently at 1000 and 800, with no aspect ratio kept.
        // For example, 2000x600 becomes 1000x600, and the stretched image fills that box.
        int photoWidth = image.Width;
        if (photoWidth > 1000)
            photoWidth = 1000;
        int photoHeight = image.Height;
        if (photoHeight > 800)
            photoHeight = 800;
        onlyImage = AppBootstrap.ViewRegistry.CreateImageItem(photoWidth, photoHeight, image, null, null);
        onlyImage.SetStretched(true);
        InitializeCharts(true);
        ap.AddItems(new INamedObject[] { onlyImage });
    }
    /// <summary>
    /// Both change handlers are empty overrides, so this viewer ignores those events.
    /// </summary>
    protected override void OnPrimaryChanged(object sender, EventArgs e)
    {
    }
    protected override void OnSecondaryChanged(object sender, EventArgs e)
    {
    }
}

internal sealed class ObjectIdentity : ConnectionBase
{
    /// <summary>
    /// The Guid is stored and returned as given, and there is no other state.
    /// </summary>
    private Guid _Id;
    public Guid GetObjectId() => _Id;
    public void SetObjectId(Guid Massage_ID) => _Id = Massage_ID;
}
