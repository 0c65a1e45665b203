namespace ALVITIA.Expressions
{
	/// <summary>
	/// Handles only the IN keyword; each call returns a new InExpression built from the given
	/// operator and source.
	/// </summary>
	public sealed class InExpressionService : BaseExpressionService
	{
		#region Constructor -

		/// <summary>
		/// Initializes a new instance of the InExpressionService class with the default service name.
		/// </summary>
		public InExpressionService() :
			base(new[] { "IN" })
		{
		}

		#endregion
		#region Public Overridden Methods -

		public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
		{
			return new InExpression(@operator, source);
		}

		#endregion
	}
}
