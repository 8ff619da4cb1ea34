using System;
using System.Collections.Generic;
using ActiproSoftware.SyntaxEditor;

namespace LangAddOn.VBSAddOn
{
    /// <summary>
    /// Token IDs of the VBScript lexer, and the lexer. IDs 9 to 16 are the plain tokens the find
    /// and help dialogs take from the caret; keywords and modifiers have their own ranges, one ID
    /// per word (its index in Keywords or Modifiers added to the start of the range).
    /// </summary>
    public static class VBSToken
    {
        public const int Whitespace = 1;
        public const int LineTerminator = 2;
        public const int LineContinuation = 3;
        public const int Comment = 4;
        public const int Operator = 5;
        public const int Punctuation = 6;
        public const int Invalid = 7;
        public const int Identifier = 9;
        public const int Number = 10;
        public const int StringLiteral = 11;
        public const int DateLiteral = 12;
        public const int KeywordStart = 100;
        public const int KeywordEnd = 199;
        public const int ModifierStart = 200;
        public const int ModifierEnd = 249;

        /// <summary>
        /// The key of a string token that the line ends before its closing quote.
        /// </summary>
        public const string UnterminatedStringKey = "UnterminatedString";

        public static readonly string[] Keywords =
        {
            "And", "As", "Call", "Case", "Class", "Const", "Dim", "Do", "Each", "Else", "ElseIf", "Empty", "End",
            "Eqv", "Erase", "Error", "Exit", "Explicit", "False", "For", "Function", "Get", "GoTo", "If", "Imp", "In",
            "Is", "Let", "Loop", "Me", "Mod", "New", "Next", "Not", "Nothing", "Null", "On", "Option", "Or",
            "Preserve", "Property", "Randomize", "ReDim", "Rem", "Resume", "Select", "Set", "Step", "Stop", "Sub",
            "Then", "To", "True", "Until", "Wend", "While", "With", "Xor",
        };

        public static readonly string[] Modifiers = { "Public", "Private", "Default", "ByVal", "ByRef" };

        private static readonly string[] sg_Keys =
        {
            "", "Whitespace", "LineTerminator", "LineContinuation", "Comment", "Operator", "Punctuation", "Invalid", "",
            "Identifier", "Number", "String", "Date",
        };

        private static readonly Dictionary<string, int> sg_WordIds = CreateWordIds();

        internal static readonly char[] LineBreaks = { '\n', '\r' };

        public static bool IsKeyword(int tokenId)
        {
            return tokenId >= KeywordStart && tokenId <= KeywordEnd;
        }

        public static bool IsModifier(int tokenId)
        {
            return tokenId >= ModifierStart && tokenId <= ModifierEnd;
        }

        /// <summary>
        /// The keyword or modifier as written in Keywords or Modifiers, or null for another token.
        /// </summary>
        public static string WordOf(int tokenId)
        {
            if (IsKeyword(tokenId))
            {
                return Keywords[tokenId - KeywordStart];
            }
            return IsModifier(tokenId) ? Modifiers[tokenId - ModifierStart] : null;
        }

        private static Dictionary<string, int> CreateWordIds()
        {
            Dictionary<string, int> ids = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < Keywords.Length; i++)
            {
                ids.Add(Keywords[i], KeywordStart + i);
            }
            for (int i = 0; i < Modifiers.Length; i++)
            {
                ids.Add(Modifiers[i], ModifierStart + i);
            }
            return ids;
        }

