/*
 * Adapts SelectionManager to the ISelection contract. It shifts 0-based rows and columns to
 * 1-based ones on the way out and back to 0-based on the way in. Each member first checks IsValid.
 * Without a manager, it returns INAVLID_INDEX for coordinates, null for text and false for
 * actions, and does not touch the editor. All selecting and editing is forwarded to the manager,
 * which does the clamping and talks to the control.
 */
using System;
using ActiproSoftware.SyntaxEditor;
using LangAddOn.VBSAddOn;

namespace TabbedSyntaxEditor.Editor.Selection
{
    // \class SelectionInt
	/// Interface for selection of editor text via conversion to integer 
	/// values and 1-based coordinates. 
    public class SelectionInt :  TabbedSyntaxEditor.Editor.Selection.ISelection
    {
        // handles selection of editor
        private SelectionManager m_poSelhandler;       
        // \detail	        
        // ctor
        public SelectionInt(SelectionManager poSelhandler)
        {
            // The manager may be null; the members then fall back to their empty results instead
            // of throwing.
            m_poSelhandler = poSelhandler;		
        }

        /// <see cref="TabbedSyntaxEditor.Editor.Selection.ISelection.StartLine"> ISelection
        public int StartLine 
        {
            get
            {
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
                // Columns shift the same way: a 0-based column 5 is reported as 6.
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
                // Null marks a missing manager. With one present, the manager's text is passed on
                // as is.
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
                 // Gives the token under the caret, or null when there is no manager.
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
            if (this.IsValid)
                bSuccess = m_poSelhandler.AddFirstChar(sgChar);

            return bSuccess;
        }
        
        /// <see cref="TabbedSyntaxEditor.Editor.Selection.ISelection.RemoveFirstChar"> ISelection
        public bool RemoveFirstChar(string sgChar)
        {                       
            bool bSuccess = false;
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
                int nStartLine = StartLine - 1;
                int nEndLine = EndLine - 1;
                int nStartCol = StartCol - 1;
                int nEndCol = EndCol - 1;
                // The locals go by ref, so the clamped values CheckParams writes back stay here.
                // The caller learns only success or failure.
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
                // Same conversion as SetSelection, but the manager selects a rectangular block.
                bSuccess = m_poSelhandler.SetSelectionBlock(ref nStartLine, ref nEndLine, ref nStartCol, ref nEndCol);
            }
            
            return bSuccess;
        }

        public bool IsValidTokenForFindAndHelpDlgPresetAtCursor()
        {
            bool retValue = false;
            // Without a manager, the find-and-help token check reports false.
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
