/*
 * Turns an operator name and its parameters into an expression node, using the expression services
 * registered on a Wrapper. The service list is cached by wrapper id and registered-assembly count.
 * The service for each operator is cached by assembly count and name, so registering another
 * assembly rebuilds both. When no service matches, the node becomes a CALLFUNCTION call of that
 * name.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Collections.Immutable;
using ALVITIA;
using ALVITIA.Standard;

namespace ALVITIA.Expressions
{
	public static class OperatorExtensions
	{
		public static ImmutableArray<BaseExpressionService> GetExpressionServices(this Wrapper wrapper)
		{
			return _cache_expression_services.Get(wrapper,
				() => (wrapper.Id, wrapper.GetRegisteredAssembliesCount()),
				() => wrapper.GetMultiple(t => typeof(BaseExpressionService).IsAssignableFrom(t)).OfType<BaseExpressionService>().ToImmutableArray()
			);
		}
		private static readonly SingleValueConcurrentCache<(WrapperIdentifier id, int n_assemblies), ImmutableArray<BaseExpressionService>> _cache_expression_services = new SingleValueConcurrentCache<(WrapperIdentifier id, int n_assemblies), ImmutableArray<BaseExpressionService>>();

		public static BaseExpressionService GetExpressionService(Wrapper wrapper, string @operator)
		{
			@operator = @operator?.ToUpper() ?? string.Empty;
			return _cache_expression_service_of_operator.Get(wrapper,
				(wrapper.GetRegisteredAssembliesCount(), @operator),
				() =>
				{
					foreach(var expression_service in GetExpressionServices(wrapper))
					{
						// Services are tried in the order GetExpressionServices returns them, and
						// the first one listing the name wins.
						if(expression_service.MatchingOperators.Contains(@operator))
						{
							return expression_service;
						}
					}
					return null;
				}
			);
		}
		private static readonly AtomicCache<(int n_assemblies, string @operator), BaseExpressionService> _cache_expression_service_of_operator = AtomicCache.Create<(int n_assemblies, string @operator), BaseExpressionService>();

		public static IExpression CreateExpression(this Wrapper wrapper, string @operator, ImmutableArray<(int param_index, object param_value)> parameters, ExpressionSource source)
		{
			@operator = @operator?.ToUpper() ?? string.Empty;
			// For example, "array_add" becomes "ARRAYADD" and resolves to the ArrayAdd service; an
			// empty or underscore-only name falls back to ";".
			var trimmed_operator = @operator.Replace("_", "");
			if(string.IsNullOrEmpty(trimmed_operator))
			{
				trimmed_operator = ";";
			}

			// find an appropriate service / factory
			var expression_service = GetExpressionService(wrapper, trimmed_operator);

			// can use service?
			if(expression_service != null)
			{
				var expr_from_service = expression_service.CreateExpression(trimmed_operator, source);

				// service worked?
				if(expr_from_service != null)
				{
					// set parameters
					foreach(var (para_idx, para_val) in parameters)
					{
						expr_from_service.SetParamValue(para_idx, para_val);
					}

					return expr_from_service;
				}
			}

			// fallback to pure function call
			{
				// A missing service or a null result from it lands here. The untrimmed name is
				// lowercased: "my_func" with parameters (0,a),(1,b) gives param 0 "my_func", param
				// 1 a and param 2 b.
				var expr_as_func = new CallFunctionExpression("CALLFUNCTION", source);
				expr_as_func.SetParamValue(0, @operator.ToLower());
				foreach(var (para_idx, para_val) in parameters)
				{
					expr_as_func.SetParamValue(1 + para_idx, para_val);
				}
				return expr_as_func;
			}
		}
	}
}
