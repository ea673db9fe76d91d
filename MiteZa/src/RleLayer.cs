/*
 * Byte sink that records intermediate pixel values per row instead of writing bytes. A one-pixel
 * fill or any span pixel goes into the pixel lists, while wider fills go into run lists, and both
 * are indexed by row. Values that scale to 0 or 255 are dropped, so only in-between coverage is
 * kept. Row lists are created on first write and trimmed by EndRow, and GetData returns an empty
 * array.
 */
using System;
using System.Collections.Generic;

internal sealed class RleLayer : ByteSink
{
    private int layerIndex;
    private int regionCount;
    private List<ByteWriterBase> parts = new List<ByteWriterBase>();
    private int padding;
    private List<RecordHeader>[] runs;
    private List<PackedHeader>[] pixels;
    /// <summary>
    /// The second count sizes both per-row arrays, so each row index passed to the write and EndRow
    /// methods must be below it.
    /// </summary>
    public RleLayer(int faceCount, int coaCount)
    {
        SetLayerIndex(faceCount);
        SetRegionCount(coaCount);

        SetRuns(new List<RecordHeader>[coaCount]);
        SetPixels(new List<PackedHeader>[coaCount]);
    }

    public int Columns() { return layerIndex; }
    private void SetLayerIndex(int value) { layerIndex = value; }

    public int GetRowCount() { return regionCount; }
    private void SetRegionCount(int value) { regionCount = value; }

    public List<ByteWriterBase> Entries() { return parts; }
    public void Entries(List<ByteWriterBase> value) { parts = value; }
    
    public bool IsAntialiased() { return true; }

    public int Cursor() { return padding; }
    public void Cursor(int value) { padding = value; }

    public List<RecordHeader>[] GetRuns() { return runs; }
    public void SetRuns(List<RecordHeader>[] value) { runs = value; }
    public List<PackedHeader>[] GetPixels() { return pixels; }
    public void SetPixels(List<PackedHeader>[] value) { pixels = value; }
    public byte[] GetData()
    {
        return new Byte[0];
    }

    public void WriteFill(int v1, int v2, int v3, byte v4, bool v5, ref long w, ref long x)
    {
        byte actualValue = PixelPacking.ScaleByte(v4);

        if (actualValue == 255 || actualValue == 0) return;
        {
            // The span is inclusive, so v1 = 10 and v3 = 12 gives 3 pixels.
            int highCoaFacesValue = v3 - v1 + 1;
            if (highCoaFacesValue == 1)
            {
                if (GetPixels()[v2] == null) GetPixels()[v2] = new List<PackedHeader>();
                List<PackedHeader> __list = GetPixels()[v2];

                PackedHeader __typed_item = default(PackedHeader);
                __typed_item.Flags = actualValue;
                __typed_item.Id = v1;
                __list.Add(__typed_item);
            }
            else
            {
                if (GetRuns()[v2] == null)
                    GetRuns()[v2] = new List<RecordHeader>();
                // Each run record holds at most 255 pixels, so 600 pixels starting at 10 become
                // runs (10,255), (265,255) and (520,90).
                while (highCoaFacesValue > 255)
                {
                    GetRuns()[v2].Add(new RecordHeader(v1, 255, actualValue));
                    v1 += 255;
                    highCoaFacesValue -= 255;
                }
                GetRuns()[v2].Add(new RecordHeader(v1, highCoaFacesValue, actualValue));
            }
        }
    }

    public void WriteSpan(int v1, int v2, int v3, byte[] v4, int v5, bool v6, ref long w, ref long x)
    {
        if (GetPixels()[v2] == null) GetPixels()[v2] = new List<PackedHeader>();

        int __num = v1;
        // The do-while always reads at least one byte, taking v3 values from v4 starting at v5 and
        // placing them from column v1.
        do
        {
            byte actualValue = PixelPacking.ScaleByte(v4[v5]);
            if (actualValue > 0 && actualValue < 255)
                GetPixels()[v2].Add(new PackedHeader(__num, actualValue));

            __num++;
            v5++;
        }
        while (--v3 != 0);
    }

    public void EndRow(int v)
    {
        if (GetRuns()[v] != null)
            GetRuns()[v].TrimExcess();
        if (GetPixels()[v] != null)
            GetPixels()[v].TrimExcess();
    }

    public void BeginRow(int v) { }
    public void Finish() { }
    public void Release(SlotPool v1, int v2) { }
}
