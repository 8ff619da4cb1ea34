/*
 * Wraps a SyntaxEditor control so its options can be read and set through named properties, and
 * exposes them through the IToSyntaxEditorSettings interface. WpfSyntaxEditorSettings holds the
 * editor and passes most properties straight through to the editor or its document; a few options
 * (DOM tree, snippets, snippet folder and caption, external-modification check, smart infos) live
 * in fields of this object. The constructor builds the WpfSyntaxEditorSettingsInt wrapper around
 * itself and then applies a fixed set of defaults to the editor. Callers reach the settings
 * through GetInterface, whose wrapper forwards each member and returns a fixed fallback when it
 * has no settings object. Turning smart infos on or off adds or removes a Python quick-info
 * service on the document's language.
 */
using System;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Text.Collections;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Outlining;
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Text.Languages.Python.Implementation;
using LangAddOn.Interfaces;

namespace TabbedSyntaxEditor
{
    /// <summary>
    /// Holds one SyntaxEditor and maps setting names onto its properties, its document's
    /// properties, or local fields. Most pass-through members dereference the editor without a null
    /// check, so a non-null editor must be supplied to the constructor.
    /// </summary>
    public class WpfSyntaxEditorSettings
    {
        /// <summary>
        /// Interface wrapper created once in the constructor. GetInterface returns this same
        /// instance, so every caller shares one wrapper.
        /// </summary>
        private WpfSyntaxEditorSettingsInt    m_poSettingsInt;

        /// <summary>
        /// Stored only in this object; nothing shown here pushes these flags to the editor. The
        /// defaults pass sets the first two to false again.
        /// </summary>
        private bool m_bShowDomTree = false;
        private bool m_bCodeSnippetsEnabled = false;
        private bool m_bCheckForExternalFileModification = false;

        /// <summary>
        /// Remembered so UpdateQuickInfoProvider can apply it later, even when the document had no
        /// Python language at the time the flag was set.
        /// </summary>
        private bool m_bSmartInfoEnabled                      = false;

        /// <summary>
        /// Starts empty and changes only when CodeSnippetPath is given an existing directory.
        /// </summary>
        private string m_sgCodeSnippetsFolder = "";
        /// <summary>
        /// The constructor assigns this same caption again, so both the initializer and the
        /// constructor must change together.
        /// </summary>
        private string m_sgCodeSnippetsCaption = "DIAdem Snippets:";
        /// <summary>
        /// Supplied by the constructor and never reassigned in the shown code.
        /// </summary>
        private SyntaxEditor m_poEditor = null;

