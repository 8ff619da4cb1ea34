using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

namespace LangAddOn.Language
{
    /// <summary>
    /// VARIANT type codes, as the host reports the type of an identifier.
    /// </summary>
    [ComVisible(true)]
    public enum eVarVTType
    {
        VT_EMPTY = 0,
        VT_NULL = 1,
        VT_I2 = 2,
        VT_I4 = 3,
        VT_R4 = 4,
        VT_R8 = 5,
        VT_CY = 6,
        VT_DATE = 7,
        VT_BSTR = 8,
        VT_DISPATCH = 9,
        VT_ERROR = 10,
        VT_BOOL = 11,
        VT_VARIANT = 12,
        VT_UNKNOWN = 13,
        VT_DECIMAL = 14,
        VT_I1 = 16,
        VT_UI1 = 17,
        VT_UI2 = 18,
        VT_UI4 = 19,
        VT_I8 = 20,
        VT_UI8 = 21,
        VT_INT = 22,
        VT_UINT = 23,
        VT_ARRAY = 0x2000,
    }

    /// <summary>
    /// The IntelliPrompt kinds of a keyword list.
    /// </summary>
    public class IntelliHelper
    {
        [ComVisible(true)]
        public enum eStyle
        {
            eKeyword = 0,
            eFunction = 1,
            eVariable = 2,
            eConstant = 3,
            eObject = 4,
        }
    }

    /// <summary>
    /// The type of an identifier: its VARIANT type and, for an object, its type library and ProgID.
    /// </summary>
    public class TokenDefinition
    {
        public eVarVTType VarType { get; set; }
        public string TypeLibRef { get; set; }
        public string ProgId { get; set; }
    }

    /// <summary>
    /// The token a tooltip is asked for: its text and whether it is part of an object expression.
    /// </summary>
    public class TokenContext
    {
        public string Identifier { get; set; }
        public bool IsObjectExpression { get; set; }
    }

    /// <summary>
    /// Asks for the tooltip text of a token.
    /// </summary>
    public delegate string GetToolTipTextForTokenHandler(ActiproSoftware.SyntaxEditor.SyntaxEditor syntaxEditor, TokenContext forToken, bool bCoursorHoversSelection);

    /// <summary>
    /// A highlighting style of a language; the WinForms editor paints tokens in it.
    /// </summary>
    public interface ILanguageHighlightStyle : ActiproSoftware.SyntaxEditor.ITokenHighlightingStyle
    {
        string Key { get; }
        new Color ForeColor { get; set; }
    }

    /// <summary>
    /// A highlighting style kept by the language itself.
    /// </summary>
    public class LanguageHighlightStyle : ILanguageHighlightStyle
    {
        public LanguageHighlightStyle(string key, Color foreColor)
        {
            Key = key;
            ForeColor = foreColor;
        }

        public string Key { get; private set; }
        public Color ForeColor { get; set; }
    }

    /// <summary>
    /// The highlighting styles of a language, found by key regardless of case.
    /// </summary>
    public class LanguageHighlightStyles : List<ILanguageHighlightStyle>
    {
        public ILanguageHighlightStyle this[string key]
        {
            get { return Find(s => string.Equals(s.Key, key, StringComparison.OrdinalIgnoreCase)); }
        }
    }

    /// <summary>
    /// A list of keywords highlighted with one style.
    /// </summary>
    public class KeyWordList
    {
        private readonly List<string> m_KeyWords = new List<string>();

        public KeyWordList(string key, string highlightKey, IntelliHelper.eStyle style, string comment, string docInfoFilePath, string interfaceName)
        {
            Key = key;
            HighlightKey = highlightKey;
            Style = style;
            Comment = comment;
            DocInfoFilePath = docInfoFilePath;
            InterfaceName = interfaceName;
        }

        public string Key { get; private set; }
        public string HighlightKey { get; set; }
        public IntelliHelper.eStyle Style { get; private set; }
        public string Comment { get; private set; }
        public string DocInfoFilePath { get; private set; }
        public string InterfaceName { get; private set; }

