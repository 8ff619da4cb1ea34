// Part of the stand-in for the WinForms syntax-editor library (namespace ActiproSoftware.SyntaxEditor).
// Written from the callers in src/, not from the real library.
// The view of an editor: caret, selection, scrolling and the edit actions the commands run.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor.Commands;

namespace ActiproSoftware.SyntaxEditor
{
    /// <summary>
    /// Selection shape.
    /// </summary>
    public enum SelectionModes
    {
        ContinuousStream,
        Block,
    }

    /// <summary>
    /// The selection of a view: an anchor and a caret offset.
    /// </summary>
    public class TextSelectionRange
    {
        private readonly EditorView m_view;

        internal TextSelectionRange(EditorView view)
        {
            m_view = view;
        }

        /// <summary>Where the selection started.</summary>
        public int AnchorOffset { get; internal set; }

        /// <summary>Where the caret is.</summary>
        public int CaretOffset { get; internal set; }

        /// <summary>The lower end.</summary>
        public int StartOffset
        {
            get { return Math.Min(AnchorOffset, CaretOffset); }
        }

        /// <summary>The upper end.</summary>
        public int EndOffset
        {
            get { return Math.Max(AnchorOffset, CaretOffset); }
        }

        public int Length
        {
            get { return EndOffset - StartOffset; }
        }

        /// <summary>Stream or block.</summary>
        public SelectionModes Mode { get; internal set; }

        /// <summary>Selects from anchor to caret in the given mode.</summary>
        public void SelectRange(EditPosition anchor, EditPosition caret, SelectionModes mode)
        {
            m_view.Select(m_view.PositionToOffset(anchor), m_view.PositionToOffset(caret), mode, true);
        }

        /// <summary>Selects length characters from offset.</summary>
        public void SelectRange(int offset, int length)
        {
            m_view.Select(offset, offset + length, SelectionModes.ContinuousStream, true);
        }
    }

    /// <summary>
    /// The caret of an editor (it is the caret end of the selected view's selection).
    /// </summary>
    public class Caret
    {
        private readonly SyntaxEditor m_editor;

        internal Caret(SyntaxEditor editor)
        {
            m_editor = editor;
        }

        /// <summary>The caret offset; setting it moves the caret and collapses the selection.</summary>
        public int Offset
        {
            get { return m_editor.SelectedView.Selection.CaretOffset; }
            set { m_editor.SelectedView.Select(value, value, SelectionModes.ContinuousStream, true); }
        }

        /// <summary>Caret line and character.</summary>
        public DocumentPosition DocumentPosition
        {
            get { return m_editor.Document.OffsetToPosition(Offset); }
        }

        /// <summary>Caret column as a character index in its line.</summary>
        public int CharacterColumn
        {
            get { return DocumentPosition.Character; }
        }
    }

    /// <summary>
    /// Data of a caret or selection move.
    /// </summary>
    public class SelectionEventArgs : EventArgs
    {
        public SelectionEventArgs(EditorView view, DocumentPosition lastCaretDocumentPosition, DocumentPosition caretDocumentPosition)
        {
            View = view;
            LastCaretDocumentPosition = lastCaretDocumentPosition;
            CaretDocumentPosition = caretDocumentPosition;
        }

        public EditorView View { get; }
        public DocumentPosition LastCaretDocumentPosition { get; }
        public DocumentPosition CaretDocumentPosition { get; }

        /// <summary>Caret column as a character index.</summary>
        public int CaretCharacterColumn
        {
            get { return CaretDocumentPosition.Character; }
        }
    }

    /// <summary>
    /// A view of the editor's document. Display lines are the document lines that folding leaves shown (no wrapping).
    /// </summary>
    public class EditorView
    {
        #region Fields

        private int m_firstVisibleLine;
        private int m_desiredCharacter = -1;
        private string m_incrementalSearch;
        private int m_incrementalSearchStart;
        private DocumentPosition m_lastCaretPosition = new DocumentPosition(0, 0);

        #endregion

        internal EditorView(SyntaxEditor editor)
        {
            Editor = editor;
            Selection = new TextSelectionRange(this);
            FindReplace = new FindReplace(this);
        }

        #region Properties

        internal SyntaxEditor Editor { get; }

        private Document Doc
        {
            get { return Editor.Document; }
        }

        /// <summary>The selection.</summary>
        public TextSelectionRange Selection { get; }

        /// <summary>Find and replace in this view.</summary>
        public FindReplace FindReplace { get; }

        /// <summary>The selected text ("" when nothing is selected); block lines are joined with "\n".</summary>
        public string SelectedText
        {
            get
            {
                if (Selection.Length == 0)
                {
                    return "";
                }
                if (Selection.Mode != SelectionModes.Block)
                {
                    return Doc.GetSubstring(Selection.StartOffset, Selection.Length);
                }
                DocumentPosition a = Doc.OffsetToPosition(Selection.StartOffset);
                DocumentPosition b = Doc.OffsetToPosition(Selection.EndOffset);
                int first = Math.Min(a.Character, b.Character);
                int last = Math.Max(a.Character, b.Character);
                StringBuilder sb = new StringBuilder();
                for (int line = a.Line; line <= b.Line; line++)
                {
                    string text = Doc.Lines[line].Text;
                    int s = Math.Min(first, text.Length);
                    sb.Append(text, s, Math.Min(last, text.Length) - s);
                    if (line < b.Line)
                    {
                        sb.Append('\n');
                    }
                }
                return sb.ToString();
            }
        }

