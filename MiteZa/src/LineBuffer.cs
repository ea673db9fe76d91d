/*
 * Holds an array of 3D points and draws them as GL points. SetVertices, or its alias SetPoints,
 * stores the array and its count. ResetState uploads that array into a newly created vertex array
 * and buffer, with attribute 0 as three floats per vertex. ApplyScaled and ApplyMode each stop if
 * TryUpdate returns false. Otherwise they prepare a program through a service, draw ItemCount
 * points from that vertex array, unbind, and call ResetProgram on the same service. The static
 * helpers draw the main form's shared pointBuffer at a translated position.
 */
using System.Windows.Forms;

internal sealed class LineBuffer : RenderItem
{
    public LineBuffer(string name) : base(name, 1)
    {
    }

    private Vector32[] vertices;

    /// <summary>
    /// Does nothing until an array has been stored; otherwise each call creates a new vertex array
    /// and buffer and replaces LayoutHandle and BoundsHandle with them.
    /// </summary>
    public override void ResetState()
    {
        if (vertices == null)
        {
            return;
        }

        AppBootstrap.GetDeviceService().GlGenVertexArrays(1, out LayoutHandle);
        AppBootstrap.GetDeviceService().GlBindVertexArray(LayoutHandle);
        BoundsHandle = AppBootstrap.GetDeviceService().GlGenBuffer();
        AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, BoundsHandle);
        // Byte size is vertex count times Vector32.SizeInBytes, the same value used
        // as the stride below, so the two must stay in step.
        AppBootstrap.GetDeviceService().GlBufferData<Vector32>(BufferTarget.ArrayBuffer, new System.IntPtr(this.vertices.Length * Vector32.SizeInBytes), this.vertices, BufferUsageHint.StaticDraw);
        // Attribute 0 reads three floats starting at offset 0 of each vertex, stepping by the full
        // vertex size.
        AppBootstrap.GetDeviceService().GlVertexAttribPointer(0, 3, VertexAttribPointerType.Float, false, Vector32.SizeInBytes, 0);
        AppBootstrap.GetDeviceService().GlEnableVertexAttribArray(0);
        // The vertex array is unbound before the array buffer, and the attribute pointer set above
        // has already recorded the buffer, so the unbinds leave that vertex array's setup intact.
        AppBootstrap.GetDeviceService().GlBindVertexArray(0);
        AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, 0);
    }

    protected override void UpdateBuffers()
    {
    }

    /// <summary>
    /// Draws all ItemCount points with the program that GetPrinterManager's viewport prepares from
    /// matrix, color and scale, then calls ResetProgram on that service.
    /// </summary>
    public void ApplyScaled(Matrix42 matrix, ColorValue color, float scale)
    {
        if (this.TryUpdate() == false)
        {
            return;
        }

        ChartViewport viewport = ServiceLocator.GetPrinterManager();
        viewport.UpdateViewport(matrix, color, scale);
        AppBootstrap.GetDeviceService().GlBindVertexArray(this.LayoutHandle);
        AppBootstrap.GetDeviceService().GlDrawArrays(PrimitiveType.Points, 0, this.ItemCount);
        AppBootstrap.GetDeviceService().GlBindVertexArray(0);
        ServiceLocator.GetPrinterManager().ResetProgram();
    }

    /// <summary>
    /// Same draw as ApplyScaled, but the program is prepared through GetPreviewManager with
    /// OverlayMode.Highlight, the given selectionId and false.
    /// </summary>
    public void ApplyMode(Matrix42 matrix, uint selectionId)
    {
        if (this.TryUpdate() == false)
        {
            return;
        }

        PickSupportTool picker = ServiceLocator.GetPreviewManager();
        picker.UpdateSelection(matrix, OverlayMode.Highlight, selectionId, false);
        AppBootstrap.GetDeviceService().GlBindVertexArray(this.LayoutHandle);
        AppBootstrap.GetDeviceService().GlDrawArrays(PrimitiveType.Points, 0, this.ItemCount);
        AppBootstrap.GetDeviceService().GlBindVertexArray(0);
        ServiceLocator.GetPreviewManager().ResetProgram();
    }

    public void SetPoints(Vector32[] points) => SetVertices(points);

    public void Draw(Matrix42 matrix, ColorValue color, float scale) => ApplyScaled(matrix, color, scale);

    /// <summary>
    /// Stores the array reference and its length only; the points reach GL only when ResetState
    /// runs. A null array throws here on points.Length.
    /// </summary>
    public void SetVertices(Vector32[] points)
    {
        this.vertices = points;
        this.ItemCount = points.Length;
    }

    public static void ApplyScaledToShared(Vector32 position, ColorValue color, float scale)
    {
        // Both static helpers draw through the one shared instance, placed with
        // Matrix42.CreateTranslation(position).
        LineBuffer target = AppBootstrap.GetMainForm().Canvas.pointBuffer;
        Matrix42 matrix = Matrix42.CreateTranslation(position);
        target.ApplyScaled(matrix, color, scale);
    }

    public static void ApplyModeToShared(Vector32 position, uint selectionId)
    {
        LineBuffer target = AppBootstrap.GetMainForm().Canvas.pointBuffer;
        Matrix42 matrix = Matrix42.CreateTranslation(position);
        target.ApplyMode(matrix, selectionId);
    }
}
