/*
 * Checks the VBScript language utilities that find, rename, delete, mark and extend global
 * functions and objects in one fixed script. Each test builds a Sheet, a host with one document
 * whose language is the registered SUD VBScript key and whose text is Script, and reads results
 * back through Utils and Line. The trailing comments in Script give each line's 0-based index,
 * which Line uses, while ActiveRow on the document is 1-based. The Rules region checks what an
 * edit must leave alone: shadowing locals, strings, comments, class members, lines before a
 * minimum, and undo grouping.
 */
using System;
using System.Windows.Forms;
using TabbedSyntaxEditor.Editor;
using TabbedSyntaxEditor.Languages;
using Xunit;

namespace TabbedSyntaxEditor.Tests
{
    public class LanguageUtilsTests
    {
        /// <summary>
        /// Script holds three global routines and a class with a member Sub Add. A global gCount is
        /// shadowed by a local in Init, and Log is called with and without Call, parentheses or
        /// arguments.
        /// </summary>
        private const string Script =
            "Dim gCount\n" +                        // 0
            "Sub Init(x)\n" +                       // 1
            "  Dim gCount\n" +                      // 2
            "  gCount = x\n" +                      // 3
            "  Log \"Init gCount\" ' gCount\n" +    // 4
            "End Sub\n" +                           // 5
            "Function Twice(n)\n" +                 // 6
            "  Twice = n * 2\n" +                   // 7
            "End Function\n" +                      // 8
            "Sub Log(msg)\n" +                      // 9
            "  gCount = gCount + 1\n" +             // 10
            "End Sub\n" +                           // 11
            "Class Counter\n" +                     // 12
            "  Sub Add()\n" +                       // 13
            "    Me.gCount = 1\n" +                 // 14
            "  End Sub\n" +                         // 15
            "End Class\n" +                         // 16
            "Call Init(1)\n" +                      // 17
            "Log \"start\"\n" +                     // 18
            "x = Twice(3)\n" +                      // 19
            "Call Log()\n" +                        // 20
            "Log";                                  // 21

        /// <summary>
        /// A host with one VBScript sheet holding the script.
        /// </summary>
        private sealed class Sheet : IDisposable
        {
            private readonly ToTabbedSyntaxEditorInt m_Host = new ToTabbedSyntaxEditorInt();
            public readonly IToDocument Doc;

            public Sheet()
            {
                m_Host.Create();
                // AddSUDVBSLanguage registers the language and returns its key, which the document
                // takes before the text is set.
                string key = m_Host.Languages.AddSUDVBSLanguage();
                Doc = m_Host.Sheets.Add().Document;
                Doc.LanguageKey = key;
                Doc.Text = Script;
            }

            public ILanguageUtils Utils
            {
                get { return Doc.LanguageUtils; }
            }

            public string Line(int index)
            {
                // Splits on '\n' only, so the index matches the numbers beside Script.
                return Doc.Text.Split('\n')[index];
            }

            public void Dispose()
            {
                // Disposes the control found through HWnd; the host is not closed with
                // GC_PrepareClose.
                Control.FromHandle(new IntPtr(m_Host.HWnd)).Dispose();
            }
        }

        #region Jobs
        [Fact]
        public void TheGlobalFunctionsAreListedWithoutClassMembers()
        {
            using (Sheet sheet = new Sheet())
            {
                // Functions come in source order. Add is a member of Counter and is not listed,
                // and lookups ignore case.
                Assert.Equal(new[] { "Init", "Twice", "Log" }, sheet.Utils.GetGlobalFunctionList());
                Assert.True(sheet.Utils.IsGlobalFunctionDefined("twice"));
                Assert.False(sheet.Utils.IsGlobalFunctionDefined("Add"));
                Assert.True(sheet.Utils.ReparseDocument());
            }
        }

        [Fact]
        public void RenamingAFunctionWithAndWithoutItsCalls()
        {
            using (Sheet sheet = new Sheet())
            {
                Assert.True(sheet.Utils.RenameGlobalFunction("Twice", "Double", 0, false));
                Assert.True(sheet.Utils.RenameGlobalFunction("LOG", "Trace", 0, true));

                Assert.Equal("  Double = n * 2", sheet.Line(7));
                Assert.Equal("x = Twice(3)", sheet.Line(19));
                Assert.Equal("  Trace \"Init gCount\" ' gCount", sheet.Line(4));
                Assert.Equal("Sub Trace(msg)", sheet.Line(9));
                Assert.EndsWith("\nCall Trace()\nTrace", sheet.Doc.Text);
                // A class member is not a global function, so the rename fails.
                Assert.False(sheet.Utils.RenameGlobalFunction("Add", "Plus", 0, true));
            }
        }

        [Fact]
        public void HeaderBodyAndFooterOfAFunction()
        {
            using (Sheet sheet = new Sheet())
            {
                Assert.True(sheet.Utils.GetGlobalFunctionInformations("Twice", out string header, out string body, out string footer));

                // Each part is returned as whole lines without line breaks; an unknown name
                // returns false.
                Assert.Equal(new[] { "Function Twice(n)", "  Twice = n * 2", "End Function" }, new[] { header, body, footer });
                Assert.False(sheet.Utils.GetGlobalFunctionInformations("Missing", out header, out body, out footer));
            }
        }

