/*
 * Passes three LOG-prefixed operator names to the base class and builds a LoggingExpression for
 * any of them, handing the operator string and source through unchanged.
 */
namespace ALVITIA.Expressions {
    public sealed class LoggingExpressionService : BaseExpressionService {

        #region Life and Death

        public LoggingExpressionService() : base(new string[] { "LOGDEBUG", "LOGWARNING", "LOGERROR" }) {
        }

        #endregion

        #region BaseExpressionService

        public override BaseExpression CreateExpression(string @operator, ExpressionSource source) {
            return new LoggingExpression(@operator, source);
        }

        #endregion

    }
}
