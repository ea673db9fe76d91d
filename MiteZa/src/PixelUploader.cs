/*
 * Converts a slice layer between one grey byte per pixel and four bytes per pixel, and passes the
 * four-byte buffer to a native library reached through the exporter. DecodeLayer or WriteTo fills
 * pixelData; ReadFrom and EncodeLayer read it, so one of the first two must run first or pixelData
 * is null. ReadFrom pins the buffer, hands its address, length and a shared progress callback to
 * GenerateLayers, and logs the returned code.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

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
        // Only a ResinFileExporter renderer works; any other type makes this cast throw.
        ResinFileExporter exporter = (ResinFileExporter)renderer;
        int layerIndex = LayerNrZeroBased;
        if (layerIndex < 0)
        {
            throw new Exception(StringPool.GetString(313568344));
        }

        // Pinning stops the garbage collector moving the array while native code uses its address;
        // the handle is kept in pinnedHandle, so the array stays pinned after this returns until
        // that handle is freed.
        pinnedHandle = GCHandle.Alloc(pixelData, GCHandleType.Pinned);
        IntPtr inputByteAddress = pinnedHandle.AddrOfPinnedObject();

        // Set once in a static field, so one delegate is shared by every instance and stays
        // reachable while native code may call it.
        if (ProgressHolder.ProgressCallback == null)
            ProgressHolder.ProgressCallback = ReportProgress;
        int ret = exporter.GetNativeLibrary().GenerateLayers(LayerNrZeroBased, layerIndex, inputByteAddress, pixelData.Length, ProgressHolder.ProgressCallback);
        DebugDraw.LogDebugOutput(StringPool.GetString(313568312) + LayerNrZeroBased + StringPool.GetString(313761014) + ret);
    }

    private static void ReportProgress(float progress) => Console.WriteLine(progress.ToString() + StringPool.GetString(313764406));

    public override void DecodeLayer(byte[] layerData, SliceRendererBase renderer)
    {
        // Example: grey bytes 10, 20 become 10,10,10,255,20,20,20,255; the fourth byte is always
        // 255.
        pixelData = new byte[layerData.Length * 4];
        for (int i = 0; i < layerData.Length; i++)
        {
            pixelData[i * 4] = layerData[i];
            pixelData[i * 4 + 1] = layerData[i];
            pixelData[i * 4 + 2] = layerData[i];
            pixelData[i * 4 + 3] = 255;
        }
    }

    /// <summary>
    /// Reads a layer back as the four-byte pixels DecodeLayer makes: the rest of the stream is
    /// taken whole.
    /// </summary>
    public override void WriteTo(Stream stream, SliceRendererBase renderer)
    {
        using (MemoryStream buffer = new MemoryStream())
        {
            stream.CopyTo(buffer);
            pixelData = buffer.ToArray();
        }
    }

    /// <summary>
    /// The one-byte-per-pixel layer again: the first channel of every four-byte pixel.
    /// </summary>
    public override byte[] EncodeLayer(SliceRendererBase renderer, byte[] data = null)
    {
        byte[] pixels = new byte[pixelData.Length / 4];
        for (int i = 0; i < pixels.Length; i++)
        {
            pixels[i] = pixelData[i * 4];
        }
        return pixels;
    }

    private static class ProgressHolder
    {
        public static SlicerBridge.ProgressCallback ProgressCallback;
    }
}
