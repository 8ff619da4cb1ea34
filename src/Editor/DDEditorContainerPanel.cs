/*
 * Hosts one language editor inside a UserControl. The constructor stores the editor type, then
 * InitializeComponent creates a ToSyntaxEditor, which adds its own control to this panel, and
 * builds a docked outline panel, tree view and splitter. The constructor then hides and removes
 * those three controls and clears their fields, so afterwards DocumentOutlineTreeView and
 * VerticalSplitter return null and the editor's control is what remains.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

using System.Resources;
using System.Drawing.Imaging;

using TabbedSyntaxEditor.Editor;
using ActiproSoftware.Text;
using ActiproSoftware.Drawing;
using ActiproSoftware.WinUICore.Commands;

namespace TabbedSyntaxEditor.Editor
{
    public class DDEditorContainerPanel : UserControl
    {
        private System.ComponentModel.IContainer components = null;
        private ClickSplitter verticalSplitter;
        private Panel documentOutlinePanel;
        private TreeView documentOutlineTreeView;
        private ColumnHeader lineColumnHeader;
        private ColumnHeader columnColumnHeader;
        private ColumnHeader messageColumnHeader;

        public TreeView DocumentOutlineTreeView
        {
            get
            {
                return this.documentOutlineTreeView;
            }
        }

        ToSyntaxEditor editor;
        public ToSyntaxEditor Editor
        {
            get
            {
                return this.editor;
            }
        }

        
        public Splitter VerticalSplitter
        {
            get
            {
                return this.verticalSplitter;
            }
        }

        private int m_Type;

        public DDEditorContainerPanel( int Type): base()
        {
            // Must be set before InitializeComponent, which passes it to the ToSyntaxEditor
            // constructor to pick the language editor: 1 gives a VbsEditor, any other value a
            // PythonEditor.
            this.m_Type = Type;
            this.InitializeComponent();
            this.verticalSplitter.Margin = new Padding(0);
            this.verticalSplitter.MinimumSize = new Size(0, 0);
            this.verticalSplitter.Size = new Size(0, 0);           
            this.verticalSplitter.Visible = false;
            this.verticalSplitter.Width = 0;
            this.Controls.Remove(this.verticalSplitter);
            verticalSplitter = null;
            this.documentOutlinePanel.Width = 0;
            this.documentOutlinePanel.Margin = new Padding(0);
            this.documentOutlinePanel.Visible = false;
            this.Controls.Remove(this.documentOutlinePanel);
            documentOutlinePanel = null;
            this.documentOutlineTreeView.Width = 0;
            this.documentOutlineTreeView.Margin = new Padding(0);
            this.documentOutlineTreeView.Visible = false;
            this.Controls.Remove(this.documentOutlineTreeView);
            documentOutlineTreeView = null;
            
        }


        ~DDEditorContainerPanel()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
                this.components.Dispose();

            base.Dispose(disposing);
        }

        public void WriteLine(string text)
        {
        }

        /// <summary>
        /// The ToSyntaxEditor is created before the splitter and outline panel are added, so its
        /// control enters Controls first. Layout stays suspended until all docking settings are
        /// applied.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DDEditorContainerPanel));
            this.documentOutlinePanel = new System.Windows.Forms.Panel();
            this.documentOutlineTreeView = new System.Windows.Forms.TreeView();
            this.lineColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.columnColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.messageColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.verticalSplitter = new ClickSplitter();
            this.editor = new ToSyntaxEditor(this, m_Type);
            this.documentOutlinePanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // documentOutlinePanel
            // 
            this.documentOutlinePanel.Controls.Add(this.documentOutlineTreeView);
            this.documentOutlinePanel.Dock = System.Windows.Forms.DockStyle.Right;
            this.documentOutlinePanel.Location = new System.Drawing.Point(530, 0);
            this.documentOutlinePanel.Margin = new System.Windows.Forms.Padding(6);
            this.documentOutlinePanel.Name = "documentOutlinePanel";
            this.documentOutlinePanel.Size = new System.Drawing.Size(0, 424);
            this.documentOutlinePanel.TabIndex = 1;
            // 
            // documentOutlineTreeView
            // 
            this.documentOutlineTreeView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.documentOutlineTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.documentOutlineTreeView.HideSelection = false;
            this.documentOutlineTreeView.Location = new System.Drawing.Point(0, 0);
            this.documentOutlineTreeView.Margin = new System.Windows.Forms.Padding(0);
            this.documentOutlineTreeView.Name = "documentOutlineTreeView";
            this.documentOutlineTreeView.Size = new System.Drawing.Size(0, 424);
            this.documentOutlineTreeView.TabIndex = 0;
            // 
            // lineColumnHeader
            // 
            this.lineColumnHeader.Text = "Line";
            this.lineColumnHeader.Width = 40;
            // 
            // columnColumnHeader
            // 
            this.columnColumnHeader.Text = "Col";
            this.columnColumnHeader.Width = 40;
            // 
            // messageColumnHeader
            // 
            this.messageColumnHeader.Text = "Message";
            this.messageColumnHeader.Width = 430;
            // 
            // verticalSplitter
            // 
            this.verticalSplitter.Animate = false;
            this.verticalSplitter.BorderStyle3D = System.Windows.Forms.Border3DStyle.Flat;
            this.verticalSplitter.ClientArea = this.documentOutlinePanel;
            this.verticalSplitter.Dock = System.Windows.Forms.DockStyle.Right;
            this.verticalSplitter.Location = new System.Drawing.Point(522, 0);
            this.verticalSplitter.Name = "verticalSplitter";
            this.verticalSplitter.Size = new System.Drawing.Size(8, 424);
            this.verticalSplitter.TabIndex = 10;
            this.verticalSplitter.TabStop = false;
            // 
            // DDEditorContainerPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.verticalSplitter);
            this.Controls.Add(this.documentOutlinePanel);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "DDEditorContainerPanel";
            this.Size = new System.Drawing.Size(530, 424);
            this.documentOutlinePanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
