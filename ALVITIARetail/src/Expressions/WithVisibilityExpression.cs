namespace ALVITIA.Expressions
{
	using System.Collections.Immutable;
	using System.Threading.Tasks;
	using ALVITIA.Framework;
	using ALVITIA.Models;
	using ALVITIA.Retail;
	using static ALVITIA.Expressions.ExpressionInterpreter;

	/// <summary>
	/// WITHVISIBILITY(list): the entries of the list that the current user may see by the
	/// visibility rules (shops, operations, operation groups, users); entries of other kinds are
	/// kept. The keys of the kept entries stay as they were.
	/// </summary>
	public sealed class WithVisibilityExpression : BaseExpression
	{
		public WithVisibilityExpression([NotNull] string @operator, [NotNull] ExpressionSource source) : base(@operator, source)
		{
		}

		protected override async Task<object> _executeAsync(Interpreter interpreter)
		{
			var wrapper = interpreter.Context.Wrapper;
			var entries = (await interpreter.evaluate_param_async(0)).ToDictionary();
			var visible = ImmutableArray.CreateBuilder<(string, object)>();
			foreach (var (key, value) in entries)
			{
				if (await _isVisibleAsync(wrapper, value))
				{
					visible.Add((key, value));
				}
			}
			return new ExpressionDictionary(visible.ToImmutable());
		}

		private static async Task<bool> _isVisibleAsync(Wrapper wrapper, object value)
		{
			switch (value)
			{
				case ShopModel shop:
					return await wrapper.Get<ShopVisibilityService>().GetCurrentVisibilityRules().MatchesTargetShopAsync(shop, v => true);
				case OperationModel operation:
					return await wrapper.Get<OperationGroupVisibilityService>().GetCurrentVisibilityRules().MatchesTargetOperationAsync(operation, v => true);
				case OperationGroupModel operation_group:
					return await wrapper.Get<OperationGroupVisibilityService>().GetCurrentVisibilityRules().MatchesTargetOperationGroupAsync(operation_group, v => true);
				case UserModel user:
					return wrapper.Get<UserVisibilityService>().GetCurrentVisibilityRules().MatchesTargetUserAsync(user, v => true);
				default:
					return true;
			}
		}
	}
}
