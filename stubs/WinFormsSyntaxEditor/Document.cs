// Part of the stand-in for the WinForms syntax-editor library (namespace ActiproSoftware.SyntaxEditor).
// Written from the callers in src/, not from the real library.
// The document: one text buffer (line breaks kept as "\n"), lines, positions, tokens, undo and outlining.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;

namespace ActiproSoftware.SyntaxEditor
{
    #region Enums

    /// <summary>
    /// Options of a document modification.
    /// </summary>
    [Flags]
    public enum DocumentModificationOptions
    {
        None = 0,
        /// <summary>The views are not scrolled or repainted for this change.</summary>
        DoNotUpdateUI = 1,
        /// <summary>The inserted text stays selected.</summary>
        PreserveSelection = 2,
    }

    /// <summary>
    /// Kind of a document modification (kept with the undo step).
    /// </summary>
    public enum DocumentModificationType
    {
        Default,
        UserAction,
        Typing,
        Delete,
        Paste,
        Undo,
        Redo,
    }

    /// <summary>
    /// Folding mode of a document.
    /// </summary>
    public enum OutliningMode
    {
        None,
        Manual,
        Automatic,
    }

    #endregion

    /// <summary>
    /// A text document. The text is one buffer; offsets are character indices into it.
    /// </summary>
    public class Document : ISemanticParseDataTarget
    {
        #region Fields

        private string m_text = "";
        private int[] m_lineStarts = new int[] { 0 };
        private bool m_linesValid = true;
        private string m_filename = "";
        private bool m_modified;
        private int m_tabSize = 4;
        private bool m_lineModificationMarkingEnabled;
        private readonly List<bool> m_lineMarks = new List<bool>();

        #endregion

        /// <summary>
        /// Creates an empty document.
        /// </summary>
        public Document()
        {
            Lines = new DocumentLineCollection(this);
            Outlining = new OutliningManager(this);
            Tokens = new TokenCollection(this);
            LineIndicators = new LineIndicatorCollection(this);
            UndoRedo = new UndoRedo(this);
            LineModificationMarkingEnabled = false;
            LexicalParsingEnabled = true;
            SemanticParsingEnabled = true;
        }

        #region Events

        /// <summary>
        /// Raised when Modified changes.
        /// </summary>
        public event EventHandler ModifiedChanged;

        /// <summary>
        /// Raised after every text change.
        /// </summary>
        public event EventHandler<DocumentModificationEventArgs> TextChanged;

        /// <summary>
        /// Raised when the shown lines change without a text change (folding, line marks cleared).
        /// </summary>
        internal event EventHandler ViewChanged;

        #endregion

        #region Properties

        /// <summary>
        /// The whole text ("\n" line breaks). Setting it replaces the text as one edit.
        /// </summary>
        public string Text
        {
            get { return m_text; }
            set { ReplaceText(0, m_text.Length, value ?? "", DocumentModificationType.Default, DocumentModificationOptions.None, true, true); }
        }

        /// <summary>
        /// Number of characters.
        /// </summary>
        public int Length
        {
            get { return m_text.Length; }
        }

        /// <summary>
        /// The file path; never null.
        /// </summary>
        public string Filename
        {
            get { return m_filename; }
            set { m_filename = value ?? ""; }
        }

