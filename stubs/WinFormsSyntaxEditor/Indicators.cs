// Part of the stand-in for the WinForms syntax-editor library (namespace ActiproSoftware.SyntaxEditor).
// Written from the callers in src/, not from the real library.
// Line indicators: the base class, the document's collection and the default indicator names.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ActiproSoftware.SyntaxEditor
{
    /// <summary>
    /// A glyph attached to a document line, drawn in the indicator margin.
    /// </summary>
    public abstract class LineIndicator
    {
        /// <summary>
        /// Creates an indicator; higher display priorities are drawn on top.
        /// </summary>
        protected LineIndicator(string name, int displayPriority)
        {
            Name = name;
            DisplayPriority = displayPriority;
            DocumentLineIndex = -1;
        }

        /// <summary>The indicator name (used by Clear, Contains and navigation).</summary>
        public string Name { get; }

        /// <summary>The display priority.</summary>
        public int DisplayPriority { get; }

        /// <summary>The 0-based line the indicator is on (it follows edits); -1 when detached.</summary>
        public int DocumentLineIndex { get; internal set; }

        /// <summary>True when the caret may be moved to the indicator.</summary>
        public virtual bool CanNavigateTo
        {
            get { return true; }
        }

        /// <summary>
        /// Paints the glyph into the indicator-margin cell of the line.
        /// </summary>
        public virtual void DrawGlyph(PaintEventArgs e, Rectangle bounds)
        {
        }
    }

    /// <summary>
    /// The line indicators of a document.
    /// </summary>
    public class LineIndicatorCollection : IEnumerable
    {
        private readonly List<LineIndicator> m_items = new List<LineIndicator>();

        internal LineIndicatorCollection(Document document)
        {
        }

        /// <summary>Raised when indicators are added or removed.</summary>
        internal event EventHandler Changed;

        /// <summary>Number of indicators.</summary>
        public int Count
        {
            get { return m_items.Count; }
        }

        /// <summary>The indicator at a collection index.</summary>
        public LineIndicator this[int index]
        {
            get { return m_items[index]; }
        }

        /// <summary>
        /// Attaches the indicator to a line and returns it; null for a null indicator or a negative line.
        /// </summary>
        public LineIndicator Add(LineIndicator indicator, int documentLineIndex)
        {
            if (indicator == null || documentLineIndex < 0)
            {
                return null;
            }
            m_items.Remove(indicator);
            indicator.DocumentLineIndex = documentLineIndex;
            m_items.Add(indicator);
            OnChanged();
            return indicator;
        }

        /// <summary>Detaches an indicator.</summary>
        public void Remove(LineIndicator indicator)
        {
            if (indicator != null && m_items.Remove(indicator))
            {
                indicator.DocumentLineIndex = -1;
                OnChanged();
            }
        }

        /// <summary>Detaches the indicator at a collection index (ignored when out of range).</summary>
        public void RemoveAt(int index)
        {
            if (index >= 0 && index < m_items.Count)
            {
                Remove(m_items[index]);
            }
        }

        /// <summary>A copy of the indicators on one line.</summary>
        public LineIndicator[] GetIndicatorsForDocumentLine(int documentLineIndex)
        {
            return m_items.FindAll(i => i.DocumentLineIndex == documentLineIndex).ToArray();
        }

        /// <summary>Removes every indicator with that name.</summary>
        public void Clear(string name)
        {
            foreach (LineIndicator indicator in m_items.FindAll(i => i.Name == name))
            {
                Remove(indicator);
            }
        }

        /// <summary>Removes all indicators.</summary>
        public void Clear()
        {
            foreach (LineIndicator indicator in m_items.ToArray())
            {
                Remove(indicator);
            }
        }

        /// <summary>True if any indicator has that name.</summary>
        public bool Contains(string name)
        {
            return m_items.Exists(i => i.Name == name);
        }

        /// <summary>Copies all indicators into an array.</summary>
        public void CopyTo(Array array, int index)
        {
            ((ICollection)m_items).CopyTo(array, index);
        }

        public IEnumerator GetEnumerator()
        {
            return m_items.ToArray().GetEnumerator();
        }

        /// <summary>
        /// Moves indicators after an edit at firstLine that removed and inserted line breaks.
        /// </summary>
        internal void AdjustForEdit(int firstLine, int removedBreaks, int insertedBreaks)
        {
            if (removedBreaks == insertedBreaks)
            {
                return;
            }
            foreach (LineIndicator indicator in m_items)
            {
                int line = indicator.DocumentLineIndex;
                if (line > firstLine + removedBreaks)
                {
                    indicator.DocumentLineIndex = line - removedBreaks + insertedBreaks;
                }
                else if (line > firstLine)
                {
                    indicator.DocumentLineIndex = firstLine;
                }
            }
        }

        private void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>Holds the default name of breakpoint indicators.</summary>
    public static class BreakpointSpanIndicator
    {
        public const string DefaultName = "Breakpoint";
    }

    /// <summary>Holds the default name of current-statement indicators.</summary>
    public static class CurrentStatementSpanIndicator
    {
        public const string DefaultName = "CurrentStatement";
    }

    /// <summary>Holds the default name of syntax-error indicators.</summary>
    public static class SyntaxErrorSpanIndicator
    {
        public const string DefaultName = "SyntaxError";
    }

    /// <summary>Holds the default name of bookmark indicators.</summary>
    public static class BookmarkLineIndicator
    {
        public const string DefaultName = "Bookmark";
    }
}
