/*
 * Keeps an ordered list of menu entries that a host fills through the IEditorContextMenu methods.
 * Show turns the list into a ContextMenuStrip, and each click is passed back as the matching item
 * through OnMenuItemClick. Separators are stored as ordinary items whose IsSeparator is true. Item
 * and Remove reject an index out of range with null or false instead of throwing.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace TabbedSyntaxEditor.Editor
{
    /// <summary>
    /// The context menu the host fills in OnQueryContextMenu. Items are addressed zero-based.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class EditorContextMenu : IEditorContextMenu
    {
        /// <summary>
        /// List order is menu order; after Remove, the later items move down one index.
        /// </summary>
        private readonly List<EditorContextMenuItem> m_Items = new List<EditorContextMenuItem>();
        /// <summary>
        /// The menu last shown.
        /// </summary>
        private ContextMenuStrip m_Menu;

        /// <summary>
        /// Raised with the item the user clicked.
        /// </summary>
        public event MenuItemClickInternHandler OnMenuItemClick;

        #region IEditorContextMenu
        public int Count()
        {
            return m_Items.Count;
        }

        /// <summary>
        /// Returns true in every case; duplicate captions and IDs are both accepted.
        /// </summary>
        public bool Add(string Caption, int ID, bool enable)
        {
            m_Items.Add(new EditorContextMenuItem(Caption, ID, enable, false));
            return true;
        }

        public bool AddSeperator()
        {
            // Show tests IsSeparator, not the caption, so an item added through Add with the
            // caption "-" stays a clickable entry.
            m_Items.Add(new EditorContextMenuItem("-", 0, true, true));
            return true;
        }

        public IEditorContextMenuItem Item(int menuItemIndex)
        {
            // With 3 items, only indexes 0 to 2 are valid; -1 or 3 gives null.
            if (menuItemIndex < 0 || menuItemIndex >= m_Items.Count)
            {
                return null;
            }
            return m_Items[menuItemIndex];
        }

        public bool Remove(int menuItemIndex)
        {
            if (menuItemIndex < 0 || menuItemIndex >= m_Items.Count)
            {
                return false;
            }
            m_Items.RemoveAt(menuItemIndex);
            return true;
        }
        #endregion

        /// <summary>
        /// Builds the menu from the items and shows it at the point of the control; nothing is
        /// shown for an empty menu.
        /// </summary>
        public ContextMenuStrip Show(Control control, Point location)
        {
            // A null control also leaves the menu unshown, and the return value is null in both
            // cases.
            if (m_Items.Count == 0 || control == null)
            {
                return null;
            }
            ContextMenuStrip menu = new ContextMenuStrip();
            foreach (EditorContextMenuItem item in m_Items)
            {
                if (item.IsSeparator)
                {
                    menu.Items.Add(new ToolStripSeparator());
                    continue;
                }
                // Each click handler captures its own item, so a click reports the entry it was
                // built from.
                EditorContextMenuItem clicked = item;
                ToolStripMenuItem menuItem = new ToolStripMenuItem(item.Caption);
                // A disabled entry is shown but can't be clicked, so it never raises
                // OnMenuItemClick.
                menuItem.Enabled = item.Enable;
                menuItem.Click += (sender, e) => RaiseOnMenuItemClick(clicked);
                menu.Items.Add(menuItem);
            }
            menu.Show(control, location);
            // Only the latest menu is held here; each call to Show replaces the reference.
            m_Menu = menu;
            return menu;
        }

        internal void RaiseOnMenuItemClick(IEditorContextMenuItem item)
        {
            // With no subscriber, the click is dropped.
            if (OnMenuItemClick != null)
            {
                OnMenuItemClick(item);
            }
        }
    }

    /// <summary>
    /// One entry of an EditorContextMenu.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class EditorContextMenuItem : IEditorContextMenuItem
    {
        /// <summary>
        /// Only this assembly creates items; hosts go through Add and AddSeperator.
        /// </summary>
        internal EditorContextMenuItem(string caption, int id, bool enable, bool isSeparator)
        {
            Caption = caption;
            Id = id;
            Enable = enable;
            IsSeparator = isSeparator;
        }

        public string Caption { get; set; }
        public int Id { get; set; }
        public bool Enable { get; set; }
        /// <summary>
        /// Whether an item is a separator is fixed when it is created, while Caption, Id and Enable
        /// stay writable through Item(index).
        /// </summary>
        public bool IsSeparator { get; private set; }
    }
}
