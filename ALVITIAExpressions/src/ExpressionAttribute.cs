using System.Collections.Immutable;
using System.Reflection;

namespace ALVITIA.Expressions
{
    /// <summary>
    /// Names the operator an expression class implements, with its other spellings; together with
    /// the names its service lists, these are the operators the service answers.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ExpressionAttribute : Attribute
    {
        public string Name { get; }
        public IReadOnlyList<string> Aliases { get; }

        public ExpressionAttribute(string name, string[] aliases = null)
        {
            Name = name;
            Aliases = aliases ?? Array.Empty<string>();
        }

        /// <summary>
        /// The service's operator names plus the names on the [Expression] attribute of the class
        /// it creates.
        /// </summary>
        public static ImmutableArray<string> AddOperatorNames(ImmutableArray<string> names, BaseExpressionService service)
        {
            var type = service.CreateExpression(names.FirstOrDefault() ?? string.Empty, new ExpressionSource())?.GetType();
            var attribute = type?.GetCustomAttribute<ExpressionAttribute>();
            if (attribute == null)
            {
                return names;
            }
            return names.Union(new[] { attribute.Name }.Concat(attribute.Aliases)).ToImmutableArray();
        }
    }
}
