/*
 * Starts an upward search over the whole document. It clears the selection scope and sets the
 * upward direction on the editor's own find/replace options, then runs the editor's find action
 * with them. Because these options belong to the editor, searches that follow keep going upward
 * and ignore the selection until something resets the options.
 */
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;
using System.Windows.Input;
using TabbedSyntaxEditor.Editor;

namespace TabbedSyntaxEditor
{
    public class CustomFindNewPrevious : EditActionBase
    {
        /// <summary>
        /// Created on the first read of Command and shared by all instances.
        /// </summary>
        static RoutedCommand command;

        /// <summary>
        /// Creates a new instance of the <see cref="TabbedSyntaxEditor.CustomFindNewPrevious"/> class.
        /// </summary>
        public CustomFindNewPrevious(PythonEditor editor) :
            base("CustomFindNewPrevious")
        {
            this.editor = editor;
        }

        public static RoutedCommand Command
        {
            get
            {
                if (command == null)
                    command = new RoutedCommand("CustomFindNewPrevious", typeof(SyntaxEditor));

                return command;
            }
        }

        PythonEditor editor;

        public override void Execute(IEditorView view)
        {
            editor.FindReplaceOptions.SearchInSelection = false;
            editor.FindReplaceOptions.SearchUp = true;
            // The options are changed before the find action runs, so that action sees the new
            // scope and direction.
            view.ExecuteEditAction(editor.FindEditAction);
        }
    }
}
