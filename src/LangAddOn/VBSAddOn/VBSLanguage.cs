using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using ActiproSoftware.SyntaxEditor;
using LangAddOn.Interfaces;
using LangAddOn.Language;
using ComTypes = System.Runtime.InteropServices.ComTypes;

namespace LangAddOn.VBSAddOn
{
    /// <summary>
    /// A VBScript language: its highlighting styles, keyword lists and type-library members, and
    /// the VBSSyntaxLanguage it installs in an editor. The host is asked through the editor
    /// (ILanguageSettingsInterface).
    /// </summary>
    public class VBSLanguage : LangAddOn.Language.Language
    {
        public const string CONST_LANGKEY_SUD = "VBS-SUD";

        private LanguageHighlightStyles m_HighlightingStyles = new LanguageHighlightStyles();
        private SortedSet<string> m_TypeLibMembers = new SortedSet<string>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<string, string> m_TypeLibTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<string, SortedDictionary<string, string>> m_TypeLibTypeMembers = new Dictionary<string, SortedDictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// typeLibFilePath, when given, is loaded for IntelliSense; the default coclass is not
        /// used by this language.
        /// </summary>
        public VBSLanguage(string key, string typeLibFilePath, string defaultCoClass)
            : base(key)
        {
            AddLanguageHighlight("DefaultStyle", Color.Black);
            AddLanguageHighlight("KeywordStyle", Color.Blue);
            AddLanguageHighlight("CommentStyle", Color.Green);
            AddLanguageHighlight("StringStyle", Color.Maroon);
            AddLanguageHighlight("NumberStyle", Color.Purple);
            if (!string.IsNullOrEmpty(typeLibFilePath))
            {
                SetTypeLibsForIntelliSense(new[] { typeLibFilePath });
            }
        }

        public override bool LexicalParsingNecessary
        {
            get { return true; }
        }

        public override bool SemanticParsingNecessary
        {
            get { return true; }
        }

        /// <summary>
        /// The type and member names of the loaded type libraries, for word completion.
        /// </summary>
        public IEnumerable<string> TypeLibMembers
        {
            get { return m_TypeLibMembers; }
        }

        /// <summary>
        /// The members (name and documentation) of the loaded type-library type that a host's
        /// answer names by its ProgID's last part (a coclass offers those of its interfaces), or
        /// null when there is no answer or no loaded type library has the type.
        /// </summary>
        public IDictionary<string, string> GetTypeMembers(TokenDefinition tokenDefinition)
        {
            SortedDictionary<string, string> members = null;
            if (tokenDefinition != null)
            {
                m_TypeLibTypeMembers.TryGetValue(TypeName(tokenDefinition.ProgId), out members);
            }
            return members;
        }

        #region Highlighting styles
        /// <summary>
        /// Adds the style, or returns the one already there under the key unchanged.
        /// </summary>
        public override ILanguageHighlightStyle AddLanguageHighlight(string Key, Color foreColor)
        {
            return AddLanguageHighlight(new LanguageHighlightStyle(Key, foreColor));
        }

        public override ILanguageHighlightStyle AddLanguageHighlight(LanguageHighlightStyle highlightingStyle)
        {
            ILanguageHighlightStyle style = m_HighlightingStyles[highlightingStyle.Key];
            if (style == null)
            {
                style = highlightingStyle;
                m_HighlightingStyles.Add(style);
            }
            return style;
        }

        public override ILanguageHighlightStyle GetLanguageHighlight(string Key)
        {
            return m_HighlightingStyles[Key];
        }

        public override ILanguageHighlightStyle DefaultHighlightingStyle
        {
            get { return m_HighlightingStyles["DefaultStyle"]; }
        }

        public override LanguageHighlightStyles HighlightingStyles
        {
            get { return m_HighlightingStyles; }
            set { m_HighlightingStyles = value ?? new LanguageHighlightStyles(); }
        }

