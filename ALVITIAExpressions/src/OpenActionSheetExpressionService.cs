/*
 * Creates an OpenActionSheetExpression for its one keyword given to the base; any operator passed
 * in gets this same type.
 */
namespace ALVITIA.Expressions
{
	public sealed class OpenActionSheetExpressionService : BaseExpressionService
	{
		public OpenActionSheetExpressionService() : base(new string[]
		{
			"OPENACTIONSHEET"
		})
		{
		}
		public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
		{
			return new OpenActionSheetExpression(@operator, source);
		}
	}
}
