/*
 * Gives the base class the single operator "*" and answers each CreateExpression call with a new
 * MultiplyExpression built from the given operator and source.
 */
namespace ALVITIA.Expressions {
    public sealed class MultiplyExpressionService : BaseExpressionService {

        #region Life and Death

        public MultiplyExpressionService() : base(new string[] { "*" }) {
        }

        #endregion

        #region BaseExpressionService

        public override BaseExpression CreateExpression(string @operator, ExpressionSource source) {
            return new MultiplyExpression(@operator, source);
        }

        #endregion

    }
}
