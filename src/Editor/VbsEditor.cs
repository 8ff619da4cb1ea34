/*
 * Wraps the SyntaxEditor control as a tabbed script editor and passes most of what happens in it
 * to a host object, the ToSyntaxEditor passed to the constructor, through its Raise… methods. The
 * constructor sets up the document and the look, but key bindings come from ResetCommandLinks and
 * event handlers only from RegisterEvents, which the caller must call. File loading and saving,
 * printing, caret and view position, fonts, outlining and the error list are exposed as simple
 * members for the host interfaces. File, encoding and line-end state is kept in fields, so
 * SaveFile() can reuse what the last load or save recorded.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;

using ActiproSoftware.SyntaxEditor;

namespace TabbedSyntaxEditor.Editor
{
    using LangAddOn.Interfaces;
    using TabbedSyntaxEditor.Languages;
    using TabbedSyntaxEditor.Editor.Selection;
    using TabbedSyntaxEditor.Editor.Indicators;

    /// <summary>
    /// Editor control for one tab that also serves as ILanguageEditor, help-string provider and
    /// language-settings target. Settings, line indicators and selection logic live in helper
    /// objects that receive this instance in the constructor. Public wrappers such as
    /// SelectionManager and LineIndicatorsManager build a new interface object around the same
    /// helper on each access.
    /// </summary>
    public class VbsEditor : SyntaxEditor, ILanguageEditor, IDisposable, LangAddOn.Interfaces.IQueryItemHelpString, LangAddOn.Interfaces.ILanguageSettingsInterface
    {
        #region Properties and Consts
        /// <summary>
        /// Static, so all editor instances share it. LoadFile() puts it into the open dialog's
        /// FileName as the starting point.
        /// </summary>
        public static String m_sgRootPath = Application.StartupPath;

        #region properties
        /// <summary>
        /// Used as the print title when the document has no file name yet.
        /// </summary>
        public string DefaultEmptyFileName { get; set; } = "NoName.vbs";

        /// <summary>
        /// Host that receives this editor's events and answers its queries; set once in the
        /// constructor and never replaced.
        /// </summary>
        internal ToSyntaxEditor editorManager { get; }
        /// <summary>
        /// Created in the constructor after the document is assigned; SmartIndentMode and
        /// GetSettings both depend on it.
        /// </summary>
        private ToSyntaxEditorSettings m_poSettings = null;
        /// <summary>
        /// Set only after a successful load or save; SaveFile() writes back with this value.
        /// </summary>
        private eEncoding m_FileEncoding;
        /// <summary>
        /// Line terminator for SaveFile(); it starts as CR+LF and changes only when a save with
        /// another style succeeds.
        /// </summary>
        private NILineTerminator m_FileLineEndStyle = NILineTerminator.CarriageReturnNewline;
        private LineIndicatorsManager m_lineIndicatorsManager = null;
        private SelectionManager m_selectionManager = null;
        /// <summary>
        /// Editor-local find options, used only when no tab page control can be reached (see
        /// FindReplaceOptions).
        /// </summary>
        private FindReplaceOptions findReplaceOptions = new FindReplaceOptions();
        /// <summary>
        /// Holds a dialog only while ShowFindReplaceDlg runs; null at all other times.
        /// </summary>
        private GUI.FindReplaceForm findReplaceForm;
        /// <summary>
        /// Highest-priority source for EditorEnvironment; when null, the main form's environment is
        /// used instead.
        /// </summary>
        private ToEnvironment m_EditorEnvironment;
        /// <summary>
        /// Opaque value the host can attach through ExternTag; this class never reads it.
        /// </summary>
        private object externTag = null;
        /// <summary>
        /// Starts empty, so the LanguageKey setter reloads only when a key that differs (ignoring
        /// case) is set.
        /// </summary>
        private string languageKey = "";

        #endregion properties
        #endregion Properties and Consts
        #region Constructor
        /// <summary>
        /// Builds the document and visual setup but neither binds keys nor subscribes to events;
        /// RegisterEvents must be called for the host to receive notifications.
        /// </summary>
        public VbsEditor(ToSyntaxEditor editorManager) : base()
        {
            this.editorManager = editorManager;

            // The document type carries extra flags of its own (IsClosing, CustomHighlightEnabled,
            // LastAlternativeInterfaceChoice) that LoadFile, PrepareClose and OnSelectionChanged
            // read and change later.
            LangAddOn.SyntaxDocument.ToSyntaxEditorDoc editorDoc =
                new LangAddOn.SyntaxDocument.ToSyntaxEditorDoc();

            editorDoc.CustomHighlightEnabled = true;
            editorDoc.Filename = "";
            editorDoc.IsClosing = false;
            editorDoc.LastAlternativeInterfaceChoice = "";
            // Lexical and semantic parsing start off; a language loaded through LanguageKey is
            // what brings parsing into play.
            editorDoc.LexicalParsingEnabled = false;
            editorDoc.LineModificationMarkingEnabled = true;
            // Manual outlining means nodes exist only where code adds them; CollapseAllNodes,
            // ExpandAllNodes and ToggleCurrNode work on whatever nodes are there.
            editorDoc.Outlining.Mode = ActiproSoftware.SyntaxEditor.OutliningMode.Manual;
            editorDoc.SemanticParsingEnabled = false;
            // Must happen before the helper managers below are created, as they are handed this
            // editor and its document.
            this.Document = editorDoc;

            this.AllowDrop = true;
            this.AllowDrag = true;
            this.BracketHighlightingVisible = true;
            this.CurrentLineHighlightingVisible = true;
            // The built-in context menu is off; SyntaxEditor_ContextMenuRequested forwards the
            // request to the host instead.
            this.DefaultContextMenuEnabled = false;
            this.Dock = System.Windows.Forms.DockStyle.Fill;
            this.IntelliPrompt.DropShadowEnabled = true;
            this.IntelliPrompt.SmartTag.ClearOnDocumentModification = true;
            this.IntelliPrompt.SmartTag.MultipleSmartTagsEnabled = false;
            // A no-op here, since languageKey is already empty and the setter compares first.
            this.LanguageKey = "";
            this.LineNumberMarginVisible = true;
            this.Location = new System.Drawing.Point(0, 0);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "editor";
            this.Size = new System.Drawing.Size(522, 424);
            // At this point m_poSettings is still null, so the SmartIndentMode setter of this
            // class stores nothing.
            this.SmartIndentMode = eSmartIndentMode.Basic;
            this.TabIndex = 1;
            this.VerticalScrollBarHintEnabled = true;
            this.WhitespaceSpacesVisible = false;
            this.WhitespaceTabsVisible = false;
            this.WordWrapGlyphVisible = true;
            this.LineNumberMarginVisible = true;
            this.UnicodeEnabled = true;

            // From here on SmartIndentMode and GetSettings act on real settings.
            m_poSettings = new ToSyntaxEditorSettings(this);
            m_lineIndicatorsManager = new LineIndicatorsManager(this);
            m_selectionManager = new SelectionManager(this);
            SplitType = SyntaxEditorSplitType.None; //Keine Window-Splitung
            //Rahmen abschalten
            ActiproSoftware.Drawing.SimpleBorder Border1 = new ActiproSoftware.Drawing.SimpleBorder();
            // The borderless style is placed on the resolved renderer, which the cast expects to
            // be a VisualStudio2005SyntaxEditorRenderer; any other renderer type makes the cast
            // throw.
            Border1.Style = ActiproSoftware.Drawing.SimpleBorderStyle.None;
            ((VisualStudio2005SyntaxEditorRenderer)RendererResolved).Border = Border1;
            ((VisualStudio2005SyntaxEditorRenderer)RendererResolved).IndicatorMarginBackgroundFill = new ActiproSoftware.Drawing.SolidColorBackgroundFill(SystemColors.ControlLight);
        }

        #endregion Constructor

        #region basics etc.
        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
        }
								/// <summary>
								/// Closes any open IntelliPrompt popup, for example when the tab
								/// loses the active role: the member list is aborted, while
								/// parameter info and quick info are only hidden.
								/// </summary>
								public void Deactivate()
        {
            if (this.IntelliPrompt != null)
            {
                if (this.IntelliPrompt.MemberList != null && this.IntelliPrompt.MemberList.Visible)
                {
                    this.IntelliPrompt.MemberList.Abort();
                }
                if (this.IntelliPrompt.ParameterInfo != null && this.IntelliPrompt.ParameterInfo.Visible)
                {
                    this.IntelliPrompt.ParameterInfo.Hide();
                }
                if (this.IntelliPrompt.QuickInfo != null && this.IntelliPrompt.QuickInfo.Visible)
                {
                    this.IntelliPrompt.QuickInfo.Hide();
                }
            }
        }

        /// <summary>
        /// Replaces every key binding with the table below, so only the listed keys trigger
        /// commands. Several commands have two keys (copy on Ctrl+C and Ctrl+Insert, paste on
        /// Ctrl+V and Shift+Insert, redo on Ctrl+Y and Ctrl+Shift+Z).
        /// </summary>
        public override void ResetCommandLinks()
        {
            this.CommandLinks.Clear();
            // Custom commands get either the host (outline toggling, collapse, expand) or this
            // editor (find next, previous), while F4 and Ctrl+Shift+T commands take no target
            // here.
            this.CommandLinks.AddRange(new ActiproSoftware.WinUICore.Commands.CommandLink[] {
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.InsertLineBreakCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.None | ActiproSoftware.WinUICore.Input.ModifierKeys.Shift, Keys.Return)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.OpenLineAboveCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.Control, Keys.Return)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.OpenLineBelowCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.ControlShift, Keys.Return)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.DeleteCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.None, Keys.Delete)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.DeleteLineCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.ControlShift, Keys.L)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.DeleteToNextWordCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.Control, Keys.Delete)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.BackspaceCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.None | ActiproSoftware.WinUICore.Input.ModifierKeys.Shift, Keys.Back)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.BackspaceToPreviousWordCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.Control, Keys.Back)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.CopyToClipboardCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.Control, Keys.C)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.CopyToClipboardCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.Control, Keys.Insert)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.CutLineToClipboardCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.Control, Keys.L)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.CutToClipboardCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.Control, Keys.X)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.CutToClipboardCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.Shift, Keys.Delete)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.PasteFromClipboardCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.Control, Keys.V)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.PasteFromClipboardCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.Shift, Keys.Insert)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.UndoCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.Control, Keys.Z)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.RedoCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.Control, Keys.Y)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.RedoCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.ControlShift, Keys.Z)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.MoveDownCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.None, Keys.Down)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.MoveUpCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.None, Keys.Up)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.MoveLeftCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.None, Keys.Left)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.MoveRightCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.None, Keys.Right)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.MoveToPreviousWordCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.Control, Keys.Left)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.MoveToNextWordCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.Control, Keys.Right)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.MoveToLineStartCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.None, Keys.Home)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.MoveToLineEndCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.None, Keys.End)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.MoveToDocumentStartCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.Control, Keys.Home)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.MoveToDocumentEndCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.Control, Keys.End)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.MovePageUpCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.None, Keys.Prior)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.MovePageDownCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.None, Keys.Next)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.MoveToMatchingBracketCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.Control, Keys.OemCloseBrackets)),                   //strg+'
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.MoveToMatchingBracketCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.Control, Keys.B)),			//strg+b
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.ScrollDownCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.Control, Keys.Down)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.ScrollUpCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.Control, Keys.Up)),

				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.IndentCommand(true), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.None, Keys.Tab)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.OutdentCommand(true), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.Shift, Keys.Tab)),

				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.SelectDownCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.Shift, Keys.Down)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.SelectUpCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.Shift, Keys.Up)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.SelectLeftCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.Shift, Keys.Left)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.SelectRightCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.Shift, Keys.Right)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.SelectToPreviousWordCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.ControlShift, Keys.Left)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.SelectToNextWordCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.ControlShift, Keys.Right)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.SelectToLineStartCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.Shift, Keys.Home)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.SelectToLineEndCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.Shift, Keys.End)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.SelectToDocumentStartCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.ControlShift, Keys.Home)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.SelectToDocumentEndCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.ControlShift, Keys.End)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.SelectPageUpCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.Shift, Keys.Prior)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.SelectPageDownCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.Shift, Keys.Next)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.SelectToVisibleBottomCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.ControlShift, Keys.Next)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.SelectAllCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.Control, Keys.A)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.SelectWordCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.ControlShift, Keys.W)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.SelectBlockDownCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.AltShift, Keys.Down)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.SelectBlockUpCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.AltShift, Keys.Up)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.SelectBlockLeftCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.AltShift, Keys.Left)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.SelectBlockRightCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.AltShift, Keys.Right)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.SelectBlockToPreviousWordCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.ControlAltShift, Keys.Left)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.SelectBlockToNextWordCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.ControlAltShift, Keys.Right)),

				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.SelectToMatchingBracketCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.ControlShift, Keys.OemCloseBrackets)),               //Strg+Shift+'
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.SelectToMatchingBracketCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.ControlShift, Keys.B)),			//Strg+Shift+b

				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.IntelliPromptCompleteWordCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.Control, Keys.Space)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.ShowIntelliPromptParameterInfoCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.ControlShift, Keys.Space)),

				new ActiproSoftware.WinUICore.Commands.CommandLink(new TabbedSyntaxEditor.Editor.Commands.ToggleCurrNodeCommand(editorManager), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.Control, Keys.J)), //Ctrl-J
				new ActiproSoftware.WinUICore.Commands.CommandLink(new TabbedSyntaxEditor.Editor.Commands.CollapseAllNodesCommand(editorManager), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.Control, Keys.Subtract)),               //Ctrl-Num-Sub
				new ActiproSoftware.WinUICore.Commands.CommandLink(new TabbedSyntaxEditor.Editor.Commands.CollapseAllNodesCommand(editorManager), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.Control, Keys.OemMinus)),       //Ctrl-Minus
				new ActiproSoftware.WinUICore.Commands.CommandLink(new TabbedSyntaxEditor.Editor.Commands.ExpandAllNodesCommand(editorManager), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.Control, Keys.Add)),               //Ctrl-Num-Add
				new ActiproSoftware.WinUICore.Commands.CommandLink(new TabbedSyntaxEditor.Editor.Commands.ExpandAllNodesCommand(editorManager), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.Control, Keys.Oemplus)),       //Ctrl-Plus

				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.ChangeCharacterCasingCommand(CharacterCasing.Upper), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.ControlShift, Keys.K)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.ChangeCharacterCasingCommand(CharacterCasing.Lower), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.Control, Keys.K)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.IncrementalSearchCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.Control, Keys.I)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.ToggleOverwriteModeCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.None, Keys.Insert)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.TransposeCharactersCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.Control, Keys.M)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.TransposeWordsCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.ControlShift, Keys.M)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.TransposeLinesCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.ControlAltShift, Keys.M)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.CommentLinesCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.Control, Keys.OemQuestion)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.UncommentLinesCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.ControlShift, Keys.OemQuestion)),
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.CommentLinesCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.Control, Keys.D)),        // Ctrl-D  Comment
				new ActiproSoftware.WinUICore.Commands.CommandLink(new ActiproSoftware.SyntaxEditor.Commands.UncommentLinesCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.ControlShift, Keys.D)),         // Ctrl-Shift-D  Uncomment

				new ActiproSoftware.WinUICore.Commands.CommandLink(new TabbedSyntaxEditor.Editor.Commands.FindNewNextCommand(this), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.Control, Keys.F3)), //eigenes FindNext
				new ActiproSoftware.WinUICore.Commands.CommandLink(new TabbedSyntaxEditor.Editor.Commands.FindNewPreviousCommand(this), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.ControlShift, Keys.F3)),    //eigenes FindNext Back

				new ActiproSoftware.WinUICore.Commands.CommandLink(new TabbedSyntaxEditor.Editor.Commands.FindNextCommand(this), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.None, Keys.F3)),    //Globales FindNext
				new ActiproSoftware.WinUICore.Commands.CommandLink(new TabbedSyntaxEditor.Editor.Commands.FindNextErrorCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.None, Keys.F4)),   //Globales FindError
				new ActiproSoftware.WinUICore.Commands.CommandLink(new TabbedSyntaxEditor.Editor.Commands.EnableDisableSmartInfoCommand(), new ActiproSoftware.WinUICore.Commands.KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys.ControlShift, Keys.T))});    //Globales Umschalten des Info-Expandings
        }

        /// <summary>
        /// Attaches the handlers for modification state, context menu, key, drag and drop, mouse
        /// and tip-link events. Each call adds them again, so calling it twice makes every handler
        /// run twice per event.
        /// </summary>
        public void RegisterEvents()
        {
            this.DocumentModifiedChanged += new EventHandler(SyntaxEditor_DocumentModifiedChanged);
            this.ContextMenuRequested += new ContextMenuRequestEventHandler(SyntaxEditor_ContextMenuRequested);
            this.KeyDown += new KeyEventHandler(SyntaxEditor_KeyDown);
            this.PasteDragDrop += new PasteDragDropEventHandler(ToSyntaxEditor_PasteDragDrop);
            this.ViewMouseDown += new EditorViewMouseEventHandler(ToSyntaxEditor_ViewMouseDown);
            this.IntelliPromptTipLinkClick += new IntelliPromptTipLinkClickEventHandler(ToSyntaxEditor_IntelliPromptTipLinkClick);
        }
								#endregion basics etc.

        /// <summary>
        /// Returns null while the host has no tab page, so callers must check before using the
        /// form.
        /// </summary>
        public ToTabbedSyntaxEditor GetMainForm()
        {
            if (this.editorManager.TabPage != null)
            {
                return this.editorManager.TabPage.GetMainForm();
            }
            return null;
        }

        /// <summary>
        /// Hands out the interface view of the settings object, not the object itself.
        /// </summary>
        public IToSyntaxEditorSettings GetSettings()
        {
            return m_poSettings.GetInterface();
        }

        /// <summary>
        /// Picks the shared environment's options when a tab page control exists, so find settings
        /// carry over between tabs; otherwise the editor's own findReplaceOptions field is used.
        /// </summary>
        internal FindReplaceOptions FindReplaceOptions
        {
            get
            {
                if (this.editorManager.TabPage != null)
                {
                    TabbedSyntaxEditor.TabulatorStuff.ToTabPageCtrlEx tabPage = this.editorManager.TabPage.GetTabPageCtrl();
                    if (tabPage != null)
                    {
                        return this.EditorEnvironment.FindReplaceOptions;
                    }
                }
                return findReplaceOptions;
            }
        }

        /// <summary>
        /// Seeds the find text before the dialog opens: selected text first; with no selection, the
        /// token at the caret if the selection helper accepts it. When neither gives text, the
        /// previous FindText stays.
        /// </summary>
        public void ShowFindReplaceDlg()
        {
            // SelectedText is read through the interface wrapper; an empty string counts the same
            // as null.
            String findText = SelectionManager.SelectedText;
            if (findText == null || findText.Length == 0)
            {
                //es ist nicht im Editor selektiert worden. Es wird ein Token unter dem Cursor zum Suchen verwendet
                if (m_selectionManager.IsValidTokenForFindAndHelpDlgAtCursor())
                {
                    findText = SelectionManager.TextAtCursor;
                    if (findText != null && findText.Length > 0)
                    {
                        FindReplaceOptions.FindText = findText;
                    }
                }
            }
            else
            {
                FindReplaceOptions.FindText = findText;
            }

            // Because the form is released after each run, this test always finds null and wires
            // the help event afresh.
            if (this.findReplaceForm == null)
            {
                this.findReplaceForm = new GUI.FindReplaceForm(this, FindReplaceOptions);
                this.findReplaceForm.OnShowHelp += new ShowHelpEventHandler(editorManager.RaiseOnShowHelp);
            }
            this.findReplaceForm.ShowDialog(this);
            // The form is disposed after each modal run, so every call builds a new form with the
            // current options.
            this.findReplaceForm.Dispose();
            this.findReplaceForm = null;
        }

        /// <summary>
        /// Resolves the environment in a fixed order: the editor's own, then the main form's, else
        /// null.
        /// </summary>
        internal ToEnvironment EditorEnvironment
        {
            get
            {
                ToEnvironment env = null;
                //EnvironmentWahlReihenfolge:
                //1. Den aus EditorEnvironment
                if (m_EditorEnvironment != null)
                {
                    return m_EditorEnvironment;
                }

                //2. Den globalen schon gesetzten aus der TabbedEditor-MainForm
                ToTabbedSyntaxEditor form = editorManager.GetMainForm();
                if (form != null)
                {
                    return form.EditorEnvironment;
                }
                return env;
            }
        }
        /// <summary>
        /// Opens the style editor modally for this editor and releases it straight after it closes.
        /// </summary>
        public void ShowStyleEditorDlg()
        {
            GUI.StyleEditorForm ssd = new GUI.StyleEditorForm(this);
            ssd.ShowDialog(this);
            ssd.Dispose();
        }

        #region Event Handling
        /// <summary>
        /// Control.ModifierKeys reads the live keyboard state, not e.Modifiers.
        /// </summary>
        void SyntaxEditor_KeyDown(object sender, KeyEventArgs e)
        {
            // Key codes 112 to 135 are F1 to F24, and 33 to 47 are the navigation and edit keys,
            // Page Up through Help. These keys, Escape, and any key pressed with Control, Shift or
            // Alt, go to the host first. If the host handles the key, the editor does not.
            if ((Control.ModifierKeys & Keys.Control) == Keys.Control ||
                   (Control.ModifierKeys & Keys.Shift) == Keys.Shift ||
                   (Control.ModifierKeys & Keys.Alt) == Keys.Alt ||
                   e.KeyCode == Keys.Escape ||
                   ((int)e.KeyCode >= 112 && (int)e.KeyCode <= 135) || ((int)e.KeyCode >= 33 && (int)e.KeyCode <= 47))
            {
                // Only the host's answer decides e.Handled; keys outside the test are left to the
                // editor untouched.
                e.Handled = editorManager.RaiseOnSpecialKeyDown(e.KeyData);
            }
        }

        /// <summary>
        /// Acts only on drags whose data has no text form (after conversion); text drags and all
        /// paste sources keep the editor's default handling.
        /// </summary>
        void ToSyntaxEditor_PasteDragDrop(object sender, PasteDragDropEventArgs e)
        {
            if (e.DragEventArgs != null && e.DataObject != null && !e.DataObject.GetDataPresent(DataFormats.Text, true))
            {
                 IDataObject sourceDataObject = e.DataObject;
                string strSpecialFileName = null;

                // Default, FormatProvider and Clipboard sources do nothing; only DragEnter and
                // DragDrop ask the host.
                switch (e.Source)
                {
                    case PasteDragDropSource.Default:
                        break;
                    case PasteDragDropSource.FormatProvider:
                        break;
                    case PasteDragDropSource.Clipboard:
                        break;
                    // On enter, a host that accepts the data turns the drag effect into Copy and
                    // puts the marker string "DragAllowed" into e.Text.
                    case PasteDragDropSource.DragEnter:
                        if (editorManager.RaiseOnPasteDragDrop(ePasteDragDropSource.DragEnter, sourceDataObject, out strSpecialFileName))
                        {
                            e.DragEventArgs.Effect = DragDropEffects.Copy;
                            e.Text = "DragAllowed";
                        }
                        break;
                    // On drop, the name the host hands back through the out parameter becomes
                    // e.Text, with a Copy effect; if the host declines, e is left as it was.
                    case PasteDragDropSource.DragDrop:
                        if (editorManager.RaiseOnPasteDragDrop(ePasteDragDropSource.DragDrop, sourceDataObject, out strSpecialFileName))
                        {
                            e.Text = strSpecialFileName;
                            e.DragEventArgs.Effect = DragDropEffects.Copy;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Same command Ctrl+Space is bound to, raised from code.
        /// </summary>
        public void CompleteWord()
        {
            this.RaiseCommand(new ActiproSoftware.SyntaxEditor.Commands.IntelliPromptCompleteWordCommand());
        }

        /// <summary>
        /// Type lookups are not done here; they pass straight to the host and its out value comes
        /// back unchanged.
        /// </summary>
        public void SyntaxEditor_ResolveIdentifierType(string sgObjIdent, out LangAddOn.Language.TokenDefinition oTokenDef)
        {
            editorManager.SyntaxEditor_ResolveIdentifierType( sgObjIdent, out oTokenDef);

        }

        public void SyntaxEditor_ResolveFunctionArgumentType(string FunctionName, int ArgIndex, out LangAddOn.Language.TokenDefinition oTokenDef)
        {
            editorManager.SyntaxEditor_ResolveFunctionArgumentType(FunctionName, ArgIndex, out oTokenDef);
        }

        /// <summary>
        /// Passes this editor along so the host knows which tab the tooltip request came from.
        /// </summary>
        public string SyntaxEditor_OnGetToolTipTextForToken(LangAddOn.Language.TokenContext forToken, bool bCoursorHoversSelection)
        {
            return editorManager.SyntaxEditor_OnGetToolTipTextForToken(this, forToken, bCoursorHoversSelection);
        }

        public string GetHelpString(string parentIterfaceName, string implementingIterfaceName, string Name, LangAddOn.Interfaces.eItemType itemType)
        {
            string strHelp = "Anfrage für HelpString für " + parentIterfaceName + "." + implementingIterfaceName + "." + Name;
            if (itemType == LangAddOn.Interfaces.eItemType.SUB)
            {
                strHelp += "_SUB_";
            }
            else if (itemType == LangAddOn.Interfaces.eItemType.FUNCTION)
            {
                strHelp += "_FUNCTION_";
            }
            else if (itemType == LangAddOn.Interfaces.eItemType.PROPERTY)
            {
                strHelp += "_PROPERTIES_";
            }
            else
            {
                strHelp += "_UNKNOWN_";
            }
            return null;
        }

        /// <summary>
        /// Only links with a non-empty HRef reach the host; a null event argument is ignored.
        /// </summary>
        void ToSyntaxEditor_IntelliPromptTipLinkClick(object sender, IntelliPromptTipLinkClickEventArgs e)
        {
            if (e != null && !String.IsNullOrEmpty(e.HRef))
            {
                this.editorManager.RaiseIntelliPromptTipLinkClickExt(e.HRef);
            }
        }

        /// <summary>
        /// The context is eIndicatorMargin only for a mouse request that hits the indicator margin;
        /// keyboard requests always count as eDocument.
        /// </summary>
        void SyntaxEditor_ContextMenuRequested(object sender, ContextMenuRequestEventArgs e)
        {
            eContextMenuContext context = eContextMenuContext.eDocument;
            // MouseLocation is only hit-tested when the mouse caused the request.
            if (e.CausedByMouse)
            {
                SyntaxEditorHitTestResult result = this.HitTest(e.MouseLocation);
                SyntaxEditorHitTestTarget target = result.Target;
                if (target == SyntaxEditorHitTestTarget.IndicatorMargin)
                {
                    context = eContextMenuContext.eIndicatorMargin;
                }
            }

            // An empty menu is passed by reference; this method shows nothing itself, so what
            // appears depends on the host handler.
            EditorContextMenu ecm = new EditorContextMenu();
            this.editorManager.RaiseOnQueryContextMenu(ref ecm, context, this, e.MenuLocation);
        }

        /// <summary>
        /// Reports with false, unlike LoadFile and SaveFile, which report with true after touching
        /// the file.
        /// </summary>
        void SyntaxEditor_DocumentModifiedChanged(object sender, EventArgs e)
        {
            editorManager.RaiseOnDocumentStateChanged(false);
        }

        /// <summary>
        /// Reports the caret as 1-based line and column; e.g. line index 9 and column 0 are sent as
        /// (10, 1).
        /// </summary>
        protected override void OnSelectionChanged(SelectionEventArgs e)
        {
            int iCol = e.CaretCharacterColumn;
            int line = e.CaretDocumentPosition.Line;

            // A move to another line clears the document's LastAlternativeInterfaceChoice; moves
            // within the same line keep it.
            if (e.LastCaretDocumentPosition.Line != line)
            {
                LangAddOn.SyntaxDocument.ToSyntaxEditorDoc toDoc = this.Document as LangAddOn.SyntaxDocument.ToSyntaxEditorDoc;
                if (toDoc != null)
                {
                    toDoc.LastAlternativeInterfaceChoice = "";
                }
            }
            editorManager.RaiseOnDocumentSelectionChanged(line + 1, iCol + 1);
        }
        #endregion Event Handling

        /// <summary>
        /// 1-based: the caret offset is mapped to a 0-based line index and one is added.
        /// </summary>
        public int CurrentLine()
        {
            return this.Document.Lines.IndexOf(this.Caret.Offset) + 1;
        }

        /// <summary>
        /// Takes a 1-based line and passes half the visible display line count as the second
        /// argument, e.g. 20 when 40 lines are visible.
        /// </summary>
        public void GotoLine(int line)
        {
            this.SelectedView.GoToLine(line - 1, this.SelectedView.VisibleDisplayLineCount / 2);
        }

        #region File stuff
        /// <summary>
        /// Asks for a file and always loads it as UTF8; the encoding cannot be chosen through this
        /// path.
        /// </summary>
        public bool LoadFile()
        {
            OpenFileDialog oDlg = new OpenFileDialog();
            oDlg.DefaultExt = "vbs";
            oDlg.FileName = m_sgRootPath;
            // A cancelled dialog loads nothing.
            if (oDlg.ShowDialog(this) != DialogResult.OK)
                return false;

            // The dialog path has no encoding choice, so the overload below gets UTF8.
            eEncoding encoding = eEncoding.UTF8;
            string sgFile = oDlg.FileName;
            return LoadFile(sgFile, encoding);
        }

        /// <summary>
        /// Returns false for a missing file, an UNKNOWN encoding or any exception; on success it
        /// records the encoding, renames the tab, reports the state and starts watching the file.
        /// </summary>
        public bool LoadFile(String sgFileName, eEncoding encoding)
        {
            try
            {
                // A missing file or an UNKNOWN encoding skips the load and gives false, as an
                // exception does.
                if (System.IO.File.Exists(sgFileName) && encoding != eEncoding.UNKNOWN)
                {
                    LangAddOn.SyntaxDocument.ToSyntaxEditorDoc toDoc = this.Document as LangAddOn.SyntaxDocument.ToSyntaxEditorDoc;
                    Boolean bOrgCustomHighlightEnabled = toDoc.CustomHighlightEnabled;
                    if (toDoc != null)
                    {
                        // Custom highlighting is off while loading and is restored when the load
                        // ends, also when it throws.
                        toDoc.CustomHighlightEnabled = false;
                    }

                    // ASCII files turn Unicode off in the editor; every other encoding keeps it
                    // on.
                    this.UnicodeEnabled = (encoding != eEncoding.ASCII);
                    System.Text.Encoding enc = ToSyntaxEditor.GetEncodingForEnum(encoding);
                    try
                    {
                        this.Document.LoadFile(sgFileName, enc);
                    }
                    finally
                    {
                        if (toDoc != null)
                        {
                            toDoc.CustomHighlightEnabled = bOrgCustomHighlightEnabled;
                        }
                    }

                    // Stored only after Document.LoadFile returned, so a failed load keeps the
                    // previous encoding.
                    m_FileEncoding = encoding;

                    // The tab shows only the file name part, e.g. "C:\Scripts\run.vbs" becomes
                    // "run.vbs".
                    if (editorManager.TabPage != null)
                    {
                        editorManager.TabPage.Text = System.IO.Path.GetFileName(this.Document.Filename);
                    }

                    // The watch starts on the document's Filename as set by the load, after the
                    // host has been told of the new state.
                    editorManager.RaiseOnDocumentStateChanged(true);
                    editorManager.ActivateFileModificationWatch(this.Document.Filename);
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// An untitled document cannot be saved here and gives false; it needs the overload with a
        /// file name.
        /// </summary>
        public bool SaveFile()
        {
            try
            {
                if (this.Document.Filename.Length == 0)
                {
                    return false;
                }
                // Reuses the encoding and line end recorded by the last load or save.
                return SaveFile(this.Document.Filename, m_FileEncoding, m_FileLineEndStyle);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Saves under a new or the same name. The file watcher is switched off around the write so
        /// the editor's own save does not come back as an outside change.
        /// </summary>
        public bool SaveFile(String sgFileName, eEncoding encoding, NILineTerminator lineEndStyle)
        {
            bool retVal = false;

            // Read before the watcher is switched off.
            Boolean bOrgEnable = editorManager.FileWatcher.EnableRaisingEvents;
            editorManager.FileWatcher.EnableRaisingEvents = false;   //abschalten zum Selbstspeichern des Files
            try
            {
                // With UNKNOWN nothing is written and the result stays false, but the watch below
                // is still re-armed.
                if (encoding != eEncoding.UNKNOWN)
                {
                    this.UnicodeEnabled = (encoding != eEncoding.ASCII);
                    Encoding netEncoding = ToSyntaxEditor.GetEncodingForEnum(encoding);
                    this.Document.SaveFile(sgFileName, netEncoding, lineEndStyle);

                    m_FileLineEndStyle = lineEndStyle;
                    m_FileEncoding = encoding;

                    // The modified flag, file name, tab text and stored style change only after
                    // Document.SaveFile returned, so a failed write leaves all of them as they
                    // were.
                    this.Document.Modified = false;
                    this.Document.Filename = sgFileName;
                    if (editorManager.TabPage != null)
                    {
                        editorManager.TabPage.Text = System.IO.Path.GetFileName(sgFileName);
                    }
                    editorManager.RaiseOnDocumentStateChanged(true);
                    retVal = true;
                }
            }
            catch (Exception)
            {
                retVal = false;
            }

            // Runs after success and failure alike, on whatever Filename the document now holds,
            // so a failed save under a new name keeps watching the old file.
            editorManager.ActivateFileModificationWatch(this.Document.Filename);
            return retVal;
        }

        /// <summary>
        /// Value from the last successful load or save.
        /// </summary>
        public eEncoding FileEncoding
        {
            get { return m_FileEncoding; }
        }

        public Boolean IsFileWriteProtected
        {
            get {
                return editorManager.IsFileWriteProtected;
            }
        }

        /// <summary>
        /// Builds the print title from the file name and the current date and time, then sets page
        /// and layout options shared by printing and preview.
        /// </summary>
        private void InitPrinterSettings()
        {
            StringBuilder PrintTitle = new StringBuilder();
            // Three spaces; they start sgDateTime and are appended once more before it, so six
            // spaces separate name and date.
            String sgDataString = "   ";
            String sgDateTime = sgDataString + DateTime.Today.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
            int iPosDateTimeStart = sgDateTime.Length;

            // Room left for the name: e.g. with a 20-character sgDateTime, 70 − 20 − 3 − 1 = 46
            // characters.
            int iLenPrintTitle = 70 - iPosDateTimeStart - 3 - 1;
            if (!String.IsNullOrEmpty(this.Document.Filename))
            {
                String sgFile = System.IO.Path.GetFileName(this.Document.Filename);
                String sgPath = System.IO.Path.GetDirectoryName(this.Document.Filename);

                // A path shorter than the limit is printed in full. Exactly at the limit it falls
                // to the last branch, which prints the file name alone.
                if (this.Document.Filename.Length < iLenPrintTitle) //Länge der Spalte)
                {
                    PrintTitle.Append(this.Document.Filename);
                }
                else if (this.Document.Filename.Length > iLenPrintTitle && iLenPrintTitle > sgFile.Length)
                {
                    //jetzt den Pfad Abkürzen
                    int wLenPath = (iLenPrintTitle - sgFile.Length - 3) / 2;
                    // For a longer path the folder part is cut in the middle. With limit 46 and
                    // "script.vbs" (10 characters), wLenPath is (46 − 10 − 3) / 2 = 16, giving 16
                    // + 3 + 16 + 1 + 10 = 46 characters. If wLenPath is 0 or less, only the file
                    // name is printed.
                    if (wLenPath > 0)
                    {
                        PrintTitle.Append(sgPath.Substring(0, wLenPath));
                        PrintTitle.Append("...");
                        PrintTitle.Append(sgPath.Substring(sgPath.Length - wLenPath));
                        PrintTitle.Append("\\");
                        PrintTitle.Append(sgFile);
                    }
                    else
                    {
                        PrintTitle.Append(sgFile);
                    }
                }
                else
                    if (sgFile.Length > iLenPrintTitle)  //Länge der Spalte)
                    {
                        // A file name longer than the limit keeps its start and end around "...":
                        // with limit 46, wLenPath is (46 − 3) / 2 = 21 and the title is 21 + 3 +
                        // 21 = 45 characters.
                        int wLenPath = (iLenPrintTitle - 3) / 2;
                        PrintTitle.Append(sgFile.Substring(0, wLenPath));
                        PrintTitle.Append("...");
                        PrintTitle.Append(sgFile.Substring(sgFile.Length - wLenPath));
                    }
                    else
                        PrintTitle.Append(sgFile);
            }
            else
            {
                PrintTitle.Append(this.DefaultEmptyFileName);
            }
            // Adds the separator spaces, then sgDateTime, which begins with three spaces of its
            // own.
            PrintTitle.Append(sgDataString);
            PrintTitle.Append(sgDateTime);
            this.PrintSettings.DocumentTitle = PrintTitle.ToString();
            // Outlined regions print expanded and with word wrap, so collapsed code still appears
            // on paper.
            this.PrintSettings.ExpandOutliningNodes = true;
            this.PrintSettings.WordWrapGlyphVisible = true;
            this.PrintSettings.WordWrap = WordWrapType.Word;
            this.PrintSettings.LineNumberMarginVisible = true;
            this.PrintSettings.OutliningIndicatorsVisible = false;
            this.PrintSettings.SelectionMarginMarksVisible = false;
            // Left and right margins are set both on the document's default page settings and on
            // the printer settings' defaults.
            this.PrintSettings.PrintDocument.DefaultPageSettings.Margins.Left = 40;
            this.PrintSettings.PrintDocument.DefaultPageSettings.Margins.Right = 40;
            this.PrintSettings.PrintDocument.PrinterSettings.DefaultPageSettings.Margins.Left = 40;
            this.PrintSettings.PrintDocument.PrinterSettings.DefaultPageSettings.Margins.Right = 40;
        }

        /// <summary>
        /// Prints the document, with a print dialog unless the host suppresses dialogs. Only a
        /// cancelled dialog or an exception gives false; a host veto skips printing but still
        /// returns true.
        /// </summary>
        public bool PrintDocument(bool showDialog)
        {
            bool retVal = false;
            try
            {
                InitPrinterSettings();

                ToTabbedSyntaxEditor oMainForm = editorManager.GetMainForm();
                // The host's SuppressDialogs wins over the caller's showDialog.
                if (oMainForm != null && oMainForm.GetInterfaceManager().SuppressDialogs)
                {
                    showDialog = false;
                }

                if (showDialog)
                {
                    PrintDialog printDialog = new PrintDialog();
                    printDialog.Document = this.PrintSettings.PrintDocument;
                    printDialog.AllowSomePages = true;
                    printDialog.AllowSelection = true;
                    // The page range ends at the current total page count, computed with the
                    // settings just applied.
                    printDialog.PrinterSettings.ToPage = this.PrintSettings.TotalPageCount;

                    if (printDialog.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
                    {
                        return false;
                    }
                }

                Boolean bPrintOK = true;
                // When a printer name is set and the interface manager exists, the host may veto
                // this printer; without a name or manager printing goes ahead.
                if (this.PrintSettings.PrintDocument != null && this.PrintSettings.PrintDocument.PrinterSettings != null)
                {
                    System.Drawing.Printing.PrinterSettings printerSettings = this.PrintSettings.PrintDocument.PrinterSettings;
                    if (!String.IsNullOrEmpty(printerSettings.PrinterName) && oMainForm != null && oMainForm.GetInterfaceManager() != null)
                    {
                        bPrintOK = oMainForm.GetInterfaceManager().RaiseOnPrintWithPrinter(printerSettings.PrinterName);
                    }
                }

                if (bPrintOK)
                {
                    this.PrintSettings.PrintDocument.Print();
                }
                // Reached whether or not Print ran, so a veto is not reported as failure.
                retVal = true;
            }
            catch (Exception)
            {
                return false;
            }
            return retVal;
        }

        /// <summary>
        /// Previews with the same title and layout as printing; any exception gives false.
        /// </summary>
        public bool PrintDocumentPreView()
        {
            try
            {
                InitPrinterSettings();
                this.PrintPreview();
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Appends at the document end without UI updates during the change.
        /// </summary>
        public bool AppendText(string textBuffer)
        {
            return this.Document.AppendText(textBuffer, DocumentModificationOptions.DoNotUpdateUI);
        }

        /// <summary>
        /// Inserts at the caret offset as a user action, also without UI updates during the change.
        /// </summary>
        public bool AppendTextAtCursorPos(string textBuffer)
        {
            return this.Document.InsertText(DocumentModificationType.UserAction, this.Caret.Offset, textBuffer, DocumentModificationOptions.DoNotUpdateUI);
        }

        /// <summary>
        /// Takes a 0-based line index; an index outside 0 to Lines.Count − 1 gives an empty string,
        /// not an exception.
        /// </summary>
        public String GetTextLine(int documentLineIndex)
        {
            String sgLine = "";
            // The line's TextRange is read as a substring; whether the line end is included
            // follows that range.
            if (documentLineIndex >= 0 && documentLineIndex < this.Document.Lines.Count)
            {
                TextRange range = this.Document.Lines[documentLineIndex].TextRange;
                sgLine = this.Document.GetSubstring(range);
            }
            return sgLine;
        }
        #endregion File stuff

        /// <summary>
        /// A click on the indicator margin goes to the host first; any mouse down in the view also
        /// closes an open member list.
        /// </summary>
        void ToSyntaxEditor_ViewMouseDown(object sender, EditorViewMouseEventArgs e)
        {
            SyntaxEditorHitTestTarget target = e.HitTestResult.Target;
            // Only indicator-margin hits are reported; text-area clicks skip to the member-list
            // check.
            if (target == SyntaxEditorHitTestTarget.IndicatorMargin)
            {
                Keys mod = Control.ModifierKeys;

                DocumentLine docLine = null;
                int iDocLine = -1;
                // The host gets a 1-based line, or −1 when the hit has no document line, along
                // with the live modifier keys and the mouse button.
                if (e.HitTestResult != null)
                {
                    docLine = e.HitTestResult.DocumentLine;
                    if (docLine != null)
                    {
                        iDocLine = docLine.Index+1;
                    }
                }

                // If the host handled the click, the editor's own margin handling is cancelled.
                if (editorManager.RaiseIndicatorMarginClicked(iDocLine, mod, e.Button))
                {
                    e.Cancel = true;
                }
            }
            // Runs for every mouse down, whatever was hit.
            if (this.IntelliPrompt.MemberList.Visible)
            {
                this.IntelliPrompt.MemberList.Abort();
            }
        }

        #region public properties
        /// <summary>
        /// The editor is its own control; the host docks or hosts this object directly.
        /// </summary>
        public System.Windows.Forms.Control MainControl
        {
            get
            {
                return ((System.Windows.Forms.Control)this);
            }
        }

        public string FileNamePath
        {
            get { return this.Document.Filename; }
        }

        /// <summary>
        /// Reads and writes the document's flag, which SaveFile clears after writing.
        /// </summary>
        public bool Modified
        {
            get { return this.Document.Modified; }
            set { this.Document.Modified = value; }
        }

        public bool ReadOnly
        {
            get { return this.Document.ReadOnly; }
            set { this.Document.ReadOnly = value; }
        }

        public int LineCount
        {
            get { return this.Document.Lines.Count; }
        }

        /// <summary>
        /// Each font setter builds a new Font from the current one with one attribute changed and
        /// passes it to UpdateFont.
        /// </summary>
        public String FontFamilyName
        {
            get { return this.Font.FontFamily.Name; }
            set
            {
                // Keeps the size in points and the style; only the family changes.
                Font oNewFont = new Font(value, this.Font.SizeInPoints, this.Font.Style);
                if (oNewFont != null)
                {
                    UpdateFont(oNewFont);
                }
            }
        }

        public float FontSize
        {
            get { return this.Font.SizeInPoints; }
            set
            {
                Font oNewFont = new Font(this.Font.FontFamily.Name, value, this.Font.Style);
                if (oNewFont != null)
                {
                    UpdateFont(oNewFont);
                }
            }
        }

        /// <summary>
        /// Sets or clears just the italic bit, e.g. Bold|Italic with false becomes Bold.
        /// </summary>
        public Boolean Italic
        {
            get { return this.Font.Italic; }
            set
            {
                Font oNewFont = null;
                // Bitwise OR adds the flag; AND with its complement removes it and leaves the
                // other style bits as they were.
                if (value)
                {
                    oNewFont = new Font(this.Font.FontFamily.Name, this.Font.SizeInPoints, this.Font.Style | FontStyle.Italic);
                }
                else
                {
                    oNewFont = new Font(this.Font.FontFamily.Name, this.Font.SizeInPoints, this.Font.Style & (~FontStyle.Italic));
                }
                if (oNewFont != null)
                {
                    UpdateFont(oNewFont);
                }
            }
        }

        public Boolean Bold
        {
            get { return this.Font.Bold; }
            set
            {
                Font oNewFont = null;
                if (value)
                {
                    oNewFont = new Font(this.Font.FontFamily.Name, this.Font.SizeInPoints, this.Font.Style | FontStyle.Bold);
                }
                else
                {
                    oNewFont = new Font(this.Font.FontFamily.Name, this.Font.SizeInPoints, this.Font.Style & (~FontStyle.Bold));
                }
                if (oNewFont != null)
                {
                    UpdateFont(oNewFont);
                }
            }
        }

        /// <summary>
        /// Sets the same font on the text and the line-number margin so both change together.
        /// </summary>
        private void UpdateFont(Font oNewFont)
        {
            this.Font = oNewFont;
            this.LineNumberMarginFont = oNewFont;
        }

        /// <summary>
        /// Gives a new wrapper around the document's undo stack on each access, or null when the
        /// document has none.
        /// </summary>
        public IToUndoRedo UndoRedo
        {
            get
            {
                IToUndoRedo oUndoRedo = null;
                if (this.Document.UndoRedo != null)
                {
                    oUndoRedo = new ToUndoRedoInt(this.Document.UndoRedo);
                }
                return oUndoRedo;
            }
        }

        /// <summary>
        /// Only a VBS language yields a utility object; other or no languages give null.
        /// </summary>
        public ILanguageUtils LanguageUtils
        {
            get
            {
                LanguageUtilsInt oUtils = null;
                // The "as" cast gives null, not an exception, for any other language type.
                LangAddOn.VBSAddOn.VBSSyntaxLanguage oVBSSyntaxLanguage = this.Document.Language as LangAddOn.VBSAddOn.VBSSyntaxLanguage;
                if( oVBSSyntaxLanguage != null)
                {
                    oUtils = new LanguageUtilsInt(this, oVBSSyntaxLanguage);
                }
                return oUtils;
            }
        }

        /// <summary>
        /// Row is 0-based here, while CurrentLine is 1-based: the caret on the third line gives
        /// ActiveRow 2 and CurrentLine 3. Errors give −1 on read and are ignored on write.
        /// </summary>
        public int ActiveRow
        {
            get
            {
                try
                {
                    // Line of the caret's document position, 0-based.
                    DocumentPosition position = this.Caret.DocumentPosition;
                    return position.Line;

                }
                catch (Exception)
                {
                    return -1;
                }
            }
            set
            {
                try
                {
                    // Column read before the move; e.g. column 8 moved to a line of length 5 lands
                    // at that line's start + 5.
                    int iCol = this.Caret.CharacterColumn;
                    if (value >= 0 && value < this.Document.Lines.Count)
                    {
                        DocumentLine line = this.Document.Lines[value];
                        if (line != null)
                        {
                            // The caret keeps its column on the new row, at most the line's end.
                            this.Caret.Offset = line.StartOffset + Math.Min(iCol, line.Length);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// 0-based character column of the caret; errors give −1 on read and are ignored on write.
        /// </summary>
        public int ActiveColumn
        {
            get
            {
                try
                {
                    return this.Caret.CharacterColumn;
                }
                catch (Exception)
                {
                    return -1;
                }
            }
            set
            {
                try
                {
                    DocumentPosition position = this.Caret.DocumentPosition;
                    // The column is applied to the caret's current line only.
                    DocumentLine line = this.Document.Lines[position.Line];
                    if (line != null)
                    {
                        int iLineStart = line.StartOffset;
                        // The new column may be the line's end, not past it. Values out of range
                        // are ignored without an error.
                        if (value >= 0 && (value + iLineStart) <= line.EndOffset)
                        {
                            // E.g. for a line with start 100 and end 110, 10 puts the caret at 110
                            // and 11 is ignored.
                            this.Caret.Offset = (value + iLineStart);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Count of display lines that fit in the view, −1 if the view cannot be read.
        /// </summary>
        public int VisibleRowCount
        {
            get
            {
                try
                {
                    return SelectedView.VisibleDisplayLineCount;
                }
                catch (Exception)
                {
                    return -1;
                }
            }
        }

        /// <summary>
        /// Index of the top display line, not the document line, so collapsed or wrapped text makes
        /// the two differ; −1 on error, and bad values are ignored on write.
        /// </summary>
        public int FirstVisibleRow
        {
            get
            {
                try
                {
                    return SelectedView.FirstVisibleDisplayLineIndex;
                }
                catch
                {
                    return -1;
                }
            }
            set
            {
                try
                {

                    SelectedView.FirstVisibleDisplayLineIndex = value;
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Switching key loads that language's add-on into this editor; an unknown key removes the
        /// language and data and leaves the key empty.
        /// </summary>
        public string LanguageKey
        {
            get { return this.languageKey; }
            set
            {
                // Compared ignoring case, so setting "vbs" after "VBS" loads nothing again.
                if (this.languageKey.ToUpper() != value.ToUpper())
                {
                    ToTabbedSyntaxEditor form = GetMainForm();
                    if (form != null)
                    {
                        ToLanguages languages = form.GetLanguages();
                        if (languages != null)
                        {
                            // Without a main form or language list nothing changes, not even the
                            // stored key.
                            LangAddOn.Language.Language language = languages.GetLanguage(value);
                            if (language != null)
                            {
                                this.languageKey = value;
                                language.LoadLangAddOnInEditor(this);
                            }
                            else
                            {
                                // The language is reset and its data cleared before the key is
                                // emptied.
                                this.Document.ResetLanguage();
                                this.Document.LanguageData = null;
                                languageKey = "";
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Stored and returned as is for the host.
        /// </summary>
        public object ExternTag
        {
            get { return externTag; }
            set { externTag = value; }
        }

        #endregion public properties

        /// <summary>
        /// New wrapper on every access around the one indicators helper, so wrappers obtained at
        /// different times act on the same state.
        /// </summary>
        public ILineIndicators LineIndicatorsManager
        {
            get { return new LineIndicatorsInt(m_lineIndicatorsManager); }
        }

        /// <summary>
        /// New wrapper on every access around the one selection helper; ShowFindReplaceDlg goes
        /// through it for the selected text and the text at the caret.
        /// </summary>
        public ISelection SelectionManager
        {
            get { return new SelectionInt(m_selectionManager); }
        }

        /// <summary>
        /// Backed by the settings object; before it exists, reads give Off and writes are dropped.
        /// </summary>
        public eSmartIndentMode SmartIndentMode
        {
            get {
                if (m_poSettings != null)
                {
                    return m_poSettings.SmartIndentMode;
                }
                return eSmartIndentMode.Off;
            }
            set
            {
                if (m_poSettings != null)
                {
                    m_poSettings.SmartIndentMode = value;
                }
            }
        }

        #region Public Methods
        /// <summary>
        /// Readies the document for closing: marks it closing, drops its queued semantic parses,
        /// waits briefly for the parser, stops the service and turns parsing off.
        /// </summary>
        public void PrepareClose()
        {
            // The document is flagged as closing before any parser work is touched.
            LangAddOn.SyntaxDocument.ToSyntaxEditorDoc doc = this.Document as LangAddOn.SyntaxDocument.ToSyntaxEditorDoc;
            doc.IsClosing = true;

            // The semantic parser service is used as a static member, so its queue and busy state
            // are not limited to this editor.
            if (SemanticParserService.IsBusy)
            {

                // Only requests whose target is this document are removed; requests for other
                // documents stay queued.
                foreach (SemanticParserServiceRequest reg in SemanticParserService.GetPendingRequests)
                {
                    LangAddOn.SyntaxDocument.ToSyntaxEditorDoc doc1 = reg.SemanticParseDataTarget as LangAddOn.SyntaxDocument.ToSyntaxEditorDoc;
                    if (doc1 != null && doc1 == doc)
                    {
                        SemanticParserService.RemovePendingRequests(reg.ParseHashKey);
                    }
                }

                // Polls every 500 ms; on the fourth poll, about two seconds in, the service is
                // stopped and started once and the wait ends.
                int count = 0;
                while (SemanticParserService.IsBusy == true)
                {
                    count++;
                    System.Threading.Thread.Sleep(500);
                    if (count != 0 && count >= 4)
                    {
                        SemanticParserService.Stop();
                        SemanticParserService.Start();
                        break;  //2 Sekunden reichen zum warten auf ein Stop
                    }
                }
            }

            // Stopped in every case, busy or not, after the wait above.
            SemanticParserService.Stop();

            // Language data is cleared, then parsing is switched off only when a language is set.
            if (this.Document.LanguageData != null)
            {
                this.Document.LanguageData = null;
            }
            if (this.Document.Language != null)
            {
                this.Document.LexicalParsingEnabled = false;
                this.Document.SemanticParsingEnabled = false;
            }
        }

        /// <summary>
        /// Switching the flag off and straight back on is how the reset is made; the check keeps a
        /// document with marking disabled from having it turned on.
        /// </summary>
        public void ResetLineModificationState()
        {
            if (this.Document.LineModificationMarkingEnabled)
            {
                this.Document.LineModificationMarkingEnabled = false;
                this.Document.LineModificationMarkingEnabled = true;
            }
        }

        /// <summary>
        /// Collapses every node below the root; does nothing without outlining or a root node.
        /// </summary>
        public void CollapseAllNodes()
        {
            if (this.Document.Outlining != null
                    && this.Document.Outlining.RootNode != null)
            {
                this.Document.Outlining.RootNode.CollapseDescendants();
            }
        }

        /// <summary>
        /// Expands all nodes and then scrolls the caret into view, as its place on screen may have
        /// moved.
        /// </summary>
        public void ExpandAllNodes()
        {
            if (this.Document.Outlining != null
                    && this.Document.Outlining.RootNode != null)
            {
                this.Document.Outlining.RootNode.ExpandDescendants();
                this.SelectedView.EnsureVisible(this.Caret.Offset, false);
            }
        }

        /// <summary>
        /// Toggles the outlining node at the caret; for whitespace the lookup moves past it, e.g. a
        /// whitespace token ending at offset 14 moves the search to offset 15.
        /// </summary>
        public void ToggleCurrNode()
        {
            if (this.Document.Outlining != null
                    && this.Document.Outlining.RootNode != null)
            {
                int offset = this.Caret.Offset;
                IToken token = this.Document.Tokens.GetTokenAtOffset(offset);
                if (token != null)
                {
                    // The token key is compared as the literal "Whitespace".
                    if (token.Key == "Whitespace")
                    {
                        offset = token.EndOffset + 1;
                    }
                    // Searches from the root for a node containing the offset; if none, nothing is
                    // toggled or scrolled.
                    OutliningNode node = this.Document.Outlining.RootNode.FindNodeRecursive(offset);
                    if (node != null)
                    {
                        node.ToggleExpansion();
                        this.SelectedView.EnsureVisible(this.Caret.Offset, false);
                    }
                }
            }
        }

        /// <summary>
        /// Flips the smart-info switch through the settings interface, the action Ctrl+Shift+T
        /// reaches.
        /// </summary>
        internal void ToggleSmartInfoCommand()
        {
            IToSyntaxEditorSettings toSettings = this.GetSettings();
            toSettings.EnableSmartInfos = !toSettings.EnableSmartInfos;
        }


        /// <summary>
        /// Copy, cut and paste go through the selected view as edit commands, the same commands the
        /// key table binds.
        /// </summary>
        public  void CopyToClipboard()
        {
            ActiproSoftware.SyntaxEditor.Commands.CopyToClipboardCommand cmd = new ActiproSoftware.SyntaxEditor.Commands.CopyToClipboardCommand();
            this.SelectedView.RaiseEditCommand(cmd);
        }

        public  void ExtractToClipboard()
        {
            ActiproSoftware.SyntaxEditor.Commands.CutToClipboardCommand cmd = new ActiproSoftware.SyntaxEditor.Commands.CutToClipboardCommand();
            this.SelectedView.RaiseEditCommand(cmd);
        }

        public  void PasteFromClipboard()
        {
            ActiproSoftware.SyntaxEditor.Commands.PasteFromClipboardCommand cmd = new ActiproSoftware.SyntaxEditor.Commands.PasteFromClipboardCommand();
            this.SelectedView.RaiseEditCommand(cmd);
        }
        #endregion Public Methods

        #region public methods for ErrorText
        /// <summary>
        /// Counts the syntax errors of the last semantic parse; without an ICompilationUnit parse
        /// result or an error list the count is 0.
        /// </summary>
        public Int32 Count
        {
            get
            {
                Int32 nErrors = 0;
                System.Collections.IList errors = null;
                // The "is" check covers a null parse result as well.
                if (this.Document.SemanticParseData is ICompilationUnit)
                {
                    errors = ((ICompilationUnit)this.Document.SemanticParseData).SyntaxErrors as System.Collections.IList;
                    if (errors != null)
                    {
                        nErrors = errors.Count;
                    }
                }
                return nErrors;
            }
        }

        /// <summary>
        /// Builds "CodeLine text &lt;lines&gt;: message" for the error at nIndex; an index out of
        /// range gives "".
        /// </summary>
        public String GetErrorDescription(Int32 nIndex)
        {
            String sgError = "";
            SyntaxError err = this.GetError(nIndex);
            if (err != null)
            {
                // Offsets map to 0-based lines, so one is added; an error from line index 4 to 6
                // gives firstLine 5, lastLine 7 and the range "5-7".
                int firstLine = this.Document.OffsetToPosition(err.TextRange.FirstOffset).Line + 1;
                int lastLine = this.Document.OffsetToPosition(err.TextRange.LastOffset).Line + 1;
                String sgLines = firstLine.ToString();
                if (firstLine != lastLine)
                {
                    sgLines += "-" + lastLine.ToString();
                }
                int column = this.Document.OffsetToPosition(err.TextRange.FirstOffset).Character + 1;
                // The "{Line:D}" and "{Column:D}" markers are replaced as plain text, not through
                // string.Format; for column 3 the result looks like CodeLine(5, 3) + "<5-7>: " +
                // message.
                sgError = Resource.CodeLine.Replace("{Line:D}", firstLine.ToString()).Replace("{Column:D}", column.ToString()) + "<" + sgLines + ">: " + err.Message;
            }
            return sgError;
        }

        public int GetErrorLineNumber(Int32 nIndex)
        {
            int line = -1;
            SyntaxError err = this.GetError(nIndex);
            if (err != null)
            {
                // 1-based, like the description and the other line numbers of the host.
                line = this.Document.OffsetToPosition(err.TextRange.FirstOffset).Line + 1;
            }
            return line;
        }

        #endregion public methods for ErrorText

        #region private help methods
        /// <summary>
        /// Returns the error at nIndex from the same list Count reads; negative or too-large
        /// indexes give null, so the callers return "" or −1.
        /// </summary>
        private SyntaxError GetError(Int32 nIndex)
        {
            SyntaxError retError = null;
            System.Collections.IList errors = null;
            if (this.Document.SemanticParseData is ICompilationUnit)
            {
                errors = ((ICompilationUnit)this.Document.SemanticParseData).SyntaxErrors as System.Collections.IList;
                // Bounds are checked before the cast, so valid indexes are 0 to Count − 1.
                if (errors != null && nIndex < errors.Count && nIndex >= 0)
                {
                    retError = (SyntaxError)errors[nIndex];
                }
            }
            return retError;
        }
        #endregion private help methods

        #region ILanguageEditor Members
        /// <summary>
        /// Explicit interface member that maps straight onto the base control's OverwriteMode.
        /// </summary>
        bool ILanguageEditor.OverwriteMode
        {
            get
            {
                return this.OverwriteMode;
            }
            set
            {
                this.OverwriteMode = value;
            }
        }

        /// <summary>
        /// Returns whether the control took input focus.
        /// </summary>
        bool ILanguageEditor.Focus()
        {
            return this.Focus();  //ist schon im Syntaxeditor vorhanden
        }

        #endregion ILanguageEditor Members

        /// <summary>
        /// Calls the delegate straight away on the calling thread; nothing is queued or switched to
        /// another thread, and DynamicInvoke wraps exceptions from the delegate in
        /// TargetInvocationException.
        /// </summary>
        public void InvokeOnDispatcher(Delegate method, params object[] args)
        {
            method.DynamicInvoke(args);
        }

    }
}
