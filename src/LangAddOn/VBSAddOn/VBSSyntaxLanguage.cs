using System;
using System.Collections.Generic;
using ActiproSoftware.SyntaxEditor;
using LangAddOn.Language;
using LangAddOn.VBSAddOn.Ast;

namespace LangAddOn.VBSAddOn
{
    /// <summary>
    /// The VBScript language of one editor's document: tokens, folding, the semantic parse, word
    /// completion and quick info. The parse of the last text is kept, so the hooks that the
    /// document calls one after the other after an edit parse once.
    /// </summary>
    public class VBSSyntaxLanguage : SyntaxLanguage
    {
        private readonly VBSLanguage m_poLanguage;
        private VBSParseResult m_LastParse;

        public VBSSyntaxLanguage(VBSLanguage language)
            : base(language.Key)
        {
            m_poLanguage = language;
            LineCommentDelimiter = "'";
            IntelliPromptQuickInfoEnabled = true;
        }

        /// <summary>
        /// Quick info on the identifier under the mouse (the smart infos of the settings).
        /// </summary>
        public bool IntelliPromptQuickInfoEnabled { get; set; }

        /// <summary>
        /// The tokens of a text (see VBSToken.Tokenize).
        /// </summary>
        public static List<IToken> Tokenize(string text)
        {
            return VBSToken.Tokenize(text);
        }

        /// <summary>
        /// Parses a text into its members (Sub, Function, Property, Class with their name,
        /// parameters and line ranges), declarations, include directives and syntax errors.
        /// </summary>
        public static VBSCompilationUnit Parse(string text)
        {
            return VBSParser.Parse(text).CompilationUnit;
        }

        private VBSParseResult GetParse(Document document)
        {
            string text = document.Text;
            VBSParseResult result = m_LastParse;
            if (result == null || result.Text != text)
            {
                result = VBSParser.Parse(text);
                m_LastParse = result;
            }
            return result;
        }

        #region Smart indent
        /// <summary>
        /// The new line's indentation by the editor's SmartIndentMode: none when Off, that of the
        /// line up to the caret with Basic, and with Continuous and ActiveNextLine one level (a
        /// tab, or TabSize spaces) more after a line that opens a block.
        /// </summary>
        public override string GetLineBreakIndent(SyntaxEditor syntaxEditor)
        {
            LangAddOn.Interfaces.ILanguageSettingsInterface settings = syntaxEditor as LangAddOn.Interfaces.ILanguageSettingsInterface;
            if (settings == null || settings.SmartIndentMode == LangAddOn.Interfaces.eSmartIndentMode.Off)
            {
                return "";
            }
            Document document = syntaxEditor.Document;
            int caret = syntaxEditor.SelectedView.Selection.StartOffset;
            int lineStart = document.Lines[document.Lines.IndexOf(caret)].StartOffset;
            string line = document.GetSubstring(lineStart, caret - lineStart);
            string indent = line.Substring(0, line.Length - line.TrimStart(' ', '\t').Length);
            if (settings.SmartIndentMode != LangAddOn.Interfaces.eSmartIndentMode.Basic && VBSParser.OpensBlock(line))
            {
                indent += document.AutoConvertTabsToSpaces ? new string(' ', document.TabSize) : "\t";
            }
            return indent;
        }
        #endregion

        #region Language hooks
        /// <summary>
        /// The token with its style, looked up at each call so that a changed style or keyword
        /// list shows at the next paint.
        /// </summary>
        public override IToken GetTokenAtOffset(Document document, int offset)
        {
            List<IToken> tokens = GetParse(document).Tokens;
            int index = IndexOfToken(tokens, offset);
            if (index < 0)
            {
                return null;
            }
            Token token = (Token)tokens[index];
            token.HighlightingStyle = m_poLanguage.GetTokenHighlight(token, document.GetTokenText(token));
            return token;
        }

        /// <summary>
        /// Rebuilds the folding nodes; a node that starts on the line of a collapsed old node
        /// stays collapsed.
        /// </summary>
        public override void UpdateOutlining(Document document)
        {
            OutliningNode root = document.Outlining.RootNode;
            HashSet<int> collapsedLines = new HashSet<int>();
            CollectCollapsedLines(document, root, collapsedLines);
            root.Clear();
            AddFolds(document, root, GetParse(document).Folds, collapsedLines);
        }

        public override object SemanticParse(Document document)
        {
            return GetParse(document).CompilationUnit;
        }

        /// <summary>
        /// Completes the word before the caret (see CompleteWord).
        /// </summary>
        public override void IntelliPromptCompleteWord(SyntaxEditor syntaxEditor)
        {
            CompleteWord(syntaxEditor, false);
        }

