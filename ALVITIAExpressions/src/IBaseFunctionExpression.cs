namespace ALVITIA.Expressions
{
    /// <summary>
    /// An expression laid out as a function: the first parameter is the name, the last the body,
    /// those between name the call parameters (see FunctionExpressionExtensions).
    /// </summary>
    public interface IBaseFunctionExpression : IExpression
    {
    }
}
