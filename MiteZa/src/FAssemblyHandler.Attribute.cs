/*
 * Keeps integer keys ordered by float priority in a binary min-heap stored from slot 1 of a
 * chunked list. A key-indexed array records each key's slot, so Contains, Remove, UpdatePriority
 * and GetPriority reach a key directly instead of searching. Swap, MoveTo and Place update a
 * node's stored Position and its key's slot together, and SiftUp, SiftDown and Restore rely on
 * that pairing to keep the order after every change. Misuse is rejected only when StrictChecks is
 * set.
 */
using System;
using System.Collections.Generic;

internal sealed class IndexedMinHeap : IEnumerable<int>, System.Collections.IEnumerable
{
    /// <summary>
    /// When false, every public guard is skipped, and duplicate, missing or empty-heap calls run
    /// unchecked.
    /// </summary>
    public bool StrictChecks;
    /// <summary>
    /// Heap slots are indexed from 1 and slot 0 is never filled, so the parent of slot i is i/2 and
    /// its children are 2i and 2i+1.
    /// </summary>
    private ChunkedList<HeapNode> nodes = new ChunkedList<HeapNode>();
    private int count;
    /// <summary>
    /// Holds each key's slot, indexed by the key itself, so keys must lie in 0..capacity-1; -1
    /// marks a key as absent.
    /// </summary>
    private int[] positions;

    public IndexedMinHeap(int capacity)
    {
        this.positions = new int[capacity];
        for (int i = 0; i < capacity; i++)
        {
            this.positions[i] = -1;
        }
        this.count = 0;
    }

    public int GetCount()
    {
        return this.count;
    }

    public void Reset(bool clearNodes)
    {
        if (clearNodes)
        {
            this.nodes = new ChunkedList<HeapNode>();
        }
        // Writes zeros rather than -1; Contains treats 0 as absent too, because slots start at 1.
        Array.Clear(this.positions, 0, this.positions.Length);
        this.count = 0;
    }

    public int Peek()
    {
        return this.nodes[1].Key;
    }

    public float PeekPriority()
    {
        return this.nodes[1].Priority;
    }

    public bool Contains(int key)
    {
        int num = this.positions[key];
        // A key counts as present only if its slot is in 1..count and the node there has a nonzero
        // Position; cleared slots hold a default node whose Position is 0.
        return num > 0 && num <= this.count && this.nodes[num].Position > 0;
    }

    public void Enqueue(int key, float priority)
    {
        if (this.StrictChecks && this.Contains(key))
        {
            throw new Exception(StringPool.GetString(313765187));
        }
        HeapNode node = default(HeapNode);
        node.Key = key;
        node.Priority = priority;
        // Count grows first, so the first key lands in slot 1.
        count++;
        node.Position = this.count;
        this.positions[key] = node.Position;
        nodes.Set(node, this.count);
        this.SiftUp(this.nodes[this.count].Position);
    }

    public int Dequeue()
    {
        if (this.StrictChecks && this.GetCount() == 0)
        {
            throw new Exception(StringPool.GetString(313765364));
        }
        int key = this.nodes[1].Key;
        this.RemoveAt(1);
        return key;
    }

    public void Remove(int key)
    {
        if (this.StrictChecks && !this.Contains(key))
        {
            throw new Exception(StringPool.GetString(313765314));
        }
        int position = this.positions[key];
        this.RemoveAt(position);
    }

    public void UpdatePriority(int key, float priority)
    {
        if (this.StrictChecks && !this.Contains(key))
        {
            throw new Exception(StringPool.GetString(313765486));
        }
        int num2 = this.positions[key];
        // HeapNode is a struct, so the edited copy must be written back before Restore reads it,
        // and Restore then picks the sift direction.
        HeapNode node = this.nodes[num2];
        node.Priority = priority;
        this.nodes[num2] = node;
        this.Restore(num2);
    }

    public float GetPriority(int key)
    {
        if (this.StrictChecks && !this.Contains(key))
        {
            throw new Exception(StringPool.GetString(313765402));
        }
        int num = this.positions[key];
        return this.nodes[num].Priority;
    }

    public IEnumerator<int> GetEnumerator()
    {
        for (int i = 1; i <= this.count; i++)
        {
            yield return this.nodes[i].Key;
        }
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return this.GetEnumerator();
    }

