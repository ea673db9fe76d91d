/*
 * Collects labelled millisecond timings for one titled run and writes them to debug output. Reset
 * restarts the total stopwatch, clears the entries and creates the lap stopwatch, so it has to run
 * before BeginLap and EndLap. Each such pair adds one visible entry. Report prints every entry,
 * then the total elapsed time and the sum of the non-hidden entries.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

internal sealed class PerformanceLog
{
	public string title;

	private Stopwatch lapTimer;

	private string lapLabel;

	public List<TimingEntry> entries = new List<TimingEntry>();

	public Stopwatch totalTimer = new Stopwatch();

	public PerformanceLog(string title)
	{
		this.title = title;
	}

	/// <summary>
	/// The lock is static, so AddEntry calls from all instances serialize on one lock; the lap
	/// methods and Report do not take it.
	/// </summary>
	private static readonly object syncRoot = new object();

	public Stopwatch GetLapTimer()
	{
		return lapTimer;
	}

	public void SetLapTimer(Stopwatch timer)
	{
		lapTimer = timer;
	}

	public string GetLabel()
	{
		return lapLabel;
	}

	public void SetLabel(string label)
	{
		lapLabel = label;
	}

	public void Reset()
	{
		totalTimer.Restart();
		entries.Clear();
		SetLapTimer(new Stopwatch());
	}

	public void StopTotal()
	{
		totalTimer.Stop();
	}

	public void BeginLap(string label)
	{
		SetLabel(label);
		GetLapTimer().Restart();
	}

	public void EndLap()
	{
		GetLapTimer().Stop();
		AddEntry(GetLapTimer().ElapsedMilliseconds, GetLabel(), false);
		SetLabel(string.Empty);
	}

	public void AddEntry(long elapsed, string label, bool hidden)
	{
		lock (syncRoot)
		{
			entries.Add(new TimingEntry
			{
				Label = label,
				Elapsed = elapsed,
				Hidden = hidden
			});
		}
	}

	public void Report()
	{
		DebugDraw.LogDebugOutput(StringPool.GetString(313769231) + title + StringPool.GetString(313769460));
		foreach (TimingEntry item in entries)
		{
			DebugDraw.LogDebugOutput(item.Label + StringPool.GetString(313760777) + item.Elapsed + StringPool.GetString(313764723));
		}
		// Hidden entries are printed above but left out here: visible entries of 40 and 60 with a
		// hidden 30 sum to 100.
		long visibleTotal = entries.Where((TimingEntry entry) => !entry.Hidden).Sum((TimingEntry entry) => entry.Elapsed);
		DebugDraw.LogDebugOutput(StringPool.GetString(313769440) + totalTimer.ElapsedMilliseconds.ToString() + StringPool.GetString(313769409));
		DebugDraw.LogDebugOutput(StringPool.GetString(313769399) + visibleTotal + StringPool.GetString(313769409));
		DebugDraw.LogDebugOutput(StringPool.GetString(313769231) + title + StringPool.GetString(313769460));
	}
}
