/*
 * Find-next and find-previous commands set the search direction on the editor's shared
 * find/replace options, then raise an ordinary find command in the selected view.
 */
using ActiproSoftware.SyntaxEditor.Commands;

namespace TabbedSyntaxEditor.Editor.Commands
{    
       
    public class FindNextCommand : EditCommand
    {
        private VbsEditor editor;

        public FindNextCommand(VbsEditor editor)
        {
            this.editor = editor;
        }

        public override void Execute(EditCommandContext context)
        {
            if (editor != null && editor.FindReplaceOptions != null )
            {
                // The direction is written into the shared options, so it stays in effect for
                // later finds until something changes it again.
                editor.FindReplaceOptions.SearchUp = false;
                editor.SelectedView.RaiseEditCommand(new FindCommand(editor));
            }
        }
    }
    public class FindPreviousCommand : EditCommand
    {
        private VbsEditor editor;

        public FindPreviousCommand(VbsEditor editor)
        {
            this.editor = editor;
        }

        public override void Execute(EditCommandContext context)
        {
            if (editor != null && editor.FindReplaceOptions != null)
            {
                editor.FindReplaceOptions.SearchUp = true;
                editor.SelectedView.RaiseEditCommand(new FindCommand(editor));
            }
        }
    }
}
