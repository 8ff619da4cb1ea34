// Part of the stand-in for the WPF syntax-editor/text libraries (written from the callers in src/, not the real library).
// Text model: snapshots, lines, positions and ranges, plus the small Utility and Undo namespaces.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ActiproSoftware.Text.Collections;
using ActiproSoftware.Text.Implementation;

namespace ActiproSoftware.Text
{
    /// <summary>The text of a document at one moment; it never changes.</summary>
    public interface ITextSnapshot
    {
        /// <summary>The lines of the snapshot.</summary>
        ITextSnapshotLineCollection Lines { get; }

        /// <summary>The range that covers the whole snapshot.</summary>
        TextSnapshotRange SnapshotRange { get; }

        /// <summary>Returns the text within a range.</summary>
        string GetSubstring(TextRange textRange);
    }

    /// <summary>The lines of a snapshot. The runtime object also implements <see cref="ICollection"/>.</summary>
    public interface ITextSnapshotLineCollection : IEnumerable<ITextSnapshotLine>
    {
        /// <summary>The number of lines; an empty snapshot has one line.</summary>
        int Count { get; }

        /// <summary>The line with the given zero-based index.</summary>
        ITextSnapshotLine this[int index] { get; }
    }

    /// <summary>One line of a snapshot.</summary>
    public interface ITextSnapshotLine
    {
        /// <summary>Zero-based index of the line.</summary>
        int Index { get; }

        /// <summary>Offset of the first character of the line.</summary>
        int StartOffset { get; }

        /// <summary>Offset just past the last character, before the line terminator.</summary>
        int EndOffset { get; }

        /// <summary>The range from StartOffset to EndOffset.</summary>
        TextRange TextRange { get; }
    }

    /// <summary>A zero-based line and character position.</summary>
    public struct TextPosition : IEquatable<TextPosition>, IComparable<TextPosition>
    {
        /// <summary>Creates a position.</summary>
        public TextPosition(int line, int character)
        {
            Line = line;
            Character = character;
        }

        /// <summary>Creates a position; the stand-in ignores the flag and keeps the position as given.</summary>
        public TextPosition(int line, int character, bool validate)
            : this(line, character)
        {
        }

        /// <summary>Zero-based line index.</summary>
        public int Line { get; }

        /// <summary>Zero-based character index within the line.</summary>
        public int Character { get; }

        /// <summary>The displayed line; the stand-in does not wrap or fold, so it equals Line.</summary>
        public int DisplayLine => Line;

        /// <summary>Orders by line, then by character.</summary>
        public int CompareTo(TextPosition other)
        {
            return Line != other.Line ? Line.CompareTo(other.Line) : Character.CompareTo(other.Character);
        }

        /// <summary>True when line and character are equal.</summary>
        public bool Equals(TextPosition other) => Line == other.Line && Character == other.Character;

        public override bool Equals(object obj) => obj is TextPosition other && Equals(other);

        public override int GetHashCode() => (Line << 16) ^ Character;

        public override string ToString() => "(" + Line + "," + Character + ")";

        public static bool operator ==(TextPosition left, TextPosition right) => left.Equals(right);

        public static bool operator !=(TextPosition left, TextPosition right) => !left.Equals(right);

        public static bool operator <(TextPosition left, TextPosition right) => left.CompareTo(right) < 0;

        public static bool operator >(TextPosition left, TextPosition right) => left.CompareTo(right) > 0;

        public static bool operator <=(TextPosition left, TextPosition right) => left.CompareTo(right) <= 0;

        public static bool operator >=(TextPosition left, TextPosition right) => left.CompareTo(right) >= 0;
    }

    /// <summary>A pair of offsets, not tied to a snapshot.</summary>
    public struct TextRange
    {
        internal TextRange(int startOffset, int endOffset)
        {
            StartOffset = startOffset;
            EndOffset = endOffset;
        }

        internal int StartOffset { get; }

        internal int EndOffset { get; }
    }

    /// <summary>A pair of positions, for example the extent of a parse error.</summary>
    public struct TextPositionRange
    {
        internal TextPositionRange(TextPosition startPosition, TextPosition endPosition)
        {
            StartPosition = startPosition;
            EndPosition = endPosition;
        }

        /// <summary>The position the range starts at.</summary>
        public TextPosition StartPosition { get; }