        /// <summary>
        /// The dirty flag.
        /// </summary>
        public bool Modified
        {
            get { return m_modified; }
            set
            {
                if (m_modified != value)
                {
                    m_modified = value;
                    ModifiedChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Blocks edits through the edit methods, commands and typing.
        /// </summary>
        public bool ReadOnly { get; set; }

        /// <summary>
        /// The lines.
        /// </summary>
        public DocumentLineCollection Lines { get; }

        /// <summary>
        /// Folding state.
        /// </summary>
        public OutliningManager Outlining { get; }

        /// <summary>
        /// Token access.
        /// </summary>
        public TokenCollection Tokens { get; }

        /// <summary>
        /// Indicators attached to lines.
        /// </summary>
        public LineIndicatorCollection LineIndicators { get; }

        /// <summary>
        /// Undo history.
        /// </summary>
        public UndoRedo UndoRedo { get; }

        /// <summary>
        /// The current language, or null for plain text.
        /// </summary>
        public SyntaxLanguage Language
        {
            get { return m_language; }
            set
            {
                m_language = value;
                UpdateLanguageServices();
            }
        }

        private SyntaxLanguage m_language;

        /// <summary>
        /// Per-document data kept by the language.
        /// </summary>
        public object LanguageData { get; set; }

        /// <summary>
        /// Lexing (highlighting) on or off.
        /// </summary>
        public bool LexicalParsingEnabled { get; set; }

        /// <summary>
        /// Background semantic parsing on or off.
        /// </summary>
        public bool SemanticParsingEnabled
        {
            get { return m_semanticParsingEnabled; }
            set
            {
                m_semanticParsingEnabled = value;
                UpdateLanguageServices();
            }
        }

        private bool m_semanticParsingEnabled;

        /// <summary>
        /// Marks changed lines; switching it off clears the marks.
        /// </summary>
        public bool LineModificationMarkingEnabled
        {
            get { return m_lineModificationMarkingEnabled; }
            set
            {
                m_lineModificationMarkingEnabled = value;
                if (!value && m_lineMarks.Count > 0)
                {
                    m_lineMarks.Clear();
                    OnViewChanged();
                }
            }
        }

        /// <summary>
        /// Result of the last semantic parse, or null.
        /// </summary>
        public object SemanticParseData { get; set; }

        /// <summary>
        /// Tab width in characters (at least 1).
        /// </summary>
        public int TabSize
        {
            get { return m_tabSize; }
            set { m_tabSize = Math.Max(1, value); }
        }

        /// <summary>
        /// When true, an inserted tab becomes spaces.
        /// </summary>
        public bool AutoConvertTabsToSpaces { get; set; }

        #endregion

        #region Language

        /// <summary>
        /// Reverts to plain text (no language).
        /// </summary>
        public void ResetLanguage()
        {
            Language = null;
        }

        /// <summary>
        /// Lets the language fold and parse the text again: outlining while the mode is
        /// Automatic, a semantic parse (through the parser service) while it is enabled.
        /// </summary>
        internal void UpdateLanguageServices()
        {
            SyntaxLanguage language = m_language;
            if (language == null)
            {
                return;
            }
            if (Outlining.Mode == OutliningMode.Automatic)
            {
                language.UpdateOutlining(this);
            }
            if (m_semanticParsingEnabled)
            {
                SemanticParserService.Parse(new SemanticParserServiceRequest(GetHashCode().ToString(), this, () => language.SemanticParse(this)));
            }
        }

        void ISemanticParseDataTarget.NotifySemanticParseComplete(SemanticParserServiceRequest request)
        {
            if (request != null)
            {
                SemanticParseData = request.SemanticParseData;
            }
        }

        #endregion

        #region Files

        /// <summary>
        /// Reads the file into the document and sets Filename; Modified is false afterwards.
        /// </summary>
        public void LoadFile(string path, Encoding encoding)
        {
            string text;
            using (StreamReader reader = new StreamReader(path, encoding ?? Encoding.UTF8, true))
            {
                text = reader.ReadToEnd();
            }
            ReplaceText(0, m_text.Length, text, DocumentModificationType.Default, DocumentModificationOptions.None, false, true);
            UndoRedo.Clear();
            m_lineMarks.Clear();
            Filename = path;
            Modified = false;
        }

        /// <summary>
        /// Writes the text with the encoding; the line terminator enum is mapped by its name
        /// (Newline, CarriageReturn, CarriageReturnNewline).
        /// </summary>
        public void SaveFile(string path, Encoding encoding, Enum lineTerminator)
        {
            string text = m_text.Replace("\n", LineTerminatorText(lineTerminator));
            File.WriteAllText(path, text, encoding ?? Encoding.UTF8);
            Filename = path;
            Modified = false;
        }

        /// <summary>
        /// The characters of a line terminator enum value, by name; CR LF for other values.
        /// </summary>
        internal static string LineTerminatorText(Enum lineTerminator)
        {
            switch (lineTerminator == null ? "" : lineTerminator.ToString())
            {
                case "Newline":
                    return "\n";
                case "CarriageReturn":
                    return "\r";
                default:
                    return "\r\n";
            }
        }

        #endregion

        #region Text access and edits

        /// <summary>
        /// Appends at the end of the document; false when read-only.
        /// </summary>
        public bool AppendText(string text, DocumentModificationOptions options)
        {
            return ReplaceText(m_text.Length, 0, text, DocumentModificationType.Default, options, true, false);
        }

        /// <summary>
        /// Inserts text at an offset as an undoable edit; false when read-only or out of range.
        /// </summary>
        public bool InsertText(DocumentModificationType type, int offset, string text, DocumentModificationOptions options)
        {
            return ReplaceText(offset, 0, text, type, options, true, false);
        }

        /// <summary>
        /// The text of a range.
        /// </summary>
        public string GetSubstring(TextRange range)
        {
            return GetSubstring(range.FirstOffset, range.LastOffset - range.FirstOffset);
        }

        /// <summary>
        /// The text from offset with the given length (clamped to the document).
        /// </summary>
        public string GetSubstring(int offset, int length)
        {
            int start = Clamp(offset);
            int end = Clamp(offset + Math.Max(0, length));
            return m_text.Substring(start, end - start);
        }

        /// <summary>
        /// A token reader positioned at the offset; never null.
        /// </summary>
        public TextStream GetTextStream(int offset)
        {
            return new TextStream(this, offset);
        }

        /// <summary>
        /// The text of a token.
        /// </summary>
        public string GetTokenText(IToken token)
        {
            return token == null ? "" : GetSubstring(token.StartOffset, token.EndOffset - token.StartOffset);
        }

        /// <summary>
        /// Offset to (line, character); an offset outside the document gives an empty position.
        /// </summary>
        public DocumentPosition OffsetToPosition(int offset)
        {
            if (offset < 0 || offset > m_text.Length)
            {
                return DocumentPosition.Empty;
            }
            int line = Lines.IndexOf(offset);
            return new DocumentPosition(line, offset - LineStart(line));
        }

        /// <summary>
        /// (line, character) to offset, clamped to the document and the line.
        /// </summary>
        public int PositionToOffset(DocumentPosition position)
        {
            int line = Math.Max(0, Math.Min(position.Line, Lines.Count - 1));
            int start = LineStart(line);
            return start + Math.Max(0, Math.Min(position.Character, LineEnd(line) - start));
        }

        /// <summary>
        /// Replaces length characters at offset with text. All edits go through here.
        /// </summary>
        internal bool ReplaceText(int offset, int length, string text, DocumentModificationType type, DocumentModificationOptions options, bool recordUndo, bool ignoreReadOnly)
        {
            if ((ReadOnly && !ignoreReadOnly) || offset < 0 || offset > m_text.Length)
            {
                return false;
            }
            length = Math.Max(0, Math.Min(length, m_text.Length - offset));
            string inserted = NormalizeLineBreaks(text ?? "");
            string removed = m_text.Substring(offset, length);
            if (length == 0 && inserted.Length == 0)
            {
                return true;
            }

            int firstLine = Lines.IndexOf(offset);
            int removedBreaks = CountBreaks(removed);
            int insertedBreaks = CountBreaks(inserted);

            m_text = m_text.Substring(0, offset) + inserted + m_text.Substring(offset + length);
            m_linesValid = false;

            if (recordUndo)
            {
                UndoRedo.Record(offset, removed, inserted, type);
            }
            MarkLines(firstLine, removedBreaks, insertedBreaks);
            LineIndicators.AdjustForEdit(firstLine, removedBreaks, insertedBreaks);
            Outlining.AdjustForEdit(offset, length, inserted.Length);
            Modified = true;
            UpdateLanguageServices();
            TextChanged?.Invoke(this, new DocumentModificationEventArgs(offset, removed, inserted, type, options));
            return true;
        }

        #endregion

        #region Line helpers

        /// <summary>
        /// Marks the lines an edit touched while marking is on; the marks of later lines move with them.
        /// </summary>
        private void MarkLines(int firstLine, int removedBreaks, int insertedBreaks)
        {
            if (!m_lineModificationMarkingEnabled)
            {
                return;
            }
            int before = LineCount - insertedBreaks + removedBreaks;
            while (m_lineMarks.Count < before)
            {
                m_lineMarks.Add(false);
            }
            m_lineMarks.RemoveRange(firstLine + 1, removedBreaks);
            m_lineMarks.InsertRange(firstLine + 1, new bool[insertedBreaks]);
            for (int i = firstLine; i <= firstLine + insertedBreaks; i++)
            {
                m_lineMarks[i] = true;
            }
        }

        internal bool IsLineModified(int line)
        {
            return line >= 0 && line < m_lineMarks.Count && m_lineMarks[line];
        }

        internal void OnViewChanged()
        {
            ViewChanged?.Invoke(this, EventArgs.Empty);
        }

        internal int LineStart(int line)
        {
            EnsureLines();
            return m_lineStarts[Math.Max(0, Math.Min(line, m_lineStarts.Length - 1))];
        }

        internal int LineEnd(int line)
        {
            EnsureLines();
            line = Math.Max(0, Math.Min(line, m_lineStarts.Length - 1));
            return line + 1 < m_lineStarts.Length ? m_lineStarts[line + 1] - 1 : m_text.Length;
        }

        internal int LineCount
        {
            get
            {
                EnsureLines();
                return m_lineStarts.Length;
            }
        }

        internal int LineIndexOf(int offset)
        {
            EnsureLines();
            offset = Clamp(offset);
            int index = Array.BinarySearch(m_lineStarts, offset);
            return index >= 0 ? index : ~index - 1;
        }

        internal int Clamp(int offset)
        {
            return Math.Max(0, Math.Min(offset, m_text.Length));
        }

        private void EnsureLines()
        {
            if (m_linesValid)
            {
                return;
            }
            List<int> starts = new List<int> { 0 };
            for (int i = 0; i < m_text.Length; i++)
            {
                if (m_text[i] == '\n')
                {
                    starts.Add(i + 1);
                }
            }
            m_lineStarts = starts.ToArray();
            m_linesValid = true;
        }

        private static int CountBreaks(string s)
        {
            int count = 0;
            foreach (char c in s)
            {
                if (c == '\n')
                {
                    count++;
                }
            }
            return count;
        }

        internal static string NormalizeLineBreaks(string s)
        {
            return s.IndexOf('\r') < 0 ? s : s.Replace("\r\n", "\n").Replace('\r', '\n');
        }

        #endregion
    }

    /// <summary>
    /// Data of one text change.
    /// </summary>
    public class DocumentModificationEventArgs : EventArgs
    {
        public DocumentModificationEventArgs(int offset, string removedText, string insertedText, DocumentModificationType type, DocumentModificationOptions options)
        {
            Offset = offset;
            RemovedText = removedText;
            InsertedText = insertedText;
            Type = type;
            Options = options;
        }

        public int Offset { get; }
        public string RemovedText { get; }
        public string InsertedText { get; }
        public DocumentModificationType Type { get; }
        public DocumentModificationOptions Options { get; }
    }

    #region Lines and positions

    /// <summary>
    /// The lines of a document (always at least one).
    /// </summary>
    public class DocumentLineCollection : IEnumerable
    {
        private readonly Document m_document;

        internal DocumentLineCollection(Document document)
        {
            m_document = document;
        }

        /// <summary>
        /// Number of lines (at least 1).
        /// </summary>
        public int Count
        {
            get { return m_document.LineCount; }
        }

        /// <summary>
        /// The line at a 0-based index, or null outside the range.
        /// </summary>
        public DocumentLine this[int index]
        {
            get
            {
                if (index < 0 || index >= Count)
                {
                    return null;
                }
                return new DocumentLine(m_document, index, m_document.LineStart(index), m_document.LineEnd(index));
            }
        }

        /// <summary>
        /// 0-based index of the line that contains the offset.
        /// </summary>
        public int IndexOf(int offset)
        {
            return m_document.LineIndexOf(offset);
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
            {
                yield return this[i];
            }
        }
    }

    /// <summary>
    /// One line of a document (a snapshot of its offsets).
    /// </summary>
    public class DocumentLine
    {
        private readonly Document m_document;

        internal DocumentLine(Document document, int index, int startOffset, int endOffset)
        {
            m_document = document;
            Index = index;
            StartOffset = startOffset;
            EndOffset = endOffset;
        }

        /// <summary>0-based line index.</summary>
        public int Index { get; }

        /// <summary>Offset of the first character.</summary>
        public int StartOffset { get; }

        /// <summary>Offset of the end of the text (before the line break).</summary>
        public int EndOffset { get; }

        /// <summary>Length without the line break.</summary>
        public int Length
        {
            get { return EndOffset - StartOffset; }
        }

        /// <summary>The offsets of the line's text.</summary>
        public TextRange TextRange
        {
            get { return new TextRange(StartOffset, EndOffset); }
        }

        /// <summary>The line's text without the line break.</summary>
        public string Text
        {
            get { return m_document.GetSubstring(StartOffset, Length); }
        }

        /// <summary>True when the line was changed while LineModificationMarkingEnabled was on.</summary>
        public bool IsModified
        {
            get { return m_document.IsLineModified(Index); }
        }
    }

    /// <summary>
    /// A (line, character) position in a document.
    /// </summary>
    public struct DocumentPosition
    {
        /// <summary>The invalid position.</summary>
        public static readonly DocumentPosition Empty = new DocumentPosition(-1, -1);

        public DocumentPosition(int line, int character)
        {
            Line = line;
            Character = character;
        }

        /// <summary>0-based line.</summary>
        public int Line { get; }

        /// <summary>0-based character in the line.</summary>
        public int Character { get; }

        /// <summary>True for an invalid position.</summary>
        public bool IsEmpty
        {
            get { return Line < 0 || Character < 0; }
        }

        public override string ToString()
        {
            return "(" + Line + "," + Character + ")";
        }
    }

    /// <summary>
    /// A (line, character) position in a view.
    /// </summary>
    public struct EditPosition
    {
        public EditPosition(int line, int character)
        {
            Line = line;
            Character = character;
        }

        /// <summary>0-based line.</summary>
        public int Line { get; }

        /// <summary>0-based character.</summary>
        public int Character { get; }

        private static int Compare(EditPosition a, EditPosition b)
        {
            return a.Line != b.Line ? a.Line.CompareTo(b.Line) : a.Character.CompareTo(b.Character);
        }

        public static bool operator >(EditPosition a, EditPosition b)
        {
            return Compare(a, b) > 0;
        }

        public static bool operator <(EditPosition a, EditPosition b)
        {
            return Compare(a, b) < 0;
        }
    }

    /// <summary>
    /// A range of offsets; Start may lie after End.
    /// </summary>
    public struct TextRange
    {
        public TextRange(int startOffset, int endOffset)
        {
            StartOffset = startOffset;
            EndOffset = endOffset;
        }

        public TextRange(int offset)
            : this(offset, offset)
        {
        }

        public int StartOffset { get; }
        public int EndOffset { get; }

        /// <summary>The lower end.</summary>
        public int FirstOffset
        {
            get { return Math.Min(StartOffset, EndOffset); }
        }

        /// <summary>The upper end.</summary>
        public int LastOffset
        {
            get { return Math.Max(StartOffset, EndOffset); }
        }

        public int Length
        {
            get { return LastOffset - FirstOffset; }
        }

        public bool Contains(int offset)
        {
            return offset >= FirstOffset && offset < LastOffset;
        }

        public override string ToString()
        {
            return "[" + StartOffset + "-" + EndOffset + "]";
        }
    }

    #endregion

    #region Tokens

    /// <summary>
    /// A style the editor paints tokens in.
    /// </summary>
    public interface ITokenHighlightingStyle
    {
        /// <summary>The colour of the text.</summary>
        Color ForeColor { get; }
    }

    /// <summary>
    /// A lexer token.
    /// </summary>
    public interface IToken
    {
        /// <summary>The style the token is painted in; null paints it in the editor's ForeColor.</summary>
        ITokenHighlightingStyle HighlightingStyle { get; }
        /// <summary>Token key set by the lexer, e.g. "Whitespace".</summary>
        string Key { get; }
        /// <summary>Numeric token ID of the lexer.</summary>
        int ID { get; }
        int StartOffset { get; }
        /// <summary>Offset just past the token.</summary>
        int EndOffset { get; }
    }

    /// <summary>
    /// A plain token (used by the default scanner and open to languages).
    /// </summary>
    public class Token : IToken
    {
        public Token(string key, int id, int startOffset, int endOffset)
        {
            Key = key;
            ID = id;
            StartOffset = startOffset;
            EndOffset = endOffset;
        }

        public ITokenHighlightingStyle HighlightingStyle { get; set; }
        public string Key { get; }
        public int ID { get; }
        public int StartOffset { get; }
        public int EndOffset { get; }
    }

    /// <summary>
    /// Token access of a document; the language scans, plain text uses character classes.
    /// </summary>
    public class TokenCollection
    {
        private readonly Document m_document;

        internal TokenCollection(Document document)
        {
            m_document = document;
        }

        /// <summary>
        /// The token that contains the offset (the last one at the end), or null for empty text.
        /// </summary>
        public IToken GetTokenAtOffset(int offset)
        {
            if (m_document.Length == 0)
            {
                return null;
            }
            offset = Math.Max(0, Math.Min(offset, m_document.Length - 1));
            SyntaxLanguage language = m_document.Language;
            return language != null ? language.GetTokenAtOffset(m_document, offset) : SyntaxLanguage.ScanToken(m_document.Text, offset);
        }
    }

    /// <summary>
    /// Reads tokens from a position.
    /// </summary>
    public class TextStream
    {
        private readonly Document m_document;

        internal TextStream(Document document, int offset)
        {
            m_document = document;
            Offset = document.Clamp(offset);
        }

        /// <summary>The current offset.</summary>
        public int Offset { get; private set; }

        /// <summary>The token at the current offset, or null.</summary>
        public IToken Token
        {
            get { return m_document.Tokens.GetTokenAtOffset(Offset); }
        }

        /// <summary>Moves to the start of the current token.</summary>
        public void GoToCurrentTokenStart()
        {
            IToken token = Token;
            if (token != null)
            {
                Offset = token.StartOffset;
            }
        }
    }

    /// <summary>
    /// Base of a language. The stand-in scans plain tokens; derived languages may scan their own.
    /// </summary>
    public class SyntaxLanguage
    {
        public SyntaxLanguage()
            : this("PlainText")
        {
        }

        public SyntaxLanguage(string key)
        {
            Key = key;
        }

        /// <summary>The language key.</summary>
        public string Key { get; set; }

        /// <summary>The line-comment token used by CommentLines/UncommentLines, or null.</summary>
        public virtual string LineCommentDelimiter { get; set; }

        /// <summary>
        /// The token that contains the offset (offset is inside the text).
        /// </summary>
        public virtual IToken GetTokenAtOffset(Document document, int offset)
        {
            return ScanToken(document.Text, offset);
        }

        /// <summary>
        /// Fills document.Outlining.RootNode with the language's folding nodes; called after each
        /// change while Outlining.Mode is Automatic.
        /// </summary>
        public virtual void UpdateOutlining(Document document)
        {
        }

        /// <summary>
        /// Parses the document; the result becomes Document.SemanticParseData (null: nothing).
        /// Called after each change while SemanticParsingEnabled is on.
        /// </summary>
        public virtual object SemanticParse(Document document)
        {
            return null;
        }

        /// <summary>
        /// Word completion at the caret (IntelliPromptCompleteWordCommand): the language fills
        /// syntaxEditor.IntelliPrompt.MemberList.Items and calls its CompleteWord.
        /// </summary>
        public virtual void IntelliPromptCompleteWord(SyntaxEditor syntaxEditor)
        {
        }

        /// <summary>
        /// Parameter info at the caret (ShowIntelliPromptParameterInfoCommand).
        /// </summary>
        public virtual void IntelliPromptParameterInfo(SyntaxEditor syntaxEditor)
        {
        }

        /// <summary>
        /// Quick info for the offset the mouse rests on: the language calls
        /// syntaxEditor.IntelliPrompt.QuickInfo.Show when it has a text.
        /// </summary>
        public virtual void IntelliPromptQuickInfo(SyntaxEditor syntaxEditor, int offset)
        {
        }

        /// <summary>
        /// The indentation that follows a line break typed at the caret (Enter, InsertLineBreakCommand),
        /// asked before the break replaces the selection; "" for none.
        /// </summary>
        public virtual string GetLineBreakIndent(SyntaxEditor syntaxEditor)
        {
            return "";
        }

        /// <summary>
        /// Called after a printable character was typed into the editor.
        /// </summary>
        public virtual void CharacterTyped(SyntaxEditor syntaxEditor, char character)
        {
        }

        /// <summary>
        /// Character-class scan: "Whitespace", "LineTerminator", "Identifier" or "Punctuation".
        /// </summary>
        internal static IToken ScanToken(string text, int offset)
        {
            int kind = CharKind(text[offset]);
            if (kind == 3 || kind == 2)
            {
                return new Token(kind == 3 ? "LineTerminator" : "Punctuation", 0, offset, offset + 1);
            }
            int start = offset;
            int end = offset + 1;
            while (start > 0 && CharKind(text[start - 1]) == kind)
            {
                start--;
            }
            while (end < text.Length && CharKind(text[end]) == kind)
            {
                end++;
            }
            return new Token(kind == 0 ? "Whitespace" : "Identifier", 0, start, end);
        }

        /// <summary>0 blank, 1 word, 2 other, 3 line break.</summary>
        internal static int CharKind(char c)
        {
            if (c == '\n')
            {
                return 3;
            }
            if (c == ' ' || c == '\t')
            {
                return 0;
            }
            return char.IsLetterOrDigit(c) || c == '_' ? 1 : 2;
        }
    }

    #endregion

    #region Undo

    /// <summary>
    /// The undo history of a document: one step per edit, or per group of edits.
    /// </summary>
    public class UndoRedo
    {
        private sealed class Step
        {
            public int Offset;
            public string Removed;
            public string Inserted;
        }

        private readonly Document m_document;
        private readonly Stack<List<Step>> m_undo = new Stack<List<Step>>();
        private readonly Stack<List<Step>> m_redo = new Stack<List<Step>>();
        private int m_groupDepth;
        private List<Step> m_group;

        internal UndoRedo(Document document)
        {
            m_document = document;
        }

        public bool CanUndo
        {
            get { return m_undo.Count > 0; }
        }

        public bool CanRedo
        {
            get { return m_redo.Count > 0; }
        }

        /// <summary>Undoes one step.</summary>
        public void Undo()
        {
            if (m_undo.Count > 0 && !m_document.ReadOnly)
            {
                List<Step> steps = m_undo.Pop();
                for (int i = steps.Count - 1; i >= 0; i--)
                {
                    m_document.ReplaceText(steps[i].Offset, steps[i].Inserted.Length, steps[i].Removed, DocumentModificationType.Undo, DocumentModificationOptions.None, false, false);
                }
                m_redo.Push(steps);
            }
        }

        /// <summary>Redoes one step.</summary>
        public void Redo()
        {
            if (m_redo.Count > 0 && !m_document.ReadOnly)
            {
                List<Step> steps = m_redo.Pop();
                foreach (Step step in steps)
                {
                    m_document.ReplaceText(step.Offset, step.Removed.Length, step.Inserted, DocumentModificationType.Redo, DocumentModificationOptions.None, false, false);
                }
                m_undo.Push(steps);
            }
        }

        /// <summary>Empties both stacks.</summary>
        public void Clear()
        {
            m_undo.Clear();
            m_redo.Clear();
            m_group = null;
        }

        /// <summary>Starts a group: the edits up to the matching EndGroup undo as one step.</summary>
        internal void BeginGroup()
        {
            if (m_groupDepth++ == 0)
            {
                m_group = null;
            }
        }

        internal void EndGroup()
        {
            m_groupDepth = Math.Max(0, m_groupDepth - 1);
        }

        internal void Record(int offset, string removed, string inserted, DocumentModificationType type)
        {
            Step step = new Step { Offset = offset, Removed = removed, Inserted = inserted };
            if (m_groupDepth > 0 && m_group != null)
            {
                m_group.Add(step);
            }
            else
            {
                m_group = new List<Step> { step };
                m_undo.Push(m_group);
            }
            m_redo.Clear();
        }
    }

    #endregion

    #region Outlining

    /// <summary>
    /// The folding state of a document.
    /// </summary>
    public class OutliningManager
    {
        private readonly Document m_document;
        private OutliningMode m_mode;

        internal OutliningManager(Document document)
        {
            m_document = document;
            RootNode = new OutliningNode(0, int.MaxValue);
            RootNode.m_manager = this;
        }

        /// <summary>The folding mode; switching to Automatic lets the language fold the text. None shows all lines.</summary>
        public OutliningMode Mode
        {
            get { return m_mode; }
            set
            {
                m_mode = value;
                if (value == OutliningMode.Automatic)
                {
                    m_document.UpdateLanguageServices();
                }
                m_document.OnViewChanged();
            }
        }

        /// <summary>The root of the folding tree (covers the whole document).</summary>
        public OutliningNode RootNode { get; }

        internal void AdjustForEdit(int offset, int removedLength, int insertedLength)
        {
            RootNode.AdjustForEdit(offset, removedLength, insertedLength);
        }

        internal void OnChanged()
        {
            m_document.OnViewChanged();
        }

        /// <summary>
        /// The document lines shown, in order: a collapsed node shows its first line and hides the rest.
        /// </summary>
        internal List<int> VisibleLines()
        {
            int count = m_document.Lines.Count;
            bool[] hidden = new bool[count];
            if (m_mode != OutliningMode.None)
            {
                Hide(RootNode, hidden);
            }
            List<int> lines = new List<int>(count);
            for (int i = 0; i < count; i++)
            {
                if (!hidden[i])
                {
                    lines.Add(i);
                }
            }
            return lines;
        }

        /// <summary>Expands the collapsed nodes that hide the line of the offset.</summary>
        internal void ExpandToShow(int offset)
        {
            ExpandToShow(RootNode, m_document.Lines.IndexOf(offset));
        }

        private void Hide(OutliningNode node, bool[] hidden)
        {
            foreach (OutliningNode child in node)
            {
                if (child.Expanded)
                {
                    Hide(child, hidden);
                    continue;
                }
                int last = m_document.Lines.IndexOf(child.EndOffset);
                for (int i = m_document.Lines.IndexOf(child.StartOffset) + 1; i <= last; i++)
                {
                    hidden[i] = true;
                }
            }
        }

        private void ExpandToShow(OutliningNode node, int line)
        {
            foreach (OutliningNode child in node)
            {
                if (line > m_document.Lines.IndexOf(child.StartOffset) && line <= m_document.Lines.IndexOf(child.EndOffset))
                {
                    child.Expanded = true;
                    ExpandToShow(child, line);
                }
            }
        }
    }

    /// <summary>
    /// A foldable range; a collapsed node shows only its first line.
    /// </summary>
    public class OutliningNode : IEnumerable
    {
        private readonly List<OutliningNode> m_children = new List<OutliningNode>();
        private bool m_expanded = true;
        internal OutliningManager m_manager;

        public OutliningNode(int startOffset, int endOffset)
        {
            StartOffset = startOffset;
            EndOffset = endOffset;
        }

        public int StartOffset { get; private set; }
        public int EndOffset { get; private set; }
        public OutliningNode ParentNode { get; private set; }

        /// <summary>Expanded or collapsed; a change repaints the editors of the document.</summary>
        public bool Expanded
        {
            get { return m_expanded; }
            set
            {
                if (m_expanded != value)
                {
                    m_expanded = value;
                    OnChanged();
                }
            }
        }

        public int Count
        {
            get { return m_children.Count; }
        }

        public OutliningNode this[int index]
        {
            get { return m_children[index]; }
        }

        /// <summary>Adds a child node.</summary>
        public void Add(OutliningNode node)
        {
            if (node != null)
            {
                node.ParentNode = this;
                m_children.Add(node);
                OnChanged();
            }
        }

        /// <summary>Removes all child nodes.</summary>
        public void Clear()
        {
            m_children.Clear();
            OnChanged();
        }

        /// <summary>Collapses all descendants.</summary>
        public void CollapseDescendants()
        {
            SetDescendants(false);
        }

        /// <summary>Expands all descendants.</summary>
        public void ExpandDescendants()
        {
            SetDescendants(true);
        }

        /// <summary>Toggles collapsed or expanded.</summary>
        public void ToggleExpansion()
        {
            Expanded = !Expanded;
        }

        /// <summary>
        /// The innermost descendant that contains the offset, or null.
        /// </summary>
        public OutliningNode FindNodeRecursive(int offset)
        {
            foreach (OutliningNode child in m_children)
            {
                if (offset >= child.StartOffset && offset <= child.EndOffset)
                {
                    return child.FindNodeRecursive(offset) ?? child;
                }
            }
            return null;
        }

        public IEnumerator GetEnumerator()
        {
            return m_children.GetEnumerator();
        }

        private void SetDescendants(bool expanded)
        {
            foreach (OutliningNode child in m_children)
            {
                child.Expanded = expanded;
                child.SetDescendants(expanded);
            }
        }

        internal void AdjustForEdit(int offset, int removedLength, int insertedLength)
        {
            StartOffset = Shift(StartOffset, offset, removedLength, insertedLength);
            if (EndOffset != int.MaxValue)
            {
                EndOffset = Shift(EndOffset, offset, removedLength, insertedLength);
            }
            foreach (OutliningNode child in m_children)
            {
                child.AdjustForEdit(offset, removedLength, insertedLength);
            }
        }

        private void OnChanged()
        {
            OutliningNode root = this;
            while (root.ParentNode != null)
            {
                root = root.ParentNode;
            }
            root.m_manager?.OnChanged();
        }

        internal static int Shift(int position, int offset, int removedLength, int insertedLength)
        {
            if (position >= offset + removedLength)
            {
                return position - removedLength + insertedLength;
            }
            return position > offset ? offset : position;
        }
    }

    #endregion
}
