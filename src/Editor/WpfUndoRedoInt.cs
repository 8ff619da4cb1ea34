/*
 * Adapts an ActiproSoftware.Text.Undo IUndoHistory to IToUndoRedo with the same null-tolerant
 * contract: IsValid gates every member, so a null history gives false from all queries and
 * operations. Undo and Redo call through only when CanUndo or CanRedo is true, so their result
 * tells the caller whether the history changed.
 */
using ActiproSoftware.Text.Undo;

namespace TabbedSyntaxEditor.Editor
{
    public class WpfUndoRedoInt : IToUndoRedo
    {
        /// <summary>
        /// Null is allowed here; the IsValid check keeps every member from dereferencing it.
        /// </summary>
        protected IUndoHistory m_poUndoRedo;

        public WpfUndoRedoInt(IUndoHistory undoRedo)
        {
            m_poUndoRedo = undoRedo;
        }

        private bool IsValid
        {
            get
            {
                if (m_poUndoRedo != null)
                {
                    return true;
                }
                return false;
            }
        }

        public bool CanRedo
        {
            get
            {
                return IsValid && m_poUndoRedo.CanRedo;
            }
        }
        public bool CanUndo
        {
            get
            {
                return IsValid && m_poUndoRedo.CanUndo;
            }
        }

        public bool Undo()
        {
            bool boRet = false;
            if (IsValid && m_poUndoRedo.CanUndo)
            {
                m_poUndoRedo.Undo();
                boRet = true;
            }
            return boRet;
        }

        public bool Redo()
        {
            bool boRet = false;
            if (IsValid && m_poUndoRedo.CanRedo)
            {
                m_poUndoRedo.Redo();
                boRet = true;
            }
            return boRet;
        }

        public bool ClearUndoRedo()
        {
            bool boRet = false;
            // True only means a history was present to clear, not that it held entries.
            if (IsValid)
            {
                m_poUndoRedo.Clear();
                boRet = true;
            }
            return boRet;
        }
    }
}
