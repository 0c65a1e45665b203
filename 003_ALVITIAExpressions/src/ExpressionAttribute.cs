namespace ALVITIA.Expressions
{
    /// <summary>
    /// Names the operator an expression class implements, with its other spellings; the class's
    /// expression service registers the same names.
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
    }
}