        /// <summary>Top display line; setting it scrolls.</summary>
        public int FirstVisibleDisplayLineIndex
        {
            get { return Math.Min(m_firstVisibleLine, Math.Max(0, DisplayLineCount - 1)); }
            set
            {
                int line = Math.Max(0, Math.Min(value, DisplayLineCount - 1));
                if (line != m_firstVisibleLine)
                {
                    m_firstVisibleLine = line;
                    Editor.Invalidate();
                }
            }
        }

        /// <summary>Number of fully visible display lines (at least 1).</summary>
        public int VisibleDisplayLineCount
        {
            get { return Math.Max(1, Editor.TextAreaHeight / Editor.LineHeight); }
        }

        /// <summary>Number of display lines.</summary>
        internal int DisplayLineCount
        {
            get { return Doc.Outlining.VisibleLines().Count; }
        }

        #endregion

        #region Positions and scrolling

        /// <summary>The display line of a document line; a hidden line gives the shown line above it.</summary>
        internal int DisplayLineOf(int documentLine)
        {
            int index = Doc.Outlining.VisibleLines().BinarySearch(documentLine);
            return index >= 0 ? index : Math.Max(0, ~index - 1);
        }

        /// <summary>The document line shown at a display line, or -1 past the end.</summary>
        internal int DocumentLineAt(int displayLine)
        {
            List<int> lines = Doc.Outlining.VisibleLines();
            return displayLine >= 0 && displayLine < lines.Count ? lines[displayLine] : -1;
        }

        /// <summary>Offset to (line, character).</summary>
        public EditPosition OffsetToPosition(int offset)
        {
            DocumentPosition p = Doc.OffsetToPosition(Doc.Clamp(offset));
            return new EditPosition(p.Line, p.Character);
        }

        /// <summary>(line, character) to offset, clamped to the line.</summary>
        public int PositionToOffset(EditPosition position)
        {
            return Doc.PositionToOffset(new DocumentPosition(position.Line, position.Character));
        }

        /// <summary>
        /// Moves the caret to the line and scrolls so it sits linesAbove lines below the top.
        /// </summary>
        public void GoToLine(int lineIndex, int linesAbove)
        {
            DocumentLine line = Doc.Lines[Math.Max(0, Math.Min(lineIndex, Doc.Lines.Count - 1))];
            Doc.Outlining.ExpandToShow(line.StartOffset);
            Select(line.StartOffset, line.StartOffset, SelectionModes.ContinuousStream, false);
            FirstVisibleDisplayLineIndex = DisplayLineOf(line.Index) - Math.Max(0, linesAbove);
        }

        /// <summary>Scrolls so the offset is visible; center puts a hidden line in the middle.</summary>
        public void EnsureVisible(int offset, bool center)
        {
            int line = DisplayLineOf(Doc.Lines.IndexOf(offset));
            int count = VisibleDisplayLineCount;
            if (line < FirstVisibleDisplayLineIndex || line >= FirstVisibleDisplayLineIndex + count)
            {
                FirstVisibleDisplayLineIndex = center ? line - count / 2 : (line < FirstVisibleDisplayLineIndex ? line : line - count + 1);
            }
            Editor.EnsureColumnVisible(offset);
        }

        /// <summary>Runs a command with a context for this view.</summary>
        public void RaiseEditCommand(EditCommand command)
        {
            if (command != null)
            {
                command.Execute(new EditCommandContext(Editor, this));
            }
        }

        /// <summary>Moves the caret to the next line that has an indicator with that name (wrapping).</summary>
        public void GotoNextLineIndicator(string name)
        {
            GotoLineIndicator(name, true);
        }

        /// <summary>Moves the caret to the previous line that has an indicator with that name (wrapping).</summary>
        public void GotoPreviousLineIndicator(string name)
        {
            GotoLineIndicator(name, false);
        }

        private void GotoLineIndicator(string name, bool forward)
        {
            List<int> lines = new List<int>();
            foreach (LineIndicator indicator in Doc.LineIndicators)
            {
                if (indicator.Name == name && indicator.CanNavigateTo && !lines.Contains(indicator.DocumentLineIndex))
                {
                    lines.Add(indicator.DocumentLineIndex);
                }
            }
            if (lines.Count == 0)
            {
                return;
            }
            lines.Sort();
            int current = Doc.Lines.IndexOf(Selection.CaretOffset);
            int target = forward ? lines.Find(l => l > current) : lines.FindLast(l => l < current);
            bool found = forward ? lines.Exists(l => l > current) : lines.Exists(l => l < current);
            if (!found)
            {
                target = forward ? lines[0] : lines[lines.Count - 1];
            }
            int offset = Doc.Lines[Math.Min(target, Doc.Lines.Count - 1)].StartOffset;
            Select(offset, offset, SelectionModes.ContinuousStream, true);
        }

