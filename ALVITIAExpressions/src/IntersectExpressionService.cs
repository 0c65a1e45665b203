namespace ALVITIA.Expressions
{
	/// <summary>
	/// INTERSECT and INTERSECTS share this service, unlike INTERSECTION, which is registered by a
	/// separate service and expression type.
	/// </summary>
	public sealed class IntersectExpressionService : BaseExpressionService
	{
		#region Constructor -

		/// <summary>
		/// Initializes a new instance of the IntersectExpressionService class with the default service name.
		/// </summary>
		public IntersectExpressionService() :
			base(new[] { "INTERSECT", "INTERSECTS" })
		{
		}

		#endregion
		#region Public Overridden Methods -

		public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
		{
			return new IntersectExpression(@operator, source);
		}

		#endregion
	}
}
