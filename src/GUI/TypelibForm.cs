/*
 * Reads the type libraries registered under HKEY_CLASSES_ROOT\TypeLib and shows them as a checked
 * list sorted by name. A library whose file path was passed in starts checked, with paths compared
 * regardless of case. On OK the checked paths are exposed through SelectedElements; after Cancel
 * that property stays null. The Help button and F1 both raise OnShowHelp with the type-library
 * context.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Win32;
using TabbedSyntaxEditor.Editor;

namespace TabbedSyntaxEditor.Dialoge {
    /// <summary>
    /// Lists the type libraries registered on this system (HKEY_CLASSES_ROOT\TypeLib) and lets the
    /// user choose those whose members IntelliSense offers. An element is the library's file path.
    /// </summary>
    public class TypelibForm : System.Windows.Forms.Form {
        /// <summary>
        /// One registered type library: its name and version for the list, its file as the element.
        /// </summary>
        private class TypeLibEntry {
            /// <summary>
            /// The library's description plus its version key, or the GUID when no description is
            /// registered.
            /// </summary>
            internal string Name;
            internal string Path;

            public override string ToString() {
                // The CheckedListBox displays this text, for example "Foo Library 1.0
                // (C:\x\foo.dll)".
                return Name + "  (" + Path + ")";
            }
        }

        private System.Windows.Forms.CheckedListBox typeLibListBox;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button Help;

        /// <summary>
        /// Initializes a new instance of the TypelibForm class.
        /// </summary>
        /// <param name="preSelectedElements">The type-library paths checked when the dialog opens; may be null.</param>
        public TypelibForm(string[] preSelectedElements) {
            InitializeComponent();

            // A null array is treated as empty.
            HashSet<string> preSelected = new HashSet<string>(preSelectedElements ?? new string[0], StringComparer.OrdinalIgnoreCase);
            foreach (TypeLibEntry entry in ReadRegisteredTypeLibs()) {
                // Add with a bool checks the item as it is added.
                typeLibListBox.Items.Add(entry, preSelected.Contains(entry.Path));
            }
        }

        /// <summary>
        /// The paths of the checked type libraries; set when the dialog is closed with OK.
        /// </summary>
        public string[] SelectedElements { get; private set; }

        /// <summary>
        /// Reads TypeLib\{guid}\{version}: the default value is the name, 0\win32 (or win64) the file.
        /// </summary>
        private static List<TypeLibEntry> ReadRegisteredTypeLibs() {
            List<TypeLibEntry> entries = new List<TypeLibEntry>();
            // Without a TypeLib key the list is empty.
            using (RegistryKey typeLibs = Registry.ClassesRoot.OpenSubKey("TypeLib")) {
                if (typeLibs == null)
                    return entries;
                foreach (string guid in typeLibs.GetSubKeyNames()) {
                    using (RegistryKey guidKey = typeLibs.OpenSubKey(guid)) {
                        if (guidKey == null)
                            continue;
                        foreach (string version in guidKey.GetSubKeyNames()) {
                            using (RegistryKey versionKey = guidKey.OpenSubKey(version)) {
                                string path = null;
                                // The win32 file is preferred and win64 is read only when no win32
                                // subkey exists; only the 0 locale subkey is looked at.
                                using (RegistryKey fileKey = versionKey.OpenSubKey(@"0\win32") ?? versionKey.OpenSubKey(@"0\win64")) {
                                    if (fileKey != null)
                                        path = fileKey.GetValue(null) as string;
                                }
                                // Versions that register no file are skipped.
                                if (!String.IsNullOrEmpty(path))
                                    entries.Add(new TypeLibEntry { Name = (versionKey.GetValue(null) as string ?? guid) + " " + version, Path = path });
                            }
                        }
                    }
                }
            }
            // The sort is by display text, case-insensitive, so several versions of one library
            // end up adjacent.
            entries.Sort((a, b) => String.Compare(a.Name, b.Name, StringComparison.CurrentCultureIgnoreCase));
            return entries;
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.typeLibListBox = new System.Windows.Forms.CheckedListBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.Help = new System.Windows.Forms.Button();
            this.SuspendLayout();
            //
            // typeLibListBox
            //
            this.typeLibListBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                | System.Windows.Forms.AnchorStyles.Left)
                | System.Windows.Forms.AnchorStyles.Right)));
            this.typeLibListBox.CheckOnClick = true;
            this.typeLibListBox.Location = new System.Drawing.Point(8, 8);
            this.typeLibListBox.Name = "typeLibListBox";
            this.typeLibListBox.Size = new System.Drawing.Size(476, 289);
            this.typeLibListBox.TabIndex = 0;
            //
            // okButton
            //
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Location = new System.Drawing.Point(247, 305);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 1;
            this.okButton.Text = "OK";
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            //
            // cancelButton
            //
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(328, 305);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "Cancel";
            //
            // Help
            //
            this.Help.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.Help.Location = new System.Drawing.Point(409, 305);
            this.Help.Name = "Help";
            this.Help.Size = new System.Drawing.Size(75, 23);
            this.Help.TabIndex = 3;
            this.Help.Text = "Help";
            this.Help.Click += new System.EventHandler(this.Help_Click);
            //
            // TypelibForm
            //
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(492, 336);
            this.Controls.Add(this.typeLibListBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.Help);
            this.MinimizeBox = false;
            this.Name = "TypelibForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Type Libraries";
            this.HelpRequested += new HelpEventHandler(this.TypelibForm_HelpRequested);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Paths come in list order; two versions that register the same file both contribute their
        /// path.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e) {
            List<string> selected = new List<string>();
            foreach (TypeLibEntry entry in typeLibListBox.CheckedItems)
                selected.Add(entry.Path);
            SelectedElements = selected.ToArray();
            // Setting DialogResult makes ShowDialog return OK.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        #region Help
        /// <summary>
        /// Handlers get -1 as the first argument and the help context as the second.
        /// </summary>
        public event ShowHelpEventHandler OnShowHelp;
        protected virtual void RaiseOnShowHelp(eHelpContext context) {
            // The local copy keeps the delegate from turning null between the check and the call.
            ShowHelpEventHandler onShowHelp = OnShowHelp;
            if (onShowHelp != null)
                onShowHelp(-1, context);
        }

        private void Help_Click(object sender, EventArgs e) {
            RaiseOnShowHelp(eHelpContext.eTypeLibDlg);
        }

        /// <summary>
        /// Raised when the user presses F1 in the dialog.
        /// </summary>
        private void TypelibForm_HelpRequested(object sender, HelpEventArgs hlpevent) {
            RaiseOnShowHelp(eHelpContext.eTypeLibDlg);
        }
        #endregion
    }
}
