// Part of the stand-in for the WPF syntax-editor/text libraries (written from the callers in src/, not the real library).
// Search results and search pattern providers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace ActiproSoftware.Text.Searching
{
    /// <summary>The outcome of one search operation.</summary>
    public interface ISearchResultSet
    {
        /// <summary>The results found or replaced.</summary>
        ISearchResultCollection Results { get; }

        /// <summary>True when the search went past the end of the document and continued at the other end.</summary>
        bool Wrapped { get; }
    }

    /// <summary>The results of a search.</summary>
    public interface ISearchResultCollection : IEnumerable<ISearchResult>
    {
        /// <summary>The number of results.</summary>
        int Count { get; }

        /// <summary>The result with the given index.</summary>
        ISearchResult this[int index] { get; }
    }

    /// <summary>One match, and for a replace the range of the inserted text.</summary>
    public interface ISearchResult
    {
        /// <summary>The range of the match.</summary>
        TextSnapshotRange FindSnapshotRange { get; }

        /// <summary>The range of the replacement text; without a snapshot when nothing was replaced.</summary>
        TextSnapshotRange ReplaceSnapshotRange { get; }
    }

    /// <summary>The kind of a search operation.</summary>
    public enum SearchOperationType
    {
        /// <summary>Find the next match.</summary>
        FindNext,

        /// <summary>Replace the current match and find the next one.</summary>
        ReplaceNext,
    }

    /// <summary>Turns the find text into a search pattern.</summary>
    public interface ISearchPatternProvider
    {
    }

    /// <summary>The available pattern providers.</summary>
    public static class SearchPatternProviders
    {
        /// <summary>The find text is matched literally.</summary>
        public static ISearchPatternProvider Normal { get; } = new SearchPatternProvider("Normal", Regex.Escape);

        /// <summary>* any text, ? any character, # any digit, [set] and [!set] character sets.</summary>
        public static ISearchPatternProvider Wildcard { get; } = new SearchPatternProvider("Wildcard", WildcardToPattern);

        /// <summary>The find text is a .NET regular expression.</summary>
        public static ISearchPatternProvider RegularExpression { get; } = new SearchPatternProvider("RegularExpression", text => text);

        /// <summary>Builds the regular expression for a find text; a provider of unknown kind counts as Normal.</summary>
        internal static Regex CreateRegex(ISearchPatternProvider provider, string findText, bool matchCase, bool matchWholeWord)
        {
            string pattern = ((provider as SearchPatternProvider) ?? (SearchPatternProvider)Normal).ToPattern(findText ?? string.Empty);
            if (matchWholeWord)
                pattern = @"\b(?:" + pattern + @")\b";
            RegexOptions options = RegexOptions.Multiline | (matchCase ? RegexOptions.None : RegexOptions.IgnoreCase);
            return new Regex(pattern, options);
        }

        private static string WildcardToPattern(string text)
        {
            var pattern = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                switch (c)
                {
                    case '*': pattern.Append(".*"); break;
                    case '?': pattern.Append('.'); break;
                    case '#': pattern.Append(@"\d"); break;
                    case '[':
                        int close = text.IndexOf(']', i + 1);
                        if (close < 0)
                            goto default;
                        string set = text.Substring(i + 1, close - i - 1);
                        pattern.Append(set.StartsWith("!") ? "[^" + set.Substring(1) + "]" : "[" + set + "]");
                        i = close;
                        break;
                    default: pattern.Append(Regex.Escape(c.ToString())); break;
                }
            }
            return pattern.ToString();
        }
    }

    internal sealed class SearchPatternProvider : ISearchPatternProvider
    {
        private readonly string name;

        internal SearchPatternProvider(string name, Func<string, string> toPattern)
        {
            this.name = name;
            ToPattern = toPattern;
        }

        internal Func<string, string> ToPattern { get; }

        public override string ToString() => name;
    }

    internal sealed class SearchResult : ISearchResult
    {
        internal SearchResult(TextSnapshotRange findSnapshotRange, TextSnapshotRange replaceSnapshotRange)
        {
            FindSnapshotRange = findSnapshotRange;
            ReplaceSnapshotRange = replaceSnapshotRange;
        }

        public TextSnapshotRange FindSnapshotRange { get; }

        public TextSnapshotRange ReplaceSnapshotRange { get; }
    }

    internal sealed class SearchResultSet : ISearchResultSet, ISearchResultCollection
    {
        private readonly List<ISearchResult> results;

        internal SearchResultSet(List<ISearchResult> results, bool wrapped)
        {
            this.results = results ?? new List<ISearchResult>();
            Wrapped = wrapped;
        }

        public ISearchResultCollection Results => this;

        public bool Wrapped { get; }

        public int Count => results.Count;

        public ISearchResult this[int index] => results[index];

        public IEnumerator<ISearchResult> GetEnumerator() => results.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