        // ------------------------------------------------------------
        public WpfSyntaxEditorSettings(SyntaxEditor poEditor)
        {
            // The wrapper only stores the reference, so it can be created before the editor field
            // is set.
            m_poSettingsInt = new WpfSyntaxEditorSettingsInt(this);
            m_poEditor = poEditor;
            m_bCodeSnippetsEnabled = false;
            m_sgCodeSnippetsCaption = "DIAdem Snippets:";
            // Must come after m_poEditor is assigned, because the defaults pass does nothing while
            // the editor is still null.
            SetDefaultSettingsToEditor();
        }
        // ------------------------------------------------------------
        public IToSyntaxEditorSettings GetInterface()
        {
            // The wrapper, not this class, is what implements IToSyntaxEditorSettings.
            return m_poSettingsInt;
        }
        // ------------------------------------------------------------
        private SyntaxEditor GetEditor()
        {
            return m_poEditor;
        }
        // ------------------------------------------------------------
        private void SetDefaultSettingsToEditor()
        {
            // Only this method guards against a null editor. The setters it calls write to the
            // editor and its document, so skipping them avoids dereferencing null.
            if (m_poEditor != null)
            {
                // User defined settings
                CodeFoldingEnabled = true;
                // Each assignment goes through the public property, so the same mapping rules
                // apply as for callers. Code folding is set first and switches the outlining mode
                // to Automatic.
                VerticalScrollBarHintEnabled = false;
                // DisplayTabs and DisplaySpace, set next, both write the same editor whitespace
                // flag, so both calls leave it false.
                DisplayLineNumbers = false;
                DisplayTabs = false;
                DisplaySpace = false;
                // The wrapper's TabSpaceSize getter falls back to this same value, 2, when it has
                // no settings object.
                TabSpaceSize = 2;
                ConvertTabToSpace = false;
                HighlightCurrentLine = false;
                VerticalScrollBarHintEnabled = false;
                LineModificationMarkingEnabled = false;
                CodeSnippetsEnabled = false;
                DOMTreeEnabled = false;
            }
        }
        // ------------------------------------------------------------
        public bool DisplayLineNumbers
        {
            get
            {
                // Reads and writes the editor's line-number margin directly. No value is cached
                // here.
                return m_poEditor.IsLineNumberMarginVisible;
            }
            set
            {
                m_poEditor.IsLineNumberMarginVisible = value;
            }
        }
        // ------------------------------------------------------------
        public bool DisplayTabs
        {
            get
            {
                // Reads the flag from the active view, but the setter writes the editor-level
                // flag, which DisplaySpace also writes. For example, setting DisplayTabs to true
                // and then DisplaySpace to false leaves whitespace hidden.
                return m_poEditor.ActiveView.IsWhitespaceVisible;
            }
            set
            {
                m_poEditor.IsWhitespaceVisible = value;
            }
        }
        // ------------------------------------------------------------
        public bool DisplaySpace
        {
            get
            {
                return m_poEditor.IsWhitespaceVisible;
            }
            set
            {
                // Shares the editor flag with the DisplayTabs setter; whichever of the two is
                // assigned last wins.
                m_poEditor.IsWhitespaceVisible = value;
            }
        }
        // ------------------------------------------------------------
        public bool EnableSmartInfos
        {
            get
            {
                return this.m_bSmartInfoEnabled;
            }
            set
            {
                // The field must be updated before the call below, because UpdateQuickInfoProvider
                // decides from m_bSmartInfoEnabled whether to register or remove the service.
                this.m_bSmartInfoEnabled = value;
                this.UpdateQuickInfoProvider();
            }
        }
        // ------------------------------------------------------------
        public void UpdateQuickInfoProvider()
        {
            // The '?.' yields null when the editor has no document. 'as' also yields null when the
            // language is not a PythonSyntaxLanguage, and the check below turns both cases into a
            // no-op.
            PythonSyntaxLanguage obPythonLanguage = m_poEditor.Document?.Language as PythonSyntaxLanguage; 
            PythonQuickInfoProvider obProvider;
            if (obPythonLanguage == null) return;

            // Turning the flag off removes the PythonQuickInfoProvider service from the language.
            // Turning it on registers one only if none is registered yet.
            if (!m_bSmartInfoEnabled)
            {
                obPythonLanguage.UnregisterService<PythonQuickInfoProvider>();
            }
            else
            {
                // Looking up an existing provider first means repeated calls with the flag on
                // register at most one provider instance.
                obProvider = obPythonLanguage.GetService<PythonQuickInfoProvider>();
                if (obProvider == null)
                {
                    // Registered on the language object rather than on the editor, so the service
                    // applies wherever that language instance is used.
                    obPythonLanguage.RegisterService<PythonQuickInfoProvider>(new PythonQuickInfoProvider());
                }
            }
        }

