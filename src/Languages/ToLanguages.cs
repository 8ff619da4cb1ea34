using System;
using System.Collections.Generic;

namespace TabbedSyntaxEditor.Languages
{
    /// <summary>
    /// The languages registered on one editor control. Keys are compared without case.
    /// </summary>
    public class ToLanguages
    {
        private readonly ToTabbedSyntaxEditor m_poTabbedSyntaxEditor;
        private readonly List<LangAddOn.Language.Language> m_Languages = new List<LangAddOn.Language.Language>();

        public ToLanguages(ToTabbedSyntaxEditor poTabbedSyntaxEditor)
        {
            m_poTabbedSyntaxEditor = poTabbedSyntaxEditor;
        }

        public int Count
        {
            get { return m_Languages.Count; }
        }

        public string[] GetLanguageList()
        {
            return m_Languages.ConvertAll(l => l.Key).ToArray();
        }

        /// <summary>
        /// The language registered under the key, or null for an unknown or empty key.
        /// </summary>
        public LangAddOn.Language.Language GetLanguage(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }
            return m_Languages.Find(l => string.Equals(l.Key, key, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Registers the language; false when its key is already taken.
        /// </summary>
        public bool Add(LangAddOn.Language.Language language)
        {
            if (language == null || GetLanguage(language.Key) != null)
            {
                return false;
            }
            m_Languages.Add(language);
            return true;
        }
    }
}
