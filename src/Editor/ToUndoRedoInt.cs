/*
 * Wraps an ActiproSoftware.SyntaxEditor UndoRedo object behind IToUndoRedo, so callers can query,
 * undo, redo and clear its history. Every member first checks IsValid, so a wrapper built with
 * null reports false from CanUndo and CanRedo, and its operations do nothing and return false.
 * Undo and Redo also check availability first, so true means a step was performed.
 */
using ActiproSoftware.SyntaxEditor;

namespace TabbedSyntaxEditor.Editor
{
    public class ToUndoRedoInt : IToUndoRedo
    {
        /// <summary>
        /// May be null; IsValid guards every access, so no member throws on a null history.
        /// </summary>
        protected UndoRedo m_poUndoRedo;

        public ToUndoRedoInt(UndoRedo undoRedo)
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
            // Returns true whenever a history exists, even if it was already empty.
            if (IsValid)
            {
                m_poUndoRedo.Clear();
                boRet = true;
            }
            return boRet;
        }
    }
}
