/*
 * Wraps an Actipro WPF SyntaxEditor inside a WinForms ElementHost and exposes it through
 * ILanguageEditor: caret and row access, text, fonts, outlining, parse errors, file load and save,
 * printing, and find/replace. The constructor builds the hosted control and the settings,
 * line-indicator and selection managers, which all share one editor instance. RegisterEvents hooks
 * the editor's events, which then forward modification, selection, key, context-menu, drag-drop
 * and margin-click activity to the owning ToSyntaxEditor as raised events. Load and save map
 * eEncoding values through ToSyntaxEditor and pause or re-arm its file watcher, keeping the chosen
 * encoding and line ending for the parameterless SaveFile. Rows and columns are 0-based inside the
 * editor, while CurrentLine, GotoLine, error line numbers and raised events use 1-based values.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Printing;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Text.Languages.Python;
using ActiproSoftware.Text.Languages.Python.Implementation;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;
using TabbedSyntaxEditor.Editor.Indicators;
using TabbedSyntaxEditor.Editor.Selection;
using TabbedSyntaxEditor.GUI;
using Control = System.Windows.Controls.Control;
using DataObject = System.Windows.Forms.DataObject;
using IDataObject = System.Windows.Forms.IDataObject;

namespace TabbedSyntaxEditor.Editor;

public partial class PythonEditor : ILanguageEditor, IDisposable
{
    /// <summary>
    /// Starts empty so that the first assignment of "PYTHON" passes the equality check in
    /// LanguageKey and installs the language.
    /// </summary>
    private String languageKey = "";
    /// <summary>
    /// Owner that receives every raised event and supplies the file watcher, tab page, main form
    /// and Python path used here.
    /// </summary>
    internal ToSyntaxEditor editorManager;
    /// <summary>
    /// Wraps the same editor instance; GetSettings returns its interface and LanguageKey refreshes
    /// its quick-info provider.
    /// </summary>
    private WpfSyntaxEditorSettings m_poSettings;
    private WpfLineIndicatorsManager m_lineIndicatorsManager;
    private WpfSelectionManager m_selectionManager;
    private ActiproSoftware.Windows.Controls.SyntaxEditor.SyntaxEditor syntaxeditor;
    /// <summary>
    /// Created lazily by FindEditAction and reused after that.
    /// </summary>
    private IEditAction findEditAction;
    /// <summary>
    /// Holds a form only while ShowFindReplaceDlg's modal dialog is open.
    /// </summary>
    private WpfFindReplaceForm findReplaceForm;

    /// <summary>
    /// Updated by a successful load or save; the parameterless SaveFile writes with this encoding.
    /// </summary>
    private eEncoding m_FileEncoding = eEncoding.UTF8;
    /// <summary>
    /// Changed only by a successful SaveFile, because loading does not record a line ending.
    /// </summary>
    private NILineTerminator m_FileLineEndStyle = NILineTerminator.CarriageReturnNewline;
    /// <summary>
    /// Used only when FindReplaceOptions finds no tab page control to take shared options from.
    /// </summary>
    private ActiproSoftware.SyntaxEditor.FindReplaceOptions findReplaceOptions = new();
    private ToEnvironment m_EditorEnvironment;
    /// <summary>
    /// Static, so every instance seeds the open dialog's file name with the application startup
    /// folder.
    /// </summary>
    public static String m_sgRootPath = System.Windows.Forms.Application.StartupPath;

    /// <summary>
    /// Title used for printing when the document has no file name.
    /// </summary>
    public String DefaultEmptyFileName { get; set; } = "NoName.py";

    public PythonEditor(ToSyntaxEditor editorManager)
    {
        // Every raised event, file-watch call and tab update in this class goes through this
        // reference.
        this.editorManager = editorManager;
        WPFLib.WPFControl editCtrl = new();
        System.Windows.Forms.Integration.ElementHost container = new();
        container.Dock = System.Windows.Forms.DockStyle.Fill;
        container.Child = editCtrl;
        // The ElementHost is the control handed to WinForms dialogs and used for screen-to-client
        // conversion.
        MainControl = container;
        syntaxeditor = editCtrl.GetCBEdit();
        m_poSettings = new WpfSyntaxEditorSettings(syntaxeditor);
        m_lineIndicatorsManager = new WpfLineIndicatorsManager(syntaxeditor);
        m_selectionManager = new WpfSelectionManager(syntaxeditor);
        // The built-in menu is turned off because SyntaxEditor_ContextMenuRequested asks the host
        // to build the menu.
        syntaxeditor.IsDefaultContextMenuEnabled = false;
        syntaxeditor.AllowDrop = true;
        syntaxeditor.AllowDrag = true;
        syntaxeditor.CanCutCopyDragWithRtf = true;
        syntaxeditor.CanCutCopyDragWithHtml = true;
        // Runs last, after the editor and all three managers exist.
        ResetCommandLinks();
    }

    private void SyntaxEditor_DocumentModifiedChanged(object sender, EventArgs e)
    {
        // Modification-flag changes report false here, while a successful load or save reports
        // true.
        editorManager.RaiseOnDocumentStateChanged(false);
    }

    protected void SyntaxEditor_SelectionChanged(object sender, EditorViewSelectionEventArgs e)
    {
        int iColumn = e.CaretCharacterColumn;
        int iLine = e.CaretPosition.Line;
        // Example: a caret on line index 0 at column 0 is reported as (1, 1).
        editorManager.RaiseOnDocumentSelectionChanged(iLine + 1, iColumn + 1);
    }

    public int ActiveColumn
    {
        get
        {
            try
            {
                // Returns -1 when the editor throws, for example when there is no active view.
                return syntaxeditor.ActiveView.Selection.CaretCharacterColumn;
            }
            catch (Exception)
            {
                return -1;
            }
        }
        set
        {
            try
            {
                // Column values are character offsets within the caret's current line. A value is
                // accepted up to the line's end offset, not past it. Any other value is silently ignored.
                TextPosition pos = syntaxeditor.ActiveView.Selection.CaretPosition;
                ITextSnapshotLine line = syntaxeditor.Document.CurrentSnapshot.Lines[pos.Line];
                if (line != null)
                {
                    int lineStart = line.StartOffset;
                    // Example: on a line from offset 100 to 110, a value of 10 moves the caret to
                    // offset 110, and 11 is rejected.
                    if ((value >= 0) && (((value + lineStart) <= line.EndOffset)))
                        syntaxeditor.ActiveView.Selection.CaretOffset = (value + lineStart);
                }
            }
            catch (Exception)
            {
            }
        }
    }

    public int ActiveRow
    {
        get
        {
            try
            {
                TextPosition pos = syntaxeditor.ActiveView.Selection.CaretPosition;
                // 0-based line index; -1 if reading the caret throws.
                return pos.Line;
            }
            catch (Exception)
            {
                return -1;
            }
        }
        set
        {
            try
            {
                // The current character column is kept while moving to the new line, at most its end.
                int colIndex = syntaxeditor.ActiveView.Selection.CaretCharacterColumn;
                // Out-of-range rows are ignored and the caret stays where it is.
                if ((value >= 0) && (value < syntaxeditor.Document.CurrentSnapshot.Lines.Count))
                {
                    ITextSnapshotLine line = syntaxeditor.Document.CurrentSnapshot.Lines[value];
                    if (line != null)
                        syntaxeditor.ActiveView.Selection.CaretOffset = (line.StartOffset + Math.Min(colIndex, line.EndOffset - line.StartOffset));
                }
            }
            catch (Exception)
            {
            }
        }
    }

    public int Count
    {
        get
        {
            // Only LL parser results carry errors here; any other ParseData, including null,
            // counts as zero errors.
            if (syntaxeditor.Document.ParseData is ActiproSoftware.Text.Parsing.LLParser.ILLParseData parseData)
                return parseData.Errors.Count();
            return 0;
        }
    }

    public eEncoding FileEncoding => m_FileEncoding;


    public String FileNamePath => syntaxeditor.Document.FileName;

    public int FirstVisibleRow
    {
        get
        {
            try
            {
                // 0-based index of the first line in the visible range; -1 if the view throws.
                TextSnapshotRange range = syntaxeditor.ActiveView.VisibleViewLines.SnapshotRange;
                TextPosition position = range.StartPosition;
                return position.Line;
            }
            catch (Exception)
            {
                return -1;
            }
        }
        set
        {
            try
            {
                // set first visible line
                syntaxeditor.ActiveView.Scroller.ScrollTo(new TextViewScrollState(new TextPosition(value, -1)));
            }
            catch (Exception)
            {
            }
        }
    }

    public String FontFamilyName
    {
        get => syntaxeditor.FontFamily.Source;
        set
        {
            syntaxeditor.FontFamily = new FontFamily(value);
        }
    }

    public float FontSize
    {
        // The editor stores pixels (96 per inch), and callers see points; 16 px reads as 12 pt.
        get => (float)PixelsToPoints(syntaxeditor.FontSize);
        set
        {
            double size = PointsToPixels(value);
            syntaxeditor.FontSize = size;
            // The line-number margin follows the text size so both stay the same height.
            syntaxeditor.LineNumberMarginFontSize = (double)size;
        }
    }
    internal static double PointsToPixels(double points)
    {
        const double pointsInInch = 72;
        const double pixelsInInch = 96;

        // Example: 9 pt × 96 / 72 = 12 px.
        return points * pixelsInInch / pointsInInch;
    }

    internal static double PixelsToPoints(double pixels)
    {
        const double pointsInInch = 72;
        const double pixelsInInch = 96;

        // Example: 16 px × 72 / 96 = 12 pt.
        return pixels * pointsInInch / pixelsInInch;
    }

    public bool Bold
    {
        // Reads and writes the ambient style of the whole-text classification in the registry's
        // shared Instance, so every editor reading that registry sees the change; an unset (null)
        // value reads as false.
        get => AmbientHighlightingStyleRegistry.Instance[WholeTextTagger.WholeTextClassificationType].Bold == true;
        set => AmbientHighlightingStyleRegistry.Instance[WholeTextTagger.WholeTextClassificationType].Bold = value;
    }

    public bool Italic
    {
        // Same shared whole-text style as Bold; an unset (null) value reads as false.
        get => AmbientHighlightingStyleRegistry.Instance[WholeTextTagger.WholeTextClassificationType].Italic == true;
        set => AmbientHighlightingStyleRegistry.Instance[WholeTextTagger.WholeTextClassificationType].Italic = value;
    }

    public bool IsFileWriteProtected => editorManager.IsFileWriteProtected;

    public String LanguageKey
    {
        get => languageKey;
        set
        {
            // Upper-casing makes the key case-insensitive; a null value stays null.
            value = value?.ToUpper();
            if (value == languageKey)
                return;
            // Only "PYTHON" installs a language; any other new key leaves languageKey and the
            // current language as they are.
            if (value == "PYTHON")
            {
                languageKey = "PYTHON";
                syntaxeditor.Document.Language = new PythonSyntaxLanguage(PythonVersion.Version3);
                // If the Python folder is missing, the project's search paths are left unchanged,
                // and the Resource folder is not added either.
                if (Directory.Exists(editorManager.m_Pythonpath))
                {
                    var project = syntaxeditor.Document.Language.GetProject();
                    // The paths are rebuilt in this order: Lib, Lib\site-packages, then the
                    // application's Resource folder, each added only if it exists.
                    project.SearchPaths.Clear();
                    var libDir = Path.Combine(editorManager.m_Pythonpath, "Lib");
                    if (Directory.Exists(libDir))
                        project.SearchPaths.Add(libDir);
                    var sitePackageDir = Path.Combine(libDir, "site-packages");
                    if (Directory.Exists(sitePackageDir))
                        project.SearchPaths.Add(sitePackageDir);
                    var execDir = Path.Combine(System.Windows.Forms.Application.StartupPath, "Resource");
                    if (Directory.Exists(execDir))
                        project.SearchPaths.Add(execDir);
                }
            }

            // Runs for any key different from the stored one, as long as the document already has
            // a language.
            if (syntaxeditor.Document.Language != null)
            {
                m_poSettings.UpdateQuickInfoProvider();
                var wholeTextTaggerProvider = new ActiproSoftware.Text.Tagging.Implementation.CodeDocumentTaggerProvider<WholeTextTagger>(typeof(WholeTextTagger));
                syntaxeditor.Document.Language.RegisterService(wholeTextTaggerProvider);
            }
        }
    }


    public Languages.ILanguageUtils LanguageUtils => null;

    public int LineCount => syntaxeditor.Document.CurrentSnapshot.Lines.Count;

    /// <summary>
    /// Each read wraps the same manager in a new object, so two reads return different instances.
    /// </summary>
    public Indicators.ILineIndicators LineIndicatorsManager => new WpfLineIndicatorsInt(m_lineIndicatorsManager);

    public bool Modified
    {
        get => syntaxeditor.Document.IsModified;
        set => syntaxeditor.Document.IsModified = value;
    }

    public bool OverwriteMode
    {
        get => syntaxeditor.IsOverwriteModeActive;
        set => syntaxeditor.IsOverwriteModeActive = value;
    }

    public bool ReadOnly
    {
        get => syntaxeditor.Document.IsReadOnly;
        set => syntaxeditor.Document.IsReadOnly = value;
    }

    /// <summary>
    /// Each read wraps the same selection manager in a new object.
    /// </summary>
    public Selection.ISelection SelectionManager => new WpfSelectionInt(m_selectionManager);


    public string Text
    {
        get => syntaxeditor.Text;
        set { syntaxeditor.Text = value; }
    }

    public IToUndoRedo UndoRedo
    {
        get
        {
            IToUndoRedo poUndoRedo = null;

            // Returns null when the document has no undo history.
            if (syntaxeditor.Document.UndoHistory != null)
                poUndoRedo = new WpfUndoRedoInt(syntaxeditor.Document.UndoHistory);

            return poUndoRedo;
        }
    }

    public int VisibleRowCount
    {
        get
        {
            try
            {
                // Counts view lines on screen; -1 if the view throws.
                return syntaxeditor.ActiveView.VisibleViewLines.Count;
            }
            catch (Exception)
            {
                return -1;
            }
        }
    }

    public System.Windows.Forms.Control MainControl { get; private set; }

    public bool AppendText(string textBuffer)
    {
        // Returns the document's own result for the append.
        return syntaxeditor.Document.AppendText(TextChangeTypes.Custom, textBuffer, new TextChangeOptions());
    }

    public bool AppendTextAtCursorPos(string textBuffer)
    {
        // Inserts at the caret offset; any selected text stays in place.
        return syntaxeditor.Document.InsertText(TextChangeTypes.Custom, syntaxeditor.ActiveView.Selection.CaretOffset, textBuffer, new TextChangeOptions());
    }

    public void CompleteWord()
    {
        syntaxeditor.ActiveView.ExecuteEditAction(EditorCommands.RequestIntelliPromptAutoComplete);
    }

    public void CopyToClipboard()
    {
        syntaxeditor.ActiveView.ExecuteEditAction(EditorCommands.CopyToClipboard);
    }

    public void PasteFromClipboard()
    {
        syntaxeditor.ActiveView.ExecuteEditAction(EditorCommands.PasteFromClipboard);

    }

    public void ExtractToClipboard()
    {
        // Cuts the selection, so the text leaves the document.
        syntaxeditor.ActiveView.ExecuteEditAction(EditorCommands.CutToClipboard);
    }

    public int CurrentLine()
    {
        // 1-based document line, as the VBScript editor gives it.
        return (syntaxeditor.ActiveView.Selection.CaretPosition.Line + 1);
    }

    public void Deactivate()
    {
    }

    public void ExpandAllNodes()
    {
        // Expands every outlining node, nested ones included.
        syntaxeditor.Document.OutliningManager.ExpandAllOutlining();
    }

    public void CollapseAllNodes()
    {
        // Collapses only the nodes enumerated directly from the root; nested nodes keep their
        // current state.
        foreach (var node in syntaxeditor.Document.OutliningManager.RootNode)
        {
            node.IsCollapsed = true;
        }
    }

    public void ToggleCurrNode()
    {
        // The node to toggle is found by the caret offset in the current snapshot.
        TextSnapshotOffset o = new TextSnapshotOffset(syntaxeditor.Document.CurrentSnapshot, syntaxeditor.ActiveView.Selection.CaretOffset);
        syntaxeditor.Document.OutliningManager.ToggleOutliningExpansion(o);
    }

    public bool Focus()
    {
        return syntaxeditor.Focus();
    }

    /// <summary>
    /// nIndex is 0-based and must be below Count; ElementAt throws otherwise. Returns null when
    /// there are no LL parse results.
    /// </summary>
    public String GetErrorDescription(int nIndex)
    {
        if (syntaxeditor.Document.ParseData is not ActiproSoftware.Text.Parsing.LLParser.ILLParseData parseData)
            return null;
        return parseData.Errors.ElementAt(nIndex).Description;
    }

    public int GetErrorLineNumber(int nIndex)
    {
        if (syntaxeditor.Document.ParseData is not ActiproSoftware.Text.Parsing.LLParser.ILLParseData parseData)
            return -1;
        // Returns -1 when there are no LL parse results; otherwise 1-based, so an error on line
        // index 4 reports 5.
        return parseData.Errors.ElementAt(nIndex).PositionRange.StartPosition.Line + 1;
    }

    public IToSyntaxEditorSettings GetSettings()
    {
        return m_poSettings.GetInterface();
    }

    public String GetTextLine(int documentLineIndex)
    {
        String strText = "";
        // An out-of-range index returns an empty string rather than throwing.
        if ((documentLineIndex >= 0) && (documentLineIndex < syntaxeditor.Document.CurrentSnapshot.Lines.Count))
        {
            TextRange range = syntaxeditor.Document.CurrentSnapshot.Lines[documentLineIndex].TextRange;
            strText = syntaxeditor.Document.CurrentSnapshot.GetSubstring(range);
        }
        return strText;
    }

    public void GotoLine(int line)
    {
        // Takes a 1-based line: GotoLine(1) puts the caret at line index 0, column 0, and the line
        // is then scrolled to the middle of the view.
        syntaxeditor.ActiveView.Selection.CaretPosition = new TextPosition(line-1, 0);
        syntaxeditor.ActiveView.Scroller.ScrollLineToVisibleMiddle();
    }

    public bool LoadFile()
    {
        System.Windows.Forms.OpenFileDialog saveFileDialog = new System.Windows.Forms.OpenFileDialog
        {
            DefaultExt = "py",
            FileName = m_sgRootPath
        };
        // A cancelled dialog loads nothing.
        if (saveFileDialog.ShowDialog(MainControl) != System.Windows.Forms.DialogResult.OK)
            return false;

        // The dialog path always loads as UTF-8, so the PER_FILE refusal in the overload never
        // applies here.
        eEncoding encoding = eEncoding.UTF8;
        string? fileNamePath = saveFileDialog.FileName;
        return LoadFile(fileNamePath, encoding);
    }

    /// <summary>
    /// Returns false when the file is missing, the encoding is PER_FILE or loading throws; only a
    /// successful load records the encoding, reports the state change and starts watching the
    /// loaded file.
    /// </summary>
    public bool LoadFile(string sgFileName, eEncoding encoding)
    {
        try
        {
            if (File.Exists(sgFileName) && encoding != eEncoding.PER_FILE)
            {
                Encoding loadEncoding = ToSyntaxEditor.GetEncodingForEnum(encoding);
                syntaxeditor.Document.LoadFile(sgFileName, loadEncoding);
                m_FileEncoding = encoding;
                editorManager.RaiseOnDocumentStateChanged(true);
                // The watch uses the name the document holds after loading.
                editorManager.ActivateFileModificationWatch(syntaxeditor.Document.FileName);
            }
            else
            {
                return false;
            }
        }
        catch
        {
            return false;
        }
        return true;
    }

    public void PrepareClose()
    {
    }

    /// <summary>
    /// Returns false when there are no print settings, the dialog is cancelled or no document can
    /// be built; only PrintSystemException is caught, so other exceptions reach the caller.
    /// </summary>
    public bool PrintDocument(bool showDialog)
    {

        try
        {
            IPrintSettings settings = syntaxeditor.PrintSettings;
            if (settings == null)
                return false;


            // The file name, or for an unsaved document the name given for printing.
            String documentTitle = string.IsNullOrEmpty(syntaxeditor.Document?.FileName) ? DefaultEmptyFileName : syntaxeditor.Document.FileName;

            PrintDialog printDialog = new PrintDialog();

            // Without the dialog, or while the host suppresses dialogs, the default queue prints.
            if (showDialog && !editorManager.HostSuppressesDialogs && !(printDialog.ShowDialog() == true))
                return false;

            Size originalPageSize = settings.PageSize;
            // The page size is switched to the printer's printable area only while the fixed
            // document is built, then restored so later prints and previews start from the
            // editor's own size.
            settings.PageSize = new Size(printDialog.PrintableAreaWidth, printDialog.PrintableAreaHeight);
            System.Windows.Documents.FixedDocument document = settings.CreateFixedDocument(syntaxeditor);
            settings.PageSize = originalPageSize;
            if (document == null)
                return false;

            bool bOK = true;
            ToTabbedSyntaxEditor superEdit = editorManager.GetMainForm();
            // The host is asked about the printer only when the main form, its interface manager
            // and a queue name are all present; otherwise printing goes ahead.
            if (superEdit != null && superEdit.GetInterfaceManager() != null && !String.IsNullOrEmpty(printDialog.PrintQueue.Name))
                bOK = superEdit.GetInterfaceManager().RaiseOnPrintWithPrinter(printDialog.PrintQueue.Name);
            if (bOK)
                printDialog.PrintDocument(document.DocumentPaginator, documentTitle);
            // Returns true whether or not the host allowed printing.
            return true;
        }
        catch (PrintSystemException)
        {
            return false;
        }
    }

    public bool PrintDocumentPreView()
    {
        try
        {
            // Returns the editor's own result; print-system errors give false.
            return syntaxeditor.ShowPrintPreviewDialog();
        }
        catch (PrintSystemException)
        {
            return false;
        }
    }

    public void Refresh()
    {

    }

    /// <summary>
    /// Must be called for any of the forwarding in this class to happen; each call adds the
    /// handlers again, so two calls make every event fire twice.
    /// </summary>
    public void RegisterEvents()
    {
        syntaxeditor.DocumentIsModifiedChanged += new RoutedEventHandler(this.SyntaxEditor_DocumentModifiedChanged);
        syntaxeditor.ContextMenuOpening += new System.Windows.Controls.ContextMenuEventHandler(this.SyntaxEditor_ContextMenuRequested);
        syntaxeditor.KeyDown += new System.Windows.Input.KeyEventHandler(this.SyntaxEditor_KeyDown);
        syntaxeditor.PasteDragDrop += this.ToSyntaxEditor_PasteDragDrop;
        syntaxeditor.MouseDown += new System.Windows.Input.MouseButtonEventHandler(ToSyntaxEditor_ViewMouseDown);
        syntaxeditor.ViewSelectionChanged += new EventHandler<EditorViewSelectionEventArgs>(SyntaxEditor_SelectionChanged);
    }

    internal IEditAction FindEditAction
    {
        get
        {
            // Built once with this editor and reused for every later request.
            if (findEditAction == null)
                findEditAction = new CustomFind(this);
            return findEditAction;
        }
    }

    public void ResetDoubleBufferCanvas(bool recurse)
    {
    }

    public void ResetLineModificationState()
    {
    }

    public bool SaveFile()
    {
        try
        {
            // An unnamed document cannot be saved this way and returns false; an exception, such
            // as a null file name, also gives false.
            if (syntaxeditor.Document.FileName.Length == 0)
                return false;

            // Reuses the encoding and line ending from the last successful load or save.
            return (SaveFile(syntaxeditor.Document.FileName, m_FileEncoding, m_FileLineEndStyle));
        }
        catch
        {
            return false;
        }
    }

    public bool SaveFile(string sgFileName, eEncoding encoding, NILineTerminator lineEndStyle)
    {
        bool fileSaved = false;
        var oldFileWatchSetting = editorManager.FileWatcher.EnableRaisingEvents;
        // Events are turned off during the write so the editor's own save is not reported as an
        // outside change.
        editorManager.FileWatcher.EnableRaisingEvents = false;
        try
        {
            // PER_FILE is refused: nothing is written and false is returned.
            if (encoding != eEncoding.PER_FILE)
            {
                Encoding saveEncoding = ToSyntaxEditor.GetEncodingForEnum(encoding);
                // Writing comes first, so a failed write leaves the stored encoding, line ending,
                // modified flag and file name as they were.
                syntaxeditor.Document.SaveFile(sgFileName, saveEncoding, lineEndStyle);

                m_FileLineEndStyle = lineEndStyle;
                m_FileEncoding = encoding;

                syntaxeditor.Document.IsModified = false;
                // Taking the new name here lets a save under another name rename the document and
                // its tab.
                syntaxeditor.Document.FileName = sgFileName;
                if (editorManager.TabPage != null)
                    editorManager.TabPage.Text = Path.GetFileName(sgFileName);
                editorManager.RaiseOnDocumentStateChanged(true);

                fileSaved = true;
            }
        }
        catch
        {
            fileSaved = false;
        }
        // Runs after success and failure alike, re-arming the watch on whatever name the document
        // now holds.
        editorManager.ActivateFileModificationWatch(syntaxeditor.Document.FileName);
        return fileSaved;
    }

    internal ActiproSoftware.SyntaxEditor.FindReplaceOptions FindReplaceOptions
    {
        get
        {
            // Inside a tab page that has a tab page control, the environment's shared options are
            // used, so find settings carry across editors.
            if (editorManager.TabPage != null)
            {
                var oTPC = editorManager.TabPage.GetTabPageCtrl();
                if (oTPC != null)
                    return EditorEnvironment.FindReplaceOptions;
            }
            return findReplaceOptions;
        }
    }

    public void ShowFindReplaceDlg()
    {

        // The search text is seeded from the selection; with no selection, from the valid token at
        // the cursor; otherwise the previous find text is kept.
        String sgText = SelectionManager.SelectedText;
        if (String.IsNullOrEmpty(sgText))
        {
            if (m_selectionManager.IsValidTokenForFindAndHelpDlgAtCursor())
            {
                sgText = SelectionManager.TextAtCursor;
                if (!String.IsNullOrEmpty(sgText))
                    FindReplaceOptions.FindText = sgText;
            }
        }
        else
            FindReplaceOptions.FindText = sgText;

        if (findReplaceForm == null)
        {
            findReplaceForm = new WpfFindReplaceForm(syntaxeditor, FindReplaceOptions);
            // Help requests from the form are passed straight to the owner.
            findReplaceForm.OnShowHelp += new ShowHelpEventHandler(editorManager.RaiseOnShowHelp);
        }
        // A new form is built for each call, because the form is disposed and the field cleared
        // once the modal dialog closes.
        findReplaceForm.ShowDialog(MainControl);
        findReplaceForm.Dispose();
        findReplaceForm = null;
    }

    /// <summary>
    /// Prefers this editor's own environment, then the main form's; null when neither exists.
    /// </summary>
    internal ToEnvironment EditorEnvironment
    {
        get
        {
            ToEnvironment oEE = null;
            if (this.m_EditorEnvironment != null)
            {
                return this.m_EditorEnvironment;
            }
            ToTabbedSyntaxEditor oE = editorManager.GetMainForm();
            if (oE != null)
            {
                return oE.EditorEnvironment;
            }
            else
                return oEE;
        }
    }

    public void ShowStyleEditorDlg()
    {
        // Modal dialog on the hosted editor, disposed as soon as it closes.
        WpfStyleEditorForm styleEditorForm = new WpfStyleEditorForm(syntaxeditor);
        styleEditorForm.ShowDialog(MainControl);
        styleEditorForm.Dispose();
    }

    private void SyntaxEditor_ContextMenuRequested(object sender, System.Windows.Controls.ContextMenuEventArgs e)
    {
        System.Drawing.Point screenPoint = System.Windows.Forms.Cursor.Position;
        eContextMenuContext context = eContextMenuContext.eDocument;
        // WPF reports -1 for both cursor values when the menu is opened from the keyboard, so then
        // the context stays eDocument without a hit test.
        if ((e.CursorLeft != -1) && (e.CursorTop != -1))
        {
            Point contextPoint = syntaxeditor.PointFromScreen(new Point(screenPoint.X, screenPoint.Y));

            var oHeet = syntaxeditor.HitTest(contextPoint);
            // A right-click over the margin keyed "Indicator" asks for the indicator-margin menu
            // instead of the document menu.
            if (oHeet.Type == HitTestResultType.ViewMargin && oHeet.ViewMargin.Key == "Indicator")
                context = eContextMenuContext.eIndicatorMargin;
        }
        System.Drawing.Point controlPoint = MainControl.PointToClient(screenPoint);
        EditorContextMenu oCM = new EditorContextMenu();
        // The host fills a fresh menu; the point is in ElementHost client coordinates.
        editorManager.RaiseOnQueryContextMenu(ref oCM, context, MainControl, controlPoint);
    }

    private void SyntaxEditor_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
        // Only keys held with Control, Shift or Alt, function keys F1 to F24 and the
        // PageUp-to-Help block reach the host; plain typing goes to the editor unchanged.
        if (((System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Control) == System.Windows.Forms.Keys.Control) ||
            ((System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Shift) == System.Windows.Forms.Keys.Shift) ||
            ((System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Alt) == System.Windows.Forms.Keys.Alt) ||
            ((System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Escape) == System.Windows.Forms.Keys.Escape) ||
            ((int)e.Key >= (int)System.Windows.Input.Key.F1 && (int)e.Key <= (int)System.Windows.Input.Key.F24) ||  //F1-F24
            ((int)e.Key >= (int)System.Windows.Input.Key.PageUp && (int)e.Key <= (int)System.Windows.Input.Key.Help)) //PageUp,PageDown,End,Home,arrows,Select,Print,Execute,PrintScreen,Insert,Delete,Help

        {
            // WPF keys are converted through their virtual-key codes, because the WinForms Keys
            // enum uses those same codes.
            // The modifiers are added, as the VBScript editor sends them; Alt chords report their
            // key as SystemKey.
            System.Windows.Forms.Keys key = (System.Windows.Forms.Keys)System.Windows.Input.KeyInterop.VirtualKeyFromKey(e.Key == Key.System ? e.SystemKey : e.Key) | System.Windows.Forms.Control.ModifierKeys;
            // When the host handles the key, the editor does not process it.
            e.Handled = editorManager.RaiseOnSpecialKeyDown(key);
        }
    }

    private void ToSyntaxEditor_PasteDragDrop(object sender, PasteDragDropEventArgs e)
    {
        // Only drags whose data cannot give text are routed to the host; text drags keep the
        // editor's default behaviour.
        if (e.DragEventArgs != null && e.DragEventArgs.Data != null && !e.DragEventArgs.Data.GetDataPresent(System.Windows.DataFormats.Text, true))
        {

            System.Windows.IDataObject oOldData = e.DragEventArgs.Data;
            IDataObject oData = new DataObject();
            // Each format is copied into a WinForms data object so the host can read the drag with
            // its own types.
            foreach (string itemFormat in oOldData.GetFormats())
                oData.SetData(itemFormat, oOldData.GetData(itemFormat));
            String sgDropText = null;
            switch (e.Action)
            {
                case PasteDragDropAction.DragEnter:
                    if (editorManager.RaiseOnPasteDragDrop(ePasteDragDropSource.DragEnter, oData, out sgDropText))
                    {
                        e.DragEventArgs.Effects = System.Windows.DragDropEffects.Copy;
                        // The host accepted the drag, so a Copy effect and non-empty text are set
                        // to let the drop proceed.
                        e.Text = "DragAllowed";
                    }
                    break;

                case PasteDragDropAction.Drop:
                    if (editorManager.RaiseOnPasteDragDrop(ePasteDragDropSource.DragDrop, oData, out sgDropText))
                    {
                        // On drop, the text the host returns is what the editor inserts.
                        e.Text = sgDropText;
                        e.DragEventArgs.Effects = System.Windows.DragDropEffects.Copy;
                    }
                    break;
            }
        }
    }

    private void ToSyntaxEditor_ViewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        var oHeet = syntaxeditor.HitTest(e.GetPosition(syntaxeditor));
        if (oHeet.Type == HitTestResultType.ViewMargin && oHeet.ViewMargin.Key == "Indicator")
        {
            System.Windows.Forms.Keys keys = System.Windows.Forms.Control.ModifierKeys;
            // 1-based line of the clicked margin row.
            int iLine = oHeet.Position.Line + 1;
            System.Windows.Forms.MouseButtons button = ConvertMouseButton(e.ChangedButton);
            // The click counts as handled only when the host says so.
            if (editorManager.RaiseIndicatorMarginClicked(iLine, keys, button))
                e.Handled = true;
        }
    }

    private System.Windows.Forms.MouseButtons ConvertMouseButton(System.Windows.Input.MouseButton button)
    {
        switch (button)
        {
            case System.Windows.Input.MouseButton.Left:
                return System.Windows.Forms.MouseButtons.Left;
            case System.Windows.Input.MouseButton.Right:
                return System.Windows.Forms.MouseButtons.Right;
            case System.Windows.Input.MouseButton.Middle:
                return System.Windows.Forms.MouseButtons.Middle;
            case System.Windows.Input.MouseButton.XButton1:
                return System.Windows.Forms.MouseButtons.XButton1;
            case System.Windows.Input.MouseButton.XButton2:
                return System.Windows.Forms.MouseButtons.XButton2;
        }
        // Any button outside the five mapped ones throws.
        throw new InvalidOperationException();
    }

    public void InvokeOnDispatcher(Delegate method, params Object[] args)
    {
        // Runs synchronously on the editor's dispatcher and blocks the caller until it finishes.
        syntaxeditor.Dispatcher.Invoke(method, args);
    }

    #region IDisposable Support
    private bool disposedValue = false; // To detect redundant calls

    protected virtual void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            disposedValue = true;
        }
    }
    
    public void Dispose()
    {
        Dispose(true);
    }
    #endregion
}
