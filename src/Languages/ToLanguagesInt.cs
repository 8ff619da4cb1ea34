/*
 * Exposes the registered languages, their keyword lists and their highlighting styles to COM hosts
 * through thin wrapper classes, so a host works only with the IToLanguages family of interfaces.
 * Navigation runs downward: ToLanguagesInt hands out ToLanguageInt, which hands out
 * ToKeyWordListInt and ToHighlightStyleInt. Each wrapper holds one inner reference and tests it
 * through IsValid before every use. With a null inner object, getters fall back to 0, "", empty
 * arrays, Color.Empty or null, and setters do nothing. Lookups build a fresh wrapper on each call,
 * and changes made through any wrapper act on the wrapped objects themselves.
 */
using System.Drawing;
using System.Runtime.InteropServices;
using LangAddOn.Language;

namespace TabbedSyntaxEditor.Languages
{
    /// <summary>
    /// COM view of the languages registered on the control.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class ToLanguagesInt : IToLanguages
    {
        private readonly ToLanguages m_poLanguages;

        public ToLanguagesInt(ToLanguages poLanguages)
        {
            m_poLanguages = poLanguages;
        }

        /// <summary>
        /// Every public member goes through this test, so a wrapper built over null answers with
        /// defaults and never dereferences the missing list.
        /// </summary>
        private bool IsValid
        {
            get { return m_poLanguages != null; }
        }

        public int Count
        {
            get { return IsValid ? m_poLanguages.Count : 0; }
        }

        public string[] GetLanguageList()
        {
            return IsValid ? m_poLanguages.GetLanguageList() : new string[0];
        }

        public IToLanguage GetLanguage(string sgLangKey)
        {
            // The lookup is case-insensitive, and a null or empty key yields null. Each successful
            // call returns a new wrapper, so two calls give two distinct COM objects over the same
            // language.
            Language language = IsValid ? m_poLanguages.GetLanguage(sgLangKey) : null;
            return language == null ? null : new ToLanguageInt(language);
        }

        public bool AddFreeVBSLanguage(string uniqueLanguageKey, string typeLibFilePath, string defaultCoClass)
        {
            // The && short-circuits, so no language is built when the wrapper has no list.
            // ToLanguages.Add refuses a key that is already registered in any letter case, so
            // "MyVbs" after "myvbs" returns false.
            return IsValid && m_poLanguages.Add(new LangAddOn.VBSAddOn.VBSLanguage(uniqueLanguageKey, typeLibFilePath, defaultCoClass));
        }

        public bool AddDIAdemVBSLanguage()
        {
            // ToEditorConstants is created only to read the key, and this language gets neither a
            // type-library path nor a default coclass.
            return IsValid && m_poLanguages.Add(new LangAddOn.VBSAddOn.VBSLanguage(new ToEditorConstants().LangKeyVBSDIAdem, null, null));
        }

        public bool AddPythonLanguage()
        {
            // Returns false when ToLanguages.Add rejects the language because a language with its
            // key is already registered.
            return IsValid && m_poLanguages.Add(new LangAddOn.Python.LanguagePython());
        }

        /// <summary>
        /// Registers the plain VBScript language and returns its key ("" when it fails).
        /// </summary>
        public string AddSUDVBSLanguage()
        {
            string key = LangAddOn.VBSAddOn.VBSLanguage.CONST_LANGKEY_SUD;
            // && binds tighter than ?:, so the key comes back only when the wrapper is valid and
            // Add accepted the language. Otherwise the caller gets "".
            return IsValid && m_poLanguages.Add(new LangAddOn.VBSAddOn.VBSLanguage(key, null, null)) ? key : "";
        }
    }

