/*
 * Common base of expression nodes: each holds an upper-cased operator, its source and a parameter
 * dictionary keyed by integer index. Parameters are read by index, and negative indices count back
 * from the end. GetParamProcessedAsync either evaluates a nested expression or renders a literal
 * for the current target language. ExecuteAsync runs the subclass hook _executeAsync on the main
 * thread, on a worker thread or inline, depending on two overridable flags. The default SQL
 * compilation leaves SQL and evaluates the node under the target that was active before it.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using ALVITIA;
using ALVITIA.Expressions;
using ALVITIA.Logging;
using ALVITIA.Standard;

namespace ALVITIA.Expressions
{
	public abstract class BaseExpression : IExpression
	{
		#region fields

		/// <summary>
		/// Importance of the operators' own log entries: shown from debug level 1 on.
		/// </summary>
		protected const uint LOG_GROUP = 1;

		private readonly string _operator;
		private readonly ExpressionSource _source;
		protected readonly ExpressionParameterDictionary _parameters = new ExpressionParameterDictionary();

		#endregion fields


		#region constructor

		public BaseExpression(string @operator, ExpressionSource source)
		{
			// Upper-cased, with null becoming empty, so "arrayadd" is stored as "ARRAYADD".
			this._operator = @operator?.ToUpper() ?? string.Empty;
			this._source = source;
		}

		#endregion constructor


		#region properties

		public string Operator { get { return _operator ?? string.Empty; } }
		public ExpressionSource Source { get { return _source; } }
		public ExpressionParameterDictionary Parameters { get { return _parameters; } }
		/// <summary>
		/// ExecuteAsync checks ForceOnMainThread first, so a subclass that sets both flags runs on
		/// the main thread.
		/// </summary>
		public virtual bool ForceOnMainThread { get { return false; } }
		public virtual bool ForceOnWorkerThread { get { return false; } }

		#endregion properties


		#region IExpression

		public Task<object> GetParamProcessedAsync(IExpressionContext context, int param_index, object default_value = null)
		{
			var value = GetParamValue(param_index, default_value);
			// A literal string "null" is treated the same as a real null.
			if(value == null || (value is string value_as_string && value_as_string.Equals("null")))
			{
				value = null;
			}
			if(value is IExpression value_as_expression)
			{
				return ExpressionHelper.ProcessExpressionAsync(context, value_as_expression, indentation: 0);
			}
			else
			{
				// Outside EVALUATION the literal is rendered as code text: null becomes the bare
				// word null, and any other value becomes its string form escaped with double
				// quotes. Under EVALUATION the raw value is returned.
				if(context.PeekTarget() != ExpressionTargetLanguage.EVALUATION)
				{
					if(value == null)
					{
						value = "null";
					}
					else
					{
						value = (ExpressionHelper.ToString(value) ?? string.Empty).EscapeWithDoubleQuote();
					}
				}
				return Task.FromResult(value);
			}
		}
		public object GetParamValue(int param_index, object default_value = null)
		{
			// The empty check must come first: with Count 0 the loop below would never end for a
			// negative index.
			if(_parameters.Count == 0) return default_value;
			// For example, with Count 3 an index of -4 becomes -1 and then 2; a key that is absent
			// still yields default_value.
			while(param_index < 0)
			{
				param_index += _parameters.Count; // allow to access parameters relative to last one: -1 == Count-1
			}
			if(_parameters.TryGetValue(param_index, out object result))
			{
				return result;
			}
			return default_value;
		}
		public bool HasParamValue(int param_index)
		{
			if(_parameters.Count == 0) return false;
			while(param_index < 0)
			{
				param_index += _parameters.Count; // allow to access parameters relative to last one: -1 == Count-1
			}
			// The answer comes from the index range 0..Count-1; for example, Count 2 makes -1 and
			// 1 true and 2 false.
			if(param_index >= 0 && param_index < _parameters.Count)
			{
				return true;
			}
			return false;
		}
		public void SetParamValue(int param_index, object value)
		{
			_parameters.SetItem(param_index, value);
		}
		public ImmutableArray<int> GetParamIndices()
		{
			return _parameters.Keys().ToImmutableArray();
		}

		public override string ToString()
		{
			return this.ToString(indent: 0);
		}
		/// <summary>
		/// Nested expressions recurse with indent+2, so a parameter tree prints as an indented
		/// outline with one line per scalar value.
		/// </summary>
		public string ToString(int indent)
		{
			var sb = new StringBuilder();
			sb.Append(ExpressionHelper.GetIndent(indent));
			sb.Append(this.GetType().Name + ":");
			sb.Append("\n");

			sb.Append(ExpressionHelper.GetIndent(indent+1));
			sb.Append("operator = " + _operator + " ");
			sb.Append("\n");

			if(_parameters != null)
			{
				foreach(var (param_id, param_value) in _parameters.Entries())
				{
					sb.Append(ExpressionHelper.GetIndent(indent + 1));
					sb.Append($"param {param_id}:");
					sb.Append("\n");

					if(param_value is IExpression param_expr)
					{
						sb.Append(param_expr.ToString(indent + 2));
					}
					else
					{
						sb.Append(ExpressionHelper.GetIndent(indent + 2));
						sb.Append(param_value.FormatForDebugOutput());
						sb.Append("\n");
					}
				}
			}

			return sb.ToString();
		}

		public string Description { get { return _getDescription(); } }
		protected virtual string _getDescription()
		{
			return "Expression (" + _operator + ")";
		}

		/// <summary>
		/// On the main-thread and worker paths, an exception is logged on the context as a generic
		/// ERROR and the task yields null. On the inline path, the exception reaches whoever awaits
		/// the task.
		/// </summary>
		public Task<object> ExecuteAsync(ExpressionInterpreter.Interpreter interpreter)
		{
			var context = interpreter.Context;
			var expression = interpreter.Expression;
			if(ForceOnMainThread)
			{
				return MainThread.Of(context.Wrapper).InvokeOnMainThreadAsync(async () =>
				{
					try
					{
						return await _executeAsync(interpreter);
					}
					catch(Exception eee)
					{
						context.AddLog(LogLevel.ERROR, ExpressionErrorId.Generic, $"{eee}");
						return default;
					}
				});
			}
			else if(ForceOnWorkerThread)
			{
				return Task.Run(async () =>
				{
					try
					{
						return await _executeAsync(interpreter);
					}
					catch(Exception eee)
					{
						context.AddLog(LogLevel.ERROR, ExpressionErrorId.Generic, $"{eee}");
						return default;
					}
				});
			}
			else
			{
				return _executeAsync(interpreter);
			}
		}

		public async Task<string> CompileSqlAsync(ExpressionCompiler.SqlCompiler compiler)
		{
			return await _compileSqlAsync(compiler);
		}

		#endregion IExpression


		#region methods

		/// <summary>
		/// Default execution yields null; subclasses override this to produce the node's value.
		/// </summary>
		protected virtual Task<object> _executeAsync(ExpressionInterpreter.Interpreter interpreter)
		{
			var context = interpreter.Context;
			var expression = interpreter.Expression;
			return Task.FromResult<object>(null);
		}

		protected virtual async Task<string> _compileSqlAsync(ExpressionCompiler.SqlCompiler compiler)
		{
			var context = compiler.Context;
			var expression = compiler.Expression;

			// NONE means there is no earlier target to fall back to, and the placeholder text
			// "unknown operator" is returned instead.
			var target_before_sql = context.PeekPreviousTarget();
			if(target_before_sql != ExpressionTargetLanguage.NONE)
			{
				Log.Debug($"Switch back from SQL to previous target {target_before_sql} to execute expression {expression?.GetType().Name}");
				// Push and pop stay paired: the pushed target is popped even when the evaluation
				// throws.
				context.PushTarget(target_before_sql);
				object result;
				try
				{
					result = await context.ProcessExpressionAsync(expression, indentation: 0);
				}
				finally
				{
					context.PopTarget();
				}
				return ExpressionHelper.ToString(result);
			}
			return "unknown operator";
		}

		#endregion methods
	}
}
