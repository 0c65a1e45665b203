/*
 * Holds one call's frame in the function stack: its own variables plus a BlockStack seeded with a
 * block for the same function expression. A null expression marks the root frame that
 * FunctionStack creates first.
 */
using System.Text;
using System.Collections.Generic;
using System.Collections.Immutable;

using Log = ALVITIA.Logging.Log;

namespace ALVITIA.Expressions
{
  public sealed class FunctionFrame : IFrame, IFrameWithVariables
  {
    private readonly IExecuteFunctionExpression _expression;
    /// <summary>
    /// Variables belong to this frame alone, so each call sees its own bag.
    /// </summary>
    private readonly VariableBag<object> _variables = new VariableBag<object>();
    private readonly BlockStack _block_stack;

    public VariableBag<object> Variables => _variables;
    public BlockStack BlockStack => _block_stack;

    /// <summary>
    /// The block stack holds one BlockFrame over the function expression right after construction,
    /// and for the root frame that expression is null.
    /// </summary>
    public FunctionFrame(IExecuteFunctionExpression function_expression)
    {
      _expression = function_expression;
      _block_stack = new BlockStack(new BlockFrame(function_expression));
    }

    public void SetVariable(Identifier name, object value)
    {
      _variables.SetVariable(name, value);
    }

    public bool TryGetVariable(Identifier name, out object ret)
    {
      return _variables.TryGetVariable(name, out ret);
    }

    public bool HasVariable(Identifier name)
    {
      return _variables.HasVariable(name);
    }

    /// <summary>
    /// The fallback parameter is typed string, so only a string can be supplied as the default
    /// value.
    /// </summary>
    public object GetVariable(Identifier name, string default_value = null)
    {
			return _variables.GetVariable(name, default_value);
    }

    public IEnumerable<(Identifier Name, object Value)> GetAllVariables()
    {
      return _variables.GetAll();
    }

    public override string ToString()
    {
      return ToString(0);
    }

    /// <summary>
    /// Produces a header line with the function name and operator, or "(root)" for the root frame.
    /// The variables follow one level deeper, only when TryGetAll returns true, and then the blocks
    /// two levels deeper. FunctionStack.ToString calls this for each frame.
    /// </summary>
    public string ToString(int indent)
    {
      var ret = new StringBuilder();
      ret.Append("Function: ");
      if (_expression != null)
      {
        ret.Append("name = ");
        ret.Append(FunctionExpressionExtensions.GetFunctionName(_expression));
        ret.Append(", operator = ");
        ret.Append(_expression.Operator);
      }
      else
      {
        ret.Append("(root)");
      }
      ret.Append("\n");

      IEnumerable<(Identifier var_name, object var_value)> arguments;
      if (_variables.TryGetAll(out arguments))
      {
        ret.Append(ExpressionHelper.GetIndent(indent + 1));
        ret.Append("variables:");
        ret.Append("\n");
        foreach (var (var_name, var_value) in arguments)
        {
          ret.Append(ExpressionHelper.GetIndent(indent + 2));
          ret.Append("\"");
          ret.Append(var_name);
          ret.Append("\" = ");
          ret.Append(ExpressionHelper.FormatForDebugOutput(var_value, Expressions.DebugOutputFormatStyle.DEFAULT));
          ret.Append("\n");
        }
      }

      ret.Append(ExpressionHelper.GetIndent(indent + 1));
      ret.Append("blocks:");
      ret.Append("\n");
      ret.Append(_block_stack.ToString(indent + 2));

      return ret.ToString();
    }
  }
}
