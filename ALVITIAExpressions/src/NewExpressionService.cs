/*
 * Creates a distinct expression type for each of the two keywords given to the base, choosing by
 * exact string match.
 */
namespace ALVITIA.Expressions
{
	public sealed class NewExpressionService : BaseExpressionService
	{
		public NewExpressionService() : base(new string[]
		{
			"NEW",
			"NEWMODEL"
		})
		{
		}
		public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
		{
			string op = @operator;
			BaseExpression result;
			if (op == "NEW")
			{
				result = new NewExpression(@operator, source);
			}
			else
			{
				if (!(op == "NEWMODEL"))
				{
					// Any other string, even one differing only in letter case, yields null.
					result = null;
				}
				else
				{
					result = new NewModelExpression(@operator, source);
				}
			}
			return result;
		}
	}
}
