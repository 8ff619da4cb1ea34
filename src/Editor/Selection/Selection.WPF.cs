/*
 * Serves the same role as SelectionManager for the WPF SyntaxEditor control, reading and setting
 * the active view's selection in 0-based line and character terms. Positions come straight from
 * the selection's TextPosition values. The cursor helpers use the view's current word and a
 * snapshot reader for the token under the caret. Setting a selection goes through
 * SetSelectionIntern, where CheckParams first clamps or defaults the coordinates in place against
 * the document's current snapshot. Adding or removing a leading string is not done by this class;
 * those two calls only report false.
 */
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Languages.Python.Implementation;


namespace TabbedSyntaxEditor.Editor.Selection
{
	// \class SelectionManager
	/// Handles selection from editor control (native, invalid position values
	/// contain -1).
    public class WpfSelectionManager
    {
        // Editor we are working with
        ActiproSoftware.Windows.Controls.SyntaxEditor.SyntaxEditor m_poEditor;
        // index for invalid selection
        public static int INAVLID_INDEX = -1;

        // \detail	
        // ctor
        public WpfSelectionManager(ActiproSoftware.Windows.Controls.SyntaxEditor.SyntaxEditor poEditor)
        {
            // Stored as given; all later calls reach the control through the private Editor
            // property and its ActiveView.
            m_poEditor = poEditor;
        }

        /// Getters for selection
        public int StartRow	
        {
            get
            {
                // Line and character are read directly from the selection's start position, so
                // unlike the WinForms manager there is no -1 case in these getters.
                return this.Editor.ActiveView.Selection.StartPosition.Line;
            } 
        }

        public int EndRow
        {
            get
            {
                // The end row comes from the selection's end position, with no offset conversion.
                return this.Editor.ActiveView.Selection.EndPosition.Line;
            }
        }   
        
        public int StartCol	
        {
            get
            {
                // The character within the line is what WpfSelectionInt reports, plus one, as the
                // start column.
                return this.Editor.ActiveView.Selection.StartPosition.Character;
            } 
        }
        
        public int EndCol
        {
            get
            {
                return this.Editor.ActiveView.Selection.EndPosition.Character;
            }
        }							
        
        public string SelectedText	
        {
            get
            {
                return this.Editor.ActiveView.SelectedText;
            }
        }
        
        public string TextAtCursor
        {
            get
            {
				// The view finds the word itself; no token reader is involved, unlike
				// TokenTypeAtCursor.
				return this.Editor.ActiveView.GetCurrentWordText();
            }
        } // Current text under cursor

		public int TokenTypeAtCursor
		{
			get
			{
				ITextSnapshotReader reader;				
				reader = Editor.ActiveView.GetReader();
				// Moves the reader to the start of the current token, so Token refers to that
				// whole token.
				reader.GoToCurrentTokenStart();

				// Reports the token's Id, or -2 when there is no token. This value differs from
				// INAVLID_INDEX.
				if (reader?.Token != null)
					return reader.Token.Id;
				else
					return -2;
			}
		}

	    public bool IsValidTokenForFindAndHelpDlgAtCursor()
	    {
		    return this.IsValidTokenForFindAndHelpDlgInitialize(this.TokenTypeAtCursor);
	    }

	    internal bool IsValidTokenForFindAndHelpDlgInitialize(int TokenId)
	    {
		    bool retValue = false;

			// Accepts Python keyword IDs plus a fixed list of further token IDs, and gives false
			// for every other ID.
			if (PythonTokenId.IsKeywordClassificationType(TokenId) || TokenId == 14060 || TokenId == 14051
				|| TokenId == 14054 || TokenId == 14056 || TokenId == 14057 || TokenId == 14058
				 || TokenId == 14052 || TokenId == 14059 || TokenId == 14053)
			    retValue = true;

		    return retValue;
	    }

        // <see cref="TabbedSyntaxEditor.Editor.Selection.SelectionManager.Replace"> ISelection
        public bool Replace(string sgReplaceText)
        {
		    // Replaces the selected text as a custom change type with default change options and
		    // returns the view's result.
		    return Editor.ActiveView.ReplaceSelectedText(ActiproSoftware.Text.TextChangeTypes.Custom, 
                                                     sgReplaceText,  
                                                     new ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation.EditorViewTextChangeOptions());
        }

        // <see cref="TabbedSyntaxEditor.Editor.Selection.SelectionManager.AddFirstChar"> ISelection
        public bool AddFirstChar(string sgChar)
        {
            // Adding a leading string is not supported here; the text is left unchanged and false
            // is returned.
            return false;
        }
        
        // <see cref="TabbedSyntaxEditor.Editor.Selection.SelectionManager.CommentSelectedLines"> ISelection
        public bool CommentSelectedLines()
        {
            // Runs the comment-lines edit action on the active view and returns its result.
            return Editor.ActiveView.ExecuteEditAction(ActiproSoftware.Windows.Controls.SyntaxEditor.EditorCommands.CommentLines);
        }
        
        // <see cref="TabbedSyntaxEditor.Editor.Selection.SelectionManager.RemoveFirstChar"> ISelection
        public bool RemoveFirstChar(string sgChar)
        {           
            // Removing a leading string is not supported here either; nothing changes and false is
            // returned.
            return false;
        }

