/*
 * Picks a System.Math function or constant by the operator name and applies it to the parameters
 * after converting them to double. Most functions take one parameter, POW takes two, and E and PI
 * ignore them.
 */
using System;
using System.Threading.Tasks;

namespace ALVITIA.Expressions
{
	public sealed class MathUnaryExpression : BaseExpression
	{
		public MathUnaryExpression(string @operator, ExpressionSource source)
			: base(@operator, source)
		{
		}

		protected override async Task<object> _executeAsync(ExpressionInterpreter.Interpreter interpreter)
		{
			var context = interpreter.Context;
			var expression = interpreter.Expression;

			// This runs before the switch for every operator, so even E and PI evaluate the first
			// parameter once before returning their constant.
			var _ = await interpreter.evaluate_param_async(0);
			var op = Operator;
			switch (op)
			{
				case "E": return Math.E;
				case "PI": return Math.PI;
				// Parameter 0 is the base and parameter 1 the exponent, so 2 and 10 give 1024.0.
				case "POW": return Math.Pow(ExpressionHelper.ToDouble(await interpreter.evaluate_param_async(0)), ExpressionHelper.ToDouble(await interpreter.evaluate_param_async(1)));
				case "SQRT": return Math.Sqrt(ExpressionHelper.ToDouble(await interpreter.evaluate_param_async(0)));
				// LOG is the natural logarithm: an input of 0 gives negative infinity and a
				// negative input gives NaN, following Math.Log.
				case "LOG": return Math.Log(ExpressionHelper.ToDouble(await interpreter.evaluate_param_async(0)));
				case "LOG10": return Math.Log10(ExpressionHelper.ToDouble(await interpreter.evaluate_param_async(0)));
				// LOG2 is built from the two-argument Math.Log, so an input of 8 gives 3.0,
				// possibly off in the last bits.
				case "LOG2": return Math.Log(ExpressionHelper.ToDouble(await interpreter.evaluate_param_async(0)), 2);
				case "FLOOR": return Math.Floor(ExpressionHelper.ToDouble(await interpreter.evaluate_param_async(0)));
				case "CEIL": return Math.Ceiling(ExpressionHelper.ToDouble(await interpreter.evaluate_param_async(0)));
				case "SIN": return Math.Sin(ExpressionHelper.ToDouble(await interpreter.evaluate_param_async(0)));
				case "COS": return Math.Cos(ExpressionHelper.ToDouble(await interpreter.evaluate_param_async(0)));
				case "TAN": return Math.Tan(ExpressionHelper.ToDouble(await interpreter.evaluate_param_async(0)));
				case "SINH": return Math.Sinh(ExpressionHelper.ToDouble(await interpreter.evaluate_param_async(0)));
				case "COSH": return Math.Cosh(ExpressionHelper.ToDouble(await interpreter.evaluate_param_async(0)));
				case "TANH": return Math.Tanh(ExpressionHelper.ToDouble(await interpreter.evaluate_param_async(0)));
				case "ASIN": return Math.Asin(ExpressionHelper.ToDouble(await interpreter.evaluate_param_async(0)));
				case "ACOS": return Math.Acos(ExpressionHelper.ToDouble(await interpreter.evaluate_param_async(0)));
				case "ATAN": return Math.Atan(ExpressionHelper.ToDouble(await interpreter.evaluate_param_async(0)));
			}

			// An operator name not listed above yields null rather than an error.
			return null;
		}
	}
}
