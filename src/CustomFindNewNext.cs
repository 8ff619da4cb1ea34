/*
 * Starts a downward search over the whole document. It clears the selection scope and the upward
 * direction on the editor's own find/replace options, then runs the editor's find action with
 * them. Because these options belong to the editor, both changes stay in effect for every later
 * search until something sets them again.
 */
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;
using System.Windows.Input;
using TabbedSyntaxEditor.Editor;

namespace TabbedSyntaxEditor
{
    public class CustomFindNewNext : EditActionBase
    {
        /// <summary>
        /// Created on the first read of Command and shared by all instances.
        /// </summary>
        static RoutedCommand command;

        /// <summary>
        /// Creates a new instance of the <see cref="TabbedSyntaxEditor.CustomFindNewNext"/> class.
        /// </summary>
        public CustomFindNewNext(PythonEditor editor) :
            base("CustomFindNewNext")
        {
            this.editor = editor;
        }

        public static RoutedCommand Command
        {
            get
            {
                if (command == null)
                    command = new RoutedCommand("CustomFindNewNext", typeof(SyntaxEditor));

                return command;
            }
        }

        PythonEditor editor;

        public override void Execute(IEditorView view)
        {
            editor.FindReplaceOptions.SearchInSelection = false;
            editor.FindReplaceOptions.SearchUp = false;
            // The options are changed before the find action runs, so that action sees the new
            // scope and direction.
            view.ExecuteEditAction(editor.FindEditAction);
        }
    }
}
