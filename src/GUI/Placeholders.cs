using System;
using System.Windows.Forms;
using TabbedSyntaxEditor.Editor;

// Placeholders with their callers' signatures; the dialogs issue writes them.
namespace TabbedSyntaxEditor.GUI
{
    public class FindReplaceForm : Form
    {
        public event ShowHelpEventHandler OnShowHelp;

        public FindReplaceForm(VbsEditor syntaxEditor, ActiproSoftware.SyntaxEditor.FindReplaceOptions options)
        {
            throw new NotImplementedException();
        }
    }
}
