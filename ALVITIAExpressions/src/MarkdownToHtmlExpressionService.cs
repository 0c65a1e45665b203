/*
 * Gives the base class the single operator MARKDOWNTOHTML and answers each CreateExpression call
 * with a new MarkdownToHtmlExpression built from the given operator and source.
 */
namespace ALVITIA.Expressions {
    public sealed class MarkdownToHtmlExpressionService : BaseExpressionService {

        #region Life and Death

        public MarkdownToHtmlExpressionService() : base(new string[] { "MARKDOWNTOHTML" }) {
        }

        #endregion

        #region BaseExpressionService

        public override BaseExpression CreateExpression(string @operator, ExpressionSource source) {
            return new MarkdownToHtmlExpression(@operator, source);
        }

        #endregion

    }
}