        internal TextPosition EndPosition { get; }

        /// <summary>The earlier of the two positions.</summary>
        public TextPosition FirstPosition => StartPosition <= EndPosition ? StartPosition : EndPosition;
    }

    /// <summary>A range of offsets within one snapshot. The default value has no snapshot.</summary>
    public struct TextSnapshotRange
    {
        internal TextSnapshotRange(ITextSnapshot snapshot, int startOffset, int endOffset)
        {
            Snapshot = snapshot;
            StartOffset = startOffset;
            EndOffset = endOffset;
        }

        /// <summary>The snapshot the offsets refer to.</summary>
        public ITextSnapshot Snapshot { get; }

        /// <summary>Offset where the range starts.</summary>
        public int StartOffset { get; }

        internal int EndOffset { get; }

        internal TextRange TextRange => new TextRange(StartOffset, EndOffset);

        /// <summary>Position where the range starts.</summary>
        public TextPosition StartPosition => SnapshotText.ToPosition(Snapshot, StartOffset);

        /// <summary>Position where the range ends.</summary>
        public TextPosition EndPosition => SnapshotText.ToPosition(Snapshot, EndOffset);

        /// <summary>The line that holds the start of the range, or null without a snapshot.</summary>
        public ITextSnapshotLine StartLine => SnapshotText.LineAt(Snapshot, StartOffset);

        /// <summary>True for a range that refers to no snapshot (such as the default value).</summary>
        public bool IsDeleted => Snapshot == null;
    }

    /// <summary>An offset within one snapshot. The default value has no snapshot.</summary>
    public struct TextSnapshotOffset
    {
        /// <summary>Creates an offset within a snapshot.</summary>
        public TextSnapshotOffset(ITextSnapshot snapshot, int offset)
        {
            Snapshot = snapshot;
            Offset = offset;
        }

        internal ITextSnapshot Snapshot { get; }

        /// <summary>The offset.</summary>
        public int Offset { get; }

        /// <summary>The line holding the offset, or null without a snapshot.</summary>
        public ITextSnapshotLine Line => SnapshotText.LineAt(Snapshot, Offset);

        /// <summary>
        /// Moves the offset into another snapshot. The stand-in does not track edits, so the offset
        /// is kept and only clamped to the other snapshot's length.
        /// </summary>
        public TextSnapshotOffset TranslateTo(ITextSnapshot snapshot)
        {
            return new TextSnapshotOffset(snapshot, SnapshotText.Clamp(snapshot, Offset));
        }

        /// <summary>Same as <see cref="TranslateTo(ITextSnapshot)"/>; the tracking mode has no effect here.</summary>
        public TextSnapshotOffset TranslateTo(ITextSnapshot snapshot, TextOffsetTrackingMode trackingMode)
        {
            return TranslateTo(snapshot);
        }

        /// <summary>The plain offset.</summary>
        public static explicit operator int(TextSnapshotOffset offset) => offset.Offset;
    }

    /// <summary>How an offset moves when text is inserted exactly at it.</summary>
    public enum TextOffsetTrackingMode
    {
        /// <summary>The offset stays before inserted text.</summary>
        Negative,
    }

    /// <summary>Identifies the kind of a text change.</summary>
    public interface ITextChangeType
    {
    }

    /// <summary>The text change types.</summary>
    public static class TextChangeTypes
    {
        /// <summary>A change made by code.</summary>
        public static ITextChangeType Custom { get; } = new TextChangeType("Custom");
    }

    /// <summary>Options for a text change.</summary>
    public interface ITextChangeOptions
    {
    }

    /// <summary>A document that code (taggers, languages) works with.</summary>
    public interface ICodeDocument
    {
        /// <summary>The snapshot of the document's current text.</summary>
        ITextSnapshot CurrentSnapshot { get; }
    }

    /// <summary>A kind of text that can be styled, such as keywords or comments.</summary>
    public interface IClassificationType
    {
    }

    /// <summary>The common classification types.</summary>
    public static class ClassificationTypes
    {
        /// <summary>Keywords.</summary>
        public static IClassificationType Keyword { get; } = new ClassificationType("Keyword");

        /// <summary>Comments.</summary>
        public static IClassificationType Comment { get; } = new ClassificationType("Comment");

