/*
 * Publishes a window-message id and language key strings to COM hosts through a late-bound
 * dispatch interface, so the host and the editor agree on the same values. The class answers every
 * property with a constant.
 */
using System;
using System.Runtime.InteropServices;

namespace TabbedSyntaxEditor
{
    /// <summary>
    /// Late-bound callers reach each property by its DispId, so changing an id breaks existing
    /// callers.
    /// </summary>
    [Guid("02B81FFC-DFEB-4ca4-AEA9-CC71171F3815")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComVisible(true)]
    public interface IToEditorConstants
    {
        [DispId(1)]
        int DocumentExternalModificationMsgId { get; }

        [DispId(3)]
        string LangKeyNone { get; }

        [DispId(4)]
        string LangKeyVBSDIAdem { get; }

        [DispId(5)]
        string LangKeyVBS { get; }
    }

    [ComSourceInterfaces(typeof(IToEditorConstants))]
    [ProgId("TabbedSyntaxEditor.ToEditorConstants")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class ToEditorConstants : IToEditorConstants
    {
        /// <summary>
        /// Windows reserves WM_USER and above for private messages, so 0x0400 + 0x29A = 0x069A
        /// cannot collide with system messages.
        /// </summary>
        const int WM_USER = 0x0400;
        // inter-process message fired when the document is modified externally by another process.
        internal const int WM_DOCUMENTEXTERNALMODIFICATION = WM_USER + 0x29A;

        #region Implementation of IToEditorConstants

        /// <summary>
        /// This returns the internal constant, so the host compares incoming message ids against
        /// the same value the editor uses.
        /// </summary>
        public int DocumentExternalModificationMsgId
        {
            get { return WM_DOCUMENTEXTERNALMODIFICATION; }
        }

        public string LangKeyNone
        {
            get { return ""; }
        }

        public string LangKeyVBSDIAdem
        {
            get { return "VBS-DIADEM"; }
        }
        public string LangKeyVBS
        {
            get { return "VBS-OPTIONAL-TYPELIB"; }
        }

        #endregion
    }
}
