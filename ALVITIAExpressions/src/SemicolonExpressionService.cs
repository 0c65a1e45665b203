/*
 * Binds the semicolon symbol, rather than a word, to a factory producing SemicolonExpression
 * instances.
 */
namespace ALVITIA.Expressions
{
    public sealed class SemicolonExpressionService : BaseExpressionService
    {
        public SemicolonExpressionService()
          : base(new string[] { ";" })
        {
        }

        public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
        {
            // Each call builds a fresh instance from the given operator and source.
            return new SemicolonExpression(@operator, source);
        }
    }
}