        // ------------------------------------------------------------
        public int TabSpaceSize
        {
            get
            {
                // Tab size and tab conversion are document properties, so they follow the document
                // currently loaded in the editor.
                return m_poEditor.Document.TabSize;
            }
            set
            {
                m_poEditor.Document.TabSize = value;
            }
        }
        // ------------------------------------------------------------
        public bool ConvertTabToSpace
        {
            get
            {
                // When true, the document converts typed tabs into spaces using the document's tab
                // size.
                return m_poEditor.Document.AutoConvertTabsToSpaces;
            }
            set
            {
                m_poEditor.Document.AutoConvertTabsToSpaces = value;
            }
        }
        // ------------------------------------------------------------
        public bool HighlightCurrentLine
        {
            get
            {
                // Direct pass-through to the editor's current-line highlighting.
                return m_poEditor.IsCurrentLineHighlightingEnabled;
            }
            set
            {
                m_poEditor.IsCurrentLineHighlightingEnabled = value;
            }
        }
        // ------------------------------------------------------------
        public bool VerticalScrollBarHintEnabled
        {
            get
            {
                return false;
            }
            set
            {
            }
        }
        // ------------------------------------------------------------
        public bool LineModificationMarkingEnabled
        {
            get
            {
                // Direct pass-through to the editor's line modification marks in the margin.
                return m_poEditor.AreLineModificationMarksVisible;
            }
            set
            {
                m_poEditor.AreLineModificationMarksVisible = value;
            }
        }
        // ------------------------------------------------------------
        public bool CodeFoldingEnabled
        {
            get
            {
                // Reads true only for OutliningMode.Automatic. Any other mode, including None,
                // reads as false.
                return m_poEditor.Document.OutliningManager.ActiveMode == OutliningMode.Automatic;
            }
            set
            {
                // True maps to Automatic and false to None. Reading the property back therefore
                // matches the last value written through it.
                if (value)
                {
                    m_poEditor.Document.OutliningManager.ActiveMode = OutliningMode.Automatic;
                }
                else
                {
                    m_poEditor.Document.OutliningManager.ActiveMode = OutliningMode.None;
                }
            }
        }
        // ------------------------------------------------------------
        public bool DOMTreeEnabled
        {
            get
            {
                return m_bShowDomTree;
            }
            set
            {
                // Assigns only when the value changes, which for a plain field has the same effect
                // as assigning it directly.
                if(m_bShowDomTree != value)
                {
                    m_bShowDomTree = value;
                }
            }
        }
        // ------------------------------------------------------------
        public bool IndicatorMarginVisible
        {
            get
            {
                return m_poEditor.IsIndicatorMarginVisible;
            }
            set
            {
                // Writes to the editor only when the margin visibility actually differs from the
                // requested value.
                if(m_poEditor.IsIndicatorMarginVisible != value)
                {
                    m_poEditor.IsIndicatorMarginVisible = value;
                }
            }
        }
        // ------------------------------------------------------------
        public bool CodeSnippetsEnabled
        {
            get
            {
                return m_bCodeSnippetsEnabled;
            }
            set
            {
                // Only the local flag changes. The snippet folder and caption are held separately
                // in their own fields.
                if (m_bCodeSnippetsEnabled != value)
                {
                    m_bCodeSnippetsEnabled = value;
                }
            }
        }
        // ------------------------------------------------------------
        public string CodeSnippetPath
        {
            get
            {
                return m_sgCodeSnippetsFolder;
            }
            set
            {
                // The comparison ignores case, so a path that differs only in letter case leaves
                // the stored folder untouched. For example, with "C:\Snips" stored, assigning
                // "c:\snips" changes nothing.
                if(String.Compare(value,
                                  m_sgCodeSnippetsFolder,
                                  true) != 0)
                {
                    // A path that does not exist is silently ignored and the old folder is kept.
                    // Directory.Exists returns false for null or empty input, so those values
                    // never replace the stored path.
                    if(System.IO.Directory.Exists(value))
                    {
                        m_sgCodeSnippetsFolder = value;
                    }
                }
            }
        }
        // ------------------------------------------------------------
        public string CodeSnippetsCaption
        {
            get
            {
                return m_sgCodeSnippetsCaption;
            }
            set
            {
                // Stored as given, including null or empty, with no validation.
                m_sgCodeSnippetsCaption = value;
            }
        }
        // ------------------------------------------------------------
        public bool CheckForExternalFileModification
        {
            get
            {
                return m_bCheckForExternalFileModification;
            }
            set
            {
                // Only stored here; no file watching is started by this class.
                m_bCheckForExternalFileModification = value;
            }
        }
        // ------------------------------------------------------------
        public eSmartIndentMode SmartIndentMode
        {
            get
            {
                return eSmartIndentMode.Continuous;
            }
            set
            {

            }
        }
        // ------------------------------------------------------------
        public void AddColumnLine(int nColumn,
                                  System.Drawing.Color LineColor)
        {
        }
        // ------------------------------------------------------------
        public void RemoveAllColumnLines()
        {
        }
    }

    /// <summary>
    /// Implements IToSyntaxEditorSettings by forwarding each member to a WpfSyntaxEditorSettings
    /// instance. When that reference is null, reads return fixed fallbacks: false, 2 for the tab
    /// size, an empty string, or eSmartIndentMode.Off. Writes and method calls are then ignored.
    /// </summary>
    public class WpfSyntaxEditorSettingsInt : IToSyntaxEditorSettings
    {
        /// <summary>
        /// Set only in the constructor. The settings class passes itself here, so in that path the
        /// reference is non-null.
        /// </summary>
        WpfSyntaxEditorSettings    m_poSyntaxEditorSettings;     

