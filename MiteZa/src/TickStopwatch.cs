/// <summary>
/// Measures elapsed milliseconds from Environment.TickCount. A nonzero frozenTick pins the current
/// time so elapsed stops growing: Start sets it and Stop clears it, moving startTick forward by the
/// frozen span. Zero means unpinned, so a pinned tick of exactly 0 is stored as 1. Int subtraction
/// keeps the differences correct when TickCount wraps.
/// </summary>
internal sealed class TickStopwatch
{
    private int frozenTick;

    private int startTick = Environment.TickCount;

    public TickStopwatch(bool running = true)
    {
        if (!running)
        {
            Start();
        }
    }

    public int ElapsedTicks()
    {
        int now = ((frozenTick != 0) ? frozenTick : Environment.TickCount);
        return now - this.startTick;
    }

    public void SetElapsedTicks(int elapsed)
    {
        startTick = ((frozenTick != 0) ? frozenTick : Environment.TickCount) - elapsed;
    }

    public int Lap()
    {
        int result = ElapsedTicks();
        if (IsRunning())
        {
            startTick = Environment.TickCount;
        }
        else
        {
            // Moving startTick forward by the elapsed amount resets elapsed to zero without
            // reading the clock.
            startTick += result;
        }
        frozenTick = 0;
        return result;
    }

    public bool IsRunning()
    {
        return this.frozenTick != 0;
    }

    public bool Start()
    {
        if (frozenTick != 0)
        {
            return false;
        }
        frozenTick = Environment.TickCount;
        if (frozenTick == 0)
        {
            frozenTick++;
        }
        return true;
    }

    public bool Stop()
    {
        if (frozenTick == 0)
        {
            return false;
        }
        // Start 1000, pinned at 1500, now 2000: startTick becomes 1500, so elapsed resumes from
        // 500.
        startTick = Environment.TickCount - (frozenTick - startTick);
        frozenTick = 0;
        return true;
    }

    public int TakeElapsedAtLeast(int minimum)
    {
        int elapsed = ElapsedTicks();
        // The unsigned comparison makes negative values count as very large. Below the minimum
        // nothing changes and 0 is returned.
        if ((uint)elapsed < (uint)minimum)
        {
            return 0;
        }
        if (IsRunning())
        {
            // Setting both fields to the same odd value pins elapsed at zero while keeping
            // frozenTick nonzero.
            int marker = startTick | 1;
            frozenTick = marker;
            startTick = marker;
        }
        else
        {
            startTick += elapsed;
        }
        return elapsed;
    }
}
