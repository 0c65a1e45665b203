/*
 * Turns expression source text into a flat token list. _tokenize splits the text into runs of one
 * character class, then _preProcessTokens rewrites the list in a fixed order: quoted text becomes
 * String tokens, comments become COMMENT ( ... ) groups, $name becomes GETVARIABLE ( name ),
 * whitespace is dropped and then/do/else/done become braces. Strings are merged before comments so
 * that markers inside quotes are ignored, and newlines survive until // comments are closed.
 */
using ALVITIA;
using ALVITIA.Expressions;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text.RegularExpressions;

namespace ALVITIA.Expressions.Parser
{
    class Tokenizer
    {
        #region Code Tokenization

        /// <summary>
        /// The order of tests matters: '\n' is whitespace and '\\' is printable, so both are tested
        /// before the general whitespace and printable-ASCII checks. Non-ASCII characters that are
        /// not letters, digits or whitespace get None.
        /// </summary>
        static TypeOfChar _getTypeOfChar(char c)
        {
            if (c == '\n') return TypeOfChar.NewLineCharacter;
            if (c == '\\') return TypeOfChar.EscapeCharacter;
            if (c == '\"' || c == '\'') return TypeOfChar.StringDelimiterCharacter;
            if (c == '$' || c == '_' || char.IsLetterOrDigit(c)) return TypeOfChar.IdentifierCharacter;
            if (c == ',') return TypeOfChar.SeparatorCharacter;
            if (c == '(' || c == '{' || c == '[') return TypeOfChar.CallOpenCharacter;
            if (c == ')' || c == '}' || c == ']') return TypeOfChar.CallCloseCharacter;
            if (char.IsWhiteSpace(c)) return TypeOfChar.SpaceCharacter;
            if (c >= 32 && c <= 126) return TypeOfChar.OperatorCharacter;
            return TypeOfChar.None;
        }

        static bool _isTokenTextInfixOperator(string s)
        {
            if (ExpressionHelper.OperatorPrecedence.Contains(s)) return true;
            return false;
        }

        /// <summary>
        /// These texts always stand alone: once one is the current token, the next character starts
        /// a new token even if it has the same class. So "((" gives two tokens, and each quote or
        /// backslash stays separate for string parsing.
        /// </summary>
        static bool _isTokenTextComplete(string s)
        {
            if (s.IsAny("(", ")", "{", "}", "[", "]", "\"", "'", ",", ";", "\n", "\\")) return true;
            return false;
        }

        static ImmutableArray<Token> _tokenize(string s)
        {
            s = (s ?? string.Empty).Trim() ?? string.Empty;
            List<Token> list = new List<Token>();
            TypeOfChar last_char_type = TypeOfChar.None;
            // tok is the token being built. It starts empty, so unless the first character has
            // class None, an empty token is flushed first; _detectComments drops it if its type is
            // Unknown.
            Token tok = new Token();
            // pos is advanced before the '\r' skip so that it stays the index into s, which the
            // '<' rule needs for its s[pos + 1] lookahead.
            int pos = -1;
            // The appended space pushes out the last real token, since tokens are only emitted
            // when the class changes; the space itself is never added. Trimming means the text
            // never already ends in whitespace.
            foreach (char c in (s + " ").ToCharArray())
            {
                pos++;
                if (c == '\r') continue;
                TypeOfChar cur_char_type = _getTypeOfChar(c);
                // Inside an identifier, ':' , '<' and balanced '>' or ',' are joined to it, so
                // names like "a::b" or "List<int,string>" stay one token. A '<' is joined only
                // between names, so "$a<5" or "$a<$b" stay comparisons.
                if (last_char_type == TypeOfChar.IdentifierCharacter && tok.Length > 0)
                {
                    if (c.IsAny(':') && tok.Length >= 1 && char.IsLetterOrDigit(tok[-1]))
                    {
                        cur_char_type = TypeOfChar.IdentifierCharacter;
                    }
                    else if (c.IsAny(':') && tok.Length >= 2 && tok[-1] == ':' && char.IsLetterOrDigit(tok[-2]))
                    {
                        cur_char_type = TypeOfChar.IdentifierCharacter;
                    }
                    else if (c.IsAny('<') && (char.IsLetter(tok[0]) || tok[0] == '_') && pos + 1 < s.Length && (char.IsLetter(s[pos + 1]) || s[pos + 1] == '_'))
                    {
                        cur_char_type = TypeOfChar.IdentifierCharacter;
                    }
                    else if (c.IsAny('>', ','))
                    {
                        // For "List<int>" the token holds one '<' and no '>' when '>' arrives, so
                        // the '>' joins it; a second '>' would find the counts equal and end the
                        // identifier.
                        if (tok.Text.Count(x => x == '<') > tok.Text.Count(x => x == '>'))
                        {
                            cur_char_type = TypeOfChar.IdentifierCharacter;
                        }
                    }
                }
                if (cur_char_type == last_char_type && _isTokenTextComplete(tok.Text) == false)
                {
                    tok.Add(c);
                }
                else
                {
                    // Marking is by exact text, so a merged run such as "=-" counts as an operator
                    // only if that whole text is listed.
                    if (_isTokenTextInfixOperator(tok.Text))
                    {
                        tok.Type = TypeOfToken.Operator;
                    }
                    list.Add(tok);
                    tok = new Token();
                    tok.Add(c);
                    last_char_type = cur_char_type;
                }
            }
            return list.ToImmutableArray();
        }

