using System.Collections.Immutable;
using System.Linq.Expressions;
using System.Reflection;
using ALVITIA.DatabaseSchema;
using ALVITIA.SQLite;
using ALVITIA.Standard.Attributes;

namespace ALVITIA.DatabaseQueries
{
    /// <summary>
    /// A SELECT on the table of <typeparamref name="T"/>, built up from LINQ expressions that the
    /// <see cref="ExpressionCompiler"/> turns into SQL with positional arguments. Each call
    /// returns a new query; <see cref="ExecuteQuery"/> runs it.
    /// </summary>
    public sealed class DatabaseQuery<T> : IExpressionCompilerContext
    {
        private readonly Wrapper _wrapper;
        private readonly IQueryConnection _connection;
        private readonly string _table_name;
        private ImmutableArray<string> _columns = ImmutableArray<string>.Empty;
        private ImmutableArray<(string Sql, ImmutableArray<object> Args)> _custom_columns = ImmutableArray<(string, ImmutableArray<object>)>.Empty;
        private ImmutableArray<(string Sql, ImmutableArray<object> Args)> _wheres = ImmutableArray<(string, ImmutableArray<object>)>.Empty;
        private ImmutableArray<(string Sql, ImmutableArray<object> Args)> _orderings = ImmutableArray<(string, ImmutableArray<object>)>.Empty;
        private int? _limit;
        private bool _distinct;
        private int? _offset;

        public DatabaseQuery(Wrapper wrapper, IQueryConnection connection)
        {
            _wrapper = wrapper;
            _connection = connection ?? throw new ArgumentNullException(nameof(connection));
            _table_name = Tables.GetTableName(typeof(T)) ?? throw new ArgumentException($"{typeof(T).Name} is the model of no registered table.");
        }

        private DatabaseQuery<T> _with(Action<DatabaseQuery<T>> change)
        {
            var copy = (DatabaseQuery<T>)MemberwiseClone();
            change(copy);
            return copy;
        }

        private (string, ImmutableArray<object>) _compile(Expression expression)
        {
            var args = new List<object>();
            var text = ExpressionCompiler.CompileExpression(_inlineEvaluate(expression), args, this).CommandText;
            return (text, args.ToImmutableArray());
        }

        public DatabaseQuery<T> Where(Expression<Func<T, bool>> predicate)
        {
            var where = _compile(predicate.Body);
            return _with(q => q._wheres = q._wheres.Add(where));
        }

        /// <summary>
        /// A condition given as SQL text, the format arguments written into it
        /// (<see cref="string.Format(IFormatProvider, string, object[])"/>, invariant culture).
        /// </summary>
        public DatabaseQuery<T> Where(string sql_format, params object[] format_args)
        {
            var where = ("(" + string.Format(System.Globalization.CultureInfo.InvariantCulture, sql_format, format_args) + ")", ImmutableArray<object>.Empty);
            return _with(q => q._wheres = q._wheres.Add(where));
        }

        public DatabaseQuery<T> OrderBy<TKey>(Expression<Func<T, TKey>> key) => _orderBy(_compile(key.Body), true);

        public DatabaseQuery<T> OrderByDescending<TKey>(Expression<Func<T, TKey>> key) => _orderBy(_compile(key.Body), false);

        /// <summary>
        /// A further ordering key: orderings apply in the order they were added.
        /// </summary>
        public DatabaseQuery<T> ThenBy<TKey>(Expression<Func<T, TKey>> key) => OrderBy(key);

        public DatabaseQuery<T> ThenByDescending<TKey>(Expression<Func<T, TKey>> key) => OrderByDescending(key);

        /// <summary>
        /// Orders by a column or a custom column (<see cref="AddCustomColumn"/>) by name.
        /// </summary>
        public DatabaseQuery<T> OrderBy(string column_name) => _orderBy((new ExpressionOrdering { ColumnName = column_name }.SQLExpression, ImmutableArray<object>.Empty), true);

        public DatabaseQuery<T> OrderByDescending(string column_name) => _orderBy((new ExpressionOrdering { ColumnName = column_name }.SQLExpression, ImmutableArray<object>.Empty), false);

        private DatabaseQuery<T> _orderBy((string Sql, ImmutableArray<object> Args) key, bool ascending)
        {
            var ordering = (key.Sql + (ascending ? " ASC" : " DESC"), key.Args);
            return _with(q => q._orderings = q._orderings.Add(ordering));
        }

        /// <summary>
        /// Leaves out duplicate result rows (SELECT DISTINCT).
        /// </summary>
        public DatabaseQuery<T> Distinct() => _with(q => q._distinct = true);

