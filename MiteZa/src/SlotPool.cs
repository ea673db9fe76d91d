/*
 * Lends reusable CacheSlot objects to numbered owners and records which slot each owner holds.
 * Acquire reuses the first free slot after clearing its data, or adds a new slot. Release marks
 * the owner's recorded slot free again.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public sealed class SlotPool
{
    int slotCapacity;
    int[] slotIndices;
    public List<CacheSlot> slots = new List<CacheSlot>();  // guarded by lockObject
    /// <summary>
    /// Static, so one lock is shared by every pool instance.
    /// </summary>
    public static readonly object lockObject = new object();

    public SlotPool(int ownerCount, int slotCapacity)
    { // constructor
        // One entry per owner id from 0 to ownerCount - 1; an owner that never acquired a slot
        // maps to index 0.
        slotIndices = new int[ownerCount];  // init array
        this.slotCapacity = slotCapacity;
    } // constructor

    public CacheSlot Acquire(int owner)
    {
        lock (lockObject)
        {
            CacheSlot slot = slots.FirstOrDefault(s => !s.InUse);  // next unused element
            if (slot != null)
            {
                slotIndices[owner] = slots.IndexOf(slot);
                slot.ClearData();
            }
            else
            {
                slot = new CacheSlot(slotCapacity);
                slotIndices[owner] = slots.Count;
                slots.Add(slot);
            }
            slot.InUse = true;
            return slot;
        }
    }

    public int GetSlotIndex(int owner)
    {
        SlotPool self = this;
        return self.slotIndices[owner];
    }

    public void Release(int owner)
    {
        lock (lockObject)
        {
            int index = slotIndices[owner];
            slots[index].InUse = false;
        }
    }
}
