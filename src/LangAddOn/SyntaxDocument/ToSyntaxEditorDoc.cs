namespace LangAddOn.SyntaxDocument
{
    /// <summary>
    /// The document of a VBScript editor, with the state the editor keeps beside the text.
    /// </summary>
    public class ToSyntaxEditorDoc : ActiproSoftware.SyntaxEditor.Document
    {
        /// <summary>
        /// True while the host's own highlighting is applied (ASCII files switch it off).
        /// </summary>
        public bool CustomHighlightEnabled { get; set; }

        /// <summary>
        /// Set while the editor closes, so that no further parse is asked for.
        /// </summary>
        public bool IsClosing { get; set; }

        /// <summary>
        /// The interface the user last chose where a member list offered several.
        /// </summary>
        public string LastAlternativeInterfaceChoice { get; set; }
    }
}
