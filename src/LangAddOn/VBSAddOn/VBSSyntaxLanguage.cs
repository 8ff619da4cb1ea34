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
        /// Offers the keywords, the auto-complete keyword lists, the type-library members and the
        /// document's identifiers, and completes the word before the caret.
        /// </summary>
        public override void IntelliPromptCompleteWord(SyntaxEditor syntaxEditor)
        {
            Document document = syntaxEditor.Document;
            string text = document.Text;
            int caret = Math.Min(syntaxEditor.Caret.Offset, text.Length);
            int start = caret;
            while (start > 0 && (char.IsLetterOrDigit(text[start - 1]) || text[start - 1] == '_'))
            {
                start--;
            }
            SortedDictionary<string, IntelliPromptMemberListItem> items = new SortedDictionary<string, IntelliPromptMemberListItem>(StringComparer.OrdinalIgnoreCase);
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
            foreach (IToken token in GetParse(document).Tokens)
            {
                // The word being typed is no candidate for itself.
                if (token.ID == VBSToken.Identifier && (token.StartOffset != start || start == caret))
                {
                    AddItem(items, document.GetTokenText(token), IntelliHelper.eStyle.eVariable, null);
                }
            }
            IntelliPromptMemberList memberList = syntaxEditor.IntelliPrompt.MemberList;
            memberList.Items.Clear();
            memberList.Items.AddRange(items.Values);
            memberList.CompleteWord(start, caret - start);
        }

        /// <summary>
        /// Shows the host's tooltip for the identifier at the offset; after a '.' the token is
        /// the object expression up to the identifier, such as "obj.Item".
        /// </summary>
        public override void IntelliPromptQuickInfo(SyntaxEditor syntaxEditor, int offset)
        {
            List<IToken> tokens = GetParse(syntaxEditor.Document).Tokens;
            int index = IndexOfToken(tokens, offset);
            if (!IntelliPromptQuickInfoEnabled || index < 0 || tokens[index].ID != VBSToken.Identifier)
            {
                return;
            }
            int first = index;
            while (first >= 2 && IsDot(syntaxEditor.Document, tokens[first - 1]) && tokens[first - 2].ID == VBSToken.Identifier)
            {
                first -= 2;
            }
            TokenContext context = new TokenContext
            {
                Identifier = syntaxEditor.Document.GetSubstring(tokens[first].StartOffset, tokens[index].EndOffset - tokens[first].StartOffset),
                IsObjectExpression = first < index || first > 0 && IsDot(syntaxEditor.Document, tokens[first - 1]),
            };
            TextSelectionRange selection = syntaxEditor.SelectedView.Selection;
            bool hoversSelection = selection.Length > 0 && offset >= selection.StartOffset && offset < selection.EndOffset;
            string toolTip = m_poLanguage.GetToolTipTextForToken(syntaxEditor, context, hoversSelection);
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
