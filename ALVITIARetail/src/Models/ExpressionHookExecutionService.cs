/*
 * Supplies hook expression contexts, each a fresh AppRuleContext for the given server, with the
 * caller's window when it is an IWindowContext and null otherwise.
 */
using ALVITIA.Diagnostics;
using ALVITIA.Expressions;
using ALVITIA.Forms;
using ALVITIA.Network;
using ALVITIA.Standard;
using ALVITIA.Framework;
using System.Collections.Immutable;

namespace ALVITIA.Models
{
	public sealed class ExpressionHookExecutionService
	: BaseService, IExpressionHookExecutionService
	{
		IExpressionContext IExpressionHookExecutionService.GetContextForHook(ServerIdentifier server_id, ExpressionSource caller)
		{
			return new AppRuleContext(this._wrapper, caller.WindowContext as IWindowContext, server_id, caller);
		}
	}
}
