using ALVITIA.Expressions.i18n;
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Text;

namespace ALVITIA.Expressions.Reflection
{
    /// <summary>
    /// Describes a type name as it appears in an expression (e.g. "ALVITIA::Expressions::Reflection::Expression&lt;Foo,Bar&gt;").
    /// </summary>
    public sealed class ParsedTypeName
    {
        /// <summary>
        /// The fully qualified name of this type (e.g. "ALVITIA::Expressions::Reflection::Expression").
        /// </summary>
        public readonly string Name;

        /// <summary>
        /// Parameters to this type (e.g. "Foo" and "Bar" for "ALVITIA::Expressions::Reflection::Expression&lt;Foo,Bar&gt;"),
        /// matching a generic type.
        /// </summary>
        public readonly ImmutableArray<ParsedTypeName> Parameters;

        /// <summary>
        /// Constructs a new instance with the specified name and parameters.
        /// </summary>
        public ParsedTypeName(string name, ImmutableArray<ParsedTypeName> parameters)
        {
            Name = name;
            Parameters = parameters;
        }

        /// <summary>
        /// Returns the expected CLR type name for a generic type definition
        /// (e.g. "System.Func`2" for System.Func&lt;Int, String&gt;).
        /// </summary>
        public string GetClrGenericTypeDefinitionName()
        {
            if (Parameters.Length == 0)
                return Name;
            return Name + "`" + Parameters.Length.ToString();
        }

        /// <summary>
        /// Returns the expected CLR type name for a generic type definition
        /// (e.g. "System.Func`2[System.Int32,System.String]" for System.Func&lt;Int, String&gt;).
        /// </summary>
        public string GetClrGenericTypeFullName()
        {
            if (Parameters.Length == 0)
                return Name;
            // Nested arguments recurse, e.g. Func<List<int>,string> becomes
            // "Func`2[List`1[int],string]".
            return Name + "`" + Parameters.Length.ToString() + "[" + Parameters.Select(p => p.GetClrGenericTypeFullName()).Join(",") + "]";
        }

        /// <summary>
        /// Returns the expected CLR type name for a generic type definition
        /// (e.g. "System.Func&lt;Int, String&gt;" for System.Func&lt;Int, String&gt;).
        /// </summary>
        public string ToPreferredName()
        {
            if (Parameters.Length == 0)
                return Name;
            // Arguments use the CLR form, so nested generics show a backtick inside the angle
            // brackets.
            return Name + "<" + Parameters.Select(p => p.GetClrGenericTypeFullName()).Join(",") + ">";
        }

        public static string FormatNamespaceSeparator(string input)
        {
            // Null becomes empty, so a global-namespace type gets an empty namespace.
            input = (input ?? string.Empty).Replace(".", "::");
            return input;
        }

        public static ParsedTypeName Parse(string input)
        {
            var i = 0;
            return Parse(input, ref i);
        }

        // Recursive parser.
        public static ParsedTypeName Parse(string input, ref int i)
        {
            // Runs on every recursive call; text already converted has no dots left, so a second
            // pass changes nothing.
            input = FormatNamespaceSeparator(input);
            var parameters = ImmutableArray<ParsedTypeName>.Empty;
            var sb = new StringBuilder();
            while (i < input.Length)
            {
                var c = input[i];
                if (c == '<')
                {
                    // Reads comma-separated arguments. Each nested call stops at ',' or '>' without
                    // consuming it, i++ steps past the '<' or ',', and the closing '>' is consumed here.
                    do
                    {
                        i++;
                        var p = Parse(input, ref i);
                        parameters = parameters.Add(p);
                        if (i >= input.Length)
                            break;
                    } while (input[i] == ',');
                    if (i < input.Length)
                        i++;
                }
                else if (c == '>')
                {
                    // Left unconsumed so the enclosing argument list closes on it.
                    break;
                }
                else if (c == ',')
                {
                    // Left unconsumed so the caller's loop sees the comma and parses the next
                    // argument.
                    break;
                }
                else
                {
                    i++;
                    sb.Append(c);
                }
            }
            var name = sb.ToString();
            return new ParsedTypeName(name, parameters);
        }
    }
}
