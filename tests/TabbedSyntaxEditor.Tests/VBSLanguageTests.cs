/*
 * Tests the VBScript language support: registration, keyword lists, highlighting styles, lexing,
 * parsing, syntax errors, folding, completion, the host callbacks behind quick info and type
 * lookup, and the outline tree. Most tests build a Sheet, which registers the DIAdem VBScript
 * language, puts one document with the given text on it and takes the VbsEditor of editor control
 * 0. That lets the editor's document, tokens, outlining and IntelliPrompt be inspected directly.
 * Parse returns the editor document's semantic parse result as a VBSCompilationUnit. The last
 * region calls the static Tokenize and Parse of VBSSyntaxLanguage without any host.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor;
using ActiproSoftware.SyntaxEditor.Commands;
using LangAddOn.Language;
using LangAddOn.VBSAddOn;
using LangAddOn.VBSAddOn.Ast;
using TabbedSyntaxEditor.Editor;
using TabbedSyntaxEditor.Languages;
using Xunit;

namespace TabbedSyntaxEditor.Tests
{
    public class VBSLanguageTests
    {
        /// <summary>
        /// A host with one VBScript sheet that has the language set.
        /// </summary>
        private sealed class Sheet : IDisposable
        {
            public readonly ToTabbedSyntaxEditorInt Host = new ToTabbedSyntaxEditorInt();
            public readonly string Key;
            public readonly IToDocument Doc;
            public readonly VbsEditor Editor;
            private readonly Control m_Control;

            public Sheet(string text)
            {
                Host.Create();
                // Key comes from ToEditorConstants only when registration succeeds; otherwise it
                // is null, which leaves the document without a language.
                Key = Host.Languages.AddDIAdemVBSLanguage() ? new ToEditorConstants().LangKeyVBSDIAdem : null;
                Doc = Host.Sheets.Add().Document;
                Doc.LanguageKey = Key;
                Doc.Text = text;
                m_Control = Control.FromHandle((IntPtr)Host.HWnd);
                // Editor control 0 belongs to the only sheet. Its MainControl is cast to
                // VbsEditor, which throws if another editor type is there.
                Editor = (VbsEditor)((ToTabbedSyntaxEditor)m_Control).GetEditorCtrl(0).MainControl;
            }

            public VBSCompilationUnit Parse
            {
                get { return (VBSCompilationUnit)Editor.Document.SemanticParseData; }
            }

            public void Dispose()
            {
                m_Control.Dispose();
            }
        }

        #region Jobs
        [Fact]
        public void LanguagesAreRegisteredAndListed()
        {
            using (Sheet sheet = new Sheet(""))
            {
                IToLanguages languages = sheet.Host.Languages;

                // AddSUDVBSLanguage returns the key it registered.
                Assert.Equal("VBS-SUD", languages.AddSUDVBSLanguage());
                Assert.True(languages.AddFreeVBSLanguage("MyVBS", null, null));
                // The DIAdem language is already registered by the Sheet constructor, so adding it
                // again returns false.
                Assert.False(languages.AddDIAdemVBSLanguage());
                Assert.True(languages.AddPythonLanguage());

                Assert.Equal(4, languages.Count);
                // Languages are listed in registration order, with the constructor's DIAdem key
                // first.
                Assert.Equal(new[] { sheet.Key, "VBS-SUD", "MyVBS", "PYTHON" }, languages.GetLanguageList());
                // GetLanguage ignores case; an empty or unknown key gives null.
                Assert.Equal("MyVBS", languages.GetLanguage("myvbs").Key);
                Assert.Null(languages.GetLanguage(""));
                Assert.Null(languages.GetLanguage("Unknown"));
                // The Python language refuses type libraries for IntelliSense.
                Assert.False(languages.GetLanguage("python").SetTypeLibsForIntelliSense(new[] { "lib.tlb" }));
            }
        }

        [Fact]
        public void KeywordListsAndHighlightingStylesThroughIToLanguage()
        {
            using (Sheet sheet = new Sheet(""))
            {
                IToLanguage language = sheet.Host.Languages.GetLanguage(sheet.Key);
                IToLanguagesKeys keys = new ToLanguagesKeys();

                IToKeyWordList list = language.AddKeywordList("Commands", keys.DIAdemCommandsStyle, IntelliHelper.eStyle.eFunction, "", "", "");
                Assert.True(list.Add(new[] { "ShowPanel", "Pause" }));
                // DelKeyWord removes a word, so it is no longer known. IsKnownKeyWord ignores case
                // and answers with the name of the list holding the word, or an empty string.
                Assert.True(list.DelKeyWord("Pause"));
                Assert.Equal(new[] { "Commands" }, language.GetKeywordListList());
                Assert.Equal("Commands", language.IsKnownKeyWord("showpanel"));
                Assert.Equal("", language.IsKnownKeyWord("Pause"));

                // A new language starts with these five styles, in this order.
                Assert.Equal(new[] { keys.DefaultStyle, keys.VBSKeywordStyle, keys.VBSCommentStyle, keys.VBSStringStyle, keys.VBSNumberStyle },
                    language.GetHighlightingStyleList());
                language.AddHighlightingStyle(keys.DIAdemCommandsStyle, Color.Red);
                Assert.Equal(Color.Red, language.GetHighlightingStyle(keys.DIAdemCommandsStyle).ForeColor);
                // A new style key takes the given colour. Adding a key that already exists returns
                // the existing style unchanged, still blue, instead of applying the new colour.
                Assert.Equal(Color.Blue, language.AddHighlightingStyle(keys.VBSKeywordStyle, Color.Red).ForeColor);
                Assert.Null(language.GetHighlightingStyle("NoStyle"));

                // Mono has no system type-library loader.
                Assert.False(language.SetTypeLibsForIntelliSense(new[] { "Missing.tlb" }));
            }
        }

        [Fact]
        public void AKeywordAndAHostKeywordListWordTakeTheKeywordStylesColour()
        {
            using (Sheet sheet = new Sheet("Dim x\nShowPanel x"))
            {
                IToLanguage language = sheet.Host.Languages.GetLanguage(sheet.Key);
                // The list is bound to the style key KeywordStyle, the same style Dim is drawn
                // with, so both words come out blue.
                language.AddKeywordList("Commands", "KeywordStyle", IntelliHelper.eStyle.eFunction, "", "", "").AddKeyWord("ShowPanel");
                // colors looks up the token at the first occurrence of each word and reads its
                // style's colour afresh on each call.
                Func<Color[]> colors = () => new[] { "Dim", "ShowPanel" }
                    .Select(word => sheet.Editor.Document.Tokens.GetTokenAtOffset(sheet.Doc.Text.IndexOf(word)).HighlightingStyle.ForeColor).ToArray();

                Assert.Equal(new[] { Color.Blue, Color.Blue }, colors());
                // Changing the shared style's colour recolours both words without re-adding the
                // list.
                language.GetHighlightingStyle("KeywordStyle").ForeColor = Color.Red;
                Assert.Equal(new[] { Color.Red, Color.Red }, colors());
            }
        }

        [Fact]
        public void ALanguageSetOnASheetLexesAndParsesIt()
        {
            using (Sheet sheet = new Sheet("Dim a\na = 1"))
            {
                Assert.Equal(sheet.Key, sheet.Doc.LanguageKey);
                Assert.IsType<VBSSyntaxLanguage>(sheet.Editor.Document.Language);
                // Offset 1 lies inside Dim, which lexes as a keyword; the parse gives the declared
                // variable a as its first child.
                Assert.True(VBSToken.IsKeyword(sheet.Editor.Document.Tokens.GetTokenAtOffset(1).ID));
                Assert.Equal("a", sheet.Parse.ChildNodes[0].DisplayText);

                // An empty key removes the language from the editor's document.
                sheet.Doc.LanguageKey = "";

                Assert.Null(sheet.Editor.Document.Language);
            }
        }

        [Fact]
        public void TheSyntaxErrorsOfABrokenScript()
        {
            using (Sheet sheet = new Sheet("Sub A\n  If x Then\nEnd Sub\nNext\ns = \"open"))
            {
                IToSyntaxErrors errors = sheet.Doc.SyntaxErrors;

                Assert.Equal(3, errors.Count);
                Assert.Equal(new[] { 2, 4, 5 }, Enumerable.Range(0, 3).Select(errors.GetErrorLineNumber));
                // Col:3 is the 1-based column of If after two spaces of indent.
                Assert.Equal("Line: 2 Col:3<2>: 'If' without 'End If'", errors.GetErrorDescription(0));
                Assert.EndsWith("'Next' without 'For'", errors.GetErrorDescription(1));
                Assert.EndsWith("Unterminated string constant", errors.GetErrorDescription(2));
            }
        }

        [Fact]
        public void F4MovesToTheNextErrorAndWraps()
        {
            using (Sheet sheet = new Sheet("x = 1\nWend\ny = 2\nLoop\nz = 3"))
            {
                // The command bound to F4 is looked up in the editor's key bindings and raised
                // directly.
                EditCommand findNextError = sheet.Editor.CommandLinks.Find(Keys.F4).Command;
                sheet.Doc.ActiveRow = 1;
                List<int> rows = new List<int>();
                // Three presses, so the last one goes past the final error and has to wrap.
                for (int i = 0; i < 3; i++)
                {
                    sheet.Editor.RaiseCommand(findNextError);
                    rows.Add(sheet.Doc.ActiveRow);
                }

                // Rows are 1-based on IToDocument; the errors are on rows 2 and 4.
                Assert.Equal(new[] { 2, 4, 2 }, rows);
            }
        }

        [Fact]
        public void CollapseAllFoldsTheSubAndFunctionBlocks()
        {
            using (Sheet sheet = new Sheet("Sub A\n  If x Then\n    y\n  End If\nEnd Sub\nFunction F(a)\n  F = a\nEnd Function"))
            {
                // The folds must still be collapsed after the appended comment changes the text.
                sheet.Doc.CollapseAllNodes();
                sheet.Doc.AppendText("\n' edit");

                OutliningNode root = sheet.Editor.Document.Outlining.RootNode;
                Assert.Equal(2, root.Count);
                Assert.Equal(new[] { 0, 5 }, root.Cast<OutliningNode>().Select(n => sheet.Editor.Document.Lines.IndexOf(n.StartOffset)));
                Assert.All(root.Cast<OutliningNode>(), n => Assert.False(n.Expanded));
                Assert.False(root[0][0].Expanded);
            }
        }

        [Fact]
        public void WordCompletionCompletesAPrefixFromKeywordsListsAndIdentifiers()
        {
            using (Sheet sheet = new Sheet("Dim MyCounter\nMyCou"))
            {
                IToLanguage language = sheet.Host.Languages.GetLanguage(sheet.Key);
                // ShowPanel comes from a normal list. Secret sits in a list added without
                // auto-complete and must not be offered.
                language.AddKeywordList("Commands", "CommandStyle", IntelliHelper.eStyle.eFunction, "", "", "").AddKeyWord("ShowPanel");
                language.AddKeywordListNoAutoCompleteNoDocu("Hidden", "CommandStyle").AddKeyWord("Secret");
                // The caret goes after MyCou, the prefix to complete.
                sheet.Editor.Caret.Offset = sheet.Editor.Document.Length;

                sheet.Doc.CompleteWord();

                // The items mix identifiers from the text, host list words and language keywords
                // such as ElseIf; the half-typed word itself is not offered.
                List<string> items = sheet.Editor.IntelliPrompt.MemberList.Items.Select(i => i.Text).ToList();
                Assert.Contains("MyCounter", items);
                Assert.Contains("ShowPanel", items);
                Assert.Contains("ElseIf", items);
                Assert.DoesNotContain("Secret", items);
                Assert.DoesNotContain("MyCou", items);
                // MyCounter is the item that begins with MyCou, and it replaces the prefix in the
                // text.
                Assert.Equal("Dim MyCounter\nMyCounter", sheet.Doc.Text);
            }
        }

        [Fact]
        public void TheHostsTooltipAnswerReachesQuickInfo()
        {
            using (Sheet sheet = new Sheet("Set fs = Nothing\nn = fs.Name"))
            {
                sheet.Host.OnGetToolTipTextForToken += (string identifier, bool isObject, bool hovers, int tabIndex, out string text) =>
                {
                    text = identifier + (isObject ? " (object)" : "");
                    return true;
                };

                // Quick info is requested directly at the offset of Name.
                sheet.Editor.Document.Language.IntelliPromptQuickInfo(sheet.Editor, sheet.Doc.Text.IndexOf("Name"));

                // The handler receives the qualified name fs.Name with isObject true, and its text
                // becomes the quick info.
                Assert.Equal("fs.Name (object)", sheet.Editor.IntelliPrompt.QuickInfo.Text);
            }
        }

        [Fact]
        public void CompletionAsksTheHostForObjectAndArgumentTypesWhenAllowed()
        {
            using (Sheet sheet = new Sheet("Set obj = Nothing\nobj.\nGetObj.\nF(x, "))
            {
                List<string> asked = new List<string>();
                // Answer logs each question and reports a dispatch object with a ProgID and no
                // type library, so every kind of lookup succeeds the same way.
                bool Answer(string question, out eVarVTType vtType, out string typeLibRef, out string progID)
                {
                    asked.Add(question);
                    vtType = eVarVTType.VT_DISPATCH;
                    typeLibRef = null;
                    progID = "Scripting.FileSystemObject";
                    return true;
                }
                sheet.Host.OnIdentifyIdentifier += (string identifier, out eIdentType identType) =>
                {
                    asked.Add("identifier " + identifier);
                    // obj is reported as a variable and anything else as a function, which decides
                    // whether OnIdentifyVariable or OnIdentifyFunctionRetVal is asked next.
                    identType = identifier == "obj" ? eIdentType.Variable : eIdentType.Function;
                    return true;
                };
                sheet.Host.OnIdentifyVariable += (string identifier, out eVarVTType vtType, out string typeLibRef, out string progID) =>
                    Answer("variable " + identifier, out vtType, out typeLibRef, out progID);
                sheet.Host.OnIdentifyFunctionRetVal += (string identifier, out eVarVTType vtType, out string typeLibRef, out string progID) =>
                    Answer("function " + identifier, out vtType, out typeLibRef, out progID);
                sheet.Host.OnIdentifyFunctionArgumentType += (string function, int argIndex, out eVarVTType vtType, out string typeLibRef, out string progID) =>
                    Answer("argument " + function + " " + argIndex, out vtType, out typeLibRef, out progID);
                IToLanguage language = sheet.Host.Languages.GetLanguage(sheet.Key);
                Action<string> completeAfter = part =>
                {
                    sheet.Editor.Caret.Offset = sheet.Doc.Text.IndexOf(part) + part.Length;
                    sheet.Doc.CompleteWord();
                };

                // With asking allowed, obj. and GetObj. each raise an identifier question and then
                // a type question, while F(x, asks only for the type of argument 1. With asking
                // switched off, the same completions ask nothing.
                language.AskHostForIdentifierTypeAllowed = true;
                completeAfter("obj.");
                completeAfter("GetObj.");
                completeAfter("F(x, ");
                language.AskHostForIdentifierTypeAllowed = false;
                completeAfter("obj.");
                completeAfter("F(x, ");

                // The first argument has index 0.
                Assert.Equal(new[] { "identifier obj", "variable obj", "identifier GetObj", "function GetObj", "argument F 1" }, asked);
            }
        }

        [Fact]
        public void TheOutlineTreeOfAScript()
        {
            string script = "'#include \"Lib\", Global\nDim g\nSub Main\n  Dim x\nEnd Sub\nFunction Calc(a)\nEnd Function\nProperty Get Size\nEnd Property\nWend";
            using (Sheet sheet = new Sheet(script))
            using (TreeView tree = new TreeView())
            {
                // Process fills the TreeView from the sheet's parse result.
                new DocumentOutlineUpdater("doc", tree).Process(sheet.Parse);

                // Top nodes come in this order: a Functions group with Calc, a Variables group
                // with the global g, a node per Sub or Property holding its locals, the include
                // read from the '#include comment with its two parts, and the syntax errors.
                Assert.Equal(new[] { "Functions(Calc)", "Variables(g)", "Main(x)", "Size()", "Includes(Lib,Global)", "Errors('Wend' without 'While')" },
                    tree.Nodes.Cast<TreeNode>().Select(n => n.Text + "(" + string.Join(",", n.Nodes.Cast<TreeNode>().Select(c => c.Text)) + ")"));
            }
        }
        #endregion

        #region Lexer and parser rules
        [Fact]
        public void TheLexerKeepsDoubledQuotesCommentsAndLineContinuations()
        {
            string text = "s = \"a \"\"b\"\"\" ' note\nRem all\nx = obj.Next + _\n  &H1F";
            // at finds the token that starts where the given text first occurs; the text is
            // tokenized again on each call.
            Func<string, IToken> at = part => VBSSyntaxLanguage.Tokenize(text).First(t => t.StartOffset == text.IndexOf(part));

            // The literal with doubled quotes is one token: "s = " takes 4 characters, and the
            // 9-character literal ends at offset 13.
            Assert.Equal(new TextRange(4, 13), new TextRange(at("\"a").StartOffset, at("\"a").EndOffset));
            Assert.Equal(VBSToken.StringLiteral, at("\"a").ID);
            Assert.Equal("Comment", at("' note").Key);
            // A ' comment ends before the line break, and Rem also starts a comment.
            Assert.Equal(text.IndexOf("\nRem"), at("' note").EndOffset);
            Assert.Equal(VBSToken.Comment, at("Rem").ID);
            // Next after a dot is a member name, so it lexes as an identifier, not a keyword.
            Assert.Equal(VBSToken.Identifier, at("Next").ID);
            Assert.Equal(VBSToken.LineContinuation, at("_").ID);
            // The continuation token takes in the line break and ends where the next line's indent
            // starts.
            Assert.Equal(text.IndexOf("  &H"), at("_").EndOffset);
            Assert.Equal(VBSToken.Number, at("&H1F").ID);
            Assert.True(VBSToken.IsKeyword(VBSSyntaxLanguage.Tokenize("ElseIf")[0].ID));
            Assert.True(VBSToken.IsModifier(VBSSyntaxLanguage.Tokenize("ByVal")[0].ID));
        }

        [Fact]
        public void TheParserNestsBlocksAndReadsContinuedHeaders()
        {
            string text = "Class C\n  Private m\n  Public Function F(ByVal a, _\n      b())\n    For i = 1 To 2\n      If a Then b = 1 Else b = 2\n    Next\n  End Function\nEnd Class\nSub S : End Sub";
            // Parse works on plain text without an editor or host.
            VBSCompilationUnit unit = VBSSyntaxLanguage.Parse(text);

            Assert.False(unit.HasErrors);
            // The class's children are the field m and then the function F.
            VBSMember cls = (VBSMember)unit.ChildNodes[0];
            VBSMember function = (VBSMember)cls.ChildNodes[1];
            Assert.Equal(VBSNodeType.ClassMember, cls.NodeType);
            Assert.Equal("m", cls.ChildNodes[0].DisplayText);
            Assert.Equal("F", function.Name.Text);
            // Parameter names come without ByVal or the array brackets.
            Assert.Equal(new[] { "a", "b" }, function.Parameters.Select(p => p.Text));
            Func<TextRange, string> textOf = r => text.Substring(r.FirstOffset, r.Length);
            // The header range spans both lines joined by the continuation, and each range
            // includes the line's leading spaces; the body runs from For to Next.
            Assert.Equal("  Public Function F(ByVal a, _\n      b())", textOf(function.HeaderRange));
            Assert.Equal("    For i = 1 To 2\n      If a Then b = 1 Else b = 2\n    Next", textOf(function.BodyRange));
            Assert.Equal("  End Function", textOf(function.EndRange));
            // Sub S : End Sub on one line, split by a colon, is still a complete Sub.
            Assert.Equal("S", unit.ChildNodes[1].DisplayText);
        }

        [Fact]
        public void UnclosedAndMismatchedBlocksAreErrors()
        {
            VBSCompilationUnit unit = VBSSyntaxLanguage.Parse("Sub A\n  Do\nEnd Function\nSub B\n  With x\n  End If\nEnd Sub");

            // Errors come in this order. End Function cannot close Sub A, so Sub A is reported as
            // unclosed and End Function as unmatched. Parsing carries on, so Sub B is still the
            // second child.
            Assert.Equal(new[] { "'Sub' without 'End Sub'", "'Do' without 'Loop'", "'End Function' without 'Function'", "'With' without 'End With'", "'End If' without 'If'" },
                unit.SyntaxErrors.Cast<SyntaxError>().Select(e => e.Message));
            Assert.Equal("B", unit.ChildNodes[1].DisplayText);
        }
        #endregion
    }
}
