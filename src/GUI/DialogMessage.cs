using System.Diagnostics;
using System.Windows.Forms;

namespace TabbedSyntaxEditor.GUI {
    /// <summary>
    /// The message boxes of the dialogs. While the host suppresses dialogs
    /// (ITabbedSyntaxEditor.SuppressDialogs) the message goes to the trace log instead.
    /// </summary>
    internal static class DialogMessage {
        internal static void Show(IWin32Window owner, ToTabbedSyntaxEditor mainForm, string text, string caption, MessageBoxIcon icon) {
            ToTabbedSyntaxEditorInt host = mainForm == null ? null : mainForm.GetInterfaceManager();
            if (host != null && host.SuppressDialogs) {
                Trace.WriteLine(text, caption);
                return;
            }
            MessageBox.Show(owner, text, caption, MessageBoxButtons.OK, icon);
        }
    }
}
