using System;
using System.IO;
using System.Windows.Forms;
using TabbedSyntaxEditor.TabulatorStuff;
using TabbedSyntaxEditor.Editor;
using ActiproSoftware.SyntaxEditor;
using ActiproSoftware.Text.Parsing;
using System.Windows.Interop;
using System.Windows;
using ActiproSoftware.Text.Languages.Python.Reflection;
using TabbedSyntaxEditor.Languages;
using ActiproSoftware.Text.Parsing.Implementation;

namespace TabbedSyntaxEditor
{
    public partial class ToTabbedSyntaxEditor : UserControl
    {
        private ToEnvironment m_GlobalEnvironment = new ToEnvironment();
        internal IntPtr MainWndHWND = IntPtr.Zero;

        /// <summary>
        /// DIAdem object which manages the interaction between the containing application and the syntax editor.
        /// </summary>
        private ToTabbedSyntaxEditorInt m_poInterfaceManager;
        private TabbedSyntaxEditor.Languages.ToLanguages m_poLanguages;
        /// <summary>
        /// Controls created and not yet prepared for closing; they share the ambient dispatcher.
        /// </summary>
        private static int s_nOpenControls;

        /// <summary>
        /// Both ambient providers are read once and cached by the syntax editor, so they must be
        /// set here before InitializeComponent creates any editor. Existing values are kept, so a
        /// second control reuses the first one's dispatcher and package cache.
        /// </summary>
        public ToTabbedSyntaxEditor(ToTabbedSyntaxEditorInt poInterfaceManager)
        {

            // make sure that the parse request dispatcher has been be set before the usage of the syntax editor as
            // it is retrieved once and stored in a private field
            if (AmbientParseRequestDispatcherProvider.Dispatcher == null)
                AmbientParseRequestDispatcherProvider.Dispatcher = new ThreadedParseRequestDispatcher();
            s_nOpenControls++;


            // make sure that we have an existing folder for the syntax editor
            // and that it is set before the first usage of the syntax editor as provider object
            // this object is retrieved once and its value is remembered
            if (AmbientPackageRepositoryProvider.Repository == null)
                AmbientPackageRepositoryProvider.Repository = new ActiproSoftware.Text.Languages.Python.Reflection.Implementation.FileBasedPackageRepository(
                    Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Example Vendor\DIAdem\Python Package Repository"));


            // The interface manager and language list are assigned before InitializeComponent
            // because the tab control is built with a reference to this control.
            this.m_poInterfaceManager = poInterfaceManager;
            this.m_poLanguages = new ToLanguages(this);
            InitializeComponent();

            this.GotFocus += new EventHandler(ToTabbedSyntaxEditor_GotFocus);
        }

        private void ToTabbedSyntaxEditor_GotFocus(object sender, EventArgs e)
        {
            if (tabControl1 == null)
                return;

            // SelectedIndex is -1 when there are no tabs; the short cast passes that through to
            // GetEditorCtrl.
            ToSyntaxEditor syntaxEditor = GetEditorCtrl((short)tabControl1.SelectedIndex);
            // Focus goes to the active editor's inner control; if there is none, it falls back to
            // the tab strip, but only while tabs are shown.
            if (syntaxEditor != null)
                this.ActiveControl = syntaxEditor.MainControl;
            else if (!tabControl1.HideTabs)
                this.ActiveControl = tabControl1;
        }

        /// <summary>
        /// The finalizer runs on the finalizer thread and stops the process-wide semantic parser
        /// service, which also affects any other instance still open.
        /// </summary>
        ~ToTabbedSyntaxEditor()
        {
            if (SemanticParserService.IsRunning)
                SemanticParserService.Stop();
        }

        /// <summary>
        /// Deinitializes stuff.
        /// </summary>
        internal void PrepareClose()
        {
            tabControl1.PrepareClose();

            // !!! crashes DIAdem: originaly we have stopped the completion thread here as well,
            // however python code completion freezes the program when one language tab is closed and another remains open
            IParseRequestDispatcher disp = AmbientParseRequestDispatcherProvider.Dispatcher;
            // Only the last open control disposes the dispatcher; the others still use it.
            if (--s_nOpenControls == 0 && disp != null)
            {
                // The ambient dispatcher is cleared before disposing it, so no later caller picks
                // up a disposed dispatcher. A later constructor then creates a fresh one.
                AmbientParseRequestDispatcherProvider.Dispatcher = null;
                disp.Dispose();
            }
        }

        // Getter function
        public ToSyntaxEditor GetEditorCtrl(short nIndex)
        {
            return tabControl1.GetEditorCtrl(nIndex);
        }

        internal ToEnvironment EditorEnvironment
        {
            get { return m_GlobalEnvironment; }
        }

        // Getter function
        public ToTabbedSyntaxEditorInt GetInterfaceManager()
        {
            return m_poInterfaceManager;
        }

        // Getter function
        public ToTabPageCtrlEx GetSheets()
        {
            return tabControl1;
        }

        // Getter function
        public ToLanguages GetLanguages()
        {
            return m_poLanguages;
        }
    }
}
