// Part of the stand-in for the WinForms syntax-editor library (namespace ActiproSoftware.SyntaxEditor.Commands).
// Written from the callers in src/, not from the real library.
// Edit commands: the base class, its context and the built-in commands of the key map.
using System.Windows.Forms;

namespace ActiproSoftware.SyntaxEditor.Commands
{
    /// <summary>
    /// A command run by a key binding or through RaiseEditCommand/RaiseCommand.
    /// </summary>
    public abstract class EditCommand
    {
        protected EditCommand()
        {
        }

        /// <summary>Runs the command.</summary>
        public abstract void Execute(EditCommandContext context);
    }

    /// <summary>
    /// The editor and view a command runs on.
    /// </summary>
    public class EditCommandContext
    {
        public EditCommandContext(SyntaxEditor syntaxEditor, EditorView view)
        {
            SyntaxEditor = syntaxEditor;
            View = view ?? syntaxEditor?.SelectedView;
        }

        /// <summary>The editor the command runs on.</summary>
        public SyntaxEditor SyntaxEditor { get; }

        /// <summary>The view the command runs on.</summary>
        public EditorView View { get; }
    }

    #region Built-in commands

    /// <summary>Inserts a line break at the caret.</summary>
    public class InsertLineBreakCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.InsertLineBreak();
        }
    }

    /// <summary>Opens an empty line above the caret line.</summary>
    public class OpenLineAboveCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.OpenLine(true);
        }
    }

    /// <summary>Opens an empty line below the caret line.</summary>
    public class OpenLineBelowCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.OpenLine(false);
        }
    }

    /// <summary>Deletes the selection or the next character.</summary>
    public class DeleteCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.Delete(false);
        }
    }

    /// <summary>Deletes the caret line.</summary>
    public class DeleteLineCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.DeleteLine();
        }
    }

    /// <summary>Deletes to the start of the next word.</summary>
    public class DeleteToNextWordCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.Delete(true);
        }
    }

    /// <summary>Deletes the selection or the previous character.</summary>
    public class BackspaceCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.Backspace(false);
        }
    }

    /// <summary>Deletes to the start of the previous word.</summary>
    public class BackspaceToPreviousWordCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.Backspace(true);
        }
    }

    /// <summary>Copies the selection.</summary>
    public class CopyToClipboardCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.Copy();
        }
    }

    /// <summary>Cuts the caret line.</summary>
    public class CutLineToClipboardCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.CutLine();
        }
    }

    /// <summary>Cuts the selection.</summary>
    public class CutToClipboardCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.Cut();
        }
    }

    /// <summary>Pastes the clipboard text.</summary>
    public class PasteFromClipboardCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.Paste();
        }
    }

    /// <summary>Undoes one step.</summary>
    public class UndoCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            if (context?.SyntaxEditor != null)
            {
                context.SyntaxEditor.Document.UndoRedo.Undo();
            }
        }
    }

    /// <summary>Redoes one step.</summary>
    public class RedoCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            if (context?.SyntaxEditor != null)
            {
                context.SyntaxEditor.Document.UndoRedo.Redo();
            }
        }
    }

    /// <summary>Moves the caret down.</summary>
    public class MoveDownCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.MoveVertical(1, false);
        }
    }

    /// <summary>Moves the caret up.</summary>
    public class MoveUpCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.MoveVertical(-1, false);
        }
    }

    /// <summary>Moves the caret left.</summary>
    public class MoveLeftCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.MoveHorizontal(-1, false);
        }
    }

    /// <summary>Moves the caret right.</summary>
    public class MoveRightCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.MoveHorizontal(1, false);
        }
    }

    /// <summary>Moves to the previous word.</summary>
    public class MoveToPreviousWordCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.MoveWord(false, false);
        }
    }

    /// <summary>Moves to the next word.</summary>
    public class MoveToNextWordCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.MoveWord(true, false);
        }
    }

    /// <summary>Moves to the line start.</summary>
    public class MoveToLineStartCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.MoveLineStart(false);
        }
    }

    /// <summary>Moves to the line end.</summary>
    public class MoveToLineEndCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.MoveLineEnd(false);
        }
    }

    /// <summary>Moves to the document start.</summary>
    public class MoveToDocumentStartCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.MoveDocument(false, false);
        }
    }

    /// <summary>Moves to the document end.</summary>
    public class MoveToDocumentEndCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.MoveDocument(true, false);
        }
    }

    /// <summary>Moves one page up.</summary>
    public class MovePageUpCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.MovePage(false, false);
        }
    }

    /// <summary>Moves one page down.</summary>
    public class MovePageDownCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.MovePage(true, false);
        }
    }

    /// <summary>Moves to the matching bracket.</summary>
    public class MoveToMatchingBracketCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.MoveToMatchingBracket(false);
        }
    }

    /// <summary>Scrolls one line down.</summary>
    public class ScrollDownCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.ScrollLines(1);
        }
    }

    /// <summary>Scrolls one line up.</summary>
    public class ScrollUpCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.ScrollLines(-1);
        }
    }

    /// <summary>Extends the selection down.</summary>
    public class SelectDownCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.MoveVertical(1, true);
        }
    }

    /// <summary>Extends the selection up.</summary>
    public class SelectUpCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.MoveVertical(-1, true);
        }
    }

    /// <summary>Extends the selection left.</summary>
    public class SelectLeftCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.MoveHorizontal(-1, true);
        }
    }

    /// <summary>Extends the selection right.</summary>
    public class SelectRightCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.MoveHorizontal(1, true);
        }
    }

    /// <summary>Extends the selection to the previous word.</summary>
    public class SelectToPreviousWordCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.MoveWord(false, true);
        }
    }

    /// <summary>Extends the selection to the next word.</summary>
    public class SelectToNextWordCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.MoveWord(true, true);
        }
    }

    /// <summary>Extends the selection to the line start.</summary>
    public class SelectToLineStartCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.MoveLineStart(true);
        }
    }

    /// <summary>Extends the selection to the line end.</summary>
    public class SelectToLineEndCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.MoveLineEnd(true);
        }
    }

    /// <summary>Extends the selection to the document start.</summary>
    public class SelectToDocumentStartCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.MoveDocument(false, true);
        }
    }

    /// <summary>Extends the selection to the document end.</summary>
    public class SelectToDocumentEndCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.MoveDocument(true, true);
        }
    }

    /// <summary>Extends the selection one page up.</summary>
    public class SelectPageUpCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.MovePage(false, true);
        }
    }

    /// <summary>Extends the selection one page down.</summary>
    public class SelectPageDownCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.MovePage(true, true);
        }
    }

    /// <summary>Extends the selection to the last visible line.</summary>
    public class SelectToVisibleBottomCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.SelectToVisibleBottom();
        }
    }

    /// <summary>Selects the whole document.</summary>
    public class SelectAllCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.SelectAll();
        }
    }

    /// <summary>Selects the word at the caret.</summary>
    public class SelectWordCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.SelectWord();
        }
    }

    /// <summary>Extends a block selection down.</summary>
    public class SelectBlockDownCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.MoveVertical(1, true, true);
        }
    }

    /// <summary>Extends a block selection up.</summary>
    public class SelectBlockUpCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.MoveVertical(-1, true, true);
        }
    }

    /// <summary>Extends a block selection left.</summary>
    public class SelectBlockLeftCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.MoveHorizontal(-1, true, true);
        }
    }

    /// <summary>Extends a block selection right.</summary>
    public class SelectBlockRightCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.MoveHorizontal(1, true, true);
        }
    }

    /// <summary>Extends a block selection to the previous word.</summary>
    public class SelectBlockToPreviousWordCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.MoveWord(false, true, true);
        }
    }

    /// <summary>Extends a block selection to the next word.</summary>
    public class SelectBlockToNextWordCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.MoveWord(true, true, true);
        }
    }

    /// <summary>Extends the selection to the matching bracket.</summary>
    public class SelectToMatchingBracketCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.MoveToMatchingBracket(true);
        }
    }

    /// <summary>Completes the word at the caret through the document's language.</summary>
    public class IntelliPromptCompleteWordCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            SyntaxEditor editor = context.SyntaxEditor;
            editor?.Document?.Language?.IntelliPromptCompleteWord(editor);
        }
    }

    /// <summary>Shows the parameter tip through the document's language.</summary>
    public class ShowIntelliPromptParameterInfoCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            SyntaxEditor editor = context.SyntaxEditor;
            editor?.Document?.Language?.IntelliPromptParameterInfo(editor);
        }
    }

    /// <summary>
    /// Starts incremental search: typed characters then select the next match, Backspace takes one
    /// back, the command again goes to the next match, Escape, Enter or another command ends it.
    /// </summary>
    public class IncrementalSearchCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.IncrementalSearch();
        }
    }

    /// <summary>Toggles insert and overwrite mode.</summary>
    public class ToggleOverwriteModeCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            if (context?.SyntaxEditor != null)
            {
                context.SyntaxEditor.OverwriteMode = !context.SyntaxEditor.OverwriteMode;
            }
        }
    }

    /// <summary>Swaps the characters around the caret.</summary>
    public class TransposeCharactersCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.TransposeCharacters();
        }
    }

    /// <summary>Swaps the word at the caret with the next one.</summary>
    public class TransposeWordsCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.TransposeWords();
        }
    }

    /// <summary>Swaps the caret line with the next one.</summary>
    public class TransposeLinesCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.TransposeLines();
        }
    }

    /// <summary>Comments the selected lines.</summary>
    public class CommentLinesCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.CommentLines();
        }
    }

    /// <summary>Uncomments the selected lines.</summary>
    public class UncommentLinesCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context?.View?.UncommentLines();
        }
    }

    /// <summary>Indents the selected lines, or types a tab within one line.</summary>
    public class IndentCommand : EditCommand
    {
        private readonly bool m_insertTab;

        /// <summary>insertTab: within one line a tab is typed instead of indenting the line.</summary>
        public IndentCommand(bool insertTab)
        {
            m_insertTab = insertTab;
        }

        public override void Execute(EditCommandContext context)
        {
            context?.View?.Indent(m_insertTab);
        }
    }

    /// <summary>Outdents the selected lines.</summary>
    public class OutdentCommand : EditCommand
    {
        private readonly bool m_outdentCaretLine;

        /// <summary>outdentCaretLine: without a multi-line selection the caret line is outdented.</summary>
        public OutdentCommand(bool outdentCaretLine)
        {
            m_outdentCaretLine = outdentCaretLine;
        }

        public override void Execute(EditCommandContext context)
        {
            context?.View?.Outdent(m_outdentCaretLine);
        }
    }

    /// <summary>Changes the casing of the selection.</summary>
    public class ChangeCharacterCasingCommand : EditCommand
    {
        private readonly CharacterCasing m_casing;

        public ChangeCharacterCasingCommand(CharacterCasing casing)
        {
            m_casing = casing;
        }

        public override void Execute(EditCommandContext context)
        {
            context?.View?.ChangeCasing(m_casing);
        }
    }

    #endregion
}
