/*
 * Runs find, replace, replace-all and mark-all operations against the active view of a
 * SyntaxEditor from a Windows Forms dialog. Each button handler first copies the dialog's controls
 * into the shared options object through UpdateFindReplaceOptionsFromUI. It then converts those
 * options with FindHelper.ConvertFindReplaceOptions and calls the view's searcher. Find and
 * replace-next keep two pieces of state between clicks: searchType, the last operation run, and
 * searchStart, the offset of the first match after the criteria or operation changed. A later
 * match that lands back on searchStart is reported as having passed the start of the search. When
 * the options are a FindReplaceOptionsEx, successful texts are added to its auto-complete
 * collections and combo box lists. Status changes go out through StatusChanged, and help requests
 * go out through OnShowHelp.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Searching;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.WinUICore;
using TabbedSyntaxEditor.Editor;
using TabbedSyntaxEditor.Editor.Indicators;

// Define an alias for the ShowHelpEventHandler delegate in the current scope
using LibShowHelpEventHandler = TabbedSyntaxEditor.Editor.ShowHelpEventHandler;
using SyntaxEditor = ActiproSoftware.Windows.Controls.SyntaxEditor.SyntaxEditor;

namespace TabbedSyntaxEditor.GUI {
    /// <summary>
    /// Represents a Find and Replace dialog box using the WPF text search engine.
    /// </summary>
    public class WpfFindReplaceForm : System.Windows.Forms.Form {
        // Member variables
        private FindReplaceOptions options;
        /// <summary>
        /// May be null; each search handler returns early in that case, after the options have
        /// already been updated from the UI.
        /// </summary>
        private SyntaxEditor syntaxEditor;
        /// <summary>
        /// Anchor for detecting a full pass: the start of the first match found after the criteria
        /// or operation type changed. It is tied to a text snapshot, so later comparisons translate
        /// it to a newer snapshot first, because edits in between move offsets.
        /// </summary>
        private TextSnapshotOffset searchStart;
        /// <summary>
        /// Null until the first Find or Replace click; records whether FindNext or ReplaceNext ran
        /// last, so switching between the two counts as a change and re-anchors searchStart.
        /// </summary>
        private SearchOperationType? searchType;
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
        private System.Windows.Forms.Button Help;

        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Occurs when there is a status change.
        /// </summary>
        [Category("Action"), Description("Occurs when there is a status change.")]
        public event FindReplaceStatusChangeEventHandler StatusChanged;

        /// <summary>
        /// Initializes a new instance of the WpfFindReplaceForm class.
        /// </summary>
        /// <param name="syntaxEditor">The <see cref="SyntaxEditor"/> instance owning this dialog box.</param>
        /// <param name="options">The initial state of the find and replace options.</param>
        public WpfFindReplaceForm(SyntaxEditor syntaxEditor, FindReplaceOptions options) {
            // Controls must exist before anything below runs, since every following step reads or
            // writes them.
            InitializeComponent();

            if (options == null) {
                throw new ArgumentNullException("options");
            }

            this.syntaxEditor = syntaxEditor;
            this.options = options;

            // Item order is relied on elsewhere: index 0 means regular expressions and index 1
            // means wildcards, both when mapping to and from the options and when building the
            // insert menu.
            searchTypeDropDownList.Items.AddRange(new object[] { Resource.FindReplaceForm_SearchTypeDropDownList_Item_RegularExpressions, Resource.FindReplaceForm_SearchTypeDropDownList_Item_Wildcards });

            if (options is FindReplaceOptionsEx) {
                FindReplaceOptionsEx exOptions = (options as FindReplaceOptionsEx);
                // The collections are attached only when neither is already the combo boxes'
                // custom source; if either one is, the boxes are left unchanged.
                if (exOptions.AutoCompleteCollectionFind != findTextComboBox.AutoCompleteCustomSource &&
                    exOptions.AutoCompleteCollectionReplace != replaceTextComboBox.AutoCompleteCustomSource) {

                    this.findTextComboBox.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
                    this.findTextComboBox.AutoCompleteSource = AutoCompleteSource.CustomSource;
                    this.findTextComboBox.AutoCompleteCustomSource = exOptions.AutoCompleteCollectionFind;
                    foreach (string s in exOptions.AutoCompleteCollectionFind) {
                        this.findTextComboBox.Items.Add(s); // workaround, because auto complete mode has to be 'SuggestAppend'
                    }
                    
                    // The replace box copies the find box's mode and source, so both use
                    // SuggestAppend with a custom source.
                    this.replaceTextComboBox.AutoCompleteMode = this.findTextComboBox.AutoCompleteMode;
                    this.replaceTextComboBox.AutoCompleteSource = this.findTextComboBox.AutoCompleteSource;
                    this.replaceTextComboBox.AutoCompleteCustomSource = exOptions.AutoCompleteCollectionReplace;
                    foreach (string s in exOptions.AutoCompleteCollectionReplace) {
                        this.replaceTextComboBox.Items.Add(s); // workaround, because auto complete mode has to be 'SuggestAppend'
                    }
                }
            }

            // This default is applied first; UpdateUIFromFindReplaceOptions then switches it to
            // index 1 when the options ask for wildcards.
            searchTypeDropDownList.SelectedIndex = 0;
            UpdateUIFromFindReplaceOptions();

            this.ShowInTaskbar = false;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            // Owned components are disposed only on an explicit dispose, not when called from a
            // finalizer.
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FindReplaceForm));
            this.findTextComboBox = new System.Windows.Forms.ComboBox();
            this.findButton = new System.Windows.Forms.Button();
            this.findWhatLabel = new System.Windows.Forms.Label();
            this.searchTypeCheckBox = new System.Windows.Forms.CheckBox();
            this.searchTypeDropDownList = new System.Windows.Forms.ComboBox();
            this.matchCaseCheckBox = new System.Windows.Forms.CheckBox();
            this.matchWholeWordCheckBox = new System.Windows.Forms.CheckBox();
            this.searchUpCheckBox = new System.Windows.Forms.CheckBox();
            this.replaceButton = new System.Windows.Forms.Button();
            this.replaceAllButton = new System.Windows.Forms.Button();
            this.markAllButton = new System.Windows.Forms.Button();
            this.closeButton = new System.Windows.Forms.Button();
            this.replaceWithLabel = new System.Windows.Forms.Label();
            this.replaceTextComboBox = new System.Windows.Forms.ComboBox();
            this.markWithCheckBox = new System.Windows.Forms.CheckBox();
            this.searchInSelectionCheckBox = new System.Windows.Forms.CheckBox();
            this.searchHiddenTextCheckBox = new System.Windows.Forms.CheckBox();
            this.findInsertButton = new System.Windows.Forms.Button();
            this.Help = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // findTextComboBox
            // 
            resources.ApplyResources(this.findTextComboBox, "findTextComboBox");
            this.findTextComboBox.Name = "findTextComboBox";
            this.findTextComboBox.TextChanged += new System.EventHandler(findTextBox_TextChanged);
            // 
            // findButton
            // 
            resources.ApplyResources(this.findButton, "findButton");
            this.findButton.Name = "findButton";
            this.findButton.Click += new System.EventHandler(this.findButton_Click);
            // 
            // findWhatLabel
            // 
            resources.ApplyResources(this.findWhatLabel, "findWhatLabel");
            this.findWhatLabel.Name = "findWhatLabel";
            // 
            // searchTypeCheckBox
            // 
            resources.ApplyResources(this.searchTypeCheckBox, "searchTypeCheckBox");
            this.searchTypeCheckBox.Name = "searchTypeCheckBox";
            this.searchTypeCheckBox.CheckedChanged += new System.EventHandler(this.searchTypeCheckBox_CheckedChanged);
            // 
            // searchTypeDropDownList
            // 
            resources.ApplyResources(this.searchTypeDropDownList, "searchTypeDropDownList");
            this.searchTypeDropDownList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.searchTypeDropDownList.Name = "searchTypeDropDownList";
            // 
            // matchCaseCheckBox
            // 
            resources.ApplyResources(this.matchCaseCheckBox, "matchCaseCheckBox");
            this.matchCaseCheckBox.Name = "matchCaseCheckBox";
            // 
            // matchWholeWordCheckBox
            // 
            resources.ApplyResources(this.matchWholeWordCheckBox, "matchWholeWordCheckBox");
            this.matchWholeWordCheckBox.Name = "matchWholeWordCheckBox";
            // 
            // searchUpCheckBox
            // 
            resources.ApplyResources(this.searchUpCheckBox, "searchUpCheckBox");
            this.searchUpCheckBox.Name = "searchUpCheckBox";
            // 
            // replaceButton
            // 
            resources.ApplyResources(this.replaceButton, "replaceButton");
            this.replaceButton.Name = "replaceButton";
            this.replaceButton.Click += new System.EventHandler(this.replaceButton_Click);
            // 
            // replaceAllButton
            // 
            resources.ApplyResources(this.replaceAllButton, "replaceAllButton");
            this.replaceAllButton.Name = "replaceAllButton";
            this.replaceAllButton.Click += new System.EventHandler(this.replaceAllButton_Click);
            // 
            // markAllButton
            // 
            resources.ApplyResources(this.markAllButton, "markAllButton");
            this.markAllButton.Name = "markAllButton";
            this.markAllButton.Click += new System.EventHandler(this.markAllButton_Click);
            // 
            // closeButton
            // 
            resources.ApplyResources(this.closeButton, "closeButton");
            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.closeButton.Name = "closeButton";
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // replaceWithLabel
            // 
            resources.ApplyResources(this.replaceWithLabel, "replaceWithLabel");
            this.replaceWithLabel.Name = "replaceWithLabel";
            // 
            // replaceTextComboBox
            // 
            resources.ApplyResources(this.replaceTextComboBox, "replaceTextComboBox");
            this.replaceTextComboBox.Name = "replaceTextComboBox";
            // 
            // markWithCheckBox
            // 
            resources.ApplyResources(this.markWithCheckBox, "markWithCheckBox");
            this.markWithCheckBox.Checked = true;
            this.markWithCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.markWithCheckBox.Name = "markWithCheckBox";
            // 
            // searchInSelectionCheckBox
            // 
            resources.ApplyResources(this.searchInSelectionCheckBox, "searchInSelectionCheckBox");
            this.searchInSelectionCheckBox.Name = "searchInSelectionCheckBox";
            // 
            // searchHiddenTextCheckBox
            // 
            resources.ApplyResources(this.searchHiddenTextCheckBox, "searchHiddenTextCheckBox");
            this.searchHiddenTextCheckBox.Checked = true;
            this.searchHiddenTextCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.searchHiddenTextCheckBox.Name = "searchHiddenTextCheckBox";
            // 
            // findInsertButton
            // 
            resources.ApplyResources(this.findInsertButton, "findInsertButton");
            this.findInsertButton.Name = "findInsertButton";
            this.findInsertButton.Click += new System.EventHandler(this.findInsertButton_Click);
            // 
            // Help
            // 
            resources.ApplyResources(this.Help, "Help");
            this.Help.Name = "Help";
            this.Help.Click += new System.EventHandler(this.Help_Click);
            // 
            // FindReplaceForm
            // 
            this.AcceptButton = this.findButton;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.closeButton;
            this.Controls.Add(this.Help);
            this.Controls.Add(this.findInsertButton);
            this.Controls.Add(this.searchHiddenTextCheckBox);
            this.Controls.Add(this.searchInSelectionCheckBox);
            this.Controls.Add(this.markWithCheckBox);
            this.Controls.Add(this.replaceWithLabel);
            this.Controls.Add(this.findWhatLabel);
            this.Controls.Add(this.replaceTextComboBox);
            this.Controls.Add(this.closeButton);
            this.Controls.Add(this.markAllButton);
            this.Controls.Add(this.replaceAllButton);
            this.Controls.Add(this.replaceButton);
            this.Controls.Add(this.searchUpCheckBox);
            this.Controls.Add(this.matchWholeWordCheckBox);
            this.Controls.Add(this.matchCaseCheckBox);
            this.Controls.Add(this.searchTypeDropDownList);
            this.Controls.Add(this.searchTypeCheckBox);
            this.Controls.Add(this.findButton);
            this.Controls.Add(this.findTextComboBox);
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
        #endregion

        #region Event Handlers
        /// <summary>
        /// Occurs when the close button is clicked.
        /// </summary>
        private void closeButton_Click(object sender, System.EventArgs e) {
            // Closing goes through OnClosing, which raises the Ready status.
            this.Close();
        }

        /// <summary>
        /// Occurs when the find button is clicked.
        /// </summary>
        private void findButton_Click(object sender, System.EventArgs e) {
            // Example: after a Replace click, clicking Find with unchanged text returns false
            // here, but searchType is still ReplaceNext, so searchTypeChanged becomes true and the
            // next match re-anchors searchStart.
            bool searchTypeChanged = UpdateFindReplaceOptionsFromUI();
            if (this.searchType != SearchOperationType.FindNext) {
                this.searchType = SearchOperationType.FindNext;
                searchTypeChanged = true;
            }

            // With no editor, the options and searchType are already updated, but no search runs
            // and no status is raised.
            if (syntaxEditor == null)
                return;

            // Raised before the search, so listeners see Find even when the search then throws.
            OnStatusChanged(new FindReplaceStatusChangeEventArgs(FindReplaceStatusChangeType.Find, options));
            ISearchResultSet results;
            try {
                // Any exception from converting the options or searching is shown with its
                // message, and the handler stops with searchStart unchanged.
                results = syntaxEditor.ActiveView.Searcher.FindNext(FindHelper.ConvertFindReplaceOptions(options));
            }
            catch (Exception ex) {
                MessageBox.Show(this, Resource.FindReplaceForm_Error_Message + "\r\n" + ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (results != null) {
                // Add to autocompletecollection
                if (options is FindReplaceOptionsEx && results.Results.Count > 0) {
                    FindReplaceOptionsEx exOptions = options as FindReplaceOptionsEx;

                    // The text goes to the top of the combo list only when the collection reports
                    // it was added, which happens only after at least one match, keeping list and
                    // collection in step.
                    if (exOptions.AddItemToAutocompleteCollection(exOptions.AutoCompleteCollectionFind, exOptions.FindText)) {
                        this.findTextComboBox.Items.Insert(0, exOptions.FindText);
                    }
                }

                // Wrap around?
                if (results.Wrapped) {
                    // Listeners are told the search ran past the end of the document and continued
                    // from the other side.
                    OnStatusChanged(new FindReplaceStatusChangeEventArgs(FindReplaceStatusChangeType.PastDocumentEnd, options));
                }

                // Show message box when nothing has been found
                if (results.Results.Count == 0) {
                    MessageBox.Show(this, Resource.FindReplaceForm_NotFound_Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else {
                    // On a criteria or operation change, the first match becomes the new anchor.
                    // Otherwise its start is compared with the anchor translated to the current
                    // snapshot. Example: anchor at 120, matches at 300, then 45 after wrapping,
                    // then 120, which is equal, so the message appears.
                    if (searchTypeChanged) {
                        TextSnapshotRange findRange = results.Results[0].FindSnapshotRange;
                        this.searchStart = new TextSnapshotOffset(findRange.Snapshot, findRange.StartOffset);
                    }
                    else if (results.Results[0].FindSnapshotRange.StartOffset == searchStart.TranslateTo(syntaxEditor.Document.CurrentSnapshot).Offset) {
                        MessageBox.Show(this, Resource.FindReplaceForm_PastSearchStartOffset_Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            }
        }

        /// <summary>
        /// Occurs when the find insert button is clicked.
        /// </summary>
        private void findInsertButton_Click(object sender, System.EventArgs e) {
            // Builds a menu of pattern tokens for the selected search type; each item's Tag holds
            // the text that menuItem_Click appends to the find box.
            OwnerDrawContextMenu contextMenu = new OwnerDrawContextMenu();

            // Index 0 is regular expressions; any other index gets the wildcard tokens.
            if (searchTypeDropDownList.SelectedIndex == 0) {
                // Regular expression
                contextMenu.MenuItems.Add(new OwnerDrawMenuItem(Resource.FindReplaceForm_RegularExpression_SingleCharacter, -1, new EventHandler(this.menuItem_Click), Shortcut.None, "."));
                contextMenu.MenuItems.Add(new OwnerDrawMenuItem(Resource.FindReplaceForm_RegularExpression_ZeroOrMore, -1, new EventHandler(this.menuItem_Click), Shortcut.None, "*"));
                contextMenu.MenuItems.Add(new OwnerDrawMenuItem(Resource.FindReplaceForm_RegularExpression_OneOrMore, -1, new EventHandler(this.menuItem_Click), Shortcut.None, "+"));
                contextMenu.MenuItems.Add(new OwnerDrawMenuItem("-"));
                contextMenu.MenuItems.Add(new OwnerDrawMenuItem(Resource.FindReplaceForm_RegularExpression_BeginningOfLine, -1, new EventHandler(this.menuItem_Click), Shortcut.None, "^"));
                contextMenu.MenuItems.Add(new OwnerDrawMenuItem(Resource.FindReplaceForm_RegularExpression_EndOfLine, -1, new EventHandler(this.menuItem_Click), Shortcut.None, "$"));
                contextMenu.MenuItems.Add(new OwnerDrawMenuItem(Resource.FindReplaceForm_RegularExpression_WordBoundary, -1, new EventHandler(this.menuItem_Click), Shortcut.None, "\\b"));
                contextMenu.MenuItems.Add(new OwnerDrawMenuItem(Resource.FindReplaceForm_RegularExpression_Whitespace, -1, new EventHandler(this.menuItem_Click), Shortcut.None, "\\s"));
                contextMenu.MenuItems.Add(new OwnerDrawMenuItem(Resource.FindReplaceForm_RegularExpression_LineBreak, -1, new EventHandler(this.menuItem_Click), Shortcut.None, "\\n"));
                contextMenu.MenuItems.Add(new OwnerDrawMenuItem("-"));
                contextMenu.MenuItems.Add(new OwnerDrawMenuItem(Resource.FindReplaceForm_RegularExpression_OneCharacterInSet, -1, new EventHandler(this.menuItem_Click), Shortcut.None, "[ ]"));
                contextMenu.MenuItems.Add(new OwnerDrawMenuItem(Resource.FindReplaceForm_RegularExpression_OneCharacterNotInSet, -1, new EventHandler(this.menuItem_Click), Shortcut.None, "[^ ]"));
                contextMenu.MenuItems.Add(new OwnerDrawMenuItem(Resource.FindReplaceForm_RegularExpression_Or, -1, new EventHandler(this.menuItem_Click), Shortcut.None, "|"));
                contextMenu.MenuItems.Add(new OwnerDrawMenuItem(Resource.FindReplaceForm_RegularExpression_CharacterEscape, -1, new EventHandler(this.menuItem_Click), Shortcut.None, "\\"));
                contextMenu.MenuItems.Add(new OwnerDrawMenuItem(Resource.FindReplaceForm_RegularExpression_Group, -1, new EventHandler(this.menuItem_Click), Shortcut.None, "( )"));
            }
            else {
                // Wildcards
                contextMenu.MenuItems.Add(new OwnerDrawMenuItem(Resource.FindReplaceForm_Wildcard_ZeroOrMore, -1, new EventHandler(this.menuItem_Click), Shortcut.None, "*"));
                contextMenu.MenuItems.Add(new OwnerDrawMenuItem(Resource.FindReplaceForm_Wildcard_AnySingleCharacter, -1, new EventHandler(this.menuItem_Click), Shortcut.None, "?"));
                contextMenu.MenuItems.Add(new OwnerDrawMenuItem(Resource.FindReplaceForm_Wildcard_AnySingleDigit, -1, new EventHandler(this.menuItem_Click), Shortcut.None, "#"));
                contextMenu.MenuItems.Add(new OwnerDrawMenuItem(Resource.FindReplaceForm_Wildcard_OneCharacterInSet, -1, new EventHandler(this.menuItem_Click), Shortcut.None, "[ ]"));
                contextMenu.MenuItems.Add(new OwnerDrawMenuItem(Resource.FindReplaceForm_Wildcard_OneCharacterNotInSet, -1, new EventHandler(this.menuItem_Click), Shortcut.None, "[! ]"));
            }

            // Opens at the button's top-right corner, given in the button's own client
            // coordinates.
            contextMenu.Show(findInsertButton, new Point(findInsertButton.ClientRectangle.Right, findInsertButton.ClientRectangle.Top));
        }

        /// <summary>
        /// Occurs when the mark all button is clicked.
        /// </summary>
        private void markAllButton_Click(object sender, System.EventArgs e) {
            // Mark All leaves searchType and searchStart alone and raises no status event.
            UpdateFindReplaceOptionsFromUI();

            if (syntaxEditor == null)
                return;

            ISearchResultSet results;
            try {
                // FindAll returns every match; each matching line then gets at most one bookmark.
                results = syntaxEditor.ActiveView.Searcher.FindAll(FindHelper.ConvertFindReplaceOptions(options));

                // collect lines with bookmarks
                var lines = from t in syntaxEditor.Document.IndicatorManager.GetInstances<CustomBookmarkIndicatorTagger, CustomBookmarkIndicatorTag>()
                            select t.Tag;
                // Seeded with the line numbers of existing bookmark tags so those lines are
                // skipped below.
                var linesWithBookmarks = new HashSet<int>();
                foreach (var l in lines)
                    linesWithBookmarks.Add(l.LineNo);

                // mark results, but if the lines have no bookmark already
                foreach (var res in results.Results) {
                    ITextSnapshotLine ln;
                    { TextSnapshotRange tmpr = res.FindSnapshotRange; ln = tmpr.StartLine; }
                    if (linesWithBookmarks.Add(ln.Index))
                        syntaxEditor.Document.IndicatorManager.Add<CustomBookmarkIndicatorTagger, CustomBookmarkIndicatorTag>(ln, new CustomBookmarkIndicatorTag(ln.Index));
                }
            }
            catch (Exception ex) {
                // A failure part way through leaves any bookmarks added before it in place.
                MessageBox.Show(this, Resource.FindReplaceForm_Error_Message + "\r\n" + ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (results.Results.Count == 0) {
                MessageBox.Show(this, Resource.FindReplaceForm_NotFound_Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else {
                // Add to autocompletecollection
                if (options is FindReplaceOptionsEx) {
                    FindReplaceOptionsEx exOptions = options as FindReplaceOptionsEx;

                    // Only the find text is recorded here; the replace box is not involved in
                    // marking.
                    if (exOptions.AddItemToAutocompleteCollection(exOptions.AutoCompleteCollectionFind, exOptions.FindText))
                        this.findTextComboBox.Items.Insert(0, exOptions.FindText);
                }
            }
        }

        /// <summary>
        /// Occurs when a context menu item is clicked.
        /// </summary>
        private void menuItem_Click(object sender, System.EventArgs e) {
            // Appends the clicked item's Tag to the end of the find text, not at the caret. The
            // text change then updates the button states through findTextBox_TextChanged.
            findTextComboBox.Text += (sender as OwnerDrawMenuItem).Tag.ToString();
        }

        /// <summary>
        /// Occurs when the replace button is clicked.
        /// </summary>
        private void replaceButton_Click(object sender, System.EventArgs e) {
            // Mirrors findButton_Click but tracks ReplaceNext, so alternating Find and Replace
            // re-anchors searchStart each time.
            bool searchTypeChanged = UpdateFindReplaceOptionsFromUI();
            if (this.searchType != SearchOperationType.ReplaceNext) {
                this.searchType = SearchOperationType.ReplaceNext;
                searchTypeChanged = true;
            }

            if (syntaxEditor == null)
                return;

            // Raised before the replacement runs, so listeners see Replace even if it throws.
            OnStatusChanged(new FindReplaceStatusChangeEventArgs(FindReplaceStatusChangeType.Replace, options));
            ISearchResultSet results;
            try {
                // Any exception here is reported the same way as for Find, and searchStart stays
                // unchanged.
                results = syntaxEditor.ActiveView.Searcher.ReplaceNext(FindHelper.ConvertFindReplaceOptions(options));
            }
            catch (Exception ex) {
                MessageBox.Show(this, Resource.FindReplaceForm_Error_Message + "\r\n" + ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Wrap around?
            if (results.Wrapped) {
                // Listeners are told the replacement search ran past the end of the document and
                // continued from the other side.
                OnStatusChanged(new FindReplaceStatusChangeEventArgs(FindReplaceStatusChangeType.PastDocumentEnd, options));
            }

            if (results != null) {
                // Unlike Find, both texts are recorded whenever a result set comes back, even one
                // with no matches.
                FindReplaceOptionsEx exOptions = options as FindReplaceOptionsEx;

                if (exOptions != null) {
                    if (exOptions.AddItemToAutocompleteCollection(exOptions.AutoCompleteCollectionFind, exOptions.FindText))
                        this.findTextComboBox.Items.Insert(0, exOptions.FindText);
                    if (exOptions.AddItemToAutocompleteCollection(exOptions.AutoCompleteCollectionReplace, exOptions.ReplaceText))
                        this.replaceTextComboBox.Items.Insert(0, exOptions.ReplaceText);
                }

                // Show message box when nothing has been found
                if (results.Results.Count == 0) {
                    MessageBox.Show(this, Resource.FindReplaceForm_NotFound_Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else if (searchTypeChanged || (results.Results.Count == 1 && results.Results[0].ReplaceSnapshotRange.IsDeleted)) {
                    // Search type changed or we are done replacing
                    TextSnapshotRange findRange = results.Results[0].FindSnapshotRange;
                    this.searchStart = new TextSnapshotOffset(findRange.Snapshot, findRange.StartOffset);
                }
                else if (results.Results.Count > 1) {
                    // With more than one result, the second result's find start is compared with
                    // the anchor translated into that result's snapshot. Equality means the
                    // replace pass has come back to its starting point.
                    ISearchResult res = results.Results[1];
                    if (res.FindSnapshotRange.StartOffset == searchStart.TranslateTo(res.FindSnapshotRange.Snapshot).Offset)
                        MessageBox.Show(this, Resource.FindReplaceForm_PastSearchStartOffset_Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Occurs when the replace all button is clicked.
        /// </summary>
        private void replaceAllButton_Click(object sender, System.EventArgs e) {
            // Replace All does not touch searchType or searchStart and raises no status event.
            UpdateFindReplaceOptionsFromUI();

            if (syntaxEditor == null)
                return;

            ISearchResultSet results;
            try {
                results = syntaxEditor.ActiveView.Searcher.ReplaceAll(FindHelper.ConvertFindReplaceOptions(options));
            }
            catch (Exception ex) {
                MessageBox.Show(this, Resource.FindReplaceForm_Error_Message + "\r\n" + ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // The result count doubles as the number of replacements shown in the message below.
            if (results.Results.Count == 0) {
                MessageBox.Show(this, Resource.FindReplaceForm_NotFound_Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else {
                // Add both entries to the autocompletecollections
                FindReplaceOptionsEx exOptions = options as FindReplaceOptionsEx;
                if (exOptions != null) {
                    if (exOptions.AddItemToAutocompleteCollection(exOptions.AutoCompleteCollectionFind, exOptions.FindText))
                        this.findTextComboBox.Items.Insert(0, exOptions.FindText);
                    if (exOptions.AddItemToAutocompleteCollection(exOptions.AutoCompleteCollectionReplace, exOptions.ReplaceText))
                        this.replaceTextComboBox.Items.Insert(0, exOptions.ReplaceText);
                }

                // Show text - replacement count
                MessageBox.Show(this, String.Format(Resource.FindReplaceForm_OccurrencesReplaced_Message, results.Results.Count), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Occurs when the search type check box is checked or unchecked.
        /// </summary>
        private void searchTypeCheckBox_CheckedChanged(object sender, System.EventArgs e) {
            // The insert-token button and the type list are usable only while a special search
            // type is checked.
            findInsertButton.Enabled = searchTypeCheckBox.Checked;
            searchTypeDropDownList.Enabled = searchTypeCheckBox.Checked;
        }
        #endregion

        #region UpdateFindReplaceOptionsFromUI
        /// <summary>
        /// Updates the options based on the state of the UI.
        /// </summary>
        private bool UpdateFindReplaceOptionsFromUI() {
            // Each option is compared and written one by one. The returned flag tells Find and
            // Replace whether the criteria changed, and so whether to re-anchor searchStart.
            // Example: toggling only Match Case returns true.
            bool hasChanged = false;

            if (options.FindText != findTextComboBox.Text) {
                options.FindText = findTextComboBox.Text;
                hasChanged = true;
            }

            if (options.ReplaceText != replaceTextComboBox.Text) {
                options.ReplaceText = replaceTextComboBox.Text;
                hasChanged = true;
            }

            if (options.MatchCase != matchCaseCheckBox.Checked) {
                options.MatchCase = matchCaseCheckBox.Checked;
                hasChanged = true;
            }
            if (options.MatchWholeWord != matchWholeWordCheckBox.Checked) {
                options.MatchWholeWord = matchWholeWordCheckBox.Checked;
                hasChanged = true;
            }
            if (options.SearchHiddenText != searchHiddenTextCheckBox.Checked) {
                options.SearchHiddenText = searchHiddenTextCheckBox.Checked;
                hasChanged = true;
            }
            if (options.SearchInSelection != searchInSelectionCheckBox.Checked) {
                options.SearchInSelection = searchInSelectionCheckBox.Checked;
                hasChanged = true;
            }
            if (options.SearchUp != searchUpCheckBox.Checked) {
                options.SearchUp = searchUpCheckBox.Checked;
                hasChanged = true;
            }

            // Unchecked box means Normal. Checked with index 0 means RegularExpression. Checked
            // with any other index means Wildcard.
            FindReplaceSearchType searchType = (!searchTypeCheckBox.Checked ? FindReplaceSearchType.Normal : (searchTypeDropDownList.SelectedIndex == 0 ? FindReplaceSearchType.RegularExpression : FindReplaceSearchType.Wildcard));
            if (options.SearchType != searchType) {
                options.SearchType = searchType;
                hasChanged = true;
            }
            return hasChanged;
        }
        #endregion

        #region UpdateUIFromFindReplaceOptions
        /// <summary>
        /// Updates the UI with the given options.
        /// </summary>
        private void UpdateUIFromFindReplaceOptions() {
            // Setting the text raises TextChanged, which refreshes which buttons are enabled.
            this.findTextComboBox.Text = options.FindText;
            this.replaceTextComboBox.Text = options.ReplaceText;

            this.matchCaseCheckBox.Checked = options.MatchCase;
            this.matchWholeWordCheckBox.Checked = options.MatchWholeWord;
            this.searchUpCheckBox.Checked = options.SearchUp;
            this.searchHiddenTextCheckBox.Checked = options.SearchHiddenText;
            this.searchInSelectionCheckBox.Checked = options.SearchInSelection;

            // Inverse of the mapping in UpdateFindReplaceOptionsFromUI. Normal gives unchecked
            // with index 0, RegularExpression gives checked with index 0, and Wildcard gives
            // checked with index 1.
            this.searchTypeCheckBox.Checked = (options.SearchType != FindReplaceSearchType.Normal);
            this.searchTypeDropDownList.SelectedIndex = (options.SearchType == FindReplaceSearchType.Wildcard ? 1 : 0);
        }
        #endregion

        #region OnActivated
        /// <summary>
        /// Raises the Activated event.
        /// </summary>
        protected override void OnActivated(EventArgs e) {
            base.OnActivated(e);

            // On every activation the whole find text is selected and focused, so typing replaces
            // it.
            findTextComboBox.SelectAll();
            findTextComboBox.Focus();
        }
        #endregion

        #region OnClosing
        /// <summary>
        /// Raises the Closing event.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e) {
            // Ready is raised unconditionally before the base call, even if a Closing handler then
            // cancels the close.
            OnStatusChanged(new FindReplaceStatusChangeEventArgs(FindReplaceStatusChangeType.Ready, options));
            base.OnClosing(e);
        }
        #endregion

        #region OnStatusChanged
        /// <summary>
        /// Raises the StatusChanged event.
        /// </summary>
        protected virtual void OnStatusChanged(FindReplaceStatusChangeEventArgs e) {
            // Raised synchronously on the calling thread; with no subscribers nothing happens.
            if (StatusChanged != null) {
                StatusChanged(this, e);
            }
        }
        #endregion

        #region Options
        /// <summary>
        /// Gets or sets the find and replace options.
        /// </summary>
        public FindReplaceOptions Options {
            get {
                return options;
            }
            set {
                // A new options object refreshes every control from it but does not reset
                // searchType or searchStart.
                if (value == null) {
                    throw new ArgumentNullException("Options");
                }
                options = value;
                UpdateUIFromFindReplaceOptions();
            }
        }
        #endregion

        #region SyntaxEditor
        /// <summary>
        /// Gets or sets the <see cref="SyntaxEditor"/> associated with the find and replace dialog.
        /// </summary>
        public SyntaxEditor SyntaxEditor {
            get {
                return syntaxEditor;
            }
            set {
                // Switching editors keeps searchType and searchStart and does not refresh the
                // button states.
                syntaxEditor = value;
            }
        }
        #endregion


        /// <summary>
        /// Handlers receive -1 as the first argument and the help context as the second.
        /// </summary>
        public event LibShowHelpEventHandler OnShowHelp;
        protected virtual void RaiseOnShowHelp(eHelpContext context) {
            // Copy to temporary variable to be thread-safe.
            LibShowHelpEventHandler onShowHelp = OnShowHelp;
            if (onShowHelp != null)
                onShowHelp(-1, context);
        }

        #region Help_Click
        private void Help_Click(object sender, System.EventArgs e) {
            // The Help button and the form's help request both raise the same search-and-replace
            // context.
            RaiseOnShowHelp(eHelpContext.eSearchReplaceDlg);
        }
        #endregion

        #region findTextBox_TextChanged
        private void findTextBox_TextChanged(object sender, System.EventArgs e) {
            // Buttons need non-empty find text, and the replace buttons also need an editable
            // document. A missing editor or document counts as editable. This runs only on text
            // changes, so a document turning read-only later is not reflected until the next edit.
            findButton.Enabled = findTextComboBox.Text.Length > 0;
            bool isEditable = true;
            if (syntaxEditor != null && syntaxEditor.Document != null && syntaxEditor.Document.IsReadOnly)
                isEditable = false;
            replaceButton.Enabled = findButton.Enabled && isEditable;
            replaceAllButton.Enabled = findTextComboBox.Text.Length > 0 && isEditable;
            markAllButton.Enabled = (findTextComboBox.Text.Length > 0);
        }
        #endregion

        #region FindReplaceForm_HelpRequested
        private void FindReplaceForm_HelpRequested(object sender, HelpEventArgs hlpevent) {
            // Handles the form's help request by raising the same context as the Help button.
            RaiseOnShowHelp(eHelpContext.eSearchReplaceDlg);
        }
        #endregion
    }
}
