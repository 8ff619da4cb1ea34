using ActiproSoftware.SyntaxEditor;
using ActiproSoftware.SyntaxEditor.Commands;

namespace TabbedSyntaxEditor.Editor.Commands
{
    /// <summary>
    /// Collapses all code folding nodes.
    /// </summary>
    public class CollapseAllNodesCommand : EditCommand
    {
        /// <summary>
        /// May be null; Execute then does nothing.
        /// </summary>
        private ToSyntaxEditor editor;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="editor">The document editor.</param>
        public CollapseAllNodesCommand(ToSyntaxEditor editor)
        {
            this.editor = editor;
        }

        #region Execute

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="context">An <see cref="EditCommandContext"/> containing contextual information about the edit command.</param>
        public override void Execute(EditCommandContext context)
        {
            // A null editor makes the command a no-op rather than throwing.
            if (this.editor != null)
            {
                editor.CollapseAllNodes();
            }
        }

        #endregion
    }
}