        /// <summary>
        /// Merges everything between a quote and the next matching quote into one String token,
        /// consuming both quotes, so "it's" keeps its apostrophe. Spaces inside survive because
        /// whitespace tokens still exist here. Example: "a\"b", with a backslash before the middle
        /// quote, gives the tokens quote, a, backslash, quote, b, quote and becomes one String
        /// token with text a"b.
        /// </summary>
        static ImmutableArray<Token> _detectStrings(ImmutableArray<Token> tokens)
        {
            List<Token> list = new List<Token>();
            bool in_string = false;
            Token string_token = new Token();
            Token first_token = new Token();
            bool escapeFlag = false;
            foreach (Token token in tokens)
            {
                if (token.Text == "\n" && in_string)
                {
                    //discard escapeFlag because a string was broken
                    escapeFlag = false;
                }
                if (in_string)
                {
                    if (escapeFlag)
                    {
                        if (token.Text == "\\")
                        {
                            string_token.Add('\\');
                        }
                        else
                        {
                            // The escaped token's text is copied as is, so a backslash before n
                            // yields the letter n, not a line break.
                            string_token.Add(token.Text);
                        }
                        escapeFlag = false;
                    }
                    else if (token.Text == "\\")
                    {
                        escapeFlag = true;
                    }
                    else if (token.Text == first_token.Text || token.Text == "\n")
                    {
                        list.Add(string_token);
                        first_token = new Token();
                        string_token = new Token();
                        in_string = false;
                    }
                    else
                    {
                        string_token.Add(token.Text);
                    }
                }
                else
                {
                    if (token.Text == "\"" || token.Text == "'")
                    {
                        first_token = token;
                        string_token = new Token();
                        string_token.Type = TypeOfToken.String;
                        in_string = true;
                    }
                    else
                    {
                        list.Add(token);
                    }
                }
            }
            return list.ToImmutableArray();
        }

        static ImmutableArray<Token> _detectComments(ImmutableArray<Token> tokens)
        {
            List<Token> list = new List<Token>();
            bool in_single_line_comment = false;
            foreach (Token token in tokens)
            {
                if (token.Type.IsAny(TypeOfToken.Unknown) && token.Text.Length == 0)
                {
                    continue; // remove empty tokens
                }
                else if (token.Text == "/*")
                {
                    list.Add(new Token("COMMENT"));
                    list.Add(new Token("("));
                }
                else if (token.Text == "*/")
                {
                    list.Add(new Token(")"));
                }
                else if (token.Text == "//")
                {
                    in_single_line_comment = true;
                    list.Add(new Token("COMMENT"));
                    list.Add(new Token("("));
                }
                else if (token.Text == "\n")
                {
                    if (in_single_line_comment)
                    {
                        in_single_line_comment = false;
                        list.Add(new Token(")"));
                        // still need the newline
                    }
                    list.Add(token);
                }
                else
                {
                    list.Add(token);
                }
            }
            // Closes a // comment that runs to the end of input.
            if (in_single_line_comment)
            {
                list.Add(new Token(")"));
            }
            return list.ToImmutableArray();
        }

