/*
 * Registers GETUSERSBYID, whose service creates a GetUsersByIdExpression. Because that expression
 * adds no execution code, running it uses what it inherits from BaseExpression.
 */
namespace ALVITIA.Expressions
{
	using static ALVITIA.Expressions.ExpressionInterpreter;
	using Framework;
	using Logging;
	using Models;

	
	public sealed class GetUsersByIdExpressionService : BaseExpressionService
	{
		public GetUsersByIdExpressionService() : base("GETUSERSBYID")
		{
		}

		public override BaseExpression CreateExpression([NotNull] string @operator, [NotNull] ExpressionSource source)
		{
			// Both arguments go unchanged to the constructor, which forwards them to the base.
			return new GetUsersByIdExpression(@operator, source);
		}
	}

	/// <summary>
	/// Created by the GETUSERSBYID service. This class overrides nothing beyond its constructor.
	/// </summary>
	public sealed class GetUsersByIdExpression : BaseExpression
	{
		public GetUsersByIdExpression([NotNull] string @operator, [NotNull] ExpressionSource source) : base(@operator, source)
		{
		}
	}
}
