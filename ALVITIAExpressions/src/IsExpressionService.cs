namespace ALVITIA.Expressions
{
	/// <summary>
	/// IS and INSTANCEOF are synonyms here, both producing an IsExpression that keeps the keyword
	/// actually used.
	/// </summary>
	public sealed class IsExpressionService : BaseExpressionService
	{
		#region Constructor -

		/// <summary>
		/// Initializes a new instance of the IsExpressionService class with the default service name.
		/// </summary>
		public IsExpressionService() :
			base(new[] { "IS", "INSTANCEOF" })
		{
		}

		#endregion
		#region Public Overridden Methods -

		public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
		{
			return new IsExpression(@operator, source);
		}

		#endregion
	}
}
