using System.IO;

//Uebernahme der Editor Settings
namespace TabbedSyntaxEditor
{
    /// <summary>
    /// Wraps one editor and exposes its display, indentation, folding, snippet and column guide
    /// settings, partly as pass-through properties and partly as plain stored values.
    /// </summary>
    public class ToSyntaxEditorSettings
    {
        ToSyntaxEditorSettingsInt m_poSettingsInt;
        private ActiproSoftware.SyntaxEditor.SyntaxEditor m_poEditor;
        private bool m_bCodeSnippetsEnabled;
        private LangAddOn.Interfaces.eSmartIndentMode m_SmartIndentMode;
        private bool m_bCheckForExternalFileModification;
        private string m_sgCodeSnippetsFolder;
        private string m_sgCodeSnippetsCaption;

        /// <summary>
        /// Initiates all data of the Syntax
        /// </summary>
        public ToSyntaxEditorSettings(ActiproSoftware.SyntaxEditor.SyntaxEditor poEditor)
        {
            // Built before the editor is stored. The wrapper only holds this reference, so it is
            // safe as long as nothing reads through it during construction.
            m_poSettingsInt = new ToSyntaxEditorSettingsInt(this);
            m_poEditor = poEditor;
            m_bCodeSnippetsEnabled = false;

            m_SmartIndentMode = LangAddOn.Interfaces.eSmartIndentMode.ActiveNextLine;
            m_sgCodeSnippetsCaption = "DIAdem Snippets:";

            // Runs last so the property setters below write to the stored editor. A null editor
            // skips the defaults, but most properties would then throw when read.
            SetDefaultSettingsToEditor();
        }

        /// <summary>
        /// Gets the interface
        /// </summary>
        /// <returns></returns>
        public IToSyntaxEditorSettings GetInterface()
        {
            return m_poSettingsInt;
        }

        /// <summary>
        /// Gets the Editor
        /// </summary>
        /// <returns></returns>
        private ActiproSoftware.SyntaxEditor.SyntaxEditor GetEditor()
        {
            return m_poEditor;
        }

        /// <summary>
        /// Sets The DefaultSettings to the Editor
        /// </summary>
        private void SetDefaultSettingsToEditor()
        {
            if (m_poEditor != null)
            {
                m_poEditor.IndicatorMarginVisible = false;
                m_poEditor.IndentationGuidesVisible = false;
                m_poEditor.WordWrapGlyphVisible = false;
                CodeFoldingEnabled = true;
                // Written twice in this block with the same value.
                VerticalScrollBarHintEnabled = false;

                DisplayLineNumbers = false;
                DisplayTabs = false;
                DisplaySpace = false;

                TabSpaceSize = 2;
                ConvertTabToSpace = false;

                HighlightCurrentLine = false;
                VerticalScrollBarHintEnabled = false;

                LineModificationMarkingEnabled = false;

                // Only the stored flag changes; nothing else in this class reads it.
                CodeSnippetsEnabled = false;
            }
        }

        /// <summary>
        /// Gets or sets the display line numbers.
        /// </summary>
        /// <value>The display line numbers.</value>
        public bool DisplayLineNumbers
        {
            get { return m_poEditor.LineNumberMarginVisible; }
            set { m_poEditor.LineNumberMarginVisible = value; }
        }

        /// <summary>
        /// Gets or sets the display tabs.
        /// </summary>
        /// <value>The display tabs.</value>
        public bool DisplayTabs
        {
            get { return m_poEditor.WhitespaceTabsVisible; }
            set { m_poEditor.WhitespaceTabsVisible = value; }
        }

