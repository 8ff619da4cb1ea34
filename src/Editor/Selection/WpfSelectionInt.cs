/*
 * Exposes WpfSelectionManager through ISelection with 1-based lines and columns, matching
 * SelectionInt member for member. Reads add one to the manager's 0-based values, and writes
 * subtract one before the manager clamps them. Each member first checks that a manager is held;
 * otherwise it returns SelectionManager's INAVLID_INDEX, null or false. AddFirstChar and
 * RemoveFirstChar pass through to a manager that reports false for both.
 */
using System;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Languages.Python.Implementation;


namespace TabbedSyntaxEditor.Editor.Selection
{
    // \class WPFSelectionInt
    /// Interface for selection of editor text via conversion to integer 
    /// values and 1-based coordinates. 
    public class WpfSelectionInt :  TabbedSyntaxEditor.Editor.Selection.ISelection
    {
        // handles selection of editor
        private WpfSelectionManager m_poSelhandler;       
        // \detail	        
        // ctor
        public WpfSelectionInt(WpfSelectionManager poSelhandler)
        {
            // A null manager is accepted; the members then return their empty results.
            m_poSelhandler = poSelhandler;		
        }

        /// <see cref="TabbedSyntaxEditor.Editor.Selection.ISelection.StartLine"> ISelection
        public int StartLine 
        {
            get
            {
                // The manager reads lines straight from the selection, so with a manager present
                // this is that line plus one. INAVLID_INDEX comes back only when there is no
                // manager.
                if (this.IsValid)
                    return m_poSelhandler.StartRow+1;
                else
                    return SelectionManager.INAVLID_INDEX;
            }
        }
           
        /// <see cref="TabbedSyntaxEditor.Editor.Selection.ISelection.EndLine"> ISelection
        public int EndLine 
        {
            get
            {
                if (this.IsValid)
                    return m_poSelhandler.EndRow+1;
                else
                    return SelectionManager.INAVLID_INDEX;
            }        
        }
        
        /// <see cref="TabbedSyntaxEditor.Editor.Selection.ISelection.StartCol"> ISelection
        public int StartCol
        {
            get
            {
                // Character 0 on a line is reported as column 1.
                if (this.IsValid)
                    return m_poSelhandler.StartCol+1;
                else 
                   	return SelectionManager.INAVLID_INDEX;
            }
        }
  
        /// <see cref="TabbedSyntaxEditor.Editor.Selection.ISelection.EndCol"> ISelection
        public int EndCol 
        {
            get
            {
                if (this.IsValid)
                    return m_poSelhandler.EndCol+1;
                else
                    return SelectionManager.INAVLID_INDEX;
            }
        }
   
        /// <see cref="TabbedSyntaxEditor.Editor.Selection.ISelection.SelectedText"> ISelection
        public string SelectedText 
        {
            get
            {
                // Null marks a missing manager; otherwise the selected text is passed through.
                string sgSelectedText = null;
                if (this.IsValid)
                    sgSelectedText = m_poSelhandler.SelectedText;
                return sgSelectedText;
            }            
        }
		
        // <see cref="TabbedSyntaxEditor.Editor.Selection.ISelection.TextAtCursor"> ISelection
        public string TextAtCursor 
        {
            get
            {
                 string sgTextAtCursor = null;
                 // Gives the view's current word, or null when there is no manager.
                 if (this.IsValid)
                     sgTextAtCursor = m_poSelhandler.TextAtCursor;
                 
                 return sgTextAtCursor;
            }
        }

        /// <see cref="TabbedSyntaxEditor.Editor.Selection.ISelection.Replace"> ISelection
        public bool Replace(string sgReplaceText)
        {
            bool bSuccess = false;
            if (this.IsValid)
                bSuccess = m_poSelhandler.Replace(sgReplaceText);
            
			return bSuccess;	
        }
        
        /// <see cref="TabbedSyntaxEditor.Editor.Selection.ISelection.AddFirstChar"> ISelection
        public bool AddFirstChar(string sgChar)
        {                       
            bool bSuccess = false;
            // Ends up false in every case, because the WPF manager does not add a leading string.
            if (this.IsValid)
                bSuccess = m_poSelhandler.AddFirstChar(sgChar);

            return bSuccess;
        }
        
        /// <see cref="TabbedSyntaxEditor.Editor.Selection.ISelection.RemoveFirstChar"> ISelection
        public bool RemoveFirstChar(string sgChar)
        {                       
            bool bSuccess = false;
            // Likewise false in every case, because the manager does not remove a leading string.
            if (this.IsValid)
                bSuccess = m_poSelhandler.RemoveFirstChar(sgChar);

            return bSuccess;
        }

        /// <see cref="TabbedSyntaxEditor.Editor.Selection.ISelection.UncommentSelectedLines"> ISelection
        public bool UncommentSelectedLines()
        {
            bool bSuccess = false;
            if (this.IsValid)
                bSuccess = m_poSelhandler.UncommentSelectedLines();
           
            return bSuccess;
        }
        
        /// <see cref="TabbedSyntaxEditor.Editor.Selection.ISelection.CommentSelectedLines"> ISelection
        public bool CommentSelectedLines()
        {
            bool bSuccess = false;
            if (this.IsValid)
                bSuccess = m_poSelhandler.CommentSelectedLines();

            return bSuccess;
        }
        
        /// <see cref="TabbedSyntaxEditor.Editor.Selection.ISelection.SetSelection"> ISelection
        public bool SetSelection(int StartLine, int EndLine, int StartCol, int EndCol)
        {
            bool bSuccess = false;
            if (this.IsValid)
            {
                // Converts back to 0-based. Values of 0 or less become negative and take
                // CheckParams' defaults, so SetSelection(1, 0, 1, 0) selects from the first
                // character to the end of the last line.
                int nStartLine = StartLine - 1;
                int nEndLine = EndLine - 1;
                int nStartCol = StartCol - 1;
                int nEndCol = EndCol - 1;
                // The clamped values written back by ref stay in these locals; only the success
                // flag reaches the caller.
                bSuccess = m_poSelhandler.SetSelection(ref nStartLine, ref nEndLine, ref nStartCol, ref nEndCol);
            }
            
            return bSuccess;
        }
        
        // <see cref="TabbedSyntaxEditor.Editor.Selection.ISelection.SetSelectionBlock"> ISelection
        public bool SetSelectionBlock(int StartLine, int EndLine, int StartCol, int EndCol)
        {
            bool bSuccess = false;
            if (this.IsValid)
            {
                int nStartLine = StartLine - 1;
                int nEndLine = EndLine - 1;
                int nStartCol = StartCol - 1;
                int nEndCol = EndCol - 1;
                // Same conversion, but the manager selects a rectangular block.
                bSuccess = m_poSelhandler.SetSelectionBlock(ref nStartLine, ref nEndLine, ref nStartCol, ref nEndCol);
            }
            
            return bSuccess;
        }

        public bool IsValidTokenForFindAndHelpDlgPresetAtCursor()
        {
            bool retValue = false;
            // Without a manager the token check reports false. Otherwise it uses the manager's
            // Python token test at the caret.
            if (this.IsValid)
                retValue = m_poSelhandler.IsValidTokenForFindAndHelpDlgAtCursor();
            return retValue;
        }
        
        private bool IsValid
        {
            get
            {
                // Validity here means only that a manager was supplied.
                return (m_poSelhandler != null);
            }
        }
	}
}