        [Fact]
        public void MarkedFunctionsAreDeletedWithTheMarkedLines()
        {
            using (Sheet sheet = new Sheet())
            {
                Assert.True(sheet.Utils.MarkGlobalFunctionWithSpecialComment("Twice"));
                // This returns false because Missing is unknown, yet Init is still marked: after
                // the deletion below, both Init and Twice are gone.
                Assert.False(sheet.Utils.MarkGlobalFunctionListWithSpecialComment(new[] { "Init", "Missing" }));

                // The special comment is appended, after a space, to the function's header line.
                Assert.Equal("Function Twice(n) " + LanguageUtilsInt.SpecialComment, sheet.Line(6));
                Assert.True(sheet.Utils.DeleteLinesWithSpecialComment());
                Assert.Equal(new[] { "Log" }, sheet.Utils.GetGlobalFunctionList());
                Assert.StartsWith("Dim gCount\nSub Log(msg)\n", sheet.Doc.Text);
                Assert.False(sheet.Utils.DeleteLinesWithSpecialComment());
            }
        }

        [Fact]
        public void DeletingFunctionsKeepsTheirCalls()
        {
            using (Sheet sheet = new Sheet())
            {
                Assert.True(sheet.Utils.DeleteGlobalFunction("Init"));
                // Only the definitions go. The class and every call at the end stay, and the
                // function list becomes empty.
                Assert.True(sheet.Utils.DeleteGlobalFunctionList(new[] { "Log", "Twice" }));

                Assert.Empty(sheet.Utils.GetGlobalFunctionList());
                Assert.StartsWith("Dim gCount\nClass Counter\n", sheet.Doc.Text);
                Assert.EndsWith("End Class\nCall Init(1)\nLog \"start\"\nx = Twice(3)\nCall Log()\nLog", sheet.Doc.Text);
            }
        }

        [Fact]
        public void ANewFirstParameterGoesIntoEveryCall()
        {
            using (Sheet sheet = new Sheet())
            {
                Assert.Equal(4, sheet.Utils.AddGlobalFucntionCallsNewFirstParameter("Log", "1"));
                Assert.Equal(2, sheet.Utils.AddGlobalFucntionCallsNewFirstParameterList(new[,] { { "Twice", "a" }, { "Init", "b" } }));

                // A call without parentheses gets the value and a comma before its first argument.
                // An empty Call Log() becomes Call Log(1) with no comma, and a bare Log becomes
                // Log 1. The assignment to Twice inside its own body is not a call.
                Assert.Equal("  Log 1, \"Init gCount\" ' gCount", sheet.Line(4));
                Assert.Equal("  Twice = n * 2", sheet.Line(7));
                Assert.EndsWith("Call Init(b, 1)\nLog 1, \"start\"\nx = Twice(a, 3)\nCall Log(1)\nLog 1", sheet.Doc.Text);
            }
        }

        [Fact]
        public void GotoAndSelectAFunction()
        {
            using (Sheet sheet = new Sheet())
            {
                Assert.True(sheet.Utils.GotoGlobalFunction("Log"));
                Assert.Equal(10, sheet.Doc.ActiveRow);

                Assert.True(sheet.Utils.SelectGlobalFunction("Twice"));
                // The selection covers header to footer without the final line break.
                Assert.Equal("Function Twice(n)\n  Twice = n * 2\nEnd Function", sheet.Doc.Selection.SelectedText);
                Assert.False(sheet.Utils.GotoGlobalFunction("Missing"));
            }
        }
        #endregion

        #region Rules
        [Fact]
        public void RenamingAGlobalObjectLeavesLocalsStringsCommentsAndMembers()
        {
            using (Sheet sheet = new Sheet())
            {
                Assert.True(sheet.Utils.RenameGlobalObject("GCOUNT", "total", 0));

                Assert.Equal(Script.Replace("Dim gCount\nSub", "Dim total\nSub").Replace("gCount = gCount + 1", "total = total + 1"), sheet.Doc.Text);
                // msg is a parameter, not a global object, so nothing is renamed and false comes
                // back.
                Assert.False(sheet.Utils.RenameGlobalObject("msg", "text", 0));
            }
        }

        [Fact]
        public void LinesBeforeTheMinimumLineStay()
        {
            using (Sheet sheet = new Sheet())
            {
                Assert.True(sheet.Utils.RenameGlobalFunction("Log", "Trace", 11, true));

                Assert.Equal("  Log \"Init gCount\" ' gCount", sheet.Line(4));
                Assert.Equal("Sub Log(msg)", sheet.Line(9));
                Assert.Equal("Trace \"start\"", sheet.Line(18));
            }
        }

        [Fact]
        public void AnEditIsUndoneInOneStep()
        {
            using (Sheet sheet = new Sheet())
            {
                // Clearing the history first leaves the parameter insertion as the only undo
                // entry.
                sheet.Doc.UndoRedo.ClearUndoRedo();
                Assert.Equal(4, sheet.Utils.AddGlobalFucntionCallsNewFirstParameter("Log", "1"));

                // One Undo reverts all four insertions, and nothing is left to undo.
                Assert.True(sheet.Doc.UndoRedo.Undo());
                Assert.Equal(Script, sheet.Doc.Text);
                Assert.False(sheet.Doc.UndoRedo.CanUndo);
            }
        }
        #endregion
    }
}
