/*
 * Orders strings by splitting each one into segments with a pooled regular expression and
 * comparing the segments in pairs, numerically when both parse as integers. Each string's split is
 * cached in splitCache, so repeated sorts reuse the work, but the cache grows with every distinct
 * string until Dispose clears it.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

internal sealed class NaturalStringComparer<T> : IComparer<string>, IDisposable
{
    public NaturalStringComparer(bool ascending = true)
    {
        this.ascending = ascending;
    }

    /// <summary>
    /// Equal strings return 0 at once. Otherwise the first differing segment decides. If all shared
    /// segments match, the string with more segments sorts first: x with two segments against y
    /// with three returns 1. Descending order negates every result.
    /// </summary>
    int IComparer<string>.Compare(string x, string y)
    {
        if (x == y)
        {
            return 0;
        }
        if (!this.splitCache.TryGetValue(x, out string[] array))
        {
            array = Regex.Split(x.Replace(StringPool.GetString(313760837), string.Empty), StringPool.GetString(313769600));
            this.splitCache.Add(x, array);
        }
        if (!this.splitCache.TryGetValue(y, out string[] array2))
        {
            array2 = Regex.Split(y.Replace(StringPool.GetString(313760837), string.Empty), StringPool.GetString(313769600));
            this.splitCache.Add(y, array2);
        }
        int i = 0;
        while (i < array.Length && i < array2.Length)
        {
            if (!(array[i] == array2[i]))
            {
                int num = NaturalStringComparer<T>.ComparePart(array[i], array2[i]);
                if (!this.ascending)
                {
                    return -num;
                }
                return num;
            }
            else
            {
                i++;
            }
        }
        int num2;
        if (array2.Length > array.Length)
        {
            num2 = 1;
        }
        else if (array.Length > array2.Length)
        {
            num2 = -1;
        }
        else
        {
            num2 = 0;
        }
        if (!this.ascending)
        {
            return -num2;
        }

        return num2;
    }

    /// <summary>
    /// Compares numerically only when both segments parse, so "9" comes before "10"; in every other
    /// case it falls back to culture-sensitive string comparison.
    /// </summary>
    private static int ComparePart(string left, string right)
    {
        if (!int.TryParse(left, out var result))
        {
            return left.CompareTo(right);
        }
        if (!int.TryParse(right, out var result2))
        {
            return left.CompareTo(right);
        }
        return result.CompareTo(result2);
    }

    /// <summary>
    /// After this call the cache is null, so the comparer must not be used again.
    /// </summary>
    public void Dispose()
    {
        splitCache.Clear();
        splitCache = null;
    }

    private bool ascending;

    private Dictionary<string, string[]> splitCache = new();
}