        /// <summary>
        /// Sets the selection, tells the editor when it changed and optionally scrolls to the caret
        /// (unfolding the text around it).
        /// </summary>
        internal void Select(int anchor, int caret, SelectionModes mode, bool scroll)
        {
            anchor = Doc.Clamp(anchor);
            caret = Doc.Clamp(caret);
            if (anchor == caret)
            {
                mode = SelectionModes.ContinuousStream;
            }
            DocumentPosition last = m_lastCaretPosition;
            DocumentPosition now = Doc.OffsetToPosition(caret);
            bool changed = anchor != Selection.AnchorOffset || caret != Selection.CaretOffset || mode != Selection.Mode
                || now.Line != last.Line || now.Character != last.Character;
            Selection.AnchorOffset = anchor;
            Selection.CaretOffset = caret;
            Selection.Mode = mode;
            m_lastCaretPosition = now;
            if (scroll)
            {
                Doc.Outlining.ExpandToShow(caret);
                EnsureVisible(caret, false);
            }
            if (changed)
            {
                Editor.OnViewSelectionChanged(this, last);
            }
        }

        /// <summary>Moves the selection after a text change.</summary>
        internal void AdjustForEdit(DocumentModificationEventArgs e)
        {
            int anchor, caret;
            if (e.Offset == 0 && e.InsertedText.Length == Doc.Length)
            {
                // The whole text was replaced (Text set, LoadFile): back to the start.
                anchor = caret = 0;
            }
            else if (e.Type == DocumentModificationType.Undo || e.Type == DocumentModificationType.Redo)
            {
                anchor = caret = e.Offset + e.InsertedText.Length;
            }
            else
            {
                anchor = OutliningNode.Shift(Selection.AnchorOffset, e.Offset, e.RemovedText.Length, e.InsertedText.Length);
                caret = OutliningNode.Shift(Selection.CaretOffset, e.Offset, e.RemovedText.Length, e.InsertedText.Length);
            }
            Select(anchor, caret, Selection.Mode, false);
        }

        #endregion

        #region Replacing and commenting

        /// <summary>
        /// Replaces the selection as one undoable edit; PreserveSelection keeps the new text selected.
        /// A block selection loses its columns on each line and the text goes to its top left corner.
        /// </summary>
        public bool ReplaceSelectedText(DocumentModificationType type, string text, DocumentModificationOptions options)
        {
            int start = Selection.StartOffset;
            int length = Selection.Length;
            text = Document.NormalizeLineBreaks(text ?? "");
            if (Doc.ReadOnly)
            {
                return false;
            }
            Doc.UndoRedo.BeginGroup();
            if (Selection.Mode == SelectionModes.Block)
            {
                start = RemoveBlock(type, options);
                length = 0;
            }
            bool done = Doc.ReplaceText(start, length, text, type, options, true, false);
            Doc.UndoRedo.EndGroup();
            if (!done)
            {
                return false;
            }
            bool scroll = (options & DocumentModificationOptions.DoNotUpdateUI) == 0;
            if ((options & DocumentModificationOptions.PreserveSelection) != 0)
            {
                Select(start, start + text.Length, SelectionModes.ContinuousStream, scroll);
            }
            else
            {
                Select(start + text.Length, start + text.Length, SelectionModes.ContinuousStream, scroll);
            }
            return true;
        }

        /// <summary>Removes the columns of the block selection line by line; returns the offset of its top left corner.</summary>
        private int RemoveBlock(DocumentModificationType type, DocumentModificationOptions options)
        {
            DocumentPosition a = Doc.OffsetToPosition(Selection.StartOffset);
            DocumentPosition b = Doc.OffsetToPosition(Selection.EndOffset);
            int first = Math.Min(a.Character, b.Character);
            int last = Math.Max(a.Character, b.Character);
            for (int line = b.Line; line >= a.Line; line--)
            {
                DocumentLine l = Doc.Lines[line];
                int s = Math.Min(first, l.Length);
                Doc.ReplaceText(l.StartOffset + s, Math.Min(last, l.Length) - s, "", type, options, true, false);
            }
            return Doc.PositionToOffset(new DocumentPosition(a.Line, first));
        }

        /// <summary>Comments the selected lines with the language's line-comment token.</summary>
        public void CommentLines()
        {
            string prefix = Doc.Language?.LineCommentDelimiter;
            if (!string.IsNullOrEmpty(prefix))
            {
                CommentLines(prefix);
            }
        }

        /// <summary>Uncomments the selected lines with the language's line-comment token.</summary>
        public void UncommentLines()
        {
            string prefix = Doc.Language?.LineCommentDelimiter;
            if (!string.IsNullOrEmpty(prefix))
            {
                UncommentLines(prefix);
            }
        }

        /// <summary>Adds the prefix at the start of each selected line.</summary>
        public void CommentLines(string prefix)
        {
            if (string.IsNullOrEmpty(prefix) || Doc.ReadOnly)
            {
                return;
            }
            int first, last;
            SelectedLines(out first, out last);
            Doc.UndoRedo.BeginGroup();
            for (int line = last; line >= first; line--)
            {
                Doc.ReplaceText(Doc.Lines[line].StartOffset, 0, prefix, DocumentModificationType.Default, DocumentModificationOptions.None, true, false);
            }
            Doc.UndoRedo.EndGroup();
        }

