/// <summary>
/// Base for pipeline tasks that time themselves and carry an enabled flag. A caller brackets work
/// with StartTimer and StopTimer, which add elapsed milliseconds to a running total that Describe
/// prints next to the label. The constructor switches timing on, and enabled starts true. Two
/// protected helpers split a polygon list into numbered groups, by shared Id or by containment.
/// </summary>
public abstract class TimedTask {
    private string label;

    /// <summary>
    /// A public field so that Interlocked.Add can take it by reference. It only grows, summing
    /// every stopped timer.
    /// </summary>
    public long TotalMilliseconds;

    private bool timing;

    private bool enabled = true;

    public TimedTask(string label) {
        SetLabel(label);
        SetTiming(true);
    }

    public string GetLabel() {
        return label;
    }

    public void SetLabel(string value) {
        label = value;
    }

    public bool IsTiming() {
        return timing;
    }

    public void SetTiming(bool value) {
        timing = value;
    }

    public bool IsEnabled() {
        return enabled;
    }

    public void SetEnabled(bool value) {
        enabled = value;
    }

    public virtual void PrepareModels(System.Collections.Generic.List<MiteZa.objects.StlModel> models) {
    }

    public virtual System.Diagnostics.Stopwatch StartTimer() {
        // With timing off, no stopwatch is created. StopTimer accepts the null, so callers can
        // pair the two calls without checking.
        if (!IsTiming()) {
            return null;
        }

        System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();

        stopwatch.Start();

        return stopwatch;
    }

    public virtual void StopTimer(System.Diagnostics.Stopwatch stopwatch) {
        if (!IsTiming()) {
            return;
        }

        if (stopwatch == null) {
            return;
        }

        stopwatch.Stop();

        // The add is atomic, so timers stopped on parallel threads don't lose updates: stops of 40
        // ms and 25 ms leave 65.
        System.Threading.Interlocked.Add(ref TotalMilliseconds, stopwatch.ElapsedMilliseconds);
    }

    public virtual string Describe() {
        return CoreExtensions.ToStringOrEmpty(GetLabel()) + StringPool.GetString(313762244) + TotalMilliseconds.ToString() + StringPool.GetString(313764723);
    }

    /// <summary>
    /// Keys run 0, 1, 2 in the order each Id first appears, and every group keeps input order. Ids
    /// A, B, A give {0: [p0, p2], 1: [p1]}. Each distinct Id rescans the whole list.
    /// </summary>
    protected System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<Polygon>> GroupByGuid(System.Collections.Generic.List<Polygon> polygons) {
        System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<Polygon>> groups = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<Polygon>>();

        foreach (System.Guid id in System.Linq.Enumerable.ToList(System.Linq.Enumerable.Distinct(System.Linq.Enumerable.Select(polygons, p => p.Id)))) {
            System.Collections.Generic.List<Polygon> group = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Where(polygons, p => p.Id == id));
            groups.Add(groups.Count, group);
        }

        return groups;
    }

    /// <summary>
    /// Breadth-first grouping. Each round seeds from the lowest unvisited index and pulls in every
    /// unvisited polygon for which IsInside(current) is true. With O first, H inside O and S
    /// separate, the order O, H, S gives {O, H} and {S}.
    /// </summary>
    protected System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<Polygon>> GroupConnected(System.Collections.Generic.List<Polygon> polygons) {
        int candidate, index;
        System.Collections.Generic.Queue<int> queue;

        System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<Polygon>> groups = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<Polygon>>();
        bool[] visited = new bool[polygons.Count];
        int processed, start, current;
        // Keeps a polygon reached from two group members from being queued twice, while visited
        // marks the polygons already dequeued.
        bool[] queued = new bool[polygons.Count];
        processed = 0;

        while (processed < polygons.Count) {
            start = -1;

            for (index = 0; index < polygons.Count; index++) {
                if (!visited[index]) {
                    start = index;
                    break;
                }
            }

            if (start == -1) {
                break;
            }

            queue = new System.Collections.Generic.Queue<int>();

            System.Collections.Generic.List<Polygon> group = new System.Collections.Generic.List<Polygon>();
            queue.Enqueue(start);

            while (queue.Count > 0) {
                current = queue.Dequeue();

                visited[current] = true;
                processed++;
                group.Add(polygons[current]);

                for (candidate = 0; candidate < polygons.Count; candidate++) {
                    if (!visited[candidate] && !queued[candidate] && polygons[candidate].IsInside(polygons[current])) {
                        queue.Enqueue(candidate);
                        queued[candidate] = true;
                    }
                }
            }

            groups.Add(groups.Count, group);
        }

        return groups;
    }
}
