/*
 * Resolves the first parameter to a user's role names and converts the second to a dictionary of
 * requested roles. Returns true as soon as any user role equals any requested value. A resolution
 * failure is logged on the context as an error, while match outcomes go to the debug log.
 */
namespace ALVITIA.Expressions
{
	using System.Threading.Tasks;
    using ALVITIA.Expressions.AutoCompletition;
    using static ALVITIA.Expressions.ExpressionCompiler;
    using static ALVITIA.Expressions.ExpressionInterpreter;
    using ALVITIA.DatabaseSchema;
    using ALVITIA.Expressions.Legacy;
    using ALVITIA.Sql;
    using System.Linq;
    using ALVITIA.Standard;
    using ALVITIA.Logging;

	/// <summary>
	/// Evaluates to true if the user has the given role(s).
	/// </summary>
#pragma warning disable 612, 618
	public sealed class HasRoleExpression : BaseExpression
#pragma warning restore 612, 618
    {
		public HasRoleExpression (string @operator, ExpressionSource source) : base (@operator, source)
		{
		}
		protected override async Task<object> _executeAsync(Interpreter interpreter)
		{
			IExpressionContext context = interpreter.Context;
			IExpression expression = interpreter.Expression;

			// prepare parameters
			object user_or_guid_or_name = await interpreter.evaluate_param_async (0);
			object roles_param = await interpreter.evaluate_param_async (1);
			// Only the dictionary's values are compared, each converted to a string and then to an
			// Identifier.
			ExpressionDictionary roles_dict = ExpressionHelper.ToDictionary (roles_param);

			if (ExpressionHelper.GetExtendedRoles(context.Wrapper, user_or_guid_or_name, out EquatableList<string> user_role_names))  
			{
				// iterate through role names, return true if they exist in keys
				foreach (Identifier role_name in user_role_names)
				{
					// For example, user roles admin and editor checked against requested values
					// viewer and editor match on the second user role.
					foreach (Identifier role_param_name in roles_dict.Values.Select(r => ExpressionHelper.ToString(r)))
					{
						if (role_name == role_param_name)
						{
							Log.Debug($"HASROLE: success. User roles: {user_role_names.Join(",")} Requested roles: {roles_dict.Values.Join (",")}");
							return true;
						}
					}
				}

				Log.Debug($"HASROLE: failure. User roles: {user_role_names.Join(",")} Requested roles: {roles_dict.Values.Join (",")}");
			} 
			else 
			{
				context.AddLog (LogLevel.ERROR, $"First parameter of HASROLE ({user_or_guid_or_name}) is not a user but a {user_or_guid_or_name?.GetType().Name ?? "null"}.");
			}
			// False covers both no match and an unresolved user.
			return false;
		}
	}
}
