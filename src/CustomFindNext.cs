/*
 * Repeats the search downward by forcing SearchUp off on the editor's shared find/replace options
 * and then running the editor's find action. Unlike CustomFindNewNext it leaves the selection
 * scope alone, so a search limited to the selection stays limited. The direction change persists
 * for later searches.
 */
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;
using System.Windows.Input;
using TabbedSyntaxEditor.Editor;

namespace TabbedSyntaxEditor
{
    public class CustomFindNext : EditActionBase
    {
        /// <summary>
        /// Created on the first read of Command and shared by all instances.
        /// </summary>
        static RoutedCommand command;

        /// <summary>
        /// Creates a new instance of the <see cref="TabbedSyntaxEditor.CustomFindNext"/> class.
        /// </summary>
        public CustomFindNext(PythonEditor editor) :
            base("CustomFindNext")
        {
            this.editor = editor;
        }

        public static RoutedCommand Command
        {
            get
            {
                if (command == null)
                    command = new RoutedCommand("CustomFindNext", typeof(SyntaxEditor));

                return command;
            }
        }

        PythonEditor editor;

        public override void Execute(IEditorView view)
        {
            editor.FindReplaceOptions.SearchUp = false;
            // The direction is set first so the find action reads it.
            view.ExecuteEditAction(editor.FindEditAction);
        }
    }
}
