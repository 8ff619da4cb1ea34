/*
 * Wraps one language editor, a VbsEditor or a PythonEditor picked by the type number given to the
 * constructor, and forwards most properties and commands to it through the ILanguageEditor field.
 * The constructor creates that editor, puts its control into the owning DDEditorContainerPanel,
 * creates the ToSyntaxEditorInt facade and builds the file watcher delegates. Init later binds a
 * tab page, whose index is attached to the events raised to the host.
 * ActivateFileModificationWatch watches the open file on disk and turns watcher callbacks into
 * OnDocumentExternalModification events. PrepareClose stops the watcher, and Dispose disposes the
 * language editor.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using ActiproSoftware.Text;
using ActiproSoftware.Drawing;
using ActiproSoftware.SyntaxEditor;
using ActiproSoftware.WinUICore.Commands;
using LangAddOn.Language;
using TabbedSyntaxEditor.GUI;
using TabbedSyntaxEditor.TabulatorStuff;

namespace TabbedSyntaxEditor.Editor
{
    public class ToSyntaxEditor : IDisposable
    {

        private ToSyntaxEditorInt m_poDocumentInt;          // (abgetrennter) Externer Zugriff
        private DDEditorContainerPanel m_editorContainerPanel;
        private ToTabPageEx m_poTabPage;                    // externe Registerkarte
        private ToTabbedSyntaxEditor m_poTabbedSyntaxEditor;  // externes Tabbed-Modal-Dlg; wenn keine Registerkarte verwendet wird (eigenständiges Control)


        /// <summary>
        /// Three states: null means not looked up yet. IsFileWriteProtected fills it only when the
        /// file exists; every Changed event and every newly watched file clear it, so a new read-only
        /// flag is read again.
        /// </summary>
        private System.Nullable<bool> m_isWriteProtected = null;    // zeigt an, dass die Datei schreibgeschützt ist; wird bei Bedarf dynamisch gesucht

        /// <summary>
        /// Set once, when the type is initialised, from the folder of the running executable; being
        /// static, it is shared by every editor.
        /// </summary>
        public static string m_sgRootPath = Application.StartupPath;

        /// <summary>
        /// Created in RegisterEvents and kept, so that the same delegate instances can be removed
        /// from a watcher when ActivateFileModificationWatch replaces it.
        /// </summary>
        private FileSystemEventHandler m_fileSystemWatcher_Deleted_Handler = null;
        private FileSystemEventHandler m_fileSystemWatcher_Changed_Handler = null;
        private RenamedEventHandler m_fileSystemWatcher_Renamed_Handler = null;

        /// <summary>
        /// Starts as an unconfigured watcher with no path and with events off.
        /// ActivateFileModificationWatch disposes and replaces it, and PrepareClose disposes it.
        /// </summary>
        internal FileSystemWatcher FileWatcher { get; private set; } = new FileSystemWatcher();

        /// <summary>
        /// The language-specific editor behind every forwarding member; it is assigned only in the
        /// constructor.
        /// </summary>
        private ILanguageEditor editor;

        public string m_Pythonpath = "";


        /// <summary>
        /// In the resolve methods below, the identifier callback's bool decides whether a second
        /// lookup follows; the bool returned by the other three is not read here.
        /// </summary>
        public delegate bool IdentifyIdentifierInternHandler(string identifier, out eIdentType identType);
        public delegate bool IdentifyVariableInternHandler(string identifier, out LangAddOn.Language.TokenDefinition oTokenDef);
        public delegate bool IdentifyFunctionRetValInternHandler(string identifier, out LangAddOn.Language.TokenDefinition oTokenDef);
        public delegate bool IdentifyFunctionArgumentTypeInternHandler(string functionIdent, int argIndex, out LangAddOn.Language.TokenDefinition oTokenDef);

        /// <summary>
        /// These are plain delegate fields, not events, so the host assigns or combines them
        /// directly. If several targets are combined, the out value comes from the last one
        /// invoked.
        /// </summary>
        public ToSyntaxEditor.IdentifyIdentifierInternHandler OnIdentifyIdentifier;
        public ToSyntaxEditor.IdentifyVariableInternHandler OnIdentifyVariable;
        public ToSyntaxEditor.IdentifyFunctionRetValInternHandler OnIdentifyFunctionRetVal;
        public ToSyntaxEditor.IdentifyFunctionArgumentTypeInternHandler OnIdentifyFunctionArgumentType;
        public ToSyntaxEditor.DocumentStateChangedHandler OnDocumentStateChanged;

        private DateTime m_FileLastWriteTime;        // das zum letzen mal bekannte Schreib-Datum (damit bei Look-LostFocus nicht bei JEDER Aktion der Nachfrage durchgeführt wird)


        // 11.09.2008 "externe" Datenstruktur bzw. Referenz (entspricht dem aktiven Projekt der zu editierenden Datei)
        internal ToEnvironment EditorEnvironment
        {
            // Prefers the environment stored in this editor, then falls back to the tabbed editor
            // set by Init, and gives null when neither exists, for example before Init.
            get
            {
                ToEnvironment oEx = null;
                if (m_EditorEnvironment != null)
                    return m_EditorEnvironment;
                else
                    if (m_poTabbedSyntaxEditor != null)
                    return m_poTabbedSyntaxEditor.EditorEnvironment;
                return oEx;
            }
        }
        private ToEnvironment m_EditorEnvironment;


        //  18.01.2008 ExternTag zum Ablegen von bel. Zusatzinfos pro Editor (Registerkarte)
        private object externTag;
        public object ExternTag
        {
            get { return externTag; }
            set { externTag = value; }
        }


        #region Pull-Events

        public event SpecialKeyDownInternHandler OnSpecialKeyDown;
        /// <summary>
        /// A key counts as handled only when a handler is attached and returns true. Without a tab
        /// page, the index passed is 0.
        /// </summary>
        internal bool RaiseOnSpecialKeyDown(Keys keys)    // internal, da 'ToSyntaxEditorInt' Folgemethode (damit dort nur der Event-Handler implementiert wird)
        {
            bool bHandled = false;
            if (OnSpecialKeyDown != null)
            {
                int nTabPageIndex = 0;
                if (m_poTabPage != null)
                    nTabPageIndex = m_poTabPage.GetIndex();
                bHandled = OnSpecialKeyDown(nTabPageIndex, keys);
            }
            return bHandled;
        }


        public event PasteDragDropHandler OnPasteDragDropNew;
        /// <summary>
        /// sgDropText is null unless a handler supplies text, and true means the handler dealt with
        /// the paste or drop. Unlike the key event, a missing tab page is reported as index -1.
        /// </summary>
        internal bool RaiseOnPasteDragDrop(ePasteDragDropSource ePasteDragDropSource,
                                           IDataObject dataObj,
                                           out string sgDropText)
        {
            sgDropText = null;
            bool bHandled = false;
            if (OnPasteDragDropNew != null)
            {
                int nTabPageIndex = -1;
                if (m_poTabPage != null)
                    nTabPageIndex = m_poTabPage.GetIndex();
                bHandled = OnPasteDragDropNew(nTabPageIndex, ePasteDragDropSource, dataObj, out sgDropText);
            }
            return bHandled;
        }


        //  21.01.2008 Easter Egg -> Automatischer Aufruf der WordCompletion im Smart Editing Mode
        internal void CompleteWord()
        {
            editor.CompleteWord();
        }


        //  01.03.2008 Sonderweg / Extrawurst für das interne 'SyntaxEditor'-Control -> Intellisense-Information
        /// <summary>
        /// Tooltip für die unterschiedlichen Typen identifizieren
        /// Tooltip für Variablen / Objekte / Funktionen-Objekte 
        /// </summary>
        /// <param name="sgObjIdent">aktueller Identifizierer</param>
        /// <param name="oTokenDef">=> Ausgabe der Token-Def (Intern-Extern)</param>
        public void SyntaxEditor_ResolveIdentifierType(string sgObjIdent, out LangAddOn.Language.TokenDefinition oTokenDef)
        {
            // Resolves in two steps: OnIdentifyIdentifier classifies the name, then a Variable or
            // InnerObject goes to OnIdentifyVariable and a Function to OnIdentifyFunctionRetVal.
            // oTokenDef stays null when the classifier is missing or returns false, when the
            // matching handler is missing, or for any other identifier type.
            oTokenDef = null;
            eIdentType identType;
            if (this.OnIdentifyIdentifier != null && this.OnIdentifyIdentifier(sgObjIdent, out identType))
            {
                switch (identType)
                {
                    case eIdentType.Variable:   // Variable
                    case eIdentType.InnerObject:
                        if (this.OnIdentifyVariable != null)
                            this.OnIdentifyVariable(sgObjIdent, out oTokenDef);
                        break;
                    case eIdentType.Function:	// Funktion
                        if (this.OnIdentifyFunctionRetVal != null)
                            this.OnIdentifyFunctionRetVal(sgObjIdent, out oTokenDef);
                        break;
                }
            }
        }


        //  02.05.2008 Sonderweg für das interene SyntaxEditor.Ctrl -> Ermittlung des Typs eines Funktions-Arguments
        public void SyntaxEditor_ResolveFunctionArgumentType(string FunctionName, int ArgIndex, out LangAddOn.Language.TokenDefinition oTokenDef)
        {
            // The function name and argument index pass through unchanged; oTokenDef stays null
            // when no handler is attached.
            oTokenDef = null;
            if (this.OnIdentifyFunctionArgumentType != null)
                this.OnIdentifyFunctionArgumentType(FunctionName, ArgIndex, out oTokenDef);
        }


        public event GetToolTipTextForTokenHandler OnGetToolTipTextForToken;
        /// <summary>
        /// Empty text from the handler becomes null, so the caller gets null both when no handler
        /// is attached and when the handler has nothing to show.
        /// </summary>
        public string SyntaxEditor_OnGetToolTipTextForToken(ActiproSoftware.SyntaxEditor.SyntaxEditor syntaxEditor, TokenContext forToken, bool bCoursorHoversSelection)
        {
            string retVal = null;
            if (this.OnGetToolTipTextForToken != null)
            {
                retVal = OnGetToolTipTextForToken(syntaxEditor, forToken, bCoursorHoversSelection);
                if (string.IsNullOrEmpty(retVal))
                    retVal = null;
            }
            return retVal;
        }

        public string GetHelpString(string parentIterfaceName, string implementingIterfaceName, string Name, LangAddOn.Interfaces.eItemType itemType)
        {
            string hs = "Anfrage für HelpString für " + parentIterfaceName + "." + implementingIterfaceName + "." + Name;
            if (itemType == LangAddOn.Interfaces.eItemType.SUB)
                hs += "_SUB_";
            else if (itemType == LangAddOn.Interfaces.eItemType.FUNCTION)
                hs += "_FUNCTION_";
            else if (itemType == LangAddOn.Interfaces.eItemType.PROPERTY)
                hs += "_PROPERTIES_";
            else
                hs += "_UNKNOWN_";
            return null;
        }


        //  29.12.2008 IntelliPrompt-Information (EASY-Format) - hier HTML
        public event IntelliPromptHRefClickHandler OnIntelliPromptHRefClick;
        /// <summary>
        /// Passes the clicked link straight to the host; unlike most events here, no tab index is
        /// attached.
        /// </summary>
        public void RaiseIntelliPromptTipLinkClickExt(string hRefLink)
        {
            if (OnIntelliPromptHRefClick != null)
            {
                OnIntelliPromptHRefClick(hRefLink);
            }
        }  // RaiseIntelliPromptTipLinkClickExt



        public event QueryContextMenuInternHandler OnQueryContextMenu;
        /// <summary>
        /// contextMenu is passed by reference, so a handler can replace the menu object the caller
        /// holds. A missing tab page is reported as -1.
        /// </summary>
        internal void RaiseOnQueryContextMenu(ref EditorContextMenu contextMenu,
                                              eContextMenuContext context,
                                              Control control,
                                              Point menuLocation)
        {
            if (OnQueryContextMenu != null)
            {
                int nTabPageIndex = -1;
                if (m_poTabPage != null)
                    nTabPageIndex = m_poTabPage.GetIndex();
                OnQueryContextMenu(nTabPageIndex, context, ref contextMenu, control, menuLocation);
            }
        }


        public delegate void DocumentStateChangedHandler(int nTabIndex,
                                                         bool bFileStateChanged);
        /// <summary>
        /// bFileStateChanged is passed through as given, and the modified-changed handler below
        /// passes false. Index 0 is used when no tab page is bound.
        /// </summary>
        internal void RaiseOnDocumentStateChanged(bool bFileStateChanged)
        {
            int nTabPageIndex = 0;
            if (m_poTabPage != null)
                nTabPageIndex = m_poTabPage.GetIndex();
            if (OnDocumentStateChanged != null)
                OnDocumentStateChanged(nTabPageIndex, bFileStateChanged);
        }

        /// <summary>
        /// A change of the editor's modified flag is not a change of the file on disk, hence false.
        /// </summary>
        private void SyntaxEditor_DocumentModifiedChanged(object sender, EventArgs e)
        {
            this.RaiseOnDocumentStateChanged(false);
        }


        public event DocumentSelectionChangedHandler OnDocumentSelectionChanged;
        /// <summary>
        /// nLine and nCol are forwarded as received, with tab index 0 when no tab page is bound.
        /// </summary>
        internal void RaiseOnDocumentSelectionChanged(int nLine, int nCol)
        {
            if (this.OnDocumentSelectionChanged != null)
            {
                int nTabPageIndex = 0;
                if (m_poTabPage != null)
                    nTabPageIndex = m_poTabPage.GetIndex();
                this.OnDocumentSelectionChanged(nTabPageIndex, nLine, nCol);
            }
        }

        #endregion



        #region Methods&Events -> FileSystemWatcher (Dateiänderungs-Überwachung für offene Dateien)

        public bool LoadFile()
        {
            return editor.LoadFile();
        }

        public bool LoadFile(string sgFileName, eEncoding encoding)
        {
            return editor.LoadFile(sgFileName, encoding);
        }


        public bool IsFileWriteProtected
        {
            get
            {
                // Example: for a document whose FileNamePath is "", File.Exists is false, so this
                // returns false and every later read goes to the disk again.
                if (!m_isWriteProtected.HasValue)
                {
                    bool isWriteProtected = false;
                    if (File.Exists(this.FileNamePath))
                    {
                        isWriteProtected = ((System.IO.File.GetAttributes(this.FileNamePath) & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly);
                        m_isWriteProtected = isWriteProtected;
                    }
                    return isWriteProtected;
                }
                else
                    return m_isWriteProtected.Value;
            }
        }

        // 16.02.2008 Ereignisfunktion für Dateiänderung
        public event DocumentExternalModificationHandler OnDocumentExternalModification;

        /// <summary>
        /// The watcher handlers call this, and the watcher has no SynchronizingObject set, so it
        /// runs on a thread-pool thread. Tab index -1 is reported when no tab page is bound.
        /// </summary>
        private void RaiseDocumentExternalModification(eFileModificationType eFileModificationType)
        {
            if (OnDocumentExternalModification != null)
            {
                int nTabPageIndex = -1;
                if (m_poTabPage != null)
                    nTabPageIndex = m_poTabPage.GetIndex();
                OnDocumentExternalModification(nTabPageIndex, eFileModificationType);
            }
        }


        /// <summary>
        /// Aktiviert die Über-wachung der Datei auf Änderungen "von außen" (benötigt das fertig geladene Objekt!!)
        /// => Problematisch, da die Datei bereits geöffnet ist, somit von der Generierung geschützt werden muss
        /// </summary>
        internal void ActivateFileModificationWatch(string sgFileName)
        {
            // Does nothing when the file does not exist, which leaves any earlier watcher in
            // place.
            if (File.Exists(sgFileName))
            {
                if (this.FileWatcher != null)
                {
                    // The old watcher is unhooked and disposed first, so only one watcher per
                    // editor raises events.
                    this.FileWatcher.Deleted -= this.m_fileSystemWatcher_Deleted_Handler;
                    this.FileWatcher.Renamed -= this.m_fileSystemWatcher_Renamed_Handler;
                    this.FileWatcher.Changed -= this.m_fileSystemWatcher_Changed_Handler;
                    this.FileWatcher.Dispose();
                    this.FileWatcher = null;
                }
                // Recording the current write time means that later Changed events which do not
                // move that time forward are ignored.
                m_FileLastWriteTime = File.GetLastWriteTime(sgFileName);
                m_isWriteProtected = null;

                // The watcher covers the file's folder, filtered to the file's name. FileName and
                // DirectoryName report renames and deletes, Attributes reports read-only changes,
                // and LastWrite reports content saves.
                this.FileWatcher = new FileSystemWatcher();
                this.FileWatcher.Path = Path.GetDirectoryName(sgFileName);
                this.FileWatcher.Filter = Path.GetFileName(sgFileName);
                this.FileWatcher.NotifyFilter = (NotifyFilters.FileName | NotifyFilters.DirectoryName |
                                                 NotifyFilters.Attributes | NotifyFilters.LastWrite);
                // Verankern des Filters / MICROSOFT: Groß/Kleinschreibung spielt keine Rolle
                this.FileWatcher.Deleted += this.m_fileSystemWatcher_Deleted_Handler;
                // These delegates are built in RegisterEvents, which the constructor runs. Adding
                // a null delegate to an event adds nothing, so without that step no events would
                // arrive.
                this.FileWatcher.Renamed += this.m_fileSystemWatcher_Renamed_Handler;
                this.FileWatcher.Changed += this.m_fileSystemWatcher_Changed_Handler;
                // Events start only now, after the path, filter and handlers are all set.
                this.FileWatcher.EnableRaisingEvents = true;
            }
        }


        internal void m_fileSystemWatcher_Renamed(object sender,
                                                  RenamedEventArgs e)
        {
            string sgFilenamePath = null;

            // This callback arrives on a watcher thread, so FileNamePath is read through the
            // editor's InvokeOnDispatcher and kept in a captured local for the comparison below.
            Action actionSetModified = delegate
            {
                sgFilenamePath = this.FileNamePath;
            };

            editor.InvokeOnDispatcher(actionSetModified);

            // If the new full path equals the open file's path, ignoring case, something was
            // renamed onto this file, and that counts as a content change; any other rename means
            // the file left its name. Example: with x.py open, renaming x.tmp to x.py gives
            // Changed, while renaming x.py to y.py gives Renamed.
            if (sgFilenamePath != null &&
                e.FullPath != null &&
                string.Compare(sgFilenamePath, e.FullPath, true) == 0)
                this.RaiseDocumentExternalModification(eFileModificationType.Changed);  // geänderter Datumsstempel
            else
                this.RaiseDocumentExternalModification(eFileModificationType.Renamed);   // umbenannte Datei (also vorhandene Datei verschwunden)
        }


        internal void m_fileSystemWatcher_Changed(object sender,
                                                  FileSystemEventArgs e)
        {
            if (e != null &&
                e.FullPath != null)
            {
                // A single save often raises several Changed events, so only a write time later
                // than the stored one raises the event, and the stored time then advances.
                // Example: stored time T, and two events both read T+1 s; the first raises and
                // stores T+1 s, and the second sees no increase and is dropped. A missing file
                // raises nothing here.
                if (File.Exists(e.FullPath))
                {
                    // nur fortfahren, wenn neuer als letztes Mal: File.GetLastWriteTime(e.FullPath) > m_FileLastWriteTime
                    if (File.GetLastWriteTime(e.FullPath) > m_FileLastWriteTime)
                    {
                        this.RaiseDocumentExternalModification(eFileModificationType.Changed);
                        m_FileLastWriteTime = File.GetLastWriteTime(e.FullPath);
                    }
                }
                // Cleared on every Changed event, even one that raised nothing, because an
                // Attributes change such as toggling read-only also arrives as Changed.
                m_isWriteProtected = null;
            }
        }


        internal void m_fileSystemWatcher_Deleted(object sender,
                                                  FileSystemEventArgs e)
        {
            // Checked again at handling time, so a file that was deleted and already recreated, as
            // some save routines do, is not reported as deleted.
            if (e != null
                && e.FullPath != null
                && !File.Exists(e.FullPath))
                this.RaiseDocumentExternalModification(eFileModificationType.Deleted);
        }


        public bool SaveFile()
        {
            return editor.SaveFile();
        }

        public bool SaveFile(string sgFileName,
                             eEncoding encoding,
                             NILineTerminator lineEndStyle)
        {
            return editor.SaveFile(sgFileName, encoding, lineEndStyle);
        }


        /// <summary>
        /// ASCII and UNKNOWN both map to Encoding.Default rather than a 7-bit ASCII encoding. Any
        /// unlisted value falls back to Encoding.Unicode, which is UTF-16 little-endian.
        /// Encoding.UTF8 has a byte order mark as its preamble.
        /// </summary>
        internal static Encoding GetEncodingForEnum(eEncoding nEncoding)
        {
            Encoding encoding = Encoding.Unicode;
            switch (nEncoding)
            {
                case eEncoding.ASCII: encoding = Encoding.Default; break;
                case eEncoding.UNICODE: encoding = Encoding.Unicode; break;
                case eEncoding.UTF7: encoding = Encoding.UTF7; break;
                case eEncoding.UTF8: encoding = Encoding.UTF8; break;
                case eEncoding.BIGENDIANUNICODE: encoding = Encoding.BigEndianUnicode; break;
                case eEncoding.UTF32: encoding = Encoding.UTF32; break;
                case eEncoding.UNKNOWN: encoding = Encoding.Default; break;
                // => dann ergibt sich eventuell eine neue Codierung im Rahmen der 'EncodingDetection'
                default: encoding = Encoding.Unicode; break;
            }
            return encoding;
        }

        #endregion


        /// <summary>
        /// Reports the language editor's current eEncoding, which GetEncodingForEnum can turn into
        /// a System.Text.Encoding.
        /// </summary>
        public eEncoding FileEncoding
        {
            get
            {
                return editor.FileEncoding;
            }
        }

        public string DefaultEmptyFileName
        {
            get
            {
                return editor.DefaultEmptyFileName;
            }
            set
            {
                editor.DefaultEmptyFileName = value;
            }
        }

        #region Print => complete Document

        public bool PrintDocument(bool showDialog)
        {
            return editor.PrintDocument(showDialog);
        }

        public bool PrintDocumentPreView()
        {
            return editor.PrintDocumentPreView();
        }

        #endregion

        public void ShowFindReplaceDlg()
        {
            editor.ShowFindReplaceDlg();
        }

        public void ShowGoToLineDlg()
        {
            // The help handler is attached only while the modal dialog is open. The form is
            // disposed explicitly because a form shown with ShowDialog is not disposed when it
            // closes; MainControl is the dialog's owner.
            GoToLineForm oGP = new GoToLineForm(this);
            ShowHelpEventHandler helpHandler = new ShowHelpEventHandler(this.RaiseOnShowHelp);
            oGP.OnShowHelp += helpHandler;
            oGP.ShowDialog(MainControl);
            oGP.OnShowHelp -= helpHandler;
            oGP.Dispose();
        }

        #region Show TypeLibDlg

        public string[] ShowTypeLibDlg(string[] PreSelectedElements)
        {
            // Returns the dialog's SelectedElements only when the dialog closes with OK, and null
            // otherwise.
            string[] retVal = null;
            Dialoge.TypelibForm oTK = new Dialoge.TypelibForm(PreSelectedElements);
            ShowHelpEventHandler helpHandler = new ShowHelpEventHandler(this.RaiseOnShowHelp);
            oTK.OnShowHelp += helpHandler;
            if (oTK.ShowDialog(MainControl) == DialogResult.OK)
                retVal = oTK.SelectedElements;
            oTK.OnShowHelp -= helpHandler;
            oTK.Dispose();
            return retVal;
        }

        #endregion

        public void ShowStyleEditorDlg()
        {
            editor.ShowStyleEditorDlg();
        }

        #region TabPage

        public ToTabPageEx TabPage
        {
            get { return m_poTabPage; }
        }


        /// <summary>
        /// Returns the language editor's settings object; ToggleSmartInfoCommand changes values on
        /// it directly.
        /// </summary>
        public IToSyntaxEditorSettings GetSettings()
        {
            return editor.GetSettings();
        }


        /// <summary>
        /// Returns the ToSyntaxEditorInt facade created in the constructor, typed as IToDocument.
        /// </summary>
        public IToDocument GetInterface()
        {
            return m_poDocumentInt;
        }


        public ToTabbedSyntaxEditor GetMainForm()
        {
            // Null until Init has bound a tab page.
            if (m_poTabPage != null)
                return m_poTabPage.GetMainForm();
            else
                return null;
        }

        /// <summary>
        /// True while the host suppresses dialogs (ITabbedSyntaxEditor.SuppressDialogs).
        /// </summary>
        internal bool HostSuppressesDialogs
        {
            get
            {
                ToTabbedSyntaxEditor mainForm = GetMainForm();
                // False when no tab page is bound or when the main form has no interface manager.
                return mainForm != null && mainForm.GetInterfaceManager() != null && mainForm.GetInterfaceManager().SuppressDialogs;
            }
        }

        #endregion


        #region Methods / Properties of MainControl

        /// <summary>
        /// Reads and writes in this region go straight to the language editor; nothing is cached
        /// here.
        /// </summary>
        internal Control MainControl
        {
            get { return editor.MainControl; }
        }

        public string FileNamePath
        {
            get
            {
                // A null path becomes "", so callers such as IsFileWriteProtected can hand it to
                // File.Exists, which returns false for an empty string.
                if (editor.FileNamePath == null)
                    return "";
                return editor.FileNamePath;
            }
        }

        public string Text
        {
            set
            {
                editor.Text = value;
            }
            get
            {
                return editor.Text;
            }
        }

        public bool Modified
        {
            set
            {
                editor.Modified = value;
            }
            get
            {
                return editor.Modified;
            }
        }

        public bool ReadOnly
        {
            set
            {
                editor.ReadOnly = value;
            }
            get
            {
                return editor.ReadOnly;
            }
        }

        public int LineCount
        {
            get
            {
                return editor.LineCount;
            }
        }

        public string FontFamilyName
        {
            set
            {
                editor.FontFamilyName = value;
            }
            get
            {
                return editor.FontFamilyName;
            }
        }

        public float FontSize
        {
            set
            {
                editor.FontSize = value;
            }
            get
            {
                return editor.FontSize;
            }
        }


        public bool Italic
        {
            set
            {
                editor.Italic = value;
            }
            get
            {
                return editor.Italic;
            }
        }

        public bool Bold
        {
            set
            {
                editor.Bold = value;
            }
            get
            {
                return editor.Bold;
            }
        }

        public bool OverwriteMode
        {
            set
            {
                editor.OverwriteMode = value;
            }
            get
            {
                return editor.OverwriteMode;
            }
        }

        public IToUndoRedo UndoRedo
        {
            get { return editor.UndoRedo; }
        }

        public TabbedSyntaxEditor.Languages.ILanguageUtils LanguageUtils
        {
            get
            {
                return editor.LanguageUtils;
            }
        }

        /// <summary>
        /// Set / Gibt die aktuelle Zeilennummer an (auch wenn ReadOnly - wird an den internen BackgroundWorker weitergereicht)
        /// </summary>
        public int ActiveRow
        {
            get { return editor.ActiveRow; }
            set { editor.ActiveRow = value; }
        }

        /// <summary>
        /// Set / Gibt die Spaltennummer an (auch wenn ReadOnly - wird an BackgroundWorker weitergereicht)
        /// </summary>
        public int ActiveColumn
        {
            get { return editor.ActiveColumn; }
            set { editor.ActiveColumn = value; }
        }

        public int VisibleRowCount
        {
            get { return editor.VisibleRowCount; }
        }

        /// <summary>
        /// Set / Gibt die 1. sichtbare Zeile an (auch wenn ReadOnly - wird an BackgroundWorker weitergereicht)
        /// </summary>
        public int FirstVisibleRow
        {
            get { return editor.FirstVisibleRow; }
            set { editor.FirstVisibleRow = value; }
        }

        public string LanguageKey
        {
            set
            {
                editor.LanguageKey = value;
            }
            get
            {
                return editor.LanguageKey;
            }

        }

        #endregion


        #region other Methods / Properties

        internal int Count
        {
            get
            {
                return editor.Count;
            }
        }

        public TabbedSyntaxEditor.Editor.Indicators.ILineIndicators LineIndicatorsManager
        {
            get
            {
                return editor.LineIndicatorsManager;
            }
        }

        public TabbedSyntaxEditor.Editor.Selection.ISelection SelectionManager
        {
            get
            {
                return editor.SelectionManager;
            }
        }


        #endregion



        #region internal Methods
        /// <summary>
        /// Setzt die "letzten" Arrays auf null, damit beim nächsten Redraw alles neu aufgebaut wird
        /// (tritt z.B. auf, wenn neues Projekt zugeordnet wird, dann "NotificationPane-Updates" bei Viewchange => unerwünschter (aber nicht kritischer) Fehler im Debug-Mode)
        /// </summary>
        /// <param name="recurse"></param>
        internal void ResetDoubleBufferCanvas(bool recurse)
        {
            editor.ResetDoubleBufferCanvas(recurse);
        }


        internal bool Focus()
        {
            return editor.Focus();
        }

        internal void Refresh()
        {
            editor.Refresh();
        }


        internal bool AppendText(string textBuffer)
        {
            return editor.AppendText(textBuffer);
        }

        internal bool AppendTextAtCursorPos(string textBuffer)
        {
            return editor.AppendTextAtCursorPos(textBuffer);
        }

        internal string GetTextLine(int documentLineIndex)
        {
            return editor.GetTextLine(documentLineIndex);
        }

        internal void CopyToClipboard()
        {
            editor.CopyToClipboard();
        }

        internal void ExtractToClipboard()
        {
            editor.ExtractToClipboard();
        }

        internal void PasteFromClipboard()
        {
            editor.PasteFromClipboard();
        }

        internal string GetErrorDescription(int nIndex)
        {
            return editor.GetErrorDescription(nIndex);
        }

        internal int GetErrorLineNumber(int nIndex)
        {
            return editor.GetErrorLineNumber(nIndex);
        }

        #endregion

        /// <summary>
        /// z. B. aufgerufen in 'ToMainUI.CloseAndDisposeDocument()' (also kurz vor Dispose der Gesamt-Tab-Seite)
        /// </summary>
        internal void PrepareClose()
        {
            // Events are switched off before the watcher is disposed, so a closing editor raises
            // no further change notifications. The field keeps the disposed watcher, and
            // Dispose(bool) does not touch it.
            editor.PrepareClose();

            if (this.FileWatcher != null)
            {
                this.FileWatcher.EnableRaisingEvents = false;
                this.FileWatcher.Dispose();
            }
        }


        #region Outlining

        internal void ResetLineModificationState()
        {
            editor.ResetLineModificationState();
        }

        #region Outlining

        internal void CollapseAllNodes()
        {
            editor.CollapseAllNodes();
        }

        internal void ExpandAllNodes()
        {
            editor.ExpandAllNodes();
        }

        internal void ToggleCurrNode()
        {
            editor.ToggleCurrNode();
        }

        #endregion

        internal void ToggleSmartInfoCommand()
        {
            // Reads and writes EnableSmartInfos on the object from GetSettings, so true becomes
            // false and false becomes true.
            var setting = GetSettings();
            setting.EnableSmartInfos = !setting.EnableSmartInfos;
        }

        internal int CurrentLine()
        {
            return editor.CurrentLine();
        }

        internal void GotoLine(int line)
        {
            editor.GotoLine(line);
        }

        #endregion

        #region Indicator-Stuff


        public event IndicatorMarginClickedInternHandler OnIndicatorMarginClicked;
        /// <summary>
        /// Returns true only when a handler is attached and reports the click as handled; tab index
        /// 0 is used when no tab page is bound.
        /// </summary>
        internal bool RaiseIndicatorMarginClicked(int line, Keys keys, MouseButtons mouseButton)
        {
            bool bHandled = false;
            if (OnIndicatorMarginClicked != null)
            {
                int nTabPageIndex = 0;
                if (m_poTabPage != null)
                    nTabPageIndex = m_poTabPage.GetIndex();
                bHandled = OnIndicatorMarginClicked(nTabPageIndex, line, keys, mouseButton);
            }
            return bHandled;
        }

        #endregion


        #region ContextMenu-Stuff


        public event ShowHelpEventHandler OnShowHelp;
        /// <summary>
        /// The tabIndex argument is not passed on: handlers receive this editor's own tab page
        /// index, or 0 when none is bound. The signature matches ShowHelpEventHandler, so the
        /// dialogs above use this method as their help handler.
        /// </summary>
        internal virtual void RaiseOnShowHelp(int tabIndex,
                                              eHelpContext context)
        {
            if (this.OnShowHelp != null)
            {
                int nTabPageIndex = 0;
                if (m_poTabPage != null)
                    nTabPageIndex = m_poTabPage.GetIndex();

                this.OnShowHelp(nTabPageIndex, context);
            }
        }
        #endregion


        #region IDisposable Support
        /// <summary>
        /// Guards Dispose(bool) so that only the first call disposes the language editor.
        /// </summary>
        private bool disposedValue = false; // So ermitteln Sie überflüssige Aufrufe

        /// <summary>
        /// Disposes only the language editor; the file watcher is released by PrepareClose. With
        /// disposing false nothing is released, but the object is still marked as disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (editor != null)
                    {
                        editor.Dispose();
                    }
                }

                disposedValue = true;
            }
        }

        // Dieser Code wird hinzugefügt, um das Dispose-Muster richtig zu implementieren.
        public void Dispose()
        {
            // Ändern Sie diesen Code nicht. Fügen Sie Bereinigungscode in Dispose(ByVal disposing As Boolean) weiter oben hinzu.
            Dispose(true);
        }
        #endregion



        /// <summary>
        /// Type 1 creates a VbsEditor; any other value, including 0, creates the Python editor. The
        /// editor must exist before its control is added to the panel and before RegisterEvents,
        /// which calls editor.RegisterEvents. The tab page and the tabbed editor stay null until
        /// Init.
        /// </summary>
        public ToSyntaxEditor(DDEditorContainerPanel dDEditorContainerPanel, int theType)
        {
            m_editorContainerPanel = dDEditorContainerPanel;

            switch (theType)
            {
                case 1:
                    editor = new VbsEditor(this);
                    break;
                default:
                    editor = CreatePythonEditor();
                    break;
            }           
          
            // This runs while DDEditorContainerPanel is still inside InitializeComponent, so the
            // editor's control comes before the splitter and outline panel in that panel's
            // Controls.
            m_editorContainerPanel.Controls.Add(editor.MainControl);

            this.m_poTabPage = null;
            this.m_poTabbedSyntaxEditor = null;
            m_poDocumentInt = new ToSyntaxEditorInt(this);
            RegisterEvents();

            SimpleBorder border = new SimpleBorder();
            border.Style = SimpleBorderStyle.None;
        }


        ~ToSyntaxEditor()
        {
        }

        /// <summary>
        /// Kept out of the constructor, so that a runtime without WPF fails only when a Python
        /// editor is really created.
        /// </summary>
        private ILanguageEditor CreatePythonEditor()
        {
            return new PythonEditor(this);
        }


        internal void Deactivate()
        {
            editor.Deactivate();
        }

        public void ResetCommandLinks()
        {
            editor.ResetCommandLinks();
        }

        /// <summary>
        /// 27.10.2008 
        /// wird durch .ApplicationProxy.ScriptEditorBridge.ToMainUI.MatchDocToTabEditor aufgerufen ...
        /// </summary>
        internal void Init(ToTabPageEx toTabPageEx)
        {
            // A null tab page leaves the editor unbound: events keep their default index, and
            // EditorEnvironment has no tabbed editor to fall back to.
            if (toTabPageEx != null)
            {
                this.m_poTabPage = toTabPageEx;
                this.m_poTabbedSyntaxEditor = toTabPageEx.GetMainForm();
            }
        }


        /// <summary>
        /// Builds the three watcher delegates once. ActivateFileModificationWatch adds and removes
        /// these same instances, and removal needs the same instances to match.
        /// </summary>
        private void RegisterEvents()
        {
            this.m_fileSystemWatcher_Deleted_Handler = new FileSystemEventHandler(this.m_fileSystemWatcher_Deleted);
            this.m_fileSystemWatcher_Changed_Handler = new FileSystemEventHandler(this.m_fileSystemWatcher_Changed);
            this.m_fileSystemWatcher_Renamed_Handler = new RenamedEventHandler(this.m_fileSystemWatcher_Renamed);

            editor.RegisterEvents();
        }
    }
}
