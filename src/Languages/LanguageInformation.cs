using LangAddOn.Language;
using System.Windows.Media;
using System.Runtime.InteropServices;

namespace TabbedSyntaxEditor.Languages
{
    #region Interfaces

    /// <summary>
    /// Colour for one highlight key; changing ForeColor affects all text using that key.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IToHighlightStyle
    {
        string HighlightKey { get; }
        System.Drawing.Color ForeColor { get; set; }
    }

    /// <summary>
    /// Named keyword list; every keyword in it is drawn with the style given by HighlightKey.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IToKeyWordList
    {
        string KeyWordKey { get; }
        string HighlightKey { get; set; }

        /// <summary>
        /// Each of these returns false if the change fails.
        /// </summary>
        bool Clear();
        bool Add(string[] keyWordArr);
        bool AddKeyWord(string keyWord);
        bool DelKeyWord(string keyWord);
    }

    /// <summary>
    /// One registered language; Key is the value used for IToDocument.LanguageKey.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IToLanguage
    {
        string Key { get; }

        /// <summary>
        /// When true the editor may call OnIdentifyIdentifier and related host callbacks.
        /// </summary>
        bool AskHostForIdentifierTypeAllowed { get; set; }

        /// <summary>
        /// Return a list with language specific keywordlist keys.
        /// </summary>
        string[] GetKeywordListList();

        /// <summary>
        /// Add a keyword list with a known style.
        /// Style don't changed, if keyword list already exists
        /// </summary>
        IToKeyWordList AddKeywordList(string KeyWordId, string HighlightKey,
                                      LangAddOn.Language.IntelliHelper.eStyle style, string Comment,
                                      string sgDocInfoFilePath,
                                      string sgInterfaceName);

        /// <summary>
        /// Add a keyword list with a known style.
        /// Style don't changed, if keyword list already exists
        /// </summary>
        IToKeyWordList AddKeywordListNoAutoCompleteNoDocu(string KeyWordId, string HighlightKey);

        /// <summary>
        /// Return pointer to keyword list.        
        /// </summary>
        IToKeyWordList GetKeywordList(string KeyWordId);

        /// <summary>
        /// Return keyword list, which contains a specified keyword
        /// </summary>        
        string IsKnownKeyWord(string identifier);

        /// <summary>
        /// Returns a list of highlight style keys.
        /// </summary>
        string[] GetHighlightingStyleList();

        /// <summary>
        /// Add a new highlighting style for specified language.
        /// The style don't changed, if already exists
        /// </summary>        
        IToHighlightStyle AddHighlightingStyle(string HighlightKey, System.Drawing.Color ForeColor);

        /// <summary>
        /// Return pointer to highlighting style
        /// </summary>        
        IToHighlightStyle GetHighlightingStyle(string HighlightKey);

        /// <summary>
        /// SetTypeLibsForIntelliSense
        /// </summary>
        bool SetTypeLibsForIntelliSense(string[] TlbPathOrRegKeyArr);
    }

    /// <summary>
    /// Registry of languages; each Add... method registers one language.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IToLanguages
    {
        /// <summary>
        /// Number of languages registered.
        /// </summary>
        int Count { get; }

        string[] GetLanguageList();

        /// <summary>
        /// Returns a pointer to language data
        /// </summary>        
        IToLanguage GetLanguage(string sgLangKey);

        /// <summary>
        /// Generic VBS
        /// </summary>
        bool AddFreeVBSLanguage(string uniqueLanguageKey, string typeLibFilePath, string defaultCoClass);

        /// <summary>
        /// DIAdem VBS
        /// </summary>
        bool AddDIAdemVBSLanguage();

        /// <summary>
        /// Python
        /// </summary>
        bool AddPythonLanguage();

        /// <summary>
        /// SUD VBS
        /// </summary>
        string AddSUDVBSLanguage();
    }
    #endregion
}
