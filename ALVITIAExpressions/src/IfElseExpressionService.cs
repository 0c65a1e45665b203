using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ALVITIA.Expressions
{
	/// <summary>
	/// Maps the keywords IFELSE, IF and ?: to one expression type, so all three spellings build the
	/// same node.
	/// </summary>
	public sealed class IfElseExpressionService : BaseExpressionService
	{
		#region Constructor -

		/// <summary>
		/// Initializes a new instance of the IfElseExpressionService class with the default service name.
		/// </summary>
		public IfElseExpressionService() :
			base(new[] { "IFELSE", "IF", "?:" })
		{
		}

		#endregion
		#region Public Overridden Methods -

		public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
		{
			return new IfElseExpression(@operator, source);
		}

		#endregion
	}
}
