namespace WPFLib
{
    /// <summary>
    /// The WPF element of a Python tab: it hosts the WPF syntax editor.
    /// </summary>
    public class WPFControl : System.Windows.Controls.UserControl
    {
        private readonly ActiproSoftware.Windows.Controls.SyntaxEditor.SyntaxEditor m_SyntaxEditor =
            new ActiproSoftware.Windows.Controls.SyntaxEditor.SyntaxEditor();

        public WPFControl()
        {
            Content = m_SyntaxEditor;
        }

        public ActiproSoftware.Windows.Controls.SyntaxEditor.SyntaxEditor GetCBEdit()
        {
            return m_SyntaxEditor;
        }
    }
}
