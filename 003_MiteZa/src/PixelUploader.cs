using System;
using System.IO;
using System.Runtime.InteropServices;

/// <summary>
/// Converts a one-byte-per-pixel layer into four-byte pixels and passes them to the native slicer.
/// </summary>
internal sealed class PixelUploader : SliceDataBase
{
    public PixelUploader(int layerNr, float zMm, float tMm, string name = null) : base(layerNr, zMm, tMm, name)
    {
    }

    private byte[] pixelData;

    // 把托管对象锁定到固定地址
    public GCHandle pinnedHandle;

    public override void ReadFrom(Stream stream, SliceRendererBase renderer)
    {
        ResinFileExporter exporter = (ResinFileExporter)renderer;
        int layerIndex = LayerNrZeroBased;
        if (layerIndex < 0)
        {
            throw new Exception(StringPool.GetString(313568344));
        }

        // The buffer is pinned so the garbage collector cannot move it while native code reads
        // from the address; DecodeLayer must run first or pixelData is null.
        pinnedHandle = GCHandle.Alloc(pixelData, GCHandleType.Pinned);
        IntPtr inputByteAddress = pinnedHandle.AddrOfPinnedObject();

        // The callback is kept in a static field so the delegate stays reachable for as long as
        // native code may call it.
        if (ProgressHolder.ProgressCallback == null)
            ProgressHolder.ProgressCallback = ReportProgress;
        int ret = exporter.GetNativeLibrary().GenerateLayers(LayerNrZeroBased, layerIndex, inputByteAddress, pixelData.Length, null);
        DebugDraw.LogDebugOutput(StringPool.GetString(313568312) + LayerNrZeroBased + StringPool.GetString(313761014) + ret);
    }

    private static void ReportProgress(float progress) => Console.WriteLine(progress.ToString() + StringPool.GetString(313764406));

    public override void DecodeLayer(byte[] layerData, SliceRendererBase renderer)
    {
        // Each gray byte becomes three equal colour channels plus an opaque alpha, so 100 input
        // bytes give 400 output bytes.
        pixelData = new byte[layerData.Length * 4];
        for (int i = 0; i < layerData.Length; i++)
        {
            pixelData[i * 4] = layerData[i];
            pixelData[i * 4 + 1] = layerData[i];
            pixelData[i * 4 + 2] = layerData[i];
            pixelData[i * 4 + 3] = 255;
        }
    }

    private static class ProgressHolder
    {
        public static SlicerBridge.ProgressCallback ProgressCallback;
    }
}