        /// <summary>String literals.</summary>
        public static IClassificationType String { get; } = new ClassificationType("String");

        /// <summary>Number literals.</summary>
        public static IClassificationType Number { get; } = new ClassificationType("Number");
    }

    /// <summary>Snapshot ranges handed to a tagger.</summary>
    public class NormalizedTextSnapshotRangeCollection : Collection<TextSnapshotRange>
    {
    }

    /// <summary>A range that can be moved into later snapshots.</summary>
    public interface ITextVersionRange
    {
        /// <summary>The range within the given snapshot.</summary>
        TextSnapshotRange Translate(ITextSnapshot snapshot);
    }

    /// <summary>Reads tokens from a snapshot.</summary>
    public interface ITextSnapshotReader
    {
        /// <summary>Moves to the start of the token at the current offset; false when there is none.</summary>
        bool GoToCurrentTokenStart();

        /// <summary>The current token, or null.</summary>
        IToken Token { get; }
    }

    /// <summary>A token produced by a lexer.</summary>
    public interface IToken
    {
        /// <summary>The language-specific token id.</summary>
        int Id { get; }
    }

    /// <summary>A language; it holds services looked up by type.</summary>
    public interface ISyntaxLanguage
    {
        /// <summary>Registers a service under its type, replacing any earlier one.</summary>
        void RegisterService<T>(T service) where T : class;

        /// <summary>Returns the service registered under the type, or null.</summary>
        T GetService<T>() where T : class;

        /// <summary>Removes the service registered under the type.</summary>
        void UnregisterService<T>() where T : class;
    }

    /// <summary>The result of parsing a document.</summary>
    public interface IParseData
    {
    }
}

namespace ActiproSoftware.Text.Implementation
{
    /// <summary>Default options for a text change.</summary>
    public class TextChangeOptions : ITextChangeOptions
    {
    }

    /// <summary>A classification type identified by a key.</summary>
    public class ClassificationType : IClassificationType
    {
        private readonly string key;

        /// <summary>Creates a classification type with the given key.</summary>
        public ClassificationType(string key)
        {
            this.key = key;
        }

        public override string ToString() => key;
    }

    internal sealed class TextChangeType : ITextChangeType
    {
        private readonly string key;

        internal TextChangeType(string key)
        {
            this.key = key;
        }

        public override string ToString() => key;
    }

    /// <summary>A snapshot over a fixed string.</summary>
    internal sealed class TextSnapshot : ITextSnapshot
    {
        internal TextSnapshot(string text)
        {
            Text = text ?? string.Empty;
            Lines = new TextSnapshotLineCollection(Text);
        }

        internal string Text { get; }

        public ITextSnapshotLineCollection Lines { get; }

        public TextSnapshotRange SnapshotRange => new TextSnapshotRange(this, 0, Text.Length);

        public string GetSubstring(TextRange textRange)
        {
            int start = Math.Max(0, Math.Min(textRange.StartOffset, Text.Length));
            int end = Math.Max(start, Math.Min(textRange.EndOffset, Text.Length));
            return Text.Substring(start, end - start);
        }
    }

    internal sealed class TextSnapshotLine : ITextSnapshotLine
    {
        internal TextSnapshotLine(int index, int startOffset, int endOffset)
        {
            Index = index;
            StartOffset = startOffset;
            EndOffset = endOffset;
        }

        public int Index { get; }

        public int StartOffset { get; }

        public int EndOffset { get; }

        public TextRange TextRange => new TextRange(StartOffset, EndOffset);
    }

    /// <summary>Offset and position helpers that work on any snapshot through its public members.</summary>
    internal static class SnapshotText
    {
        internal static int Length(ITextSnapshot snapshot) => snapshot == null ? 0 : snapshot.SnapshotRange.EndOffset;

        internal static string GetText(ITextSnapshot snapshot)
        {
            return snapshot == null ? string.Empty : snapshot.GetSubstring(snapshot.SnapshotRange.TextRange);
        }

        internal static int Clamp(ITextSnapshot snapshot, int offset) => Math.Max(0, Math.Min(offset, Length(snapshot)));

