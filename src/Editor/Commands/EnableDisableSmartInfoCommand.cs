using ActiproSoftware.SyntaxEditor;
using ActiproSoftware.SyntaxEditor.Commands;

namespace TabbedSyntaxEditor.Editor.Commands
{
    /// <summary>
    /// Toggles the smart info function of the editor.
    /// </summary>
    public class EnableDisableSmartInfoCommand : EditCommand
    {
        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="context">An <see cref="EditCommandContext"/> containing contextual information about the edit command.</param>
        public override void Execute(EditCommandContext context)
        {
            // Takes the editor from the command context rather than a stored field; for any other
            // editor type the command does nothing.
            VbsEditor editor = context.SyntaxEditor as VbsEditor;
            if (editor != null)
            {
                editor.ToggleSmartInfoCommand();
            }
        }
    }
}
