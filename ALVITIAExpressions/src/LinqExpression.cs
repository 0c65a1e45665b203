/*
 * Evaluates data-manipulating operators (filtering, mapping, flattening, quantifiers, grouping,
 * ordering and positional access) over an ExpressionDictionary of key/value entries. Each branch
 * evaluates its operands through the interpreter, converts the first into a dictionary and, for
 * lambda operators, wraps every entry as a dictionary with "key" and "value" fields before passing
 * it to the delegate in the second operand. The delegate's runtime shape decides whether it gets
 * the entry or no argument and whether its result is awaited. When an operand has no value, the
 * branch logs an error and returns the first operand or null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;

namespace ALVITIA.Expressions
{
	using static ALVITIA.Expressions.ExpressionInterpreter;

	/// <summary>
	/// Evaluates the operators that manipulate data.
	/// </summary>
	public sealed class LinqExpression : BaseExpression
	{
		/// <summary>
		/// Passes the operator name and source to the base; the Operator value later selects a
		/// branch in _executeAsync.
		/// </summary>
		public LinqExpression(string @operator, ExpressionSource source) : base(@operator, source) { }

		/// <summary>
		/// Dispatches on Operator and returns the computed value, or null for an operator name that
		/// none of the cases handle.
		/// </summary>
		protected override async Task<object> _executeAsync(Interpreter interpreter)
		{
			// Context and expression are captured in locals so the deferred log-message lambdas
			// below can read them.
			IExpressionContext exprContext = interpreter.Context;
			IExpression expr = interpreter.Expression;

			switch (Operator)
			{
				case "WHERE":
					{
						// Both operands are evaluated before their presence is checked, so the
						// debug and error messages can show them whatever branch is taken.
						object param0 = await interpreter.evaluate_param_async(0);
						object param1 = await interpreter.evaluate_param_async(1);
						exprContext.AddLog(LogLevel.DEBUG, Module.OperatorExecution, () =>
							$"{Operator}: executing {Operator} call: has param indices = {expr.GetParamIndices().Join(",")}, param 0 = {ExpressionHelper.FormatForDebugOutput(param0)} ({param0?.GetType().Name}), param 1 = {ExpressionHelper.FormatForDebugOutput(param1)} ({param1?.GetType().Name}) ");

						// Check if the filter expression provided is an action that returns void or a task that returns void.
						if (interpreter.has_param_value(0) && interpreter.has_param_value(1))
						{
							// Entries are enumerated as (key, value) pairs, and the loop below
							// keeps their order.
							ExpressionDictionary data = ExpressionHelper.ToDictionary(param0);
							object func = param1;
							ExpressionDictionary output = new ExpressionDictionary();
							// Rejects void lambdas because WHERE needs a truth value per entry;
							// the first operand is returned unchanged.
							if (func is Action<object> || func is Action || (func is Func<Task> && !(func is Func<Task<object>>)))
							{
								exprContext.AddLog(LogLevel.ERROR, Module.Any, () =>
									$"{Operator}: invalid lambda call: function {Operator} cannot be used with a lambda that returns nothing. has param indices = {expr.GetParamIndices().Join(",")}, param 0 = {ExpressionHelper.FormatForDebugOutput(param0)} ({param0?.GetType().Name}), param 1 = {ExpressionHelper.FormatForDebugOutput(param1)} ({param1?.GetType().Name}) ");
								return param0;
							}

							foreach ((string key, object value) in data)
							{
								// Each entry is handed to the lambda as a two-field dictionary, so
								// the lambda reads item.key and item.value rather than the raw
								// value.
								ExpressionDictionary item = new ExpressionDictionary(new[] { ("key", (object)key), ("value", value) }.ToImmutableArray());
								bool include = false;
								// Order matters: by covariance a Func<object, Task<object>> also
								// matches Func<object, object>, and Func<Task<object>> matches
								// Func<object>. Testing the async forms first makes sure the task
								// is awaited rather than passed as-is to ToBool. A delegate of any
								// other type leaves include false, which drops the entry.
								switch (func)
								{
									case Func<object, Task<object>> f:
										include = ExpressionHelper.ToBool(await f(item));
										break;
									case Func<object, object> f:
										include = ExpressionHelper.ToBool(f(item));
										break;
									case Func<Task<object>> f:
										include = ExpressionHelper.ToBool(await f());
										break;
									case Func<object> f:
										include = ExpressionHelper.ToBool(f());
										break;
								}
								// The result of AddKeyValue is assigned back, so the code relies
								// on the returned dictionary. Kept entries keep their original
								// keys, so {a:1,b:2,c:3} filtered on odd values gives {a:1,c:3}.
								if (include)
									output = output.AddKeyValue(key, value);
							}
							exprContext.AddLog(LogLevel.DEBUG, Module.OperatorExecution, () =>
								$"{Operator}: result of {Operator} call: has param indices = {expr.GetParamIndices().Join(",")}, param 0 = {ExpressionHelper.FormatForDebugOutput(param0)} ({param0?.GetType().Name}), param 1 = {ExpressionHelper.FormatForDebugOutput(param1)} ({param1?.GetType().Name}). Transformed input = {ExpressionHelper.FormatForDebugOutput(data)} to output = {ExpressionHelper.FormatForDebugOutput(output)} ");
							return output;
						}
						else if (interpreter.has_param_value(0) && !interpreter.has_param_value(1))
						{
							// Data without a lambda logs an error and passes the data through
							// unfiltered.
							exprContext.AddLog(LogLevel.ERROR, Module.Any, () =>
								$"{Operator}: invalid lambda call: has no lambda function as second parameter. has param indices = {expr.GetParamIndices().Join(",")}, param 0 = {ExpressionHelper.FormatForDebugOutput(param0)} ({param0?.GetType().Name}), param 1 = {ExpressionHelper.FormatForDebugOutput(param1)} ({param1?.GetType().Name}) ");
							return param0;
						}
						else if (!interpreter.has_param_value(0) && interpreter.has_param_value(1))
						{
							// A lambda without data also returns param0, which here holds whatever
							// value its evaluation produced.
							exprContext.AddLog(LogLevel.ERROR, Module.Any, () =>
								$"{Operator}: invalid lambda call: has no data function as first parameter. has param indices = {expr.GetParamIndices().Join(",")}, param 0 = {ExpressionHelper.FormatForDebugOutput(param0)} ({param0?.GetType().Name}), param 1 = {ExpressionHelper.FormatForDebugOutput(param1)} ({param1?.GetType().Name}) ");
							return param0;
						}
						else
							exprContext.AddLog(LogLevel.ERROR, Module.Any,
								$"{Operator}: invalid lambda call: has no parameters? has param indices = {expr.GetParamIndices().Join(",")}, param 0 = {ExpressionHelper.FormatForDebugOutput(param0)} ({param0?.GetType().Name}), param 1 = {ExpressionHelper.FormatForDebugOutput(param1)} ({param1?.GetType().Name}) ");
						// Reached only after the no-operands log; the other branches have already
						// returned.
						return null;
					}

				// The three operators share the per-entry lambda call and differ only in how each
				// result is folded into output_data, chosen in the inner switch on Operator.
				case "SELECT":
				case "SELECTMANY":
				case "SELECTMANYDICT":
					{
						object param0 = await interpreter.evaluate_param_async(0);
						object param1 = await interpreter.evaluate_param_async(1);
						exprContext.AddLog(LogLevel.DEBUG, Module.OperatorExecution, () =>
							$"{Operator}: executing {Operator} call: has param indices = {expr.GetParamIndices().Join(",")}, param 0 = {ExpressionHelper.FormatForDebugOutput(param0)} ({param0?.GetType().Name}), param 1 = {ExpressionHelper.FormatForDebugOutput(param1)} ({param1?.GetType().Name}) ");

						// Check if the select expression provided is an action that returns void or a task that returns void.
						if (interpreter.has_param_value(0) && interpreter.has_param_value(1))
						{
							// The same ordering rules as in WHERE apply to the delegate switch,
							// but void delegates are allowed here.
							ExpressionDictionary input_data = ExpressionHelper.ToDictionary(param0);
							object func = param1;
							ExpressionDictionary output_data = new ExpressionDictionary();
							foreach ((string key, object value) in input_data)
							{
								ExpressionDictionary item = new ExpressionDictionary(new[] { ("key", (object)key), ("value", value) }.ToImmutableArray());
								// Defaults to the original value, so a void delegate
								// (Action<object>, Func<Task>, Action) or an unmatched delegate
								// type leaves that entry's value unchanged.
								object output = value;
								// Func<Task<object>> is tested before Func<Task> so an awaited
								// result is captured; otherwise the covariant Func<Task> case
								// would match first and discard it.
								switch (func)
								{
									case Func<object, Task<object>> f:
										output = await f(item);
										break;
									case Func<object, object> f:
										output = f(item);
										break;
									case Action<object> f:
										f(item);
										break;
									case Func<Task<object>> f:
										output = await f();
										break;
									case Func<Task> f:
										await f();
										break;
									case Func<object> f:
										output = f();
										break;
									case Action f:
										f();
										break;
								}

								// Operator is switched on again per entry to choose how the
								// lambda's result joins the output.
								switch (Operator)
								{
									case "SELECTMANY":
										// SELECTMANY converts each result to a dictionary and
										// merges only its values, discarding the inner keys.
										output_data = output_data.MergeValues(ExpressionHelper.ToDictionary(output).Select(t => t.value));
										break;
									case "SELECTMANYDICT":
										// SELECTMANYDICT merges the result dictionary with its own
										// keys kept, so keys come from the lambda's output rather
										// than from the input entry.
										output_data = output_data.MergeDictionary(ExpressionHelper.ToDictionary(output));
										break;
									default:
										// Plain SELECT keeps the input key and replaces the value,
										// so {a:1,b:2} with a doubling lambda gives {a:2,b:4}.
										output_data = output_data.AddKeyValue(key, output);
										break;
								}
							}
							exprContext.AddLog(LogLevel.DEBUG, Module.OperatorExecution, () =>
								$"{Operator}: result of SELECT call: has param indices = {expr.GetParamIndices().Join(",")}, param 0 = {ExpressionHelper.FormatForDebugOutput(param0)} ({param0?.GetType().Name}), param 1 = {ExpressionHelper.FormatForDebugOutput(param1)} ({param1?.GetType().Name}). Transformed input = {ExpressionHelper.FormatForDebugOutput(input_data)} to output = {ExpressionHelper.FormatForDebugOutput(output_data)} ");
							return output_data;
						}
						else if (interpreter.has_param_value(0) && !interpreter.has_param_value(1))
						{
							exprContext.AddLog(LogLevel.ERROR, Module.Any, () =>
								$"{Operator}: invalid lambda call: has no lambda function as second parameter. has param indices = {expr.GetParamIndices().Join(",")}, param 0 = {ExpressionHelper.FormatForDebugOutput(param0)} ({param0?.GetType().Name}), param 1 = {ExpressionHelper.FormatForDebugOutput(param1)} ({param1?.GetType().Name}) ");
							return param0;
						}
						else if (!interpreter.has_param_value(0) && interpreter.has_param_value(1))
						{
							exprContext.AddLog(LogLevel.ERROR, Module.Any, () =>
								$"{Operator}: invalid lambda call: has no data function as first parameter. has param indices = {expr.GetParamIndices().Join(",")}, param 0 = {ExpressionHelper.FormatForDebugOutput(param0)} ({param0?.GetType().Name}), param 1 = {ExpressionHelper.FormatForDebugOutput(param1)} ({param1?.GetType().Name}) ");
							return param0;
						}
						else
							exprContext.AddLog(LogLevel.ERROR, Module.Any,
								$"{Operator}: invalid lambda call: has no parameters? has param indices = {expr.GetParamIndices().Join(",")}, param 0 = {ExpressionHelper.FormatForDebugOutput(param0)} ({param0?.GetType().Name}), param 1 = {ExpressionHelper.FormatForDebugOutput(param1)} ({param1?.GetType().Name}) ");
						return null;
					}

				// ALL and NONE count the entries whose lambda result converts to true and then
				// compare that count against the entry count.
				case "ALL":
				case "NONE":
					{
						object param0 = await interpreter.evaluate_param_async(0);
						object param1 = await interpreter.evaluate_param_async(1);
						exprContext.AddLog(LogLevel.DEBUG, Module.OperatorExecution, () =>
							$"{Operator}: executing {Operator} call: has param indices = {expr.GetParamIndices().Join(",")}, param 0 = {ExpressionHelper.FormatForDebugOutput(param0)} ({param0?.GetType().Name}), param 1 = {ExpressionHelper.FormatForDebugOutput(param1)} ({param1?.GetType().Name}) ");

						// Check if the filter expression provided is an action that returns void or a task that returns void.
						if (interpreter.has_param_value(0) && interpreter.has_param_value(1))
						{
							ExpressionDictionary input_data = ExpressionHelper.ToDictionary(param0);
							object func = param1;
							// output_count counts matching entries, not output items; nothing is
							// collected.
							int output_count = 0;
							// Void lambdas are refused for the same covariance reason as in WHERE,
							// since every entry needs a truth value.
							if (func is Action<object> || func is Action || (func is Func<Task> && !(func is Func<Task<object>>)))
							{
								exprContext.AddLog(LogLevel.ERROR, Module.Any, () =>
									$"{Operator}: invalid lambda call: function {Operator} cannot be used with a lambda that returns nothing. has param indices = {expr.GetParamIndices().Join(",")}, param 0 = {ExpressionHelper.FormatForDebugOutput(param0)} ({param0?.GetType().Name}), param 1 = {ExpressionHelper.FormatForDebugOutput(param1)} ({param1?.GetType().Name}) ");
								return param0;
							}

							foreach ((string key, object value) in input_data)
							{
								ExpressionDictionary item = new ExpressionDictionary(new[] { ("key", (object)key), ("value", value) }.ToImmutableArray());
								bool include = false;
								// Same delegate order as WHERE; an unmatched delegate type counts
								// no entry as matching.
								switch (func)
								{
									case Func<object, Task<object>> f:
										include = ExpressionHelper.ToBool(await f(item));
										break;
									case Func<object, object> f:
										include = ExpressionHelper.ToBool(f(item));
										break;
									case Func<Task<object>> f:
										include = ExpressionHelper.ToBool(await f());
										break;
									case Func<object> f:
										include = ExpressionHelper.ToBool(f());
										break;
								}
								if (include)
									output_count++;
							}
							exprContext.AddLog(LogLevel.DEBUG, Module.OperatorExecution, () =>
								$"{Operator}: result of {Operator} call: has param indices = {expr.GetParamIndices().Join(",")}, param 0 = {ExpressionHelper.FormatForDebugOutput(param0)} ({param0?.GetType().Name}), param 1 = {ExpressionHelper.FormatForDebugOutput(param1)} ({param1?.GetType().Name}). Transformed input = {ExpressionHelper.FormatForDebugOutput(input_data)} to output_count = {ExpressionHelper.FormatForDebugOutput(output_count)} ");
							// NONE is true when nothing matched and ALL when every entry matched.
							// An empty input makes both true, and 3 entries with 2 matches make
							// both false.
							return Operator == "NONE" ? (object)(output_count == 0) : (object)(output_count == input_data.Length);
						}
						else if (interpreter.has_param_value(0) && !interpreter.has_param_value(1))
						{
							exprContext.AddLog(LogLevel.ERROR, Module.Any, () =>
								$"{Operator}: invalid lambda call: has no lambda function as second parameter. has param indices = {expr.GetParamIndices().Join(",")}, param 0 = {ExpressionHelper.FormatForDebugOutput(param0)} ({param0?.GetType().Name}), param 1 = {ExpressionHelper.FormatForDebugOutput(param1)} ({param1?.GetType().Name}) ");
							return param0;
						}
						else if (!interpreter.has_param_value(0) && interpreter.has_param_value(1))
						{
							exprContext.AddLog(LogLevel.ERROR, Module.Any, () =>
								$"{Operator}: invalid lambda call: has no data function as first parameter. has param indices = {expr.GetParamIndices().Join(",")}, param 0 = {ExpressionHelper.FormatForDebugOutput(param0)} ({param0?.GetType().Name}), param 1 = {ExpressionHelper.FormatForDebugOutput(param1)} ({param1?.GetType().Name}) ");
							return param0;
						}
						else
							exprContext.AddLog(LogLevel.ERROR, Module.Any,
								$"{Operator}: invalid lambda call: has no parameters? has param indices = {expr.GetParamIndices().Join(",")}, param 0 = {ExpressionHelper.FormatForDebugOutput(param0)} ({param0?.GetType().Name}), param 1 = {ExpressionHelper.FormatForDebugOutput(param1)} ({param1?.GetType().Name}) ");
						return null;
					}

				// GROUPBY turns each entry's lambda result into a string and buckets the entries
				// under that string.
				case "GROUPBY":
					{
						object param0 = await interpreter.evaluate_param_async(0);
						object param1 = await interpreter.evaluate_param_async(1);
						exprContext.AddLog(LogLevel.DEBUG, Module.OperatorExecution, () =>
							$"{Operator}: executing {Operator} call: has param indices = {expr.GetParamIndices().Join(",")}, param 0 = {ExpressionHelper.FormatForDebugOutput(param0)} ({param0?.GetType().Name}), param 1 = {ExpressionHelper.FormatForDebugOutput(param1)} ({param1?.GetType().Name}) ");

						// Check if the select expression provided is an action that returns void or a task that returns void.
						if (interpreter.has_param_value(0) && interpreter.has_param_value(1))
						{
							ExpressionDictionary input_data = ExpressionHelper.ToDictionary(param0);
							object func = param1;
							// Void lambdas produce no group key, so they are rejected and the data
							// is returned ungrouped.
							if (func is Action<object> || func is Action || (func is Func<Task> && !(func is Func<Task<object>>)))
							{
								exprContext.AddLog(LogLevel.ERROR, Module.Any, () =>
									$"{Operator}: invalid lambda call: function {Operator} cannot be used with a lambda that returns nothing. has param indices = {expr.GetParamIndices().Join(",")}, param 0 = {ExpressionHelper.FormatForDebugOutput(param0)} ({param0?.GetType().Name}), param 1 = {ExpressionHelper.FormatForDebugOutput(param1)} ({param1?.GetType().Name}) ");
								return param0;
							}

							// Local helper that pairs an entry with its group key; it captures
							// func from the enclosing scope.
							async ValueTask<(string key, object value, string result)> Analyze((string key, object value) item)
							{
								ExpressionDictionary o = new ExpressionDictionary(new[] { ("key", (object)item.key), ("value", item.value) }.ToImmutableArray());
								// An unmatched delegate type leaves the key empty, which puts
								// every such entry in one group keyed by the empty string.
								string result = String.Empty;
								switch (func)
								{
									case Func<object, Task<object>> f:
										result = ExpressionHelper.ToString(await f(o));
										break;
									case Func<object, object> f:
										result = ExpressionHelper.ToString(f(o));
										break;
									case Func<Task<object>> f:
										result = ExpressionHelper.ToString(await f());
										break;
									case Func<object> f:
										result = ExpressionHelper.ToString(f());
										break;
								}
								return (item.key, item.value, result);
							}
							// The selected tuples are awaited together, and GroupBy then works on
							// the finished results.
							IEnumerable<(string key, object value, string result)> data = await input_data.Select(Analyze);
							// LINQ GroupBy keeps groups in order of first occurrence and entries
							// in input order. With a lambda yielding "odd" or "even",
							// {a:1,b:2,c:3} becomes {odd:{a:1,c:3}, even:{b:2}}, each group a
							// dictionary of the original key/value pairs.
							ExpressionDictionary output_data = new ExpressionDictionary(data.GroupBy(o => o.result).Select(g => (g.Key, (object)new ExpressionDictionary(g.Select(kv => (kv.key, kv.value)).ToImmutableArray()))).ToImmutableArray());
							exprContext.AddLog(LogLevel.DEBUG, Module.OperatorExecution, () =>
								$"{Operator}: result of GROUPBY call: has param indices = {expr.GetParamIndices().Join(",")}, param 0 = {ExpressionHelper.FormatForDebugOutput(param0)} ({param0?.GetType().Name}), param 1 = {ExpressionHelper.FormatForDebugOutput(param1)} ({param1?.GetType().Name}). Transformed input = {ExpressionHelper.FormatForDebugOutput(input_data)} to output = {ExpressionHelper.FormatForDebugOutput(output_data)} ");
							return output_data;
						}
						else if (interpreter.has_param_value(0) && !interpreter.has_param_value(1))
						{
							exprContext.AddLog(LogLevel.ERROR, Module.Any, () =>
								$"{Operator}: invalid lambda call: has no lambda function as second parameter. has param indices = {expr.GetParamIndices().Join(",")}, param 0 = {ExpressionHelper.FormatForDebugOutput(param0)} ({param0?.GetType().Name}), param 1 = {ExpressionHelper.FormatForDebugOutput(param1)} ({param1?.GetType().Name}) ");
							return param0;
						}
						else if (!interpreter.has_param_value(0) && interpreter.has_param_value(1))
						{
							exprContext.AddLog(LogLevel.ERROR, Module.Any, () =>
								$"{Operator}: invalid lambda call: has no data function as first parameter. has param indices = {expr.GetParamIndices().Join(",")}, param 0 = {ExpressionHelper.FormatForDebugOutput(param0)} ({param0?.GetType().Name}), param 1 = {ExpressionHelper.FormatForDebugOutput(param1)} ({param1?.GetType().Name}) ");
							return param0;
						}
						else
							exprContext.AddLog(LogLevel.ERROR, Module.Any,
								$"{Operator}: invalid lambda call: has no parameters? has param indices = {expr.GetParamIndices().Join(",")}, param 0 = {ExpressionHelper.FormatForDebugOutput(param0)} ({param0?.GetType().Name}), param 1 = {ExpressionHelper.FormatForDebugOutput(param1)} ({param1?.GetType().Name}) ");
						return null;
					}

				// ORDERBY and ORDERBYASC both sort ascending; only ORDERBYDESC reverses. The sort
				// key is the lambda's result as a string.
				case "ORDERBY":
				case "ORDERBYASC":
				case "ORDERBYDESC":
					{
						object param0 = await interpreter.evaluate_param_async(0);
						object param1 = await interpreter.evaluate_param_async(1);
						exprContext.AddLog(LogLevel.DEBUG, Module.OperatorExecution, () =>
							$"{Operator}: executing {Operator} call: has param indices = {expr.GetParamIndices().Join(",")}, param 0 = {ExpressionHelper.FormatForDebugOutput(param0)} ({param0?.GetType().Name}), param 1 = {ExpressionHelper.FormatForDebugOutput(param1)} ({param1?.GetType().Name}) ");

						// Check if the select expression provided is an action that returns void or a task that returns void.
						if (interpreter.has_param_value(0) && interpreter.has_param_value(1))
						{
							ExpressionDictionary input_data = ExpressionHelper.ToDictionary(param0);
							object func = param1;
							// A sort key is needed for every entry, so void lambdas are rejected
							// and the data is returned in its original order.
							if (func is Action<object> || func is Action || (func is Func<Task> && !(func is Func<Task<object>>)))
							{
								exprContext.AddLog(LogLevel.ERROR, Module.Any, () =>
									$"{Operator}: invalid lambda call: function {Operator} cannot be used with a lambda that returns nothing. has param indices = {expr.GetParamIndices().Join(",")}, param 0 = {ExpressionHelper.FormatForDebugOutput(param0)} ({param0?.GetType().Name}), param 1 = {ExpressionHelper.FormatForDebugOutput(param1)} ({param1?.GetType().Name}) ");
								return param0;
							}

							// Computes one entry's sort key: it calls the lambda in the same
							// delegate order as the other operators and then converts the string
							// with ToValueSortable.
							async Task<string> GetValue((string key, object value) tuple)
							{
								(string key, object value) = tuple;
								ExpressionDictionary item = new ExpressionDictionary(new[] { ("key", (object)key), ("value", value) }.ToImmutableArray());
								string result = String.Empty;
								switch (func)
								{
									case Func<object, Task<object>> f:
										result = ExpressionHelper.ToString(await f(item));
										break;
									case Func<object, object> f:
										result = ExpressionHelper.ToString(f(item));
										break;
									case Func<Task<object>> f:
										result = ExpressionHelper.ToString(await f());
										break;
									case Func<object> f:
										result = ExpressionHelper.ToString(f());
										break;
								}
								// Sorting compares these transformed strings, not the lambda's raw
								// results, so the ordering depends on what ToValueSortable
								// produces.
								return result.ToValueSortable();
							}

							// GetData and GetDataDesc compute the same (entry, key) pair; only the
							// ordering call applied afterwards differs.
							async ValueTask<((string key, object value) item, string result)> GetData((string key, object value) o)
							{
								return (o, (await GetValue(o)));
							}
							async ValueTask<((string key, object value) item, string result)> GetDataDesc((string key, object value) o)
							{
								return (o, (await GetValue(o)));
							}
							// Both paths rebuild a dictionary from the original (key, value)
							// tuples in sorted order. LINQ OrderBy and OrderByDescending are
							// stable, so entries with equal keys, including the empty keys from an
							// unmatched delegate, keep their input order.
							ExpressionDictionary output_data = Operator == "ORDERBYDESC" ? new ExpressionDictionary((await input_data.Select(GetDataDesc)).OrderByDescending(o => o.result).Select(o => o.item).ToImmutableArray()) : new ExpressionDictionary((await input_data.Select(GetData)).OrderBy(o => o.result).Select(o => o.item).ToImmutableArray());
							exprContext.AddLog(LogLevel.DEBUG, Module.OperatorExecution, () =>
								$"{Operator}: result of {Operator} call: has param indices = {expr.GetParamIndices().Join(",")}, param 0 = {ExpressionHelper.FormatForDebugOutput(param0)} ({param0?.GetType().Name}), param 1 = {ExpressionHelper.FormatForDebugOutput(param1)} ({param1?.GetType().Name}). Transformed input = {ExpressionHelper.FormatForDebugOutput(input_data)} to output = {ExpressionHelper.FormatForDebugOutput(output_data)} ");
							return output_data;
						}
						else if (interpreter.has_param_value(0) && !interpreter.has_param_value(1))
						{
							exprContext.AddLog(LogLevel.ERROR, Module.Any, () =>
								$"{Operator}: invalid lambda call: has no lambda function as second parameter. has param indices = {expr.GetParamIndices().Join(",")}, param 0 = {ExpressionHelper.FormatForDebugOutput(param0)} ({param0?.GetType().Name}), param 1 = {ExpressionHelper.FormatForDebugOutput(param1)} ({param1?.GetType().Name}) ");
							return param0;
						}
						else if (!interpreter.has_param_value(0) && interpreter.has_param_value(1))
						{
							exprContext.AddLog(LogLevel.ERROR, Module.Any, () =>
								$"{Operator}: invalid lambda call: has no data function as first parameter. has param indices = {expr.GetParamIndices().Join(",")}, param 0 = {ExpressionHelper.FormatForDebugOutput(param0)} ({param0?.GetType().Name}), param 1 = {ExpressionHelper.FormatForDebugOutput(param1)} ({param1?.GetType().Name}) ");
							return param0;
						}
						else
							exprContext.AddLog(LogLevel.ERROR, Module.Any,
								$"{Operator}: invalid lambda call: has no parameters? has param indices = {expr.GetParamIndices().Join(",")}, param 0 = {ExpressionHelper.FormatForDebugOutput(param0)} ({param0?.GetType().Name}), param 1 = {ExpressionHelper.FormatForDebugOutput(param1)} ({param1?.GetType().Name}) ");
						return null;
					}

				// These operators need only the data operand. SKIP and TAKE also evaluate a count
				// from operand 1, but only inside their own cases.
				case "FIRST":
				case "LAST":
				case "FIRSTVALUE":
				case "LASTVALUE":
				case "FIRSTKEY":
				case "LASTKEY":
				case "KEYS":
				case "VALUES":
				case "SKIP":
				case "TAKE":
					{
						object param0 = await interpreter.evaluate_param_async(0);
						exprContext.AddLog(LogLevel.DEBUG, Module.OperatorExecution, () =>
							$"{Operator}: executing {Operator} call: has param indices = {expr.GetParamIndices().Join(",")}, param 0 = {ExpressionHelper.FormatForDebugOutput(param0)} ({param0?.GetType().Name})");

						// Only the presence of operand 0 is checked. A missing count for SKIP or
						// TAKE falls through to ToLong.
						if (interpreter.has_param_value(0))
						{
							ExpressionDictionary input_data = ExpressionHelper.ToDictionary(param0);
							object output_data = null;
							switch (Operator)
							{
								case "FIRST":
									// FirstOrDefault on an empty dictionary yields the default
									// tuple, so FIRST returns null; LAST, FIRSTKEY and LASTKEY
									// behave the same way.
									output_data = input_data.FirstOrDefault().value;
									break;
								case "LAST":
									output_data = input_data.LastOrDefault().value;
									break;
								case "FIRSTVALUE":
									// FIRSTVALUE and LASTVALUE take the same path as FIRST and
									// LAST.
									output_data = input_data.FirstOrDefault().value;
									break;
								case "LASTVALUE":
									output_data = input_data.LastOrDefault().value;
									break;
								case "FIRSTKEY":
									output_data = input_data.FirstOrDefault().key;
									break;
								case "LASTKEY":
									output_data = input_data.LastOrDefault().key;
									break;
								case "KEYS":
									{
										// KEYS and VALUES use AddValue, so the output is built
										// from the keys or values as plain values rather than from
										// the input's key/value pairs.
										ExpressionDictionary output = new ExpressionDictionary();
										foreach ((string key, _) in input_data)
											output = output.AddValue(key);
										output_data = output;
										break;
									}
								case "VALUES":
									{
										ExpressionDictionary output = new ExpressionDictionary();
										foreach ((_, object value) in input_data)
											output = output.AddValue(value);
										output_data = output;
										break;
									}
								case "SKIP":
									{
										// The count is converted to long and then cast to int.
										// LINQ Skip treats zero or a negative count as skipping
										// nothing, and a count past the end gives an empty
										// dictionary.
										int skipIndex = (int)ExpressionHelper.ToLong(await interpreter.evaluate_param_async(1));
										ExpressionDictionary output = new ExpressionDictionary();
										// Skipped-over entries are dropped while the rest keep
										// their keys, so skipping 1 of {a:1,b:2,c:3} gives
										// {b:2,c:3}.
										foreach ((string key, object value) in input_data.Skip(skipIndex))
											output = output.AddKeyValue(key, value);
										output_data = output;
										break;
									}
								case "TAKE":
									{
										// LINQ Take with zero or a negative count yields nothing,
										// and a count past the end returns every entry with its
										// key.
										int takeEnd = (int)ExpressionHelper.ToLong(await interpreter.evaluate_param_async(1));
										ExpressionDictionary output = new ExpressionDictionary();
										foreach ((string key, object value) in input_data.Take(takeEnd))
											output = output.AddKeyValue(key, value);
										output_data = output;
										break;
									}
							}
							// The result is a single value for the FIRST/LAST family and a new
							// dictionary for the others.
							return output_data;
						}
						else
							exprContext.AddLog(LogLevel.ERROR, Module.Any,
								$"{ Operator }: invalid call: has no parameters. has param indices = {expr.GetParamIndices().Join(",")}, param 0 = {ExpressionHelper.FormatForDebugOutput(param0)} ({param0?.GetType().Name})");
						// Reached only after the missing-data error, so the caller gets null.
						return null;
					}
			}
			// Only operator names not handled by any case above reach this point.
			return null;
		}
	}
}