        /// <summary>
        /// A '.' typed after a name (not in a string or comment) opens the members of the type
        /// the host answers for the name.
        /// </summary>
        public override void CharacterTyped(SyntaxEditor syntaxEditor, char character)
        {
            if (character == '.')
            {
                List<IToken> tokens = GetParse(syntaxEditor.Document).Tokens;
                if (IsDot(syntaxEditor.Document, tokens[IndexOfToken(tokens, syntaxEditor.Caret.Offset - 1)]))
                {
                    CompleteWord(syntaxEditor, true);
                }
            }
        }

        /// <summary>
        /// Completes the word before the caret. After "name." or in a call's argument list, a
        /// type the host answers (see TypeMembersBefore) narrows the list to that type's members;
        /// otherwise it offers the keywords, the auto-complete keyword lists, the type-library
        /// members and the document's identifiers, or nothing with bTypeMembersOnly.
        /// </summary>
        private void CompleteWord(SyntaxEditor syntaxEditor, bool bTypeMembersOnly)
        {
            Document document = syntaxEditor.Document;
            string text = document.Text;
            int caret = Math.Min(syntaxEditor.Caret.Offset, text.Length);
            int start = caret;
            while (start > 0 && (char.IsLetterOrDigit(text[start - 1]) || text[start - 1] == '_'))
            {
                start--;
            }
            List<IToken> tokens = GetParse(document).Tokens;
            IDictionary<string, string> members = start == 0 ? null : TypeMembersBefore(syntaxEditor, tokens, IndexOfToken(tokens, start - 1));
            SortedDictionary<string, IntelliPromptMemberListItem> items = new SortedDictionary<string, IntelliPromptMemberListItem>(StringComparer.OrdinalIgnoreCase);
            if (members != null)
            {
                foreach (KeyValuePair<string, string> member in members)
                {
                    AddItem(items, member.Key, IntelliHelper.eStyle.eFunction, member.Value);
                }
            }
            else if (bTypeMembersOnly)
            {
                return;
            }
            else
            {
                AddAllItems(items, document, tokens, start, caret);
            }
            IntelliPromptMemberList memberList = syntaxEditor.IntelliPrompt.MemberList;
            memberList.Items.Clear();
            memberList.Items.AddRange(items.Values);
            memberList.CompleteWord(start, caret - start);
        }

        /// <summary>
        /// Shows the host's tooltip for the identifier at the offset; after a '.' the token is
        /// the object expression up to the identifier, such as "obj.Item". Without a tooltip,
        /// "name.Member" shows the member's documentation from the type the host answers for name.
        /// </summary>
        public override void IntelliPromptQuickInfo(SyntaxEditor syntaxEditor, int offset)
        {
            List<IToken> tokens = GetParse(syntaxEditor.Document).Tokens;
            int index = IndexOfToken(tokens, offset);
            if (!IntelliPromptQuickInfoEnabled || index < 0 || tokens[index].ID != VBSToken.Identifier)
            {
                return;
            }
            int first = ExpressionStart(syntaxEditor.Document, tokens, index);
            TokenContext context = new TokenContext
            {
                Identifier = ExpressionText(syntaxEditor.Document, tokens, index),
                IsObjectExpression = first < index || first > 0 && IsDot(syntaxEditor.Document, tokens[first - 1]),
            };
            TextSelectionRange selection = syntaxEditor.SelectedView.Selection;
            bool hoversSelection = selection.Length > 0 && offset >= selection.StartOffset && offset < selection.EndOffset;
            string toolTip = m_poLanguage.GetToolTipTextForToken(syntaxEditor, context, hoversSelection);
            IDictionary<string, string> members = string.IsNullOrEmpty(toolTip) && first < index ? TypeMembersBefore(syntaxEditor, tokens, index - 1) : null;
            if (members != null)
            {
                members.TryGetValue(syntaxEditor.Document.GetTokenText(tokens[index]), out toolTip);
            }
            if (!string.IsNullOrEmpty(toolTip))
            {
                syntaxEditor.IntelliPrompt.QuickInfo.Show(tokens[index].StartOffset, toolTip);
            }
        }
        #endregion

        #region Helpers
        /// <summary>
        /// The index of the token that holds the offset (the last one at the end), or -1.
        /// </summary>
        private static int IndexOfToken(List<IToken> tokens, int offset)
        {
            int low = 0;
            int high = tokens.Count - 1;
            while (low < high)
            {
                int mid = (low + high + 1) / 2;
                if (tokens[mid].StartOffset <= offset)
                {
                    low = mid;
                }
                else
                {
                    high = mid - 1;
                }
            }
            return tokens.Count == 0 ? -1 : low;
        }

        private static bool IsDot(Document document, IToken token)
        {
            return token.ID == VBSToken.Punctuation && document.GetTokenText(token) == ".";
        }

