/*
 * Builds the expression object for each of the four operator names this service registers, sending
 * two of them to one shared lambda type.
 */
namespace ALVITIA.Expressions
{
	public sealed class LambdaExpressionService : BaseExpressionService
	{
		#region Constructor -

		/// <summary>
		/// Initializes a new instance of the LambdaExpressionService class with the default service name.
		/// </summary>
		public LambdaExpressionService() :
			base(new[] { "LAMBDA", "ISLAMBDA", "CALLLAMBDA", "SQL" })
		{
		}

		#endregion
		#region Public Overridden Methods -

		public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
		{
			// Matching is exact and case-sensitive, so any name added to the constructor's array
			// also needs a case here, or it reaches the throwing default.
			switch (@operator)
			{
				case "CALLLAMBDA":
					return new CallLambdaExpression(@operator, source);
				case "ISLAMBDA":
					return new IsLambdaExpression(@operator, source);
				case "LAMBDA":
				case "SQL":
					return new LambdaExpression(@operator, source);
				default:
					throw new ExpressionException("Bug: invalid lambda expressin operator.");
			}
		}

		#endregion
	}
}