        internal static ITextSnapshotLine LineAt(ITextSnapshot snapshot, int offset)
        {
            if (snapshot == null || snapshot.Lines.Count == 0)
                return null;
            ITextSnapshotLineCollection lines = snapshot.Lines;
            int low = 0, high = lines.Count - 1;
            while (low < high)
            {
                int middle = (low + high + 1) / 2;
                if (lines[middle].StartOffset <= offset)
                    low = middle;
                else
                    high = middle - 1;
            }
            return lines[low];
        }

        internal static TextPosition ToPosition(ITextSnapshot snapshot, int offset)
        {
            ITextSnapshotLine line = LineAt(snapshot, offset);
            if (line == null)
                return default(TextPosition);
            int character = Math.Max(0, Math.Min(offset - line.StartOffset, line.EndOffset - line.StartOffset));
            return new TextPosition(line.Index, character);
        }

        internal static int ToOffset(ITextSnapshot snapshot, TextPosition position)
        {
            if (snapshot == null || snapshot.Lines.Count == 0)
                return 0;
            ITextSnapshotLine line = snapshot.Lines[Math.Max(0, Math.Min(position.Line, snapshot.Lines.Count - 1))];
            return line.StartOffset + Math.Max(0, Math.Min(position.Character, line.EndOffset - line.StartOffset));
        }
    }

    /// <summary>A version range without edit tracking: translating only clamps the offsets.</summary>
    internal sealed class TextVersionRange : ITextVersionRange
    {
        private readonly TextSnapshotRange range;

        internal TextVersionRange(TextSnapshotRange range)
        {
            this.range = range;
        }

        public TextSnapshotRange Translate(ITextSnapshot snapshot)
        {
            return new TextSnapshotRange(snapshot, SnapshotText.Clamp(snapshot, range.StartOffset), SnapshotText.Clamp(snapshot, range.EndOffset));
        }
    }

    /// <summary>A reader for a document without a lexer: there is never a current token.</summary>
    internal sealed class TextSnapshotReader : ITextSnapshotReader
    {
        public IToken Token => null;

        public bool GoToCurrentTokenStart() => false;
    }
}

namespace ActiproSoftware.Text.Collections
{
    /// <summary>The lines of a <see cref="TextSnapshot"/>, split at CR LF, LF or CR.</summary>
    internal sealed class TextSnapshotLineCollection : ITextSnapshotLineCollection, ICollection
    {
        private readonly List<ITextSnapshotLine> lines = new List<ITextSnapshotLine>();

        internal TextSnapshotLineCollection(string text)
        {
            int start = 0;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c != '\r' && c != '\n')
                    continue;
                lines.Add(new TextSnapshotLine(lines.Count, start, i));
                if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                    i++;
                start = i + 1;
            }
            lines.Add(new TextSnapshotLine(lines.Count, start, text.Length));
        }

        public int Count => lines.Count;

        public ITextSnapshotLine this[int index] => lines[index];

        bool ICollection.IsSynchronized => false;

        object ICollection.SyncRoot => lines;

        void ICollection.CopyTo(Array array, int index) => ((ICollection)lines).CopyTo(array, index);

        public IEnumerator<ITextSnapshotLine> GetEnumerator() => lines.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace ActiproSoftware.Text.Utility
{
    /// <summary>Where an item goes relative to the item it names.</summary>
    public enum OrderPlacement
    {
        /// <summary>After the named item.</summary>
        After,
    }

    /// <summary>An ordering rule: place an item relative to the item with the given key.</summary>
    public class Ordering
    {
        private readonly string key;
        private readonly OrderPlacement placement;

        /// <summary>Creates an ordering rule.</summary>
        public Ordering(string key, OrderPlacement placement)
        {
            this.key = key;
            this.placement = placement;
        }

        public override string ToString() => placement + " " + key;
    }
}

namespace ActiproSoftware.Text.Undo
{
    /// <summary>The undo and redo history of a document.</summary>
    public interface IUndoHistory
    {
        /// <summary>True when there is a change to undo.</summary>
        bool CanUndo { get; }

        /// <summary>True when there is an undone change to redo.</summary>
        bool CanRedo { get; }

        /// <summary>Undoes the last change; false when there was none.</summary>
        bool Undo();

        /// <summary>Redoes the last undone change; false when there was none.</summary>
        bool Redo();

        /// <summary>Forgets all recorded changes.</summary>
        void Clear();
    }
}
