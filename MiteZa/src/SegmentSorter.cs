/// <summary>
/// A sorting class used for segment sorting.
/// </summary>
internal sealed class SegmentSorter
{
    /// <summary>
    /// Sorts <paramref name="toSort"/> using recursive <a href="https://en.wikipedia.org/wiki/Quicksort">
    /// quicksort</a>.
    /// </summary>
    /// <param name="toSort">The array to sort.</param>
    public void Sort(Segment[] toSort)
    {
        // An empty array gives an end index of -1, which the range check returns on at once.
        Sort(toSort, 0, toSort.Length - 1);
    }

    /// <summary>
    /// Sorts <paramref name="toSort"/> using recursive <a href="https://en.wikipedia.org/wiki/Quicksort">
    /// quicksort</a>.
    /// </summary>
    /// <param name="toSort">The array to sort.</param>
    /// <param name="startIndex">The current start index of the sort range.</param>
    /// <param name="endIndex">The current end index of the sort range.</param>
    public void Sort(Segment[] toSort, int startIndex, int endIndex)
    {
        // Ranges with fewer than two elements are already sorted.
        if (endIndex <= startIndex) return;
        // The pivot lands at its final index, so both recursive calls exclude it.
        var pivot = GetPartitionedUntypedArray(toSort, startIndex, endIndex);
        if (pivot > startIndex)
            Sort(toSort, startIndex, pivot - 1);
        if (pivot < endIndex)
            Sort(toSort, pivot + 1, endIndex);
    }

    /// <summary>
    /// Partitions the range around its first element by key.
    /// </summary>
    /// <param name="toSort">The array to sort.</param>
    /// <param name="startIndex">The start index.</param>
    /// <param name="endIndex">The end index.</param>
    /// <returns>The final index of the pivot element.</returns>
    private int GetPartitionedUntypedArray(Segment[] toSort, int startIndex, int endIndex)
    {
        var i = startIndex;
        // The pivot is the first element of the range. Keys equal to the pivot may end up on
        // either side.
        var j = startIndex + 1; var saveEnd = endIndex;

        // j stops at the first key greater than the pivot, and saveEnd stops at the first key
        // smaller than it. For example, keys 5,3,8,1 are swapped to 5,3,1,8.
        while (j < endIndex && toSort[i].X >= toSort[j].X)
            j++;
        while (saveEnd > startIndex && toSort[i].X <= toSort[saveEnd].X)
            saveEnd--;

        while (j < saveEnd)
        {
            (toSort[j], toSort[saveEnd]) = (toSort[saveEnd], toSort[j]);
            while (j < endIndex && toSort[i].X >= toSort[j].X)
                j++;
            while (saveEnd > startIndex && toSort[i].X <= toSort[saveEnd].X)
                saveEnd--;
        }

        // The pivot swaps into saveEnd, the last slot whose key is not greater than it. In the
        // example this gives 1,3,5,8 and returns 2.
        if (i != saveEnd)
            (toSort[saveEnd], toSort[i]) = (toSort[i], toSort[saveEnd]);

        return saveEnd;
    }
}
