/*
 * Buffers function, test and hook declarations in three lists, in arrival order, without acting on
 * them. PushInto later replays them into another collector: all functions first, then tests, then
 * hooks.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ALVITIA;

namespace ALVITIA.Expressions
{
	public sealed class IndependentExpressionDeclarationCollector : IExpressionDeclarationCollector
	{
		private readonly IExpressionContext _context;
		private readonly List<ISetFunctionExpression> _functions = new List<ISetFunctionExpression>();
		private readonly List<ITestExpression> _tests = new List<ITestExpression>();
		/// <summary>
		/// Hooks stay as delegates that have not run, so their config is evaluated only by whoever
		/// finally invokes them.
		/// </summary>
		private readonly List<Func<Task<ExpressionHook>>> _hook_funcs = new List<Func<Task<ExpressionHook>>>();

		public IndependentExpressionDeclarationCollector(IExpressionContext context)
		{
			this._context = context;
		}

		public IExpressionContext Context { get { return _context; } }

		public void AddFunction(ISetFunctionExpression expression)
		{
			_functions.Add(expression);
		}
		public void AddTest(ITestExpression expression)
		{
			_tests.Add(expression);
		}
		public void AddHook(Func<Task<ExpressionHook>> hook_func)
		{
			_hook_funcs.Add(hook_func);
		}


		/// <summary>
		/// The buffered lists are not cleared, so pushing twice adds every declaration twice to the
		/// target.
		/// </summary>
		public void PushInto(IExpressionDeclarationCollector other_collector)
		{
			foreach(var function_expression in _functions)
			{
				Log.Debug($"Push function: {function_expression.GetFunctionName()}: {function_expression}");
				other_collector.AddFunction(function_expression);
			}
			foreach(var test_expression in _tests)
			{
				Log.Debug($"Push test: {test_expression}");
				other_collector.AddTest(test_expression);
			}
			foreach(var hook_func in _hook_funcs)
			{
				Log.Debug($"Push hook: {hook_func}");
				other_collector.AddHook(hook_func);
			}
		}
	}
}