    private void RemoveAt(int position)
    {
        if (position == this.count)
        {
            this.positions[this.nodes[position].Key] = -1;
            this.nodes[position] = default(HeapNode);
            this.count--;
            return;
        }
        // Example: slots 1..6 hold priorities 1, 8, 2, 9, 10, 3. Removing slot 4 swaps in the 3
        // from slot 6, and Restore then sifts it above its parent's 8.
        this.Swap(position, this.count);
        // The removed key, now in the tail slot, is marked absent and the slot reset to default.
        this.positions[this.nodes[this.count].Key] = -1;
        this.nodes[this.count] = default(HeapNode);
        this.count--;
        this.Restore(position);
    }

    private void Swap(int first, int second)
    {
        HeapNode node = this.nodes[first];
        node.Position = second;
        HeapNode other = this.nodes[second];
        other.Position = first;
        this.nodes[first] = other;
        this.nodes[second] = node;
        this.positions[other.Key] = first;
        this.positions[node.Key] = second;
    }

    /// <summary>
    /// Leaves a stale copy at from; the sift loops overwrite it on the next step, or Place does at
    /// the end.
    /// </summary>
    private void MoveTo(int from, int to)
    {
        HeapNode node = this.nodes[from];
        node.Position = to;
        this.nodes[to] = node;
        this.positions[node.Key] = to;
    }

    private void Place(int position, ref HeapNode node)
    {
        node.Position = position;
        this.nodes[position] = node;
        this.positions[node.Key] = position;
    }

    private void SiftUp(int position)
    {
        int start = position;
        // The rising node is held aside while parents shift down into the gap, and it is written
        // only once, at the end.
        HeapNode node = this.nodes[start];
        int num = position / 2;
        while (num >= 1)
        {
            // Only a strictly smaller parent stops the climb, so a node passes parents of equal
            // priority.
            if (this.nodes[num].Priority < node.Priority)
            {
                break;
            }
            this.MoveTo(num, position);
            position = num;
            // After MoveTo this equals position / 2; the loop ends once it reaches 0 above the
            // root.
            num = this.nodes[position].Position / 2;
        }
        if (position != start)
        {
            this.Place(position, ref node);
        }
    }

    private void SiftDown(int position)
    {
        int start = position;
        HeapNode node = this.nodes[start];
        while (true)
        {
            int smallest = position;
            int num = 2 * position;
            if (num > this.count)
            {
                break;
            }
            float num2 = node.Priority;
            float num3 = this.nodes[num].Priority;
            if (num3 < num2)
            {
                smallest = num;
                num2 = num3;
            }
            int num4 = num + 1;
            // When both children have equal priority the left child wins, because the right child
            // must be strictly smaller to be chosen.
            if (num4 <= this.count && this.nodes[num4].Priority < num2)
            {
                smallest = num4;
            }
            if (smallest == position)
            {
                break;
            }
            this.MoveTo(smallest, position);
            position = smallest;
        }
        if (position != start)
        {
            this.Place(position, ref node);
        }
    }

    private void Restore(int position)
    {
        int num = position / 2;
        // Sifts up only when the node is strictly smaller than its parent; otherwise it calls
        // SiftDown, which returns at once if no child is smaller.
        if (num > 0 && this.IsLess(position, num))
        {
            this.SiftUp(position);
            return;
        }
        this.SiftDown(position);
    }

    private bool IsLess(int first, int second)
    {
        return this.nodes[first].Priority < this.nodes[second].Priority;
    }

    public bool IsValidHeap()
    {
        // Checks only the priority order between each node and its children; the key-to-slot array
        // is not verified.
        for (int i = 1; i < this.count; i++)
        {
            int num = 2 * i;
            if (num <= this.count && this.IsLess(num, i))
            {
                return false;
            }
            int num2 = num + 1;
            if (num2 <= this.count && this.IsLess(num2, i))
            {
                return false;
            }
        }
        return true;
    }

    public void DumpState()
    {
        for (int i = 1; i <= this.count; i++)
        {
            Console.WriteLine(StringPool.GetString(313765566), i, this.nodes[i].Priority, this.nodes[i].Position, this.nodes[i].Key);
        }
    }

    private struct HeapNode
    {
        public int Key;

        public float Priority;

        public int Position;
    }
}