        // -------------------------------------------------------
        public WpfSyntaxEditorSettingsInt(WpfSyntaxEditorSettings poSyntaxEditorSettings)
        {            
            // A null argument is accepted; IsValid then makes every member fall back to its
            // default.
            m_poSyntaxEditorSettings = poSyntaxEditorSettings;
        }
        // -------------------------------------------------------
        private bool IsValid()
        {
            // Checks only that the settings reference exists, not that the settings object has a
            // usable editor.
            bool bRet = false;

            if (m_poSyntaxEditorSettings                     != null)
            {
                bRet = true;
            }

            return bRet;
        }
        // ------------------------------------------------------------
        public bool DisplayLineNumbers
        {
            get
            {
                // This is the same read pattern used by the properties below: start with the
                // fallback, then replace it with the forwarded value only when IsValid passes.
                bool bRet = false;

                if(IsValid())
                {
                    bRet = m_poSyntaxEditorSettings.DisplayLineNumbers;
                }

                return bRet;
            }
            set
            {
                if(IsValid())
                {
                    m_poSyntaxEditorSettings.DisplayLineNumbers = value;
                }
            }
        }
        // ------------------------------------------------------------
        public bool DisplayTabs
        {
            get
            {
                bool bRet = false;

                if(IsValid())
                {
                    bRet = m_poSyntaxEditorSettings.DisplayTabs;
                }

                return bRet;
            }
            set
            {
                if(IsValid())
                {
                    m_poSyntaxEditorSettings.DisplayTabs = value;
                }
            }
        }
        // ------------------------------------------------------------
        public bool DisplaySpace
        {
            get
            {
                bool bRet = false;

                if(IsValid())
                {
                    bRet = m_poSyntaxEditorSettings.DisplaySpace;
                }

                return bRet;
            }
            set
            {
                if(IsValid())
                {
                    m_poSyntaxEditorSettings.DisplaySpace = value;
                }
            }
        }
        // ------------------------------------------------------------
        public int TabSpaceSize
        {
            get
            {
                // The fallback of 2 matches the tab size applied by the settings class's defaults.
                int nRet = 2;

                if(IsValid())
                {
                    nRet = m_poSyntaxEditorSettings.TabSpaceSize;
                }

                return nRet;
            }
            set
            {
                if(IsValid())
                {
                    m_poSyntaxEditorSettings.TabSpaceSize = value;
                }
            }
        }
        // ------------------------------------------------------------
        public bool ConvertTabToSpace
        {
            get
            {
                bool bRet = false;

                if(IsValid())
                {
                    bRet = m_poSyntaxEditorSettings.ConvertTabToSpace;
                }

                return bRet;
            }
            set
            {
                if(IsValid())
                {
                    m_poSyntaxEditorSettings.ConvertTabToSpace = value;
                }
            }
        }
        // ------------------------------------------------------------
        public bool HighlightCurrentLine
        {
            get
            {
                bool bRet = false;

                if(IsValid())
                {
                    bRet = m_poSyntaxEditorSettings.HighlightCurrentLine;
                }

                return bRet;
            }
            set
            {
                if(IsValid())
                {
                    m_poSyntaxEditorSettings.HighlightCurrentLine = value;
                }
            }
        }
        // ------------------------------------------------------------
        public bool VerticalScrollBarHintEnabled
        {
            get
            {
                bool bRet = false;

                if(IsValid())
                {
                    bRet = m_poSyntaxEditorSettings.VerticalScrollBarHintEnabled;
                }

                return bRet;
            }
            set
            {
                if(IsValid())
                {
                    m_poSyntaxEditorSettings.VerticalScrollBarHintEnabled = value;
                }
            }
        }
        // ------------------------------------------------------------
        public bool LineModificationMarkingEnabled
        {
            get
            {
                bool bRet = false;

                if(IsValid())
                {
                    bRet = m_poSyntaxEditorSettings.LineModificationMarkingEnabled;
                }

                return bRet;
            }
            set
            {
                if(IsValid())
                {
                    m_poSyntaxEditorSettings.LineModificationMarkingEnabled = value;
                }
            }
        }
        // ------------------------------------------------------------
        public bool CodeFoldingEnabled
        {
            get
            {
                bool bRet = false;

                if(IsValid())
                {
                    bRet = m_poSyntaxEditorSettings.CodeFoldingEnabled;
                }

                return bRet;
            }
            set
            {
                if(IsValid())
                {
                    m_poSyntaxEditorSettings.CodeFoldingEnabled = value;
                }
            }
        }
        // ------------------------------------------------------------
        public bool DOMTreeEnabled
        {
            get
            {
                bool bRet = false;

                if(IsValid())
                {
                    bRet = m_poSyntaxEditorSettings.DOMTreeEnabled;
                }

                return bRet;
            }
            set
            {
                if(IsValid())
                {
                    m_poSyntaxEditorSettings.DOMTreeEnabled = value;
                }
            }
        }
        // ------------------------------------------------------------
        public bool CodeSnippetsEnabled
        {
            get
            {
                bool bRet = false;

                if(IsValid())
                {
                    bRet = m_poSyntaxEditorSettings.CodeSnippetsEnabled;
                }

                return bRet;
            }
            set
            {
                if(IsValid())
                {
                    m_poSyntaxEditorSettings.CodeSnippetsEnabled = value;
                }
            }
        }
        // ------------------------------------------------------------
        public string CodeSnippetPath
        {
            get
            {   
                if (IsValid())
                {
                    return m_poSyntaxEditorSettings.CodeSnippetPath;
                }

                // Returns an empty string, not null, when there is no settings object.
                return "";
            }
            set
            {
                if(IsValid())
                {
                    m_poSyntaxEditorSettings.CodeSnippetPath = value;
                }
            }
        }
        // ------------------------------------------------------------
        public string CodeSnippetsCaption
        {
            get
            {   
                if (IsValid())
                {
                    return m_poSyntaxEditorSettings.CodeSnippetsCaption;
                }

                return "";
            }
            set
            {
                if(IsValid())
                {
                    m_poSyntaxEditorSettings.CodeSnippetsCaption = value;
                }
            }
        }