        /// <summary>Removes the prefix (after leading blanks) from each selected line.</summary>
        public void UncommentLines(string prefix)
        {
            if (string.IsNullOrEmpty(prefix) || Doc.ReadOnly)
            {
                return;
            }
            int first, last;
            SelectedLines(out first, out last);
            Doc.UndoRedo.BeginGroup();
            for (int line = last; line >= first; line--)
            {
                DocumentLine l = Doc.Lines[line];
                string text = l.Text;
                int blanks = text.Length - text.TrimStart(' ', '\t').Length;
                if (string.CompareOrdinal(text, blanks, prefix, 0, prefix.Length) == 0)
                {
                    Doc.ReplaceText(l.StartOffset + blanks, prefix.Length, "", DocumentModificationType.Default, DocumentModificationOptions.None, true, false);
                }
            }
            Doc.UndoRedo.EndGroup();
        }

        /// <summary>First and last line touched by the selection (a selection ending at column 0 excludes that line).</summary>
        private void SelectedLines(out int first, out int last)
        {
            first = Doc.Lines.IndexOf(Selection.StartOffset);
            last = Doc.Lines.IndexOf(Selection.EndOffset);
            if (last > first && Doc.Lines[last].StartOffset == Selection.EndOffset)
            {
                last--;
            }
        }

        #endregion

        #region Edit actions (run by the built-in commands)

        private int Caret
        {
            get { return Selection.CaretOffset; }
        }

        private int LineOf(int offset)
        {
            return Doc.Lines.IndexOf(offset);
        }

        /// <summary>Moves the caret; extend keeps the anchor.</summary>
        internal void MoveTo(int offset, bool extend, bool block = false)
        {
            Select(extend ? Selection.AnchorOffset : offset, offset, block ? SelectionModes.Block : SelectionModes.ContinuousStream, true);
        }

        internal void MoveHorizontal(int delta, bool extend, bool block = false)
        {
            m_desiredCharacter = -1;
            if (!extend && Selection.Length > 0)
            {
                MoveTo(delta < 0 ? Selection.StartOffset : Selection.EndOffset, false);
                return;
            }
            MoveTo(Caret + delta, extend, block);
        }

        internal void MoveVertical(int lines, bool extend, bool block = false)
        {
            DocumentPosition p = Doc.OffsetToPosition(Caret);
            if (m_desiredCharacter < 0)
            {
                m_desiredCharacter = p.Character;
            }
            int keep = m_desiredCharacter;
            int display = Math.Max(0, Math.Min(DisplayLineOf(p.Line) + lines, DisplayLineCount - 1));
            int target = Doc.PositionToOffset(new DocumentPosition(DocumentLineAt(display), keep));
            MoveTo(target, extend, block);
            m_desiredCharacter = keep;
        }

        internal void MoveWord(bool forward, bool extend, bool block = false)
        {
            m_desiredCharacter = -1;
            MoveTo(forward ? NextWordStart(Caret) : PreviousWordStart(Caret), extend, block);
        }

        internal void MoveLineStart(bool extend)
        {
            m_desiredCharacter = -1;
            DocumentLine line = Doc.Lines[LineOf(Caret)];
            string text = line.Text;
            int firstChar = line.StartOffset + (text.Length - text.TrimStart(' ', '\t').Length);
            MoveTo(Caret == firstChar ? line.StartOffset : firstChar, extend);
        }

        internal void MoveLineEnd(bool extend)
        {
            m_desiredCharacter = -1;
            MoveTo(Doc.Lines[LineOf(Caret)].EndOffset, extend);
        }

        internal void MoveDocument(bool end, bool extend)
        {
            m_desiredCharacter = -1;
            MoveTo(end ? Doc.Length : 0, extend);
        }

        internal void MovePage(bool down, bool extend)
        {
            int count = VisibleDisplayLineCount;
            FirstVisibleDisplayLineIndex += down ? count : -count;
            MoveVertical(down ? count : -count, extend);
        }

        internal void MoveToMatchingBracket(bool extend)
        {
            int match = MatchingBracket(Caret);
            if (match < 0 && Caret > 0)
            {
                match = MatchingBracket(Caret - 1);
            }
            if (match >= 0)
            {
                MoveTo(match, extend);
            }
        }

        internal void ScrollLines(int lines)
        {
            FirstVisibleDisplayLineIndex += lines;
        }

        internal void SelectToVisibleBottom()
        {
            int line = DocumentLineAt(Math.Min(DisplayLineCount - 1, FirstVisibleDisplayLineIndex + VisibleDisplayLineCount - 1));
            MoveTo(Doc.Lines[line].EndOffset, true);
        }

        internal void SelectAll()
        {
            Select(0, Doc.Length, SelectionModes.ContinuousStream, true);
        }

        /// <summary>True while incremental search takes the typed characters.</summary>
        internal bool IncrementalSearchActive
        {
            get { return m_incrementalSearch != null; }
        }

        /// <summary>Starts incremental search at the selection, or goes on to the next match.</summary>
        internal void IncrementalSearch()
        {
            if (m_incrementalSearch == null)
            {
                m_incrementalSearch = "";
                m_incrementalSearchStart = Selection.StartOffset;
                return;
            }
            FindIncremental(m_incrementalSearchStart + 1);
        }

