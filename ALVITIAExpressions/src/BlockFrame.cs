using System.Text;
using ALVITIA.Expressions;

namespace ALVITIA.Expressions
{
	/// <summary>
	/// Represents a single block frame.
	/// </summary>
	public sealed class BlockFrame : IFrame, IFrameWithVariables
	{
		private readonly IExpression _expression;
		private readonly VariableBag<object> _variables = new VariableBag<object>();

		public VariableBag<object> Variables {
			get {
				return this._variables;
			}
		}

		/// <summary>
		/// Creates a block frame object that can contain variable.
		/// </summary>
		/// <param name="expression">the parent expression of this block frame</param>
		public BlockFrame(IExpression expression)
		{
			this._expression = expression;
		}


		/// <summary>
		/// Sets a new variable to this block.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		public void SetVariable(Identifier name, object value)
		{
			this._variables.SetVariable(name, value);
		}

		public bool TryGetVariable(Identifier name, out object ret)
		{
			return this._variables.TryGetVariable(name, out ret);
		}

		/// <summary>
		/// Reports presence only, so a variable explicitly set to null still counts as present.
		/// </summary>
		public bool HasVariable(Identifier name)
		{
			object dummy;
			return this._variables.TryGetVariable(name, out dummy);
		}

		/// <summary>
		/// default_value is passed through to the bag; what comes back when the name is missing
		/// depends on VariableBag.
		/// </summary>
		public object GetVariable(Identifier name, string? default_value = null)
		{
			return this._variables.GetVariable(name, default_value);
		}

		public System.Collections.Generic.IEnumerable<(Identifier, object)> GetAllVariables()
		{
			return this._variables.GetAll();
		}

		/// <summary>
		/// Serializes a BlockFrame into a string output.
		/// </summary>
		/// <returns></returns>
		public override string ToString() {
			return this.ToString(0);
		}

		/// <summary>
		/// Serializes a BlockFrame into a string output.
		/// (with indentation)
		/// </summary>
		/// <returns></returns>
		public string ToString(int indent) {
			var sb = new StringBuilder();
			sb.Append("Block: ");
			// A frame built with a null expression is printed as the root block.
			if(this._expression is not null) {
				sb.Append("operator = ");
				sb.Append(this._expression.Operator);
			} else {
				sb.Append("(root)");
			}
			sb.Append("\n");

			// The variables section is written only when TryGetAll succeeds; otherwise the output
			// is just the header line.
			if(this._variables.TryGetAll(out var iter)) {
				sb.Append(ExpressionHelper.GetIndent(indent + 1));
				sb.Append("variables:");
				sb.Append("\n");
				// Keys are wrapped in double quotes without escaping, so a quote inside a name is
				// printed as is.
				foreach(var (key, value) in iter) {
					sb.Append(ExpressionHelper.GetIndent(indent + 2));
					sb.Append("\"");
					sb.Append(key);
					sb.Append("\"");
					sb.Append(" = ");
					sb.Append(ExpressionHelper.FormatForDebugOutput(value, DebugOutputFormatStyle.DEFAULT));
					sb.Append("\n");
				}
			}
			return sb.ToString();
		}
	}
}
