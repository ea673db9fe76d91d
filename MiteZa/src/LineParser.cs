/// <summary>
/// Breaks text into regex-separated tokens and rejoins them into result strings. SplitTokens splits
/// the input by linePattern, then each piece by the primary, secondary and trailing patterns in
/// turn, and drops null or empty pieces. It feeds the remaining tokens in order to a fresh
/// LineMerger. LineMerger.Accept tests each token against the same patterns and either appends it
/// to the last result, holds it back, or starts a new result, guided by a State marker kept between
/// calls. Its Results list is what SplitTokens returns.
/// </summary>
internal sealed class LineParser : TokenSplitter
{
    /// <summary>
    /// The splitting stages use these pooled patterns as separators and LineMerger matches tokens
    /// against them too, so changing one changes both the split and the merge rules.
    /// </summary>
    private static string primaryPattern = StringPool.GetString(313768102);

    private static string linePattern = StringPool.GetString(313768329);

    private static string continuationPattern = StringPool.GetString(313768658);

    private static string secondaryPattern = StringPool.GetString(313768617);

    private static string trailingPattern = StringPool.GetString(313768806);

    public override System.Collections.Generic.List<string> SplitTokens(string text)
    {
        LineMerger merger = new LineMerger();
        System.Collections.Generic.List<string> lines = System.Linq.Enumerable.ToList<string>(System.Text.RegularExpressions.Regex.Split(text, linePattern));
        // Each splitter delegate is built on first use and kept in a SplitHelpers static field for
        // later calls; the int argument is the element index from this SelectMany overload and the
        // helpers ignore it.
        System.Func<string, int, System.Collections.Generic.IEnumerable<string>> primarySplitter = SplitHelpers.PrimarySplitter;
        if (primarySplitter == null)
        {
            primarySplitter = new System.Func<string, int, System.Collections.Generic.IEnumerable<string>>(SplitHelpers.Instance.SplitByPrimary);
            SplitHelpers.PrimarySplitter = primarySplitter;
        }
        System.Collections.Generic.List<string> pieces = System.Linq.Enumerable.ToList<string>(System.Linq.Enumerable.SelectMany<string, string>(lines, primarySplitter));
        System.Func<string, int, System.Collections.Generic.IEnumerable<string>> secondarySplitter = SplitHelpers.SecondarySplitter;
        if (secondarySplitter == null)
        {
            secondarySplitter = new System.Func<string, int, System.Collections.Generic.IEnumerable<string>>(SplitHelpers.Instance.SplitBySecondary);
            SplitHelpers.SecondarySplitter = secondarySplitter;
        }
        // The trailing split is followed by Where, which keeps only non-empty strings, so an empty
        // input gives no tokens and an empty result list.
        System.Collections.Generic.List<string> tokens = System.Linq.Enumerable.ToList<string>(System.Linq.Enumerable.Where<string>(System.Linq.Enumerable.ToList<string>(System.Linq.Enumerable.SelectMany<string, string>(System.Linq.Enumerable.ToList<string>(System.Linq.Enumerable.SelectMany<string, string>(pieces, secondarySplitter)), SplitHelpers.TrailingSplitter ?? (SplitHelpers.TrailingSplitter = new System.Func<string, int, System.Collections.Generic.IEnumerable<string>>(SplitHelpers.Instance.SplitByTrailing)))), SplitHelpers.TextFilter ?? (SplitHelpers.TextFilter = new System.Func<string, bool>(SplitHelpers.Instance.HasText))));
        // Accept reads Results.Count and compares State with string.Empty, so all three fields
        // must be set before the first token.
        merger.State = string.Empty;
        merger.PendingText = string.Empty;
        merger.Results = new System.Collections.Generic.List<string>();
        tokens.ForEach(merger.Accept);
        // Text still held under the 313768173 marker after the last token had no later token to
        // join, so it is added as a result of its own.
        if (merger.State == StringPool.GetString(313768173))
        {
            merger.Results.Add(merger.PendingText);
        }
        return merger.Results;
    }

    [System.Serializable]
    private sealed class SplitHelpers
    {
        public static System.Func<string, int, System.Collections.Generic.IEnumerable<string>> PrimarySplitter;

        public static System.Func<string, int, System.Collections.Generic.IEnumerable<string>> SecondarySplitter;

        public static System.Func<string, int, System.Collections.Generic.IEnumerable<string>> TrailingSplitter;

        public static System.Func<string, bool> TextFilter;

        public static readonly SplitHelpers Instance = new SplitHelpers();

        internal System.Collections.Generic.IEnumerable<string> SplitByPrimary(string text, int index)
        {
            return System.Text.RegularExpressions.Regex.Split(text, LineParser.primaryPattern);
        }

        internal System.Collections.Generic.IEnumerable<string> SplitBySecondary(string text, int index)
        {
            return System.Text.RegularExpressions.Regex.Split(text, LineParser.secondaryPattern);
        }

        internal System.Collections.Generic.IEnumerable<string> SplitByTrailing(string text, int index)
        {
            return System.Text.RegularExpressions.Regex.Split(text, LineParser.trailingPattern);
        }

        internal bool HasText(string text)
        {
            return !string.IsNullOrEmpty(text);
        }
    }

    private sealed class LineMerger
    {
        public string State;

        public string PendingText;

        public System.Collections.Generic.List<string> Results;

        internal void Accept(string token)
        {
            bool continues = System.Text.RegularExpressions.Regex.IsMatch(token, LineParser.continuationPattern) || System.Text.RegularExpressions.Regex.IsMatch(token, LineParser.primaryPattern);
            // Secondary-pattern tokens are never emitted alone: they collect in PendingText,
            // joined to any text already held, until a later token takes them.
            if (System.Text.RegularExpressions.Regex.IsMatch(token, LineParser.secondaryPattern))
            {
                PendingText = State == StringPool.GetString(313768173) ? PendingText + token : token;
                State = StringPool.GetString(313768173);
                return;
            }
            if (Results.Count > 0 && System.Text.RegularExpressions.Regex.IsMatch(token, LineParser.trailingPattern))
            {
                // Applies only once Results is non-empty. A first fragment matching the trailing
                // pattern falls through and is handled like any other token.
                Results[Results.Count - 1] += token;
                State = StringPool.GetString(313768155);
                PendingText = token;
                return;
            }
            // Held secondary text is put in front of this token and the state is cleared, so the
            // joined string goes through the checks below as one token.
            if (State == StringPool.GetString(313768173))
            {
                token = PendingText + token;
                PendingText = string.Empty;
                State = string.Empty;
            }
            // Trace with continuing tokens b, c, d after Results is [a] under the 313768139
            // marker, and b not matching the id 313768125 pattern: b fails here because State is
            // not empty, and fails the next check because Count is 1, so it becomes a new result.
            // c also fails here but passes the next check because Count is 2, so it is appended.
            // State is then empty, so d is appended here.
            if (((Results.Count > 0) && continues) && State == string.Empty)
            {
                Results[Results.Count - 1] += token;
                State = StringPool.GetString(313768139);
                PendingText = token;
                return;
            }
            // A token right after a newly added or appended result, which is under marker
            // 313768139, is also appended if it matches the id 313768125 pattern; either way State
            // is cleared.
            if ((((Results.Count > 1) && continues) || (State == StringPool.GetString(313768139) && System.Text.RegularExpressions.Regex.IsMatch(token, StringPool.GetString(313768125)))))
            {
                Results[Results.Count - 1] += token;
                State = string.Empty;
                PendingText = token;
                return;
            }
            Results.Add(token);
            State = StringPool.GetString(313768139);
            PendingText = token;
        }
    }
}
