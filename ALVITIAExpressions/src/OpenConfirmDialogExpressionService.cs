/*
 * Creates an OpenConfirmDialogExpression for its one keyword given to the base, passing operator
 * and source straight to its constructor.
 */
namespace ALVITIA.Expressions
{
	public sealed class OpenConfirmDialogExpressionService : BaseExpressionService
	{
		public OpenConfirmDialogExpressionService() : base(new string[]
		{
			"OPENCONFIRMDIALOG"
		})
		{
		}
		public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
		{
			return new OpenConfirmDialogExpression(@operator, source);
		}
	}
}
