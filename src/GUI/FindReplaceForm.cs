/*
 * A modal dialog that searches the selected view of a VbsEditor. The constructor copies a
 * FindReplaceOptions object into the controls. Each button copies the controls back into that same
 * object and then calls the view's FindReplace. The result is shown as a message routed through
 * DialogMessage. Matched texts are added to history lists when the options are a
 * FindReplaceOptionsEx. Mark All turns matches into bookmarks through the editor's line
 * indicators, and the Help button and F1 raise OnShowHelp.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor;
using ActiproSoftware.WinUICore;
using TabbedSyntaxEditor.Editor;
using TabbedSyntaxEditor.Editor.Indicators;

namespace TabbedSyntaxEditor.GUI {
    /// <summary>
    /// The Find and Replace dialog of a VBScript tab. Its layout and texts are in
    /// FindReplaceForm.resx, which WpfFindReplaceForm applies too.
    /// </summary>
    public class FindReplaceForm : System.Windows.Forms.Form {
        // Member variables
        private FindReplaceOptions options;
        /// <summary>
        /// Its SelectedView performs the searches; its Document supplies the read-only state and
        /// the line lookups used by Mark All.
        /// </summary>
        private VbsEditor syntaxEditor;
        private System.Windows.Forms.ComboBox findTextComboBox;
        private System.Windows.Forms.Button findButton;
        private System.Windows.Forms.Label findWhatLabel;
        private System.Windows.Forms.CheckBox searchTypeCheckBox;
        private System.Windows.Forms.ComboBox searchTypeDropDownList;
        private System.Windows.Forms.CheckBox matchCaseCheckBox;
        private System.Windows.Forms.CheckBox matchWholeWordCheckBox;
        private System.Windows.Forms.CheckBox searchUpCheckBox;
        private System.Windows.Forms.Button replaceButton;
        private System.Windows.Forms.Button replaceAllButton;
        private System.Windows.Forms.Button markAllButton;
        private System.Windows.Forms.Button closeButton;
        private System.Windows.Forms.Label replaceWithLabel;
        private System.Windows.Forms.ComboBox replaceTextComboBox;
        private System.Windows.Forms.CheckBox markWithCheckBox;
        private System.Windows.Forms.CheckBox searchInSelectionCheckBox;
        private System.Windows.Forms.CheckBox searchHiddenTextCheckBox;
        private System.Windows.Forms.Button findInsertButton;
        /// <summary>
        /// Raises OnShowHelp; F1 on the form does the same through HelpRequested.
        /// </summary>
        private System.Windows.Forms.Button Help;

        /// <summary>
        /// Initializes a new instance of the FindReplaceForm class.
        /// </summary>
        /// <param name="syntaxEditor">The editor searched.</param>
        /// <param name="options">The find and replace options, which the dialog keeps in step with its fields.</param>
        public FindReplaceForm(VbsEditor syntaxEditor, FindReplaceOptions options) {
            // Must come first, because the lines below write into the controls it creates.
            InitializeComponent();

            this.syntaxEditor = syntaxEditor;
            this.options = options;

            // Index 0 is regular expressions and index 1 wildcards, as in WpfFindReplaceForm.
            searchTypeDropDownList.Items.AddRange(new object[] { Resource.FindReplaceForm_SearchTypeDropDownList_Item_RegularExpressions, Resource.FindReplaceForm_SearchTypeDropDownList_Item_Wildcards });

            // With plain FindReplaceOptions, both combo boxes start empty and have no auto
            // completion.
            FindReplaceOptionsEx exOptions = options as FindReplaceOptionsEx;
            if (exOptions != null) {
                BindHistory(findTextComboBox, exOptions.AutoCompleteCollectionFind);
                BindHistory(replaceTextComboBox, exOptions.AutoCompleteCollectionReplace);
            }

            this.findTextComboBox.Text = options.FindText;
            this.replaceTextComboBox.Text = options.ReplaceText;
            this.matchCaseCheckBox.Checked = options.MatchCase;
            this.matchWholeWordCheckBox.Checked = options.MatchWholeWord;
            this.searchUpCheckBox.Checked = options.SearchUp;
            this.searchHiddenTextCheckBox.Checked = options.SearchHiddenText;
            this.searchInSelectionCheckBox.Checked = options.SearchInSelection;
            // Example: SearchType Wildcard checks the box and selects index 1; Normal leaves it
            // unchecked with index 0, so switching the search type on later starts with regular
            // expressions.
            this.searchTypeCheckBox.Checked = (options.SearchType != FindReplaceSearchType.Normal);
            this.searchTypeDropDownList.SelectedIndex = (options.SearchType == FindReplaceSearchType.Wildcard ? 1 : 0);
            // Called by hand because setting Checked or Text to a value it already has raises no
            // change event, which would leave the enabled states wrong.
            searchTypeCheckBox_CheckedChanged(this, EventArgs.Empty);
            findTextComboBox_TextChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Offers the history as the combo box's list and its auto completion.
        /// </summary>
        private static void BindHistory(ComboBox comboBox, AutoCompleteStringCollection history) {
            // The Items list is filled only once here; later entries are put in front by
            // AddToHistory.
            comboBox.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            comboBox.AutoCompleteSource = AutoCompleteSource.CustomSource;
            comboBox.AutoCompleteCustomSource = history;
            foreach (string s in history)
                comboBox.Items.Add(s);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Creates the controls; their places and texts come from FindReplaceForm.resx.
        /// </summary>
        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FindReplaceForm));
            this.SuspendLayout();
            this.findWhatLabel = AddControl<Label>(resources, "findWhatLabel");
            this.findTextComboBox = AddControl<ComboBox>(resources, "findTextComboBox");
            this.findTextComboBox.TextChanged += new System.EventHandler(this.findTextComboBox_TextChanged);
            this.findInsertButton = AddControl<Button>(resources, "findInsertButton");
            this.findInsertButton.Click += new System.EventHandler(this.findInsertButton_Click);
            this.replaceWithLabel = AddControl<Label>(resources, "replaceWithLabel");
            this.replaceTextComboBox = AddControl<ComboBox>(resources, "replaceTextComboBox");
            this.matchCaseCheckBox = AddControl<CheckBox>(resources, "matchCaseCheckBox");
            this.matchWholeWordCheckBox = AddControl<CheckBox>(resources, "matchWholeWordCheckBox");
            this.searchUpCheckBox = AddControl<CheckBox>(resources, "searchUpCheckBox");
            this.searchInSelectionCheckBox = AddControl<CheckBox>(resources, "searchInSelectionCheckBox");
            this.searchHiddenTextCheckBox = AddControl<CheckBox>(resources, "searchHiddenTextCheckBox");
            this.markWithCheckBox = AddControl<CheckBox>(resources, "markWithCheckBox");
            this.markWithCheckBox.Checked = true;
            this.searchTypeCheckBox = AddControl<CheckBox>(resources, "searchTypeCheckBox");
            this.searchTypeCheckBox.CheckedChanged += new System.EventHandler(this.searchTypeCheckBox_CheckedChanged);
            this.searchTypeDropDownList = AddControl<ComboBox>(resources, "searchTypeDropDownList");
            this.searchTypeDropDownList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.findButton = AddControl<Button>(resources, "findButton");
            this.findButton.Click += new System.EventHandler(this.findButton_Click);
            this.replaceButton = AddControl<Button>(resources, "replaceButton");
            this.replaceButton.Click += new System.EventHandler(this.replaceButton_Click);
            this.replaceAllButton = AddControl<Button>(resources, "replaceAllButton");
            this.replaceAllButton.Click += new System.EventHandler(this.replaceAllButton_Click);
            this.markAllButton = AddControl<Button>(resources, "markAllButton");
            this.markAllButton.Click += new System.EventHandler(this.markAllButton_Click);
            this.closeButton = AddControl<Button>(resources, "closeButton");
            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Help = AddControl<Button>(resources, "Help");
            this.Help.Click += new System.EventHandler(this.Help_Click);
            //
            // FindReplaceForm
            //
            this.AcceptButton = this.findButton;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.closeButton;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FindReplaceForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.HelpRequested += new HelpEventHandler(this.FindReplaceForm_HelpRequested);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Applies the resource values stored under the control's name to it, then adds it to the
        /// form; the call order sets the order of the form's Controls.
        /// </summary>
        private T AddControl<T>(ComponentResourceManager resources, string name) where T : Control, new() {
            T control = new T();
            control.Name = name;
            resources.ApplyResources(control, name);
            this.Controls.Add(control);
            return control;
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Selects the next match; tells when the search wrapped or found nothing.
        /// </summary>
        private void findButton_Click(object sender, System.EventArgs e) {
            // Every action first refreshes the options from the controls, so the search uses what
            // is on screen now.
            UpdateFindReplaceOptionsFromUI();
            FindReplaceResultSet results;
            try {
                results = syntaxEditor.SelectedView.FindReplace.Find(options);
            }
            catch (Exception ex) {
                // Any exception from the search is shown as an error, and the history is left
                // unchanged.
                ShowError(ex);
                return;
            }
            // Only a find text that matched something is stored in the history.
            if (results.Count > 0)
                AddToHistory(false);
            ShowFindResult(results);
        }

        /// <summary>
        /// Replaces the selected match and selects the next one.
        /// </summary>
        private void replaceButton_Click(object sender, System.EventArgs e) {
            UpdateFindReplaceOptionsFromUI();
            FindReplaceResultSet results;
            try {
                results = syntaxEditor.SelectedView.FindReplace.Replace(options);
            }
            catch (Exception ex) {
                ShowError(ex);
                return;
            }
            // Unlike Find, both texts are stored even when the result set is empty.
            AddToHistory(true);
            ShowFindResult(results);
        }

        private void replaceAllButton_Click(object sender, System.EventArgs e) {
            UpdateFindReplaceOptionsFromUI();
            int count;
            try {
                count = syntaxEditor.SelectedView.FindReplace.ReplaceAll(options);
            }
            catch (Exception ex) {
                ShowError(ex);
                return;
            }
            // Zero replacements shows the not-found message and leaves the history unchanged.
            if (count == 0) {
                ShowMessage(Resource.FindReplaceForm_NotFound_Message, MessageBoxIcon.Information);
                return;
            }
            AddToHistory(true);
            // The count fills the first placeholder of the resource string.
            ShowMessage(String.Format(Resource.FindReplaceForm_OccurrencesReplaced_Message, count), MessageBoxIcon.Information);
        }

        /// <summary>
        /// Puts a bookmark on each line holding a match, except on lines that already have one.
        /// </summary>
        private void markAllButton_Click(object sender, System.EventArgs e) {
            UpdateFindReplaceOptionsFromUI();
            FindReplaceResultSet results;
            try {
                results = syntaxEditor.SelectedView.FindReplace.FindAll(options);
                ILineIndicators indicators = syntaxEditor.LineIndicatorsManager;
                HashSet<int> linesWithBookmarks = new HashSet<int>();
                foreach (ILineIndicator bookmark in indicators.GetListOfType(eIndicatorType.eBookmark))
                    linesWithBookmarks.Add(bookmark.LineNo);
                for (int i = 0; i < results.Count; i++) {
                    // One-based, as the indicator interface counts lines.
                    int line = syntaxEditor.Document.Lines.IndexOf(results[i].StartOffset) + 1;
                    // HashSet.Add returns false for a line already present, which skips both
                    // existing bookmarks and repeated matches on the same line.
                    if (linesWithBookmarks.Add(line))
                        indicators.Add(eIndicatorType.eBookmark, line, true);
                }
            }
            catch (Exception ex) {
                ShowError(ex);
                return;
            }
            // Only a search that found something adds its text to the history.
            if (results.Count == 0)
                ShowMessage(Resource.FindReplaceForm_NotFound_Message, MessageBoxIcon.Information);
            else
                AddToHistory(false);
        }

        /// <summary>
        /// Offers the regular-expression or wildcard elements, as the search type says.
        /// </summary>
        private void findInsertButton_Click(object sender, System.EventArgs e) {
            // Caption and inserted text in pairs; a null text makes a separator.
            string[] items;
            // The constructor always sets index 0 or 1, so this chooses between the
            // regular-expression list and the wildcard list.
            if (searchTypeDropDownList.SelectedIndex == 0) {
                items = new string[] {
                    Resource.FindReplaceForm_RegularExpression_SingleCharacter, ".",
                    Resource.FindReplaceForm_RegularExpression_ZeroOrMore, "*",
                    Resource.FindReplaceForm_RegularExpression_OneOrMore, "+",
                    "-", null,
                    Resource.FindReplaceForm_RegularExpression_BeginningOfLine, "^",
                    Resource.FindReplaceForm_RegularExpression_EndOfLine, "$",
                    Resource.FindReplaceForm_RegularExpression_WordBoundary, "\\b",
                    Resource.FindReplaceForm_RegularExpression_Whitespace, "\\s",
                    Resource.FindReplaceForm_RegularExpression_LineBreak, "\\n",
                    "-", null,
                    Resource.FindReplaceForm_RegularExpression_OneCharacterInSet, "[ ]",
                    Resource.FindReplaceForm_RegularExpression_OneCharacterNotInSet, "[^ ]",
                    Resource.FindReplaceForm_RegularExpression_Or, "|",
                    Resource.FindReplaceForm_RegularExpression_CharacterEscape, "\\",
                    Resource.FindReplaceForm_RegularExpression_Group, "( )" };
            }
            else {
                items = new string[] {
                    Resource.FindReplaceForm_Wildcard_ZeroOrMore, "*",
                    Resource.FindReplaceForm_Wildcard_AnySingleCharacter, "?",
                    Resource.FindReplaceForm_Wildcard_AnySingleDigit, "#",
                    Resource.FindReplaceForm_Wildcard_OneCharacterInSet, "[ ]",
                    Resource.FindReplaceForm_Wildcard_OneCharacterNotInSet, "[! ]" };
            }
            OwnerDrawContextMenu contextMenu = new OwnerDrawContextMenu();
            // Steps through the pairs: i is the caption and i + 1 the text to insert. A pair with
            // a null text becomes a plain item that has no click handler.
            for (int i = 0; i < items.Length; i += 2) {
                contextMenu.MenuItems.Add(items[i + 1] == null ? new OwnerDrawMenuItem(items[i])
                    : new OwnerDrawMenuItem(items[i], -1, new EventHandler(this.menuItem_Click), Shortcut.None, items[i + 1]));
            }
            // The point is in the button's client coordinates, so the menu opens at the button's
            // top-right corner.
            contextMenu.Show(findInsertButton, new Point(findInsertButton.ClientRectangle.Right, findInsertButton.ClientRectangle.Top));
        }

        /// <summary>
        /// Appends the element of the clicked insert-menu item to the find text.
        /// </summary>
        private void menuItem_Click(object sender, System.EventArgs e) {
            // The text read from the item's Tag is always appended at the end, whatever the caret
            // position; for example, "abc" plus "[ ]" gives "abc[ ]".
            findTextComboBox.Text += (sender as OwnerDrawMenuItem).Tag.ToString();
        }

        private void searchTypeCheckBox_CheckedChanged(object sender, System.EventArgs e) {
            // The insert button and the type list work only while regular-expression or wildcard
            // search is on.
            findInsertButton.Enabled = searchTypeCheckBox.Checked;
            searchTypeDropDownList.Enabled = searchTypeCheckBox.Checked;
        }

        /// <summary>
        /// Find and Mark All need a find text; Replace and Replace All also a writable document.
        /// </summary>
        private void findTextComboBox_TextChanged(object sender, System.EventArgs e) {
            bool hasText = findTextComboBox.Text.Length > 0;
            // ReadOnly is read again on each text change, so the Replace buttons follow the
            // document only after the next edit of the find text.
            bool isEditable = !syntaxEditor.Document.ReadOnly;
            findButton.Enabled = hasText;
            markAllButton.Enabled = hasText;
            replaceButton.Enabled = hasText && isEditable;
            replaceAllButton.Enabled = hasText && isEditable;
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Copies the fields into the options.
        /// </summary>
        private void UpdateFindReplaceOptionsFromUI() {
            options.FindText = findTextComboBox.Text;
            options.ReplaceText = replaceTextComboBox.Text;
            options.MatchCase = matchCaseCheckBox.Checked;
            options.MatchWholeWord = matchWholeWordCheckBox.Checked;
            options.SearchHiddenText = searchHiddenTextCheckBox.Checked;
            options.SearchInSelection = searchInSelectionCheckBox.Checked;
            options.SearchUp = searchUpCheckBox.Checked;
            // Unchecked means Normal; when checked, index 0 means RegularExpression and index 1
            // Wildcard.
            options.SearchType = (!searchTypeCheckBox.Checked ? FindReplaceSearchType.Normal : (searchTypeDropDownList.SelectedIndex == 0 ? FindReplaceSearchType.RegularExpression : FindReplaceSearchType.Wildcard));
        }

        /// <summary>
        /// Puts the find text (and the replace text) at the front of the histories.
        /// </summary>
        private void AddToHistory(bool withReplaceText) {
            FindReplaceOptionsEx exOptions = options as FindReplaceOptionsEx;
            // Plain FindReplaceOptions keep no history.
            if (exOptions == null)
                return;
            // A text is put in front of the list only when AddItemToAutocompleteCollection returns
            // true, so the combo box follows what the collection accepted.
            if (exOptions.AddItemToAutocompleteCollection(exOptions.AutoCompleteCollectionFind, exOptions.FindText))
                this.findTextComboBox.Items.Insert(0, exOptions.FindText);
            if (withReplaceText && exOptions.AddItemToAutocompleteCollection(exOptions.AutoCompleteCollectionReplace, exOptions.ReplaceText))
                this.replaceTextComboBox.Items.Insert(0, exOptions.ReplaceText);
        }

        /// <summary>
        /// A wrapped search is reported before "not found", so one message is shown at most.
        /// </summary>
        private void ShowFindResult(FindReplaceResultSet results) {
            // When a search wrapped past its start offset, the not-found check is skipped.
            if (results.PastSearchStartOffset)
                ShowMessage(Resource.FindReplaceForm_PastSearchStartOffset_Message, MessageBoxIcon.Information);
            else if (results.Count == 0)
                ShowMessage(Resource.FindReplaceForm_NotFound_Message, MessageBoxIcon.Information);
        }

        private void ShowError(Exception ex) {
            // The fixed error text comes first, and the exception's message follows on its own
            // line.
            ShowMessage(Resource.FindReplaceForm_Error_Message + "\r\n" + ex.Message, MessageBoxIcon.Error);
        }

        private void ShowMessage(string text, MessageBoxIcon icon) {
            // Passing the editor's main form lets DialogMessage send the text to the trace log
            // while the host suppresses dialogs; the caption is the application's product name.
            DialogMessage.Show(this, syntaxEditor.GetMainForm(), text, Application.ProductName, icon);
        }
        #endregion

        #region OnActivated
        /// <summary>
        /// Selects the find text on every activation, so typing replaces the previous term.
        /// </summary>
        protected override void OnActivated(EventArgs e) {
            // The base call runs first so that Activated subscribers are still notified.
            base.OnActivated(e);
            findTextComboBox.SelectAll();
            findTextComboBox.Focus();
        }
        #endregion

        #region Help
        /// <summary>
        /// Handlers receive -1 as the first argument together with the help context.
        /// </summary>
        public event ShowHelpEventHandler OnShowHelp;
        protected virtual void RaiseOnShowHelp(eHelpContext context) {
            // The handler is copied to a local first so the null check and the call both use the
            // same delegate.
            ShowHelpEventHandler onShowHelp = OnShowHelp;
            if (onShowHelp != null)
                onShowHelp(-1, context);
        }

        private void Help_Click(object sender, System.EventArgs e) {
            RaiseOnShowHelp(eHelpContext.eSearchReplaceDlg);
        }

        /// <summary>
        /// F1 gives the same help context as the Help button.
        /// </summary>
        private void FindReplaceForm_HelpRequested(object sender, HelpEventArgs hlpevent) {
            RaiseOnShowHelp(eHelpContext.eSearchReplaceDlg);
        }
        #endregion
    }
}
