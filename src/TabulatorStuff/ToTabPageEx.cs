/*
 * Holds one editor inside a container panel that fills the page, built with a type number that is
 * passed to the panel. The page knows its owning ToTabPageCtrlEx and exposes its editor, its
 * 0-based position and a ToSheetInt wrapper. ToSheetInt gives that page a 1-based index, a
 * caption, the editor's document interface, and activation.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using TabbedSyntaxEditor.Editor;

namespace TabbedSyntaxEditor.TabulatorStuff
{
    public class ToTabPageEx : TabPage
    {
        protected ToSheetInt m_poSheetInt;

        private ToTabPageCtrlEx m_poTabPageCtrl;
        private int m_Type;

        private System.ComponentModel.IContainer components;
        private TabbedSyntaxEditor.Editor.DDEditorContainerPanel editorContainerPanel;

        public ToTabPageEx(ToTabPageCtrlEx poTabPageCtrl, int Type)
        {
            m_poTabPageCtrl = poTabPageCtrl;
            // m_Type must be set before InitializeComponent, which builds the container panel from
            // it.
            m_Type = Type;

            InitializeComponent();

            // The editor is initialised with this page only after the panel exists; the sheet
            // wrapper is created last.
            this.editorContainerPanel.Editor.Init(this);
			m_poSheetInt = new ToSheetInt(this, Type);
        }

        ~ToTabPageEx()
        {
        }
        
        internal void PrepareClose()
        {
            ToSyntaxEditor ed = GetEditorCtrl();
            if (ed != null)
            {
                ed.PrepareClose();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Externe Schnittstellen zur Verfügung stellen
        public IToSheet GetSheetInterface()
        {
            return m_poSheetInt;
        }

        public ToTabPageCtrlEx GetTabPageCtrl()
        {
            return	m_poTabPageCtrl;
        }

        public ToTabbedSyntaxEditor GetMainForm()
        {
            return m_poTabPageCtrl.GetMainForm();
        }

        public ToSyntaxEditor GetEditorCtrl()
        {
            return this.editorContainerPanel.Editor;
        }

        public DDEditorContainerPanel EditorContainer
        {
            get
            {
                return this.editorContainerPanel;
            }
        }


        /// <summary>
        /// Returns -1 when there is no owning control or the page is not among its pages.
        /// </summary>
        public int GetIndex()
        {
            int nIndex = -1;
            ToTabPageCtrlEx poCtrlEx = GetTabPageCtrl();
            
            if (poCtrlEx != null)
            {
                nIndex = poCtrlEx.TabPages.IndexOf(this);
            }

            return nIndex;
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// The panel fills the page, so its designer size does not hold once the page is laid out;
        /// CreateNewTabPage replaces the caption.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();  
            
            this.editorContainerPanel = new TabbedSyntaxEditor.Editor.DDEditorContainerPanel(m_Type);

            this.SuspendLayout();
            // 
            // syntaxEditor1
            // 
            this.editorContainerPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.editorContainerPanel.Location = new System.Drawing.Point(0, 0);            
            this.editorContainerPanel.Name = "syntaxEditor1";
            this.editorContainerPanel.Size = new System.Drawing.Size(460, 437);
            this.editorContainerPanel.TabIndex = 2;  
            // 
            // tabPage1
            // 
            this.Controls.Add(this.editorContainerPanel);
            this.Name = "tabPage1";
            this.Padding = new System.Windows.Forms.Padding(0);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Size = new System.Drawing.Size(559, 443);
            this.Text = "<FileName>";
            this.UseVisualStyleBackColor = true;

            this.ResumeLayout(false);
        }
        #endregion
    }
    
    /// <summary>
    /// Class implementing IToSheet.
    /// (those are the "TabPages")
    /// </summary>
    public class ToSheetInt : IToSheet
    {
        /// <summary>
        /// Page type number given at creation; ToSheetsInt uses 1 and 2.
        /// </summary>
        public int m_Type;
        protected ToTabPageEx m_poTabPage;

        public ToSheetInt(ToTabPageEx poTabPage, int TypePara)
        {
            m_poTabPage = poTabPage;
            m_Type = TypePara;
        }

        #region Abhängigkeiten
        private bool IsValid
        {
            get { return (m_poTabPage != null);}
        }
        #endregion

        #region Interface IToSheet
        public string Caption
        {
            get 
            {
                if (IsValid)
                {
                    return m_poTabPage.Text;
                }
                return "";
            }
            set
            {
                if (m_poTabPage != null)
                {
                    m_poTabPage.Text = value;
                }
            }
        }

		/// <summary>
		/// Null when there is no page or the editor is missing.
		/// </summary>
		public TabbedSyntaxEditor.Editor.IToDocument Document
		{
			get
			{
			    TabbedSyntaxEditor.Editor.IToDocument editDoc = null;
				if (IsValid)
				{
                    ToSyntaxEditor ed = m_poTabPage.GetEditorCtrl();
                    if (ed != null)
                    {
                        editDoc = ed.GetInterface() ;
                    }
				}
                return editDoc;
			}
		}

        public int Index
        {
            get 
            {
                int nIndex = 0;
                if (IsValid)
                {
                    // 1-based; a page that is not in its control gives -1 + 1 = 0, which is the
                    // same as having no page.
                    nIndex = m_poTabPage.GetIndex() + 1;
                }
                return nIndex;
            }
        }

        public void Activate()
        {
            if (IsValid)
            {
                // Changing the selection runs ToTabPageCtrlEx's SelectedIndexChanged handler,
                // which also focuses the editor; the explicit Focus below covers a page that is
                // already selected.
                m_poTabPage.GetTabPageCtrl().SelectedTab = m_poTabPage;

                if (m_poTabPage.GetEditorCtrl() != null)
                    m_poTabPage.GetEditorCtrl().Focus();
            }
		}
        #endregion
    }
}
