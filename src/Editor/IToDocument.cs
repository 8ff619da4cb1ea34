using System;
using System.Runtime.InteropServices;
using TabbedSyntaxEditor.Editor;
using TabbedSyntaxEditor.Editor.Indicators;
using TabbedSyntaxEditor.Editor.Selection;
using TabbedSyntaxEditor.Languages;

namespace TabbedSyntaxEditor.Editor
{
    #region Interface definitions

    /// <summary>
    /// COM view of one open document tab. Dual interface, so the order of members must not change.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IToDocument
    {
        string Text { get; set; }
        string LanguageKey { get; set; }
        ILanguageUtils LanguageUtils { get; }
        bool Modified { get; set; }
        bool ReadOnly { get; set; }
        /// <summary>
        /// Caret line and column; writing them moves the caret.
        /// </summary>
        int ActiveRow { get; set; }
        int ActiveColumn { get; set; }
        /// <summary>
        /// First line shown in the view; writing it scrolls the document.
        /// </summary>
        int FirstVisibleRow { get; set; }
        /// <summary>
        /// Number of lines currently shown, which depends on the window height.
        /// </summary>
        int VisibleRowCount { get; }  //count of displayed lines
        int LineCount { get; }
        /// <summary>
        /// Host-owned value that the editor does not use.
        /// </summary>
        object Tag { get; set; }
        /// <summary>
        /// Empty or a default name while the document has not been saved to a file.
        /// </summary>
        string FileNamePath { get; }
        bool FileWriteProtected { get; }
        IToSyntaxEditorSettings Settings { get; }
        /// <summary>
        /// Encoding detected at load or chosen at save.
        /// </summary>
        eEncoding Encoding { get; }
        IToUndoRedo UndoRedo { get; }
        ILineIndicators LineIndicators { get; }
        ISelection Selection { get; }

        string FontFamilyName { get; set; }
        float FontSize { get; set; }
        bool Italic { get; set; }
        bool Bold { get; set; }
        bool OverwriteMode { get; set; }

        /// <summary>
        /// Errors found by the last parse, indexed from 0 to Count-1.
        /// </summary>
        IToSyntaxErrors SyntaxErrors { get; }

        /// <summary>
        /// Clears the markers for modified lines, e.g. after a save.
        /// </summary>
        void ResetLineModificationState();
        // distinct methods
        bool Load(string sgFileNamePath, eEncoding nEncoding);
        /// <summary>
        /// Saves to the current path with the current encoding.
        /// </summary>
        bool Save();
        /// <summary>
        /// Saves under a new path, which then becomes FileNamePath.
        /// </summary>
        bool SaveAs(string sgFileNamePath, eEncoding nEncoding);

        /// <summary>
        /// Gives a name to print for a document that has no file yet.
        /// </summary>
        void SetUnsavedDocFileNameForPrinting(string sgEmptyFileName);
        void Print(bool bShowPrintDlg);
        void ShowPrintPrevDlg();
        void ShowGoToLineDlg();        
        void ShowStyleEditorDlg();
        void ShowFindReplaceDlg();
        void Activate();
        void Deactivate();
        void Refresh();

        /// <summary>
        /// Appends at the end of the document; returns false on failure.
        /// </summary>
        bool AppendText(string textBuffer);

        /// <summary>
        /// append text at current cursor position
        /// </summary>
        bool AppendTextAtCursorPos(string textBuffer);

        /// <summary>
        /// Line index is zero-based.
        /// </summary>
        string GetTextLine(int documentLineIndex);
        
        void CopyToClipboard();

        /// <summary>
        /// Cuts the selection to the clipboard.
        /// </summary>
        void ExtractToClipboard();
                
        void PasteFromClipboard();
        
        /// <summary>
        /// Used to enable paste commands.
        /// </summary>
        bool IsTextInClipBoard();

        /// <summary>
        /// Starts word completion at the caret.
        /// </summary>
        void CompleteWord();

        void CollapseAllNodes();        
        void ExpandAllNodes();        
        void ToggleCurrNode();
    }

    /// <summary>
    /// Interface to control error infos
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IToSyntaxErrors
    {
        /// <summary>
        /// Number of entries; valid indexes for the two getters are 0 to Count-1.
        /// </summary>
        int Count { get; }        
        string GetErrorDescription(int nIndex);
        int GetErrorLineNumber(int nIndex);
    }

    /// <summary>
    /// Returns false instead of throwing when there is nothing to undo or redo.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IToUndoRedo
    {
        bool CanRedo { get; }
        bool CanUndo { get; }
        bool Undo();
        bool Redo();
        /// <summary>
        /// Clears both stacks, after which CanUndo and CanRedo are false.
        /// </summary>
        bool ClearUndoRedo();
    }

    #endregion
}

namespace TabbedSyntaxEditor.Editor
{
    #region Enums            

    /// <summary>
    /// Line ending used when saving a file.
    /// </summary>
    public enum NILineTerminator
    {
        /// <summary>
        /// Default format Unix, Linux
        /// </summary>
        Newline = 0,
        /// <summary>
        /// Mac
        /// </summary>
        CarriageReturn = 1,
        /// <summary>
        /// Win
        /// </summary>
        CarriageReturnNewline = 2,
    }