        /// <summary>
        /// Gets or sets the display space.
        /// </summary>
        /// <value>The display space.</value>
        public bool DisplaySpace
        {
            get { return m_poEditor.WhitespaceSpacesVisible; }
            set { m_poEditor.WhitespaceSpacesVisible = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the IntellisensePopup [F1 Help/IntelliPromt] is enabled
        /// </summary>
        /// <value><c>true</c> if enable smart infos; otherwise, <c>false</c>.</value>
        public bool EnableSmartInfos
        {

            get
            {
                bool bEnable = false;

                // Only a VBS syntax language has this setting. Any other language, or none, reads
                // as false and ignores writes.
                if (m_poEditor.Document != null &&
                    m_poEditor.Document.Language != null)
                {
                    var poLanguage = m_poEditor.Document.Language as LangAddOn.VBSAddOn.VBSSyntaxLanguage;
                    if (poLanguage != null)
                    {
                        bEnable = poLanguage.IntelliPromptQuickInfoEnabled;
                    }
                }

                return bEnable;
            }
            set
            {
                if (m_poEditor.Document != null &&
                    m_poEditor.Document.Language != null)
                {
                    var poLanguage = m_poEditor.Document.Language as LangAddOn.VBSAddOn.VBSSyntaxLanguage;
                    if (poLanguage != null)
                    {
                        poLanguage.IntelliPromptQuickInfoEnabled = value;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the size of the tab space.
        /// </summary>
        /// <value>The size of the tab space.</value>
        public int TabSpaceSize
        {
            // Goes through Document, so a document is needed; unlike EnableSmartInfos there is no
            // null check.
            get { return m_poEditor.Document.TabSize; }
            set { m_poEditor.Document.TabSize = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [convert tab to space].
        /// </summary>
        /// <value><c>true</c> if [convert tab to space]; otherwise, <c>false</c>.</value>
        public bool ConvertTabToSpace
        {
            get { return m_poEditor.Document.AutoConvertTabsToSpaces; }
            set { m_poEditor.Document.AutoConvertTabsToSpaces = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [highlight current line].
        /// </summary>
        /// <value><c>true</c> if [highlight current line]; otherwise, <c>false</c>.</value>
        public bool HighlightCurrentLine
        {
            get { return m_poEditor.CurrentLineHighlightingVisible; }
            set { m_poEditor.CurrentLineHighlightingVisible = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [vertical scroll bar hint enabled].
        /// </summary>
        /// <value><c>true</c> if [vertical scroll bar hint enabled]; otherwise, <c>false</c>.</value>
        public bool VerticalScrollBarHintEnabled
        {
            get { return m_poEditor.VerticalScrollBarHintEnabled; }
            set { m_poEditor.VerticalScrollBarHintEnabled = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [line modification marking enabled].
        /// </summary>
        /// <value><c>true</c> if [line modification marking enabled]; otherwise, <c>false</c>.</value>
        public bool LineModificationMarkingEnabled
        {
            get { return m_poEditor.Document.LineModificationMarkingEnabled; }
            set { m_poEditor.Document.LineModificationMarkingEnabled = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [code folding enabled].
        /// </summary>
        /// <value><c>true</c> if [code folding enabled]; otherwise, <c>false</c>.</value>
        public bool CodeFoldingEnabled
        {
            // Only Automatic counts as on. Any other mode reads as false, and writing false sets
            // None, not the earlier mode.
            get { return m_poEditor.Document.Outlining.Mode == ActiproSoftware.SyntaxEditor.OutliningMode.Automatic; }
            set
            {
                if (value)
                    m_poEditor.Document.Outlining.Mode = ActiproSoftware.SyntaxEditor.OutliningMode.Automatic;
                else
                    m_poEditor.Document.Outlining.Mode = ActiproSoftware.SyntaxEditor.OutliningMode.None;
            }
        }

        /// <summary>
        /// Gets or sets if the indicatormargin (with bookmarks and breakpoints) is shown at the editorwindow.
        /// </summary>
        public bool IndicatorMarginVisible
        {
            get
            {
                return m_poEditor.IndicatorMarginVisible;
            }
            set
            {
                if (m_poEditor.IndicatorMarginVisible != value)
                {
                    m_poEditor.IndicatorMarginVisible = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets if the the CodeSnippets have to be shown
        /// </summary>
        public bool CodeSnippetsEnabled
        {
            get
            {
                return m_bCodeSnippetsEnabled;
            }
            set
            {
                if (m_bCodeSnippetsEnabled != value)
                {
                    m_bCodeSnippetsEnabled = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the value of the internal used variable for the Path
        /// where the code snippets are saved
        /// </summary>
        public string CodeSnippetPath
        {
            get
            {
                return m_sgCodeSnippetsFolder;
            }
            set
            {
                // Case-insensitive compare, so a path that differs only in case is not stored. A
                // folder that does not exist is silently rejected and the old value stays.
                if (string.Compare(value, m_sgCodeSnippetsFolder, true) != 0 && Directory.Exists(value))
                {
                    m_sgCodeSnippetsFolder = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the value of the internal used variable for the Caption
        /// of the Code snippets display
        /// </summary>
        public string CodeSnippetsCaption
        {
            get
            {
                return m_sgCodeSnippetsCaption;
            }
            set
            {
                m_sgCodeSnippetsCaption = value;
            }
        }

        /// <summary>
        /// Gets or sets if it has to be checked for external file updates.
        /// </summary>
        public bool CheckForExternalFileModification
        {
            get
            {
                return m_bCheckForExternalFileModification;
            }
            set
            {
                m_bCheckForExternalFileModification = value;
            }
        }

        /// <summary>
        /// Gets or sets the mode of the smart indention.
        /// </summary>
        public LangAddOn.Interfaces.eSmartIndentMode SmartIndentMode
        {
            get
            {
                return m_SmartIndentMode;
            }
            set
            {
                m_SmartIndentMode = value;
            }
        }

        /// <summary>
        /// Adds the <see cref="ColumnGuide"/> object.
        /// </summary>
        /// <param name="nColumn">The n column.</param>
        /// <param name="LineColor">Color of the line.</param>
        public void AddColumnLine(int nColumn, System.Drawing.Color LineColor)
        {
            // Absolute value type: nColumn is used as the column number itself. Each call adds
            // another guide, and calls with the same column are not merged.
            ActiproSoftware.SyntaxEditor.ColumnGuide poColumn = new ActiproSoftware.SyntaxEditor.ColumnGuide(ActiproSoftware.SyntaxEditor.ColumnGuideValueType.Absolute, nColumn, LineColor);
            m_poEditor.ColumnGuides.Add(poColumn);
        }

        public void RemoveAllColumnLines()
        {
            m_poEditor.ColumnGuides.Clear();
        }
    }

    /// <summary>
    /// Interface facade over the settings object. With no settings object it returns defaults and
    /// ignores writes, and never throws for that reason.
    /// </summary>
    public class ToSyntaxEditorSettingsInt : IToSyntaxEditorSettings
    {
        private ToSyntaxEditorSettings m_poSyntaxEditorSettings;

        /// <summary>
        /// Inits the Data of the class
        /// </summary>
        /// <param name="poSyntaxEditorSettings"></param>
        public ToSyntaxEditorSettingsInt(ToSyntaxEditorSettings poSyntaxEditorSettings)
        {
            m_poSyntaxEditorSettings = poSyntaxEditorSettings;
        }

        /// <summary>
        /// Defines if the data of the class are valid!
        /// </summary>
        /// <returns></returns>
        private bool IsValid()
        {
            bool bValid = false;

            if (m_poSyntaxEditorSettings != null)
            {
                bValid = true;
            }
            return bValid;
        }

        #region IToSyntaxEditorSettings Members

        public bool DisplayLineNumbers
        {
            get
            {
                bool bDisplayLineNumbers = false;
                if (IsValid())
                {
                    bDisplayLineNumbers = m_poSyntaxEditorSettings.DisplayLineNumbers;
                }
                return bDisplayLineNumbers;
            }
            set
            {

                if (IsValid())
                {
                    m_poSyntaxEditorSettings.DisplayLineNumbers = value;
                }
            }
        }

        public bool DisplayTabs
        {
            get
            {
                bool bDisplayTabs = false;
                if (IsValid())
                {
                    bDisplayTabs = m_poSyntaxEditorSettings.DisplayTabs;
                }
                return bDisplayTabs;
            }
            set
            {

                if (IsValid())
                {
                    m_poSyntaxEditorSettings.DisplayTabs = value;
                }
            }
        }

        public bool DisplaySpace
        {
            get
            {
                bool bDisplaySpace = false;
                if (IsValid())
                {
                    bDisplaySpace = m_poSyntaxEditorSettings.DisplaySpace;
                }
                return bDisplaySpace;
            }
            set
            {

                if (IsValid())
                {
                    m_poSyntaxEditorSettings.DisplaySpace = value;
                }
            }
        }

        public int TabSpaceSize
        {
            get
            {
                // Falls back to the same width that SetDefaultSettingsToEditor applies, so both
                // defaults need to change together.
                int nTabSpaceSize = 2;
                if (IsValid())
                {
                    nTabSpaceSize = m_poSyntaxEditorSettings.TabSpaceSize;
                }
                return nTabSpaceSize;
            }
            set
            {

                if (IsValid())
                {
                    m_poSyntaxEditorSettings.TabSpaceSize = value;
                }
            }
        }

        public bool ConvertTabToSpace
        {
            get
            {
                bool bConvertTabToSpace = false;
                if (IsValid())
                {
                    bConvertTabToSpace = m_poSyntaxEditorSettings.ConvertTabToSpace;
                }
                return bConvertTabToSpace;
            }
            set
            {

                if (IsValid())
                {
                    m_poSyntaxEditorSettings.ConvertTabToSpace = value;
                }
            }
        }

        public bool HighlightCurrentLine
        {
            get
            {
                bool bHighlightCurrentLine = false;
                if (IsValid())
                {
                    bHighlightCurrentLine = m_poSyntaxEditorSettings.HighlightCurrentLine;
                }
                return bHighlightCurrentLine;
            }
            set
            {

                if (IsValid())
                {
                    m_poSyntaxEditorSettings.HighlightCurrentLine = value;
                }
            }
        }

        public bool VerticalScrollBarHintEnabled
        {
            get
            {
                bool bVerticalScrollBarHintEnabled = false;
                if (IsValid())
                {
                    bVerticalScrollBarHintEnabled = m_poSyntaxEditorSettings.VerticalScrollBarHintEnabled;
                }
                return bVerticalScrollBarHintEnabled;
            }
            set
            {
                if (IsValid())
                {
                    m_poSyntaxEditorSettings.VerticalScrollBarHintEnabled = value;
                }
            }
        }

        public bool LineModificationMarkingEnabled
        {
            get
            {
                bool bLineModificationMarkingEnabled = false;
                if (IsValid())
                {
                    bLineModificationMarkingEnabled = m_poSyntaxEditorSettings.LineModificationMarkingEnabled;
                }
                return bLineModificationMarkingEnabled;
            }
            set
            {
                if (IsValid())
                {
                    m_poSyntaxEditorSettings.LineModificationMarkingEnabled = value;
                }
            }
        }

        public bool CodeFoldingEnabled
        {
            get
            {
                bool bCodeFoldingEnabled = false;
                if (IsValid())
                {
                    bCodeFoldingEnabled = m_poSyntaxEditorSettings.CodeFoldingEnabled;
                }
                return bCodeFoldingEnabled;
            }
            set
            {
                if (IsValid())
                {
                    m_poSyntaxEditorSettings.CodeFoldingEnabled = value;
                }
            }
        }

        /// <summary>
        /// Has no backing setting: always reads false and ignores writes.
        /// </summary>
        public bool DOMTreeEnabled
        {
            get
            {
                bool bDOMTreeEnabled = false;
                if (IsValid())
                {
                }
                return bDOMTreeEnabled;
            }
            set
            {
                if (IsValid())
                {
                }
            }
        }

        public bool CodeSnippetsEnabled
        {
            get
            {
                bool bCodeSnippetsEnabled = false;
                if (IsValid())
                {
                    bCodeSnippetsEnabled = m_poSyntaxEditorSettings.CodeSnippetsEnabled;
                }
                return bCodeSnippetsEnabled;
            }
            set
            {
                if (IsValid())
                {
                    m_poSyntaxEditorSettings.CodeSnippetsEnabled = value;
                }
            }
        }

        public string CodeSnippetPath
        {
            get
            {
                if (IsValid())
                    return m_poSyntaxEditorSettings.CodeSnippetPath;

                // Returns an empty string, not null, when there is no settings object. The wrapped
                // getter itself can still return null if no path was ever accepted.
                return "";
            }
            set
            {
                if (IsValid())
                {
                    m_poSyntaxEditorSettings.CodeSnippetPath = value;
                }
            }
        }

        public string CodeSnippetsCaption
        {
            get
            {
                if (IsValid())
                    return m_poSyntaxEditorSettings.CodeSnippetsCaption;

                return "";
            }
            set
            {
                if (IsValid())
                {
                    m_poSyntaxEditorSettings.CodeSnippetsCaption = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets if the indicatormargin (with bookmarks and breakpoints) is shown at the editorwindow.
        /// </summary>
        public bool DisplayIndicatorMargin
        {
            get
            {
                bool bEnabled = false;
                if (IsValid())
                {
                    bEnabled = m_poSyntaxEditorSettings.IndicatorMarginVisible;
                }

                return bEnabled;
            }
            set
            {
                if (IsValid())
                {
                    m_poSyntaxEditorSettings.IndicatorMarginVisible = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets if the IntellisensePopup [F1 Help/IntelliPromt] is  enabled
        /// </summary>
        public bool EnableSmartInfos
        {
            get
            {
                bool bEnabled = false;
                if (IsValid())
                {
                    bEnabled = m_poSyntaxEditorSettings.EnableSmartInfos;
                }

                return bEnabled;
            }
            set
            {
                if (IsValid())
                {
                    m_poSyntaxEditorSettings.EnableSmartInfos = value;
                }
            }
        }

        public LangAddOn.Interfaces.eSmartIndentMode SmartIndentMode
        {
            get
            {
                if (IsValid())
                {
                    return m_poSyntaxEditorSettings.SmartIndentMode;
                }
                // The fallback here is Off, while the wrapped class starts with ActiveNextLine.
                return LangAddOn.Interfaces.eSmartIndentMode.Off;
            }
            set
            {
                if (IsValid())
                {
                    m_poSyntaxEditorSettings.SmartIndentMode = value;
                }
            }
        }

        public void AddColumnLine(int nColumn, System.Drawing.Color LineColor)
        {
            if (IsValid())
            {
                m_poSyntaxEditorSettings.AddColumnLine(nColumn, LineColor);
            }
        }

        public void RemoveAllColumnLines()
        {
            if (IsValid())
            {
                m_poSyntaxEditorSettings.RemoveAllColumnLines();
            }
        }
    }
    #endregion
}
