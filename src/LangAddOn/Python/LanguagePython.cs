/*
 * Describes a Python language for the editor: it requests lexical and semantic parsing and maps a
 * fixed set of style keys to classification types of the WPF syntax editor, reading and changing
 * colours through the ambient highlighting style registry. GetEquivalentClassificationType turns a
 * key into a type, GetLanguageHighlight finds or registers the style for that type and wraps it
 * with its key, and AddLanguageHighlight and the HighlightingStyles setter change fore colours
 * through that same path.
 */
namespace LangAddOn.Python {
    using System;
    using System.Drawing;
    using ActiproSoftware.Text;
    using ActiproSoftware.SyntaxEditor;
    using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting;
    using ActiproSoftware.Windows.Controls.SyntaxEditor;

    using Lang = LangAddOn.Language;
    using LangAddOn.Language;
    using TabbedSyntaxEditor;

    public class LanguagePython : Lang.Language
    {
        /// <summary>
        /// Key passed to the base constructor to identify this language.
        /// </summary>
        public const string CONST_LANGKEY_DIADEM = "PYTHON";

        public LanguagePython()
            : base(CONST_LANGKEY_DIADEM)
        {
        }

        #region Methods

        /// <summary>
        /// Both parsing passes are requested unconditionally for this language.
        /// </summary>
        public override bool LexicalParsingNecessary
        {
            get
            {
                return true;
            }
        }

        public override bool SemanticParsingNecessary
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Sets the fore colour of the ambient style of the key's classification type; null for a
        /// key that has none.
        /// </summary>
        public override Lang.ILanguageHighlightStyle AddLanguageHighlight(string Key, Color foreColor)
        {
            Lang.ILanguageHighlightStyle style = GetLanguageHighlight(Key);
            if (style != null)
            {
                style.ForeColor = foreColor;
            }
            return style;
        }

        /// <summary>
        /// Takes no action and returns null; only the key and colour overload changes a style.
        /// </summary>
        public override Lang.ILanguageHighlightStyle AddLanguageHighlight(Lang.LanguageHighlightStyle highlightingStyle)
        {
            return null;
        }

        public override Lang.ILanguageHighlightStyle GetLanguageHighlight(string Key)
        {
            // A key without a classification type gives null before the registry is consulted.
            IClassificationType c = GetEquivalentClassificationType(Key);
            if (null != c)
            {
                // When no style is registered for the type, a new default style is created and
                // registered, so later calls for the same key get it from the registry.
                IHighlightingStyle h = AmbientHighlightingStyleRegistry.Instance[c];
                if (null == h)
                {
                    h = new ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting.Implementation.HighlightingStyle();
                    AmbientHighlightingStyleRegistry.Instance.Register(c, h);
                }
                if (null == h)
                {
                    return null;
                }
                else
                {
                    // The wrapper keeps the key with the style so callers can map it back to its
                    // key.
                    return new WpfLanguageHighlightStyle(h, Key);
                }
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Maps a style key to a classification type by exact string match. Example: CommentStyle
        /// gives the comment type, while the three object, command and variable keys leave the type
        /// null, just like an unknown key.
        /// </summary>
        internal static IClassificationType GetEquivalentClassificationType(string key)
        {
            IClassificationType type = null;
            switch (key)
            {
                case "DefaultStyle":
                    // Plain text comes from a new display item provider rather than from
                    // ClassificationTypes.
                    type = (new ActiproSoftware.Windows.Controls.SyntaxEditor.DisplayItemClassificationTypeProvider()).PlainText;
                    break;
                case "KeywordStyle":
                    type = ClassificationTypes.Keyword;
                    break;
                case "CommentStyle":
                    type = ClassificationTypes.Comment;
                    break;
                case "StringStyle":
                    type = ClassificationTypes.String;
                    break;
                case "NumberStyle":
                    type = ClassificationTypes.Number;
                    break;
                case "DIAdemObjects":
                case "DIAdemCommands":
                case "DIAdemVariables":
                    break;
                default:
                    type = null;
                    break;
            }
            return type;
        }

        #region  must be implemented, not yet done

        public override ILanguageHighlightStyle DefaultHighlightingStyle
        {
            get
            {
                return GetLanguageHighlight("DefaultStyle");
            }
        }

        /// <summary>
        /// The styles of the keys that have a classification type; setting them applies their
        /// fore colours.
        /// </summary>
        public override LanguageHighlightStyles HighlightingStyles
        {
            get
            {
                // Built anew on each read from the five keys that map to a classification type.
                LanguageHighlightStyles styles = new LanguageHighlightStyles();
                foreach (string key in new[] { "DefaultStyle", "KeywordStyle", "CommentStyle", "StringStyle", "NumberStyle" })
                {
                    styles.Add(GetLanguageHighlight(key));
                }
                return styles;
            }
            set
            {
                // Only each style's key and fore colour are used; keys with no classification type
                // change nothing because AddLanguageHighlight then finds no style.
                foreach (ILanguageHighlightStyle style in value)
                {
                    AddLanguageHighlight(style.Key, style.ForeColor);
                }
            }
        }

        public override string GetToolTipTextForToken(ActiproSoftware.SyntaxEditor.SyntaxEditor syntaxEditor, TokenContext forToken, bool bCoursorHoversSelection)
        {

            throw new NotImplementedException();

        }

        public override bool IsKnownComObject(string sgProgId, out TokenDefinition rootTokenDefinition)
        {

            throw new NotImplementedException();

        }

        public override bool IsKnownIdentifierType(ActiproSoftware.SyntaxEditor.SyntaxEditor syntaxEditor, string sgObjIdent, out TokenDefinition oTokenDef)
        {

            throw new NotImplementedException();

        }

        public override void LoadLangAddOnInEditor(ActiproSoftware.SyntaxEditor.SyntaxEditor syntaxEditor)
        {

            throw new NotImplementedException();

        }

        /// <summary>
        /// Python code completion does not use type libraries.
        /// </summary>
        public override bool SetTypeLibsForIntelliSense(string[] TlbPathOrRegKeyArr)
        {
            // Returns false whatever paths are given.
            return false;
        }

        public override bool IsKnownFunctionParamIdentifierType(ActiproSoftware.SyntaxEditor.SyntaxEditor syntaxEditor, string funcName, int nParamIndex, out TokenDefinition tokenDefinition)
        {

            throw new NotImplementedException();

        }
        #endregion
        #endregion
    }
}
