/*
 * Holds a sort direction and SQL text; setting ColumnName stores it double-quoted.
 */
namespace ALVITIA.DatabaseQueries
{
    public class ExpressionOrdering
    {
        public bool Ascending { get; set; }

        public string SQLExpression { get; set; }

        public string ColumnName { set => SQLExpression = $"\"{value}\""; }
    }
}
