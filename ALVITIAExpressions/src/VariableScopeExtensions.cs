namespace ALVITIA.Expressions
{
    public static class VariableScopeExtensions
    {
        /// <summary>
        /// The scope of the given name (any case); an empty or unknown name gives DEFAULT, so the
        /// context resolves the scope itself.
        /// </summary>
        public static VariableScope ToVariableScope(this string scope)
        {
            return Enum.TryParse(scope?.Trim(), true, out VariableScope ret) ? ret : VariableScope.DEFAULT;
        }
    }
}
