/*
 * States of a mesh repair entry, with explicit values from Inserted at 0 to Unknown_Status at 7.
 */
using System;

namespace MiteZa.falgoritms.meshrepair;

[Serializable]
public enum RepairStatus
{
    Inserted = 0,
    In_Queue = 1,
    Reading_File = 2,
    Repairing = 3,
    Repair_Success = 4,
    Repair_Failed = 5,
    Error = 6,
    Unknown_Status = 7
}
