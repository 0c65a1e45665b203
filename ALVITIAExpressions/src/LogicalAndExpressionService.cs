/*
 * Gives the base class the single operator "&&" and answers each CreateExpression call with a new
 * LogicalAndExpression built from the given operator and source.
 */
namespace ALVITIA.Expressions {
    public sealed class LogicalAndExpressionService : BaseExpressionService {

        #region Life and Death

        public LogicalAndExpressionService() : base(new string[] { "&&" }) {
        }

        #endregion

        #region BaseExpressionService

        public override BaseExpression CreateExpression(string @operator, ExpressionSource source) {
            return new LogicalAndExpression(@operator, source);
        }

        #endregion

    }
}
