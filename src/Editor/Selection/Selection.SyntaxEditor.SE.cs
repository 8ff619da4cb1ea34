/*
 * Wraps a WinForms SyntaxEditor control so callers can read and change its selection as 0-based
 * lines and columns. Where a position can't be resolved, it uses -1 (INAVLID_INDEX). The getters
 * turn the selected view's character offsets into line/column pairs through the document, and the
 * cursor helpers read the token under the caret from a text stream. Setting a selection goes
 * through SetSelectionIntern, which first lets CheckParams clamp or default the four coordinates
 * in place and then selects the range in the chosen mode. The selection getters and every editing
 * call reach the control through its SelectedView.
 */
using ActiproSoftware.SyntaxEditor;
using LangAddOn.VBSAddOn;

namespace TabbedSyntaxEditor.Editor.Selection
{
    // \class SelectionManager
	/// \brief Handles selection from editor control (native, invalid position values
	/// contain -1).
    public class SelectionManager
    {
        // Editor we are working with
        ActiproSoftware.SyntaxEditor.SyntaxEditor m_poEditor;
        // index for invalid selection
        public static int INAVLID_INDEX = -1;

        // \detail	
        // ctor
        public SelectionManager(ActiproSoftware.SyntaxEditor.SyntaxEditor poEditor)
        {
            // The editor is stored as given, and every later call reaches it through the private
            // Editor property.
            m_poEditor = poEditor;
        }

        /// Getters for selection
        public int StartRow	
        {
            get
            {
                int nRetStart = INAVLID_INDEX;
                // The start offset counts characters from the beginning of the document.
                // OffsetToPosition turns it into a line position, and an empty position leaves the
                // -1 result in place.
                int nOffStart = Editor.SelectedView.Selection.StartOffset;
                DocumentPosition docPosStart = Editor.Document.OffsetToPosition(nOffStart);

                if (! docPosStart.IsEmpty)
                    nRetStart = docPosStart.Line;
                
                return nRetStart;
            } 
        }

        public int EndRow
        {
            get
            {
                int nRetStart = INAVLID_INDEX;
                // Same conversion as StartRow, but it uses the selection's end offset.
                int nOffStart = Editor.SelectedView.Selection.EndOffset;
                DocumentPosition docPosStart = Editor.Document.OffsetToPosition(nOffStart);

                if (! docPosStart.IsEmpty)
                    nRetStart = docPosStart.Line;

                return nRetStart;
            }
        }   
        
        public int StartCol	
        {
            get
            {
                int nRetStart = INAVLID_INDEX;
                int nOffStart = Editor.SelectedView.Selection.StartOffset;
                DocumentPosition docPosStart = Editor.Document.OffsetToPosition(nOffStart);

                if (! docPosStart.IsEmpty)
                {
                    // The column is the offset's distance from the start of its line. A selection
                    // starting at offset 45 on a line whose StartOffset is 40 gives column 5.
                    int nLineStartOffset = Editor.Document.Lines[docPosStart.Line].StartOffset;
                    nRetStart = nOffStart - nLineStartOffset;
                }
                return nRetStart;
            } 
        }
        
        public int EndCol
        {
            get
            {
                int nRetStart = INAVLID_INDEX;
                int nOffStart = Editor.SelectedView.Selection.EndOffset;
                DocumentPosition docPosStart = Editor.Document.OffsetToPosition(nOffStart);

                if (! docPosStart.IsEmpty)
                {
                    // Same column arithmetic as StartCol, applied to the selection's end offset.
                    int nLineStartOffset = Editor.Document.Lines[docPosStart.Line].StartOffset;
                    nRetStart = nOffStart - nLineStartOffset;
                }
                return nRetStart;
            }
        }							
        
        public string SelectedText	
        {
            get
            {
                return Editor.SelectedView.SelectedText;
            }
        }
        
