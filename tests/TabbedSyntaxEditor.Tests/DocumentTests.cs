/*
 * Exercises a sheet's document interface against a live host shown in a form: text and files,
 * undo, caret and scrolling, selection, find, line indicators, outlining, the clipboard, keys,
 * settings, printing and IntelliPrompt popups. Sheet builds the host, adds one document and shows
 * it, then recovers the tab's manager and VbsEditor. Keyboard and mouse input reach the editor
 * through its protected On... handlers, called by reflection in the order Windows Forms would
 * raise them. TestLanguage supplies fixed completion words, a parameter tip and a linked
 * quick-info text, so the popup tests do not depend on a real language. Rows and columns in the
 * document interface start at 1.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor;
using TabbedSyntaxEditor.Editor;
using TabbedSyntaxEditor.Editor.Commands;
using TabbedSyntaxEditor.Editor.Indicators;
using Xunit;

namespace TabbedSyntaxEditor.Tests
{
    /// <summary>
    /// A VBScript sheet the way a host makes it: the COM entry class shown in a form, one sheet,
    /// its document, and behind it the tab's editor for what a user does with keys and mouse.
    /// </summary>
    internal sealed class Sheet : IDisposable
    {
        public readonly Form Form = new Form { Size = new Size(800, 600) };
        public readonly ToTabbedSyntaxEditorInt Host = new ToTabbedSyntaxEditorInt();
        public readonly IToDocument Doc;
        public readonly ToSyntaxEditor Manager;
        public readonly VbsEditor Editor;

        public Sheet(string text = null)
        {
            Host.Create();
            Doc = Host.Sheets.Add().Document;
            // Reading Form.Handle creates the form's window, which Show needs as the parent
            // handle.
            Host.Show(Form.Handle);
            Form.Show();
            // The host exposes only a window handle. Control.FromHandle turns it back into the
            // ToTabbedSyntaxEditor control, and that control's tab control holds editor 0 for the
            // only sheet.
            Manager = ((ToTabbedSyntaxEditor)Control.FromHandle((IntPtr)Host.HWnd)).GetSheets().GetEditorCtrl(0);
            Editor = (VbsEditor)Manager.MainControl;
            if (text != null)
            {
                Doc.Text = text;
            }
        }

        /// <summary>A key as the user presses it: KeyDown, then KeyPress for a character.</summary>
        public void Key(Keys keyData, char character = '\0')
        {
            KeyEventArgs down = new KeyEventArgs(keyData);
            Raise(Editor, "OnKeyDown", down);
            // KeyPress follows only when a character was given and KeyDown did not set
            // SuppressKeyPress, as in Windows Forms. This is how a key consumed by the key map or
            // the host produces no text.
            if (character != '\0' && !down.SuppressKeyPress)
            {
                Raise(Editor, "OnKeyPress", new KeyPressEventArgs(character));
            }
        }

        public void Type(string text)
        {
            foreach (char c in text)
            {
                // For letters, digits and space, the char code of the upper-case character equals
                // the Keys value; for example, 'x' becomes 'X', which is 88, which is Keys.X.
                Key((Keys)char.ToUpper(c), c);
            }
        }

        public void Mouse(string what, MouseButtons button, int x, int y)
        {
            Raise(Editor, what, new MouseEventArgs(button, 1, x, y, 0));
        }

        public static void Raise(Control control, string method, EventArgs e)
        {
            // The overload is chosen by the exact runtime type of the event args. GetMethod also
            // returns protected handlers inherited from Control.
            control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });
        }

        public void Dispose()
        {
            Form.Dispose();
        }
    }

    /// <summary>A language with a line comment, completion words, a parameter tip and quick info with a link.</summary>
    internal sealed class TestLanguage : SyntaxLanguage
    {
        public TestLanguage()
            : base("VBScript")
        {
            // The single quote is the prefix that CommentSelectedLines inserts in the selection
            // test.
            LineCommentDelimiter = "'";
        }

        public override void IntelliPromptCompleteWord(ActiproSoftware.SyntaxEditor.SyntaxEditor syntaxEditor)
        {
            // The token just before the caret is the typed prefix that CompleteWord replaces. With
            // 'm', both MsgBox and Mid match, so the list stays open; with 'ms', only MsgBox fits
            // and the word is completed.
            IToken token = syntaxEditor.Document.Tokens.GetTokenAtOffset(syntaxEditor.Caret.Offset - 1);
            syntaxEditor.IntelliPrompt.MemberList.Items.Clear();
            syntaxEditor.IntelliPrompt.MemberList.Items.Add(new IntelliPromptMemberListItem("MsgBox", 0, ""));
            syntaxEditor.IntelliPrompt.MemberList.Items.Add(new IntelliPromptMemberListItem("Mid", 0, ""));
            syntaxEditor.IntelliPrompt.MemberList.Items.Add(new IntelliPromptMemberListItem("InputBox", 0, ""));
            syntaxEditor.IntelliPrompt.MemberList.CompleteWord(token.StartOffset, syntaxEditor.Caret.Offset - token.StartOffset);
        }

        public override void IntelliPromptParameterInfo(ActiproSoftware.SyntaxEditor.SyntaxEditor syntaxEditor)
        {
            syntaxEditor.IntelliPrompt.ParameterInfo.Show(syntaxEditor.Caret.Offset, "MsgBox(prompt)");
        }

        public override void IntelliPromptQuickInfo(ActiproSoftware.SyntaxEditor.SyntaxEditor syntaxEditor, int offset)
        {
            // The tip shows the token under the offset in bold, then a line break, then a help
            // link. The editor displays it as a LinkLabel reading "Sub MsgBox\nHelp", and its href
            // "help:x" reaches the host.
            syntaxEditor.IntelliPrompt.QuickInfo.Show(offset, "Sub <b>" + syntaxEditor.Document.GetTokenText(syntaxEditor.Document.Tokens.GetTokenAtOffset(offset)) + "</b><br/><a href=\"help:x\">Help</a>");
        }
    }

    public class DocumentTests
    {
        [Fact]
        public void TextAndLinesAreReadAndAppended()
        {
            using (Sheet s = new Sheet("Dim a\r\na = 1"))
            {
                s.Doc.AppendText("\nMsgBox a");
                s.Doc.ActiveRow = 2;
                s.Doc.ActiveColumn = 1;
                // Row 2, column 1 is the start of "a = 1", so the comment prefix goes in front of
                // it.
                s.Doc.AppendTextAtCursorPos("' ");

                Assert.Equal(3, s.Doc.LineCount);
                Assert.Equal("' a = 1", s.Doc.GetTextLine(2));
                Assert.Equal("MsgBox a", s.Doc.GetTextLine(3));
                // The CRLF given to the constructor comes back as a single \n, so Text joins lines
                // with \n.
                Assert.Equal("Dim a\n' a = 1\nMsgBox a", s.Doc.Text);
            }
        }

        [Fact]
        public void LoadAndSaveKeepEncodingAndLineEnds()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, "in.vbs");
            // The file is written as UTF-16 with a BOM and a CRLF, then marked read-only so
            // FileWriteProtected can be checked.
            File.WriteAllText(path, "a = \u00e4\r\nb", Encoding.Unicode);
            File.SetAttributes(path, FileAttributes.ReadOnly);
            try
            {
                using (Sheet s = new Sheet())
                {
                    // Both a missing file and the UNKNOWN encoding make Load return false.
                    Assert.False(s.Doc.Load(Path.Combine(dir, "missing.vbs"), eEncoding.UTF8));
                    Assert.False(s.Doc.Load(path, eEncoding.UNKNOWN));
                    Assert.True(s.Doc.Load(path, eEncoding.UNICODE));
                    Assert.Equal("a = \u00e4\nb", s.Doc.Text);
                    Assert.Equal(path, s.Doc.FileNamePath);
                    Assert.True(s.Doc.FileWriteProtected);
                    Assert.False(s.Doc.Modified);
                    // The caret is at the start after loading, so 'x' lands before 'a', which is
                    // what out.vbs shows below.
                    s.Type("x");
                    Assert.True(s.Doc.Modified);

                    // After SaveAs to a new writable path, Modified and FileWriteProtected
                    // describe out.vbs, so both are false.
                    Assert.True(s.Doc.SaveAs(Path.Combine(dir, "out.vbs"), eEncoding.UTF8));
                    Assert.False(s.Doc.Modified);
                    Assert.False(s.Doc.FileWriteProtected);
                    // SaveFile takes the line terminator: Newline writes a bare \n here, while
                    // out.vbs, saved through SaveAs, has \r\n.
                    Assert.True(s.Manager.SaveFile(Path.Combine(dir, "lf.vbs"), eEncoding.UNICODE, NILineTerminator.Newline));

                    // Saving as UTF8 writes the three-byte BOM at the start of the file.
                    Assert.Equal(Encoding.UTF8.GetPreamble(), File.ReadAllBytes(Path.Combine(dir, "out.vbs")).AsSpan(0, 3).ToArray());
                    Assert.Equal("xa = \u00e4\r\nb", File.ReadAllText(Path.Combine(dir, "out.vbs")));
                    Assert.Equal("xa = \u00e4\nb", File.ReadAllText(Path.Combine(dir, "lf.vbs"), Encoding.Unicode));
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void UndoAndRedoStepThroughEditsAndCommentedLinesUndoAtOnce()
        {
            using (Sheet s = new Sheet("a\nb\nc"))
            {
                // Clearing the history keeps the constructor's text out of it, so the typing and
                // the commenting below are the only two steps.
                s.Doc.UndoRedo.ClearUndoRedo();
                s.Type("x");
                s.Doc.Selection.SetSelection(1, 3, 1, 2);
                // AddFirstChar prefixes each line from row 1 to row 3 with the quote. The first
                // Undo takes away all three prefixes at once.
                s.Doc.Selection.AddFirstChar("'");
                Assert.Equal("'xa\n'b\n'c", s.Doc.Text);

                Assert.True(s.Doc.UndoRedo.Undo());
                Assert.Equal("xa\nb\nc", s.Doc.Text);
                // The second Undo removes the typed x and empties the history; Redo then reapplies
                // only the typing.
                Assert.True(s.Doc.UndoRedo.Undo());
                Assert.False(s.Doc.UndoRedo.CanUndo);
                Assert.True(s.Doc.UndoRedo.Redo());
                Assert.Equal("xa\nb\nc", s.Doc.Text);
                Assert.True(s.Doc.UndoRedo.ClearUndoRedo());
                Assert.False(s.Doc.UndoRedo.CanUndo || s.Doc.UndoRedo.CanRedo);
            }
        }

        [Fact]
        public void CaretRowsAndColumnsScrollTheView()
        {
            StringBuilder text = new StringBuilder();
            for (int i = 1; i <= 100; i++)
            {
                text.Append("line ").Append(i).Append('\n');
            }
            using (Sheet s = new Sheet(text.ToString()))
            {
                int rows = s.Doc.VisibleRowCount;
                // The count includes one partly visible row: the client height divided by the font
                // height, plus one.
                Assert.Equal(s.Editor.ClientSize.Height / s.Editor.Font.Height + 1, rows);

                s.Doc.ActiveRow = 80;
                s.Doc.ActiveColumn = 3;
                Assert.Equal(80, s.Doc.ActiveRow);
                Assert.Equal(3, s.Doc.ActiveColumn);
                // After the caret moves to row 80, that row is in view no lower than the
                // second-to-last visible row, since the last row can be cut off.
                Assert.InRange(80, s.Doc.FirstVisibleRow, s.Doc.FirstVisibleRow + rows - 2);

                s.Doc.FirstVisibleRow = 10;
                Assert.Equal(10, s.Doc.FirstVisibleRow);
                s.Manager.GotoLine(50);
                Assert.Equal(50, s.Doc.ActiveRow);
                // GotoLine centres the line. For example, with 25 visible rows, FirstVisibleRow
                // becomes 50 - 12 = 38.
                Assert.Equal(50 - (rows - 1) / 2, s.Doc.FirstVisibleRow);

                s.Doc.ActiveRow = 100;
                s.Doc.ActiveColumn = 9;
                s.Doc.ActiveRow = 9;
                Assert.Equal(9, s.Doc.ActiveRow);
                Assert.Equal(7, s.Doc.ActiveColumn);
            }
        }

        [Fact]
        public void ReadOnlyOverwriteModeFontAndTag()
        {
            using (Sheet s = new Sheet("abc"))
            {
                // While the document is read-only, neither typing nor AppendText changes it, so
                // the text is still abc for the overwrite steps.
                s.Doc.ReadOnly = true;
                s.Type("x");
                Assert.False(s.Doc.AppendText("y"));
                s.Doc.ReadOnly = false;

                s.Doc.OverwriteMode = true;
                // In overwrite mode, X replaces a. Insert then switches back to inserting, so Y
                // goes in before b: abc, then Xbc, then XYbc.
                s.Type("X");
                s.Key(Keys.Insert);
                s.Type("Y");
                Assert.Equal("XYbc", s.Doc.Text);
                Assert.False(s.Doc.OverwriteMode);

                int rows = s.Doc.VisibleRowCount;
                s.Doc.FontSize = s.Doc.FontSize * 2;
                s.Doc.Bold = true;
                // Doubling the font size makes fewer rows fit in the same client height.
                Assert.True(s.Doc.VisibleRowCount < rows);
                Assert.True(s.Editor.LineNumberMarginFont.Bold);

                s.Doc.Tag = "project 1";
                Assert.Equal("project 1", s.Doc.Tag);
            }
        }

        [Fact]
        public void SelectionIsReplacedCommentedAndReadAtTheCursor()
        {
            using (Sheet s = new Sheet("Dim a\na = 1\nb = 2"))
            {
                s.Editor.Document.Language = new TestLanguage();
                Assert.True(s.Doc.Selection.SetSelection(2, 2, 1, 2));
                Assert.Equal("a", s.Doc.Selection.SelectedText);
                // Replace leaves the inserted text selected.
                Assert.True(s.Doc.Selection.Replace("x"));
                Assert.Equal("x", s.Doc.Selection.SelectedText);

                // Rows 2 and 3 are commented with the TestLanguage quote.
                s.Doc.Selection.SetSelection(2, 3, 1, 2);
                s.Doc.Selection.CommentSelectedLines();
                Assert.Equal("Dim a\n'x = 1\n'b = 2", s.Doc.Text);
                s.Doc.Selection.UncommentSelectedLines();
                // AddFirstChar and RemoveFirstChar with the same character cancel each other out.
                s.Doc.Selection.AddFirstChar("#");
                s.Doc.Selection.RemoveFirstChar("#");
                Assert.Equal("Dim a\nx = 1\nb = 2", s.Doc.Text);

                s.Doc.ActiveRow = 1;
                s.Doc.ActiveColumn = 5;
                // Row 1, column 5 is the 'a' of "Dim a" (D, i, m, space, a), so the word at the
                // cursor is a.
                Assert.Equal("a", s.Doc.Selection.TextAtCursor);
            }
        }

        [Fact]
        public void BlockSelectionTakesTheSameColumnsOfEachLine()
        {
            using (Sheet s = new Sheet("abcd\nef\nghij"))
            {
                // The end column is exclusive: columns 2 to 4 give bc, give only f on the
                // two-character line, and give hi.
                Assert.True(s.Doc.Selection.SetSelectionBlock(1, 3, 2, 4));
                Assert.Equal("bc\nf\nhi", s.Doc.Selection.SelectedText);

                s.Doc.Selection.Replace("-");
                // The block parts are removed from every line, but '-' goes only into the first:
                // abcd becomes a-d, ef becomes e, and ghij becomes gj.
                Assert.Equal("a-d\ne\ngj", s.Doc.Text);
                s.Doc.UndoRedo.Undo();
                // A single Undo restores all three lines of the block edit.
                Assert.Equal("abcd\nef\nghij", s.Doc.Text);
            }
        }

        [Fact]
        public void FindNextAndPreviousRunOnTheirKeys()
        {
            using (Sheet s = new Sheet("x foo\nfoo y\nfoo"))
            {
                s.Doc.ActiveColumn = 4;
                s.Key(Keys.Control | Keys.F3);
                Assert.Equal(2, s.Doc.Selection.StartLine);
                s.Key(Keys.F3);
                Assert.Equal(3, s.Doc.Selection.StartLine);
                s.Key(Keys.Control | Keys.Shift | Keys.F3);
                Assert.Equal(2, s.Doc.Selection.StartLine);
                Assert.Equal("foo", s.Doc.Selection.SelectedText);

                s.Key(Keys.Control | Keys.I);
                s.Type("fOo ");
                Assert.Equal("foo ", s.Doc.Selection.SelectedText);
                s.Key(Keys.Back);
                s.Key(Keys.Control | Keys.I);
                Assert.Equal(3, s.Doc.Selection.StartLine);
                s.Key(Keys.Escape);
                s.Type("z");
                Assert.Equal("x foo\nfoo y\nz", s.Doc.Text);

                // While the host suppresses dialogs, a find that fails shows no box.
                s.Host.SuppressDialogs = true;
                s.Editor.FindReplaceOptions.FindText = "absent";
                int boxes = 0;
                // A modal box runs its own message loop, so this timer would tick while the box is
                // open. The timer closes and counts every form except the sheet's, so a box that
                // did appear is counted instead of blocking the test.
                using (Timer closer = new Timer { Interval = 100 })
                {
                    closer.Tick += (sender, e) => Application.OpenForms.Cast<Form>().Where(f => f != s.Form).ToList().ForEach(f => { boxes++; f.Close(); });
                    closer.Start();
                    s.Key(Keys.F3);
                    s.Key(Keys.Control | Keys.Shift | Keys.F3);
                }
                Assert.Equal(0, boxes);
            }
        }

        [Fact]
        public void FindSearchesInItsDirectionAndWrapsOnce()
        {
            using (Sheet s = new Sheet("foo bar foo"))
            {
                s.Editor.FindReplaceOptions.FindText = "foo";
                FindCommand find = new FindCommand(s.Editor) { DisplayMessages = false };
                // Column 2 is inside the first foo, so the forward search finds the one at column
                // 9 without wrapping.
                s.Doc.ActiveColumn = 2;

                s.Editor.RaiseCommand(find);
                Assert.Equal(9, s.Doc.Selection.StartCol);
                Assert.False(find.LastFindReplaceResultSet.PastSearchStartOffset);
                s.Editor.RaiseCommand(find);
                // The next search wraps from the end back to column 1 and sets
                // PastSearchStartOffset.
                Assert.Equal(1, s.Doc.Selection.StartCol);
                Assert.True(find.LastFindReplaceResultSet.PastSearchStartOffset);

                s.Editor.FindReplaceOptions.SearchUp = true;
                s.Editor.RaiseCommand(find);
                // Searching up from column 1 wraps around to the foo at column 9; the next search
                // up finds column 1.
                Assert.Equal(9, s.Doc.Selection.StartCol);
                Assert.True(find.LastFindReplaceResultSet.PastSearchStartOffset);
                s.Editor.RaiseCommand(find);
                Assert.Equal(1, s.Doc.Selection.StartCol);
            }
        }

        [Fact]
        public void LineIndicatorsAreListedAndVisitedInTurn()
        {
            using (Sheet s = new Sheet("a\nb\nc\nd\ne"))
            {
                ILineIndicators indicators = s.Doc.LineIndicators;
                Assert.True(indicators.Add(eIndicatorType.eBookmark, 2, true));
                Assert.True(indicators.Add(eIndicatorType.eBookmark, 4, true));
                Assert.True(indicators.Add(eIndicatorType.eBreakpoint, 3, true));

                indicators.GotoNext(eIndicatorType.eBookmark);
                Assert.Equal(2, s.Doc.ActiveRow);
                indicators.GotoNext(eIndicatorType.eBookmark);
                Assert.Equal(4, s.Doc.ActiveRow);
                indicators.GotoNext(eIndicatorType.eBookmark);
                Assert.Equal(2, s.Doc.ActiveRow);
                indicators.GotoPrevious(eIndicatorType.eBookmark);
                Assert.Equal(4, s.Doc.ActiveRow);

                indicators.RemoveOfType(eIndicatorType.eBookmark, 2);
                Assert.Equal(2, indicators.GetList().Length);
                Assert.Equal(4, indicators.GetListOfType(eIndicatorType.eBookmark)[0].LineNo);
                indicators.RemoveAllOfType(eIndicatorType.eBreakpoint);
                Assert.False(indicators.Contains(eIndicatorType.eBreakpoint));
                // A new manager built on the same editor works on the same indicators; after
                // RemoveAt(3), none remain.
                new LineIndicatorsManager(s.Editor).RemoveAt(3);
                Assert.Empty(indicators.GetList());
            }
        }

        [Fact]
        public void IndicatorsFollowTheLinesTheyAreOn()
        {
            using (Sheet s = new Sheet("a\nb\nc\nd"))
            {
                s.Doc.LineIndicators.Add(eIndicatorType.eBreakpoint, 3, true);
                s.Doc.LineIndicators.Add(eIndicatorType.eBookmark, 4, true);

                // With the caret at the start, the two inserted lines move a to 3, b to 4, c to 5
                // and d to 6. The breakpoint goes from 3 to 5 and the bookmark from 4 to 6.
                s.Doc.AppendTextAtCursorPos("x\ny\n");
                s.Doc.Selection.SetSelection(4, 5, 1, 1);
                s.Doc.Selection.Replace("");

                Assert.Equal(4, s.Doc.LineIndicators.GetListOfType(eIndicatorType.eBreakpoint)[0].LineNo);
                Assert.Equal(5, s.Doc.LineIndicators.GetListOfType(eIndicatorType.eBookmark)[0].LineNo);
                Assert.Equal("c", s.Doc.GetTextLine(4));
            }
        }

        [Fact]
        public void CollapsedNodesHideTheirLinesUntilExpanded()
        {
            using (Sheet s = new Sheet("Sub a\n  x\n  y\nEnd Sub\nz"))
            {
                s.Editor.Document.Outlining.RootNode.Add(new OutliningNode(0, 21));

                s.Doc.CollapseAllNodes();
                s.Key(Keys.Down);
                Assert.Equal(5, s.Doc.ActiveRow);
                s.Key(Keys.Up);
                Assert.Equal(1, s.Doc.ActiveRow);

                s.Doc.ExpandAllNodes();
                s.Key(Keys.Down);
                Assert.Equal(2, s.Doc.ActiveRow);
                // With the caret on row 2 inside the expanded node, Ctrl+J and then Down land on
                // row 5 again, so the key folds the node's lines away.
                s.Key(Keys.Control | Keys.J);
                s.Key(Keys.Down);
                Assert.Equal(5, s.Doc.ActiveRow);
            }
        }

        [Fact]
        public void CopyCutAndPasteGoThroughTheClipboard()
        {
            using (Sheet s = new Sheet("hello world"))
            {
                s.Doc.Selection.SetSelection(1, 1, 1, 6);
                s.Doc.CopyToClipboard();
                Assert.True(s.Doc.IsTextInClipBoard());
                Assert.Equal("hello", Clipboard.GetText());

                s.Doc.Selection.SetSelection(1, 1, 6, 12);
                // The selection is " world" (columns 6 to 12, end exclusive); extracting it leaves
                // hello.
                s.Doc.ExtractToClipboard();
                Assert.Equal("hello", s.Doc.Text);
                s.Doc.ActiveColumn = 1;
                // Column 1 pastes the cut text in front of hello.
                s.Doc.PasteFromClipboard();
                Assert.Equal(" worldhello", s.Doc.Text);
            }
        }

        [Fact]
        public void TypingInsertsAndTheKeyMapRunsUnlessTheHostTakesTheKey()
        {
            using (Sheet s = new Sheet())
            {
                Keys hostKey = Keys.None;
                // The handler records every key it is offered and claims only Delete by returning
                // true; every other key goes on to the editor.
                s.Host.OnSpecialKeyDown += (tab, keys) => (hostKey = keys) == Keys.Delete;
                s.Type("dim a");
                s.Key(Keys.Return, '\r');
                s.Type("b");
                s.Key(Keys.Up);
                s.Key(Keys.Control | Keys.Shift | Keys.W);
                s.Key(Keys.Control | Keys.Shift | Keys.K);
                // The host claims Delete, so nothing is deleted. The text shows only what the
                // typing and the two key-map chords made of it.
                s.Key(Keys.Delete);

                Assert.Equal(Keys.Delete, hostKey);
                Assert.Equal("DIM a\nb", s.Doc.Text);
            }
        }

        [Fact]
        public void SettingsChangeTheEditor()
        {
            using (Sheet s = new Sheet("a"))
            {
                IToSyntaxEditorSettings settings = s.Doc.Settings;
                settings.TabSpaceSize = 3;
                settings.ConvertTabToSpace = true;
                settings.DisplayLineNumbers = true;
                // HasColor finds the red column line by scanning the rendered editor for that
                // colour.
                settings.AddColumnLine(10, Color.Red);
                s.Key(Keys.Tab, '\t');
                Assert.Equal("   a", s.Doc.Text);
                Assert.True(s.Editor.LineNumberMarginVisible);
                Assert.True(HasColor(s.Editor, Color.Red));

                settings.RemoveAllColumnLines();
                Assert.False(HasColor(s.Editor, Color.Red));
            }
        }

        [Fact]
        public void ReturnIndentsTheNewLineByTheSmartIndentMode()
        {
            using (Sheet s = new Sheet())
            {
                s.Doc.LanguageKey = s.Host.Languages.AddSUDVBSLanguage();
                s.Doc.Settings.TabSpaceSize = 3;
                s.Doc.Settings.ConvertTabToSpace = true;
                // The expected indents are indexed by the mode's numeric value. The first mode
                // adds none, the second keeps the line's two spaces, and the last two add one tab
                // of three spaces after If.
                foreach (LangAddOn.Interfaces.eSmartIndentMode mode in Enum.GetValues(typeof(LangAddOn.Interfaces.eSmartIndentMode)))
                {
                    s.Doc.Settings.SmartIndentMode = mode;
                    s.Doc.Text = "  If x Then";
                    // Ctrl+End puts the caret after "Then", so Return splits at the end of the
                    // line.
                    s.Key(Keys.Control | Keys.End);
                    s.Key(Keys.Return, '\r');
                    s.Type("y");
                    Assert.Equal("  If x Then\n" + new[] { "", "  ", "     ", "     " }[(int)mode] + "y", s.Doc.Text);
                }
            }
        }

        [Fact]
        public void ResetLineModificationStateClearsTheMarks()
        {
            using (Sheet s = new Sheet("a\nb\nc"))
            {
                s.Doc.Settings.LineModificationMarkingEnabled = true;
                s.Doc.ActiveRow = 2;
                s.Type("x");
                // Document.Lines starts at 0, so Lines[1] is row 2, where x was typed.
                Assert.True(s.Editor.Document.Lines[1].IsModified);
                Assert.False(s.Editor.Document.Lines[2].IsModified);

                // The reset clears the marks but leaves marking switched on.
                s.Doc.ResetLineModificationState();
                Assert.False(s.Editor.Document.Lines[1].IsModified);
                Assert.True(s.Doc.Settings.LineModificationMarkingEnabled);
            }
        }

        [Fact]
        public void PrintingNeedsAPrinterButThePreviewDoesNot()
        {
            using (Sheet s = new Sheet("Dim a\na = 1"))
            using (Timer close = new Timer { Interval = 500 })
            {
                // -1 stays if the timer never finds a preview window.
                int pictures = -1;
                close.Tick += (sender, e) =>
                {
                    // The preview window is found by its caption. Its first child's control count
                    // is recorded before the window is closed.
                    Form preview = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Print Preview");
                    if (preview != null)
                    {
                        pictures = preview.Controls[0].Controls.Count;
                        preview.Close();
                    }
                };
                close.Start();
                s.Host.SuppressDialogs = true;
                s.Doc.SetUnsavedDocFileNameForPrinting("Unsaved.vbs");

                // PrintDocument succeeds only where a printer is installed, so the expected result
                // depends on the machine.
                Assert.Equal(PrinterSettings.InstalledPrinters.Count > 0, s.Manager.PrintDocument(true));
                Assert.StartsWith("Unsaved.vbs", s.Editor.PrintSettings.DocumentTitle);
                Assert.True(s.Manager.PrintDocumentPreView());
                Assert.Equal(1, pictures);
            }
        }

        [Fact]
        public void ActivateFocusesAndDeactivateClosesThePopups()
        {
            using (Sheet s = new Sheet())
            {
                s.Editor.Document.Language = new TestLanguage();
                s.Doc.Activate();
                // DoEvents lets the focus change be processed before Focused is read.
                Application.DoEvents();
                Assert.True(s.Editor.Focused);

                s.Type("m");
                s.Doc.CompleteWord();
                Assert.True(s.Editor.IntelliPrompt.MemberList.Visible);
                s.Type("s");
                s.Doc.CompleteWord();
                Assert.Equal("MsgBox", s.Doc.Text);

                s.Type(" m");
                s.Doc.CompleteWord();
                // Ctrl+Shift+Space opens parameter info while the member list is still open.
                s.Key(Keys.Control | Keys.Shift | Keys.Space);
                Assert.True(s.Editor.IntelliPrompt.MemberList.Visible && s.Editor.IntelliPrompt.ParameterInfo.Visible);
                // Deactivate closes both popups without completing a word, so the text keeps the
                // typed m.
                s.Doc.Deactivate();
                s.Doc.Refresh();
                Assert.Equal("MsgBox m", s.Doc.Text);
                Assert.False(s.Editor.IntelliPrompt.MemberList.Visible || s.Editor.IntelliPrompt.ParameterInfo.Visible);
            }
        }

        [Fact]
        public void ContextMenuRequestsTellTheDocumentFromTheIndicatorMargin()
        {
            using (Sheet s = new Sheet("a = 1"))
            {
                s.Doc.Settings.DisplayIndicatorMargin = true;
                // 0 means no context has been reported yet.
                eContextMenuContext asked = 0;
                s.Manager.OnQueryContextMenu += (int tab, eContextMenuContext context, ref EditorContextMenu menu, Control control, Point location) =>
                {
                    asked = context;
                    return false;
                };

                // x = 200 is in the text area, and x = 5 is in the indicator margin at the left
                // edge.
                s.Mouse("OnMouseUp", MouseButtons.Right, 200, 5);
                Assert.Equal(eContextMenuContext.eDocument, asked);
                s.Mouse("OnMouseUp", MouseButtons.Right, 5, 5);
                Assert.Equal(eContextMenuContext.eIndicatorMargin, asked);
            }
        }

        [Fact]
        public void QuickInfoShowsWhereTheMouseRestsAndItsLinkReachesTheHost()
        {
            using (Sheet s = new Sheet("MsgBox a"))
            {
                string clicked = null;
                s.Host.OnIntelliPromptHRefClick += href => clicked = href;
                s.Editor.Document.Language = new TestLanguage();
                // The loop finds the first pixel along y = 5 whose hit-test offset is at least 2,
                // so the mouse rests inside MsgBox.
                int x = Enumerable.Range(0, 400).First(i => s.Editor.HitTest(new Point(i, 5)).Offset >= 2);

                s.Mouse("OnMouseMove", MouseButtons.None, x, 5);
                Sheet.Raise(s.Editor, "OnMouseHover", EventArgs.Empty);
                // The quick-info tip is the editor's only LinkLabel child.
                LinkLabel tip = s.Editor.Controls.OfType<LinkLabel>().Single();
                Assert.True(s.Editor.IntelliPrompt.QuickInfo.Visible);
                Assert.Equal("Sub MsgBox\nHelp", tip.Text);
                Sheet.Raise(tip, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(tip.Links[0]));
                Assert.Equal("help:x", clicked);

                // The tip does not follow the mouse: moving away from where it rested hides it.
                s.Mouse("OnMouseMove", MouseButtons.None, x + 50, 5);
                Assert.False(s.Editor.IntelliPrompt.QuickInfo.Visible);
            }
        }

        private static bool HasColor(Control control, Color color)
        {
            // Only the middle pixel row of a rendering of the control is scanned. That is enough
            // to find a vertical column line, but a colour that appears only off that row is
            // missed.
            using (Bitmap bitmap = new Bitmap(control.Width, control.Height))
            {
                control.DrawToBitmap(bitmap, new Rectangle(Point.Empty, control.Size));
                for (int x = 0; x < bitmap.Width; x++)
                {
                    if (bitmap.GetPixel(x, bitmap.Height / 2).ToArgb() == color.ToArgb())
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