    /// <summary>
    /// Values are implicit (UNKNOWN = 0 ... UTF32 = 6), so new members must be added at the end to
    /// keep COM values.
    /// </summary>
    [ComVisible(true)]
    public enum eEncoding
    {
        UNKNOWN,
        ASCII,
        UNICODE,
        BIGENDIANUNICODE,
        UTF7,
        UTF8,
        UTF32,
        PER_FILE,
    };

    /// <summary>
    /// enum identifier for infos, that an external file has an external
    /// modification. anyway the environmnet decides wether there is generated
    /// an message box (env knows the correct string and dialog model)
    /// </summary>
    [ComVisible(true)]
    public enum eFileModificationType
    {
        /// <summary>
        /// Explicit values are passed to the host with OnDocumentExternalModification.
        /// </summary>
        Renamed = 0,
        Changed = 1,
        Deleted = 2,
    };

    /// <summary>
    /// the drop event comes along with the containing objekt
    /// but before it is decided whether it ends up within the editor it has been raises the drag enter event
    /// </summary>
    [ComVisible(true)]
    public enum ePasteDragDropSource
    {
        /// <summary>
        /// Values 3 and 4 are passed to the host; keep them fixed.
        /// </summary>
        DragEnter = 3,
        DragDrop = 4,
    }
    #endregion
}

namespace TabbedSyntaxEditor.Editor.Indicators
{
    #region Enums            

    /// <summary>
    /// The numbers are exposed to COM and kept in ranges; custom types 1 to 9 are for the host.
    /// </summary>
    [ComVisible(true)]
    public enum eIndicatorType
    {
        /// <summary>
        /// not defined yet.
        /// </summary>
        eUnknown = 0,

        eCustom1 = 1,
        eCustom2 = 2,
        eCustom3 = 3,
        eCustom4 = 4,
        eCustom5 = 5,
        eCustom6 = 6,
        eCustom7 = 7,
        eCustom8 = 8,
        eCustom9 = 9,

        /// <summary>
        /// System.intern defined indicator type -
        /// value ranges:
        /// ** 1xx infos
        /// ** 2xx operative facts
        /// ** 3xx inactive highlight types (subordinated)
        /// ** 9xx hardfaults
        /// </summary>        
        eBookmark = 100,

        /// <summary>
        /// System.intern defined indicator type -
        /// </summary>
        eBreakpoint = 200,

        /// <summary>
        /// System.intern defined indicator type -
        /// </summary>
        eCurrentStatement = 300,

        /// <summary>
        /// Error line marker in the 9xx range.
        /// </summary>
        eErrorLine = 900,
    }
    #endregion
}

namespace TabbedSyntaxEditor.Editor.Indicators
{
    /// <summary>
    /// Line markers of one document; line indexes are document line indexes.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ILineIndicators
    {
        /// <summary>        
        /// add indicator with given properties
        /// </summary>
        /// <returns>true if line indicator added</returns>
        bool Add(eIndicatorType indicatorType, int documentLineIndex, bool enable);

        /// <summary>
        /// remove indicator
        /// </summary>       
        void RemoveOfType(eIndicatorType indicatorType, int documentLineIndex);

        /// <summary>
        /// remove of all indicators
        /// </summary>
        void RemoveAll();

        /// <summary>
        /// remove off all indicators of specified type
        /// </summary>
        void RemoveAllOfType(eIndicatorType indicatorType);

        /// <summary>        
        /// check if indicator of specified type exists
        /// </summary>        
        bool Contains(eIndicatorType indicatorType);

        /// <summary>
        /// returns list of all indicators
        /// </summary>
        ILineIndicator[] GetList();

        /// <summary>
        /// returns list of all indicators of specified type
        /// </summary>
        ILineIndicator[] GetListOfType(eIndicatorType indicatorType);

        /// <summary>        
        /// Moves the cursor to the next indicator of the specified type
        /// </summary>        
        void GotoNext(eIndicatorType indicatorType);

        /// <summary>
        /// Moves the cursor to the previous indicator of the specified type
        /// </summary>        
        void GotoPrevious(eIndicatorType indicatorType);
    }

    /// <summary>
    /// Internal counterpart of ILineIndicator, not visible to COM.
    /// </summary>
    public interface ICustomIndicatorTag
    {
        eIndicatorType Type { get; }
        bool Enabled { get; set; }
        int LineNo { get; }
    }

    /// <summary>
    /// Read-only view of a marker; only Enabled can be changed.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ILineIndicator
    {
        eIndicatorType Type { get; }
        bool Enabled { get; set; }
        int LineNo { get; }
    }
}

