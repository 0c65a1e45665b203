/*
 * Base of operator factories: each subclass passes the operator names it handles, and
 * CreateExpression builds a node for one of them.
 */
using System.Collections.Immutable;
using ALVITIA;
using ALVITIA.Expressions;
using ALVITIA.Standard;

namespace ALVITIA.Expressions
{
	public abstract class BaseExpressionService : BaseService
	{
		protected readonly ImmutableArray<string> _matching_operators;
		private ImmutableArray<string> _all_operators;
		/// <summary>
		/// Computed on first read by merging in the names from ExpressionAttribute, then kept for
		/// later reads.
		/// </summary>
		public ImmutableArray<string> MatchingOperators { get { return _all_operators.IsDefault ? (_all_operators = ExpressionAttribute.AddOperatorNames(_matching_operators, this)) : _all_operators; } }

		protected BaseExpressionService(params string[] matching_operators)
		{
			this._matching_operators = matching_operators.ToImmutableArray();
		}

		public abstract BaseExpression CreateExpression(string @operator, ExpressionSource source);
	}
}
