/*
 * Gives the base class the single operator MIN and answers each CreateExpression call with a new
 * MinExpression built from the operator and source.
 */
namespace ALVITIA.Expressions {
    public sealed class MinExpressionService : BaseExpressionService {

        #region Life and Death

        public MinExpressionService() : base(new string[] { "MIN" }) {
        }

        #endregion

        #region BaseExpressionService

        public override BaseExpression CreateExpression(string @operator, ExpressionSource source) {
            return new MinExpression(@operator, source);
        }

        #endregion

    }
}
