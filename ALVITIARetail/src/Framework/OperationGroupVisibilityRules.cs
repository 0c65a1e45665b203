/*
 * Decides whether an operation group, or the group an operation belongs to, passes the visibility
 * rules loaded from OperationGroupVisibilityService for a given source user.
 * MatchesTargetOperationAsync resolves the operation's group and forwards it to
 * MatchesTargetOperationGroupAsync. That method returns true early on a null target, a disabled
 * setting or a server with no rules. Otherwise it hands the group to the base class's
 * _matchTargetModelAsync together with the per-rule matcher below. Optional debug lists collect a
 * message for each early return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.Models;
using ALVITIA.Standard;

namespace ALVITIA.Framework
{
	public sealed class OperationGroupVisibilityRules : VisibilityRulesWithSourceUser<OperationGroupVisibilityModel>
	{
		public OperationGroupVisibilityRules(Wrapper wrapper, IUser source_user) : base(wrapper, source_user) { }
		protected override System.Collections.Generic.IReadOnlyList<OperationGroupVisibilityModel> _getAllRules()
		{
			return _wrapper.Get<OperationGroupVisibilityService>().GetAll(10000);
		}

		/// <summary>
		/// A rule applies only when its target id criterion accepts the group id and the rule
		/// belongs to the same server as the group; the result is already completed.
		/// </summary>
		private Task<bool> _matchTargetModelAgainstRuleAsync(OperationGroupModel operation_group, OperationGroupVisibilityModel rule)
		{
			var is_match = rule.target_operation_group_id.Match(operation_group.id) && rule.server_id == operation_group.server_id;
			return Task.FromResult(is_match);
		}

		public async Task<bool> MatchesTargetOperationAsync(OperationModel target_model, Predicate<OperationGroupVisibilityModel> predicate_permissions, List<string> debug = null)
		{
			if (target_model == null)
			{
				debug?.Add($"match operation visibility: operation is null: {target_model}");
				return true;
			}

			// A missing group yields true, just like a missing operation, instead of raising an
			// error.
			var operation_group = target_model.GetOperationGroup();
			if (operation_group == null)
			{
				debug?.Add($"match operation group visibility: operation_group is null: {target_model.operation_group_id}, operation is: {target_model}");
				return true;
			}

			return await MatchesTargetOperationGroupAsync(operation_group, predicate_permissions, debug);
		}

		public async Task<bool> MatchesTargetOperationGroupAsync(OperationGroupModel target_model, Predicate<OperationGroupVisibilityModel> predicate_permissions, List<string> debug = null)
		{
			if (target_model == null)
			{
				debug?.Add($"match operation group visibility: operation_group is null: {target_model}");
				return true;
			}

			var is_enabled = _wrapper.Settings().GetOrEnsureExists(new SettingsKey("visibility.operation_group.enabled"), () => true);
			if (!is_enabled)
			{
				debug?.Add($"match operation group visibility: visibility is disabled.");
				return true;
			}

			// Rules of other servers are ignored here, so a server that has none returns true
			// before any rule matching starts.
			if (_rules.Count(o => o.server_id == target_model.server_id) == 0)
			{
				debug?.Add($"match operation group visibility: no rules found for server: {target_model.GetServer()}");
				return true;
			}
			return await _matchTargetModelAsync(target_model, predicate_permissions, _matchTargetModelAgainstRuleAsync, debug);
		}
	}
}
