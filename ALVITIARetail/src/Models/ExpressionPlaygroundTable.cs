/*
 * Maps the expression_playground table to ExpressionPlaygroundModel. The base Table gets the table
 * name and model type, and three string columns are then added.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Models;

namespace ALVITIA.Models
{
	public sealed class ExpressionPlaygroundTable : ALVITIA.DatabaseSchema.Table
	{
		public ExpressionPlaygroundTable() : base("expression_playground", typeof(ExpressionPlaygroundModel))
		{
			AddMapping("expression_playground_code", typeof(string));
			AddMapping("expression_playground_name", typeof(string));
			AddMapping("expression_playground_user_guid", typeof(string));
		}
	}
}
