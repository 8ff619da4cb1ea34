// Part of the stand-in for the WinForms syntax-editor library (namespace ActiproSoftware.SyntaxEditor).
// Written from the callers in src/, not from the real library.
// Find and replace: options, the view's finder, results and the status-change event types.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace ActiproSoftware.SyntaxEditor
{
    /// <summary>
    /// How FindText is read.
    /// </summary>
    public enum FindReplaceSearchType
    {
        Normal,
        RegularExpression,
        Wildcard,
    }

    /// <summary>
    /// Options of a find or replace.
    /// </summary>
    public class FindReplaceOptions
    {
        public FindReplaceOptions()
        {
            FindText = "";
            ReplaceText = "";
        }

        public string FindText { get; set; }
        public string ReplaceText { get; set; }
        public bool MatchCase { get; set; }
        public bool MatchWholeWord { get; set; }
        /// <summary>Search direction.</summary>
        public bool SearchUp { get; set; }
        /// <summary>Also searches collapsed text.</summary>
        public bool SearchHiddenText { get; set; }
        public bool SearchInSelection { get; set; }
        public FindReplaceSearchType SearchType { get; set; }

        /// <summary>
        /// The pattern for these options (FindText as a regular expression).
        /// </summary>
        internal Regex CreateRegex()
        {
            string find = FindText ?? "";
            string pattern;
            switch (SearchType)
            {
                case FindReplaceSearchType.RegularExpression:
                    pattern = find;
                    break;
                case FindReplaceSearchType.Wildcard:
                    pattern = WildcardToPattern(find);
                    break;
                default:
                    pattern = Regex.Escape(find);
                    break;
            }
            if (MatchWholeWord)
            {
                pattern = @"(?<![\w])(?:" + pattern + @")(?![\w])";
            }
            RegexOptions options = RegexOptions.Multiline | RegexOptions.CultureInvariant;
            if (!MatchCase)
            {
                options |= RegexOptions.IgnoreCase;
            }
            return new Regex(pattern, options);
        }

        private static string WildcardToPattern(string find)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < find.Length; i++)
            {
                char c = find[i];
                switch (c)
                {
                    case '*':
                        sb.Append(".*?");
                        break;
                    case '?':
                        sb.Append('.');
                        break;
                    case '#':
                        sb.Append(@"\d");
                        break;
                    case '[':
                        int close = find.IndexOf(']', i + 1);
                        if (close > i)
                        {
                            string set = find.Substring(i + 1, close - i - 1);
                            if (set.StartsWith("!"))
                            {
                                set = "^" + set.Substring(1);
                            }
                            sb.Append('[').Append(set.Replace("\\", "\\\\")).Append(']');
                            i = close;
                        }
                        else
                        {
                            sb.Append(@"\[");
                        }
                        break;
                    default:
                        sb.Append(Regex.Escape(c.ToString()));
                        break;
                }
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// One match.
    /// </summary>
    public class FindReplaceResult
    {
        internal FindReplaceResult(int startOffset, int endOffset)
        {
            StartOffset = startOffset;
            EndOffset = endOffset;
        }

        public int StartOffset { get; }
        public int EndOffset { get; }

        public int Length
        {
            get { return EndOffset - StartOffset; }
        }
    }

    /// <summary>
    /// The matches of a find.
    /// </summary>
    public class FindReplaceResultSet
    {
        private readonly List<FindReplaceResult> m_results = new List<FindReplaceResult>();

        internal FindReplaceResultSet()
        {
        }

        /// <summary>Number of matches (0 = not found).</summary>
        public int Count
        {
            get { return m_results.Count; }
        }

        public FindReplaceResult this[int index]
        {
            get { return m_results[index]; }
        }

        /// <summary>True when the search wrapped past its starting point.</summary>
        public bool PastSearchStartOffset { get; internal set; }

        internal void Add(FindReplaceResult result)
        {
            m_results.Add(result);
        }
    }

    /// <summary>
    /// Find and replace in one view.
    /// </summary>
    public class FindReplace
    {
        private readonly EditorView m_view;

        internal FindReplace(EditorView view)
        {
            m_view = view;
        }

        /// <summary>
        /// Finds and selects the next match from the caret in the options' direction, wrapping once.
        /// </summary>
        public FindReplaceResultSet Find(FindReplaceOptions options)
        {
            FindReplaceResultSet set = new FindReplaceResultSet();
            TextSelectionRange selection = m_view.Selection;
            int rangeStart;
            int rangeEnd;
            List<Match> matches = Matches(options, out rangeStart, out rangeEnd);
            if (matches.Count == 0)
            {
                return set;
            }

            Match found = null;
            if (!options.SearchUp)
            {
                int from = options.SearchInSelection ? rangeStart : selection.EndOffset;
                found = matches.Find(m => m.Index >= from);
                if (found == null && !options.SearchInSelection)
                {
                    found = matches[0];
                    set.PastSearchStartOffset = true;
                }
            }
            else
            {
                int from = options.SearchInSelection ? rangeEnd : selection.StartOffset;
                found = matches.FindLast(m => m.Index < from);
                if (found == null && !options.SearchInSelection)
                {
                    found = matches[matches.Count - 1];
                    set.PastSearchStartOffset = true;
                }
            }
            if (found != null)
            {
                set.Add(new FindReplaceResult(found.Index, found.Index + found.Length));
                if (!options.SearchInSelection)
                {
                    m_view.Select(found.Index, found.Index + found.Length, SelectionModes.ContinuousStream, true);
                }
            }
            return set;
        }

        /// <summary>
        /// All matches in the search range, without moving the selection.
        /// </summary>
        public FindReplaceResultSet FindAll(FindReplaceOptions options)
        {
            FindReplaceResultSet set = new FindReplaceResultSet();
            int rangeStart;
            int rangeEnd;
            foreach (Match m in Matches(options, out rangeStart, out rangeEnd))
            {
                set.Add(new FindReplaceResult(m.Index, m.Index + m.Length));
            }
            return set;
        }

        /// <summary>
        /// Replaces the selected match (in a selection: the first match in it), then finds the next one.
        /// </summary>
        public FindReplaceResultSet Replace(FindReplaceOptions options)
        {
            TextSelectionRange selection = m_view.Selection;
            int rangeStart;
            int rangeEnd;
            Match match = Matches(options, out rangeStart, out rangeEnd).Find(m => options.SearchInSelection || (m.Index == selection.StartOffset && m.Length == selection.Length));
            if (match != null)
            {
                ReplaceMatch(match, options);
            }
            return Find(options);
        }

        /// <summary>
        /// Replaces every match in the search range, one undo step each; returns how many were replaced.
        /// </summary>
        public int ReplaceAll(FindReplaceOptions options)
        {
            int rangeStart;
            int rangeEnd;
            List<Match> matches = Matches(options, out rangeStart, out rangeEnd);
            int count = 0;
            // Last match first, so the offsets of the others stay valid.
            for (int i = matches.Count - 1; i >= 0; i--)
            {
                if (ReplaceMatch(matches[i], options))
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// The non-empty matches in the search range (the selection when SearchInSelection), in text order.
        /// </summary>
        private List<Match> Matches(FindReplaceOptions options, out int rangeStart, out int rangeEnd)
        {
            List<Match> matches = new List<Match>();
            string text = m_view.Editor.Document.Text;
            TextSelectionRange selection = m_view.Selection;
            rangeStart = 0;
            rangeEnd = text.Length;
            if (options == null || string.IsNullOrEmpty(options.FindText))
            {
                return matches;
            }
            if (options.SearchInSelection && selection.Length > 0)
            {
                rangeStart = selection.StartOffset;
                rangeEnd = selection.EndOffset;
            }
            foreach (Match m in options.CreateRegex().Matches(text.Substring(0, rangeEnd)))
            {
                if (m.Index >= rangeStart && m.Length > 0)
                {
                    matches.Add(m);
                }
            }
            return matches;
        }

        /// <summary>
        /// Replaces one match with ReplaceText (with $1 and the like expanded for regular expressions).
        /// </summary>
        private bool ReplaceMatch(Match match, FindReplaceOptions options)
        {
            string replacement = options.ReplaceText ?? "";
            if (options.SearchType == FindReplaceSearchType.RegularExpression)
            {
                replacement = match.Result(replacement);
            }
            return m_view.Editor.Document.ReplaceText(match.Index, match.Length, replacement, DocumentModificationType.Default, DocumentModificationOptions.None, true, false);
        }
    }

    /// <summary>
    /// Kind of a find/replace status change.
    /// </summary>
    public enum FindReplaceStatusChangeType
    {
        Ready,
        Find,
        Replace,
        PastDocumentEnd,
    }

    /// <summary>
    /// Data of a find/replace status change.
    /// </summary>
    public class FindReplaceStatusChangeEventArgs : EventArgs
    {
        public FindReplaceStatusChangeEventArgs(FindReplaceStatusChangeType changeType, FindReplaceOptions options)
        {
            ChangeType = changeType;
            Options = options;
        }

        public FindReplaceStatusChangeType ChangeType { get; }
        public FindReplaceOptions Options { get; }
    }

    /// <summary>
    /// Handler of a find/replace status change.
    /// </summary>
    public delegate void FindReplaceStatusChangeEventHandler(object sender, FindReplaceStatusChangeEventArgs e);
}
