/*
 * Passes two spellings, INVOKEMAINTHREAD and MAINTHREADINVOKE, to the base class. Both produce the
 * same MainThreadInvokeExpression type, which receives whichever operator string was given.
 */
namespace ALVITIA.Expressions {
    public sealed class MainThreadInvokeExpressionService : BaseExpressionService {

        #region Life and Death

        public MainThreadInvokeExpressionService() : base(new string[] { "INVOKEMAINTHREAD", "MAINTHREADINVOKE" }) {
        }

        #endregion

        #region BaseExpressionService

        public override BaseExpression CreateExpression(string @operator, ExpressionSource source) {
            return new MainThreadInvokeExpression(@operator, source);
        }

        #endregion

    }
}
