using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ActiproSoftware.SyntaxEditor;
using LangAddOn.VBSAddOn;
using LangAddOn.VBSAddOn.Ast;
using TabbedSyntaxEditor.Editor;

namespace TabbedSyntaxEditor.Languages
{
    /// <summary>
    /// ILanguageUtils over the VBScript parse of an editor's text. Global means the script level:
    /// the Subs and Functions outside classes, and a name where no enclosing member declares it
    /// (parameter, Dim, class member). Names are whole identifiers compared without case; names in
    /// strings and comments and member names after a '.' are never touched. Each method parses
    /// the current text and makes its changes as one undoable edit through the editor's view;
    /// the caret, the selection and the scroll position are kept. minLineIndex counts from 1, as
    /// the line numbers of IToDocument (ActiveRow, GetTextLine) do; 0 and 1 take every line.
    /// </summary>
    public class LanguageUtilsInt : ILanguageUtils
    {
        /// <summary>
        /// The comment the Mark... methods append to the lines of a function.
        /// </summary>
        public const string SpecialComment = "'#MARKED#";

        /// <summary>
        /// A replacement of Length characters at Offset, on the parsed text.
        /// </summary>
        private class Edit
        {
            public int Offset;
            public int Length;
            public string Text;
        }

        private readonly VbsEditor m_poEditor;
        private readonly VBSSyntaxLanguage m_poLanguage;
        private string m_sgText;
        private List<IToken> m_Tokens;
        private VBSCompilationUnit m_Unit;

        public LanguageUtilsInt(VbsEditor editor, VBSSyntaxLanguage language)
        {
            m_poEditor = editor;
            m_poLanguage = language;
        }

