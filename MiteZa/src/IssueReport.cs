/*
 * Collects indices from layer progress reports into two thread-safe sets and turns them into a
 * single status message. ReportProgress files an index as an error when a slice reports zero peak
 * usage and is not the last of katNo. It files it as short when the remaining area is under 1000;
 * one, both or neither may apply. PublishMessages later writes each non-empty set as a header
 * followed by its sorted, joined indices.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

internal sealed class IssueReport : ProgressReporterBase
{
    public ConcurrentBag<int> ErrorIndices = new ConcurrentBag<int>();
    public ConcurrentBag<int> ShortIndices = new ConcurrentBag<int>();
    public override void PublishMessages(List<string> printStatusInfos)
    {
        var title4LogStr = string.Empty;

        if (ErrorIndices.Count > 0)
        {
            title4LogStr += StringPool.GetString(313769017) + ResourceStrings.ResourceString204();
            title4LogStr += StringPool.GetString(313769006) + ResourceStrings.ResourceText006() + StringPool.GetString(313760777);
            // ConcurrentBag keeps no order, so the indices are sorted here; an index reported
            // twice is printed twice.
            title4LogStr += string.Join(StringPool.GetString(313768996), ErrorIndices.OrderBy(X => X));
            title4LogStr += StringPool.GetString(313768988) + Environment.NewLine;

        }
        if (ShortIndices.Count > 0)
        {
            title4LogStr += StringPool.GetString(313769017) + ResourceStrings.GetText001();
            title4LogStr += StringPool.GetString(313769006) + ResourceStrings.ResourceText006() + StringPool.GetString(313760777);
            title4LogStr += string.Join(StringPool.GetString(313768996), ShortIndices.OrderBy(X => X));
            title4LogStr += StringPool.GetString(313768988) + Environment.NewLine;

        }
        // When both sets are empty, nothing is added to the caller's list.
        if (!string.IsNullOrEmpty(title4LogStr))
        {
            printStatusInfos.Add(title4LogStr);
        }
    }


    public override void ReportProgress(Layer layer, int sekilNo, int katNo)
    {
        // Layers that are not SliceDataBase are ignored.
        if (layer is not SliceDataBase slice)
            return;

        if (slice.peakUsage == 0 && sekilNo < katNo - 1)
        {
            ErrorIndices.Add(sekilNo);
        }

        if (slice.remainingArea < 1000)
        {
            ShortIndices.Add(sekilNo);
        }
    }
}
