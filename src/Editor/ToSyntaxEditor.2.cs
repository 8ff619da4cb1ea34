/*
 * Declares the internal contract a language-specific editor meets for its tab: file load and save
 * with encoding, text and view position, fonts, clipboard, printing, code folding, syntax error
 * lookup and disposal. State describes a document's open and close lifecycle, and the internal
 * delegates carry editor events to the container together with the tab index they came from. These
 * delegates mirror the host-facing ones but use WinForms types, such as a ref EditorContextMenu
 * and a Windows Forms IDataObject, where the host-facing ones use COM interfaces.
 */
using ActiproSoftware.SyntaxEditor;
using ActiproSoftware.SyntaxEditor.Addons.DotNet;
using ActiproSoftware.SyntaxEditor.Commands;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Languages.Python;
using LangAddOn.Interfaces;
using LangAddOn.Language;
using System;
using System.Drawing;
using System.Windows.Forms;
using TabbedSyntaxEditor.Editor.Commands;
using TabbedSyntaxEditor.Editor.Indicators;
using TabbedSyntaxEditor.Editor.Selection;
using TabbedSyntaxEditor.Languages;
using WPFLib;

namespace TabbedSyntaxEditor.Editor
{
    /// <summary>
    /// Extends IDisposable, so an implementation can be released with Dispose or used in a using
    /// block.
    /// </summary>
    internal interface ILanguageEditor : System.IDisposable
    {        
        eEncoding FileEncoding { get; }                                
        bool IsFileWriteProtected { get; }
        string DefaultEmptyFileName { get; set; }
        Control MainControl { get; }

        string FileNamePath { get; }

        string Text { get; set; }
        bool Modified { get; set; }
        bool ReadOnly { get; set; }
        int LineCount { get; }
        string FontFamilyName { get; set; }
        float FontSize { get; set; }
        bool Italic { get; set; }
        bool Bold { get; set; }
        bool OverwriteMode { get; set; }
        IToUndoRedo UndoRedo { get; }
        ILanguageUtils LanguageUtils { get; }
        int ActiveRow { get; set; }
        int ActiveColumn { get; set; }
        int VisibleRowCount { get; }  //count of displayed lines
        int FirstVisibleRow { get; set; }
        string LanguageKey { get; set; }
        ILineIndicators LineIndicatorsManager { get; }
        ISelection SelectionManager { get; }

        // errors and warnings
        int Count { get; }

        #region Methods

        void Deactivate();        

        void ResetCommandLinks();
        
        void RegisterEvents();
        IToSyntaxEditorSettings GetSettings();

        void ShowFindReplaceDlg();
        void ShowStyleEditorDlg();
        void CompleteWord();

        bool LoadFile();
        bool LoadFile(string sgFileName, eEncoding encoding);
        bool SaveFile();
        /// <summary>
        /// Only the explicit save overload takes a line terminator, where NILineTerminator selects
        /// LF, CR or CR LF.
        /// </summary>
        bool SaveFile(string sgFileName, eEncoding encoding, NILineTerminator lineEndStyle);

        bool PrintDocument(bool showDialog);

        bool PrintDocumentPreView();

        bool AppendText(string textBuffer);

        bool AppendTextAtCursorPos(string textBuffer);

        string GetTextLine(int documentLineIndex);

        void ResetDoubleBufferCanvas(bool recurse);
        bool Focus();
        void Refresh();

        void CopyToClipboard();

        void ExtractToClipboard();

        void PasteFromClipboard();

        /// <summary>
        /// Both methods take an index into the error list whose size is the Count property above.
        /// </summary>
        string GetErrorDescription(int nIndex);
        int GetErrorLineNumber(int nIndex);

        void PrepareClose();
        void ResetLineModificationState();

        // -------------------------------------------------------------------------------
        /// <summary>
        /// Collapses all code folding nodes.
        /// </summary>
        void CollapseAllNodes();

        /// <summary>
        /// Expend all code-folding-nodes.
        /// </summary>        
        void ExpandAllNodes();

        /// <summary>
        /// Toggles the code folding node under the cursor.
        /// </summary>
        void ToggleCurrNode();
        // ------------------------------------------------------------------------------

        int CurrentLine();
        void GotoLine(int line);
        /// <summary>
        /// Takes a delegate and its arguments as a params array, so callers can pass the arguments
        /// without building an array themselves.
        /// </summary>
        void InvokeOnDispatcher(Delegate method, params object[] args);
        #endregion
    }

    /// <summary>
    /// The two InProcess values mark the transitions between Undefined, Open and Closed, so code
    /// can tell a document still being opened or closed from one that has finished.
    /// </summary>
    internal enum State
    {
        Undefined,
        OpenInProcess,
        Open,
        CloseInProcess,
        Closed
    }

    public delegate void MenuItemClickInternHandler(IEditorContextMenuItem menuItem);
    /// <summary>
    /// The menu is passed by ref, so a handler can replace the instance the editor shows, not only
    /// add items to it; the control and point give where the menu was requested.
    /// </summary>
    public delegate bool QueryContextMenuInternHandler(
       int tabIndex, eContextMenuContext context,
       ref EditorContextMenu contextMenu, Control control, Point menuLocation);
    public delegate void DocumentExternalModificationHandler(int tabIndex, eFileModificationType eFileModificationType);

    public delegate bool SpecialKeyDownInternHandler(int tabIndex, Keys keys);

    public delegate bool IndicatorMarginClickedInternHandler(
        int tabIndex, int line, Keys keys, MouseButtons mouseButton);

    /// <summary>
    /// ePasteDragDropSource distinguishes a drag entering the editor from the final drop; the
    /// handler hands text back through sgText.
    /// </summary>
    public delegate bool PasteDragDropHandler(int tabIndex, 
                                                ePasteDragDropSource ePasteDragDropSource, IDataObject dataObj, 
                                                out string sgText);

    public delegate void ShowHelpEventHandler(int tabIndex, eHelpContext context);

    /// <summary>
    /// is raised, when a hyper text link is clicked. any kind of mouse and system keyboard
    /// reaction to this kind of click is reserved to the container.
    /// the parameter hRefLink is the href link string.
    /// </summary>
    /// <param name="hRefLink"></param>
    public delegate void IntelliPromptHRefClickHandler(string hRefLink);
}
