/*
 * Event data for a change in a document's state, carrying two flags fixed at construction: whether
 * this is the first modification and whether the file state changed.
 */
using System;
using System.Runtime.InteropServices;

namespace TabbedSyntaxEditor.Editor
{
    [ComVisible(false)]
    public class EventOnDocumentStateChangedArgs : EventArgs
    {
        private bool bIsFirstModification;
        private bool bFileStateChanged;

        /// <summary>
        /// Both flags are read-only once constructed.
        /// </summary>
        public EventOnDocumentStateChangedArgs(bool bIsFirstModificationV, bool bFileStateChangedV)
        {
            this.bIsFirstModification = bIsFirstModificationV;
            this.bFileStateChanged = bFileStateChangedV;
        }

        public bool IsFirstModification
        {
            get { return bIsFirstModification; }
        }

        /// <summary>
        /// wird ab 03/2007 für Not-Funktionen in der Dispatch-Oberfläche verwendet!!
        /// </summary>
        public bool FileStateChanged
        {
            get { return this.bFileStateChanged; }
        }

    }
}
