/*
 * Keeps a row-major byte raster whose buffer is either a pool slot's Data or its own columns ×
 * rows array. WriteFill and WriteSpan pass each byte through PixelPacking.ScaleByte, store it at y
 * × columns + x, and add to caller-owned counts of non-zero cells and the running sum. Release
 * drops the buffer and hands the slot back.
 */
using System;
using System.Collections.Generic;

internal sealed class ByteGrid : ByteSink
{
    private int columns;
    private int rows;
    private List<ByteWriterBase> entries;
    private int cursor;
    private byte[] buffer;
    private CacheSlot slot;
    public ByteGrid(int slotIndex, int columnCount, int rowCount, SlotPool pool)
    {
        SetColumns(columnCount);
        SetRows(rowCount);
        if (pool != null)
        {
            slot = pool.Acquire(slotIndex);
            buffer = slot.Data;
            return;
        }
        buffer = new byte[columnCount * Rows()];
    }

    public int Columns()
    {
        return columns;
    }

    private void SetColumns(int value)
    {
        columns = value;
    }

    public int GetRowCount() => Rows();
    public bool IsAntialiased() => IsFrozen();
    public byte[] GetData() => Buffer();

    public new int Rows()
    {
        return rows;
    }

    private void SetRows(int value)
    {
        rows = value;
    }

    public List<ByteWriterBase> Entries()
    {
        return entries;
    }

    public void Entries(List<ByteWriterBase> value)
    {
        entries = value;
    }

    public bool IsFrozen()
    {
        return false;
    }

    public int Cursor()
    {
        return cursor;
    }

    public void Cursor(int value)
    {
        cursor = value;
    }

    public byte[] Buffer()
    {
        return buffer;
    }

    public byte[] LocateCell(int x, int y, out int index)
    {
        index = ComputeIndex(x, y);
        return buffer;
    }

    public int ComputeIndex(int x, int y)
    {
        // With 10 columns, cell (3, 2) is index 23.
        return y * Columns() + x;
    }

    public void WriteFill(int startX, int y, int endX, byte value, bool blend, ref long nonZeroCount, ref long sum)
    {
        // endX is inclusive, so 2 to 5 writes four cells; the do-while always writes at least one,
        // so endX must not be below startX.
        int count = endX - startX + 1;
        int index;
        byte[] array = LocateCell(startX, y, out index);
        byte scaled = PixelPacking.ScaleByte(value);
        // Decided once, since every cell in the fill gets the same scaled value.
        long increment = 0L;
        if (scaled > 0)
        {
            increment = 1L;
        }

        do
        {
            array[index] = scaled;
            nonZeroCount += increment;
            sum += scaled;
            index++;
        }
        while (--count != 0);
    }

    public void WriteSpan(int x, int y, int count, byte[] source, int sourceIndex, bool blend, ref long nonZeroCount, ref long sum)
    {
        int index = 0;
        byte[] array = LocateCell(x, y, out index);
        // Here the non-zero test runs per cell because each source byte scales on its own; count
        // must be at least one.
        do
        {
            byte scaled = PixelPacking.ScaleByte(source[sourceIndex]);
            if (scaled > 0)
            {
                nonZeroCount += 1L;
            }

            array[index] = scaled;
            sum += scaled;
            index++;
            sourceIndex++;
        }
        while (--count != 0);
    }

    public void BeginRow(int value)
    {
    }

    private void ReleaseBuffer()
    {
        if (buffer != null)
        {
            buffer = null;
        }
    }

    /// <summary>
    /// Nulls the buffer and, when a pool is given, releases slotIndex; any write through this grid
    /// afterwards hits a null array.
    /// </summary>
    public void Release(SlotPool pool, int slotIndex)
    {
        buffer = null;
        pool?.Release(slotIndex);
    }

    public void EndRow(int size)
    {
    }

    public void Finish()
    {
    }
}
