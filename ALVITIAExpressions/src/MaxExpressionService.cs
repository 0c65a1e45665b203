/*
 * Gives the base class the single operator MAX and answers each CreateExpression call with a new
 * MaxExpression built from the operator and source.
 */
namespace ALVITIA.Expressions {
    public sealed class MaxExpressionService : BaseExpressionService {

        #region Life and Death

        public MaxExpressionService() : base(new string[] { "MAX" }) {
        }

        #endregion

        #region BaseExpressionService

        public override BaseExpression CreateExpression(string @operator, ExpressionSource source) {
            return new MaxExpression(@operator, source);
        }

        #endregion

    }
}
