/*
 * Gives the base class the single operator "||" and answers each CreateExpression call with a new
 * LogicalOrExpression built from the given operator and source.
 */
namespace ALVITIA.Expressions {
    public sealed class LogicalOrExpressionService : BaseExpressionService {

        #region Life and Death

        public LogicalOrExpressionService() : base(new string[] { "||" }) {
        }

        #endregion

        #region BaseExpressionService

        public override BaseExpression CreateExpression(string @operator, ExpressionSource source) {
            return new LogicalOrExpression(@operator, source);
        }

        #endregion

    }
}
