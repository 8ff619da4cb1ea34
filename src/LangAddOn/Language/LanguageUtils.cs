namespace LangAddOn.Language
{
    /// <summary>
    /// Editor helpers shared by the languages.
    /// </summary>
    public static class LanguageUtils
    {
        /// <summary>
        /// Moves the caret to the start of the 0-based document line; with bCenter the line is
        /// scrolled to the middle of the view, otherwise to its top.
        /// </summary>
        public static void GotoLine(ActiproSoftware.SyntaxEditor.SyntaxEditor syntaxEditor, int line, bool bCenter)
        {
            int linesAbove = bCenter ? syntaxEditor.SelectedView.VisibleDisplayLineCount / 2 : 0;
            syntaxEditor.SelectedView.GoToLine(line, linesAbove);
        }
    }
}
