namespace ALVITIA.Expressions
{
	/// <summary>
	/// Handles only INTERSECTION; the shorter INTERSECT spellings go to IntersectExpressionService
	/// and build a different expression type.
	/// </summary>
	public sealed class IntersectionExpressionService : BaseExpressionService
	{
		#region Constructor -

		/// <summary>
		/// Initializes a new instance of the IntersectionExpressionService class with the default service name.
		/// </summary>
		public IntersectionExpressionService() :
			base(new[] { "INTERSECTION" })
		{
		}

		#endregion
		#region Public Overridden Methods -

		public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
		{
			return new IntersectionExpression(@operator, source);
		}

		#endregion
	}
}
