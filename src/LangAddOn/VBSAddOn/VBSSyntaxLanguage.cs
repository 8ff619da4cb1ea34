using System;
using ActiproSoftware.SyntaxEditor;

namespace LangAddOn.VBSAddOn
{
    /// <summary>
    /// Token IDs of the VBScript lexer.
    /// </summary>
    public static class VBSToken
    {
        public const int Identifier = 9;
        public const int KeywordStart = 100;
        public const int KeywordEnd = 199;
        public const int ModifierStart = 200;
        public const int ModifierEnd = 249;

        public static bool IsKeyword(int tokenId)
        {
            return tokenId >= KeywordStart && tokenId <= KeywordEnd;
        }

        public static bool IsModifier(int tokenId)
        {
            return tokenId >= ModifierStart && tokenId <= ModifierEnd;
        }
    }

    // Placeholder with its callers' members; the VBScript language issue writes the lexer and parser.
    public class VBSSyntaxLanguage : SyntaxLanguage
    {
        public VBSSyntaxLanguage(string key)
            : base(key)
        {
        }

        public bool IntelliPromptQuickInfoEnabled { get; set; }
    }

    // Placeholder; the VBScript language issue writes it.
    public class VBSLanguage : LangAddOn.Language.Language
    {
        public const string CONST_LANGKEY_SUD = "VBS-SUD";

        public VBSLanguage(string key, string typeLibFilePath, string defaultCoClass)
            : base(key)
        {
        }

        public override bool LexicalParsingNecessary { get { return true; } }
        public override bool SemanticParsingNecessary { get { return true; } }
        public override LangAddOn.Language.ILanguageHighlightStyle AddLanguageHighlight(string Key, System.Drawing.Color foreColor) { throw new NotImplementedException(); }
        public override LangAddOn.Language.ILanguageHighlightStyle AddLanguageHighlight(LangAddOn.Language.LanguageHighlightStyle highlightingStyle) { throw new NotImplementedException(); }
        public override LangAddOn.Language.ILanguageHighlightStyle GetLanguageHighlight(string Key) { throw new NotImplementedException(); }
        public override LangAddOn.Language.ILanguageHighlightStyle DefaultHighlightingStyle { get { throw new NotImplementedException(); } }
        public override LangAddOn.Language.LanguageHighlightStyles HighlightingStyles { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public override string GetToolTipTextForToken(SyntaxEditor syntaxEditor, LangAddOn.Language.TokenContext forToken, bool bCoursorHoversSelection) { throw new NotImplementedException(); }
        public override bool IsKnownComObject(string sgProgId, out LangAddOn.Language.TokenDefinition rootTokenDefinition) { throw new NotImplementedException(); }
        public override bool IsKnownIdentifierType(SyntaxEditor syntaxEditor, string sgObjIdent, out LangAddOn.Language.TokenDefinition oTokenDef) { throw new NotImplementedException(); }
        public override bool IsKnownFunctionParamIdentifierType(SyntaxEditor syntaxEditor, string funcName, int nParamIndex, out LangAddOn.Language.TokenDefinition tokenDefinition) { throw new NotImplementedException(); }
        public override void LoadLangAddOnInEditor(SyntaxEditor syntaxEditor) { throw new NotImplementedException(); }
        public override bool SetTypeLibsForIntelliSense(string[] TlbPathOrRegKeyArr) { throw new NotImplementedException(); }
    }
}