        /// <summary>Adds a typed character to the search text ('\b' removes the last one) and selects the match.</summary>
        internal void IncrementalSearch(char c)
        {
            string text = m_incrementalSearch;
            m_incrementalSearch = c != '\b' ? text + c : text.Substring(0, Math.Max(0, text.Length - 1));
            FindIncremental(m_incrementalSearchStart);
        }

        internal void EndIncrementalSearch()
        {
            m_incrementalSearch = null;
        }

        /// <summary>Selects the next match of the search text (ignoring case) from an offset, wrapping once.</summary>
        private void FindIncremental(int from)
        {
            string text = Doc.Text;
            if (m_incrementalSearch.Length == 0)
            {
                return;
            }
            int found = text.IndexOf(m_incrementalSearch, Math.Min(from, text.Length), StringComparison.OrdinalIgnoreCase);
            if (found < 0)
            {
                found = text.IndexOf(m_incrementalSearch, StringComparison.OrdinalIgnoreCase);
            }
            if (found >= 0)
            {
                m_incrementalSearchStart = found;
                Select(found, found + m_incrementalSearch.Length, SelectionModes.ContinuousStream, true);
            }
        }

        internal void SelectWord()
        {
            IToken token = Doc.Tokens.GetTokenAtOffset(Caret);
            if (token != null)
            {
                Select(token.StartOffset, token.EndOffset, SelectionModes.ContinuousStream, true);
            }
        }

        /// <summary>Replaces the selection with text and puts the caret after it.</summary>
        internal void InsertText(string text, DocumentModificationType type)
        {
            ReplaceSelectedText(type, text, DocumentModificationOptions.None);
            m_desiredCharacter = -1;
        }

        /// <summary>Types one character (overwrite mode replaces the next character of the line).</summary>
        internal void TypeCharacter(char c)
        {
            if (Selection.Length == 0 && Editor.OverwriteMode)
            {
                DocumentLine line = Doc.Lines[LineOf(Caret)];
                if (Caret < line.EndOffset)
                {
                    Select(Caret, Caret + 1, SelectionModes.ContinuousStream, false);
                }
            }
            InsertText(c.ToString(), DocumentModificationType.Typing);
        }

        internal void InsertLineBreak()
        {
            InsertText("\n" + Doc.Language?.GetLineBreakIndent(Editor), DocumentModificationType.Typing);
        }

        internal void OpenLine(bool above)
        {
            DocumentLine line = Doc.Lines[LineOf(Caret)];
            int at = above ? line.StartOffset : line.EndOffset;
            if (Doc.ReplaceText(at, 0, "\n", DocumentModificationType.Typing, DocumentModificationOptions.None, true, false))
            {
                MoveTo(above ? at : at + 1, false);
            }
        }

        internal void Delete(bool toWord)
        {
            if (Selection.Length == 0)
            {
                int end = toWord ? NextWordStart(Caret) : Math.Min(Doc.Length, Caret + 1);
                Select(Caret, end, SelectionModes.ContinuousStream, false);
            }
            InsertText("", DocumentModificationType.Delete);
        }

        internal void Backspace(bool toWord)
        {
            if (Selection.Length == 0)
            {
                int start = toWord ? PreviousWordStart(Caret) : Math.Max(0, Caret - 1);
                Select(Caret, start, SelectionModes.ContinuousStream, false);
            }
            InsertText("", DocumentModificationType.Delete);
        }

        internal void DeleteLine()
        {
            int start, end;
            LineWithBreak(out start, out end);
            Select(start, end, SelectionModes.ContinuousStream, false);
            InsertText("", DocumentModificationType.Delete);
        }

        internal void Copy()
        {
            string text = SelectedText;
            if (text.Length > 0)
            {
                SetClipboard(text);
            }
        }

        internal void Cut()
        {
            if (Selection.Length > 0 && !Doc.ReadOnly)
            {
                Copy();
                InsertText("", DocumentModificationType.Delete);
            }
        }

        internal void CutLine()
        {
            int start, end;
            LineWithBreak(out start, out end);
            if (!Doc.ReadOnly && end > start)
            {
                SetClipboard(Doc.GetSubstring(start, end - start));
                Select(start, end, SelectionModes.ContinuousStream, false);
                InsertText("", DocumentModificationType.Delete);
            }
        }

        /// <summary>Pastes the clipboard text; the PasteDragDrop handlers may change it.</summary>
        internal void Paste()
        {
            if (Doc.ReadOnly)
            {
                return;
            }
            IDataObject data = null;
            try
            {
                data = Clipboard.GetDataObject();
            }
            catch (Exception)
            {
                // No clipboard available here: nothing to paste.
            }
            string text = SyntaxEditor.TextOf(data);
            PasteDragDropEventArgs e = new PasteDragDropEventArgs(PasteDragDropSource.Clipboard, data, null, text);
            Editor.RaisePasteDragDrop(e);
            if (!string.IsNullOrEmpty(e.Text))
            {
                InsertText(e.Text, DocumentModificationType.Paste);
            }
        }

        /// <summary>Indents the selected lines; within one line insertTab types a tab instead.</summary>
        internal void Indent(bool insertTab)
        {
            string tab = Doc.AutoConvertTabsToSpaces ? new string(' ', Doc.TabSize) : "\t";
            int first, last;
            SelectedLines(out first, out last);
            if (first == last && insertTab)
            {
                InsertText(tab, DocumentModificationType.Typing);
                return;
            }
            CommentLines(tab);
        }