        #region ILanguageUtils
        /// <summary>
        /// Parses the text again and gives the result to the document, where the syntax errors
        /// are read.
        /// </summary>
        public bool ReparseDocument()
        {
            try
            {
                m_poEditor.Document.SemanticParseData = m_poLanguage.SemanticParse(m_poEditor.Document);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Renames the script-level uses of the name on lines from minLineIndex on; a
        /// member that declares the name locally keeps it. False when nothing was renamed.
        /// </summary>
        public bool RenameGlobalObject(string originalName, string newName, int minLineIndex)
        {
            Parse();
            return Rename(Occurrences(originalName, minLineIndex), newName);
        }

        public string[] GetGlobalFunctionList()
        {
            Parse();
            return GlobalFunctions().Select(m => m.Name.Text).ToArray();
        }

        public bool IsGlobalFunctionDefined(string functionName)
        {
            Parse();
            return FindFunction(functionName) != null;
        }

        /// <summary>
        /// Renames the function's definition (its header and the uses of its name inside it, such
        /// as the return value), and with FindAndRenameCallsOnFunction the calls elsewhere too; only
        /// on lines from minLineIndex on. False when it is not defined or nothing was renamed.
        /// </summary>
        public bool RenameGlobalFunction(string originalName, string newName, int minLineIndex, bool FindAndRenameCallsOnFunction)
        {
            Parse();
            VBSMember member = FindFunction(originalName);
            return member != null && Rename(Occurrences(originalName, minLineIndex)
                .Where(i => FindAndRenameCallsOnFunction || member.TextRange.Contains(m_Tokens[i].StartOffset)), newName);
        }

        /// <summary>
        /// Moves the caret to the start of the header line, scrolled to the middle of the view.
        /// </summary>
        public bool GotoGlobalFunction(string functionName)
        {
            Parse();
            VBSMember member = FindFunction(functionName);
            if (member != null)
            {
                LangAddOn.Language.LanguageUtils.GotoLine(m_poEditor, m_poEditor.Document.Lines.IndexOf(member.HeaderRange.StartOffset), true);
            }
            return member != null;
        }

        /// <summary>
        /// The header lines, the lines between header and End statement, and the End line, each
        /// without its last line break; the footer is empty when the End statement is missing.
        /// </summary>
        public bool GetGlobalFunctionInformations(string functionName, out string funcHeader, out string funcBody, out string funcFooter)
        {
            Parse();
            VBSMember member = FindFunction(functionName);
            funcHeader = member == null ? "" : Substring(member.HeaderRange);
            funcBody = member == null ? "" : Substring(member.BodyRange);
            funcFooter = member == null ? "" : Substring(member.EndRange);
            return member != null;
        }

        /// <summary>
        /// Selects the whole function, from the start of its header to the end of its End line.
        /// </summary>
        public bool SelectGlobalFunction(string functionName)
        {
            Parse();
            VBSMember member = FindFunction(functionName);
            if (member != null)
            {
                m_poEditor.SelectedView.Selection.SelectRange(member.TextRange.StartOffset, member.TextRange.Length);
            }
            return member != null;
        }

        /// <summary>
        /// Appends SpecialComment to each line of the function, header first, so that
        /// DeleteLinesWithSpecialComment removes the whole function. A line that a " _" continues
        /// is left, as it goes with the next line. False when the function is not defined.
        /// </summary>
        public bool MarkGlobalFunctionWithSpecialComment(string functionName)
        {
            return MarkGlobalFunctionListWithSpecialComment(new[] { functionName });
        }

        /// <summary>
        /// Deletes the lines of the function; its calls stay.
        /// </summary>
        public bool DeleteGlobalFunction(string functionName)
        {
            return DeleteGlobalFunctionList(new[] { functionName });
        }

        /// <summary>
        /// Marks the functions as one edit; false when one of them is not defined (the others
        /// are marked).
        /// </summary>
        public bool MarkGlobalFunctionListWithSpecialComment(string[] arrFuncNames)
        {
            Parse();
            List<Edit> edits = new List<Edit>();
            HashSet<int> marked = MarkedLines(false);
            bool bAll = true;
            foreach (string name in arrFuncNames)
            {
                VBSMember member = FindFunction(name);
                bAll &= member != null;
                int last = member == null ? -1 : LineOf(member.TextRange.EndOffset);
                for (int line = member == null ? 0 : LineOf(member.TextRange.StartOffset); line <= last; line++)
                {
                    int end = m_poEditor.Document.Lines[line].EndOffset;
                    if (!marked.Contains(line) && !IsContinued(end))
                    {
                        edits.Add(new Edit { Offset = end, Length = 0, Text = " " + SpecialComment });
                    }
                }
            }
            Apply(edits);
            return bAll;
        }

        /// <summary>
        /// Deletes the functions as one edit; false when one of them is not defined (the others
        /// are deleted).
        /// </summary>
        public bool DeleteGlobalFunctionList(string[] arrFuncNames)
        {
            Parse();
            List<Edit> edits = new List<Edit>();
            bool bAll = true;
            foreach (string name in arrFuncNames)
            {
                VBSMember member = FindFunction(name);
                bAll &= member != null;
                if (member != null)
                {
                    int start = member.TextRange.StartOffset;
                    edits.Add(new Edit { Offset = start, Length = VBSToken.NextLine(m_sgText, member.TextRange.EndOffset) - start, Text = "" });
                }
            }
            Apply(edits);
            return bAll;
        }

        /// <summary>
        /// Puts the value first in the argument list of each call: Call F(a) and x = F(a) give
        /// F(value, a), the statement F a gives F value, a, and a call without arguments (F, F())
        /// gets the value alone. Assignments to the name (the return value) are no calls.
        /// Returns the number of calls changed.
        /// </summary>
        public long AddGlobalFucntionCallsNewFirstParameter(string functionName, string parameterValue)
        {
            return AddGlobalFucntionCallsNewFirstParameterList(new string[,] { { functionName, parameterValue } });
        }

        /// <summary>
        /// Each row holds a function name and its new first parameter value; all calls change
        /// in one edit. Returns the number of calls changed.
        /// </summary>
        public long AddGlobalFucntionCallsNewFirstParameterList(string[,] arrFuncSignChanges)
        {
            Parse();
            List<Edit> edits = new List<Edit>();
            for (int row = arrFuncSignChanges.GetLowerBound(0); row <= arrFuncSignChanges.GetUpperBound(0); row++)
            {
                int col = arrFuncSignChanges.GetLowerBound(1);
                AddFirstParameter(arrFuncSignChanges[row, col], arrFuncSignChanges[row, col + 1], edits);
            }
            return Apply(edits);
        }

        /// <summary>
        /// Deletes the lines that end with SpecialComment and the lines a " _" continues into
        /// them; false when there are none.
        /// </summary>
        public bool DeleteLinesWithSpecialComment()
        {
            Parse();
            List<Edit> edits = new List<Edit>();
            foreach (int line in MarkedLines(true))
            {
                DocumentLine documentLine = m_poEditor.Document.Lines[line];
                edits.Add(new Edit { Offset = documentLine.StartOffset, Length = VBSToken.NextLine(m_sgText, documentLine.EndOffset) - documentLine.StartOffset, Text = "" });
            }
            return Apply(edits) > 0;
        }
        #endregion

        #region Parse and names
        private void Parse()
        {
            VBSParseResult result = VBSParser.Parse(m_poEditor.Document.Text);
            m_sgText = result.Text;
            m_Tokens = result.Tokens;
            m_Unit = result.CompilationUnit;
        }

        /// <summary>
        /// The Subs and Functions of the script level, in text order.
        /// </summary>
        private IEnumerable<VBSMember> GlobalFunctions()
        {
            return m_Unit.ChildNodes.OfType<VBSMember>().Where(m => m.NodeType == VBSNodeType.SubMember || m.NodeType == VBSNodeType.FunctionMember);
        }

        private VBSMember FindFunction(string name)
        {
            return GlobalFunctions().FirstOrDefault(m => Same(m.Name.Text, name));
        }

        /// <summary>
        /// The indexes of the identifier tokens that name the global item, on lines from
        /// minLineIndex on: not after a '.', not in a member that declares the name.
        /// </summary>
        private List<int> Occurrences(string name, int minLineIndex)
        {
            List<int> indexes = new List<int>();
            for (int i = 0; i < m_Tokens.Count; i++)
            {
                IToken token = m_Tokens[i];
                if (token.ID == VBSToken.Identifier && Same(TokenText(i), name) && !IsChar(Prev(i), '.')
                    && LineOf(token.StartOffset) + 1 >= minLineIndex && !IsLocal(m_Unit, token.StartOffset, name))
                {
                    indexes.Add(i);
                }
            }
            return indexes;
        }

        /// <summary>
        /// True when a member around the offset has the name as parameter, declaration or member.
        /// </summary>
        private static bool IsLocal(AstNode node, int offset, string name)
        {
            VBSMember member = node.ChildNodes.OfType<VBSMember>().FirstOrDefault(m => m.TextRange.Contains(offset));
            return member != null && (member.Parameters.Any(p => Same(p.Text, name))
                || member.ChildNodes.OfType<AstNode>().Any(n => (n is VBSDeclaration || n is VBSMember) && Same(n.DisplayText, name))
                || IsLocal(member, offset, name));
        }

        private static bool Same(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }
        #endregion

        #region Edits
        private bool Rename(IEnumerable<int> indexes, string newName)
        {
            return Apply(indexes.Select(i => new Edit { Offset = m_Tokens[i].StartOffset, Length = m_Tokens[i].EndOffset - m_Tokens[i].StartOffset, Text = newName }).ToList()) > 0;
        }

        /// <summary>
        /// Adds the edits for the calls of one function (see AddGlobalFucntionCallsNewFirstParameter).
        /// </summary>
        private void AddFirstParameter(string name, string value, List<Edit> edits)
        {
            VBSMember member = FindFunction(name);
            if (member == null)
            {
                return;
            }
            foreach (int i in Occurrences(name, 0))
            {
                IToken token = m_Tokens[i];
                int next = Next(i);
                bool bCall = IsWord(Prev(i), "Call");
                bool bStatement = !bCall && IsStatementStart(i) && !IsChar(next, '.');
                if (token.StartOffset == member.Name.TextRange.StartOffset || IsChar(next, '=') && (bStatement || IsWord(Prev(i), "Set")))
                {
                    continue;
                }
                if (IsChar(next, '(') && (!bStatement || IsChar(Next(next), ')')))
                {
                    int arg = Next(next);
                    edits.Add(new Edit { Offset = m_Tokens[next].EndOffset, Length = StartOf(arg) - m_Tokens[next].EndOffset, Text = IsChar(arg, ')') ? value : value + ", " });
                }
                else if (bStatement)
                {
                    bool bEnd = next >= m_Tokens.Count || m_Tokens[next].ID == VBSToken.LineTerminator || m_Tokens[next].ID == VBSToken.Comment || IsChar(next, ':') || IsWord(next, "Else");
                    edits.Add(new Edit { Offset = token.EndOffset, Length = bEnd ? 0 : StartOf(next) - token.EndOffset, Text = bEnd ? " " + value : " " + value + ", " });
                }
                else
                {
                    edits.Add(new Edit { Offset = token.EndOffset, Length = 0, Text = "(" + value + ")" });
                }
            }
        }

        /// <summary>
        /// Makes the edits (sorted, an overlapping one dropped) as one replacement of the range
        /// from the first to the last through the view, so that one undo takes them back.
        /// Returns the number of edits made.
        /// </summary>
        private int Apply(List<Edit> edits)
        {
            if (edits.Count == 0)
            {
                return 0;
            }
            edits.Sort((a, b) => a.Offset.CompareTo(b.Offset));
            int start = edits[0].Offset;
            int end = start;
            int last = -1;
            int count = 0;
            StringBuilder sb = new StringBuilder();
            foreach (Edit edit in edits)
            {
                if (edit.Offset >= end && edit.Offset != last)
                {
                    count++;
                    sb.Append(m_sgText, end, edit.Offset - end).Append(edit.Text);
                    end = edit.Offset + edit.Length;
                    last = edit.Offset;
                }
            }
            EditorView view = m_poEditor.SelectedView;
            int anchor = view.Selection.AnchorOffset;
            int caret = view.Selection.CaretOffset;
            int firstLine = view.FirstVisibleDisplayLineIndex;
            view.Selection.SelectRange(start, end - start);
            bool bDone = view.ReplaceSelectedText(DocumentModificationType.Default, sb.ToString(), DocumentModificationOptions.DoNotUpdateUI);
            if (bDone)
            {
                anchor = Shift(anchor, start, end, sb.Length);
                caret = Shift(caret, start, end, sb.Length);
            }
            view.Selection.SelectRange(anchor, caret - anchor);
            view.FirstVisibleDisplayLineIndex = firstLine;
            return bDone ? count : 0;
        }

        /// <summary>
        /// An offset after the range [start, end) was replaced by length characters.
        /// </summary>
        private static int Shift(int offset, int start, int end, int length)
        {
            return offset <= start ? offset : offset >= end ? offset + length - (end - start) : start;
        }

        /// <summary>
        /// The lines whose comment ends with SpecialComment, with the continued lines when asked.
        /// </summary>
        private HashSet<int> MarkedLines(bool bContinued)
        {
            HashSet<int> lines = new HashSet<int>();
            for (int i = 0; i < m_Tokens.Count; i++)
            {
                if (m_Tokens[i].ID == VBSToken.Comment && TokenText(i).TrimEnd().EndsWith(SpecialComment, StringComparison.Ordinal))
                {
                    int line = LineOf(m_Tokens[i].StartOffset);
                    lines.Add(line);
                    while (bContinued && line > 0 && IsContinued(m_poEditor.Document.Lines[line - 1].EndOffset))
                    {
                        lines.Add(--line);
                    }
                }
            }
            return lines;
        }
        #endregion

        #region Tokens
        /// <summary>
        /// True when a " _" continues the line that ends at the offset.
        /// </summary>
        private bool IsContinued(int lineEnd)
        {
            return m_Tokens.Any(t => t.ID == VBSToken.LineContinuation && t.StartOffset < lineEnd && t.EndOffset > lineEnd);
        }

        /// <summary>
        /// True after a line break, a ':', Then or Else, or at the start of the text.
        /// </summary>
        private bool IsStatementStart(int i)
        {
            int prev = Prev(i);
            return prev < 0 || m_Tokens[prev].ID == VBSToken.LineTerminator || IsChar(prev, ':') || IsWord(prev, "Then") || IsWord(prev, "Else");
        }

        /// <summary>
        /// The index of the token before, blanks and line continuations skipped, or -1.
        /// </summary>
        private int Prev(int i)
        {
            do
            {
                i--;
            }
            while (i >= 0 && (m_Tokens[i].ID == VBSToken.Whitespace || m_Tokens[i].ID == VBSToken.LineContinuation));
            return i;
        }

        /// <summary>
        /// The index of the token after, blanks and line continuations skipped, or the count.
        /// </summary>
        private int Next(int i)
        {
            do
            {
                i++;
            }
            while (i < m_Tokens.Count && (m_Tokens[i].ID == VBSToken.Whitespace || m_Tokens[i].ID == VBSToken.LineContinuation));
            return i;
        }

        private bool IsChar(int i, char c)
        {
            return i >= 0 && i < m_Tokens.Count && (m_Tokens[i].ID == VBSToken.Punctuation || m_Tokens[i].ID == VBSToken.Operator)
                && m_Tokens[i].EndOffset - m_Tokens[i].StartOffset == 1 && m_sgText[m_Tokens[i].StartOffset] == c;
        }

        private bool IsWord(int i, string word)
        {
            return i >= 0 && i < m_Tokens.Count && VBSToken.WordOf(m_Tokens[i].ID) == word;
        }

        private int StartOf(int i)
        {
            return i < m_Tokens.Count ? m_Tokens[i].StartOffset : m_sgText.Length;
        }

        private string TokenText(int i)
        {
            return m_sgText.Substring(m_Tokens[i].StartOffset, m_Tokens[i].EndOffset - m_Tokens[i].StartOffset);
        }

        private string Substring(TextRange range)
        {
            return m_sgText.Substring(range.StartOffset, range.EndOffset - range.StartOffset);
        }

        private int LineOf(int offset)
        {
            return m_poEditor.Document.Lines.IndexOf(offset);
        }
        #endregion
    }
}
