/*
 * Turns VBScript text into a parse tree, syntax errors and fold regions in one pass over its
 * tokens. Parse tokenizes the text, and Statements cuts the tokens into statements at line
 * terminators and colons. Statement then dispatches each statement on its first word after the
 * modifiers. Block openers push onto a stack that Close and Unclosed pop; popping sets a member's
 * ranges and hands the block's folds to the enclosing block or to the top-level list. Declarations
 * and members attach to the innermost open member, or to the compilation unit when none is open.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ActiproSoftware.SyntaxEditor;
using LangAddOn.VBSAddOn.Ast;

namespace LangAddOn.VBSAddOn
{
    /// <summary>
    /// A foldable block: from its first statement to the end of its closing statement.
    /// </summary>
    internal class VBSFold
    {
        /// <summary>
        /// Set by Close to the start of the block's opening statement and the end of its closing
        /// statement; Children holds the folds closed while this block was open.
        /// </summary>
        public int StartOffset;
        public int EndOffset;
        public List<VBSFold> Children = new List<VBSFold>();
    }

    /// <summary>
    /// The tokens, the parse tree and the foldable blocks of one text.
    /// </summary>
    internal class VBSParseResult
    {
        public string Text;
        public List<IToken> Tokens;
        /// <summary>
        /// Holds the members, declarations and include directives, and the syntax errors sorted by
        /// offset.
        /// </summary>
        public VBSCompilationUnit CompilationUnit;
        /// <summary>
        /// Top-level folds only; nested folds sit in the Children of their enclosing fold.
        /// </summary>
        public List<VBSFold> Folds;
    }

    /// <summary>
    /// Parses VBScript statement by statement: members with their declarations, the block
    /// statements for folding, include directives and the errors of blocks that do not close.
    /// </summary>
    internal class VBSParser
    {
        /// <summary>
        /// A script include directive is a comment of its own:  '#include "name"[, scope]
        /// </summary>
        private static readonly Regex sg_Include = new Regex("^'\\s*#include\\s+\"([^\"]+)\"\\s*(?:,\\s*(\\w+))?", RegexOptions.IgnoreCase);

        /// <summary>
        /// The statement that closes each block kind.
        /// </summary>
        private static readonly Dictionary<string, string> sg_Closers = new Dictionary<string, string>
        {
            { "Sub", "End Sub" }, { "Function", "End Function" }, { "Property", "End Property" }, { "Class", "End Class" },
            { "If", "End If" }, { "Select", "End Select" }, { "With", "End With" }, { "For", "Next" }, { "Do", "Loop" }, { "While", "Wend" },
        };

        /// <summary>
        /// One open block on the parser's stack: StartOffset and EndOffset span its opening
        /// statement, Member is set only for Sub, Function, Property and Class blocks, and Folds
        /// gathers the folds closed inside it until it is popped.
        /// </summary>
        private class Block
        {
            public string Kind;
            public int StartOffset;
            public int EndOffset;
            public VBSMember Member;
            public List<VBSFold> Folds = new List<VBSFold>();
        }

        private readonly string m_Text;
        private readonly VBSCompilationUnit m_Unit;
        /// <summary>
        /// Innermost open block last; Owner, Close and StartMember search it from the end.
        /// </summary>
        private readonly List<Block> m_Stack = new List<Block>();
        /// <summary>
        /// Folds of blocks closed while no other block was open around them.
        /// </summary>
        private readonly List<VBSFold> m_Folds = new List<VBSFold>();
        /// <summary>
        /// Gathered in the order they are found, not by offset; Parse sorts them before adding them
        /// to the unit.
        /// </summary>
        private readonly List<VBSSyntaxError> m_Errors = new List<VBSSyntaxError>();
        /// <summary>
        /// End offset of the last non-empty statement; a member that never closes ends its text
        /// range here.
        /// </summary>
        private int m_nLastEnd;

        private VBSParser(string text)
        {
            m_Text = text;
            m_Unit = new VBSCompilationUnit(new TextRange(0, text.Length));
        }

        public static VBSParseResult Parse(string text)
        {
            List<IToken> tokens = VBSToken.Tokenize(text);
            VBSParser parser = Statements(text, tokens);
            // Each block still open at the end of the text is reported and given its ranges,
            // innermost first.
            while (parser.m_Stack.Count > 0)
            {
                parser.Unclosed();
            }
            // Unclosed blocks are reported after the statements inside them, so the errors are
            // sorted by start offset here.
            foreach (VBSSyntaxError error in parser.m_Errors.OrderBy(e => e.TextRange.StartOffset))
            {
                parser.m_Unit.SyntaxErrors.Add(error);
            }
            return new VBSParseResult { Text = text, Tokens = tokens, CompilationUnit = parser.m_Unit, Folds = parser.m_Folds };
        }

        /// <summary>
        /// True when the text leaves a block open at its end, as a line with the start of a block
        /// that the parse folds does before its closing statement is written.
        /// </summary>
        public static bool OpensBlock(string text)
        {
            // The open blocks are not popped here, so no unclosed-block errors are made: "If x
            // Then" leaves an If open and gives true, while "If x Then y = 1" gives false.
            return Statements(text, VBSToken.Tokenize(text)).m_Stack.Count > 0;
        }

        /// <summary>
        /// Runs the statements of the tokens; the blocks still open are left on the stack.
        /// </summary>
        private static VBSParser Statements(string text, List<IToken> tokens)
        {
            VBSParser parser = new VBSParser(text);
            List<IToken> statement = new List<IToken>();
            foreach (IToken token in tokens)
            {
                // A comment is never part of a statement; the line terminator after it ends the
                // statement.
                if (token.ID == VBSToken.Comment)
                {
                    parser.Include(token);
                }
                else if (token.ID == VBSToken.LineTerminator || token.ID == VBSToken.Punctuation && text[token.StartOffset] == ':')
                {
                    // A colon ends a statement just as a line break does, so "Dim a: Dim b" is two
                    // statements.
                    parser.Statement(statement);
                    statement.Clear();
                }
                else if (token.ID != VBSToken.Whitespace && token.ID != VBSToken.LineContinuation)
                {
                    if (token.Key == VBSToken.UnterminatedStringKey || token.ID == VBSToken.Invalid)
                    {
                        // The bad token still joins the statement, so the statement is handled as
                        // written.
                        parser.Error(token.StartOffset, token.EndOffset, token.ID == VBSToken.Invalid ? "Invalid character" : "Unterminated string constant");
                    }
                    statement.Add(token);
                }
            }
            // The last statement may have no line terminator after it.
            parser.Statement(statement);
            return parser;
        }

        #region Statements
        /// <summary>
        /// One statement: its tokens without blanks, comments and line continuations. Leading
        /// Public, Private and Default are skipped; after them a plain name declares variables.
        /// </summary>
        private void Statement(List<IToken> s)
        {
            if (s.Count == 0)
            {
                return;
            }
            int start = s[0].StartOffset;
            int end = s[s.Count - 1].EndOffset;
            int i = 0;
            // Skips every leading modifier, so "Public Default Function F" is handled as a
            // Function.
            while (i < s.Count && VBSToken.IsModifier(s[i].ID))
            {
                i++;
            }
            string word = Word(s, i);
            switch (word)
            {
                case "Sub":
                case "Function":
                case "Property":
                case "Class":
                    StartMember(s, i, word, start, end);
                    break;
                case "Dim":
                case "Const":
                    Declare(s, i + 1, word == "Dim" ? VBSNodeType.VariableDeclaration : VBSNodeType.ConstantDeclaration);
                    break;
                case "If":
                    // Then is searched for anywhere in the statement, but a block opens only when
                    // Then is the last token, so "If a Then b = 1" is a one-line If that needs no
                    // End If.
                    int then = s.FindIndex(t => Word(t) == "Then");
                    if (then < 0)
                    {
                        Error(start, end, "Expected 'Then'");
                    }
                    else if (then == s.Count - 1)
                    {
                        Open(word, start, end, null);
                    }
                    break;
                case "ElseIf":
                case "Else":
                case "Case":
                    // Only the innermost block is checked, so an Else inside a For that sits
                    // inside an If is reported.
                    string opener = word == "Case" ? "Select" : "If";
                    if (m_Stack.Count == 0 || m_Stack[m_Stack.Count - 1].Kind != opener)
                    {
                        Error(start, end, "'" + word + "' without '" + opener + "'");
                    }
                    break;
                case "For":
                case "Do":
                case "While":
                case "Select":
                case "With":
                    Open(word, start, end, null);
                    break;
                case "Next":
                    Close("For", start, end);
                    break;
                case "Loop":
                    Close("Do", start, end);
                    break;
                case "Wend":
                    Close("While", start, end);
                    break;
                case "End":
                    // Only kinds whose closer begins with End qualify: "End Sub" closes a Sub,
                    // while "End For" or a bare "End" gives the error.
                    string kind = Word(s, i + 1);
                    if (kind != null && sg_Closers.TryGetValue(kind, out string closer) && closer.StartsWith("End"))
                    {
                        Close(kind, start, end);
                    }
                    else
                    {
                        Error(start, end, "Expected a block name after 'End'");
                    }
                    break;
                default:
                    // A plain name counts as a declaration only after a modifier, as in "Private
                    // a, b", which declares a and b; a line such as "a = 1" declares nothing.
                    if (i > 0 && i < s.Count && s[i].ID == VBSToken.Identifier)
                    {
                        Declare(s, i, VBSNodeType.VariableDeclaration);
                    }
                    break;
            }
            m_nLastEnd = end;
        }

        /// <summary>
        /// A member starts at the script level or in a class, so the blocks still open around it
        /// are reported unclosed.
        /// </summary>
        private void StartMember(List<IToken> s, int i, string kind, int start, int end)
        {
            // A Class pops every open block, so classes never nest; any other member pops blocks
            // only until a Class is on top, so a Sub inside a Class stays its member.
            while (m_Stack.Count > 0 && (kind == "Class" || m_Stack[m_Stack.Count - 1].Kind != "Class"))
            {
                Unclosed();
            }
            // In VBScript, Property is followed by Get, Let or Set before its name.
            int n = kind == "Property" ? i + 2 : i + 1;
            Identifier name = n < s.Count && s[n].ID == VBSToken.Identifier ? Ident(s[n]) : null;
            if (name == null)
            {
                Error(start, end, "Expected name");
                // An empty name placed at the statement's end keeps the member in the tree.
                name = new Identifier("", new TextRange(end));
            }
            VBSNodeType type = kind == "Sub" ? VBSNodeType.SubMember : kind == "Function" ? VBSNodeType.FunctionMember
                : kind == "Property" ? VBSNodeType.PropertyMember : VBSNodeType.ClassMember;
            // Parameters are read at bracket level 1, inside the header's parentheses; a class has
            // none.
            VBSMember member = new VBSMember(type, name, kind == "Class" ? new List<Identifier>() : Names(s, n + 1, 1));
            // Owner is taken after the pops above, so the member goes to the enclosing class or to
            // the unit.
            Owner().AddChild(member);
            Open(kind, start, end, member);
        }

        private void Declare(List<IToken> s, int i, VBSNodeType type)
        {
            AstNode owner = Owner();
            foreach (Identifier name in Names(s, i, 0))
            {
                owner.AddChild(new VBSDeclaration(type, name));
            }
        }

        /// <summary>
        /// The identifiers that start each comma-separated item at the bracket level: 0 for the
        /// names of a declaration, 1 for the parameters of a member header.
        /// </summary>
        private List<Identifier> Names(List<IToken> s, int i, int level)
        {
            List<Identifier> names = new List<Identifier>();
            // At level 0 the first name is taken at once, at level 1 only after the opening
            // bracket. For "Dim a(3), b" the names are a and b: the bracket raises the depth and
            // stops expecting, and the comma back at depth 0 expects again. For "F(x, y(), z)" the
            // parameters are x, y and z.
            bool expect = level == 0;
            int depth = 0;
            for (; i < s.Count; i++)
            {
                char c = m_Text[s[i].StartOffset];
                if (s[i].ID == VBSToken.Punctuation && (c == '(' || c == ')' || c == ','))
                {
                    depth += c == '(' ? 1 : c == ')' ? -1 : 0;
                    // Only a comma or an opening bracket that lands on the wanted level starts a
                    // new item; a closing bracket never does.
                    expect = depth == level && c != ')';
                }
                else if (expect && depth == level && s[i].ID == VBSToken.Identifier)
                {
                    names.Add(Ident(s[i]));
                    expect = false;
                }
            }
            return names;
        }

        private void Include(IToken comment)
        {
            // The pattern is anchored, so the directive must begin the comment's text.
            Match match = sg_Include.Match(m_Text.Substring(comment.StartOffset, comment.EndOffset - comment.StartOffset));
            if (match.Success)
            {
                Group scope = match.Groups[2];
                // Group offsets are relative to the comment, so the comment's start is added to
                // turn them into text offsets.
                m_Unit.ScriptIncludeDirective.AddChild(new VBSScriptIncludeDirective(Ident(match.Groups[1], comment.StartOffset),
                    scope.Success ? Ident(scope, comment.StartOffset) : null, new TextRange(comment.StartOffset, comment.EndOffset)));
            }
        }
        #endregion

        #region Blocks
        private void Open(string kind, int start, int end, VBSMember member)
        {
            m_Stack.Add(new Block { Kind = kind, StartOffset = start, EndOffset = end, Member = member });
        }

        /// <summary>
        /// Closes the innermost open block of the kind; the blocks open inside it are unclosed.
        /// The search stops at a member for the inner blocks and at a class for its members.
        /// </summary>
        private void Close(string kind, int start, int end)
        {
            bool memberKind = kind == "Sub" || kind == "Function" || kind == "Property";
            int k = m_Stack.Count - 1;
            // Walks down to a block of the kind but stops early: an inner block's closer stops at
            // the first member block, and End Sub, End Function or End Property stops at a Class
            // block, while End Class never stops early. So "End If" cannot close an If opened
            // outside the current Sub.
            while (k >= 0 && m_Stack[k].Kind != kind && !(m_Stack[k].Member != null && kind != "Class" && (!memberKind || m_Stack[k].Kind == "Class")))
            {
                k--;
            }
            // When the search stops at another block or runs out, only the closer is reported,
            // e.g. "'Next' without 'For'", and the stack is left as it is.
            if (k < 0 || m_Stack[k].Kind != kind)
            {
                Error(start, end, "'" + sg_Closers[kind] + "' without '" + kind + "'");
                return;
            }
            // Blocks opened after the matched one that are still open are reported as unclosed
            // first.
            while (m_Stack.Count - 1 > k)
            {
                Unclosed();
            }
            Block block = Pop();
            // A fold is made only when a line break lies between the block's start and the
            // closer's end, so "With o: .x = 1: End With" on one line makes none.
            if (m_Text.IndexOfAny(VBSToken.LineBreaks, block.StartOffset, end - block.StartOffset) >= 0)
            {
                // The fold takes over the block's folds as its children, then joins the enclosing
                // block's list or the top-level list.
                VBSFold fold = new VBSFold { StartOffset = block.StartOffset, EndOffset = end, Children = block.Folds };
                (m_Stack.Count > 0 ? m_Stack[m_Stack.Count - 1].Folds : m_Folds).Add(fold);
            }
            SetRanges(block, start, end);
        }

        /// <summary>
        /// Reports the innermost open block as not closed; its folds move to the enclosing block.
        /// </summary>
        private void Unclosed()
        {
            Block block = Pop();
            // The error covers the opening statement, as in "'If' without 'End If'".
            Error(block.StartOffset, block.EndOffset, "'" + block.Kind + "' without '" + sg_Closers[block.Kind] + "'");
            (m_Stack.Count > 0 ? m_Stack[m_Stack.Count - 1].Folds : m_Folds).AddRange(block.Folds);
            SetRanges(block, -1, m_nLastEnd);
        }

        private Block Pop()
        {
            Block block = m_Stack[m_Stack.Count - 1];
            m_Stack.RemoveAt(m_Stack.Count - 1);
            return block;
        }

        /// <summary>
        /// The line ranges of a member; endStart is -1 when it has no End statement.
        /// </summary>
        private void SetRanges(Block block, int endStart, int end)
        {
            VBSMember member = block.Member;
            if (member == null)
            {
                return;
            }
            // The header range is widened to whole lines, and so is the end range when an End
            // statement exists.
            member.HeaderRange = new TextRange(LineStart(block.StartOffset), VBSToken.LineEnd(m_Text, block.EndOffset));
            // Without an End statement, the end range is empty at end, which is the last
            // statement's end.
            member.EndRange = endStart < 0 ? new TextRange(end) : new TextRange(LineStart(endStart), VBSToken.LineEnd(m_Text, end));
            member.TextRange = new TextRange(member.HeaderRange.StartOffset, endStart < 0 ? end : member.EndRange.EndOffset);
            // The body starts on the line after the header, but never after the start of the end
            // range.
            int bodyStart = System.Math.Min(VBSToken.NextLine(m_Text, member.HeaderRange.EndOffset), member.EndRange.StartOffset);
            int bodyEnd = member.EndRange.StartOffset;
            if (endStart >= 0 && bodyEnd > bodyStart)
            {
                // Drops the line break before the End line, counting CRLF as two characters. For
                // "Sub A\r\nx\r\nEnd Sub" the end range starts at 10 and the characters at 9 and 8
                // are \n and \r, so a body starting at 7 ends at 8.
                bodyEnd -= m_Text[bodyEnd - 1] == '\n' && bodyEnd - 2 >= bodyStart && m_Text[bodyEnd - 2] == '\r' ? 2 : 1;
            }
            // Max keeps the range from having a negative length when the body is empty.
            member.BodyRange = new TextRange(bodyStart, System.Math.Max(bodyStart, bodyEnd));
        }
        #endregion

        #region Helpers
        /// <summary>
        /// The innermost open member, which owns the declarations, or the compilation unit.
        /// </summary>
        private AstNode Owner()
        {
            // Class blocks count as well, so a Dim directly inside a class belongs to the class.
            Block block = m_Stack.LastOrDefault(b => b.Member != null);
            return block == null ? (AstNode)m_Unit : block.Member;
        }

        private void Error(int start, int end, string message)
        {
            m_Errors.Add(new VBSSyntaxError(new TextRange(start, end), message));
        }

        private int LineStart(int offset)
        {
            // LastIndexOfAny gives -1 when no line break comes before, so any offset on the first
            // line maps to 0.
            return offset == 0 ? 0 : m_Text.LastIndexOfAny(VBSToken.LineBreaks, offset - 1) + 1;
        }

        private Identifier Ident(IToken token)
        {
            return new Identifier(m_Text.Substring(token.StartOffset, token.EndOffset - token.StartOffset), new TextRange(token.StartOffset, token.EndOffset));
        }

        private static Identifier Ident(Group group, int offset)
        {
            return new Identifier(group.Value, new TextRange(offset + group.Index, offset + group.Index + group.Length));
        }

        private static string Word(IToken token)
        {
            return VBSToken.WordOf(token.ID);
        }

        private static string Word(List<IToken> s, int i)
        {
            // Null past the end, so a bare "End" or a statement of modifiers alone matches no
            // case.
            return i < s.Count ? Word(s[i]) : null;
        }
        #endregion
    }
}