        /// <summary>
        /// False for a list added without auto completion and documentation.
        /// </summary>
        public bool AutoComplete { get; set; } = true;

        public IList<string> KeyWords
        {
            get { return m_KeyWords.AsReadOnly(); }
        }

        public void Clear()
        {
            m_KeyWords.Clear();
        }

        public bool AddKeyWord(string keyWord)
        {
            if (string.IsNullOrEmpty(keyWord) || Contains(keyWord))
            {
                return false;
            }
            m_KeyWords.Add(keyWord);
            return true;
        }

        public bool DelKeyWord(string keyWord)
        {
            return m_KeyWords.RemoveAll(k => string.Equals(k, keyWord, StringComparison.OrdinalIgnoreCase)) > 0;
        }

        public bool Contains(string keyWord)
        {
            return m_KeyWords.Exists(k => string.Equals(k, keyWord, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>
    /// A language the editor can load: its key, keyword lists and highlighting styles, and the
    /// add-on that it installs in a WinForms editor.
    /// </summary>
    public abstract class Language
    {
        private readonly List<KeyWordList> m_KeyWordLists = new List<KeyWordList>();

        protected Language(string key)
        {
            Key = key;
        }

        public string Key { get; private set; }

        /// <summary>
        /// When true, the host is asked for the type of identifiers the language does not know.
        /// </summary>
        public bool AskHostForIdentifierTypeAllowed { get; set; }

        #region Keyword lists
        public IList<KeyWordList> KeyWordLists
        {
            get { return m_KeyWordLists.AsReadOnly(); }
        }

        /// <summary>
        /// Adds a keyword list, or returns the one already there under the key.
        /// </summary>
        public virtual KeyWordList AddKeywordList(string keyWordId, string highlightKey, IntelliHelper.eStyle style, string comment, string docInfoFilePath, string interfaceName)
        {
            KeyWordList list = GetKeywordList(keyWordId);
            if (list == null)
            {
                list = new KeyWordList(keyWordId, highlightKey, style, comment, docInfoFilePath, interfaceName);
                m_KeyWordLists.Add(list);
            }
            return list;
        }

        public KeyWordList GetKeywordList(string keyWordId)
        {
            return m_KeyWordLists.Find(l => string.Equals(l.Key, keyWordId, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Returns the key of the keyword list that holds the identifier, or "" when none does.
        /// </summary>
        public virtual string IsKnownKeyWord(string identifier)
        {
            KeyWordList list = m_KeyWordLists.Find(l => l.Contains(identifier));
            return list == null ? "" : list.Key;
        }
        #endregion

        public abstract bool LexicalParsingNecessary { get; }
        public abstract bool SemanticParsingNecessary { get; }

        public abstract ILanguageHighlightStyle AddLanguageHighlight(string Key, Color foreColor);
        public abstract ILanguageHighlightStyle AddLanguageHighlight(LanguageHighlightStyle highlightingStyle);
        public abstract ILanguageHighlightStyle GetLanguageHighlight(string Key);
        public abstract ILanguageHighlightStyle DefaultHighlightingStyle { get; }
        public abstract LanguageHighlightStyles HighlightingStyles { get; set; }

        public abstract string GetToolTipTextForToken(ActiproSoftware.SyntaxEditor.SyntaxEditor syntaxEditor, TokenContext forToken, bool bCoursorHoversSelection);
        public abstract bool IsKnownComObject(string sgProgId, out TokenDefinition rootTokenDefinition);
        public abstract bool IsKnownIdentifierType(ActiproSoftware.SyntaxEditor.SyntaxEditor syntaxEditor, string sgObjIdent, out TokenDefinition oTokenDef);
        public abstract bool IsKnownFunctionParamIdentifierType(ActiproSoftware.SyntaxEditor.SyntaxEditor syntaxEditor, string funcName, int nParamIndex, out TokenDefinition tokenDefinition);
        public abstract void LoadLangAddOnInEditor(ActiproSoftware.SyntaxEditor.SyntaxEditor syntaxEditor);
        public abstract bool SetTypeLibsForIntelliSense(string[] TlbPathOrRegKeyArr);
    }
}
