using LangAddOn.Language;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using TabbedSyntaxEditor.Editor;


namespace TabbedSyntaxEditor
{
    /// <summary>
    /// To identification what kind of token is under cursor
    /// important for use with the Ctrl+capital N_key command.
    /// </summary>
    [ComVisible(true)]
    public enum eIdentType
    {        
        /// <summary>
        /// Values start at 1 and are exposed to COM, so hosts rely on these numbers; do not
        /// renumber.
        /// </summary>
        Variable = 1,
        Function = 2,
        InnerObject = 3,
        Unknown = 4,
    }

    /// <summary>
    /// To identification what kind of context is requesting the ContextMenu.
    /// </summary>
    [ComVisible(true)]
    public enum eContextMenuContext
    {
        /// <summary>
        /// Tells the host which area asked for the menu; COM-visible, so the values are fixed.
        /// </summary>
        eTab = 1,
        eDocument = 2,
        eIndicatorMargin = 3,
    }

    /// <summary>
    /// identification what kind of context requests the helpevent.
    /// </summary>
    [ComVisible(true)]
    public enum eHelpContext
    {
        /// <summary>
        /// Only the first value is explicit; the rest follow as 2, 3 and 4, so inserting a member
        /// shifts them for COM hosts.
        /// </summary>
        eUnknown = 1,
        eGotoLineDlg,
        eSearchReplaceDlg,
        eTypeLibDlg,
    }

    #region DelegatesExt
    
    /// <summary>
    /// Host-facing delegates; the bool results let the host report whether it handled the event.
    /// </summary>
    public delegate void DocumentSelectionChangedHandler(int tabIndex, int nLine, int nCol);
    public delegate bool SpezialKeyDownHandler(int tabIndex, Keys keys);
    public delegate void TabIndexChangedHandler();
    public delegate void ContextItemClickHandler(IEditorContextMenuItem contextMenuItem);
    /// <summary>
    /// Returning true with identType set lets the host decide the identifier kind.
    /// </summary>
    public delegate bool IdentifyIdentifierHandler(string identifier, out eIdentType  identType);
    public delegate bool IdentifyVariableHandler(string VarIdentifier, out eVarVTType vtType,
                                                          out string TypeLibRef, out string progID);
    public delegate bool IdentifyFunctionRetValHandler(string functionIdent, out eVarVTType vtType, 
                                                            out string TypeLibRef, out string progID);
    public delegate bool IdentifyFunctionArgumentTypeHandler(string functionIdent, int argIndex, out eVarVTType vtType,
                                                            out string TypeLibRef, out string progID);
    public delegate bool QueryContextMenuExtHandler(int tabIndex,
                                eContextMenuContext context,
                                IEditorContextMenu contextMenu);
    public delegate bool GetToolTipTextForTokenHandlerExt(string identifier,
                                      bool bIdentifierIsObjectExp, bool bCoursorHoversSelection,
                                      int tabIndex, out string toolTipText);
    public delegate void DocumentModifiedEventExtHandler(int nIndex, bool bFileStateChanged);
    /// <summary>
    /// Uses the COM IDataObject so a native host can read the dropped data; sgText returns the text
    /// to insert.
    /// </summary>
    public delegate bool PasteDragDropHandlerExt(int tabIndex, ePasteDragDropSource ePasteDragDropSource, System.Runtime.InteropServices.ComTypes.IDataObject dataObj, out string sgText);
    public delegate void DocumentExternalModificationHandlerExt(int tabIndex, eFileModificationType eFileModificationType);
    /// <summary>
    /// Return value reports whether the host handled the margin click.
    /// </summary>
    public delegate bool IndicatorMarginClickedHandler(int tabIndex, int nLine, Keys keys, MouseButtons mouseButton);
    public delegate void ShowHelpEventHandlerExt(int tabIndex, eHelpContext context);
    /// <summary>
    /// is raised, when a hyper text link is clicked. any kind of mouse and system keyboard
    /// reaction to this kind of click is reserved to the container.
    /// the parameter hRefLink is the href link string.
    /// </summary>
    /// <param name="hRefLink"></param>
    public delegate void IntelliPromptHRefClickHandlerExt(string hRefLink);

    /// <summary>
    /// Return value reports whether the host printed with the named device.
    /// </summary>
    public delegate bool PrintDocumentWithPrinterdHandler(string PrinterDeviceName);
    #endregion DelegatesExt
}
