namespace ALVITIA.Expressions
{
    /// <summary>
    /// A function declaration; the context keeps it by name and runs it through the expression
    /// that GetExecuteExpression builds.
    /// </summary>
    public interface ISetFunctionExpression : IBaseFunctionExpression
    {
        IExecuteFunctionExpression GetExecuteExpression();
    }
}
