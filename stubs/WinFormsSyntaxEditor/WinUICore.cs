// Part of the stand-in for the WinForms syntax-editor library (namespaces ActiproSoftware.WinUICore,
// .WinUICore.Commands and .WinUICore.Input). Written from the callers in src/, not from the real library.
// Owner-draw menus, key bindings and the command links of the key map.
using System;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor.Commands;

namespace ActiproSoftware.WinUICore
{
    /// <summary>
    /// A context menu of owner-draw items.
    /// </summary>
    public class OwnerDrawContextMenu : ContextMenu
    {
    }

    /// <summary>
    /// A menu item with an image index and a tag ("-" makes a separator).
    /// </summary>
    public class OwnerDrawMenuItem : MenuItem
    {
        public OwnerDrawMenuItem(string text)
            : base(text)
        {
            ImageIndex = -1;
        }

        public OwnerDrawMenuItem(string text, int imageIndex, EventHandler onClick, Shortcut shortcut, object tag)
            : base(text, onClick, shortcut)
        {
            ImageIndex = imageIndex;
            Tag = tag;
        }

        /// <summary>Index of the item's image (-1 for none).</summary>
        public int ImageIndex { get; set; }
    }
}

namespace ActiproSoftware.WinUICore.Input
{
    /// <summary>
    /// Modifier keys of a key binding (combinable).
    /// </summary>
    [Flags]
    public enum ModifierKeys
    {
        None = 0,
        Shift = 1,
        Control = 2,
        Alt = 4,
        ControlShift = Control | Shift,
        AltShift = Alt | Shift,
        ControlAlt = Control | Alt,
        ControlAltShift = Control | Alt | Shift,
    }
}

namespace ActiproSoftware.WinUICore.Commands
{
    using ModifierKeys = ActiproSoftware.WinUICore.Input.ModifierKeys;

    /// <summary>
    /// A key chord.
    /// </summary>
    public class KeyBinding
    {
        public KeyBinding(ModifierKeys modifiers, Keys key)
        {
            Modifiers = modifiers;
            Key = key & Keys.KeyCode;
        }

        public ModifierKeys Modifiers { get; }
        public Keys Key { get; }

        /// <summary>True when keyData (key code plus modifier flags) is this chord.</summary>
        public bool Matches(Keys keyData)
        {
            ModifierKeys modifiers = ModifierKeys.None;
            if ((keyData & Keys.Shift) != 0)
            {
                modifiers |= ModifierKeys.Shift;
            }
            if ((keyData & Keys.Control) != 0)
            {
                modifiers |= ModifierKeys.Control;
            }
            if ((keyData & Keys.Alt) != 0)
            {
                modifiers |= ModifierKeys.Alt;
            }
            return (keyData & Keys.KeyCode) == Key && modifiers == Modifiers;
        }
    }

    /// <summary>
    /// Binds a key chord to a command.
    /// </summary>
    public class CommandLink
    {
        public CommandLink(EditCommand command, KeyBinding keyBinding)
        {
            Command = command;
            KeyBinding = keyBinding;
        }

        public EditCommand Command { get; }
        public KeyBinding KeyBinding { get; }
    }

    /// <summary>
    /// The key map of an editor.
    /// </summary>
    public class CommandLinkCollection : Collection<CommandLink>
    {
        /// <summary>Adds several links.</summary>
        public void AddRange(CommandLink[] links)
        {
            if (links != null)
            {
                foreach (CommandLink link in links)
                {
                    Add(link);
                }
            }
        }

        /// <summary>The first link whose binding matches keyData, or null.</summary>
        public CommandLink Find(Keys keyData)
        {
            foreach (CommandLink link in this)
            {
                if (link != null && link.KeyBinding != null && link.Command != null && link.KeyBinding.Matches(keyData))
                {
                    return link;
                }
            }
            return null;
        }
    }
}
