// Part of the stand-in for the WPF syntax-editor/text libraries (written from the callers in src/, not the real library).
// Edit action base, search options and drawing context, and the plain document/view model behind SyntaxEditor.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Text.Searching;
using ActiproSoftware.Text.Undo;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Indicators;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Outlining;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation
{
    /// <summary>
    /// Base of edit actions. Each action is also a WPF routed command owned by
    /// <see cref="SyntaxEditor"/>, so it can be used in key and command bindings.
    /// </summary>
    public abstract class EditActionBase : RoutedUICommand, IEditAction
    {
        /// <summary>Creates an action; the key is also the command's name and text.</summary>
        protected EditActionBase(string key)
            : base(key, key, typeof(SyntaxEditor))
        {
        }

        /// <summary>Runs the action on a view.</summary>
        public abstract void Execute(IEditorView view);
    }

    /// <summary>Options for a search in a view.</summary>
    public class EditorSearchOptions : IEditorSearchOptions
    {
        /// <summary>The text to find.</summary>
        public string FindText { get; set; } = string.Empty;

        /// <summary>The replacement text; it is inserted literally.</summary>
        public string ReplaceText { get; set; } = string.Empty;

        /// <summary>Whether case must match.</summary>
        public bool MatchCase { get; set; }

        /// <summary>Whether only whole words match.</summary>
        public bool MatchWholeWord { get; set; }

        /// <summary>Whether the search goes towards the start of the document.</summary>
        public bool SearchUp { get; set; }

        /// <summary>The text the search covers.</summary>
        public EditorSearchScope Scope { get; set; } = EditorSearchScope.Document;

        /// <summary>How the find text is read.</summary>
        public ISearchPatternProvider PatternProvider { get; set; } = SearchPatternProviders.Normal;
    }

    /// <summary>Options for a text change made through a view.</summary>
    public class EditorViewTextChangeOptions : TextChangeOptions
    {
    }

    /// <summary>Draws into a view, for example an indicator glyph.</summary>
    public class TextViewDrawContext
    {
        private readonly DrawingContext drawingContext;

        internal TextViewDrawContext(DrawingContext drawingContext)
        {
            this.drawingContext = drawingContext;
        }

        /// <summary>Fills a geometry, shifted by the location.</summary>
        public void FillGeometry(Point location, Geometry geometry, Brush brush)
        {
            Draw(location, geometry, brush, null);
        }

        /// <summary>Outlines a geometry, shifted by the location.</summary>
        public void DrawGeometry(Point location, Geometry geometry, Pen pen)
        {
            Draw(location, geometry, null, pen);
        }

        private void Draw(Point location, Geometry geometry, Brush brush, Pen pen)
        {
            if (drawingContext == null || geometry == null)
                return;
            drawingContext.PushTransform(new TranslateTransform(location.X, location.Y));
            drawingContext.DrawGeometry(brush, pen, geometry);
            drawingContext.Pop();
        }
    }

    /// <summary>The document of a <see cref="SyntaxEditor"/>: a string that is replaced on every change.</summary>
    internal sealed class EditorDocument : IEditorDocument
    {
        private readonly EditorUndoHistory undoHistory;
        private TextSnapshot snapshot = new TextSnapshot(string.Empty);
        private bool isModified;

        internal EditorDocument()
        {
            undoHistory = new EditorUndoHistory(this);
            IndicatorManager = new IndicatorManager(this);
        }

        internal event EventHandler IsModifiedChanged;

        internal string Text => snapshot.Text;

        public ITextSnapshot CurrentSnapshot => snapshot;

        public IParseData ParseData { get; internal set; }

        public string FileName { get; set; } = string.Empty;

        public ISyntaxLanguage Language { get; set; }

        public bool IsModified
        {
            get => isModified;
            set
            {
                if (isModified == value)
                    return;
                isModified = value;
                IsModifiedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool IsReadOnly { get; set; }

        public IUndoHistory UndoHistory => undoHistory;

        public IOutliningManager OutliningManager { get; } = new OutliningManager();

        public int TabSize { get; set; } = 4;

        public bool AutoConvertTabsToSpaces { get; set; }

        public IIndicatorManager IndicatorManager { get; }

        public bool AppendText(ITextChangeType type, string text, ITextChangeOptions options)
        {
            return InsertText(type, Text.Length, text, options);
        }

        public bool InsertText(ITextChangeType type, int offset, string text, ITextChangeOptions options)
        {
            if (IsReadOnly)
                return false;
            offset = Math.Max(0, Math.Min(offset, Text.Length));
            Replace(offset, offset, text ?? string.Empty);
            return true;
        }

        public void LoadFile(string path)
        {
            LoadFile(path, Encoding.UTF8);
        }

        public void LoadFile(string path, Encoding encoding)
        {
            snapshot = new TextSnapshot(File.ReadAllText(path, encoding));
            undoHistory.Clear();
            FileName = path;
            IsModified = false;
        }

        public void SaveFile(string path, Encoding encoding, Enum lineTerminator)
        {
            string text = Text;
            string lineEnd = null;
            switch (lineTerminator?.ToString())
            {
                case "Newline": lineEnd = "\n"; break;
                case "CarriageReturn": lineEnd = "\r"; break;
                case "CarriageReturnNewline": lineEnd = "\r\n"; break;
            }
            if (lineEnd != null)
                text = Regex.Replace(text, "\r\n|\r|\n", lineEnd);
            File.WriteAllText(path, text, encoding ?? Encoding.UTF8);
        }

        /// <summary>Replaces the text between two offsets as one undoable change.</summary>
        internal void Replace(int startOffset, int endOffset, string text)
        {
            undoHistory.Record(Text);
            SetText(Text.Substring(0, startOffset) + text + Text.Substring(endOffset));
        }

        /// <summary>Sets the text without recording an undo step, and marks the document modified.</summary>
        internal void SetText(string text)
        {
            snapshot = new TextSnapshot(text);
            IsModified = true;
        }
    }

    /// <summary>Undo history that keeps the whole text before each change.</summary>
    internal sealed class EditorUndoHistory : IUndoHistory
    {
        private readonly EditorDocument document;
        private readonly Stack<string> undoStack = new Stack<string>();
        private readonly Stack<string> redoStack = new Stack<string>();

        internal EditorUndoHistory(EditorDocument document)
        {
            this.document = document;
        }

        public bool CanUndo => undoStack.Count > 0;

        public bool CanRedo => redoStack.Count > 0;

        public bool Undo()
        {
            if (!CanUndo)
                return false;
            redoStack.Push(document.Text);
            document.SetText(undoStack.Pop());
            return true;
        }

        public bool Redo()
        {
            if (!CanRedo)
                return false;
            undoStack.Push(document.Text);
            document.SetText(redoStack.Pop());
            return true;
        }

        public void Clear()
        {
            undoStack.Clear();
            redoStack.Clear();
        }

        internal void Record(string text)
        {
            undoStack.Push(text);
            redoStack.Clear();
        }
    }

    /// <summary>
    /// The single view of a <see cref="SyntaxEditor"/>. It has no layout: every line counts as
    /// visible and scrolling does nothing.
    /// </summary>
    internal sealed class EditorView : IEditorView, IEditorViewScroller
    {
        private readonly EditorDocument document;
        private readonly EditorViewSelection selection;

        internal EditorView(SyntaxEditor editor, EditorDocument document)
        {
            SyntaxEditor = editor;
            this.document = document;
            selection = new EditorViewSelection(this);
            Searcher = new EditorViewSearcher(this);
        }

        internal EditorDocument Document => document;

        public IEditorViewSelection Selection => selection;

        /// <summary>
        /// Lists every line of the document, since the stub has no viewport; the library lists only
        /// the lines currently laid out on screen.
        /// </summary>
        public ITextViewLineCollection VisibleViewLines => new TextViewLineCollection(CurrentSnapshot);

        public IEditorViewScroller Scroller => this;

        public IEditorViewSearcher Searcher { get; }

        public SyntaxEditor SyntaxEditor { get; }

        public string SelectedText => document.Text.Substring(selection.StartOffset, selection.EndOffset - selection.StartOffset);

        public ITextSnapshot CurrentSnapshot => document.CurrentSnapshot;

        public bool IsWhitespaceVisible => SyntaxEditor.IsWhitespaceVisible;

        public bool ExecuteEditAction(IEditAction action)
        {
            if (action == null)
                return false;
            action.Execute(this);
            return true;
        }

        public string GetCurrentWordText()
        {
            string text = document.Text;
            int start = selection.CaretOffsetClamped, end = start;
            while (start > 0 && IsWordChar(text[start - 1]))
                start--;
            while (end < text.Length && IsWordChar(text[end]))
                end++;
            return text.Substring(start, end - start);
        }

        public ITextSnapshotReader GetReader() => new TextSnapshotReader();

        public bool ReplaceSelectedText(ITextChangeType type, string text, ITextChangeOptions options)
        {
            if (document.IsReadOnly)
                return false;
            int start = selection.StartOffset;
            text = text ?? string.Empty;
            document.Replace(start, selection.EndOffset, text);
            selection.Select(start + text.Length, start + text.Length);
            return true;
        }

        /// <summary>
        /// Does nothing in this stub, unlike the library's scroller, which moves the view to the
        /// given scroll state.
        /// </summary>
        public void ScrollTo(TextViewScrollState state)
        {
        }

        /// <summary>
        /// Does nothing in this stub, unlike the library, which scrolls so that the caret's line
        /// sits in the middle of the view.
        /// </summary>
        public void ScrollLineToVisibleMiddle()
        {
        }

        private static bool IsWordChar(char c) => char.IsLetterOrDigit(c) || c == '_';
    }

    /// <summary>Caret and selection as an anchor offset and a caret offset.</summary>
    internal sealed class EditorViewSelection : IEditorViewSelection
    {
        private readonly EditorView view;
        private int anchorOffset;
        private int caretOffset;

        internal EditorViewSelection(EditorView view)
        {
            this.view = view;
        }

        private ITextSnapshot Snapshot => view.CurrentSnapshot;

        internal int CaretOffsetClamped => SnapshotText.Clamp(Snapshot, caretOffset);

        internal int StartOffset => SnapshotText.Clamp(Snapshot, Math.Min(anchorOffset, caretOffset));

        internal int EndOffset => SnapshotText.Clamp(Snapshot, Math.Max(anchorOffset, caretOffset));

        public int CaretCharacterColumn => CaretPosition.Character;

        public TextPosition CaretPosition
        {
            get => SnapshotText.ToPosition(Snapshot, CaretOffsetClamped);
            set => CaretOffset = SnapshotText.ToOffset(Snapshot, value);
        }

        public int CaretOffset
        {
            get => CaretOffsetClamped;
            set => Select(value, value);
        }

        public TextPosition StartPosition => SnapshotText.ToPosition(Snapshot, StartOffset);

        public TextPosition EndPosition => SnapshotText.ToPosition(Snapshot, EndOffset);

        public TextSnapshotOffset EndSnapshotOffset => new TextSnapshotOffset(Snapshot, EndOffset);

        /// <summary>
        /// The mode argument is ignored, so a Block request gives a continuous stream from anchor
        /// to caret, unlike the library, which supports rectangular block selection.
        /// </summary>
        public void SelectRange(TextPosition anchorPosition, TextPosition caretPosition, SelectionModes mode)
        {
            Select(SnapshotText.ToOffset(Snapshot, anchorPosition), SnapshotText.ToOffset(Snapshot, caretPosition));
        }

        internal void Select(int anchor, int caret)
        {
            anchorOffset = SnapshotText.Clamp(Snapshot, anchor);
            caretOffset = SnapshotText.Clamp(Snapshot, caret);
            view.SyntaxEditor.RaiseViewSelectionChanged(new EditorViewSelectionEventArgs(CaretCharacterColumn, CaretPosition));
        }
    }

    internal sealed class TextViewLine : ITextViewLine
    {
        internal TextViewLine(TextPosition startPosition, TextPosition endPosition)
        {
            StartPosition = startPosition;
            EndPosition = endPosition;
        }

        public TextPosition StartPosition { get; }

        public TextPosition EndPosition { get; }
    }

    internal sealed class TextViewLineCollection : ITextViewLineCollection
    {
        private readonly ITextSnapshot snapshot;

        internal TextViewLineCollection(ITextSnapshot snapshot)
        {
            this.snapshot = snapshot;
        }

        public int Count => snapshot.Lines.Count;

        public TextSnapshotRange SnapshotRange => snapshot.SnapshotRange;

        public IEnumerator<ITextViewLine> GetEnumerator()
        {
            foreach (ITextSnapshotLine line in snapshot.Lines)
                yield return new TextViewLine(new TextPosition(line.Index, 0), new TextPosition(line.Index, line.EndOffset - line.StartOffset));
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Regular-expression search over the document text.</summary>
    internal sealed class EditorViewSearcher : IEditorViewSearcher
    {
        private readonly EditorView view;

        internal EditorViewSearcher(EditorView view)
        {
            this.view = view;
        }

        private EditorViewSelection Selection => (EditorViewSelection)view.Selection;

        public ISearchResultSet FindAll(IEditorSearchOptions options)
        {
            ITextSnapshot snapshot = view.CurrentSnapshot;
            var results = Matches(snapshot, options).Select(range => (ISearchResult)new SearchResult(range, default(TextSnapshotRange))).ToList();
            return new SearchResultSet(results, false);
        }

        public ISearchResultSet FindNext(IEditorSearchOptions options)
        {
            List<TextSnapshotRange> matches = Matches(view.CurrentSnapshot, options);
            bool up = (options as EditorSearchOptions)?.SearchUp == true;
            int index = up
                ? matches.FindLastIndex(range => range.StartOffset < Selection.StartOffset)
                : matches.FindIndex(range => range.StartOffset >= Selection.EndOffset);
            bool wrapped = false;
            if (index < 0 && matches.Count > 0)
            {
                index = up ? matches.Count - 1 : 0;
                wrapped = true;
            }
            var results = new List<ISearchResult>();
            if (index >= 0)
            {
                Selection.Select(matches[index].StartOffset, matches[index].EndOffset);
                results.Add(new SearchResult(matches[index], default(TextSnapshotRange)));
            }
            return new SearchResultSet(results, wrapped);
        }

        public ISearchResultSet ReplaceNext(IEditorSearchOptions options)
        {
            var results = new List<ISearchResult>();
            int start = Selection.StartOffset, end = Selection.EndOffset;
            bool selectionIsMatch = Matches(view.CurrentSnapshot, options).Any(range => range.StartOffset == start && range.EndOffset == end);
            if (selectionIsMatch && !view.Document.IsReadOnly)
            {
                var found = new TextSnapshotRange(view.CurrentSnapshot, start, end);
                string replacement = (options as EditorSearchOptions)?.ReplaceText ?? string.Empty;
                view.ReplaceSelectedText(TextChangeTypes.Custom, replacement, new EditorViewTextChangeOptions());
                results.Add(new SearchResult(found, new TextSnapshotRange(view.CurrentSnapshot, start, start + replacement.Length)));
            }
            ISearchResultSet next = FindNext(options);
            results.AddRange(next.Results);
            return new SearchResultSet(results, next.Wrapped);
        }

        public ISearchResultSet ReplaceAll(IEditorSearchOptions options)
        {
            var results = new List<ISearchResult>();
            ITextSnapshot snapshot = view.CurrentSnapshot;
            List<TextSnapshotRange> matches = Matches(snapshot, options);
            if (matches.Count == 0 || view.Document.IsReadOnly)
                return new SearchResultSet(results, false);

            string replacement = (options as EditorSearchOptions)?.ReplaceText ?? string.Empty;
            string text = view.Document.Text;
            var newText = new StringBuilder();
            var replacedStarts = new List<int>();
            int copied = 0;
            foreach (TextSnapshotRange match in matches)
            {
                newText.Append(text, copied, match.StartOffset - copied);
                replacedStarts.Add(newText.Length);
                newText.Append(replacement);
                copied = match.EndOffset;
            }
            newText.Append(text, copied, text.Length - copied);
            view.Document.Replace(0, text.Length, newText.ToString());

            ITextSnapshot newSnapshot = view.CurrentSnapshot;
            for (int i = 0; i < matches.Count; i++)
                results.Add(new SearchResult(matches[i], new TextSnapshotRange(newSnapshot, replacedStarts[i], replacedStarts[i] + replacement.Length)));
            Selection.Select(0, 0);
            return new SearchResultSet(results, false);
        }

        /// <summary>The non-empty matches within the search scope, in document order.</summary>
        private List<TextSnapshotRange> Matches(ITextSnapshot snapshot, IEditorSearchOptions options)
        {
            var matches = new List<TextSnapshotRange>();
            var searchOptions = options as EditorSearchOptions;
            if (searchOptions == null || string.IsNullOrEmpty(searchOptions.FindText))
                return matches;

            string text = SnapshotText.GetText(snapshot);
            int scopeStart = 0, scopeEnd = text.Length;
            if (searchOptions.Scope == EditorSearchScope.Selection)
            {
                scopeStart = Selection.StartOffset;
                scopeEnd = Selection.EndOffset;
            }
            Regex regex = SearchPatternProviders.CreateRegex(searchOptions.PatternProvider, searchOptions.FindText, searchOptions.MatchCase, searchOptions.MatchWholeWord);
            for (Match match = regex.Match(text, scopeStart, scopeEnd - scopeStart); match.Success; match = match.NextMatch())
            {
                if (match.Length > 0)
                    matches.Add(new TextSnapshotRange(snapshot, match.Index, match.Index + match.Length));
            }
            return matches;
        }
    }

    /// <summary>A hit test result for an editor without layout: nothing is known at any point.</summary>
    internal sealed class EditorHitTestResult : IHitTestResult
    {
        public HitTestResultType Type => HitTestResultType.None;

        public IEditorViewMargin ViewMargin => null;

        public TextPosition Position => default(TextPosition);
    }

    /// <summary>Print settings; the fixed document holds the whole text on one page.</summary>
    internal sealed class EditorPrintSettings : IPrintSettings
    {
        public string DocumentTitle { get; set; } = string.Empty;

        public Size PageSize { get; set; } = new Size(816, 1056);

        /// <summary>
        /// Puts the whole text in one TextBlock on a single page of PageSize, however long the text
        /// is, unlike the library, which spreads the document over as many pages as it needs.
        /// </summary>
        public System.Windows.Documents.FixedDocument CreateFixedDocument(SyntaxEditor editor)
        {
            var document = new System.Windows.Documents.FixedDocument();
            document.DocumentPaginator.PageSize = PageSize;
            var page = new System.Windows.Documents.FixedPage { Width = PageSize.Width, Height = PageSize.Height };
            var text = new TextBlock { Text = editor?.Text ?? string.Empty, Margin = new Thickness(48) };
            if (editor != null)
            {
                text.FontFamily = editor.FontFamily;
                text.FontSize = editor.FontSize;
            }
            page.Children.Add(text);
            var content = new System.Windows.Documents.PageContent();
            ((IAddChild)content).AddChild(page);
            document.Pages.Add(content);
            return document;
        }
    }

    /// <summary>A built-in edit action that runs a delegate.</summary>
    internal sealed class EditorCommandAction : EditActionBase
    {
        private readonly Action<IEditorView> execute;

        internal EditorCommandAction(string key, Action<IEditorView> execute)
            : base(key)
        {
            this.execute = execute;
        }

        public override void Execute(IEditorView view)
        {
            execute(view);
        }

        internal static void Copy(IEditorView view)
        {
            string text = view.SelectedText;
            if (!string.IsNullOrEmpty(text))
                Clipboard.SetText(text);
        }

        internal static void Cut(IEditorView view)
        {
            Copy(view);
            if (!string.IsNullOrEmpty(view.SelectedText))
                view.ReplaceSelectedText(TextChangeTypes.Custom, string.Empty, new EditorViewTextChangeOptions());
        }

        internal static void Paste(IEditorView view)
        {
            if (Clipboard.ContainsText())
                view.ReplaceSelectedText(TextChangeTypes.Custom, Clipboard.GetText(), new EditorViewTextChangeOptions());
        }

        /// <summary>
        /// The "#" prefix is fixed here whatever the document's Language is, unlike the library,
        /// which takes the line comment delimiter from the syntax language.
        /// </summary>
        internal static void Comment(IEditorView view) => TransformSelectedLines(view, block => Regex.Replace(block, "^", "#", RegexOptions.Multiline));

        /// <summary>
        /// Removes only the first "#" after any leading spaces or tabs on each line and keeps that
        /// indentation, with the same fixed prefix as Comment.
        /// </summary>
        internal static void Uncomment(IEditorView view) => TransformSelectedLines(view, block => Regex.Replace(block, @"^([ \t]*)#", "$1", RegexOptions.Multiline));

        /// <summary>
        /// Replaces the lines touched by the selection with a transformed copy. A selection that
        /// ends at the start of a line leaves that line alone.
        /// </summary>
        private static void TransformSelectedLines(IEditorView view, Func<string, string> transform)
        {
            ITextSnapshotLineCollection lines = view.CurrentSnapshot.Lines;
            TextPosition start = view.Selection.StartPosition, end = view.Selection.EndPosition;
            int lastLine = end.Line > start.Line && end.Character == 0 ? end.Line - 1 : end.Line;
            ITextSnapshotLine first = lines[start.Line], last = lines[lastLine];
            string block = view.CurrentSnapshot.GetSubstring(new TextRange(first.StartOffset, last.EndOffset));
            view.Selection.SelectRange(new TextPosition(first.Index, 0), new TextPosition(last.Index, last.EndOffset - last.StartOffset), SelectionModes.ContinuousStream);
            view.ReplaceSelectedText(TextChangeTypes.Custom, transform(block), new EditorViewTextChangeOptions());
        }
    }
}
