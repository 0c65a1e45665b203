/*
 * Builds an object of a type named at run time. The first parameter is resolved to types, and the
 * remaining parameters become constructor arguments. The static "constructor" method is then
 * called through the expression reflection layer. Each failure path logs an error and returns
 * null.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using static ALVITIA.Expressions.ExpressionInterpreter;
using ALVITIA.Expressions.Reflection;

namespace ALVITIA.Expressions
{
	public sealed class NewExpression : BaseExpression
	{
		public NewExpression(string @operator, ExpressionSource source)
			: base(@operator, source)
		{
		}

		async protected override Task<Object> _executeAsync (Interpreter interpreter)
		{
			var context = interpreter.Context;
			var expression = interpreter.Expression;
			var raw_desired_type = await interpreter.evaluate_param_async(0);
			// More than one type may come back, but only the first is used below. When none is
			// found, the null reflection type leads to the not-a-type-name error branch.
			var found_types = ExpressionHelper.ToType(context, raw_desired_type);
			var constructor_parameters = new List<Object>();
			// Starting at index 1 leaves out the type parameter, so only the real constructor
			// arguments are collected, in order.
			await interpreter.for_all_params_async((index, obj) => {
				constructor_parameters.Add(obj);
			}, 1);
			var type = ExpressionReflectionType.Get(found_types.FirstOrDefault());
			if (type != null) {
				// Constructors are found by the member name "constructor" on the type's static
				// side. This lets argument matching go through the same path as any other method
				// call.
				var (found, result) = await ExpressionHelper.TryCallMethodAsync(context, type.Static, (Identifier)"constructor", constructor_parameters.ToImmutableArray());
				if (found)
					return result;
				context.AddLog(LogLevel.ERROR, 0, $"Could not find a constructor of type '{type.TypePreferredName}': {System.Environment.StackTrace}");
			} else {
				context.AddLog(LogLevel.ERROR, 0, "First parameter of NEW (" + ExpressionHelper.FormatForDebugOutput(raw_desired_type, DebugOutputFormatStyle.DEFAULT) + ") is not a type name.");
			}
			return null;
		}
	}
}