        public string TextAtCursor
        {
            get
            {
                // Starts as an empty string, so a caret with no token yields "" rather than null.
                string sgRet  = "";
                // Get current caret position
                int nCaretPos = Editor.Caret.Offset;
                /// get text stream
                TextStream txtStream = Editor.Document.GetTextStream(nCaretPos);
                // Moves the stream back to the start of the token that holds the caret, so Token
                // refers to that whole token.
                txtStream.GoToCurrentTokenStart();
                
                if ((txtStream != null) && (txtStream.Token != null))
                {
                   IToken tokenCursor = txtStream.Token;
                   sgRet = Editor.Document.GetTokenText(tokenCursor);                   
                }
                return sgRet;
            }
        } // Current text under cursor

		public int TokenTypeAtCursor
		{
			get
			{
				int nRet;
				// Get current caret position
				int nCaretPos = Editor.Caret.Offset;
				/// get text stream
				TextStream txtStream = Editor.Document.GetTextStream(nCaretPos);
				txtStream.GoToCurrentTokenStart();
                
				if ((txtStream != null) && (txtStream.Token != null))
					nRet = txtStream.Token.ID;
				else
					nRet = 0;

				return nRet;
			}
		}

	    public bool IsValidTokenForFindAndHelpDlgAtCursor()
	    {
		    // Passes the caret's token ID to the check below, so a caret on no token is tested as
		    // ID 0.
		    return IsValidTokenForFindAndHelpDlgInitialize(this.TokenTypeAtCursor);
	    }

	    internal bool IsValidTokenForFindAndHelpDlgInitialize(int TokenId)
	    {
		    bool retValue = false;
		    // Accepts VBS keyword and modifier IDs plus a fixed list of further token IDs, and
		    // gives false for any other ID.
		    if (VBSToken.IsKeyword(TokenId) || VBSToken.IsModifier(TokenId) || TokenId == 16 
			    || TokenId == 9 || TokenId == 10 || TokenId == 11 
			    || TokenId == 12 || TokenId == 13 || TokenId == 14 || TokenId == 15 
			    || TokenId == 12 || TokenId == 12)
			    retValue = true;

		    return retValue;
	    }

        // <see cref="TabbedSyntaxEditor.Editor.Selection.SelectionManager.Replace"> ISelection
        public bool Replace(string sgReplaceText)
        {
            // Replaces the selected text with the given string as a default modification, uses
            // PreserveSelection so a selection remains afterwards, and passes the control's result
            // back.
            return Editor.SelectedView.ReplaceSelectedText(ActiproSoftware.SyntaxEditor.DocumentModificationType.Default, 
                                                           sgReplaceText,
						                                   ActiproSoftware.SyntaxEditor.DocumentModificationOptions.PreserveSelection);
        }

        // <see cref="TabbedSyntaxEditor.Editor.Selection.SelectionManager.AddFirstChar"> ISelection
        public bool AddFirstChar(string sgChar)
        {            
           // The caller's string is handed to CommentLines as the text to put in front of each
           // selected line. True is returned whatever the view did.
           Editor.SelectedView.CommentLines(sgChar);
           return true;
        }
        
        // <see cref="TabbedSyntaxEditor.Editor.Selection.SelectionManager.CommentSelectedLines"> ISelection
        public bool CommentSelectedLines()
        {
            // No prefix argument is given here, so the choice of comment text is left to the view;
            // the method reports true.
            Editor.SelectedView.CommentLines();
            return true;
        }
        
        // <see cref="TabbedSyntaxEditor.Editor.Selection.SelectionManager.RemoveFirstChar"> ISelection
        public bool RemoveFirstChar(string sgChar)
        {
            // Removes the caller's string from the front of the selected lines through
            // UncommentLines, then reports true.
            Editor.SelectedView.UncommentLines(sgChar);
            return true;
        }

        // <see cref="TabbedSyntaxEditor.Editor.Selection.SelectionManager.UncommentSelectedLines"> ISelection
        public bool UncommentSelectedLines()
        {
            Editor.SelectedView.UncommentLines();
            return true;
        }
             
