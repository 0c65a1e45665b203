/*
 * Tokens accumulate text in a lazily created StringBuilder and carry a TypeOfToken tag; MakeCode
 * rebuilds source text by joining each token's formatted text, which quotes and escapes string
 * tokens. TokenizationIdentifier is a plain text accumulator with no type tag.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Text;
using ALVITIA.Expressions.i18n;

namespace ALVITIA.Expressions.Parser
{
    public struct Token
    {
        /// <summary>
        /// The builder is created on the first Add, so a default Token reads as empty text of
        /// length 0; once it exists, copies of the struct share the same builder.
        /// </summary>
        private StringBuilder _sb;
        private TypeOfToken _type;

        public string Text => _sb?.ToString() ?? string.Empty;

        public TypeOfToken Type { get => _type; set => _type = value; }

        public int Length => _sb?.Length ?? 0;

        public Token(string c)
        {
            _sb = null;
            _type = TypeOfToken.None;
            Add(c);
        }

        public char this[int index]
        {
            get
            {
                // An empty or never-filled token yields '\0' for any index, while a negative index
                // wraps, so with length 3 the index -1 reads position 2.
                if (_sb?.Length >= 1)
                {
                    // Negative list indexes start at the end of the list, so
                    // add _sb.Length to the index to get the correct offset from the
                    // beginning of the _sb.
                    while (index < 0)
                        index += _sb.Length;
                    return _sb.ToString()[index];
                }
                else
                {
                    return '\0';
                }
            }
        }

        public void Add(char c)
        {
            if (_sb == null)
                _sb = new StringBuilder();
            _sb.Append(c);
        }

        public void Add(string c)
        {
            if (_sb == null)
                _sb = new StringBuilder();
            _sb.Append(c);
        }

        public string ToFormattedText()
        {
            var t = Text;
            if (_type == TypeOfToken.String)
            {
                // Backslashes are doubled before quotes are escaped, so the added escapes stay
                // single: it's becomes 'it\'s'.
                t = "'" + t.Replace("\\", "\\\\").Replace("'", "\\'") + "'";
            }
            return t;
        }
    }

    public static class TokenExtensions
    {
        public static string MakeCode(this ImmutableArray<Token> tokens)
        {
            return tokens.Select(t => t.ToFormattedText()).Join("");
        }
    }

    public struct TokenizationIdentifier
    {
        private StringBuilder sb;

        public string Text => sb?.ToString() ?? string.Empty;

        public int Length => sb?.Length ?? 0;

        public void Add(char c)
        {
            if (sb == null)
                sb = new StringBuilder();
            sb.Append(c);
        }
    }
}