        private static void AddItem(SortedDictionary<string, IntelliPromptMemberListItem> items, string text, IntelliHelper.eStyle style, string description)
        {
            if (!items.ContainsKey(text))
            {
                items.Add(text, new IntelliPromptMemberListItem(text, (int)style, description));
            }
        }

        private void AddAllItems(SortedDictionary<string, IntelliPromptMemberListItem> items, Document document, List<IToken> tokens, int start, int caret)
        {
            foreach (string keyword in VBSToken.Keywords)
            {
                AddItem(items, keyword, IntelliHelper.eStyle.eKeyword, null);
            }
            foreach (string modifier in VBSToken.Modifiers)
            {
                AddItem(items, modifier, IntelliHelper.eStyle.eKeyword, null);
            }
            foreach (KeyWordList list in m_poLanguage.KeyWordLists)
            {
                foreach (string keyword in list.AutoComplete ? list.KeyWords : new string[0])
                {
                    AddItem(items, keyword, list.Style, list.Comment);
                }
            }
            foreach (string member in m_poLanguage.TypeLibMembers)
            {
                AddItem(items, member, IntelliHelper.eStyle.eFunction, null);
            }
            foreach (IToken token in tokens)
            {
                // The word being typed is no candidate for itself.
                if (token.ID == VBSToken.Identifier && (token.StartOffset != start || start == caret))
                {
                    AddItem(items, document.GetTokenText(token), IntelliHelper.eStyle.eVariable, null);
                }
            }
        }

        /// <summary>
        /// The members of the type the host answers for the place that the token at index ends:
        /// after a '.' the object expression before it (IsKnownIdentifierType), otherwise the
        /// 0-based argument of the call whose open argument list holds it
        /// (IsKnownFunctionParamIdentifierType); null without an answer that a loaded type library
        /// knows.
        /// </summary>
        private IDictionary<string, string> TypeMembersBefore(SyntaxEditor syntaxEditor, List<IToken> tokens, int index)
        {
            Document document = syntaxEditor.Document;
            TokenDefinition definition = null;
            if (IsDot(document, tokens[index]))
            {
                if (index > 0 && tokens[index - 1].ID == VBSToken.Identifier)
                {
                    m_poLanguage.IsKnownIdentifierType(syntaxEditor, ExpressionText(document, tokens, index - 1), out definition);
                }
                return m_poLanguage.GetTypeMembers(definition);
            }
            int depth = 0;
            int argIndex = 0;
            for (int i = index; i > 0 && tokens[i].ID != VBSToken.LineTerminator; i--)
            {
                string punctuation = tokens[i].ID == VBSToken.Punctuation ? document.GetTokenText(tokens[i]) : "";
                if (punctuation == "(" && depth == 0)
                {
                    if (tokens[i - 1].ID == VBSToken.Identifier)
                    {
                        m_poLanguage.IsKnownFunctionParamIdentifierType(syntaxEditor, ExpressionText(document, tokens, i - 1), argIndex, out definition);
                    }
                    break;
                }
                depth += punctuation == ")" ? 1 : punctuation == "(" ? -1 : 0;
                argIndex += punctuation == "," && depth == 0 ? 1 : 0;
            }
            return m_poLanguage.GetTypeMembers(definition);
        }

        /// <summary>
        /// The index of the first token of the object expression (such as "a.b.c") that ends with
        /// the identifier at index.
        /// </summary>
        private static int ExpressionStart(Document document, List<IToken> tokens, int index)
        {
            int first = index;
            while (first >= 2 && IsDot(document, tokens[first - 1]) && tokens[first - 2].ID == VBSToken.Identifier)
            {
                first -= 2;
            }
            return first;
        }

        private static string ExpressionText(Document document, List<IToken> tokens, int index)
        {
            int first = ExpressionStart(document, tokens, index);
            return document.GetSubstring(tokens[first].StartOffset, tokens[index].EndOffset - tokens[first].StartOffset);
        }

        private static void CollectCollapsedLines(Document document, OutliningNode node, HashSet<int> lines)
        {
            foreach (OutliningNode child in node)
            {
                if (!child.Expanded)
                {
                    lines.Add(document.Lines.IndexOf(child.StartOffset));
                }
                CollectCollapsedLines(document, child, lines);
            }
        }

        private static void AddFolds(Document document, OutliningNode parent, List<VBSFold> folds, HashSet<int> collapsedLines)
        {
            foreach (VBSFold fold in folds)
            {
                OutliningNode node = new OutliningNode(fold.StartOffset, fold.EndOffset);
                node.Expanded = !collapsedLines.Contains(document.Lines.IndexOf(fold.StartOffset));
                parent.Add(node);
                AddFolds(document, node, fold.Children, collapsedLines);
            }
        }
        #endregion
    }
}
