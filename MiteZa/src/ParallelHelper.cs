/*
 * Runs an index range either on the thread pool through Parallel.For or in a plain loop, and
 * returns the elapsed wall time in milliseconds. The thread limit comes from
 * GetDegreeOfParallelism, which reads the application settings on every call. The cancellable
 * variant polls a stop callback before each iteration and can write progress to the logger.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

internal static class ParallelHelper {
    public static int GetDegreeOfParallelism() {
        // By default this leaves two cores free but never goes below one: 8 cores give 6, and 2 or
        // fewer give 1. The maximum-cores setting uses all of them.
        int num = Math.Max(Environment.ProcessorCount - 2, 1);
        if (PrintSession.GetAppSettings().UseMaximumNumberOfCores) {
            num = Math.Max(Environment.ProcessorCount, 1);
        }

        return num;
    }

    /// <summary>
    /// toIndex is exclusive. In sequential mode the body receives a null loop state, so a body that
    /// calls Break or Stop must check for null.
    /// </summary>
    public static long ParallelFor(bool parallel, int fromIndex, int toIndex, Action<int, ParallelLoopState> body) {
        Stopwatch stopwatch = new();
        stopwatch.Start();
        if (parallel) {
            ParallelOptions obj = new() {
                MaxDegreeOfParallelism = GetDegreeOfParallelism()
            };
            Parallel.For(fromIndex, toIndex, obj, body);
        } else {
            for (int i = fromIndex; i < toIndex; i++) {
                body(i, null);
            }
        }

        stopwatch.Stop();
        return stopwatch.ElapsedMilliseconds;
    }

    public static long ParallelForCancellable(bool parallel, bool reportProgress, string progressText, Func<bool> shouldStop, int fromIndex, int toIndex, Action<int, ParallelLoopState> action) {
        Stopwatch stopwatch = new();
        stopwatch.Start();
        if (parallel) {
            int currClock = 0;
            ParallelOptions obj = new() {
                MaxDegreeOfParallelism = GetDegreeOfParallelism()
            };
            // Each iteration checks shouldStop before running. Break only prevents iterations past
            // the current index from starting, so iterations already running still finish.
            Action<int, ParallelLoopState> action2 = delegate (int i, ParallelLoopState loopState) {
                if (shouldStop()) {
                    loopState.Break();
                } else {
                    action(i, loopState);
                    if (reportProgress) {
                        // The counter is shared by all worker threads, so it is advanced
                        // atomically. Progress is reported as the number of completed iterations
                        // out of the length of the range.
                        Interlocked.Add(ref currClock, 1);
                        Logger.Write(currClock, toIndex - fromIndex, progressText);
                    }
                }
            };
            Parallel.For(fromIndex, toIndex, obj, action2);
        } else {
            for (int j = fromIndex; j < toIndex; j++) {
                if (shouldStop()) {
                    break;
                }

                action(j, null);
                if (reportProgress) {
                    Logger.Write(j, toIndex - fromIndex, progressText);
                }
            }
        }

        stopwatch.Stop();
        return stopwatch.ElapsedMilliseconds;
    }
}
