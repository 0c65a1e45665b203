namespace ALVITIA.Expressions
{
    /// <summary>
    /// A function kept as a hidden variable of a context.
    /// </summary>
    public delegate Task<object> VariableFunction(IExpressionContext context);
}
