/*
 * Hashes the string form of its first parameter with the cryptography service from the context's
 * wrapper, choosing the algorithm by the operator name.
 */
namespace ALVITIA.Expressions
{
	using System.Threading.Tasks;
	using ALVITIA.Expressions.AutoCompletition;
	using static ALVITIA.Expressions.ExpressionCompiler;
	using static ALVITIA.Expressions.ExpressionInterpreter;
#pragma warning disable 612, 618
	using ALVITIA.Expressions.Legacy;
#pragma warning restore 612, 618

	/// <summary>
	/// Hashes the given data somehow.
	/// </summary>
	public sealed class HashExpression : BaseExpression
	{
		public HashExpression (string @operator, ExpressionSource source) : base (@operator, source)
		{
		}
		protected override async Task<object> _executeAsync(Interpreter interpreter)
		{
			IExpressionContext context = interpreter.Context;
			IExpression expression = interpreter.Expression;

			string before_hashing = ExpressionHelper.ToString (await interpreter.evaluate_param_async (0));
			string after_hashing = "";
			// SHA256 is the only operator handled here. For any other operator, the empty string
			// set above is returned.
			if (Operator == "SHA256") {
				after_hashing = context.Wrapper.Get<ALVITIA.Crypto.ICryptographyService> ().SHA256 (before_hashing);
			} 
			return after_hashing;
		}
	}
}
