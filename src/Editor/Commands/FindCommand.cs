/*
 * Implements the find commands as a chain. FindNewPreviousCommand and FindNewNextCommand set the
 * search direction on the editor's shared FindReplaceOptions and raise FindNewCommand.
 * FindNewCommand seeds the search text from the selection or the token at the cursor, then raises
 * FindCommand. FindCommand runs the search, scrolls a match near the page edge toward the middle,
 * stores the result set and reports errors, wrap-around or no match through message boxes. Because
 * the options object lives on the editor, the direction and text set here persist into later
 * searches.
 */
using ActiproSoftware.SyntaxEditor;
using ActiproSoftware.SyntaxEditor.Commands;
using System;
using System.Windows.Forms;

namespace TabbedSyntaxEditor.Editor.Commands
{
    /// <summary>
    /// Find text command
    /// </summary>
    public class FindCommand : EditCommand
    {
        /// <summary>
        /// Editor whose SelectedView and FindReplaceOptions the search runs against; the
        /// DisplayMessages getter also reads its editorManager, so that getter needs it non-null.
        /// </summary>
        private VbsEditor editor;
        /// <summary>
        /// Null until an Execute call reaches the search; a search that throws leaves the previous
        /// value in place.
        /// </summary>
        private FindReplaceResultSet lastFindReplaceResultSet = null;
        /// <summary>
        /// Defaults to true, so a new instance shows messages unless the host suppresses dialogs.
        /// </summary>
        private bool displayMessages = true;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="editor">The document editor.</param>
        public FindCommand(VbsEditor editor)
        {
            this.editor = editor;
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="context">An <see cref="EditCommandContext"/> containing contextual information about the edit command.</param>
        public override void Execute(EditCommandContext context)
        {
            // Without a non-empty find text nothing happens. If FindNewCommand found neither a
            // selection nor a cursor token, the search still runs here with whatever text an
            // earlier search left.
            if (this.editor != null && this.editor.FindReplaceOptions != null && 
                !string.IsNullOrEmpty(this.editor.FindReplaceOptions.FindText))
            {
                try
                {
                    // Page height in display lines, read before the search and halved below to
                    // decide how far to scroll.
                    int visibleLineCount = editor.SelectedView.VisibleDisplayLineCount;
                    LastFindReplaceResultSet = this.editor.SelectedView.FindReplace.Find(this.editor.FindReplaceOptions);

                    if (LastFindReplaceResultSet.Count != 0)
                    {
                        int visibleLineCountHalf = visibleLineCount / 2;
                        // Uses the end of the first match, so a match spanning lines is placed by
                        // its last line.
                        ActiproSoftware.SyntaxEditor.EditPosition pos = editor.SelectedView.OffsetToPosition(LastFindReplaceResultSet[0].EndOffset);
                        int yMax = editor.SelectedView.FirstVisibleDisplayLineIndex + editor.SelectedView.VisibleDisplayLineCount - 1;

                        if (!this.editor.FindReplaceOptions.SearchUp)
                        {
                            // Searching down scrolls only when the match is at or below the bottom
                            // visible line and its line plus half a page does not exceed the
                            // document's line count.
                            if (pos.Line >= yMax && pos.Line + visibleLineCountHalf <= this.editor.Document.Lines.Count)
                            {                                
                                this.editor.SelectedView.FirstVisibleDisplayLineIndex = pos.Line + visibleLineCountHalf - editor.SelectedView.VisibleDisplayLineCount + 1;
                            }
                        }
                        else
                        {
                            // Searching up scrolls only when the match is at or above the top
                            // visible line.
                            if (pos.Line <= editor.SelectedView.FirstVisibleDisplayLineIndex)
                            {
                                // Moves the view up by half a page, e.g. a top of 30 with half 10
                                // becomes 20; a top of 5 would go negative and is set to 0
                                // instead.
                                if (editor.SelectedView.FirstVisibleDisplayLineIndex - visibleLineCountHalf >= 0)
                                {
                                    editor.SelectedView.FirstVisibleDisplayLineIndex = editor.SelectedView.FirstVisibleDisplayLineIndex - visibleLineCountHalf;
                                }
                                else
                                {
                                    editor.SelectedView.FirstVisibleDisplayLineIndex = 0;
                                }
                            }
                        }
                    }                    
                }
                catch (Exception ex)
                {
                    // Reports the exception text after the localized error message and returns, so
                    // the checks below never read a result set this call failed to produce.
                    if(this.DisplayMessages)
                    {
                        System.Windows.Forms.MessageBox.Show(this.editor, Resource.FindReplaceForm_Error_Message + "\r\n" + ex.Message, System.Windows.Forms.Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    return;
                }

                // Checked after scrolling; because of the else-if, a search that wrapped past its
                // start offset gets the wrap notice and never the not-found notice.
                if (LastFindReplaceResultSet.PastSearchStartOffset)
                {
                    if(this.DisplayMessages)
                    {
                        System.Windows.Forms.MessageBox.Show(this.editor, Resource.FindReplaceForm_PastSearchStartOffset_Message, System.Windows.Forms.Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                else if(LastFindReplaceResultSet.Count == 0)
                {
                    if(this.DisplayMessages)
                    {
                        System.Windows.Forms.MessageBox.Show(this.editor, Resource.FindReplaceForm_NotFound_Message, System.Windows.Forms.Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            }                
        }

        
        //is set in execute function
        public FindReplaceResultSet LastFindReplaceResultSet
        {
            get
            {
                return lastFindReplaceResultSet;
            }            
            private set
            {
                lastFindReplaceResultSet = value;
            }
        }

        /// <summary>
        /// Set before Execute to control whether the message boxes are shown; while the host
        /// suppresses dialogs none is shown.
        /// </summary>
        public bool DisplayMessages
        {
            get
            {
                // The host flag is read on each access rather than stored, so a change of the
                // host's setting takes effect at the next message without resetting this property.
                return displayMessages && !editor.editorManager.HostSuppressesDialogs;
            }
            set
            {
                displayMessages = value;
            }
        }
    }

    /// <summary>
    /// edit command find previous
    /// </summary>
    public class FindNewPreviousCommand : EditCommand
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="editor">The document editor.</param>
        public FindNewPreviousCommand(VbsEditor editor)
        {
            this.editor = editor;
        }

        #endregion

        #region Execute

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="context">An <see cref="EditCommandContext"/> containing contextual information about the edit command.</param>
        public override void Execute(EditCommandContext context)
        {
            if (this.editor != null && this.editor.FindReplaceOptions != null)
            {
                // Clears selection-only searching and sets the upward direction on the shared
                // options before delegating; both settings remain for later finds.
                this.editor.FindReplaceOptions.SearchInSelection = false;
                this.editor.FindReplaceOptions.SearchUp = true;
                // Raised through the view rather than executed directly; FindNewCommand then seeds
                // the text and raises FindCommand.
                this.editor.SelectedView.RaiseEditCommand(new FindNewCommand(this.editor));
            }
        }

        #endregion

        #region Fields

        private VbsEditor editor;

        #endregion
    }

    /// <summary>
    /// edit command find next
    /// </summary>
    public class FindNewNextCommand : EditCommand
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="editor">The document editor.</param>
        public FindNewNextCommand(VbsEditor editor)
        {
            this.editor = editor;
        }

        #endregion

        #region Execute

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="context">An <see cref="EditCommandContext"/> containing contextual information about the edit command.</param>
        public override void Execute(EditCommandContext context)
        {
            if (this.editor != null && this.editor.FindReplaceOptions != null)
            {                
                // Same steps as the previous-match command but with SearchUp false, which selects
                // the downward scroll rule in FindCommand.
                this.editor.FindReplaceOptions.SearchInSelection = false;
                this.editor.FindReplaceOptions.SearchUp = false;                
                this.editor.SelectedView.RaiseEditCommand(new FindNewCommand(this.editor));
            }
        }

        #endregion

        #region Fields

        private VbsEditor editor;

        #endregion
    }

    /// <summary>
    /// edit command find the selected text or the text at the cursor
    /// </summary>
    public class FindNewCommand : EditCommand
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="editor">The document editor.</param>
        public FindNewCommand(VbsEditor editor)
        {
            this.editor = editor;
        }

        #endregion

        #region Execute

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="context">An <see cref="EditCommandContext"/> containing contextual information about the edit command.</param>
        public override void Execute(EditCommandContext context)
        {
            if (this.editor != null && this.editor.FindReplaceOptions != null)
            {                
                // Selected text wins; the token at the cursor is used only when nothing is
                // selected, and if both are empty FindText keeps its former value.
                string sgWord = editor.SelectionManager.SelectedText;
                if (string.IsNullOrEmpty(sgWord))
                {
                    sgWord = editor.SelectionManager.TextAtCursor;
                    if (!string.IsNullOrEmpty(sgWord))
                    {
                        this.editor.FindReplaceOptions.FindText = sgWord;
                    }
                }
                else
                {
                    this.editor.FindReplaceOptions.FindText = sgWord;
                }

                // A fresh FindCommand each time, so its DisplayMessages starts at its default and
                // its result set is not kept here.
                this.editor.SelectedView.RaiseEditCommand(new FindCommand(this.editor));                
            }
        }

        #endregion

        #region Fields

        private VbsEditor editor;

        #endregion
    }
}
