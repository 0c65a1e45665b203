/*
 * Expression context for request rules. It searches scripts in the request, valteria, tallerel, rm
 * and default modules and resolves service calls against the table definitions. The constructor
 * sets the window_context global, and fallbackissue when an issue is given, then loads the PRELOAD
 * script through ExpressionAssetService. ParseCode parses each code text once into a
 * weak-reference cache, using a context with no window or issue. CreateNewContext keeps the
 * wrapper and server but drops the issue.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;

using ALVITIA.DatabaseSchema;
using ALVITIA.Expressions;
using ALVITIA.Forms;
using ALVITIA.Standard;
using ALVITIA.Framework;

namespace ALVITIA.Models
{
    public sealed class RequestRuleContext : ExpressionContextBase
    {
        private readonly RequestIssueModel _request_issue;
        
        /// <summary>
        /// Without an issue (the rules of issue types, the expression tests) fallbackissue is not
        /// defined.
        /// </summary>
        public RequestRuleContext(Wrapper wrapper, IWindowContext window_context = null, ServerIdentifier server_id = default, ExpressionSource source = default, RequestIssueModel issue = null)
            : base(wrapper, server_id, new[] { "request", "valteria", "tallerel", "rm", "default" }, source)
        {
            // The globals are set before PRELOAD is loaded, so they already exist when that script
            // is parsed.
            this._global_variables.SetVariable((Identifier)"window_context", window_context);
            this._request_issue = issue;
            if (issue != null)
            {
                this._global_variables.SetVariable((Identifier)"fallbackissue", issue);
            }
            this._loadScript((ScriptName)"PRELOAD");
        }

        protected override void _loadScript(ScriptName script_name)
        {
            // The code is looked up across all module names, then parsed and registered under the
            // script's name.
            var code = this._wrapper.Get<ExpressionAssetService>().GetCode(this._module_names, script_name);
            this._parseAndRegisterScript(script_name, code);
        }

        protected override IEnumerable<ScriptName> _getScriptNames()
        {
            return this._wrapper.Get<ExpressionAssetService>().GetScriptNames(this._module_names);
        }

        public RequestIssueModel Issue
        {
            get { return this._request_issue; }
        }

        public override IService GetService(IExpressionContext context, string wrapper_name, string service_name)
        {
            // valteria and tallerel names are served by the rm wrapper. Prefix match: any name starting
            // with either is redirected.
            if (wrapper_name.StartsWith("valteria"))
            {
                wrapper_name = "rm";
            }
            if (wrapper_name.StartsWith("tallerel"))
            {
                wrapper_name = "rm";
            }

            // This is a linear scan: the wrapper name must match exactly and the service name
            // ignoring case. The first match wins, and its ServiceFunc receives the calling
            // context's wrapper. It returns null when nothing matches.
            foreach (var table_definition in Tables.GetTableDefinitionsRaw())
            {
                if (table_definition.WrapperName == wrapper_name)
                {
                    if (table_definition.ServiceName.EqualsWithIgnoreCase(service_name))
                    {
                        return table_definition.ServiceFunc(context.Wrapper);
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Parsed expressions are held by weak reference and keyed by code text, so they can be
        /// collected and parsed again later.
        /// </summary>
        static readonly CacheReference<string, IExpression> _cache_code = CacheReference.Create<string, IExpression>(ReferenceFlags.WeakReference);

        public static IExpression ParseCode(Wrapper wrapper, string code, ExpressionSource caller)
        {
            // Code with nothing in it returns null without touching the cache.
            if (!ExpressionHelper.IsThereCode(code))
            {
                return null;
            }

            // The factory runs only on a cache miss, so the cached expression keeps the source of
            // whichever caller parsed that code first.
            return _cache_code.Get(wrapper, code ?? string.Empty, c =>
            {
                return ExpressionParser.Parse(
                    new RequestRuleContext(
                        wrapper: wrapper,
                        window_context: null,
                        server_id: ServerIdentifier.None,
                        source: caller,
                        issue: null),
                    code);
            });
        }

        public override IExpressionContext CreateNewContext(ExpressionSource caller)
        {
            // The window context comes from the caller only when it is an IWindowContext;
            // otherwise it is null.
            return new RequestRuleContext(
                wrapper: this._wrapper,
                window_context: caller.WindowContext as IWindowContext,
                server_id: this._server_id,
                source: caller,
                issue: null);
        }
    }
}