        // ------------------------------------------------------------
        public bool DisplayIndicatorMargin
        {
            get
            {
                bool bRet = false;

                if (IsValid())
                {
                    // The interface name DisplayIndicatorMargin maps to IndicatorMarginVisible on
                    // the settings class.
                    bRet = m_poSyntaxEditorSettings.IndicatorMarginVisible;
                }

                return bRet;
            }
            set
            {
                if (IsValid())
                {
                    m_poSyntaxEditorSettings.IndicatorMarginVisible = value;
                }
            }
        }
        // ------------------------------------------------------------
        public bool EnableSmartInfos
        {
            get
            {
                var bEnable = false;

                if (IsValid())
                {
                    // Forwarding the setter below also runs UpdateQuickInfoProvider, so the Python
                    // quick-info service is registered or removed as part of the assignment.
                    bEnable = m_poSyntaxEditorSettings.EnableSmartInfos;
                }

                return bEnable;
            }
            set
            {
                if (IsValid())
                {
                    m_poSyntaxEditorSettings.EnableSmartInfos = value;
                }
            }
        }
        // ------------------------------------------------------------
        public eSmartIndentMode SmartIndentMode
        {
            get
            {
                if (IsValid())
                {
                    return m_poSyntaxEditorSettings.SmartIndentMode;
                }

                // The fallback is Off, while the settings class itself returns Continuous.
                return eSmartIndentMode.Off;
            }
            set
            {
                if (IsValid())
                {
                    m_poSyntaxEditorSettings.SmartIndentMode = value;
                }
            }
        }
        // ------------------------------------------------------------
        public void AddColumnLine(int nColumn,
                                  System.Drawing.Color LineColor)
        {
            // Forwarded only when a settings object exists; otherwise the call does nothing.
            if(IsValid())
            {
                m_poSyntaxEditorSettings.AddColumnLine(nColumn, LineColor);
            }
        }
        // ------------------------------------------------------------
        public void RemoveAllColumnLines()
        {
            if(IsValid())
            {
                m_poSyntaxEditorSettings.RemoveAllColumnLines();
            }
        }
    }

}