        // <see cref="TabbedSyntaxEditor.Editor.Selection.SelectionManager.SetSelection"> ISelection
	    public bool SetSelection(ref int StartLine, ref int EndLine, ref int StartCol, ref int EndCol)
        {    
            // Continuous stream mode. Because the parameters are by ref, the caller gets back the
            // values CheckParams settled on.
            return SetSelectionIntern(ref StartLine, ref EndLine, ref StartCol, ref EndCol, ActiproSoftware.SyntaxEditor.SelectionModes.ContinuousStream);
        }

        // <see cref="TabbedSyntaxEditor.Editor.Selection.SelectionManager.SetSelectionBlock"> ISelection
	    public bool SetSelectionBlock(ref int StartLine, ref int EndLine, ref int StartCol, ref int EndCol)
        {
            // Block mode selects the rectangle spanned by the two rows and columns.
            return SetSelectionIntern(ref StartLine, ref EndLine, ref StartCol, ref EndCol, ActiproSoftware.SyntaxEditor.SelectionModes.Block);
        }
		
        private bool SetSelectionIntern(ref int StartLine, ref int EndLine , ref int StartCol, ref int EndCol , ActiproSoftware.SyntaxEditor.SelectionModes mode)
        {
            bool bSuccess = false;            
            // CheckParams rewrites the four coordinates in place before any position is built, so
            // only clamped values reach the control.
            if (CheckParams(ref StartLine, ref EndLine, ref StartCol, ref EndCol, mode))
            {
                ActiproSoftware.SyntaxEditor.EditPosition postStart = new EditPosition(StartLine, StartCol);
                ActiproSoftware.SyntaxEditor.EditPosition postEnd = new EditPosition(EndLine, EndCol);
                
                // The earlier position is passed first. CheckParams keeps the start row at or
                // before the end row, so a swap only happens within one row: row 4 from column 8
                // to column 3 is selected from 3 to 8.
                if (postEnd > postStart)
                    Editor.SelectedView.Selection.SelectRange(postStart, postEnd, mode);
                else
                    Editor.SelectedView.Selection.SelectRange(postEnd, postStart, mode);
                
                bSuccess = true;
            }
            return bSuccess;
        }
        
        // \detail	
        // Editor we are working with
        private ActiproSoftware.SyntaxEditor.SyntaxEditor Editor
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
        private bool CheckParams(ref int StartRowT , ref int EndRowT , ref int StartColT , ref int EndColT, ActiproSoftware.SyntaxEditor.SelectionModes mode)
        {
            // Returns true only when both rows lie inside the document and the start row is not
            // after the end row. Row defaults and the start column it has already rewritten stay
            // changed even when it returns false.
            bool bReturn = false;
            TextSelectionRange tempRange = Editor.SelectedView.Selection;

            // Negative rows mean a default: the first line for the start and the last line for the
            // end. With 3 lines, (-1, -1) becomes (0, 2).
            if (StartRowT < 0)
                StartRowT = 0;
            if (EndRowT < 0)
                EndRowT = Editor.Document.Lines.Count -1;
            
            if (StartRowT >= 0 && StartRowT < Editor.Document.Lines.Count && StartRowT <= EndRowT)
            {
                int StartOfLine = Editor.Document.Lines[StartRowT].StartOffset;
                int EndOfLine = Editor.Document.Lines[StartRowT].EndOffset;

                // A negative start column means the end of the start line, and a column past the
                // line's length is cut back to it. On a line where EndOffset minus StartOffset is
                // 10, both -1 and 25 become 10, while 4 stays 4.
                if (StartColT < 0)
                    StartColT = EndOfLine - StartOfLine;
                else
                    if (StartColT > (EndOfLine - StartOfLine))
                        StartColT = EndOfLine - StartOfLine;

                if (EndRowT >= 0 && EndRowT < Editor.Document.Lines.Count && EndRowT >= StartRowT)
                {
                    int StartOfLineEnd = Editor.Document.Lines[EndRowT].StartOffset;
                    int EndOfLineEnd = Editor.Document.Lines[EndRowT].EndOffset;

                    // The end column follows the same rule, measured against the end row's length.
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
