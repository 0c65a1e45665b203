/*
 * Sets up the expression context for ticket rules, with scripts searched across the ticket,
 * valteria, tallerel, rm and default modules. ParseCode parses a code string with a context that
 * has no window or issue and caches the result by the code text. Building a context stores the
 * window context, and the issue when one is given, as global variables, then loads the PRELOAD
 * script. Service lookups map wrapper names to table definitions, with valteria and tallerel names
 * sent to rm.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;

using ALVITIA.DatabaseSchema;
using ALVITIA.Expressions;
using ALVITIA.Forms;
using ALVITIA.Retail;
using ALVITIA.Standard;

namespace ALVITIA.Models
{
	public sealed class TicketRuleContext : ExpressionContextBase
	{
		static readonly CacheReference<string, IExpression> _cache_code = CacheReference.Create<string, IExpression>(ReferenceFlags.MediumLivedCache);

		public static IExpression ParseCode(Wrapper wrapper, string code, ExpressionSource caller)
		{
			// Code with nothing to run gives null and is never parsed or cached.
			if (!ExpressionHelper.IsThereCode(code))
			{
				return null;
			}

			return _cache_code.Get(wrapper, code ?? string.Empty, (c) => ExpressionParser.Parse(new TicketRuleContext(wrapper, null, ServerIdentifier.None, caller, null), code));
		}

		readonly TicketIssueModel _ticket_issue;

		public TicketRuleContext(Wrapper wrapper, IWindowContext window_context, ServerIdentifier server_id = default, ExpressionSource caller = default, TicketIssueModel ticket_issue = null) : base(wrapper, server_id, new[] { "ticket", "valteria", "tallerel", "rm", "default" }, caller)
		{
			// This is set even when the window context is null, as it is for the parse-only
			// contexts that ParseCode builds.
			_global_variables.SetVariable("window_context", window_context);

			_ticket_issue = ticket_issue;
			if (ticket_issue != null)
			{
				_global_variables.SetVariable("fallbackissue", ticket_issue);
			}

			// PRELOAD runs after the globals are set, so the preload script can already read
			// window_context and fallbackissue.
			_loadScript((ScriptName)"PRELOAD");
		}

		protected override void _loadScript(ScriptName script_name)
		{
			// Looks the script up across this context's module list and registers it under its
			// name.
			var code = _wrapper.Get<Framework.ExpressionAssetService>().GetCode(_module_names, script_name);
			_parseAndRegisterScript(script_name, code);
		}

		protected override IEnumerable<ScriptName> _getScriptNames() => _wrapper.Get<Framework.ExpressionAssetService>().GetScriptNames(_module_names);

		public TicketIssueModel Issue => _ticket_issue;

		/// <summary>
		/// Names starting with "valteria" or "tallerel" resolve to the "rm" tables. The first table whose
		/// wrapper matches exactly and whose service name matches ignoring case wins, and null
		/// means nothing matched.
		/// </summary>
		public override IService GetService(IExpressionContext context, string wrapper_name, string service_name)
		{
			// For example, "valteria2" or "tallerel_x" becomes "rm"; other names are left as they
			// are.
			if (wrapper_name.StartsWith("valteria"))
			{
				wrapper_name = "rm";
			}
			if (wrapper_name.StartsWith("tallerel"))
			{
				wrapper_name = "rm";
			}

			foreach (var table_definition in Tables.GetTableDefinitionsRaw())
			{
				if (table_definition.WrapperName == wrapper_name && table_definition.ServiceName.EqualsWithIgnoreCase(service_name))
				{
					return table_definition.ServiceFunc(context.Wrapper);
				}
			}

			return null;
		}

		/// <summary>
		/// New contexts keep the wrapper and server id but get no issue, so "fallbackissue" is not
		/// set in them.
		/// </summary>
		public override IExpressionContext CreateNewContext(ExpressionSource caller) => new TicketRuleContext(_wrapper, caller.WindowContext as IWindowContext, _server_id, caller, null);
	}
}
