/*
 * Gives the base class the single operator "%" and answers each CreateExpression call with a new
 * ModuloExpression built from the given operator and source.
 */
namespace ALVITIA.Expressions {
    public sealed class ModuloExpressionService : BaseExpressionService {

        #region Life and Death

        public ModuloExpressionService() : base(new string[] { "%" }) {
        }

        #endregion

        #region BaseExpressionService

        public override BaseExpression CreateExpression(string @operator, ExpressionSource source) {
            return new ModuloExpression(@operator, source);
        }

        #endregion

    }
}
