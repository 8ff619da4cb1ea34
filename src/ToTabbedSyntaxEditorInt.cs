/*
 * Lets a COM host create, place and use a tabbed syntax editor, and passes the editors' events on
 * to that host. Create builds the control and subscribes to its tab control, so each tab page
 * added later goes through JoinTabPage and gets its editor's events linked to the public events.
 * Show docks the control into the host window, whose handle may belong to a managed control or a
 * native window. Every path that raises an event first checks EventsOpen, and calls that ask the
 * host a question return a fixed default when events are locked or nobody listens. Members that
 * need the control do nothing or return null or 0 until Create has succeeded.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using LangAddOn.Language;
using TabbedSyntaxEditor.Editor;
using TabbedSyntaxEditor.Languages;
using TabbedSyntaxEditor.TabulatorStuff;
using ComTypes = System.Runtime.InteropServices.ComTypes;

namespace TabbedSyntaxEditor
{
    /// <summary>
    /// COM entry class: creates the tabbed editor control, puts it into the host's window and
    /// hands the editors' events on to the host through the events of ITabbedSyntaxEditorEvents.
    /// </summary>
    [ComVisible(true)]
    [Guid("5A0C2E7B-8D14-4B6F-A3C9-1E7F20D4B856")]
    [ProgId("TabbedSyntaxEditor.ToTabbedSyntaxEditorInt")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(ITabbedSyntaxEditorEvents))]
    public class ToTabbedSyntaxEditorInt : ITabbedSyntaxEditor
    {
        #region Members
        /// <summary>
        /// The tab control itself. It is null until Create succeeds and is reset to null when
        /// Create fails, which is why nearly every member checks it first.
        /// </summary>
        private ToTabbedSyntaxEditor m_poTabbedSyntaxEditor;
        private bool m_bSuppressDialogs;
        /// <summary>
        /// Read through EventsOpen by every raise path. While it is set, questions to the host get
        /// their default answers, such as true for printing and false for the identify calls.
        /// </summary>
        private bool m_bEventIntervaceIsLocked;
        #endregion

        #region Events (ITabbedSyntaxEditorEvents)
        /// <summary>
        /// The host receives these through COM connection points because the class declares
        /// ITabbedSyntaxEditorEvents as its source interface.
        /// </summary>
        public event DocumentModifiedEventExtHandler OnDocumentModified;
        public event DocumentSelectionChangedHandler OnDocumentSelectionChanged;
        public event SpezialKeyDownHandler OnSpecialKeyDown;
        public event TabIndexChangedHandler OnActiveTabChanged;
        public event QueryContextMenuExtHandler OnQueryContextMenu;
        public event ContextItemClickHandler OnContextItemClick;
        public event IdentifyIdentifierHandler OnIdentifyIdentifier;
        public event IdentifyVariableHandler OnIdentifyVariable;
        public event IdentifyFunctionRetValHandler OnIdentifyFunctionRetVal;
        public event IdentifyFunctionArgumentTypeHandler OnIdentifyFunctionArgumentType;
        public event GetToolTipTextForTokenHandlerExt OnGetToolTipTextForToken;
        public event PasteDragDropHandlerExt OnPasteDragDrop;
        public event DocumentExternalModificationHandlerExt OnDocumentExternalModification;
        public event IndicatorMarginClickedHandler OnIndicatorMarginClicked;
        public event ShowHelpEventHandlerExt OnShowHelp;
        public event IntelliPromptHRefClickHandlerExt OnIntelliPromptHRefClick;
        public event PrintDocumentWithPrinterdHandler OnPrintDocumentWithPrinter;
        #endregion

        #region ITabbedSyntaxEditor
        /// <summary>
        /// 0 when the control exists afterwards, -1 when it could not be created.
        /// </summary>
        public int Create()
        {
            try
            {
                // A second Create returns 0 without building a new control or subscribing again,
                // so handlers are never attached twice to the same tab control.
                if (m_poTabbedSyntaxEditor == null)
                {
                    m_poTabbedSyntaxEditor = new ToTabbedSyntaxEditor(this);
                    // The handlers are attached right after construction, so tab pages added later
                    // reach JoinTabPage and tab switches reach the host.
                    ToTabPageCtrlEx tabControl = m_poTabbedSyntaxEditor.GetSheets();
                    tabControl.OnPostAddTabPage += JoinTabPage;
                    tabControl.SelectedIndexChanged += (sender, e) => RaiseOnActiveTabChanged();
                    tabControl.OnQueryContextMenu += TabControl_OnQueryContextMenu;
                    tabControl.OnPasteDragDrop += TabControl_OnPasteDragDrop;
                }
                return 0;
            }
            catch (Exception)
            {
                // Drops a control that was partly built, so the next Create starts again from
                // nothing.
                m_poTabbedSyntaxEditor = null;
                return -1;
            }
        }

        /// <summary>
        /// Loads every assembly the library references, so that the first editor opens fast.
        /// </summary>
        public bool PreloadAsseblies()
        {
            try
            {
                // Only direct references are listed. A reference that cannot be found throws,
                // which ends the loop and returns false, and assemblies loaded before it stay
                // loaded.
                foreach (AssemblyName name in typeof(ToTabbedSyntaxEditorInt).Assembly.GetReferencedAssemblies())
                {
                    Assembly.Load(name);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Runs the runtime's native-image generator on the library and the assemblies it brings
        /// along (those outside the global assembly cache); false where the runtime has none or
        /// it fails.
        /// </summary>
        public bool GenerativeNativeAssemblyImages()
        {
            try
            {
                // ngen.exe is looked for next to the running runtime. Where it is not there, the
                // method returns false before it loads or starts anything.
                string ngen = System.IO.Path.Combine(RuntimeEnvironment.GetRuntimeDirectory(), "ngen.exe");
                if (!System.IO.File.Exists(ngen))
                {
                    return false;
                }
                Assembly library = typeof(ToTabbedSyntaxEditorInt).Assembly;
                // &= still evaluates NativeImage after a failure, so every non-GAC reference is
                // tried. For example, if the library succeeds and one reference fails, the result
                // is false but the rest are still processed.
                bool bOK = NativeImage(ngen, library);
                foreach (AssemblyName name in library.GetReferencedAssemblies())
                {
                    Assembly assembly = Assembly.Load(name);
                    if (!assembly.GlobalAssemblyCache)
                    {
                        bOK &= NativeImage(ngen, assembly);
                    }
                }
                return bOK;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Runs "ngen install" on the assembly's file path, quoted so that paths with spaces work,
        /// and blocks until it exits. Exit code 0 counts as success, and a start failure throws to
        /// the caller's catch.
        /// </summary>
        private static bool NativeImage(string ngen, Assembly assembly)
        {
            using (Process process = Process.Start(new ProcessStartInfo(ngen, "install \"" + assembly.Location + "\"")
            {
                UseShellExecute = false,
                CreateNoWindow = true,
            }))
            {
                process.WaitForExit();
                return process.ExitCode == 0;
            }
        }

        /// <summary>
        /// Puts the control, docked, into the host window.
        /// </summary>
        public void Show(IntPtr hParentWindow)
        {
            // Show does nothing before a successful Create.
            if (m_poTabbedSyntaxEditor == null)
            {
                return;
            }
            m_poTabbedSyntaxEditor.MainWndHWND = hParentWindow;
            m_poTabbedSyntaxEditor.Dock = DockStyle.Fill;
            // FromHandle returns a control only when the handle belongs to a WinForms control in
            // this process. For a native window it returns null, and the native reparenting below
            // is used instead.
            Control parent = Control.FromHandle(hParentWindow);
            if (parent != null)
            {
                parent.Controls.Add(m_poTabbedSyntaxEditor);
            }
            // The handle is created here, so that events from other threads can be sent to the
            // control's thread even while the host window is hidden.
            IntPtr hWnd = m_poTabbedSyntaxEditor.Handle;
            // A native parent cannot take the control into its Controls collection, so the window
            // already created above is reparented through the Win32 call.
            if (parent == null)
            {
                Win32.SetParent(hWnd, hParentWindow);
            }
            m_poTabbedSyntaxEditor.Show();
        }

        public string[] ShowTypeLibDlg(string[] PreSelectedElements)
        {
            // Returns null when there is no editor for the selected tab.
            ToSyntaxEditor editor = ActiveEditor;
            return editor == null ? null : editor.ShowTypeLibDlg(PreSelectedElements);
        }

        public void GC_Collect()
        {
            GarbargeHelper.Collect();
        }

        public void GC_PrepareClose()
        {
            if (m_poTabbedSyntaxEditor != null)
            {
                m_poTabbedSyntaxEditor.PrepareClose();
            }
        }

        public bool SuppressDialogs
        {
            get { return m_bSuppressDialogs; }
            set { m_bSuppressDialogs = value; }
        }

        /// <summary>
        /// While true no event reaches the host.
        /// </summary>
        public bool EventIntervaceIsLocked
        {
            get { return m_bEventIntervaceIsLocked; }
            set { m_bEventIntervaceIsLocked = value; }
        }

        public int HWnd
        {
            // Reading Handle creates the window if Show has not done so yet. The property returns
            // 0 before Create.
            get { return m_poTabbedSyntaxEditor == null ? 0 : (int)m_poTabbedSyntaxEditor.Handle; }
        }

        public IToSheets Sheets
        {
            get { return m_poTabbedSyntaxEditor == null ? null : m_poTabbedSyntaxEditor.GetSheets().GetInterface(); }
        }

        public IToLanguages Languages
        {
            // Each read wraps the languages in a new ToLanguagesInt.
            get { return m_poTabbedSyntaxEditor == null ? null : new ToLanguagesInt(m_poTabbedSyntaxEditor.GetLanguages()); }
        }

        /// <summary>
        /// The culture of the library's texts and dialogs, such as "de-DE".
        /// </summary>
        public string Locale
        {
            // A null Resource.Culture means the resources follow the thread's UI culture, so that
            // culture's name is reported.
            get { return (Resource.Culture ?? System.Threading.Thread.CurrentThread.CurrentUICulture).Name; }
            set
            {
                // An unknown culture name throws here, before anything changes. The UI culture is
                // set only for the calling thread.
                CultureInfo culture = new CultureInfo(value);
                Resource.Culture = culture;
                System.Threading.Thread.CurrentThread.CurrentUICulture = culture;
            }
        }

        public IToEnvironment EditorEnvironment
        {
            get { return m_poTabbedSyntaxEditor == null ? null : m_poTabbedSyntaxEditor.EditorEnvironment; }
        }
        #endregion

        #region Raise
        private bool EventsOpen
        {
            get { return !m_bEventIntervaceIsLocked; }
        }

        private ToSyntaxEditor ActiveEditor
        {
            get
            {
                if (m_poTabbedSyntaxEditor == null)
                {
                    return null;
                }
                // With no tab selected, SelectedIndex is -1, and that value is passed on as the
                // short -1.
                return m_poTabbedSyntaxEditor.GetEditorCtrl((short)m_poTabbedSyntaxEditor.GetSheets().SelectedIndex);
            }
        }

        /// <summary>
        /// The host may veto printing: true when it lets the document print, when nobody listens
        /// and while events are locked.
        /// </summary>
        public bool RaiseOnPrintWithPrinter(string printerName)
        {
            // The host's answer decides. For example, if the host returns false for "Printer1",
            // the caller gets false, while with no listener the caller gets true.
            if (EventsOpen && OnPrintDocumentWithPrinter != null)
            {
                return OnPrintDocumentWithPrinter(printerName);
            }
            return true;
        }

        private void RaiseOnActiveTabChanged()
        {
            if (EventsOpen && OnActiveTabChanged != null)
            {
                OnActiveTabChanged();
            }
        }

        private void RaiseOnContextItemClick(IEditorContextMenuItem item)
        {
            if (EventsOpen && OnContextItemClick != null)
            {
                OnContextItemClick(item);
            }
        }

        /// <summary>
        /// The file watcher reports on a pool thread; the host gets it on the control's thread.
        /// </summary>
        private void RaiseOnDocumentExternalModification(int tabIndex, eFileModificationType type)
        {
            // The field is copied once, so that the checks and BeginInvoke all use the same
            // control.
            ToTabbedSyntaxEditor control = m_poTabbedSyntaxEditor;
            // On another thread, the same method is posted to the control's thread and this call
            // returns without waiting. The posted call then sees InvokeRequired as false and
            // raises the event. Without a handle, BeginInvoke is not used and the event is raised
            // on the calling thread, which is why Show creates the handle early. The lock is
            // checked when the event is delivered, not when it is posted.
            if (control != null && control.IsHandleCreated && control.InvokeRequired)
            {
                control.BeginInvoke(new DocumentExternalModificationHandler(RaiseOnDocumentExternalModification), tabIndex, type);
                return;
            }
            if (EventsOpen && OnDocumentExternalModification != null)
            {
                OnDocumentExternalModification(tabIndex, type);
            }
        }
        #endregion

        #region Joining the tabs
        /// <summary>
        /// Hooks the events of a new tab's editor and gives it its key map.
        /// </summary>
        private void JoinTabPage(int index)
        {
            // A tab without an editor gets no handlers.
            ToSyntaxEditor editor = m_poTabbedSyntaxEditor.GetEditorCtrl((short)index);
            if (editor == null)
            {
                return;
            }
            // This handler is assigned, not added, so it replaces any earlier handler on this
            // editor. The other events use += and add to theirs.
            editor.OnDocumentStateChanged = (tabIndex, bFileStateChanged) =>
            {
                if (EventsOpen && OnDocumentModified != null)
                {
                    OnDocumentModified(tabIndex, bFileStateChanged);
                }
            };
            editor.OnDocumentSelectionChanged += (tabIndex, nLine, nCol) =>
            {
                if (EventsOpen && OnDocumentSelectionChanged != null)
                {
                    OnDocumentSelectionChanged(tabIndex, nLine, nCol);
                }
            };
            // Short-circuit evaluation yields false when events are locked or nobody listens, and
            // the host's answer otherwise.
            editor.OnSpecialKeyDown += (tabIndex, keys) => EventsOpen && OnSpecialKeyDown != null && OnSpecialKeyDown(tabIndex, keys);
            editor.OnDocumentExternalModification += RaiseOnDocumentExternalModification;
            editor.OnIndicatorMarginClicked += (tabIndex, line, keys, mouseButton) =>
                EventsOpen && OnIndicatorMarginClicked != null && OnIndicatorMarginClicked(tabIndex, line, keys, mouseButton);
            editor.OnShowHelp += (tabIndex, context) =>
            {
                if (EventsOpen && OnShowHelp != null)
                {
                    OnShowHelp(tabIndex, context);
                }
            };
            editor.OnIntelliPromptHRefClick += hRefLink =>
            {
                if (EventsOpen && OnIntelliPromptHRefClick != null)
                {
                    OnIntelliPromptHRefClick(hRefLink);
                }
            };
            // The tab index is read when the tooltip is asked for, so it follows the tab's current
            // position. It is -1 when the editor has no tab page.
            editor.OnGetToolTipTextForToken += (syntaxEditor, forToken, bCoursorHoversSelection) =>
            {
                string text = null;
                if (EventsOpen && OnGetToolTipTextForToken != null && forToken != null)
                {
                    int tabIndex = editor.TabPage == null ? -1 : editor.TabPage.GetIndex();
                    // If the host returns false, any text it wrote to the out parameter is
                    // discarded and the result is null, which means no tooltip.
                    if (!OnGetToolTipTextForToken(forToken.Identifier, forToken.IsObjectExpression, bCoursorHoversSelection, tabIndex, out text))
                    {
                        text = null;
                    }
                }
                return text;
            };
            // The out value must be set on every path, so it starts as Unknown. If the host is
            // called and returns false, the value the host wrote is kept.
            editor.OnIdentifyIdentifier = (string identifier, out eIdentType identType) =>
            {
                identType = eIdentType.Unknown;
                return EventsOpen && OnIdentifyIdentifier != null && OnIdentifyIdentifier(identifier, out identType);
            };
            editor.OnIdentifyVariable = (string identifier, out TokenDefinition oTokenDef) =>
            {
                oTokenDef = null;
                eVarVTType vtType;
                string typeLibRef, progID;
                // When the host answers true, its type, type-library reference and ProgID become a
                // new TokenDefinition and the result is true. Otherwise oTokenDef stays null and
                // the result is false.
                if (EventsOpen && OnIdentifyVariable != null && OnIdentifyVariable(identifier, out vtType, out typeLibRef, out progID))
                {
                    oTokenDef = new TokenDefinition { VarType = vtType, TypeLibRef = typeLibRef, ProgId = progID };
                }
                return oTokenDef != null;
            };
            editor.OnIdentifyFunctionRetVal = (string identifier, out TokenDefinition oTokenDef) =>
            {
                oTokenDef = null;
                eVarVTType vtType;
                string typeLibRef, progID;
                if (EventsOpen && OnIdentifyFunctionRetVal != null && OnIdentifyFunctionRetVal(identifier, out vtType, out typeLibRef, out progID))
                {
                    oTokenDef = new TokenDefinition { VarType = vtType, TypeLibRef = typeLibRef, ProgId = progID };
                }
                return oTokenDef != null;
            };
            // Works like the two handlers above, but also passes the zero-or-more argument index
            // to the host.
            editor.OnIdentifyFunctionArgumentType = (string functionIdent, int argIndex, out TokenDefinition oTokenDef) =>
            {
                oTokenDef = null;
                eVarVTType vtType;
                string typeLibRef, progID;
                if (EventsOpen && OnIdentifyFunctionArgumentType != null && OnIdentifyFunctionArgumentType(functionIdent, argIndex, out vtType, out typeLibRef, out progID))
                {
                    oTokenDef = new TokenDefinition { VarType = vtType, TypeLibRef = typeLibRef, ProgId = progID };
                }
                return oTokenDef != null;
            };
            editor.ResetCommandLinks();
        }

        /// <summary>
        /// Asks the host to fill the menu and shows it when the host says so.
        /// </summary>
        private bool TabControl_OnQueryContextMenu(int tabIndex, eContextMenuContext context, ref EditorContextMenu contextMenu, Control control, Point menuLocation)
        {
            // Returning false tells the caller that no menu was shown.
            if (!EventsOpen || OnQueryContextMenu == null)
            {
                return false;
            }
            // The caller receives the new menu through the ref parameter.
            if (contextMenu == null)
            {
                contextMenu = new EditorContextMenu();
            }
            if (!OnQueryContextMenu(tabIndex, context, contextMenu))
            {
                return false;
            }
            // The click handler is attached only after the host accepts the menu, just before the
            // menu is shown at menuLocation on the given control.
            contextMenu.OnMenuItemClick += RaiseOnContextItemClick;
            contextMenu.Show(control, menuLocation);
            return true;
        }

        /// <summary>
        /// Hands the pasted or dropped data on to the host as a COM data object.
        /// </summary>
        private bool TabControl_OnPasteDragDrop(int tabIndex, ePasteDragDropSource source, System.Windows.Forms.IDataObject dataObj, out string sgText)
        {
            sgText = null;
            if (!EventsOpen || OnPasteDragDrop == null)
            {
                return false;
            }
            // A data object that already implements the COM IDataObject is passed on as it is. Any
            // other object is wrapped in a new DataObject so that the host always receives a COM
            // interface. The host's text comes back through sgText.
            ComTypes.IDataObject comData = dataObj as ComTypes.IDataObject ?? new DataObject(dataObj);
            return OnPasteDragDrop(tabIndex, source, comData, out sgText);
        }
        #endregion
    }
}
