/*
 * Tests whether an evaluated object exposes a named field or property, trying several spellings of
 * the name.
 */
namespace ALVITIA.Expressions
{
	using System.Threading.Tasks;
    using ALVITIA.Expressions.AutoCompletition;
    using static ALVITIA.Expressions.ExpressionCompiler;
    using static ALVITIA.Expressions.ExpressionInterpreter;

	/// <summary>
	/// Evaluates to true if the given object has the given field/property.
	/// </summary>
#pragma warning disable 612, 618
	public sealed class HasFieldExpression : BaseExpression
#pragma warning restore 612, 618
    {
		public HasFieldExpression (string @operator, ExpressionSource source) : base (@operator, source)
		{
		}
		protected override async Task<object> _executeAsync(Interpreter interpreter)
		{
			IExpressionContext context = interpreter.Context;
			IExpression expression = interpreter.Expression;

			object prop_obj = await interpreter.evaluate_param_async (0);
			string prop_name = ExpressionHelper.ToString (await interpreter.evaluate_param_async (1));

			// Each candidate spelling is tried in order, and the first readable one returns true.
			// The value read is discarded. If no candidate can be read, including when there are
			// none, the result is false.
			var prop_name_possibilities = ExpressionHelper.GetPropertyNamePossibilities(prop_obj, prop_name);
			foreach (var prop_name_possibility in prop_name_possibilities)
			{
				if (ExpressionHelper.TryGetPropertyValue(prop_obj, prop_name_possibility, out object val))
				{
					return true;
				}				
			}

			return false;
		}
	}
}
