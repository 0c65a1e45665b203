/*
 * Turns source text into expression objects. Parse removes a leading comment line, replaces empty
 * input with a fixed boolean call, and decodes a few HTML entities. It then tokenizes the text,
 * builds a parse tree and converts that tree with _makeExpression. Call nodes become expressions
 * created through the context's wrapper after their children are converted, and token nodes become
 * literal values. Every created expression is passed to the options' callback and to a declaration
 * collector taken from the options, or failing that from the context. _withPrefixComment prepends
 * a header to generated code, and _withoutPrefixComment removes a first line that starts with
 * "//".
 */
using ALVITIA.Standard;
using System.Collections.Immutable;
using System.Linq;

using Parser = ALVITIA.Expressions.Parser;

namespace ALVITIA.Expressions
{
    public static class ExpressionParser
    {
        public static bool IsNotEmpty(this string code, out string out_code)
        {
            // Null and whitespace-only input give false with a null out_code. Anything else gives
            // true with the trimmed text.
            var tmp = code?.Trim();
            if (!string.IsNullOrEmpty(tmp))
            {
                out_code = tmp;
                return true;
            }

            out_code = null;
            return false;
        }

        public static IExpression Parse(this IExpressionContext context, string code, ExpressionParserOptions options = default)
        {
            code = _withoutPrefixComment(code) ?? string.Empty;
            if(string.IsNullOrEmpty(code))
            {
                // Empty or comment-only input parses as a call to TOBOOL on an empty string
                // literal instead of failing.
                code = "TOBOOL(\"\")";
            }

            // Decodes a fixed set of HTML entities. &amp; is decoded after &quot;, so "&amp;quot;"
            // becomes "&quot;" and not a quote character.
            code = code.Replace("&quot;", "\"");
            code = code.Replace("&euro;", "€");
            code = code.Replace("&amp;", "&");
            code = code.Replace("&lt;", "<");
            code = code.Replace("&gt;", ">");
            code = code.Replace("&circ;", "^");
            code = code.Replace("&tilde;", "~");

            // The top tree node must produce an IExpression. For code that is a single token,
            // _makeExpression returns ToActualValue's result, and this cast throws if that result
            // is not an expression.
            return (IExpression)_makeExpression(Parser.TreeBuilder.BuildTree(Parser.Tokenizer.Tokenize(code)), context, options);
        }

        public static string _withPrefixComment(ExpressionTargetLanguage target, string code)
        {
            var ret = string.Empty;
            // Only PSEUDO_PHP, PSEUDO_CSHARP and PARSABLE get a header. Any other target returns
            // the code unchanged.
            if(target == ExpressionTargetLanguage.PSEUDO_PHP)
            {
                ret = "<?php\n// Pseudo Code (like PHP)\n\n";
            }
            else if (target == ExpressionTargetLanguage.PSEUDO_CSHARP)
            {
                ret = "// Pseudo Code (like C#)\n\n";
            }
            else if (target == ExpressionTargetLanguage.PARSABLE)
            {
                ret = "// Edit this source code\n\n";
            }

            return ret + code;
        }

        public static string _withoutPrefixComment(string code)
        {
            code = code?.Trim() ?? string.Empty;

            // Carriage returns are dropped so that CRLF text splits like LF. Only the first row is
            // tested: "// Edit this source code\n\nX(1)" becomes "X(1)" after the final trim,
            // while a first row of "<?php" is kept.
            var rows = code.Replace("\r", string.Empty).Split('\n').ToImmutableArray();
            if(rows.Length > 0 && rows[0].StartsWith("//"))
            {
                rows = rows.RemoveAt(0);
            }

            code = rows.Join("\n");
            code = code?.Trim() ?? string.Empty;

            return code;
        }

        // ---

        private static IExpression _createExpression(string @operator, ImmutableArray<object> parameters, IExpressionContext context, ExpressionParserOptions options)
        {
            // Operators are upper-cased, so "tobool" and "TOBOOL" create the same expression. A
            // null operator becomes the empty string.
            @operator = @operator?.ToUpper() ?? string.Empty;
            var source = new ExpressionSource()
            {
                CodeModules = options.SourceModules,
                CodeTableName = options.SourceTableName,
                CodeEntityId = options.SourceEntityId,
            };

            // Each converted child is paired with its position, so the i-th child becomes
            // parameter index i.
            var expression = context.Wrapper
                .CreateExpression(@operator, parameters.Select((p, i) => (i, p)).ToImmutableArray(), source);

            // The callback sees every created expression, nested ones included. Its Predicate
            // return value is ignored.
            options.HandleParsedExpressions?.Invoke(expression);

            // A collector in the options takes precedence. The context is used only when it
            // implements IExpressionDeclarationCollector.
            var collector = options.DeclarationCollector ?? context as IExpressionDeclarationCollector;
            if (collector != null)
            {
                collector.TryAdd(expression);
            }

            return expression;
        }

        private static object _makeExpression(Parser.TreeObject tree_obj, IExpressionContext context, ExpressionParserOptions options)
        {
            if (tree_obj is Parser.TreeCall tree_call)
            {
                var @operator = tree_call.Operator;
                var parameters = new System.Collections.Generic.List<object>();
                foreach (var child_tree_obj in tree_call.Children)
                {
                    // Children are converted depth-first before their parent is created, so the
                    // callback and collector see inner calls before outer ones.
                    parameters.Add(_makeExpression(child_tree_obj, context, options));
                }

                return _createExpression(@operator, parameters.ToImmutableArray(), context, options);
            }
            else if (tree_obj is Parser.TreeToken tree_token)
            {
                var token = tree_token.Token;
                return ExpressionHelper.ToActualValue(token.Text);
            }

            // Reached for a null node or any node kind other than a call or a token.
            throw new ExpressionException(
                $"Unknown tree node: {ExpressionHelper.FormatForDebugOutput(tree_obj, DebugOutputFormatStyle.DEFAULT)} ({tree_obj?.GetType()?.Name})"
            );
        }
    }

    public struct ExpressionParserOptions
    {
        public ImmutableArray<string> SourceModules { get; set; }
        public string SourceTableName { get; set; }
        public RowIdentifier SourceEntityId { get; set; }
        public System.Predicate<IExpression> HandleParsedExpressions { get; set; }

        public IExpressionDeclarationCollector DeclarationCollector { get; set; }
    }
}