        #region Lexer
        /// <summary>
        /// Splits the text into tokens that cover it without gaps. A comment runs to the line end
        /// (' or Rem); a string doubles its quotes; " _" at a line end is one LineContinuation
        /// token with the line break; a word after '.' is a member name, never a keyword.
        /// </summary>
        public static List<IToken> Tokenize(string text)
        {
            List<IToken> tokens = new List<IToken>();
            int i = 0;
            while (i < text.Length)
            {
                int start = i;
                char c = text[i];
                int id;
                string key = null;
                if (c == '\n' || c == '\r')
                {
                    i = NextLine(text, i);
                    id = LineTerminator;
                }
                else if (c == ' ' || c == '\t')
                {
                    i = SkipBlanks(text, i);
                    id = Whitespace;
                }
                else if (c == '\'')
                {
                    i = LineEnd(text, i);
                    id = Comment;
                }
                else if (c == '"')
                {
                    id = StringLiteral;
                    i = ScanString(text, i);
                    if (i > LineEnd(text, start))
                    {
                        i = LineEnd(text, start);
                        key = UnterminatedStringKey;
                    }
                }
                else if (c == '_' && SkipBlanks(text, i + 1) == LineEnd(text, i))
                {
                    i = NextLine(text, LineEnd(text, i));
                    id = LineContinuation;
                }
                else if (char.IsLetter(c))
                {
                    i = SkipWhile(text, i, ch => char.IsLetterOrDigit(ch) || ch == '_');
                    if (start > 0 && text[start - 1] == '.' || !sg_WordIds.TryGetValue(text.Substring(start, i - start), out id))
                    {
                        id = Identifier;
                    }
                    else if (WordOf(id) == "Rem")
                    {
                        i = LineEnd(text, i);
                        id = Comment;
                    }
                }
                else if (c == '[' && IndexOnLine(text, i, ']') > 0)
                {
                    i = IndexOnLine(text, i, ']') + 1;
                    id = Identifier;
                }
                else if (char.IsDigit(c) || c == '.' && i + 1 < text.Length && char.IsDigit(text[i + 1]))
                {
                    i = ScanNumber(text, i);
                    id = Number;
                }
                else if (c == '&' && i + 2 < text.Length && "hHoO".IndexOf(text[i + 1]) >= 0 && Uri.IsHexDigit(text[i + 2]))
                {
                    i = SkipWhile(text, i + 2, Uri.IsHexDigit);
                    i += i < text.Length && text[i] == '&' ? 1 : 0;
                    id = Number;
                }
                else if (c == '#' && IndexOnLine(text, i + 1, '#') > 0)
                {
                    i = IndexOnLine(text, i + 1, '#') + 1;
                    id = DateLiteral;
                }
                else
                {
                    i++;
                    if (i < text.Length && (c == '<' && (text[i] == '=' || text[i] == '>') || c == '>' && text[i] == '='))
                    {
                        i++;
                    }
                    id = "(),.:".IndexOf(c) >= 0 ? Punctuation : "+-*/\\^&=<>".IndexOf(c) >= 0 ? Operator : Invalid;
                }
                tokens.Add(new Token(key ?? (id < sg_Keys.Length ? sg_Keys[id] : IsKeyword(id) ? "Keyword" : "Modifier"), id, start, i));
            }
            return tokens;
        }

        /// <summary>
        /// The offset of the line break that ends the offset's line, or the text length.
        /// </summary>
        public static int LineEnd(string text, int offset)
        {
            int end = text.IndexOfAny(LineBreaks, Math.Min(offset, text.Length));
            return end < 0 ? text.Length : end;
        }

        /// <summary>
        /// The offset after the line break at the offset (CR LF counts as one), or the offset.
        /// </summary>
        public static int NextLine(string text, int offset)
        {
            if (offset < text.Length && text[offset] == '\r')
            {
                offset++;
                return offset < text.Length && text[offset] == '\n' ? offset + 1 : offset;
            }
            return offset < text.Length && text[offset] == '\n' ? offset + 1 : offset;
        }

        /// <summary>
        /// The offset of the character from the offset to the line end, or -1.
        /// </summary>
        private static int IndexOnLine(string text, int i, char c)
        {
            return text.IndexOf(c, i, LineEnd(text, i) - i);
        }

        private static int SkipBlanks(string text, int i)
        {
            return SkipWhile(text, i, ch => ch == ' ' || ch == '\t');
        }

        private static int SkipWhile(string text, int i, Func<char, bool> predicate)
        {
            while (i < text.Length && predicate(text[i]))
            {
                i++;
            }
            return i;
        }

        /// <summary>
        /// The offset after the closing quote ("" stays inside), or past the line end without one.
        /// </summary>
        private static int ScanString(string text, int i)
        {
            for (i++; i < text.Length && text[i] != '\n' && text[i] != '\r'; i++)
            {
                if (text[i] == '"')
                {
                    if (i + 1 < text.Length && text[i + 1] == '"')
                    {
                        i++;
                    }
                    else
                    {
                        return i + 1;
                    }
                }
            }
            return i + 1;
        }

        /// <summary>
        /// Digits with a decimal point and an exponent such as 1.5E-3.
        /// </summary>
        private static int ScanNumber(string text, int i)
        {
            i = SkipWhile(text, i, ch => char.IsDigit(ch) || ch == '.');
            if (i + 1 < text.Length && (text[i] == 'e' || text[i] == 'E'))
            {
                int digits = text[i + 1] == '+' || text[i + 1] == '-' ? i + 2 : i + 1;
                if (digits < text.Length && char.IsDigit(text[digits]))
                {
                    i = SkipWhile(text, digits, char.IsDigit);
                }
            }
            return i;
        }
        #endregion
    }
}
