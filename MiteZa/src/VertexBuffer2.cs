/*
 * Keeps a growable CPU array of points and a list of PickablePanel entries whose anchors feed that
 * array. It mirrors the array into an OpenGL buffer and draws the first ItemCount points.
 * ResetState creates the vertex array and buffer, and every Add and Remove then rewrites the whole
 * array to the buffer. Draw renders the points through the printer-manager viewport, while Reset
 * renders them through the preview manager with OverlayMode.Highlight. ItemCount bounds what is
 * drawn, not the array length. lines can hold fewer entries than ItemCount when bare points are
 * added.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class VertexBuffer2 : RenderItem
{
    /// <summary>
    /// capacity sizes both the array and the list. A capacity of 0 is allowed, and the first Add
    /// then grows the array to 91 slots; a negative capacity throws.
    /// </summary>
    public VertexBuffer2(int capacity, string name) : base(name, 1)
    {
        this.CurrentVersion = capacity;
        this.lineVertexData = new Vector32[capacity];
        this.lines = new List<PickablePanel>(capacity);
    }

    public int GetEntryCount()
    {
        return this.lines.Count;
    }

    public List<PickablePanel> GetEntries()
    {
        return this.lines;
    }

    /// <summary>
    /// Zeroes every slot and empties the list but does not upload; with ItemCount at 0, Draw and
    /// Reset issue no points until the next Add.
    /// </summary>
    public void Clear()
    {
        this.ItemCount = 0;
        for (int i = 0; i < this.lineVertexData.Length; i++)
        {
            this.lineVertexData[i] = Vector32.Zero;
        }
        this.lines.Clear();
    }

    public void Add(Vector32 point)
    {
        this.resizeLines(1);
        this.lineVertexData[this.ItemCount] = point;
        this.ItemCount++;
        this.UploadVertexData();
    }

    public void Add(List<Vector32> points)
    {
        this.resizeLines(points.Count);
        foreach (Vector32 item in points)
        {
            this.lineVertexData[this.ItemCount] = item;
            this.ItemCount++;
        }
        this.UploadVertexData();
    }

    /// <summary>
    /// The anchor enters the array before the panel joins the list, so when only panels are added,
    /// slot i holds lines[i].anchor.
    /// </summary>
    public void Add(PickablePanel newline)
    {
        this.Add(newline.anchor);
        this.lines.Add(newline);
        this.UploadVertexData();
    }

    public void Add(List<PickablePanel> lines)
    {
        this.Add((from x in lines select x.anchor).ToList<Vector32>());
        this.lines.AddRange(lines);
    }

    /// <summary>
    /// Rebuilds the array from the remaining panels' anchors and sets ItemCount to lines.Count, so
    /// points added without a panel are dropped. Slots past that count keep old values, but they
    /// are not drawn.
    /// </summary>
    public void Remove(PickablePanel line)
    {
        this.lines.Remove(line);
        this.resetCurrentVertexDataFromLineData();
        this.UploadVertexData();
    }

    private void resetCurrentVertexDataFromLineData()
    {
        for (int i = 0; i < this.lines.Count; i++)
        {
            this.lineVertexData[i] = this.lines[i].anchor;
        }
        this.ItemCount = this.lines.Count;
        this.UploadVertexData();
    }

    /// <summary>
    /// Grows only when the needed count exceeds the array length, then adds 90 spare slots. With
    /// length 10 and ItemCount 10, adding 1 needs 11 and yields a 101-slot array holding the old 10
    /// points.
    /// </summary>
    private void resizeLines(int n)
    {
        int num = n + this.ItemCount;
        if (num <= this.lineVertexData.Length)
        {
            return;
        }
        num += 90;
        // CurrentVersion is kept equal to the array capacity, as in the constructor.
        this.CurrentVersion = num;
        int currentVertex = this.ItemCount;
        Vector32[] array = new Vector32[this.CurrentVersion];
        Array.Copy(this.lineVertexData, array, this.lineVertexData.Length);
        this.lineVertexData = array;
        this.ItemCount = currentVertex;
    }

    /// <summary>
    /// Creates the vertex array and buffer that UploadVertexData, Draw and Reset bind, so it has to
    /// run before them. Attribute 0 reads three floats per vertex at a stride of
    /// Vector32.SizeInBytes.
    /// </summary>
    public override void ResetState()
    {
        AppBootstrap.GetDeviceService().GlGenVertexArrays(1, out this.LayoutHandle);
        AppBootstrap.GetDeviceService().GlBindVertexArray(this.LayoutHandle);
        this.BoundsHandle = AppBootstrap.GetDeviceService().GlGenBuffer();
        AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, this.BoundsHandle);
        AppBootstrap.GetDeviceService().GlBufferData<Vector32>(BufferTarget.ArrayBuffer, new IntPtr(this.lineVertexData.Length * Vector32.SizeInBytes), this.lineVertexData, BufferUsageHint.StreamDraw);
        AppBootstrap.GetDeviceService().GlVertexAttribPointer(0, 3, VertexAttribPointerType.Float, false, Vector32.SizeInBytes, 0);
        AppBootstrap.GetDeviceService().GlEnableVertexAttribArray(0);
        AppBootstrap.GetDeviceService().GlBindVertexArray(0);
        AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, 0);
    }

    protected override void UpdateBuffers() => UploadVertexData();
    /// <summary>
    /// Re-specifies the buffer with the full array length each time, so the GPU storage follows a
    /// grown array. The unused tail is uploaded as well.
    /// </summary>
    private void UploadVertexData()
    {
        AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, this.BoundsHandle);
        AppBootstrap.GetDeviceService().GlBufferData<Vector32>(BufferTarget.ArrayBuffer, new IntPtr(this.lineVertexData.Length * Vector32.SizeInBytes), this.lineVertexData, BufferUsageHint.StreamDraw);
        AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, 0);
    }

    /// <summary>
    /// Draws nothing when TryUpdate returns false. Otherwise the viewport is set up with the given
    /// matrix, color and width first, and its program is reset after the draw.
    /// </summary>
    public void Draw(Matrix42 mesh, ColorValue matrix, float lineWidth)
    {
        if (!this.TryUpdate())
        {
            return;
        }
        ChartViewport viewport = ServiceLocator.GetPrinterManager();
        viewport.UpdateViewport(mesh, matrix, lineWidth);
        AppBootstrap.GetDeviceService().GlBindVertexArray(this.LayoutHandle);
        AppBootstrap.GetDeviceService().GlDrawArrays(PrimitiveType.Points, 0, this.ItemCount);
        AppBootstrap.GetDeviceService().GlBindVertexArray(0);
        ServiceLocator.GetPrinterManager().ResetProgram();
    }

    /// <summary>
    /// Draws the same ItemCount points as Draw, but after the preview manager selects this item in
    /// highlight mode, then resets its program.
    /// </summary>
    public override void Reset()
    {
        PickSupportTool picker = ServiceLocator.GetPreviewManager();
        picker.UpdateSelection(this.Mode, OverlayMode.Highlight, this);
        AppBootstrap.GetDeviceService().GlBindVertexArray(this.LayoutHandle);
        AppBootstrap.GetDeviceService().GlDrawArrays(PrimitiveType.Points, 0, this.ItemCount);
        AppBootstrap.GetDeviceService().GlBindVertexArray(0);
        ServiceLocator.GetPreviewManager().ResetProgram();
    }

    private Vector32[] lineVertexData;

    private List<PickablePanel> lines;
}
