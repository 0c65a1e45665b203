namespace ALVITIA.Expressions
{
	/// <summary>
	/// Handles only JOIN; every call yields a new JoinExpression holding the operator text and
	/// source passed in.
	/// </summary>
	public sealed class JoinExpressionService : BaseExpressionService
	{
		#region Constructor -

		/// <summary>
		/// Initializes a new instance of the JoinExpressionService class with the default service name.
		/// </summary>
		public JoinExpressionService() :
			base(new[] { "JOIN" })
		{
		}

		#endregion
		#region Public Overridden Methods -

		public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
		{
			return new JoinExpression(@operator, source);
		}

		#endregion
	}
}
