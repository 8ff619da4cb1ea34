/*
 * Returns fixed highlighting-style key strings from a COM-creatable class registered under a
 * ProgId. A script host can create it by name and read these keys instead of writing the literals
 * itself.
 */
using System.Runtime.InteropServices;

namespace TabbedSyntaxEditor.Languages
{
    /// <summary>
    /// The highlighting-style keys a host passes to IToLanguage.
    /// </summary>
    [ComVisible(true)]
    [ProgId("TabbedSyntaxEditor.ToLanguagesKeys")]
    [ClassInterface(ClassInterfaceType.None)]
    public class ToLanguagesKeys : IToLanguagesKeys
    {
        public string DefaultStyle { get { return "DefaultStyle"; } }
        /// <summary>
        /// The four VBS-prefixed properties return names without that prefix, for example
        /// VBSKeywordStyle gives "KeywordStyle".
        /// </summary>
        public string VBSKeywordStyle { get { return "KeywordStyle"; } }
        public string VBSCommentStyle { get { return "CommentStyle"; } }
        public string VBSStringStyle { get { return "StringStyle"; } }
        public string VBSNumberStyle { get { return "NumberStyle"; } }
        public string DIAdemCommandsStyle { get { return "DIAdemCommands"; } }
        public string DIAdemVariablesStyle { get { return "DIAdemVariables"; } }
        public string DIAdemObjectsStyle { get { return "DIAdemObjects"; } }
    }
}
