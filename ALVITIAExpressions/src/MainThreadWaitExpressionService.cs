/*
 * Passes two spellings, MAINTHREADWAIT and WAITMAINTHREAD, to the base class. Each produces a
 * MainThreadWaitExpression that receives the operator string and source unchanged.
 */
namespace ALVITIA.Expressions {
    public sealed class MainThreadWaitExpressionService : BaseExpressionService {

        #region Life and Death

        public MainThreadWaitExpressionService() : base(new string[] { "MAINTHREADWAIT", "WAITMAINTHREAD" }) {
        }

        #endregion

        #region BaseExpressionService

        public override BaseExpression CreateExpression(string @operator, ExpressionSource source) {
            return new MainThreadWaitExpression(@operator, source);
        }

        #endregion

    }
}
