/*
 * Passes thirteen NATIVE-prefixed operator names to the base class, covering type lookup, field
 * and property get/set, method listing and calls, construction, and enum conversion.
 */
namespace ALVITIA.Expressions {
    public sealed class NativeExpressionService : BaseExpressionService {

        #region Life and Death

        public NativeExpressionService() : base(new string[] { "NATIVETYPE", "NATIVETYPENAME", "NATIVEFINDTYPE",
            "NATIVETYPEPROPERTIES", "NATIVETYPEFIELDS",
            "NATIVESETFIELD", "NATIVESETPROPERTY", "NATIVEGETFIELD", "NATIVEGETPROPERTY",
            "NATIVETYPEMETHODS", "NATIVECALLMETHOD",
            "NATIVENEW", "NATIVETOENUM" }) {
        }

        #endregion

        #region BaseExpressionService

        /// <summary>
        /// All thirteen names share this one factory and one NativeExpression type. The operator
        /// string is passed through unchanged.
        /// </summary>
        public override BaseExpression CreateExpression(string @operator, ExpressionSource source) {
            return new NativeExpression(@operator, source);
        }

        #endregion

    }
}
