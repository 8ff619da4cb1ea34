/*
 * Drives the editor's dialogs and the tab context menu by calling their private click handlers and
 * reading their private fields through reflection. Everything runs against one host with one
 * sheet. xUnit builds a new instance for each test, so each test gets a fresh host. The
 * constructor turns dialog suppression on and hooks a trace listener, so the dialogs' messages can
 * be asserted as plain strings. Dispose unhooks that listener and disposes the main form. The
 * type-library test writes keys under HKEY_CLASSES_ROOT and deletes them afterwards, so it needs
 * write access there.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using TabbedSyntaxEditor.Dialoge;
using TabbedSyntaxEditor.Editor;
using TabbedSyntaxEditor.Editor.Indicators;
using TabbedSyntaxEditor.GUI;
using TabbedSyntaxEditor.TabulatorStuff;
using Xunit;

namespace TabbedSyntaxEditor.Tests
{
    /// <summary>
    /// The dialogs and the context menu, driven through their own handlers. The host suppresses
    /// dialogs, so the dialogs' messages arrive in the trace log instead of a modal box.
    /// </summary>
    public class DialogTests : IDisposable
    {
        private readonly ToTabbedSyntaxEditorInt host = new ToTabbedSyntaxEditorInt();
        private readonly IToSheet sheet;
        private readonly ToSyntaxEditor editor;
        private readonly MessageLog log = new MessageLog();

        public DialogTests()
        {
            host.Create();
            host.SuppressDialogs = true;
            sheet = host.Sheets.Add();
            // The ToSyntaxEditor behind the sheet is held only in a private field of the document,
            // so it is read by reflection; if that field is renamed, every test in this class
            // fails here.
            editor = (ToSyntaxEditor)typeof(ToSyntaxEditorInt).GetField("m_poToSyntaxEditor", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sheet.Document);
            // Trace.Listeners is process-wide, so Dispose has to remove this listener again;
            // otherwise it would keep collecting messages after this test.
            Trace.Listeners.Add(log);
        }

        public void Dispose()
        {
            Trace.Listeners.Remove(log);
            editor.GetMainForm().Dispose();
        }

        [Fact]
        public void FindMarkAllAndReplaceAllWorkOnTheDocument()
        {
            sheet.Document.Text = "a = 1\nb = a + a\n";
            VbsEditor vbs = (VbsEditor)editor.MainControl;
            using (FindReplaceForm form = new FindReplaceForm(vbs, vbs.FindReplaceOptions))
            {
                // Upper-case search text still finds the lower-case 'a', so the options in use
                // match case-insensitively.
                Get<ComboBox>(form, "findTextComboBox").Text = "A";
                Press(form, "findButton_Click");
                Assert.Equal("a", vbs.SelectedView.SelectedText);

                // Mark-all runs before the replace, so its bookmarks are set while the lines still
                // contain 'a'.
                Press(form, "markAllButton_Click");
                Get<ComboBox>(form, "replaceTextComboBox").Text = "x";
                Press(form, "replaceAllButton_Click");
            }

            Assert.Equal("x = 1\nb = x + x\n", sheet.Document.Text);
            Assert.Equal(new[] { 1, 2 }, Array.ConvertAll(sheet.Document.LineIndicators.GetListOfType(eIndicatorType.eBookmark), i => i.LineNo));
            Assert.Equal(new[] { string.Format(Resource.FindReplaceForm_OccurrencesReplaced_Message, 3) }, log.Messages);
            // The find and replace strings run through the dialog end up in the host environment's
            // auto-complete lists.
            Assert.Equal(new[] { "A" }, host.EditorEnvironment.AutoCompleteStringListFind);
            Assert.Equal(new[] { "x" }, host.EditorEnvironment.AutoCompleteStringListReplace);
        }

        [Fact]
        public void GoToLineRefusesALineOutOfRangeAndMovesToAValidOne()
        {
            // The text has three lines, so 3 is the highest valid number and 4 must be rejected.
            sheet.Document.Text = "a\nb\nc";
            using (GoToLineForm form = new GoToLineForm(editor))
            {
                TextBox lineNumber = Get<TextBox>(form, "lineNumberTextBox");
                Assert.Equal("1", lineNumber.Text);

                lineNumber.Text = "4";
                Press(form, "okButton_Click");
                // A rejected number leaves DialogResult at None, so the dialog would stay open,
                // and the message names 3 as the limit.
                Assert.Equal(DialogResult.None, form.DialogResult);
                Assert.Equal(new[] { string.Format(Resource.GoToLineForm_InvalidLineNumber_Message, 3) }, log.Messages);

                lineNumber.Text = "3";
                Press(form, "okButton_Click");
                Assert.Equal(DialogResult.OK, form.DialogResult);
            }
            Assert.Equal(3, editor.CurrentLine());
        }

        [Fact]
        public void TheStyleEditorChangesAStyleColourOnOk()
        {
            // The style list comes from a language the host adds, so the sheet is switched to that
            // language before the form reads its styles.
            string key = host.Languages.AddSUDVBSLanguage();
            sheet.Document.LanguageKey = key;
            using (StyleEditorForm form = new StyleEditorForm((VbsEditor)editor.MainControl))
            {
                Get<ListBox>(form, "styleListBox").SelectedItem = "KeywordStyle";
                Get<ComboBox>(form, "colorComboBox").SelectedItem = "Purple";
                Press(form, "okButton_Click");
            }

            // Colours are compared with ToArgb because Color equality also compares names, and a
            // named and an unnamed colour with equal channels are not equal.
            Assert.Equal(Color.Purple.ToArgb(), host.Languages.GetLanguage(key).GetHighlightingStyle("KeywordStyle").ForeColor.ToArgb());
        }

        [Fact]
        public void TypeLibDialogPreselectsAndReturnsTheCheckedLibraries()
        {
            // A test library is registered in two versions, 1.0 and 2.0, each pointing at its own
            // .tlb path.
            const string typeLibKey = @"TypeLib\{6F1D93A4-27C8-4B1E-9D0A-3E5B7C2F8A61}";
            foreach (string version in new[] { "1.0", "2.0" })
            {
                using (RegistryKey versionKey = Registry.ClassesRoot.CreateSubKey(typeLibKey + "\\" + version))
                using (RegistryKey fileKey = versionKey.CreateSubKey(@"0\win32"))
                {
                    // The default value of the version key is the library name, and the default
                    // value of its 0\win32 subkey is the file path. The dialog's entries join the
                    // name and the version key, as in "Test Objects 1.0".
                    versionKey.SetValue(null, "Test Objects");
                    fileKey.SetValue(null, "/tmp/TestObjects" + version + ".tlb");
                }
            }
            try
            {
                // The paths passed in decide which entries start checked: only version 1.0's file
                // is given, so only its index is checked.
                using (TypelibForm form = new TypelibForm(new[] { "/tmp/TestObjects1.0.tlb" }))
                {
                    CheckedListBox list = Get<CheckedListBox>(form, "typeLibListBox");
                    int first = list.FindString("Test Objects 1.0");
                    int second = list.FindString("Test Objects 2.0");
                    Assert.Equal(new[] { first }, new List<int>(System.Linq.Enumerable.Cast<int>(list.CheckedIndices)));

                    list.SetItemChecked(first, false);
                    list.SetItemChecked(second, true);
                    Press(form, "okButton_Click");
                    // SelectedElements returns the file paths of the checked entries, not their
                    // captions.
                    Assert.Equal(new[] { "/tmp/TestObjects2.0.tlb" }, form.SelectedElements);
                }
            }
            finally
            {
                // This runs even when an assertion fails, so the test keys never stay in the
                // registry.
                Registry.ClassesRoot.DeleteSubKeyTree(typeLibKey);
                using (RegistryKey typeLibs = Registry.ClassesRoot.OpenSubKey("TypeLib"))
                {
                    // The TypeLib key itself is deleted only if it is empty after this test, so
                    // any other registrations under it remain.
                    if (typeLibs.SubKeyCount == 0)
                        Registry.ClassesRoot.DeleteSubKey("TypeLib");
                }
            }
        }

        [Fact]
        public void TheHostFillsTheTabMenuAndGetsTheClickedItem()
        {
            EditorContextMenu shown = null;
            IEditorContextMenuItem clicked = null;
            // Items are indexed from zero: Run 0, separator 1, Stop 2, Close 3. Remove(3)
            // therefore drops Close, leaving three entries. The handler returns true only for a
            // tab context on tab 0.
            host.OnQueryContextMenu += (tabIndex, context, menu) =>
            {
                menu.Add("Run", 7, true);
                menu.AddSeperator();
                menu.Add("Stop", 8, false);
                menu.Add("Close", 9, true);
                Assert.True(menu.Remove(3));
                shown = (EditorContextMenu)menu;
                return context == eContextMenuContext.eTab && tabIndex == 0;
            };
            host.OnContextItemClick += item => clicked = item;

            // A right click on the first tab header, as the tab control gets it.
            ToTabPageCtrlEx tabs = editor.GetMainForm().GetSheets();
            // The click is placed 2 pixels inside the first tab's rectangle, so it hits that tab
            // header.
            Rectangle tab = tabs.GetTabRect(0);
            // OnMouseClick is protected on Control, so it is invoked by reflection to run the tab
            // control's own click handling.
            typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(tabs, new object[] { new MouseEventArgs(MouseButtons.Right, 1, tab.X + 2, tab.Y + 2, 0) });

            Assert.Equal(3, shown.Count());
            Assert.True(shown.Item(1).IsSeparator);
            Assert.False(shown.Item(2).Enable);
            // The Windows Forms strip sits in a private field of the menu. PerformClick on its
            // first item should raise OnContextItemClick with Run's id and caption.
            using (ContextMenuStrip strip = Get<ContextMenuStrip>(shown, "m_Menu"))
            {
                strip.Items[0].PerformClick();
            }
            Assert.Equal(7, clicked.Id);
            Assert.Equal("Run", clicked.Caption);
        }

        private static T Get<T>(object owner, string field)
        {
            // If the name does not match exactly, GetField returns null and this line throws
            // NullReferenceException.
            return (T)owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>
        /// Presses a button of a form through its click handler.
        /// </summary>
        private static void Press(Form form, string handler)
        {
            // The handler is looked up by its private method name and called with the form itself
            // as the sender.
            form.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { form, EventArgs.Empty });
        }

        /// <summary>
        /// Keeps the messages the dialogs write to the trace log.
        /// </summary>
        private class MessageLog : TraceListener
        {
            public readonly List<string> Messages = new List<string>();

            /// <summary>
            /// Trace.WriteLine(message, category) ends up here, and only this overload records
            /// anything. So only messages written with a category are counted.
            /// </summary>
            public override void WriteLine(string message, string category)
            {
                Messages.Add(message);
            }

            /// <summary>
            /// Write(string) and WriteLine(string) are abstract in TraceListener, so they must be
            /// overridden; here they discard their text.
            /// </summary>
            public override void Write(string message)
            {
            }

            public override void WriteLine(string message)
            {
            }
        }
    }
}
