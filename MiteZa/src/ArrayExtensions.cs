/*
 * Extension helpers that check whether a byte array begins with a given byte prefix, and whether
 * an index lies inside an array's bounds.
 */
using System;

internal static class ArrayExtensions
{
    public static bool StartsWithBytes(this byte[] bytes, byte[] targetBytes)
    {
        if (bytes == null || targetBytes == null)
        {
            return false;
        }

        // An empty target matches any non-null array, because the length check passes and the loop
        // never runs.
        if (bytes.Length < targetBytes.Length)
        {
            return false;
        }

        for (int index = 0; index < targetBytes.Length; index++)
        {
            if (bytes[index] != targetBytes[index])
            {
                return false;
            }
        }
        return true;
    }

    public static bool IsValidIndex(this Array array, int index)
    {
        if (index < 0)
        {
            return false;
        }

        if (index >= array.Length)
        {
            return false;
        }
        return true;
    }
}
