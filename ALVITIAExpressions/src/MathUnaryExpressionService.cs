/*
 * Passes eighteen operator names, from E and PI through the trigonometric and hyperbolic names, to
 * the base class.
 */
namespace ALVITIA.Expressions {
    public sealed class MathUnaryExpressionService : BaseExpressionService {

        #region Life and Death

        public MathUnaryExpressionService() : base(new string[] { "E", "PI",
            "POW", "SQRT", "LOG", "LOG10", "LOG2",
            "FLOOR", "CEIL",
            "SIN", "COS", "TAN",
            "SINH", "COSH", "TANH",
            "ASIN", "ACOS", "ATAN" }) {
        }

        #endregion

        #region BaseExpressionService

        /// <summary>
        /// Every name yields the same MathUnaryExpression type. The operator string is passed
        /// through, so this factory does no per-name branching.
        /// </summary>
        public override BaseExpression CreateExpression(string @operator, ExpressionSource source) {
            return new MathUnaryExpression(@operator, source);
        }

        #endregion

    }
}
