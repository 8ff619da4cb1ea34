/*
 * Declares the COM surface a host uses to drive the tabbed editor. ITabbedSyntaxEditor is the
 * entry object: it creates the editor, shows it inside a native parent window and gives access to
 * its sheets, languages, locale and environment. IToEnvironment presets the find dialog's
 * autocomplete lists, and IToSyntaxEditorSettings holds display and editing options.
 * ITabbedSyntaxEditorEvents is the callback set the host implements to hear about edits,
 * selection, keys, menus, identifiers, tooltips, drops, help, links and printing. Several
 * callbacks return bool and fill out parameters, which is how the host answers the editor's
 * questions.
 */
using LangAddOn.Interfaces;
using LangAddOn.Language;
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using TabbedSyntaxEditor.Editor;


namespace TabbedSyntaxEditor
{
    #region Interfaces

    /// <summary>
    /// InterfaceIsDual lets script hosts bind late through IDispatch while compiled clients call
    /// through the vtable.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ITabbedSyntaxEditor
    {
        int Create();

        bool PreloadAsseblies();

        bool GenerativeNativeAssemblyImages();

        /// <summary>
        /// Takes the parent as a raw window handle, since a COM caller has no WinForms Control to
        /// pass.
        /// </summary>
        void Show(IntPtr hParentWindow);
        string[] ShowTypeLibDlg(string[] PreSelectedElements);

        void GC_Collect();
        void GC_PrepareClose();

        /// <summary>
        /// if true all user interactive dialog suppress. log error messages instead of user interactive dialog
        /// </summary>
        bool SuppressDialogs { get; set; }

        bool EventIntervaceIsLocked { get; set; }

        /// <summary>
        /// Window handle exposed as an int, unlike Show, which takes an IntPtr.
        /// </summary>
        int HWnd { get; } 

        TabbedSyntaxEditor.TabulatorStuff.IToSheets Sheets { get; }

        TabbedSyntaxEditor.Languages.IToLanguages Languages { get; }

        string Locale { get; set; }

        /// <summary>
        /// Editor Environment
        /// </summary>
        IToEnvironment EditorEnvironment { get; }
    }

    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IToEnvironment
    {
        /// <summary>
        /// you can fill autocomplete list in find dialog with elements
        /// use for default entries.
        /// </summary>
        string[] AutoCompleteStringListFind { get; set; }

        /// <summary>
        /// you can fill autocomplete list for replace in find dialog with elements
        /// use for default entries.
        /// </summary>
        string[] AutoCompleteStringListReplace { get; set; }
    }

    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IToSyntaxEditorSettings
    {
        bool DisplayLineNumbers { get; set; }
        bool DisplayTabs { get; set; }
        bool DisplaySpace { get; set; }
        bool DisplayIndicatorMargin { get; set; }
        bool ConvertTabToSpace { get; set; }
        int TabSpaceSize { get; set; }
        bool HighlightCurrentLine { get; set; }
        bool VerticalScrollBarHintEnabled { get; set; }
        bool LineModificationMarkingEnabled { get; set; }
        bool CodeFoldingEnabled { get; set; }
        bool DOMTreeEnabled { get; set; }
        bool CodeSnippetsEnabled { get; set; }
        string CodeSnippetPath { get; set; }
        string CodeSnippetsCaption { get; set; }

        /// <summary>
        /// This interface has no per-column remove, so column lines added here are cleared only all
        /// together through RemoveAllColumnLines.
        /// </summary>
        void AddColumnLine(int nColumn, System.Drawing.Color LineColor);
        void RemoveAllColumnLines();
        bool EnableSmartInfos { get; set; }

        eSmartIndentMode SmartIndentMode { get; set; }
    }

    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ITabbedSyntaxEditorEvents
    {
        void OnDocumentModified(int nIndex, bool bFileStateChanged);
        void OnDocumentSelectionChanged(int tabIndex, int nLine, int nCol);
        bool OnSpecialKeyDown(int tabIndex, Keys keys);
        void OnActiveTabChanged();
        /// <summary>
        /// Receives the COM-visible IEditorContextMenu, which the host can fill with items, whereas
        /// the internal handler gets the menu object by ref.
        /// </summary>
        bool OnQueryContextMenu(int tabIndex, eContextMenuContext context, IEditorContextMenu contextMenu); 
        void OnContextItemClick(IEditorContextMenuItem contextMenuItem);

        /// <summary>
        /// if the host returns the value true it returns the identtype of the identifier.
        /// the internal determination is left out then.
        /// </summary>
        bool OnIdentifyIdentifier(string identifier, out eIdentType identType);

        /// <summary>
        /// Each identify callback returns an eVarVTType, a type library reference and a ProgID
        /// through out parameters, so the host can describe a variable, a return value or an
        /// argument.
        /// </summary>
        bool OnIdentifyVariable(string varIdentifier, out eVarVTType vtType,
                                out string TypeLibRef, out string progID);

        bool OnIdentifyFunctionRetVal(string functionIdent, out eVarVTType vtType,
                                out string TypeLibRef, out string progID);

        bool OnIdentifyFunctionArgumentType(string functionIdent, int argIndex, out eVarVTType vtType,
                                            out string TypeLibRef, out string progID);

        bool OnGetToolTipTextForToken(string identifier,
                                      bool bIdentifierIsObjectExp, bool bCoursorHoversSelection,
                                      int tabIndex, out string toolTipText);

        /// <summary>
        /// Receives the COM IDataObject from System.Runtime.InteropServices.ComTypes and hands text
        /// back through dropText.
        /// </summary>
        bool OnPasteDragDrop(int tabIndex, ePasteDragDropSource ePasteDragDropSource, System.Runtime.InteropServices.ComTypes.IDataObject dataObj, out string dropText);
        void OnDocumentExternalModification(int tabIndex, eFileModificationType eFileModificationType);

        bool OnIndicatorMarginClicked(int tabIndex, int nLine, Keys keys, MouseButtons mouseButton);
        void OnShowHelp(int tabIndex, eHelpContext context);

        void OnIntelliPromptHRefClick(string hRefLink);

        bool OnPrintDocumentWithPrinter(string PrinterDeviceName);
    }
    #endregion Interfaces
}
