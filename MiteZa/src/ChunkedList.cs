/// <summary>
/// Stores a growable sequence in a list of fixed 2048-slot arrays, so appending never copies
/// earlier elements. The end of the data is tracked by a pair of fields: the index of the last used
/// chunk and how many slots of it are used. Every count, append, removal and walk is computed from
/// that pair. Chunks past the end can stay allocated; Add reuses them before allocating. Bulk
/// exports (ToArray, ToBytes, CopyTo, WriteTo) walk the full chunks and then the partial last one.
/// </summary>
internal sealed class ChunkedList<T> : System.Collections.Generic.IEnumerable<T> {
    public int Count() {
        // Full chunks before the last one count as chunkCapacity each. For example, lastChunkIndex
        // 1 and lastChunkLength 5 give 2048 + 5 = 2053.
        return lastChunkIndex * chunkCapacity + lastChunkLength;
    }
    public int ChunkCapacity() {
        return chunkCapacity;
    }
    public int Length() {
        return Count();
    }
    public bool IsEmpty() {
        // The list is empty only when it is still on chunk 0 and that chunk has no used slots.
        if (lastChunkIndex != 0) { return false; }
        return lastChunkLength == 0;
    }
    public int ByteCount() {
        // Counts every allocated chunk at full capacity, including unused slots and spare chunks
        // past the end, so it measures storage rather than content.
        if (0 == chunks.Count) { return 0; }
        return chunks.Count * chunkCapacity * System.Runtime.InteropServices.Marshal.SizeOf<T>(chunks[0][0]);
    }
    public void Add(T item) {
        // When the current chunk is full, Add moves to the next chunk. It reuses a spare chunk
        // kept by RemoveLast or Resize when one exists, and allocates a new one only at the end of
        // the list.
        if (lastChunkLength == chunkCapacity) {
            if (lastChunkIndex == chunks.Count - 1) {
                chunks.Add(new T[chunkCapacity]);
            }
            lastChunkIndex++;
            lastChunkLength = 0;
        }
        chunks[lastChunkIndex][lastChunkLength] = item;
        lastChunkLength++;
    }
    public void AddRepeated(T item, int count) {
        for (var i = 0; i < count; i++) {
            Add(item);
        }
    }
    public void AddRange(T[] items) {
        for (var i = 0; i < items.Length; i++) {
            Add(items[i]);
        }
    }
    public void AddRepeatedRange(T[] items, int count) {
        for (var repeat = 0; repeat < count; repeat++) {
            for (var i = 0; i < items.Length; i++) {
                Add(items[i]);
            }
        }
    }
    public void Append(T item) {
        Add(item);
    }
    public void RemoveLast() {
        // Does nothing to an empty list. When the last chunk empties and it is not chunk 0, the
        // end steps back to the previous chunk and marks it full, while the emptied array stays
        // allocated for Add to reuse.
        if (lastChunkLength > 0) lastChunkLength--;
        if (lastChunkLength == 0 && lastChunkIndex > 0) {
            lastChunkIndex--;
            lastChunkLength = chunkCapacity;
        }
    }
    public void Set(T item, int index) {
        SetWithGrow(item, index);
    }
    public void SetWithGrow(T item, int index) {
        int length = Length();
        // Writing exactly at the end appends. Writing past the end first resizes to index and then
        // appends, so the gap slots keep whatever the arrays already hold, which is default(T) in
        // freshly allocated chunks.
        if (index == length) Append(item);
        else if (index > length) {
            Resize(index);
            Append(item);
        } else this[index] = item;
    }
    public void Resize(int newLength) {
        if (Count() == newLength) {
            return;
        }
        // Keeps one more chunk than the number of full chunks. For example, newLength 5000 gives 1
        // + 2 = 3 chunks, lastChunkLength 5000 − 4096 = 904 and lastChunkIndex 2. A multiple such
        // as 2048 gives 2 chunks with the last holding 0. Values already in kept chunks are not
        // cleared.
        int chunkCount = 1 + newLength / chunkCapacity;
        int oldCount = chunks.Count;
        for (int i = chunkCount; i < oldCount; i++) {
            chunks[i] = null;
        }
        if (chunkCount >= chunks.Count) {
            chunks.Capacity = chunkCount;
        } else {
            chunks.RemoveRange(chunkCount, chunks.Count - chunkCount);
        }
        for (int i = oldCount; i < chunkCount; i++) {
            chunks.Add(new T[chunkCapacity]);
        }
        lastChunkLength = newLength - (chunkCount - 1) * chunkCapacity;
        lastChunkIndex = chunkCount - 1;
    }
    public void CopyFrom(ChunkedList<T> source) {
        // When both lists have the same number of chunks, the data is copied into the existing
        // arrays. Otherwise the list is resized first. In both branches the end position is copied
        // from source so Count matches.
        if (chunks != null && source.chunks.Count == chunks.Count) {
            int chunkCount = source.chunks.Count;
            for (int i = 0; i < chunkCount; i++) {
                System.Array.Copy(source.chunks[i], chunks[i], source.chunks[i].Length);
            }
            lastChunkIndex = source.lastChunkIndex;
            lastChunkLength = source.lastChunkLength;
        } else {
            Resize(source.Length());
            for (int chunkCount = source.chunks.Count, i = 0; i < chunkCount; i++) {
                System.Array.Copy(source.chunks[i], chunks[i], source.chunks[i].Length);
            }
            lastChunkIndex = source.lastChunkIndex;
            lastChunkLength = source.lastChunkLength;
        }
    }
    public T this[int index] {
        // Assumes 2048-slot chunks: the high bits pick the chunk and the low 11 bits the slot. For
        // example, index 5000 maps to chunk 2, slot 904. There is no check against Count, so
        // indices inside allocated chunks but past the end still read or write.
        get => chunks[index >> 11][index & 2047];
        set => chunks[index >> 11][index & 2047] = value;
    }
    public T Last() {
        // Requires lastChunkLength > 0; otherwise the slot offset is −1 and the array access
        // throws.
        return chunks[lastChunkIndex][lastChunkLength - 1];
    }
    public void SetLast(T item) {
        chunks[lastChunkIndex][lastChunkLength - 1] = item;
    }
    public T First() {
        // Reads slot 0 of chunk 0 even when the list is empty, in which case it returns whatever
        // that slot holds.
        return chunks[0][0];
    }
    public void SetFirst(T item) {
        chunks[0][0] = item;
    }
    public void CopyTo(T[] target) {
        // target must hold at least Count elements; only the used elements are written.
        for (int count = Count(), i = 0; i < count; i++) {
            target[i] = this[i];
        }
    }
    public T[] ToArray() {
        T[] result = new T[Count()];
        for (int i = 0; i < Count(); i++) {
            result[i] = this[i];
        }
        return result;
    }
    public T[] ToArrayCopy() {
        return ToArray();
    }
    public TResult[] ToArrayAs<TResult>() {
        TResult[] result = new TResult[Count()];
        for (int i = 0; i < Count(); i++) {
            // Each element goes through Convert.ChangeType, so T and TResult must be convertible,
            // for example int to double; otherwise the call throws.
            result[i] = (TResult)System.Convert.ChangeType(this[i], typeof(TResult));
        }
        return result;
    }
    public byte[] ToBytes() {
        // Buffer.BlockCopy accepts only arrays of primitive types, so this method works only when
        // T is a primitive.
        int elementSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(T));
        byte[] bytes = new byte[Count() * elementSize];
        int chunkIndex;
        int offset = 0;
        int chunkCount = lastChunkIndex + 1;
        // All chunks except the final one are copied in full; only lastChunkLength elements come
        // from the final one. Any trailing chunks past lastChunkIndex are skipped.
        for (chunkIndex = 0; chunkIndex < chunkCount - 1; chunkIndex++) {
            System.Buffer.BlockCopy(chunks[chunkIndex], 0, bytes, offset, chunkCapacity * elementSize);
            offset += chunkCapacity * elementSize;
        }
        System.Buffer.BlockCopy(chunks[chunkCount - 1], 0, bytes, offset, lastChunkLength * elementSize);
        return bytes;
    }
    public void Load(T[] items) {
        // Replaces all existing chunks. For example, 5000 items give 2 full chunks and a third
        // holding 904, with lastChunkIndex 2. When called from the array constructor,
        // chunkCapacity already holds its initializer value of 2048.
        int fullChunks = items.Length / chunkCapacity;
        chunks = [];
        int offset = 0;
        for (int i = 0; i < fullChunks; i++) {
            T[] chunk = new T[chunkCapacity];
            System.Array.Copy(items, offset, chunk, 0, chunkCapacity);
            chunks.Add(chunk);
            offset += chunkCapacity;
        }
        // When items divide evenly, the last full chunk becomes the end with length equal to
        // capacity, and no empty chunk is added. An empty array gets a single empty chunk, so
        // lastChunkIndex becomes 0.
        lastChunkLength = items.Length - offset;
        if (lastChunkLength != 0) {
            T[] chunk = new T[chunkCapacity];
            System.Array.Copy(items, offset, chunk, 0, lastChunkLength);
            chunks.Add(chunk);
        } else if (fullChunks == 0) {
            chunks.Add(new T[chunkCapacity]);
        } else {
            lastChunkLength = chunkCapacity;
        }
        lastChunkIndex = chunks.Count - 1;
    }
    public void Clear() {
        // Zeroes every allocated chunk but leaves the end position unchanged, so Count stays the
        // same and the elements read as default(T).
        foreach (T[] chunk in chunks) {
            System.Array.Clear(chunk, 0, chunk.Length);
        }
    }
    public void ForEach(System.Action<T, int> action) {
        int i;
        for (int chunkIndex = 0; chunkIndex < lastChunkIndex; chunkIndex++) {
            T[] chunk = chunks[chunkIndex];
            // The int passed to action is the slot within the current chunk and restarts at 0 for
            // each chunk; it is not the list index.
            for (int j = 0; j < chunkCapacity; j++) action(chunk[j], j);
        }
        T[] last = chunks[lastChunkIndex];
        for (i = 0; i < lastChunkLength; i++) {
            action(last[i], i);
        }
    }
    public void Transform(System.Func<T, int, T> transform) {
        int i;
        for (int chunkIndex = 0; chunkIndex < lastChunkIndex; chunkIndex++) {
            T[] chunk = chunks[chunkIndex];
            // As in ForEach, the int given to transform is the slot within its chunk. Results are
            // written back in place.
            for (int j = 0; j < chunkCapacity; j++) chunk[j] = transform(chunk[j], j);
        }
        T[] last = chunks[lastChunkIndex];
        for (i = 0; i < lastChunkLength; i++) {
            last[i] = transform(last[i], i);
        }
    }
    /// <summary>
    /// Copies the used doubles into unmanaged memory at target, advancing 8 bytes per element for
    /// each full chunk. The caller must supply room for Count elements. The float and int overloads
    /// below do the same with 4-byte steps.
    /// </summary>
    public static unsafe void WriteTo(ChunkedList<double> source, double* target) {
        var destination = new System.IntPtr(target);
        int chunkCount = source.lastChunkIndex + 1;
        int i = 0;
        while (i < chunkCount - 1) {
            System.Runtime.InteropServices.Marshal.Copy(source.chunks[i], 0, destination, source.chunkCapacity);
            destination = new System.IntPtr(destination.ToInt64() + source.chunkCapacity * 8);
            i++;
        }
        System.Runtime.InteropServices.Marshal.Copy(source.chunks[chunkCount - 1], 0, destination, source.lastChunkLength);
    }
    public static unsafe void WriteTo(ChunkedList<float> source, float* target) {
        var destination = new System.IntPtr(target);
        int chunkCount = source.lastChunkIndex + 1;
        int i = 0;
        while (i < chunkCount - 1) {
            System.Runtime.InteropServices.Marshal.Copy(source.chunks[i], 0, destination, source.chunkCapacity);
            destination = new System.IntPtr(destination.ToInt64() + source.chunkCapacity * 4);
            i++;
        }
        System.Runtime.InteropServices.Marshal.Copy(source.chunks[chunkCount - 1], 0, destination, source.lastChunkLength);
    }
    public static unsafe void WriteTo(ChunkedList<int> source, int* target) {
        var destination = new System.IntPtr(target);
        int chunkCount = source.lastChunkIndex + 1;
        int i = 0;
        while (i < chunkCount - 1) {
            System.Runtime.InteropServices.Marshal.Copy(source.chunks[i], 0, destination, source.chunkCapacity);
            destination = new System.IntPtr(destination.ToInt64() + source.chunkCapacity * 4);
            i++;
        }
        System.Runtime.InteropServices.Marshal.Copy(source.chunks[chunkCount - 1], 0, destination, source.lastChunkLength);
    }
    public System.Collections.Generic.IEnumerator<T> GetEnumerator() {
        // Yields every slot of each chunk before lastChunkIndex, then only the used slots of the
        // last chunk, so spare chunks are never visited.
        for (int chunkIndex = 0; chunkIndex < lastChunkIndex; chunkIndex++) {
            T[] chunk = chunks[chunkIndex];
            for (int i = 0; i < chunkCapacity; i++) {
                yield return chunk[i];
            }
        }
        T[] last = chunks[lastChunkIndex];
        for (int i = 0; i < lastChunkLength; i++) {
            yield return last[i];
        }
    }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
        return GetEnumerator();
    }
    public System.Collections.Generic.IEnumerable<Chunk> EnumerateChunks() {
        for (int chunkIndex = 0; chunkIndex < lastChunkIndex; chunkIndex++) {
            // Each Chunk holds a reference to the live backing array, not a copy. Writes through
            // items change the list, and only the first length slots are valid.
            Chunk chunk = new() {
                items = chunks[chunkIndex],
                length = chunkCapacity
            };
            yield return chunk;
        }
        Chunk last = new() {
            items = chunks[lastChunkIndex],
            length = lastChunkLength
        };
        yield return last;
    }
    public struct Chunk {
        public T[] items;
        public int length;
    }
    /// <summary>
    /// Zero-based index of the chunk that holds the last element; chunks past it are spares.
    /// </summary>
    private int lastChunkIndex;
    private int lastChunkLength;
    /// <summary>
    /// Must stay 2048 because the indexer hard-codes an 11-bit shift and a 2047 mask.
    /// </summary>
    private int chunkCapacity = 2048;
    public ChunkedList() {
        lastChunkIndex = 0;
        lastChunkLength = 0;
        chunks = [];
        // Starts with one empty chunk so lastChunkIndex 0 always refers to an existing array.
        chunks.Add(new T[chunkCapacity]);
    }
    public ChunkedList(ChunkedList<T> source) {
        chunkCapacity = source.chunkCapacity;
        lastChunkIndex = source.lastChunkIndex;
        lastChunkLength = source.lastChunkLength;
        chunks = [];
        for (int i = 0; i < source.chunks.Count; i++) {
            // Copies every source chunk, including spares past the end, into new arrays of the
            // copied capacity.
            chunks.Add(new T[chunkCapacity]);
            System.Array.Copy(source.chunks[i], chunks[i], source.chunks[i].Length);
        }
    }
    public ChunkedList(T[] items) {
        Load(items);
    }
    public ChunkedList(System.Collections.Generic.IEnumerable<T> items) {
        lastChunkIndex = 0;
        lastChunkLength = 0;
        chunks = [];
        chunks.Add(new T[chunkCapacity]);
        foreach (T item in items) {
            Add(item);
        }
    }
    private System.Collections.Generic.List<T[]> chunks;
}
