using System;

namespace TabbedSyntaxEditor.Editor;

// Placeholder; the Python tab issue binds the WPF edit actions here.
public partial class PythonEditor
{
    public void ResetCommandLinks()
    {
        throw new NotImplementedException();
    }
}
