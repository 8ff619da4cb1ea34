/*
 * COM-visible dual interfaces for a context menu a host can edit: the menu counts items, adds
 * items or separators, and looks up or removes items by index, and each item exposes a caption, an
 * id, an enable state and a read-only separator flag.
 */
using System.Runtime.InteropServices;

namespace TabbedSyntaxEditor.Editor
{
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IEditorContextMenu
    {
        int Count();
        bool Add(string Caption, int ID, bool enable);
        bool AddSeperator();
        IEditorContextMenuItem Item(int menuItemIndex);
        bool Remove(int menuItemIndex);
    }

    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IEditorContextMenuItem
    {
        string Caption { get; set; }
        int Id { get; set; }
        bool Enable { get; set; }
        bool IsSeparator { get; }
    }
}