        /// <summary>Resets caret and scrolling for a new document.</summary>
        internal void ResetForDocument()
        {
            m_firstVisibleLine = 0;
            m_desiredCharacter = -1;
            Select(0, 0, SelectionModes.ContinuousStream, false);
        }

        /// <summary>Outdents the selected lines; within one line only when outdentCaretLine.</summary>
        internal void Outdent(bool outdentCaretLine)
        {
            int first, last;
            SelectedLines(out first, out last);
            if (first == last && !outdentCaretLine)
            {
                return;
            }
            Doc.UndoRedo.BeginGroup();
            for (int line = last; line >= first; line--)
            {
                DocumentLine l = Doc.Lines[line];
                string text = l.Text;
                int remove = 0;
                if (text.StartsWith("\t"))
                {
                    remove = 1;
                }
                else
                {
                    while (remove < Doc.TabSize && remove < text.Length && text[remove] == ' ')
                    {
                        remove++;
                    }
                }
                if (remove > 0)
                {
                    Doc.ReplaceText(l.StartOffset, remove, "", DocumentModificationType.Default, DocumentModificationOptions.None, true, false);
                }
            }
            Doc.UndoRedo.EndGroup();
        }

        internal void ChangeCasing(CharacterCasing casing)
        {
            if (Selection.Length == 0 || casing == CharacterCasing.Normal)
            {
                return;
            }
            string text = SelectedText;
            ReplaceSelectedText(DocumentModificationType.Default, casing == CharacterCasing.Upper ? text.ToUpper() : text.ToLower(), DocumentModificationOptions.PreserveSelection);
        }

        internal void TransposeCharacters()
        {
            DocumentLine line = Doc.Lines[LineOf(Caret)];
            int at = Caret == line.EndOffset ? Caret - 1 : Caret;
            if (at - 1 >= line.StartOffset && at < line.EndOffset)
            {
                string pair = Doc.GetSubstring(at - 1, 2);
                Doc.ReplaceText(at - 1, 2, new string(new[] { pair[1], pair[0] }), DocumentModificationType.Default, DocumentModificationOptions.None, true, false);
                MoveTo(at + 1, false);
            }
        }

        internal void TransposeWords()
        {
            IToken current = Doc.Tokens.GetTokenAtOffset(Caret);
            if (current == null || current.Key != "Identifier")
            {
                current = Doc.Tokens.GetTokenAtOffset(PreviousWordStart(Caret));
            }
            if (current == null || current.Key != "Identifier")
            {
                return;
            }
            int nextStart = NextWordStart(current.StartOffset);
            IToken next = nextStart < Doc.Length ? Doc.Tokens.GetTokenAtOffset(nextStart) : null;
            if (next == null || next.Key != "Identifier" || next.StartOffset <= current.StartOffset)
            {
                return;
            }
            string a = Doc.GetTokenText(current);
            string between = Doc.GetSubstring(current.EndOffset, next.StartOffset - current.EndOffset);
            string b = Doc.GetTokenText(next);
            Doc.ReplaceText(current.StartOffset, next.EndOffset - current.StartOffset, b + between + a, DocumentModificationType.Default, DocumentModificationOptions.None, true, false);
            MoveTo(current.StartOffset + b.Length + between.Length + a.Length, false);
        }

        internal void TransposeLines()
        {
            int line = LineOf(Caret);
            if (line + 1 >= Doc.Lines.Count)
            {
                line--;
            }
            if (line < 0)
            {
                return;
            }
            DocumentLine a = Doc.Lines[line];
            DocumentLine b = Doc.Lines[line + 1];
            Doc.ReplaceText(a.StartOffset, b.EndOffset - a.StartOffset, b.Text + "\n" + a.Text, DocumentModificationType.Default, DocumentModificationOptions.None, true, false);
            MoveTo(Doc.Lines[line + 1].EndOffset, false);
        }

        #endregion

        #region Helpers

        private void LineWithBreak(out int start, out int end)
        {
            DocumentLine line = Doc.Lines[LineOf(Caret)];
            start = line.StartOffset;
            end = Math.Min(Doc.Length, line.EndOffset + 1);
        }

        private int NextWordStart(int offset)
        {
            string text = Doc.Text;
            if (offset >= text.Length)
            {
                return text.Length;
            }
            int kind = SyntaxLanguage.CharKind(text[offset]);
            int i = offset + 1;
            if (kind != 3)
            {
                while (i < text.Length && SyntaxLanguage.CharKind(text[i]) == kind)
                {
                    i++;
                }
            }
            while (i < text.Length && SyntaxLanguage.CharKind(text[i]) == 0)
            {
                i++;
            }
            return i;
        }

        private int PreviousWordStart(int offset)
        {
            string text = Doc.Text;
            int i = Math.Min(offset, text.Length);
            while (i > 0 && SyntaxLanguage.CharKind(text[i - 1]) == 0)
            {
                i--;
            }
            if (i > 0)
            {
                int kind = SyntaxLanguage.CharKind(text[i - 1]);
                i--;
                if (kind != 3)
                {
                    while (i > 0 && SyntaxLanguage.CharKind(text[i - 1]) == kind)
                    {
                        i--;
                    }
                }
            }
            return i;
        }