        // <see cref="TabbedSyntaxEditor.Editor.Selection.SelectionManager.UncommentSelectedLines"> ISelection
        public bool UncommentSelectedLines()
        {
            return Editor.ActiveView.ExecuteEditAction(ActiproSoftware.Windows.Controls.SyntaxEditor.EditorCommands.UncommentLines);
        }
             
        // <see cref="TabbedSyntaxEditor.Editor.Selection.SelectionManager.SetSelection"> ISelection
	    public bool SetSelection(ref int StartLine, ref int EndLine, ref int StartCol, ref int EndCol)
        {
            // Continuous stream mode. The ref parameters return the values CheckParams chose.
            return SetSelectionIntern(ref StartLine, ref EndLine, ref StartCol, ref EndCol, ActiproSoftware.Windows.Controls.SyntaxEditor.SelectionModes.ContinuousStream);
        }

        // <see cref="TabbedSyntaxEditor.Editor.Selection.SelectionManager.SetSelectionBlock"> ISelection
	    public bool SetSelectionBlock(ref int StartLine, ref int EndLine, ref int StartCol, ref int EndCol)
        {
            return SetSelectionIntern(ref StartLine, ref EndLine, ref StartCol, ref EndCol, ActiproSoftware.Windows.Controls.SyntaxEditor.SelectionModes.Block);
        }
		
        private bool SetSelectionIntern(ref int StartLine, ref int EndLine , ref int StartCol, ref int EndCol ,ActiproSoftware.Windows.Controls.SyntaxEditor.SelectionModes mode)
        {
            bool bSuccess = false;            
            if (CheckParams(ref StartLine, ref EndLine, ref StartCol, ref EndCol, mode))
            {
                // Positions are built only after CheckParams has adjusted the coordinates.
                ActiproSoftware.Text.TextPosition postStart = new TextPosition(StartLine, StartCol, false);
                ActiproSoftware.Text.TextPosition postEnd = new TextPosition(EndLine, EndCol, false);
                
                if (postEnd > postStart)
                    Editor.ActiveView.Selection.SelectRange(postStart, postEnd, mode);
                else
                    Editor.ActiveView.Selection.SelectRange(postEnd, postStart, mode);
                
                bSuccess = true;
            }
            return bSuccess;
        }
        
        // \detail	
        // Editor we are working with
        private ActiproSoftware.Windows.Controls.SyntaxEditor.SyntaxEditor Editor
        {
            get
            {
                return m_poEditor;
            }
            set
            {
                m_poEditor = value;
            }
        }
        				
        /// Aid function to check coordinates to use by actiprosoftware functions
        private bool CheckParams(ref int StartRowT , ref int EndRowT , ref int StartColT , ref int EndColT, ActiproSoftware.Windows.Controls.SyntaxEditor.SelectionModes mode)
        {
            // Applies the same rules as the WinForms CheckParams, counted against the current
            // snapshot. Negative rows default to the first or last line, negative columns to the
            // end of their line, and columns past a line's length are cut to it. It returns false
            // if either row is outside the snapshot or the start row is after the end row, and
            // values already rewritten stay changed.
            bool bReturn = false;

            if (StartRowT < 0)
                StartRowT = 0;
            // The snapshot's Lines is cast to ICollection to read its Count, so with 5 lines a
            // negative end row becomes 4.
            if (EndRowT < 0)
                EndRowT = ((System.Collections.ICollection)this.Editor.Document.CurrentSnapshot.Lines).Count -1;
            
            if (StartRowT >= 0 && StartRowT < ((System.Collections.ICollection)this.Editor.Document.CurrentSnapshot.Lines).Count && StartRowT <= EndRowT)
            {
                int StartOfLine = this.Editor.Document.CurrentSnapshot.Lines[StartRowT].StartOffset;
                int EndOfLine   = this.Editor.Document.CurrentSnapshot.Lines[StartRowT].EndOffset;

                // On a line with StartOffset 100 and EndOffset 112, a start column of -1 or 40
                // becomes 12.
                if (StartColT < 0)
                    StartColT = EndOfLine - StartOfLine;
                else
                    if (StartColT > (EndOfLine - StartOfLine))
                        StartColT = EndOfLine - StartOfLine;

                if (EndRowT >= 0 && EndRowT < ((System.Collections.ICollection)this.Editor.Document.CurrentSnapshot.Lines).Count && EndRowT >= StartRowT)
                {
                    int StartOfLineEnd = this.Editor.Document.CurrentSnapshot.Lines[EndRowT].StartOffset;
                    int EndOfLineEnd = this.Editor.Document.CurrentSnapshot.Lines[EndRowT].EndOffset;

                    // The end column is checked the same way against the end row's length.
                    if (EndColT < 0)
                        EndColT = EndOfLineEnd - StartOfLineEnd;
                    else
                        if (EndColT > (EndOfLineEnd - StartOfLineEnd))
                            EndColT = EndOfLineEnd - StartOfLineEnd;

                    bReturn = true;
                }
            }
            return bReturn;
        }
    }
}