        public DatabaseQuery<T> Take(int count) => _with(q => q._limit = count);

        public DatabaseQuery<T> Limit(int count) => Take(count);

        public DatabaseQuery<T> Skip(int count) => _with(q => q._offset = count);

        /// <summary>
        /// Selects only these columns; the others stay unset in the rows read.
        /// </summary>
        public DatabaseQuery<T> Columns(params string[] columns) => _with(q => q._columns = columns.ToImmutableArray());

        /// <summary>
        /// Adds a computed column, which the rows carry under its name and which
        /// <see cref="OrderBy(string)"/> can order by.
        /// </summary>
        public DatabaseQuery<T> AddCustomColumn<TValue>(string name, Expression<Func<T, TValue>> value)
        {
            var (sql, args) = _compile(value.Body);
            return _with(q => q._custom_columns = q._custom_columns.Add(($"({sql}) AS \"{name}\"", args)));
        }

        /// <summary>
        /// The statement and its arguments, in the order of their placeholders.
        /// </summary>
        public (string Sql, ImmutableArray<object> Args) ToSql()
        {
            var args = ImmutableArray.CreateBuilder<object>();
            var select = _columns.IsEmpty ? "*" : string.Join(", ", _columns.Select(c => $"\"{c}\""));
            foreach (var (sql, column_args) in _custom_columns)
            {
                select += ", " + sql;
                args.AddRange(column_args);
            }
            var text = $"SELECT {(_distinct ? "DISTINCT " : string.Empty)}{select} FROM \"{_table_name}\"";
            if (!_wheres.IsEmpty)
            {
                text += " WHERE " + string.Join(" AND ", _wheres.Select(w => w.Sql));
                args.AddRange(_wheres.SelectMany(w => w.Args));
            }
            if (!_orderings.IsEmpty)
            {
                text += " ORDER BY " + string.Join(", ", _orderings.Select(o => o.Sql));
                args.AddRange(_orderings.SelectMany(o => o.Args));
            }
            if (_limit != null || _offset != null)
            {
                text += " LIMIT ? OFFSET ?";
                args.Add(_limit ?? -1);
                args.Add(_offset ?? 0);
            }
            return (text, args.ToImmutable());
        }

        /// <summary>
        /// The number of rows (of non-null values of the expression, e.g. a column) the query
        /// selects, without its limit.
        /// </summary>
        public int Count(string expression = "*")
        {
            var (sql, args) = _with(q => { q._limit = null; q._offset = null; q._orderings = q._orderings.Clear(); }).ToSql();
            var from = sql.IndexOf(" FROM ", StringComparison.Ordinal);
            var count_args = args.Skip(_custom_columns.Sum(c => c.Args.Length)).ToArray();
            return (int)_connection.ExecuteScalar<long>($"SELECT COUNT({expression}){sql.Substring(from)}", count_args);
        }

        public ImmutableArray<T> ExecuteQuery()
        {
            var (sql, args) = ToSql();
            return _connection.Query<T>(sql, args.ToArray());
        }

        /// <summary>
        /// The column of a model property: the name its [Column] attribute gives, else its own.
        /// </summary>
        public string ConvertPropertyNameToColumnName(string property_name)
        {
            var property = typeof(T).GetProperty(property_name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            return property?.GetCustomAttribute<ColumnAttribute>()?.Name ?? property_name;
        }

        /// <summary>
        /// Replaces calls <c>predicate.Evaluate(row)</c> of a captured predicate by the
        /// predicate's body on <c>row</c>, so that predicates can be combined.
        /// </summary>
        private static Expression _inlineEvaluate(Expression expression) => new EvaluateInliner().Visit(expression);

        private sealed class EvaluateInliner : ExpressionVisitor
        {
            protected override Expression VisitMethodCall(MethodCallExpression node)
            {
                if (node.Method.Name == "Evaluate" && node.Arguments.Count == 2 && node.Object == null
                    && Expression.Lambda(node.Arguments[0]).Compile().DynamicInvoke() is LambdaExpression lambda
                    && lambda.Parameters.Count == 1)
                {
                    var body = new ParameterReplacer(lambda.Parameters[0], node.Arguments[1]).Visit(lambda.Body);
                    return Visit(body);
                }
                return base.VisitMethodCall(node);
            }
        }

        private sealed class ParameterReplacer : ExpressionVisitor
        {
            private readonly ParameterExpression _from;
            private readonly Expression _to;

            public ParameterReplacer(ParameterExpression from, Expression to)
            {
                _from = from;
                _to = to;
            }

            protected override Expression VisitParameter(ParameterExpression node) => node == _from ? _to : node;
        }
    }
}
