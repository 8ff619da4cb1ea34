/*
 * Exercises the COM entry object the way a host would. Start builds a WinForms form and a
 * ToTabbedSyntaxEditorInt, requires Create to return 0, and shows the control inside the form's
 * window; xUnit's per-test Dispose then calls GC_PrepareClose and disposes the form. The managed
 * control behind the host is reached by passing HWnd to Control.FromHandle. Host events are
 * watched through handlers that fill local lists or counters. The file-watch checks pump the
 * message loop with Application.DoEvents so that notifications queued for the UI thread get
 * delivered.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using TabbedSyntaxEditor.Editor;
using TabbedSyntaxEditor.TabulatorStuff;
using Xunit;

namespace TabbedSyntaxEditor.Tests
{
    /// <summary>
    /// The COM entry class as a host uses it: create, show, sheets and the events to the host.
    /// </summary>
    public class HostTests : IDisposable
    {
        private Form m_Form;
        private ToTabbedSyntaxEditorInt m_Host;

        /// <summary>
        /// Each test shows its own host on its own thread, which is the control's UI thread.
        /// </summary>
        private void Start()
        {
            m_Form = new Form();
            m_Host = new ToTabbedSyntaxEditorInt();
            Assert.Equal(0, m_Host.Create());
            m_Host.Show(m_Form.Handle);
        }

        /// <summary>
        /// xUnit calls this after each test on a fresh instance. It assumes Start ran, since m_Host
        /// and m_Form are only set there and would otherwise be null.
        /// </summary>
        public void Dispose()
        {
            m_Host.GC_PrepareClose();
            m_Form.Dispose();
        }

        private ToSyntaxEditor Editor(IToSheet sheet)
        {
            // IToSheet.Index is 1-based while GetEditorCtrl takes a 0-based short, so sheet 1 maps
            // to editor control 0.
            return ((ToTabbedSyntaxEditor)Control.FromHandle(new IntPtr(m_Host.HWnd))).GetEditorCtrl((short)(sheet.Index - 1));
        }

        [Fact]
        public void CreateAndShowPutsTheControlIntoTheHostWindow()
        {
            Start();
            Control control = Control.FromHandle(new IntPtr(m_Host.HWnd));

            // Show docks the control to fill the given window, so its parent is the form itself.
            Assert.Same(m_Form, control.Parent);
            Assert.Equal(DockStyle.Fill, control.Dock);
            // A second Create on an already created host still reports 0.
            Assert.Equal(0, m_Host.Create());
        }

        [Fact]
        public void SheetsAreAddedActivatedAndRemoved()
        {
            Start();
            // Only this test shows the form, so the focus and tab-strip layout checks below run on
            // a visible window.
            m_Form.Show();
            IToSheets sheets = m_Host.Sheets;
            sheets.Add().Caption = "first";
            sheets.Add().Caption = "second";
            sheets.Add().Caption = "third";

            // ActivateSheet and Item take the same 1-based index that Index reports, so 2 is the
            // sheet captioned second.
            Assert.Equal("second", sheets.ActivateSheet(2).Caption);
            Assert.Equal(2, sheets.ActiveSheet.Index);
            sheets.Item(1).Activate();
            Assert.Equal("first", sheets.ActiveSheet.Caption);

            // The active sheet, with the focus in its editor, is the last one.
            sheets.ActivateSheet(3).Document.Activate();
            sheets.Remove(3);
            Assert.Equal(2, sheets.Count);
            // Removing the active last sheet leaves its predecessor active.
            Assert.Equal("second", sheets.ActiveSheet.Caption);

            // A sheet whose removal the tab control vetoes stays whole.
            ToTabPageCtrlEx tabs = ((ToTabbedSyntaxEditor)Control.FromHandle(new IntPtr(m_Host.HWnd))).GetSheets();
            // A pre-remove callback returning false refuses the removal; it is cleared again right
            // after, before the later removals.
            tabs.OnPreRemoveTabPage = index => false;
            sheets.Remove(2);
            tabs.OnPreRemoveTabPage = null;
            Assert.Equal(2, sheets.Count);
            // TabPages is 0-based, so entry 1 is the page of sheet 2.
            Assert.False(tabs.TabPages[1].IsDisposed);

            // The strip shows at once, without a resize of the host.
            Control page = Control.FromHandle(new IntPtr(m_Host.HWnd)).Controls[0].Controls[0];
            sheets.TabsVisible = true;
            // With the strip visible the page sits below it, so its Top is positive; with the
            // strip hidden the page starts at 0.
            Assert.True(page.Top > 0);
            sheets.TabsVisible = false;
            Assert.Equal(0, page.Top);

            // A removed sheet's file is no longer watched.
            string path = Path.GetTempFileName();
            int changes = 0;
            // The counter must stay 0, because any report after RemoveAll would have to come from
            // a watcher left on the removed sheet.
            m_Host.OnDocumentExternalModification += (index, type) => changes++;
            try
            {
                File.WriteAllText(path, "x = 1");
                Assert.True(sheets.Item(2).Document.Load(path, eEncoding.UTF8));
                // The active sheet's editor keeps its place while another window has the focus.
                sheets.ActiveSheet.Document.Activate();
                using (Form other = new Form())
                {
                    other.Show();
                    other.Focus();
                    // RemoveAll runs while the other form holds the focus and must still empty the
                    // sheets, leaving no active sheet.
                    sheets.RemoveAll();
                }
                Assert.Equal(0, sheets.Count);
                Assert.Null(sheets.ActiveSheet);

                File.SetLastWriteTime(path, DateTime.Now.AddMinutes(1));
                File.AppendAllText(path, "\ny = 2");
                // About one second of message pumping, 20 rounds of 50 ms, gives a watcher
                // notification time to arrive before the count is checked.
                for (int i = 0; i < 20; i++)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(50);
                }
                Assert.Equal(0, changes);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void DocumentEventsReachTheHost()
        {
            Start();
            var seen = new List<string>();
            m_Host.OnDocumentModified += (index, fileStateChanged) => seen.Add("modified " + index);
            m_Host.OnDocumentSelectionChanged += (index, line, col) => seen.Add("selection " + line + "," + col);
            m_Host.OnActiveTabChanged += () => seen.Add("tab");
            IToSheet first = m_Host.Sheets.Add();
            m_Host.Sheets.Add();

            first.Document.Text = "a\nbc";
            first.Document.ActiveRow = 2;
            // Activating the second sheet changes the active tab, which raises OnActiveTabChanged.
            m_Host.Sheets.ActivateSheet(2);

            Assert.Contains("modified 0", seen);
            Assert.Contains("selection 2,1", seen);
            Assert.Contains("tab", seen);
        }

        [Fact]
        public void NothingReachesTheHostWhileEventsAreLocked()
        {
            Start();
            int events = 0;
            m_Host.OnDocumentModified += (index, fileStateChanged) => events++;
            m_Host.OnPrintDocumentWithPrinter += printer => false;
            IToSheet sheet = m_Host.Sheets.Add();

            // While the lock is set, handlers are not called. The text change raises no modified
            // event, and RaiseOnPrintWithPrinter answers true without asking the handler that
            // would return false.
            m_Host.EventIntervaceIsLocked = true;
            sheet.Document.Text = "x";

            Assert.Equal(0, events);
            Assert.True(m_Host.RaiseOnPrintWithPrinter("printer"));
            m_Host.EventIntervaceIsLocked = false;
            // Once unlocked, the handler's false comes back as the result.
            Assert.False(m_Host.RaiseOnPrintWithPrinter("printer"));
        }

        [Fact]
        public void AnExternalFileChangeReachesTheHostOnTheControlsThread()
        {
            Start();
            string path = Path.GetTempFileName();
            try
            {
                File.WriteAllText(path, "x = 1");
                int uiThread = System.Threading.Thread.CurrentThread.ManagedThreadId;
                // 0 means not yet reported, since managed thread ids are always positive; the loop
                // below waits up to ten seconds for a report.
                int reportedOn = 0;
                eFileModificationType reported = 0;
                m_Host.OnDocumentExternalModification += (index, type) =>
                {
                    reported = type;
                    reportedOn = System.Threading.Thread.CurrentThread.ManagedThreadId;
                };
                Assert.True(m_Host.Sheets.Add().Document.Load(path, eEncoding.UTF8));

                File.SetLastWriteTime(path, DateTime.Now.AddMinutes(1));
                File.AppendAllText(path, "\ny = 2");
                DateTime end = DateTime.Now.AddSeconds(10);
                while (reportedOn == 0 && DateTime.Now < end)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(50);
                }

                Assert.Equal(eFileModificationType.Changed, reported);
                // The watcher's notice must be handed to the thread that created the control,
                // which here is the test thread.
                Assert.Equal(uiThread, reportedOn);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void TheHostMayVetoPrintingWithANamedPrinter()
        {
            Start();
            m_Host.SuppressDialogs = true;
            string asked = null;
            m_Host.OnPrintDocumentWithPrinter += printer =>
            {
                asked = printer;
                return false;
            };
            IToSheet sheet = m_Host.Sheets.Add();

            sheet.Document.Print(true);

            // The host is asked with the name of the system default printer, so the NotEmpty check
            // needs a default printer to be installed.
            Assert.Equal(new System.Drawing.Printing.PrinterSettings().PrinterName, asked);
            Assert.NotEmpty(asked);
        }

        [Fact]
        public void TheEnvironmentLocaleAndRuntimeHelpersWork()
        {
            Start();
            m_Host.EditorEnvironment.AutoCompleteStringListFind = new[] { "needle" };
            m_Host.Locale = "de-DE";

            Assert.Equal(new[] { "needle" }, m_Host.EditorEnvironment.AutoCompleteStringListFind);
            Assert.Equal("de-DE", m_Host.Locale);
            // GC_Collect must not throw on a live host.
            m_Host.GC_Collect();

            // Closing another control leaves the shared parse dispatcher to this one.
            ToTabbedSyntaxEditorInt other = new ToTabbedSyntaxEditorInt();
            // The second host is created but never shown, then closed at once.
            other.Create();
            other.GC_PrepareClose();
            Assert.NotNull(ActiproSoftware.Text.Parsing.AmbientParseRequestDispatcherProvider.Dispatcher);
            m_Host.Locale = "en-US";
        }
    }
}
