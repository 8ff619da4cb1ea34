/*
 * A modal dialog that moves the editor's caret to a typed line number. The constructor fills in
 * the line count and the current line. OK parses the number with the current culture and checks it
 * against the line count. A bad entry shows a message and keeps the dialog open; a good one calls
 * GotoLine and closes with DialogResult.OK. Cancel closes without moving, and Help or F1 raises
 * OnShowHelp.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using TabbedSyntaxEditor.Editor;

namespace TabbedSyntaxEditor.GUI {
    /// <summary>
    /// Asks for a line number (1 to the editor's line count) and moves the caret there.
    /// </summary>
    public class GoToLineForm : System.Windows.Forms.Form {
        // Member variables
        private ToSyntaxEditor syntaxEditor;
        private System.Windows.Forms.Label lineNumberLabel;
        private System.Windows.Forms.TextBox lineNumberTextBox;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button Help;

        /// <summary>
        /// Initializes a new instance of the GoToLineForm class.
        /// </summary>
        /// <param name="syntaxEditor">The editor whose caret is moved.</param>
        public GoToLineForm(ToSyntaxEditor syntaxEditor) {
            InitializeComponent();

            this.syntaxEditor = syntaxEditor;
            // The label shows the line count, for example "1 to 120" wording from the resource for
            // a 120-line document.
            lineNumberLabel.Text = String.Format(CultureInfo.CurrentCulture, Resource.GoToLineForm_LineNumberLabel_Text, syntaxEditor.LineCount);
            // The current line is filled in, so pressing OK at once keeps the caret on its line.
            lineNumberTextBox.Text = syntaxEditor.CurrentLine().ToString(CultureInfo.CurrentCulture);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.lineNumberLabel = new System.Windows.Forms.Label();
            this.lineNumberTextBox = new System.Windows.Forms.TextBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.Help = new System.Windows.Forms.Button();
            this.SuspendLayout();
            //
            // lineNumberLabel
            //
            this.lineNumberLabel.AutoSize = true;
            this.lineNumberLabel.Location = new System.Drawing.Point(8, 10);
            this.lineNumberLabel.Name = "lineNumberLabel";
            //
            // lineNumberTextBox
            //
            this.lineNumberTextBox.Location = new System.Drawing.Point(8, 30);
            this.lineNumberTextBox.Name = "lineNumberTextBox";
            this.lineNumberTextBox.Size = new System.Drawing.Size(250, 20);
            this.lineNumberTextBox.TabIndex = 0;
            //
            // okButton
            //
            this.okButton.Location = new System.Drawing.Point(20, 60);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 1;
            this.okButton.Text = "OK";
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            //
            // cancelButton
            //
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(101, 60);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "Cancel";
            //
            // Help
            //
            this.Help.Location = new System.Drawing.Point(182, 60);
            this.Help.Name = "Help";
            this.Help.Size = new System.Drawing.Size(75, 23);
            this.Help.TabIndex = 3;
            this.Help.Text = "Help";
            this.Help.Click += new System.EventHandler(this.Help_Click);
            //
            // GoToLineForm
            //
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(266, 92);
            this.Controls.Add(this.lineNumberLabel);
            this.Controls.Add(this.lineNumberTextBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.Help);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GoToLineForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Go To Line";
            this.HelpRequested += new HelpEventHandler(this.GoToLineForm_HelpRequested);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        /// <summary>
        /// Moves to the line when the number is valid; otherwise tells what is wrong and stays open.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e) {
            int line;
            // Surrounding spaces are trimmed and the current culture's number format applies, so "
            // 42 " gives 42. Text that is not a whole number shows the invalid-number message.
            if (!Int32.TryParse(lineNumberTextBox.Text.Trim(), NumberStyles.Integer, CultureInfo.CurrentCulture, out line)) {
                DialogMessage.Show(this, syntaxEditor.GetMainForm(), Resource.GoToLineForm_InvalidNumber_Message, this.Text, MessageBoxIcon.Exclamation);
                return;
            }
            // A signed or zero value passes the parse but fails here. With 120 lines, "0", "-3"
            // and "121" all show the range message naming 120.
            if (line < 1 || line > syntaxEditor.LineCount) {
                DialogMessage.Show(this, syntaxEditor.GetMainForm(), String.Format(CultureInfo.CurrentCulture, Resource.GoToLineForm_InvalidLineNumber_Message, syntaxEditor.LineCount), this.Text, MessageBoxIcon.Exclamation);
                return;
            }
            // The line is one-based, the same range that was just checked.
            syntaxEditor.GotoLine(line);
            // The result is set to OK before closing, so the caller can tell a move from Cancel.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        #region Help
        public event ShowHelpEventHandler OnShowHelp;
        /// <summary>
        /// Handlers receive -1 and the go-to-line help context.
        /// </summary>
        protected virtual void RaiseOnShowHelp(eHelpContext context) {
            ShowHelpEventHandler onShowHelp = OnShowHelp;
            if (onShowHelp != null)
                onShowHelp(-1, context);
        }

        private void Help_Click(object sender, EventArgs e) {
            RaiseOnShowHelp(eHelpContext.eGotoLineDlg);
        }

        /// <summary>
        /// F1 raises the same help context as the Help button.
        /// </summary>
        private void GoToLineForm_HelpRequested(object sender, HelpEventArgs hlpevent) {
            RaiseOnShowHelp(eHelpContext.eGotoLineDlg);
        }
        #endregion
    }
}
