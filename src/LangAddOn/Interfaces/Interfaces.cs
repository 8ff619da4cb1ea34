using System.Runtime.InteropServices;

namespace LangAddOn.Interfaces
{
    /// <summary>
    /// How the editor indents a new line.
    /// </summary>
    [ComVisible(true)]
    public enum eSmartIndentMode
    {
        Off = 0,
        Basic = 1,
        Continuous = 2,
        ActiveNextLine = 3,
    }

    /// <summary>
    /// Kind of a type-library member whose help string is asked for.
    /// </summary>
    public enum eItemType
    {
        UNKNOWN = 0,
        SUB = 1,
        FUNCTION = 2,
        PROPERTY = 3,
    }

    /// <summary>
    /// Gives the IntelliPrompt help text for a type-library member.
    /// </summary>
    public interface IQueryItemHelpString
    {
        string GetHelpString(string parentIterfaceName, string implementingIterfaceName, string Name, eItemType itemType);
    }

    /// <summary>
    /// What a language add-on asks of the editor it is loaded in: the indent mode and the host's
    /// answers on identifier types and tooltips.
    /// </summary>
    public interface ILanguageSettingsInterface
    {
        eSmartIndentMode SmartIndentMode { get; set; }

        void SyntaxEditor_ResolveIdentifierType(string sgObjIdent, out LangAddOn.Language.TokenDefinition oTokenDef);

        void SyntaxEditor_ResolveFunctionArgumentType(string FunctionName, int ArgIndex, out LangAddOn.Language.TokenDefinition oTokenDef);

        string SyntaxEditor_OnGetToolTipTextForToken(LangAddOn.Language.TokenContext forToken, bool bCoursorHoversSelection);
    }
}