        /// <summary>
        /// The style of a token: the one named by the HighlightKey of a keyword list holding the
        /// identifier, else the one of its kind (DefaultStyle for the kinds without one).
        /// </summary>
        public ILanguageHighlightStyle GetTokenHighlight(IToken token, string tokenText)
        {
            string list = token.ID == VBSToken.Identifier ? IsKnownKeyWord(tokenText) : "";
            string key = list != "" ? GetKeywordList(list).HighlightKey
                : VBSToken.IsKeyword(token.ID) || VBSToken.IsModifier(token.ID) ? "KeywordStyle"
                : token.ID == VBSToken.Comment ? "CommentStyle"
                : token.ID == VBSToken.StringLiteral ? "StringStyle"
                : token.ID == VBSToken.Number ? "NumberStyle" : "DefaultStyle";
            return GetLanguageHighlight(key);
        }
        #endregion

        #region Host questions
        public override string GetToolTipTextForToken(SyntaxEditor syntaxEditor, TokenContext forToken, bool bCoursorHoversSelection)
        {
            ILanguageSettingsInterface settings = syntaxEditor as ILanguageSettingsInterface;
            return settings == null || forToken == null ? null : settings.SyntaxEditor_OnGetToolTipTextForToken(forToken, bCoursorHoversSelection);
        }

        /// <summary>
        /// Known when a loaded type library has a type named like the ProgID's last part.
        /// </summary>
        public override bool IsKnownComObject(string sgProgId, out TokenDefinition rootTokenDefinition)
        {
            string typeLibPath;
            rootTokenDefinition = m_TypeLibTypes.TryGetValue(TypeName(sgProgId), out typeLibPath)
                ? new TokenDefinition { VarType = eVarVTType.VT_DISPATCH, TypeLibRef = typeLibPath, ProgId = sgProgId }
                : null;
            return rootTokenDefinition != null;
        }

        private static string TypeName(string sgProgId)
        {
            return sgProgId == null ? "" : sgProgId.Substring(sgProgId.LastIndexOf('.') + 1);
        }

        public override bool IsKnownIdentifierType(SyntaxEditor syntaxEditor, string sgObjIdent, out TokenDefinition oTokenDef)
        {
            oTokenDef = null;
            ILanguageSettingsInterface settings = syntaxEditor as ILanguageSettingsInterface;
            if (AskHostForIdentifierTypeAllowed && settings != null)
            {
                settings.SyntaxEditor_ResolveIdentifierType(sgObjIdent, out oTokenDef);
            }
            return oTokenDef != null;
        }

        public override bool IsKnownFunctionParamIdentifierType(SyntaxEditor syntaxEditor, string funcName, int nParamIndex, out TokenDefinition tokenDefinition)
        {
            tokenDefinition = null;
            ILanguageSettingsInterface settings = syntaxEditor as ILanguageSettingsInterface;
            if (AskHostForIdentifierTypeAllowed && settings != null)
            {
                settings.SyntaxEditor_ResolveFunctionArgumentType(funcName, nParamIndex, out tokenDefinition);
            }
            return tokenDefinition != null;
        }
        #endregion

        /// <summary>
        /// Gives the editor's document this language and switches lexing and semantic parsing on.
        /// </summary>
        public override void LoadLangAddOnInEditor(SyntaxEditor syntaxEditor)
        {
            LangAddOn.SyntaxDocument.ToSyntaxEditorDoc document = syntaxEditor.Document as LangAddOn.SyntaxDocument.ToSyntaxEditorDoc;
            if (document != null)
            {
                document.Language = new VBSSyntaxLanguage(this);
                document.LexicalParsingEnabled = true;
                document.SemanticParsingEnabled = true;
            }
        }

        #region Type libraries
        [DllImport("oleaut32.dll", CharSet = CharSet.Unicode, PreserveSig = true)]
        private static extern int LoadTypeLibEx(string szFile, int regKind, out ComTypes.ITypeLib typeLib);

        private const int REGKIND_NONE = 2;

