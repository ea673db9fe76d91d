/*
 * Holds a managed array and a GL buffer handle, where -1 means no buffer exists. Bind uploads only
 * when NeedsUpload is set. ResetState deletes any existing buffer, creates a new one, fills it
 * with the whole array and unbinds it. MarkDirty only sets the flag, while Apply also frees the
 * GPU buffer.
 */
using SkiaSharp;

/// Buffer that re-uploads its entire dataset to the GPU buffer when flagged as needing an upload.
internal sealed class VertexBuffer<T0> : IResettable where T0 : struct
{
    private T0[] data;
    public int ElementSize;
    public int Length;
    public int TriangleCount;
    public bool NeedsUpload = true;

    private int bufferHandle = -1;

    public VertexBuffer(T0[] a)
    {
        data = a;
        ElementSize = System.Runtime.InteropServices.Marshal.SizeOf<T0>();
        Length = a.Length;
        // Triangle count.
        TriangleCount = a.Length / 3;
    }

    public void ResetState()
    {
        // Deleting the old handle first keeps a re-upload from leaving the previous buffer
        // allocated.
        if (bufferHandle != -1) Apply();

        bufferHandle = AppBootstrap.GetDeviceService().GlGenBuffer();
        AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, bufferHandle);
        // The byte size is the element count times the marshaled struct size, so 300 elements of
        // 12 bytes upload 3600 bytes.
        AppBootstrap.GetDeviceService().GlBufferData(BufferTarget.ArrayBuffer, new System.IntPtr(data.Length * ElementSize), data, BufferUsageHint.StaticDraw);
        AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, 0);
        NeedsUpload = false;
    }

    public void Bind()
    {
        if (NeedsUpload) ResetState();
        AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, bufferHandle);
    }

    public void MarkDirty()
    {
        NeedsUpload = true;
    }
    void IResettable.Invalidate() => MarkDirty();

    public void Apply()
    {
        MarkDirty();
        if (bufferHandle != -1)
        {
            AppBootstrap.GetDeviceService().GlDeleteBuffer(bufferHandle);
            bufferHandle = -1;
        }
    }
}
