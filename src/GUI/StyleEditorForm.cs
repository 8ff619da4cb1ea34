/*
 * Lists a language's highlighting styles beside a drop-down of the non-system known colour names,
 * and writes the chosen colours into the style objects only when OK is clicked. The constructor
 * fills the list box and the styles list in the same order, so one index selects both. Picking a
 * style shows its pending colour, or its current one, in the drop-down. Each colour picked is kept
 * in chosenColors under the selected style. OK copies those colours onto their styles and calls
 * the redraw delegate; Cancel closes without applying anything, and the WPF subclass passes the
 * styles of a new Python language object.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LangAddOn.Language;
using TabbedSyntaxEditor.Editor;

namespace TabbedSyntaxEditor.GUI {
    /// <summary>
    /// Edits the fore colour of the highlighting styles of a document's language. The colours
    /// chosen are applied on OK.
    /// </summary>
    public class StyleEditorForm : System.Windows.Forms.Form {
        // Member variables
        private readonly List<ILanguageHighlightStyle> styles = new List<ILanguageHighlightStyle>();
        /// <summary>
        /// Pending colours per style; a style appears here only after a colour has been picked or
        /// shown for it.
        /// </summary>
        private readonly Dictionary<ILanguageHighlightStyle, Color> chosenColors = new Dictionary<ILanguageHighlightStyle, Color>();
        /// <summary>
        /// Called after OK has applied the colours; it may be null, so the call is checked.
        /// </summary>
        private readonly Action refreshEditor;
        private System.Windows.Forms.ListBox styleListBox;
        private System.Windows.Forms.ComboBox colorComboBox;
        private System.Windows.Forms.Label colorLabel;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;

        /// <summary>
        /// Initializes a new instance of the StyleEditorForm class for the styles of the VBScript
        /// editor's language.
        /// </summary>
        public StyleEditorForm(VbsEditor syntaxEditor)
            : this(StylesOf(syntaxEditor), syntaxEditor.Refresh) {
        }

        /// <summary>
        /// Initializes a new instance with the styles to edit and what redraws the editor after OK.
        /// </summary>
        protected StyleEditorForm(IEnumerable<ILanguageHighlightStyle> styles, Action refreshEditor) {
            // Must run first, because it creates the list box and drop-down filled below.
            InitializeComponent();

            this.refreshEditor = refreshEditor;
            // Only plain named colours such as "Red" are offered; the system colours in KnownColor
            // are filtered out.
            foreach (KnownColor known in Enum.GetValues(typeof(KnownColor))) {
                Color color = Color.FromKnownColor(known);
                if (!color.IsSystemColor)
                    colorComboBox.Items.Add(color.Name);
            }
            // The list box shows keys, but the index is what maps back into this.styles, so both
            // are appended in the same order.
            foreach (ILanguageHighlightStyle style in styles) {
                this.styles.Add(style);
                styleListBox.Items.Add(style.Key);
            }
            // This fires styleListBox_SelectedIndexChanged, which loads the first style's colour
            // into the drop-down.
            if (styleListBox.Items.Count > 0)
                styleListBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Returns an empty list when there is no main form, no language under the editor's key, or
        /// no styles.
        /// </summary>
        private static IEnumerable<ILanguageHighlightStyle> StylesOf(VbsEditor syntaxEditor) {
            List<ILanguageHighlightStyle> result = new List<ILanguageHighlightStyle>();
            ToTabbedSyntaxEditor form = syntaxEditor.GetMainForm();
            Language language = form == null ? null : form.GetLanguages().GetLanguage(syntaxEditor.LanguageKey);
            if (language != null && language.HighlightingStyles != null)
                result.AddRange(language.HighlightingStyles);
            return result;
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.styleListBox = new System.Windows.Forms.ListBox();
            this.colorComboBox = new System.Windows.Forms.ComboBox();
            this.colorLabel = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            //
            // styleListBox
            //
            this.styleListBox.Location = new System.Drawing.Point(8, 8);
            this.styleListBox.Name = "styleListBox";
            this.styleListBox.Size = new System.Drawing.Size(180, 160);
            this.styleListBox.TabIndex = 0;
            this.styleListBox.SelectedIndexChanged += new System.EventHandler(this.styleListBox_SelectedIndexChanged);
            //
            // colorLabel
            //
            this.colorLabel.AutoSize = true;
            this.colorLabel.Location = new System.Drawing.Point(196, 8);
            this.colorLabel.Name = "colorLabel";
            this.colorLabel.Text = "&Fore colour:";
            //
            // colorComboBox
            //
            this.colorComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.colorComboBox.Location = new System.Drawing.Point(196, 28);
            this.colorComboBox.Name = "colorComboBox";
            this.colorComboBox.Size = new System.Drawing.Size(160, 21);
            this.colorComboBox.TabIndex = 1;
            this.colorComboBox.SelectedIndexChanged += new System.EventHandler(this.colorComboBox_SelectedIndexChanged);
            //
            // okButton
            //
            this.okButton.Location = new System.Drawing.Point(200, 145);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "OK";
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            //
            // cancelButton
            //
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(281, 145);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 3;
            this.cancelButton.Text = "Cancel";
            //
            // StyleEditorForm
            //
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(364, 176);
            this.Controls.Add(this.styleListBox);
            this.Controls.Add(this.colorLabel);
            this.Controls.Add(this.colorComboBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "StyleEditorForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Highlighting Styles";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        /// <summary>
        /// Null when nothing is selected (index -1).
        /// </summary>
        private ILanguageHighlightStyle SelectedStyle {
            get { return styleListBox.SelectedIndex < 0 ? null : styles[styleListBox.SelectedIndex]; }
        }

        /// <summary>
        /// Shows the colour chosen for the style, or its current one.
        /// </summary>
        private void styleListBox_SelectedIndexChanged(object sender, EventArgs e) {
            ILanguageHighlightStyle style = SelectedStyle;
            if (style == null)
                return;
            Color color;
            if (!chosenColors.TryGetValue(style, out color))
                color = style.ForeColor;
            // A colour without a known name cannot be shown and clears the drop-down; a changed
            // selection fires colorComboBox_SelectedIndexChanged, which records the shown colour
            // as chosen.
            colorComboBox.SelectedItem = color.IsKnownColor ? color.Name : null;
        }

        private void colorComboBox_SelectedIndexChanged(object sender, EventArgs e) {
            ILanguageHighlightStyle style = SelectedStyle;
            // A null selection is skipped, so clearing the drop-down records nothing.
            if (style != null && colorComboBox.SelectedItem != null)
                chosenColors[style] = Color.FromName((string)colorComboBox.SelectedItem);
        }

        private void okButton_Click(object sender, EventArgs e) {
            // Colours reach the styles only here.
            foreach (KeyValuePair<ILanguageHighlightStyle, Color> chosen in chosenColors)
                chosen.Key.ForeColor = chosen.Value;
            // Redraws the editor so the new colours become visible.
            if (refreshEditor != null)
                refreshEditor();
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }

    /// <summary>
    /// Edits the fore colour of the Python tab's highlighting styles, which live in the WPF
    /// editor's highlighting registry.
    /// </summary>
    public class WpfStyleEditorForm : StyleEditorForm {
        /// <summary>
        /// Initializes a new instance of the WpfStyleEditorForm class.
        /// </summary>
        public WpfStyleEditorForm(ActiproSoftware.Windows.Controls.SyntaxEditor.SyntaxEditor syntaxEditor)
            : base(new LangAddOn.Python.LanguagePython().HighlightingStyles, () => syntaxEditor.InvalidateVisual()) {
        }
    }
}