namespace TabbedSyntaxEditor.Editor.Selection
{
    /// <summary>
    /// Caret and selection access for one document.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ISelection
    {
        int StartLine { get; }
        int EndLine { get; }
        int StartCol { get; }
        int EndCol { get; }
        string SelectedText { get; }

        /// <summary>
        /// get text portion on cursor position (token left and right of cursor)
        /// </summary>
        string TextAtCursor { get; }

        /// <summary>
        /// Replaces the selected text; returns false if the replace fails.
        /// </summary>
        bool Replace(string sgReplaceText);

        /// <summary>
        /// Inserts the given characters at the start of every selected line.
        /// </summary>
        bool AddFirstChar(string sgChar);

        /// <summary>
        /// removes the comment from the selected lines
        /// </summary>
        bool UncommentSelectedLines();

        /// <summary>
        /// removes the given char at the start of the selected lines
        /// </summary>
        bool RemoveFirstChar(string sgChar);

        /// <summary>
        /// comments the selected lines from line start
        /// independent whether an already existing comment was on colum 1 or not.
        /// </summary>
        bool CommentSelectedLines();

        /// <summary>
        /// set the selection for one or more lines
        /// if any parameter is equal -1 the corresponding value to set is ignored
        /// </summary>
        /// <param name="StartLine">value or -1</param>
        /// <param name="EndLine">value or -1</param>
        /// <param name="StartCol">value or -1</param>
        /// <param name="EndCol">value or -1</param>
        bool SetSelection(int StartLine, int EndLine, int StartCol, int EndCol);

        /// <summary>
        /// set a block selection, for multiple lines with identical start and end column
        /// if any parameter is equal -1 the corresponding value to set is ignored
        /// </summary>
        /// <param name="StartLine">value or -1</param>
        /// <param name="EndLine">value or -1</param>
        /// <param name="StartCol">value or -1</param>
        /// <param name="EndCol">value or -1</param>
        bool SetSelectionBlock(int StartLine, int EndLine, int StartCol, int EndCol);

        /// <summary>
        /// returns true if there is a valid token at the cursor to preset the find and help dialogs
        /// </summary>
        bool IsValidTokenForFindAndHelpDlgPresetAtCursor();
    }
}

namespace TabbedSyntaxEditor.Languages
{
    /// <summary>
    /// Script-level refactoring helpers for a document; they work on globally defined items only.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ILanguageUtils
    {
        /// <summary>
        /// Returns true, if reparse is finished.
        /// Returns false, if an error is occurred
        /// </summary>
        bool ReparseDocument();

        /// <summary>
        /// Rename, only globally defined objects.
        /// All local declared variables can be renamed with standard editor functions
        /// </summary>   
        bool RenameGlobalObject(string originalName, string newName, int minLineIndex);

        /// <summary>
        /// Get a list of all availible global defined functions
        /// </summary>
        string[] GetGlobalFunctionList();

        /// <summary>
        /// Checks, if a function is declared somewhere.
        /// If the function is declared in automation objects, this function can't handle this information.
        /// </summary>        
        bool IsGlobalFunctionDefined(string functionName);

        /// <summary>
        /// Rename global defined functions
        /// </summary>        
        bool RenameGlobalFunction(string originalName, string newName, int minLineIndex, bool FindAndRenameCallsOnFunction);

        /// <summary>
        /// Jumps to the first line of function declaration
        /// </summary>      
        bool GotoGlobalFunction(string functionName);

        /// <summary>
        /// Returns true, if function header is found.
        /// </summary>      
        bool GetGlobalFunctionInformations(string functionName, out string funcHeader, out string funcBody, out string funcFooter);

        /// <summary>
        /// Returns true, if functions body are found and set selected.
        /// </summary>      
        bool SelectGlobalFunction(string functionName);

        /// <summary>
        /// Appends a given text to the functionm header
        /// </summary>        
        bool MarkGlobalFunctionWithSpecialComment(string functionName);

        /// <summary>
        /// deletes a global function identified by function name.
        /// the calls of the function stay,
        /// so the deletion is only limited to the global function definition
        /// To repair the calls you have to use the utility function RenameGlobalFunction() 
        /// then
        /// </summary>        
        bool DeleteGlobalFunction(string functionName);
        
        /// <summary>
        /// Appends a given text to the functionm header
        /// </summary>        
        bool MarkGlobalFunctionListWithSpecialComment(string[] arrFuncNames);

        /// <summary>
        /// deletes all global functions identified by function name
        /// the calls of the functions stay,
        /// so the deletion is only limited to the global function definition. 
        /// To repair the calls you have to use the utility function RenameGlobalFunction() 
        /// then
        /// </summary>         
        bool DeleteGlobalFunctionList(string[] arrFuncNames);

        /// <summary>
        /// Adds a new parameter value to all calls on global function.
        /// Sample :  Call OldFuncName(oldArg)  ==>  Call OldFuncName(parameterValue, oldArg)
        /// </summary>        
        long AddGlobalFucntionCallsNewFirstParameter(string functionName, string parameterValue);
        /// <summary>
        /// Array version of the call above; each row is taken to hold a function name and the new
        /// parameter value.
        /// </summary>
        long AddGlobalFucntionCallsNewFirstParameterList(string[,] arrFuncSignChanges);
        /// <summary>
        /// Removes the lines marked by the Mark... methods.
        /// </summary>
        bool DeleteLinesWithSpecialComment();
    }
}
