// Part of the stand-in for the WPF syntax-editor/text libraries (written from the callers in src/, not the real library).
// The SyntaxEditor control and the view, document and event types it exposes.
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Text.Searching;
using ActiproSoftware.Text.Undo;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Indicators;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Outlining;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor
{
    /// <summary>
    /// The code editor control: one document shown in one view. The stand-in has no rendering or
    /// layout; it keeps the text, caret and selection and runs edit actions on them.
    /// </summary>
    public class SyntaxEditor : Control
    {
        private readonly EditorDocument document;
        private readonly EditorView view;

        /// <summary>Creates an editor with an empty document.</summary>
        public SyntaxEditor()
        {
            document = new EditorDocument();
            document.IsModifiedChanged += (sender, e) => DocumentIsModifiedChanged?.Invoke(this, new RoutedEventArgs());
            view = new EditorView(this, document);
            PrintSettings = new EditorPrintSettings();
        }

        /// <summary>The view that has the focus.</summary>
        public IEditorView ActiveView => view;

        /// <summary>The document being edited.</summary>
        public IEditorDocument Document => document;

        /// <summary>Whether the editor shows its own context menu.</summary>
        public bool IsDefaultContextMenuEnabled { get; set; } = true;

        /// <summary>Whether selected text can be dragged.</summary>
        public bool AllowDrag { get; set; } = true;

        /// <summary>Whether cut, copy and drag also put RTF on the clipboard.</summary>
        public bool CanCutCopyDragWithRtf { get; set; }

        /// <summary>Whether cut, copy and drag also put HTML on the clipboard.</summary>
        public bool CanCutCopyDragWithHtml { get; set; }

        /// <summary>Font size of the line number margin, in device-independent pixels.</summary>
        public double LineNumberMarginFontSize { get; set; } = 12;

        /// <summary>Whether typing overwrites instead of inserting.</summary>
        public bool IsOverwriteModeActive { get; set; }

        /// <summary>The whole text of the document; setting it is one undoable change.</summary>
        public string Text
        {
            get => document.Text;
            set => document.Replace(0, document.Text.Length, value ?? string.Empty);
        }

        /// <summary>Settings for printing the document.</summary>
        public IPrintSettings PrintSettings { get; }

        /// <summary>Whether the line number margin is shown.</summary>
        public bool IsLineNumberMarginVisible { get; set; }

        /// <summary>Whether spaces and tabs are shown as glyphs.</summary>
        public bool IsWhitespaceVisible { get; set; }

        /// <summary>Whether the caret's line is highlighted.</summary>
        public bool IsCurrentLineHighlightingEnabled { get; set; }

        /// <summary>Whether changed lines are marked in the margin.</summary>
        public bool AreLineModificationMarksVisible { get; set; }

        /// <summary>Whether the indicator margin is shown.</summary>
        public bool IsIndicatorMarginVisible { get; set; } = true;

        /// <summary>Raised when the document's modified flag changes.</summary>
        public event RoutedEventHandler DocumentIsModifiedChanged;

        /// <summary>
        /// Raised when data is dragged onto or dropped on the editor; handlers may set the text to
        /// insert.
        /// </summary>
        public event EventHandler<PasteDragDropEventArgs> PasteDragDrop;

        /// <summary>Raised when the caret or selection of a view changes.</summary>
        public event EventHandler<EditorViewSelectionEventArgs> ViewSelectionChanged;

        /// <summary>Shows the print preview. The stand-in has no preview window, so it returns false.</summary>
        public bool ShowPrintPreviewDialog()
        {
            return false;
        }

        /// <summary>
        /// Finds what lies at a point. The stand-in has no layout, so the result is always
        /// <see cref="HitTestResultType.None"/>.
        /// </summary>
        public IHitTestResult HitTest(Point point)
        {
            return new EditorHitTestResult();
        }

        internal void RaiseViewSelectionChanged(EditorViewSelectionEventArgs e)
        {
            ViewSelectionChanged?.Invoke(this, e);
        }

        protected override void OnDragEnter(DragEventArgs e)
        {
            base.OnDragEnter(e);
            RaisePasteDragDrop(e, PasteDragDropAction.DragEnter);
        }

        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);
            PasteDragDropEventArgs args = RaisePasteDragDrop(e, PasteDragDropAction.Drop);
            if (!string.IsNullOrEmpty(args.Text) && view.ReplaceSelectedText(TextChangeTypes.Custom, args.Text, new EditorViewTextChangeOptions()))
                e.Handled = true;
        }

        private PasteDragDropEventArgs RaisePasteDragDrop(DragEventArgs e, PasteDragDropAction action)
        {
            string text = e.Data != null && e.Data.GetDataPresent(DataFormats.Text, true) ? e.Data.GetData(DataFormats.Text, true) as string : null;
            var args = new PasteDragDropEventArgs(e, action, text);
            PasteDragDrop?.Invoke(this, args);
            return args;
        }
    }

    /// <summary>A view of the document in an editor.</summary>
    public interface IEditorView
    {
        /// <summary>The caret and selection.</summary>
        IEditorViewSelection Selection { get; }

        /// <summary>The lines shown in the view.</summary>
        ITextViewLineCollection VisibleViewLines { get; }

        /// <summary>Scrolls the view.</summary>
        IEditorViewScroller Scroller { get; }

        /// <summary>Finds and replaces text in the view's document.</summary>
        IEditorViewSearcher Searcher { get; }

        /// <summary>The editor that owns the view.</summary>
        SyntaxEditor SyntaxEditor { get; }

        /// <summary>The selected text, empty when nothing is selected.</summary>
        string SelectedText { get; }

        /// <summary>The snapshot the view shows.</summary>
        ITextSnapshot CurrentSnapshot { get; }

        /// <summary>Whether whitespace is shown.</summary>
        bool IsWhitespaceVisible { get; }

        /// <summary>Runs an edit action on the view; false when there was no action.</summary>
        bool ExecuteEditAction(IEditAction action);

        /// <summary>The word (letters, digits, underscores) at the caret, or an empty string.</summary>
        string GetCurrentWordText();

        /// <summary>A token reader positioned at the caret.</summary>
        ITextSnapshotReader GetReader();

        /// <summary>Replaces the selection with text; false when the document is read-only.</summary>
        bool ReplaceSelectedText(ITextChangeType type, string text, ITextChangeOptions options);
    }

    /// <summary>The caret and selection of a view.</summary>
    public interface IEditorViewSelection
    {
        /// <summary>Zero-based character column of the caret.</summary>
        int CaretCharacterColumn { get; }

        /// <summary>The caret position; setting it clears the selection.</summary>
        TextPosition CaretPosition { get; set; }

        /// <summary>The caret offset; setting it clears the selection.</summary>
        int CaretOffset { get; set; }

        /// <summary>The start of the selection.</summary>
        TextPosition StartPosition { get; }

        /// <summary>The end of the selection.</summary>
        TextPosition EndPosition { get; }

        /// <summary>The end of the selection as a snapshot offset.</summary>
        TextSnapshotOffset EndSnapshotOffset { get; }

        /// <summary>Selects from the anchor to the caret position.</summary>
        void SelectRange(TextPosition anchorPosition, TextPosition caretPosition, SelectionModes mode);
    }

    /// <summary>The lines shown in a view.</summary>
    public interface ITextViewLineCollection : IEnumerable<ITextViewLine>
    {
        /// <summary>The number of lines.</summary>
        int Count { get; }

        /// <summary>The range from the first to the last line.</summary>
        TextSnapshotRange SnapshotRange { get; }
    }

    /// <summary>A line as shown in a view.</summary>
    public interface ITextViewLine
    {
        /// <summary>Position of the line start.</summary>
        TextPosition StartPosition { get; }

        /// <summary>Position of the line end.</summary>
        TextPosition EndPosition { get; }
    }

    /// <summary>Scrolls a view.</summary>
    public interface IEditorViewScroller
    {
        /// <summary>Scrolls to the given state.</summary>
        void ScrollTo(TextViewScrollState state);

        /// <summary>Scrolls the caret's line to the middle of the view.</summary>
        void ScrollLineToVisibleMiddle();
    }

    /// <summary>Finds and replaces text in a view.</summary>
    public interface IEditorViewSearcher
    {
        /// <summary>Finds and selects the next match.</summary>
        ISearchResultSet FindNext(IEditorSearchOptions options);

        /// <summary>Finds all matches.</summary>
        ISearchResultSet FindAll(IEditorSearchOptions options);

        /// <summary>Replaces the selected match, then finds the next one.</summary>
        ISearchResultSet ReplaceNext(IEditorSearchOptions options);

        /// <summary>Replaces all matches.</summary>
        ISearchResultSet ReplaceAll(IEditorSearchOptions options);
    }

    /// <summary>The document of an editor.</summary>
    public interface IEditorDocument : ICodeDocument
    {
        /// <summary>The latest parse result, or null.</summary>
        IParseData ParseData { get; }

        /// <summary>The file the document belongs to; empty when it has none.</summary>
        string FileName { get; set; }

        /// <summary>The language of the document.</summary>
        ISyntaxLanguage Language { get; set; }

        /// <summary>Whether the document changed since it was loaded or saved.</summary>
        bool IsModified { get; set; }

        /// <summary>Whether the document refuses edits.</summary>
        bool IsReadOnly { get; set; }

        /// <summary>The undo history.</summary>
        IUndoHistory UndoHistory { get; }

        /// <summary>The outlining (folding) manager.</summary>
        IOutliningManager OutliningManager { get; }

        /// <summary>Width of a tab, in spaces.</summary>
        int TabSize { get; set; }

        /// <summary>Whether typed tabs become spaces.</summary>
        bool AutoConvertTabsToSpaces { get; set; }

        /// <summary>The indicators (bookmarks, breakpoints and so on) of the document.</summary>
        IIndicatorManager IndicatorManager { get; }

        /// <summary>Appends text; false when the document is read-only.</summary>
        bool AppendText(ITextChangeType type, string text, ITextChangeOptions options);

        /// <summary>Inserts text at an offset; false when the document is read-only.</summary>
        bool InsertText(ITextChangeType type, int offset, string text, ITextChangeOptions options);

        /// <summary>Loads the text of a file and takes its name.</summary>
        void LoadFile(string path);

        /// <summary>Loads the text of a file in an encoding and takes its name.</summary>
        void LoadFile(string path, Encoding encoding);

        /// <summary>
        /// Saves the text with an encoding. The line terminator is any enum whose value is named
        /// Newline, CarriageReturn or CarriageReturnNewline; other values keep the line ends as
        /// they are.
        /// </summary>
        void SaveFile(string path, Encoding encoding, Enum lineTerminator);
    }

    /// <summary>An action that runs on a view.</summary>
    public interface IEditAction
    {
        /// <summary>Runs the action.</summary>
        void Execute(IEditorView view);
    }

    /// <summary>The built-in edit actions.</summary>
    public static class EditorCommands
    {
        private static EditActionBase requestIntelliPromptAutoComplete;
        private static EditActionBase copyToClipboard;
        private static EditActionBase pasteFromClipboard;
        private static EditActionBase cutToClipboard;
        private static EditActionBase commentLines;
        private static EditActionBase uncommentLines;

        /// <summary>Opens the completion list; the stand-in has no completion list, so it does nothing.</summary>
        public static EditActionBase RequestIntelliPromptAutoComplete =>
            requestIntelliPromptAutoComplete ?? (requestIntelliPromptAutoComplete = new IntelliPrompt.Implementation.CompletionRequestAction());

        /// <summary>Copies the selected text.</summary>
        public static EditActionBase CopyToClipboard =>
            copyToClipboard ?? (copyToClipboard = new EditorCommandAction("CopyToClipboard", EditorCommandAction.Copy));

        /// <summary>Replaces the selection with the clipboard text.</summary>
        public static EditActionBase PasteFromClipboard =>
            pasteFromClipboard ?? (pasteFromClipboard = new EditorCommandAction("PasteFromClipboard", EditorCommandAction.Paste));

        /// <summary>Copies the selected text, then deletes it.</summary>
        public static EditActionBase CutToClipboard =>
            cutToClipboard ?? (cutToClipboard = new EditorCommandAction("CutToClipboard", EditorCommandAction.Cut));

        /// <summary>Puts the line comment prefix (#) in front of each selected line.</summary>
        public static EditActionBase CommentLines =>
            commentLines ?? (commentLines = new EditorCommandAction("CommentLines", EditorCommandAction.Comment));

        /// <summary>Removes the line comment prefix (#) from each selected line.</summary>
        public static EditActionBase UncommentLines =>
            uncommentLines ?? (uncommentLines = new EditorCommandAction("UncommentLines", EditorCommandAction.Uncomment));
    }

    /// <summary>Data for <see cref="SyntaxEditor.ViewSelectionChanged"/>.</summary>
    public class EditorViewSelectionEventArgs : EventArgs
    {
        internal EditorViewSelectionEventArgs(int caretCharacterColumn, TextPosition caretPosition)
        {
            CaretCharacterColumn = caretCharacterColumn;
            CaretPosition = caretPosition;
        }

        /// <summary>Zero-based character column of the caret.</summary>
        public int CaretCharacterColumn { get; }

        /// <summary>The caret position.</summary>
        public TextPosition CaretPosition { get; }
    }

    /// <summary>The stage of a drag and drop.</summary>
    public enum PasteDragDropAction
    {
        /// <summary>Data is dragged onto the editor.</summary>
        DragEnter,

        /// <summary>Data is dropped on the editor.</summary>
        Drop,
    }

    /// <summary>Data for <see cref="SyntaxEditor.PasteDragDrop"/>.</summary>
    public class PasteDragDropEventArgs : EventArgs
    {
        internal PasteDragDropEventArgs(DragEventArgs dragEventArgs, PasteDragDropAction action, string text)
        {
            DragEventArgs = dragEventArgs;
            Action = action;
            Text = text;
        }

        /// <summary>The WPF drag event.</summary>
        public DragEventArgs DragEventArgs { get; }

        /// <summary>The stage of the drag and drop.</summary>
        public PasteDragDropAction Action { get; }

        /// <summary>The text to insert on drop; starts as the dragged text, if any.</summary>
        public string Text { get; set; }
    }

    /// <summary>What lies at a point of the editor.</summary>
    public enum HitTestResultType
    {
        /// <summary>Nothing known.</summary>
        None,

        /// <summary>A margin of the view.</summary>
        ViewMargin,
    }

    /// <summary>The result of <see cref="SyntaxEditor.HitTest"/>.</summary>
    public interface IHitTestResult
    {
        /// <summary>What was hit.</summary>
        HitTestResultType Type { get; }

        /// <summary>The margin that was hit, or null.</summary>
        IEditorViewMargin ViewMargin { get; }

        /// <summary>The text position nearest to the point.</summary>
        TextPosition Position { get; }
    }

    /// <summary>A margin of a view.</summary>
    public interface IEditorViewMargin
    {
        /// <summary>The margin's key, for example "Indicator".</summary>
        string Key { get; }
    }

    /// <summary>Settings for printing a document.</summary>
    public interface IPrintSettings
    {
        /// <summary>Title of the printed document.</summary>
        string DocumentTitle { get; }

        /// <summary>Page size, in device-independent pixels.</summary>
        Size PageSize { get; set; }

        /// <summary>Lays out the editor's text on pages of <see cref="PageSize"/>.</summary>
        System.Windows.Documents.FixedDocument CreateFixedDocument(SyntaxEditor editor);
    }

    /// <summary>Where a view is scrolled to.</summary>
    public struct TextViewScrollState
    {
        /// <summary>A state with the given position at the top of the view.</summary>
        public TextViewScrollState(TextPosition position)
        {
            Position = position;
        }

        internal TextPosition Position { get; }
    }

    /// <summary>How a selection spans lines.</summary>
    public enum SelectionModes
    {
        /// <summary>A stream of text from one position to another.</summary>
        ContinuousStream,

        /// <summary>A rectangular block; the stand-in treats it as a stream.</summary>
        Block,
    }

    /// <summary>Options for a search in a view.</summary>
    public interface IEditorSearchOptions
    {
    }

    /// <summary>Which text a search covers.</summary>
    public enum EditorSearchScope
    {
        /// <summary>The whole document.</summary>
        Document,

        /// <summary>Only the selection.</summary>
        Selection,
    }

    /// <summary>Classification types for display items.</summary>
    public class DisplayItemClassificationTypeProvider
    {
        private static readonly IClassificationType plainText = new ClassificationType("PlainText");

        /// <summary>Plain text; every provider returns the same instance.</summary>
        public IClassificationType PlainText => plainText;
    }
}
