/*
 * Builds expression contexts for app rules over the modules app, valteria, tallerel, rm and
 * default, loading script code through ExpressionAssetService. Each new context registers its
 * window_context and then loads the PRELOAD script; service lookups search the schema's table
 * definitions.
 */
using ALVITIA.Diagnostics;
using ALVITIA.Expressions;
using ALVITIA.Framework;
using ALVITIA.Forms;
using ALVITIA.Standard;
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace ALVITIA.Models
{
	public sealed class AppRuleContext
		: ExpressionContextBase
	{
		public AppRuleContext(Wrapper wrapper, IWindowContext window_context, ServerIdentifier server_id = default, ExpressionSource caller = default)
		:base(wrapper, server_id, new List<string>{"app", "valteria", "tallerel", "rm", "default"}, caller)
		{
			// Set before PRELOAD loads, so that script can already read window_context.
			_global_variables.SetVariable("window_context", window_context);
			this._loadScript((ScriptName)"PRELOAD");
		}

		protected override void _loadScript(ScriptName script_name)
		{
			string b = _wrapper.Get<ExpressionAssetService>().GetCode(this._module_names, script_name);

			base._parseAndRegisterScript(script_name, b);
		}

		protected override IEnumerable<ScriptName> _getScriptNames()
		{
			return _wrapper.Get<ExpressionAssetService>().GetScriptNames(this._module_names);
		}

		public override IService GetService(IExpressionContext context, string wrapper_name, string service_name)
		{
			// Services for valteria and tallerel are resolved from the rm table definitions.
			if (wrapper_name.StartsWith("valteria"))
			{
				wrapper_name = "rm";
			}

			if (wrapper_name.StartsWith("tallerel"))
			{
				wrapper_name = "rm";
			}

			// The first table whose wrapper name matches exactly and whose service name matches
			// ignoring case wins; null is returned when none does.
			foreach (var table_def in ALVITIA.DatabaseSchema.Tables.GetTableDefinitionsRaw())
			{
				if (table_def.WrapperName == wrapper_name
					&& table_def.ServiceName.EqualsWithIgnoreCase(service_name))
				{
					return table_def.ServiceFunc(context.Wrapper);
				}
			}

			return null;
		}

		/// <summary>
		/// Parsed expressions are cached by their code text, held by weak references.
		/// </summary>
		private static readonly CacheReference<string, IExpression> _cache_code = CacheReference.Create<string, IExpression>(ReferenceFlags.Weak);

		public static IExpression ParseCode(Wrapper wrapper, string code, ExpressionSource caller)
		{
			// Text with no code returns null without parsing; otherwise parsing runs only on a
			// cache miss, in a context with no window and server id 0.
			if (ExpressionHelper.IsThereCode(code) == false) return null;
			return _cache_code.Get(wrapper, code ?? string.Empty, (c) =>
			{
				var context = new AppRuleContext(wrapper, null, 0, caller);
				return ExpressionParser.Parse(context, code, default(ExpressionParserOptions));
			});
		}

		/// <summary>
		/// Keeps this context's wrapper and server id but takes the window from the caller; a
		/// caller window that is not an IWindowContext becomes null.
		/// </summary>
		public override IExpressionContext CreateNewContext(ExpressionSource caller)
		{
			var window_context = caller.WindowContext as IWindowContext;
			return new AppRuleContext(_wrapper, window_context, _server_id, caller);
		}
	}
}