        /// <summary>
        /// Replaces the IntelliSense members with those of the type libraries (file paths); false,
        /// keeping the old ones, when one does not load or the system has no type-library loader.
        /// </summary>
        public override bool SetTypeLibsForIntelliSense(string[] TlbPathOrRegKeyArr)
        {
            SortedSet<string> members = new SortedSet<string>(StringComparer.OrdinalIgnoreCase);
            Dictionary<string, string> types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            Dictionary<string, SortedDictionary<string, string>> typeMembers = new Dictionary<string, SortedDictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
            try
            {
                foreach (string path in TlbPathOrRegKeyArr ?? new string[0])
                {
                    ComTypes.ITypeLib typeLib;
                    if (LoadTypeLibEx(path, REGKIND_NONE, out typeLib) != 0 || typeLib == null)
                    {
                        return false;
                    }
                    ReadTypeLib(typeLib, path, members, types, typeMembers);
                    Marshal.ReleaseComObject(typeLib);
                }
            }
            catch (Exception)
            {
                return false;
            }
            m_TypeLibMembers = members;
            m_TypeLibTypes = types;
            m_TypeLibTypeMembers = typeMembers;
            return true;
        }

        /// <summary>
        /// Reads the type names and their members into the flat set, and each type's members with
        /// their documentation apart under the type's name.
        /// </summary>
        private static void ReadTypeLib(ComTypes.ITypeLib typeLib, string path, SortedSet<string> members, Dictionary<string, string> types, Dictionary<string, SortedDictionary<string, string>> typeMembers)
        {
            for (int i = 0; i < typeLib.GetTypeInfoCount(); i++)
            {
                ComTypes.ITypeInfo typeInfo;
                typeLib.GetTypeInfo(i, out typeInfo);
                string docString;
                string name = DocName(typeInfo, -1, out docString);
                types[name] = path;
                members.Add(name);
                SortedDictionary<string, string> ownMembers = new SortedDictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                ReadMembers(typeInfo, ownMembers);
                typeMembers[name] = ownMembers;
                members.UnionWith(ownMembers.Keys);
                Marshal.ReleaseComObject(typeInfo);
            }
        }

        /// <summary>
        /// Adds the functions and variables of a type with their documentation; a coclass adds
        /// those of the interfaces it implements, not of its event sources.
        /// </summary>
        private static void ReadMembers(ComTypes.ITypeInfo typeInfo, SortedDictionary<string, string> members)
        {
            IntPtr pAttr;
            typeInfo.GetTypeAttr(out pAttr);
            ComTypes.TYPEATTR attr = (ComTypes.TYPEATTR)Marshal.PtrToStructure(pAttr, typeof(ComTypes.TYPEATTR));
            typeInfo.ReleaseTypeAttr(pAttr);
            string docString;
            for (int f = 0; f < attr.cFuncs; f++)
            {
                IntPtr pDesc;
                typeInfo.GetFuncDesc(f, out pDesc);
                int memberId = ((ComTypes.FUNCDESC)Marshal.PtrToStructure(pDesc, typeof(ComTypes.FUNCDESC))).memid;
                typeInfo.ReleaseFuncDesc(pDesc);
                members[DocName(typeInfo, memberId, out docString)] = docString;
            }
            for (int v = 0; v < attr.cVars; v++)
            {
                IntPtr pDesc;
                typeInfo.GetVarDesc(v, out pDesc);
                int memberId = ((ComTypes.VARDESC)Marshal.PtrToStructure(pDesc, typeof(ComTypes.VARDESC))).memid;
                typeInfo.ReleaseVarDesc(pDesc);
                members[DocName(typeInfo, memberId, out docString)] = docString;
            }
            for (int j = 0; attr.typekind == ComTypes.TYPEKIND.TKIND_COCLASS && j < attr.cImplTypes; j++)
            {
                ComTypes.IMPLTYPEFLAGS flags;
                typeInfo.GetImplTypeFlags(j, out flags);
                int hRef;
                typeInfo.GetRefTypeOfImplType(j, out hRef);
                ComTypes.ITypeInfo implemented;
                typeInfo.GetRefTypeInfo(hRef, out implemented);
                if ((flags & ComTypes.IMPLTYPEFLAGS.IMPLTYPEFLAG_FSOURCE) == 0)
                {
                    ReadMembers(implemented, members);
                }
                Marshal.ReleaseComObject(implemented);
            }
        }

        private static string DocName(ComTypes.ITypeInfo typeInfo, int memberId, out string docString)
        {
            string name, helpFile;
            int helpContext;
            typeInfo.GetDocumentation(memberId, out name, out docString, out helpContext, out helpFile);
            return name;
        }
        #endregion
    }
}
