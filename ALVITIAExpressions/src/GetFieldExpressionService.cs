/*
 * Gives the base class six operator names, both symbols and words, and passes whichever operator
 * it receives, with its source, to a new GetFieldExpression.
 */
namespace ALVITIA.Expressions
{
    public sealed class GetFieldExpressionService : BaseExpressionService
    {
        public GetFieldExpressionService() : base(".", "->", "?.", "?->", "GETFIELD", "GETPROPERTY")
        {
        }
        public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
        {
            return new GetFieldExpression(@operator, source);
        }
    }
}