        private int MatchingBracket(int offset)
        {
            const string open = "([{";
            const string close = ")]}";
            string text = Doc.Text;
            if (offset < 0 || offset >= text.Length)
            {
                return -1;
            }
            int kind = open.IndexOf(text[offset]);
            int step = 1;
            if (kind < 0)
            {
                kind = close.IndexOf(text[offset]);
                step = -1;
            }
            if (kind < 0)
            {
                return -1;
            }
            int depth = 0;
            for (int i = offset; i >= 0 && i < text.Length; i += step)
            {
                if (text[i] == open[kind])
                {
                    depth += step;
                }
                else if (text[i] == close[kind])
                {
                    depth -= step;
                }
                if (depth == 0)
                {
                    return i;
                }
            }
            return -1;
        }

        private static void SetClipboard(string text)
        {
            try
            {
                Clipboard.SetText(text.Replace("\n", Environment.NewLine));
            }
            catch (Exception)
            {
                // No clipboard available here: the copy is dropped.
            }
        }

        #endregion
    }

    #region IntelliPrompt

    /// <summary>
    /// The IntelliPrompt pop-ups of an editor.
    /// </summary>
    public class IntelliPromptManager
    {
        internal IntelliPromptManager(SyntaxEditor editor)
        {
            SmartTag = new IntelliPromptSmartTag();
            MemberList = new IntelliPromptMemberList(editor);
            ParameterInfo = new IntelliPromptParameterInfo(editor);
            QuickInfo = new IntelliPromptQuickInfo(editor);
        }

        /// <summary>Pop-ups draw a shadow.</summary>
        public bool DropShadowEnabled { get; set; }

        public IntelliPromptSmartTag SmartTag { get; }
        public IntelliPromptMemberList MemberList { get; }
        public IntelliPromptParameterInfo ParameterInfo { get; }
        public IntelliPromptQuickInfo QuickInfo { get; }
    }

    /// <summary>Smart-tag behaviour flags.</summary>
    public class IntelliPromptSmartTag
    {
        public bool ClearOnDocumentModification { get; set; }
        public bool MultipleSmartTagsEnabled { get; set; }
    }

    /// <summary>One entry of the completion list.</summary>
    public class IntelliPromptMemberListItem
    {
        public IntelliPromptMemberListItem(string text, int imageIndex, string description)
        {
            Text = text;
            ImageIndex = imageIndex;
            Description = description;
        }

        public string Text { get; }
        public int ImageIndex { get; }
        public string Description { get; }
    }

    /// <summary>
    /// The completion list: a plain list under the word being completed. While it is shown, Up and Down
    /// choose, Enter, Tab or a double-click insert the chosen item, Escape closes it.
    /// </summary>
    public class IntelliPromptMemberList
    {
        private readonly SyntaxEditor m_editor;
        private ListBox m_list;
        private int m_offset;

        internal IntelliPromptMemberList(SyntaxEditor editor)
        {
            m_editor = editor;
        }

        public bool Visible { get; private set; }

        /// <summary>The entries the list offers.</summary>
        public List<IntelliPromptMemberListItem> Items { get; } = new List<IntelliPromptMemberListItem>();

        /// <summary>Shows the list for the text range (offset, length) being completed.</summary>
        public void Show(int offset, int length)
        {
            m_offset = offset;
            if (Items.Count == 0)
            {
                Abort();
                return;
            }
            if (m_list == null)
            {
                m_list = new ListBox { IntegralHeight = false, TabStop = false, Visible = false };
                m_list.DoubleClick += (s, e) => Commit();
                m_editor.Controls.Add(m_list);
            }
            m_list.BeginUpdate();
            m_list.Items.Clear();
            foreach (IntelliPromptMemberListItem item in Items)
            {
                m_list.Items.Add(item.Text);
            }
            m_list.EndUpdate();
            Point location = m_editor.OffsetLocation(offset);
            // The list shows only each item's text, 220 pixels wide and at most eight rows high.
            // ImageIndex and Description are kept but never drawn, whereas the library's member
            // list shows item images and descriptions.
            m_list.Bounds = new Rectangle(location.X, location.Y + m_editor.LineHeight, 220, Math.Min(8, Items.Count) * m_list.ItemHeight + 4);
            m_list.Visible = true;
            m_list.BringToFront();
            Visible = true;
            Follow();
        }

        /// <summary>
        /// Replaces the range with the only item that starts with its text (ignoring case) and returns true;
        /// otherwise shows the list and returns false.
        /// </summary>
        public bool CompleteWord(int offset, int length)
        {
            string typed = m_editor.Document.GetSubstring(offset, length);
            List<IntelliPromptMemberListItem> matches = Items.FindAll(i => i.Text.StartsWith(typed, StringComparison.OrdinalIgnoreCase));
            if (matches.Count == 1)
            {
                Abort();
                Insert(offset, length, matches[0].Text);
                return true;
            }
            Show(offset, length);
            return false;
        }

        /// <summary>Closes the list without inserting anything.</summary>
        public void Abort()
        {
            Visible = false;
            if (m_list != null)
            {
                m_list.Visible = false;
            }
        }

