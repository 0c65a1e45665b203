namespace ALVITIA.Expressions
{
    /// <summary>
    /// A running function or lambda call: the context pushes a function frame for it.
    /// </summary>
    public interface IExecuteFunctionExpression : IBaseFunctionExpression
    {
    }
}
