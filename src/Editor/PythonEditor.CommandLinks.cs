using System;
using System.Collections.Generic;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.SyntaxEditor;

namespace TabbedSyntaxEditor.Editor;

/// <summary>
/// The key map of the Python editor: the keys of the VBScript map that the WPF editor does not
/// bind by itself.
/// </summary>
public partial class PythonEditor
{
    private readonly List<InputBinding> m_InputBindings = new();
    private readonly List<CommandBinding> m_CommandBindings = new();

    /// <summary>
    /// Binds find next (F3), find next and previous over the whole document with the current
    /// find text (Ctrl+F3, Ctrl+Shift+F3), next error (F4), the outlining keys (Ctrl+J, Ctrl+-, Ctrl++) and the
    /// smart-info toggle (Ctrl+Shift+T). A new call replaces the bindings of the one before.
    /// </summary>
    public void ResetCommandLinks()
    {
        foreach (InputBinding binding in m_InputBindings)
        {
            syntaxeditor.InputBindings.Remove(binding);
        }
        foreach (CommandBinding binding in m_CommandBindings)
        {
            syntaxeditor.CommandBindings.Remove(binding);
        }
        m_InputBindings.Clear();
        m_CommandBindings.Clear();

        Bind(CustomFindNext.Command, new CustomFindNext(this), Key.F3, ModifierKeys.None);
        Bind(CustomFindNewNext.Command, new CustomFindNewNext(this), Key.F3, ModifierKeys.Control);
        Bind(CustomFindNewPrevious.Command, new CustomFindNewPrevious(this), Key.F3, ModifierKeys.Control | ModifierKeys.Shift);
        Bind(FindNextError.Command, new FindNextError(syntaxeditor), Key.F4, ModifierKeys.None);

        RoutedCommand toggleCurrNode = new RoutedCommand("ToggleCurrNode", typeof(PythonEditor));
        RoutedCommand collapseAll = new RoutedCommand("CollapseAllNodes", typeof(PythonEditor));
        RoutedCommand expandAll = new RoutedCommand("ExpandAllNodes", typeof(PythonEditor));
        RoutedCommand toggleSmartInfo = new RoutedCommand("ToggleSmartInfo", typeof(PythonEditor));
        Bind(toggleCurrNode, ToggleCurrNode, Key.J, ModifierKeys.Control);
        Bind(collapseAll, CollapseAllNodes, Key.Subtract, ModifierKeys.Control);
        Bind(collapseAll, CollapseAllNodes, Key.OemMinus, ModifierKeys.Control);
        Bind(expandAll, ExpandAllNodes, Key.Add, ModifierKeys.Control);
        Bind(expandAll, ExpandAllNodes, Key.OemPlus, ModifierKeys.Control);
        Bind(toggleSmartInfo, () => GetSettings().EnableSmartInfos = !GetSettings().EnableSmartInfos, Key.T, ModifierKeys.Control | ModifierKeys.Shift);
    }

    private void Bind(RoutedCommand command, IEditAction action, Key key, ModifierKeys modifiers)
    {
        Bind(command, () => syntaxeditor.ActiveView.ExecuteEditAction(action), key, modifiers);
    }

    private void Bind(RoutedCommand command, Action execute, Key key, ModifierKeys modifiers)
    {
        CommandBinding commandBinding = new CommandBinding(command, (sender, e) => execute());
        InputBinding inputBinding = new KeyBinding(command, key, modifiers);
        syntaxeditor.CommandBindings.Add(commandBinding);
        syntaxeditor.InputBindings.Add(inputBinding);
        m_CommandBindings.Add(commandBinding);
        m_InputBindings.Add(inputBinding);
    }
}