    /// <summary>
    /// COM view of one language.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class ToLanguageInt : IToLanguage
    {
        private readonly Language m_poLanguage;

        public ToLanguageInt(Language poLanguage)
        {
            m_poLanguage = poLanguage;
        }

        private bool IsValid
        {
            get { return m_poLanguage != null; }
        }

        public string Key
        {
            get { return IsValid ? m_poLanguage.Key : ""; }
        }

        public bool AskHostForIdentifierTypeAllowed
        {
            get { return IsValid && m_poLanguage.AskHostForIdentifierTypeAllowed; }
            set
            {
                if (IsValid)
                {
                    m_poLanguage.AskHostForIdentifierTypeAllowed = value;
                }
            }
        }

        public string[] GetKeywordListList()
        {
            if (!IsValid)
            {
                return new string[0];
            }
            // The keys are copied into a new array in list order, so changing the returned array
            // leaves the language untouched.
            string[] keys = new string[m_poLanguage.KeyWordLists.Count];
            for (int i = 0; i < keys.Length; i++)
            {
                keys[i] = m_poLanguage.KeyWordLists[i].Key;
            }
            return keys;
        }

        public IToKeyWordList AddKeywordList(string KeyWordId, string HighlightKey, IntelliHelper.eStyle style, string Comment, string sgDocInfoFilePath, string sgInterfaceName)
        {
            // The result of AddKeywordList is wrapped even if it is null. Such a wrapper then
            // answers with defaults, whereas GetKeywordList returns null for a missing list.
            return IsValid ? new ToKeyWordListInt(m_poLanguage.AddKeywordList(KeyWordId, HighlightKey, style, Comment, sgDocInfoFilePath, sgInterfaceName)) : null;
        }

        public IToKeyWordList AddKeywordListNoAutoCompleteNoDocu(string KeyWordId, string HighlightKey)
        {
            if (!IsValid)
            {
                return null;
            }
            // The list is created with eKeyword style and empty comment, doc-file and interface
            // strings. AutoComplete is then switched off on it before it is wrapped.
            KeyWordList list = m_poLanguage.AddKeywordList(KeyWordId, HighlightKey, IntelliHelper.eStyle.eKeyword, "", "", "");
            list.AutoComplete = false;
            return new ToKeyWordListInt(list);
        }

        public IToKeyWordList GetKeywordList(string KeyWordId)
        {
            KeyWordList list = IsValid ? m_poLanguage.GetKeywordList(KeyWordId) : null;
            return list == null ? null : new ToKeyWordListInt(list);
        }

        public string IsKnownKeyWord(string identifier)
        {
            return IsValid ? m_poLanguage.IsKnownKeyWord(identifier) : "";
        }

        public string[] GetHighlightingStyleList()
        {
            // A language whose HighlightingStyles is null is reported the same way as an invalid
            // wrapper: as an empty array.
            if (!IsValid || m_poLanguage.HighlightingStyles == null)
            {
                return new string[0];
            }
            return m_poLanguage.HighlightingStyles.ConvertAll(s => s.Key).ToArray();
        }

        public IToHighlightStyle AddHighlightingStyle(string HighlightKey, Color ForeColor)
        {
            ILanguageHighlightStyle style = IsValid ? m_poLanguage.AddLanguageHighlight(HighlightKey, ForeColor) : null;
            return style == null ? null : new ToHighlightStyleInt(style);
        }

        public IToHighlightStyle GetHighlightingStyle(string HighlightKey)
        {
            ILanguageHighlightStyle style = IsValid ? m_poLanguage.GetLanguageHighlight(HighlightKey) : null;
            return style == null ? null : new ToHighlightStyleInt(style);
        }

        public bool SetTypeLibsForIntelliSense(string[] TlbPathOrRegKeyArr)
        {
            return IsValid && m_poLanguage.SetTypeLibsForIntelliSense(TlbPathOrRegKeyArr);
        }
    }

    /// <summary>
    /// COM view of a keyword list.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class ToKeyWordListInt : IToKeyWordList
    {
        private readonly KeyWordList m_poKeyWordList;

        public ToKeyWordListInt(KeyWordList poKeyWordList)
        {
            m_poKeyWordList = poKeyWordList;
        }

        private bool IsValid
        {
            get { return m_poKeyWordList != null; }
        }

        public string KeyWordKey
        {
            get { return IsValid ? m_poKeyWordList.Key : ""; }
        }

        public string HighlightKey
        {
            get { return IsValid ? m_poKeyWordList.HighlightKey : ""; }
            set
            {
                if (IsValid)
                {
                    m_poKeyWordList.HighlightKey = value;
                }
            }
        }

        public bool Clear()
        {
            if (IsValid)
            {
                m_poKeyWordList.Clear();
            }
            // Reports whether a clear was attempted, so the result is true exactly when a list was
            // present.
            return IsValid;
        }

        public bool Add(string[] keyWordArr)
        {
            if (!IsValid || keyWordArr == null)
            {
                return false;
            }
            // Each element is passed on unchanged and AddKeyWord's own result is ignored. A valid
            // call with a non-null array returns true even if some words were not added.
            foreach (string keyWord in keyWordArr)
            {
                m_poKeyWordList.AddKeyWord(keyWord);
            }
            return true;
        }

        public bool AddKeyWord(string keyWord)
        {
            return IsValid && m_poKeyWordList.AddKeyWord(keyWord);
        }

        public bool DelKeyWord(string keyWord)
        {
            return IsValid && m_poKeyWordList.DelKeyWord(keyWord);
        }
    }

    /// <summary>
    /// COM view of a highlighting style.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class ToHighlightStyleInt : IToHighlightStyle
    {
        private readonly ILanguageHighlightStyle m_poStyle;

        public ToHighlightStyleInt(ILanguageHighlightStyle poStyle)
        {
            m_poStyle = poStyle;
        }

        private bool IsValid
        {
            get { return m_poStyle != null; }
        }

        public string HighlightKey
        {
            get { return IsValid ? m_poStyle.Key : ""; }
        }

        public Color ForeColor
        {
            // Color.Empty stands for "no style", as opposed to a real color such as black.
            get { return IsValid ? m_poStyle.ForeColor : Color.Empty; }
            set
            {
                if (IsValid)
                {
                    m_poStyle.ForeColor = value;
                }
            }
        }
    }
}