        /// <summary>Handles a key while the list is shown; true when the list used it.</summary>
        internal bool ProcessKey(Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Up:
                case Keys.Down:
                    int index = m_list.SelectedIndex + (keyData == Keys.Up ? -1 : 1);
                    m_list.SelectedIndex = Math.Max(0, Math.Min(index, m_list.Items.Count - 1));
                    return true;
                case Keys.Return:
                case Keys.Tab:
                    Commit();
                    return true;
                case Keys.Escape:
                    Abort();
                    return true;
            }
            return false;
        }

        /// <summary>
        /// After a change: chooses the first item that starts with the typed word, or closes the list
        /// when the caret left the word.
        /// </summary>
        internal void Follow()
        {
            int caret = m_editor.Caret.Offset;
            string typed = caret < m_offset ? null : m_editor.Document.GetSubstring(m_offset, caret - m_offset);
            if (typed == null || typed.Length > 0 && SyntaxLanguage.CharKind(typed[typed.Length - 1]) != 1)
            {
                Abort();
                return;
            }
            m_list.SelectedIndex = Math.Max(0, Items.FindIndex(i => i.Text.StartsWith(typed, StringComparison.OrdinalIgnoreCase)));
        }

        private void Commit()
        {
            int index = m_list.SelectedIndex;
            Abort();
            if (index >= 0 && index < Items.Count)
            {
                Insert(m_offset, Math.Max(0, m_editor.Caret.Offset - m_offset), Items[index].Text);
            }
            m_editor.Focus();
        }

        private void Insert(int offset, int length, string text)
        {
            m_editor.SelectedView.Select(offset, offset + length, SelectionModes.ContinuousStream, false);
            m_editor.SelectedView.InsertText(text, DocumentModificationType.Typing);
        }
    }

    /// <summary>
    /// A tip shown under an offset. Links written as &lt;a href="..."&gt;text&lt;/a&gt; can be clicked
    /// (SyntaxEditor.IntelliPromptTipLinkClick); &lt;br/&gt; breaks the line and other tags are dropped.
    /// </summary>
    public class IntelliPromptTip
    {
        private readonly SyntaxEditor m_editor;
        private LinkLabel m_label;

        internal IntelliPromptTip(SyntaxEditor editor)
        {
            m_editor = editor;
        }

        public bool Visible { get; private set; }

        /// <summary>The tip text as given to Show.</summary>
        public string Text { get; private set; }

        /// <summary>Shows the tip at the offset (an empty text hides it).</summary>
        public void Show(int offset, string text)
        {
            Text = text;
            if (string.IsNullOrEmpty(text))
            {
                Hide();
                return;
            }
            if (m_label == null)
            {
                m_label = new LinkLabel { AutoSize = true, MaximumSize = new Size(500, 0), BorderStyle = BorderStyle.FixedSingle,
                    BackColor = SystemColors.Info, ForeColor = SystemColors.InfoText, Padding = new Padding(2), Visible = false };
                m_label.LinkClicked += (s, e) => m_editor.RaiseIntelliPromptTipLinkClick(e.Link.LinkData as string);
                m_editor.Controls.Add(m_label);
            }
            List<int[]> links = new List<int[]>();
            List<string> hRefs = new List<string>();
            StringBuilder plain = new StringBuilder();
            int pos = 0;
            string markup = Regex.Replace(text, @"<br\s*/?>", "\n", RegexOptions.IgnoreCase);
            // Only links and line breaks keep a meaning here. Every other tag is stripped, so
            // bold, italic or colour markup that the library's tips would render comes out as
            // plain text.
            foreach (Match m in Regex.Matches(markup, @"<a\s[^>]*href\s*=\s*[""']([^""']*)[""'][^>]*>(.*?)</a\s*>|<[^>]*>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                plain.Append(WebUtility.HtmlDecode(markup.Substring(pos, m.Index - pos)));
                if (m.Groups[1].Success)
                {
                    string linkText = WebUtility.HtmlDecode(Regex.Replace(m.Groups[2].Value, "<[^>]*>", ""));
                    links.Add(new[] { plain.Length, linkText.Length });
                    hRefs.Add(m.Groups[1].Value);
                    plain.Append(linkText);
                }
                pos = m.Index + m.Length;
            }
            plain.Append(WebUtility.HtmlDecode(markup.Substring(pos)));
            m_label.Text = plain.ToString();
            m_label.Links.Clear();
            for (int i = 0; i < links.Count; i++)
            {
                m_label.Links.Add(links[i][0], links[i][1], hRefs[i]);
            }
            Point location = m_editor.OffsetLocation(offset);
            m_label.Location = new Point(location.X, location.Y + m_editor.LineHeight);
            m_label.Visible = true;
            m_label.BringToFront();
            Visible = true;
        }

        public void Hide()
        {
            Visible = false;
            if (m_label != null)
            {
                m_label.Visible = false;
            }
        }
    }

    /// <summary>The parameter tip.</summary>
    public class IntelliPromptParameterInfo : IntelliPromptTip
    {
        internal IntelliPromptParameterInfo(SyntaxEditor editor)
            : base(editor)
        {
        }
    }

    /// <summary>The quick-info tip.</summary>
    public class IntelliPromptQuickInfo : IntelliPromptTip
    {
        internal IntelliPromptQuickInfo(SyntaxEditor editor)
            : base(editor)
        {
        }
    }

    #endregion
}
