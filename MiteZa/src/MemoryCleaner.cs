/*
 * Forces a blocking full garbage collection with one-time large object heap compaction, and logs
 * how long the call took.
 */
using System;
using System.Diagnostics;
using System.Runtime;

internal static class MemoryCleaner
{
    public static void CollectGarbage()
    {
        Stopwatch stopwatch = new Stopwatch();
        stopwatch.Start();
        // CompactOnce applies to the next blocking collection only, which is the GC.Collect call
        // that follows.
        GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
        GC.Collect();
        stopwatch.Stop();
        DebugDraw.LogElapsed(StringPool.GetString(313769597), stopwatch);
    }
}
