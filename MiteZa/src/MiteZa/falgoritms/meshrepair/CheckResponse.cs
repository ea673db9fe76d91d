using System;

namespace MiteZa.falgoritms.meshrepair;

/// <summary>
/// Status reply of the mesh repair service, polled by MeshRepairJob; the property names are the
/// reply's JSON keys. The local repair path fills the same object from its status lines.
/// </summary>
[Serializable]
public sealed class CheckResponse
{
    public RepairStatus JobStatus { get; set; }

    /// <summary>Progress of the repair (a fraction from the service, a percentage locally).</summary>
    public double Process { get; set; }

    public string Error { get; set; }

    public int queueCount { get; set; }

    /// <summary>Repair time in milliseconds.</summary>
    public int TimeFix { get; set; }
}