        /// <summary>
        /// Matches only a whole token made of '$' plus ASCII letters, digits or '_'. "$count_1"
        /// gives count_1, while "$a::b" or a non-ASCII name fails and is left unchanged.
        /// </summary>
        static bool _isTokenGetVariable(Token tok, out string out_variable_name)
        {
            var match = Regex.Match(tok.Text, "^[$]([A-Za-z0-9_]+)$", RegexOptions.Singleline);
            if (match.Success)
            {
                out_variable_name = match.Groups[1].Value;
                return true;
            }
            out_variable_name = null;
            return false;
        }

        static ImmutableArray<Token> _detectVariables(ImmutableArray<Token> tokens)
        {
            List<Token> list = new List<Token>();
            foreach (Token token in tokens)
            {
                if (_isTokenGetVariable(token, out string name))
                {
                    list.Add(new Token("GETVARIABLE"));
                    list.Add(new Token("("));
                    list.Add(new Token(name));
                    list.Add(new Token(")"));
                }
                else
                {
                    list.Add(token);
                }
            }
            return list.ToImmutableArray();
        }

        /// <summary>
        /// Runs after comment detection, because // comments need the newline tokens to close.
        /// String tokens are kept even when blank, so " " and empty strings survive.
        /// </summary>
        static ImmutableArray<Token> _removeWhitespaces(ImmutableArray<Token> tokens)
        {
            List<Token> list = new List<Token>();

            foreach (Token token in tokens)
            {
                if(token.Type == TypeOfToken.String || !string.IsNullOrWhiteSpace(token.Text))
                {
                    list.Add(token);
                }
            }
            return list.ToImmutableArray();
        }

        /// <summary>
        /// Rewrites block keywords into braces: then and do open a block, else closes one block and
        /// opens the next, and done closes the block and the call. A ')' just before then or do is
        /// removed so the call stays open around its blocks: IF ( c ) then A else B done becomes IF
        /// ( c { A } { B } ). Only exact lowercase, non-String tokens are matched.
        /// </summary>
        static ImmutableArray<Token> _detectConditionalBlocks(ImmutableArray<Token> tokens)
        {
            List<Token> list = new List<Token>();
            foreach (Token token in tokens)
            {
                if(token.Type != TypeOfToken.String)
                {
                    if(token.Text == "do")
                    {
                        if(list.Count > 0)
                        {
                            if(list.Last().Text == ")")
                            {
                                list.RemoveAt(list.Count - 1); // remove function call      LOOP(TRUE    do >      IF(10 then >     ELSE(
                            }
                        }
                        list.Add(new Token("{"));
                    }
                    else if(token.Text == "done")
                    {
                        list.Add(new Token("}"));
                        list.Add(new Token(")"));
                    }
                    else if(token.Text == "then")
                    {
                        if (list.Count > 0)
                        {
                            if (list.Last().Text == ")")
                            {
                                list.RemoveAt(list.Count - 1); // remove function call      LOOP(TRUE    do >      IF(10 then >     ELSE(
                            }
                        }
                        list.Add(new Token("{"));
                    }
                    else if (token.Text == "else")
                    {
                        list.Add(new Token("}"));
                        list.Add(new Token("{"));
                    }
                    else
                    {
                        list.Add(token);
                    }
                }
                else
                {
                    list.Add(token);
                }
            }
            return list.ToImmutableArray();
        }

        static ImmutableArray<Token> _preProcessTokens(ImmutableArray<Token> tokens)
        {
            tokens = _detectStrings(tokens);
            tokens = _detectComments(tokens);
            tokens = _detectVariables(tokens);
            tokens = _removeWhitespaces(tokens);
            tokens = _detectConditionalBlocks(tokens);
            return tokens;
        }

        public static ImmutableArray<Token> Tokenize(string code)
        {
            return _preProcessTokens(_tokenize(code));
        }
        #endregion
    }
}
